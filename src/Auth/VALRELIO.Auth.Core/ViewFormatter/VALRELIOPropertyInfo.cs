/*
 * Describes the property columns that an adapter exposes as metadata. A collection holds a name,
 * queryable and tree flags, and a list of property infos. The base types expose everything
 * read-only, so only subclasses set the flags through protected fields and add items through
 * addItem. The entity variant fills itself by reflecting the public properties of a type. It can
 * then append extension properties, and each item records whether it is a string or a boolean.
 */
using System;
using System.Collections.Generic;

namespace VALRELIO.Auth.ViewFormatter
{
    /// <summary>
    /// 属性信息集合
    /// </summary>
    public interface IGTPPropertyInfoCollection
    {
        string Name { get; }

        bool QueryAble { get; }

        bool TreeAble { get; }

        /// <summary>
        /// Items hands back the backing list itself, not a copy. Changes made through it show up in
        /// the collection.
        /// </summary>
        IList<VALRELIOPropertyInfo> Items { get; }
    }

    public class VALRELIOPropertyInfoCollection : IGTPPropertyInfoCollection
    {
        protected bool _queryAble;

        protected bool _treeAble;

        private readonly List<VALRELIOPropertyInfo> items = new List<VALRELIOPropertyInfo>();

        public VALRELIOPropertyInfoCollection(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public bool QueryAble
        {
            get
            {
                return this._queryAble;
            }
        }

        public bool TreeAble
        {
            get
            {
                return this._treeAble;
            }
        }

        public IList<VALRELIOPropertyInfo> Items
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// This is the only way items get in. Order is insertion order, and duplicate names are not
        /// rejected.
        /// </summary>
        protected void addItem(VALRELIOPropertyInfo item)
        {
            this.items.Add(item);
        }
    }

    /// <summary>
    /// 属性信息
    /// </summary>
    public class VALRELIOPropertyInfo
    {
        /// <summary>
        /// A base instance leaves DisplayName null and every flag false. Only subclasses assign
        /// these fields.
        /// </summary>
        protected string _displayName;

        protected bool _isVisible;

        protected bool _isExtData;

        protected bool _isLeafNode;

        public VALRELIOPropertyInfo(IGTPPropertyInfoCollection infos, string name)
        {
            this.Collection = infos;
            this.Name = name;
        }

        public IGTPPropertyInfoCollection Collection { get; private set; }

        public string Name { get; private set; }

        public string DisplayName
        {
            get
            {
                return this._displayName;
            }
        }

        public bool IsVisible
        {
            get
            {
                return this._isVisible;
            }
        }

        public bool IsExtData
        {
            get
            {
                return this._isExtData;
            }
        }

        public bool IsLeaf
        {
            get
            {
                return this._isLeafNode;
            }
        }
    }

    /// <summary>
    /// 实体属性类型
    /// </summary>
    public enum VALRELIOEntityPropertyInfoType
    {
        String,
        Boolean
    }

    /// <summary>
    /// 实体属性信息集合，由实体类型的公共属性构成
    /// </summary>
    public class VALRELIOEntityPropertyInfoCollection : VALRELIOPropertyInfoCollection
    {
        /// <summary>
        /// QueryAble is always true here. With no entityType, the collection starts empty and is
        /// filled only through AddExtPropertyInfo.
        /// </summary>
        public VALRELIOEntityPropertyInfoCollection(string name, Type entityType = null)
            : base(name)
        {
            this._queryAble = true;

            if (entityType != null)
            {
                foreach (var property in entityType.GetProperties())
                {
                    // Only an exact bool maps to Boolean; every other property type, including
                    // bool?, counts as String. For example, int ID gives String and bool IsLeaf
                    // gives Boolean.
                    var type = property.PropertyType == typeof(bool) ? VALRELIOEntityPropertyInfoType.Boolean : VALRELIOEntityPropertyInfoType.String;
                    // A reflected property uses its own name as its display name and is never
                    // marked as extension data.
                    this.addItem(new VALRELIOEntityPropertyInfo(this, property.Name, property.Name, false, type));
                }
            }
        }

        /// <summary>
        /// This hides the base read-only TreeAble and adds a setter. Both read the same _treeAble
        /// field, so a value set here is also seen through IGTPPropertyInfoCollection.
        /// </summary>
        public new bool TreeAble
        {
            get
            {
                return this._treeAble;
            }
            set
            {
                this._treeAble = value;
            }
        }

        /// <summary>
        /// Extension items are appended after the reflected ones and marked with isExtData true.
        /// </summary>
        public void AddExtPropertyInfo(string name, string displayName, VALRELIOEntityPropertyInfoType type)
        {
            this.addItem(new VALRELIOEntityPropertyInfo(this, name, displayName, true, type));
        }
    }

    /// <summary>
    /// Every entity property info is visible. IsLeaf stays false because nothing here sets
    /// _isLeafNode.
    /// </summary>
    public class VALRELIOEntityPropertyInfo : VALRELIOPropertyInfo
    {
        public VALRELIOEntityPropertyInfo(IGTPPropertyInfoCollection infos, string name, string displayName, bool isExtData, VALRELIOEntityPropertyInfoType type)
            : base(infos, name)
        {
            this._displayName = displayName;
            this._isExtData = isExtData;
            this._isVisible = true;
            this.PropertyType = type;
        }

        public VALRELIOEntityPropertyInfoType PropertyType { get; private set; }
    }
}
