/*
 * Department resource adapter. The constructor binds it to a fixed department type name, and the
 * overrides send entity, root, child and query requests to named operations through ExcuteList. In
 * the "optdefined" scenario, matched after trimming and in any case, roots get an extra "#" node
 * placed first, and child lists get department-level entries whose IDs start with "#".
 * GetScriptFunctionFormatString turns option keywords into function-call text.
 */
using System.Collections.Generic;
using System.Collections;
using VALRELIO.Auth.Adapter.Org;
using System;
using VALRELIO.Auth.Adapter.Entity;
using VALRELIO.Auth.Serialization;
using VALRELIO.Auth.Core.Adapter;

namespace VALRELIO.Auth.Adapter.Org
{
    /// <summary>
    /// 部门实体树Adapter
    /// </summary>
    public class OrgAdapter : VALRELIO.Auth.Adapter.Entity.EntityAdapter
    {
        #region 构造函数
        internal OrgAdapter(string scenarios)
            : base(scenarios)
        {
            Init("VALRELIO.Org.Dept");
        }
        #endregion

        #region EntityAdapterBase 重载
        protected override IList getEntityList()
        {
            return ExcuteList("GetAllDepts");
        }

        protected override IList getRootList()
        {
            return ExcuteList("GetRootDepts");
        }

        protected override VALRELIO.Auth.ViewFormatter.IGTPPropertyInfoCollection getMetaInfoList()
        {
            var infoCollection = base.getMetaInfoList() as VALRELIO.Auth.ViewFormatter.VALRELIOEntityPropertyInfoCollection;

            // Marks the inherited metadata collection as tree-able, so departments show as a tree.
            infoCollection.TreeAble = true;

            return infoCollection;
        }

        /// <summary>
        /// GTP框架把这些设计为无层级类型
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="parentID"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public override List<AuthResEntity> GetChildResources(string typeName, string parentID, int level)
        {
            var result = base.GetChildResources(null, "IsLeaf",typeName, parentID, level);

            // In this scenario the level entries are appended to every child list, whatever
            // parentID is. They come from the grid formatter of a DeptLevelType adapter built by
            // OrgAdapterFactory.
            if (this.scenarios != null && this.scenarios.Trim().ToLower().Equals("optdefined"))
            {

                var deserialInfo = new VALRELIO.Auth.Core.Adapter.DeserializeInfo();
                deserialInfo.TypeName = "VALRELIO.Org.DeptLevelType";

                var adapterFactory = new VALRELIO.Auth.Adapter.Org.OrgAdapterFactory();

                var entityAdapter = adapterFactory.GetEntityAdapter(deserialInfo,this.scenarios);

                var gridFormatter = (entityAdapter as VALRELIO.Auth.ViewFormatter.IGridViewFormatAble).GetGridFormatter();
                
                var list = gridFormatter.GetList();

                foreach (var item in list)
                {
                    // The Id and Value fields map to ID and Name. The "#" prefix keeps the entry
                    // IDs apart from numeric department IDs.
                    var resInfo = VALRELIO.Auth.Entity.EntityMapper.GetEntity<AuthResEntity>(item, "Id:ID;Value:Name");
                    resInfo.ID = "#"+ resInfo.ID;
	                result.Add(resInfo);
            	    
                }
            }

            return result;
        }

        public override string GetScriptFunctionFormatString(VALRELIO.Auth.Entity.IOptInfo optInfo,string value)
        {
            if (value.Trim().ToLower().IndexOf("getcurrentuserlevelxdept:") >= 0)
            {
                // The keyword may appear anywhere in value, in any case. Example:
                // "GetCurrentUserLevelXDept: 2" with ObjectId u1 and ObjectType 1 gives
                // GetCurrentUserLevelXDept('u1','1',2). Text after the first colon that is not an
                // integer throws FormatException.
                return "GetCurrentUserLevelXDept('" + optInfo.ObjectId + "','" + (int)optInfo.ObjectType + "'," + int.Parse(value.Split(':')[1].Trim()) + ")";
            }
            // The other keywords are matched exactly after trimming and lower-casing. Any other
            // value is returned unchanged, untrimmed.
            switch (value.Trim().ToLower())
            {
                case "subdept": return "SubDept('" + optInfo.ObjectId + "','" + (int)optInfo.ObjectType + "')";
                case "currentdept": return "CurrentDept('" + optInfo.ObjectId + "','" + (int)optInfo.ObjectType + "')";
                case "currentandsubdept": return "CurrentAndSubDept('" + optInfo.ObjectId + "','" + (int)optInfo.ObjectType + "')";
            }
            return value;
        }

        public override List<AuthResEntity> GetRootResource()
        {
            var result = base.GetRootResource(null, "IsLeaf");
            if (this.scenarios != null && this.scenarios.Trim().ToLower().Equals("optdefined"))
            {
                // A null root list from the base is replaced, so the synthetic node can still be
                // added.
                if (result == null)
                    result = new List<VALRELIO.Auth.Core.Adapter.AuthResEntity>();

                var resInfo = new VALRELIO.Auth.Core.Adapter.AuthResEntity();
                resInfo.ID = "#";
                resInfo.Name = "相关部门";
                resInfo.IsLeaf = false;

                // Inserted at index 0 so the synthetic node comes before all real roots.
                result.Insert(0, resInfo);
            }
            return result;
        }

        protected override IList getChildList(int level, string parentid)
        {
            // parentid must parse as a long; otherwise long.Parse throws.
            return ExcuteList("GetChildDepts", new object[] { long.Parse(parentid), false, false, false });
        }

        protected override IList queryEntitlyList(string queryTypeValue, string filterExpression)
        {
            return ExcuteList("GetDeptsByStr", new object[] { filterExpression, false });
        }
        #endregion
    }
}
