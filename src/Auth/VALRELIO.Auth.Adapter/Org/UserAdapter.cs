/*
 * User-relation adapter bound to a fixed type name. Under a department parent and the
 * "roledefined" scenario, its child metadata gains three boolean extra properties, and paging goes
 * to a named operation.
 */
using VALRELIO.Auth.Adapter.Entity;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Auth.Core.Adapter;
using System;

namespace VALRELIO.Auth.Adapter.Org
{
    /// <summary>
    /// 用户Adapter
    /// </summary>
    public class UserAdapter : VALRELIO.Auth.Adapter.Entity.EntityAdapter
    {
        internal UserAdapter(string scenarios)
            : base(scenarios)
        {
            Init("VALRELIO.Org.UserRel");
        }

        protected override IGTPPropertyInfoCollection getMetaChildInfoList(string parentId)
        {
            var info = base.getMetaChildInfoList(parentId) as VALRELIOEntityPropertyInfoCollection;

            // parentId must equal the department type name exactly, including case. The scenario
            // is compared without regard to case.
            if (parentId.Equals("VALRELIO.Org.Dept") && !string.IsNullOrEmpty(this.scenarios) && this.scenarios.ToLower().Equals("roledefined"))
            {
                info.AddExtPropertyInfo("HasPTUser", "是否包含兼职用户", VALRELIOEntityPropertyInfoType.Boolean);
                info.AddExtPropertyInfo("HasChildDeptUser", "是否包含下级部门用户", VALRELIOEntityPropertyInfoType.Boolean);
                info.AddExtPropertyInfo("IsInCharge", "是否负责人", VALRELIOEntityPropertyInfoType.Boolean);
            }

            return info;
        }

        protected override PageInfo getPageList(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
        {
            // pageIndex is passed before pageSize, the reverse of this method's own parameter
            // order.
            return ExcutePage("GetUsersPageList", new object[] { expression, pageIndex, pageSize, true });
        }

    }
}
