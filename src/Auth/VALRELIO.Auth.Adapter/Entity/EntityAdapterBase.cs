/*
 * Serves authorization resources, grid rows and pages from an entity type that is found by name
 * among the loaded assemblies and read through its public static methods. Init fixes the type, and
 * the list hooks call static methods on it by name through reflection. Every public resource, grid
 * and page method goes through those overridable hooks. The defaults treat the type as flat: the
 * roots are the whole list and there are no children. ToResources and EntityMapper turn each
 * entity into an AuthResEntity tagged with the type's full name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.Serialization;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Adapter.Entity
{
    /// <summary>
    /// 实体Adapter基类，实体类型按名称查找，数据由实体类型的静态方法提供
    /// </summary>
    public abstract class EntityAdapterBase : ResAdapter, IEntityAdapter, ITreeResourceAdapter, IGridViewFormatAble, IGTPGridViewFormatter, IGTPGridPageViewFormatter, IGTPAuthGridPageViewFormatter
    {
        /// <summary>
        /// Set only by Init; until it runs, every member that reads it throws, so a deserialize
        /// string or info must carry a type name.
        /// </summary>
        private Type entityType;

        #region 构造函数
        /// <summary>
        /// Does not resolve the entity type; Init must run before any data call.
        /// </summary>
        protected EntityAdapterBase(string scenarios)
            : base(null, scenarios)
        {
        }

        protected EntityAdapterBase(string deserializeStr, string scenarios)
            : base(deserializeStr, scenarios)
        {
        }

        protected EntityAdapterBase(DeserializeInfo info, string scenarios)
            : base(null, scenarios)
        {
            // Resolves the type directly from the given info instead of through a deserialize
            // string.
            Init(info.TypeName);
        }
        #endregion

        protected override void DeserializeByStr(string deserializeStr)
        {
            // A null string leaves the entity type unresolved.
            if (deserializeStr != null)
            {
                Init(JsonSerializer.ToObject(new DeserializeInfo(), deserializeStr).TypeName);
            }
        }

        /// <summary>
        /// 在已加载的程序集中查找实体类型（不区分大小写）
        /// </summary>
        protected void Init(string typeName)
        {
            // GetType is called with throwOnError false and ignoreCase true, so
            // "valrelio.org.dept" finds VALRELIO.Org.Dept. The first assembly in load order that
            // has the type wins, and First throws InvalidOperationException when no assembly has
            // it.
            this.entityType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName, false, true)).First(t => t != null);
        }

        #region 实体静态方法
        protected IList ExcuteList(string method, object[] args = null)
        {
            return (IList)Excute(method, args);
        }

        protected PageInfo ExcutePage(string method, object[] args)
        {
            return (PageInfo)Excute(method, args);
        }

        /// <summary>
        /// Invokes a public static method on the entity type with no instance. The name must match
        /// exactly and args must fit its parameters; a missing method ends in an exception.
        /// </summary>
        private object Excute(string method, object[] args)
        {
            return this.entityType.GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
        }
        #endregion

        #region 可重载方法，默认为无层级实体
        /// <summary>
        /// Default data source is the entity type's static GetList, which subclasses can replace.
        /// </summary>
        protected virtual IList getEntityList()
        {
            return ExcuteList("GetList");
        }

        protected virtual IList getRootList()
        {
            return getEntityList();
        }

        /// <summary>
        /// Flat default: no entity has children, so GetChildResources returns an empty list even
        /// for the entity's own type.
        /// </summary>
        protected virtual IList getChildList(int level, string parentid)
        {
            return new List<object>();
        }

        /// <summary>
        /// The default ignores the query and returns the full list, so an expression only narrows
        /// rows when a subclass overrides this.
        /// </summary>
        protected virtual IList queryEntitlyList(string queryTypeValue, string filterExpression)
        {
            return getEntityList();
        }

        protected virtual IGTPPropertyInfoCollection getMetaInfoList()
        {
            return new VALRELIOEntityPropertyInfoCollection(this.entityType.FullName, this.entityType);
        }

        protected virtual IGTPPropertyInfoCollection getMetaChildInfoList(string parentId)
        {
            return new VALRELIOEntityPropertyInfoCollection(parentId);
        }

        /// <summary>
        /// 页码从0开始，有查询条件时查询实体
        /// </summary>
        protected virtual PageInfo getPageList(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
        {
            // The list is materialised so it can be counted and sliced; pageIndex starts at 0.
            var list = (string.IsNullOrEmpty(expression) ? getEntityList() : queryEntitlyList(queryTypeKeyValue, expression)).Cast<object>().ToList();

            // pageCount is a ceiling division: 5 rows with pageSize 2 gives (5+1)/2 = 3 pages, and
            // pageIndex 1 yields rows 3 and 4. pageSize must be above zero or the division throws,
            // and an index past the end gives an empty page.
            return new PageInfo
            {
                data = list.Skip(pageSize * pageIndex).Take(pageSize).ToList(),
                pageCount = (list.Count + pageSize - 1) / pageSize,
                pageIndex = pageIndex
            };
        }
        #endregion

        #region 资源
        /// <summary>
        /// mapping为空时按同名属性映射，leafProperty为空时均为叶子节点
        /// </summary>
        public List<AuthResEntity> GetRootResource(string mapping, string leafProperty)
        {
            return ToResources(getRootList(), mapping, leafProperty);
        }

        /// <summary>
        /// 非本实体类型的节点没有实体子节点
        /// </summary>
        public List<AuthResEntity> GetChildResources(string mapping, string leafProperty, string typeName, string parentID, int level)
        {
            // Type names are compared, ignoring case, against the full name that ToResources
            // stamps on each resource.
            if (!string.Equals(typeName, this.entityType.FullName, StringComparison.OrdinalIgnoreCase))
            {
                return new List<AuthResEntity>();
            }
            return ToResources(getChildList(level, parentID), mapping, leafProperty);
        }

        public virtual List<AuthResEntity> GetRootResource()
        {
            return GetRootResource(null, null);
        }

        public virtual List<AuthResEntity> GetChildResources(string typeName, string parentID, int level)
        {
            return GetChildResources(null, null, typeName, parentID, level);
        }

        private List<AuthResEntity> ToResources(IList list, string mapping, string leafProperty)
        {
            var result = new List<AuthResEntity>();

            // Each entity is copied by the mapping, or by same-named properties when the mapping
            // is null or empty, and is then stamped with the entity type name.
            foreach (var item in list)
            {
                var resInfo = EntityMapper.GetEntity<AuthResEntity>(item, mapping);
                resInfo.Type = this.entityType.FullName;
                // Without a leaf property every node is a leaf. Otherwise the named property is
                // read from the item's runtime type and passed through Convert.ToBoolean, so a
                // property that is missing throws.
                resInfo.IsLeaf = leafProperty == null || Convert.ToBoolean(item.GetType().GetProperty(leafProperty).GetValue(item));
                result.Add(resInfo);
            }
            return result;
        }
        #endregion

        #region 元数据和格式化器
        public override IGTPPropertyInfoCollection GetMetaInfoList()
        {
            return getMetaInfoList();
        }

        public override IGTPPropertyInfoCollection GetMetaChildInfoList(string parentId)
        {
            return getMetaChildInfoList(parentId);
        }

        public override AuthMetaData GetAuthMetaData()
        {
            return new AuthMetaData() { Name = "Name", ExtName = "" };
        }

        public string PrimaryKey
        {
            get
            {
                return "ID";
            }
        }

        public string DisplayKey
        {
            get
            {
                return "Name";
            }
        }

        public string ExtDataKey
        {
            get
            {
                return string.Empty;
            }
        }

        public IGTPGridViewFormatter GetGridFormatter()
        {
            return this;
        }

        public override IGTPGridPageViewFormatter GetPageGridFormatter()
        {
            return this;
        }

        public override IGTPAuthGridPageViewFormatter GetAuthPageGridFormatter()
        {
            return this;
        }

        public IList GetList()
        {
            return getEntityList();
        }

        public PageInfo GetListByPageIndex(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
        {
            return getPageList(queryTypeKeyValue, expression, pageSize, pageIndex);
        }

        public AuthResEntityPageInfo GetAuthEntityPageInfo(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
        {
            var page = getPageList(queryTypeKeyValue, expression, pageSize, pageIndex);

            return new AuthResEntityPageInfo
            {
                data = ((IList)page.data).Cast<object>().Select(item => (IAuthResEntity)EntityMapper.GetEntity<AuthResEntity>(item, null)).ToList(),
                pageCount = page.pageCount,
                pageIndex = page.pageIndex
            };
        }
        #endregion
    }
}
