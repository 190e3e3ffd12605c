/*
 * Gives the data-client adapter internal, write-only setters for protected fields of the base
 * property-info types it fills in GetMetaInfoList. Add exposes the base addItem to internal
 * callers. Nothing here reads the values back.
 */
using System;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Adapter.DataClient
{
    [Serializable]
    public class GTPDBPropertyInfoCollection : VALRELIOPropertyInfoCollection
    {
        public GTPDBPropertyInfoCollection(string name)
            : base(name) { }


        internal void Add(GTPDBPropertyInfo item)
        {
            base.addItem(item);
        }

        /// <summary>
        /// Written once per metadata build: queryable is true only for Single relations, and
        /// treeAble is its opposite.
        /// </summary>
        internal bool queryable {
            set {
                this._queryAble = value;
            }
        }

        internal bool treeAble
        {
            set
            {
                this._treeAble = value;
            }
        }
        
    }

    [Serializable]
    public class GTPDBPropertyInfo : VALRELIOPropertyInfo
    {
        public GTPDBPropertyInfo(IGTPPropertyInfoCollection infos, string name)
            : base(infos, name)
        {
            
        }

        internal string displayName { 
            set {
                this._displayName = value;
            }
        }

        internal bool isVisible
        {
            set
            {
                this._isVisible = value;
            }
        }

        internal bool isExtData {
            set {
                this._isExtData = value;
            }
        }

        internal bool IsLeafNode
        {
            set {
                this._isLeafNode = value;
            }
        }
    }
}
