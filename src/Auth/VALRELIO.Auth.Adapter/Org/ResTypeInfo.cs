using System;
using VALRELIO.Auth.Core.Adapter;

namespace VALRELIO.Auth.Adapter.Org
{
    /// <summary>
    /// 组织资源同时包含部门和用户信息，
    /// 前端需要提供当前选择的资源是部门还是用户
    /// 为此特定义ResTypeInfo序列化类
    /// 传入此type类型的参数，即可由OrgAdapterFactory创建出相应资源类型的OrgAdapter和UserAdapter
    /// </summary>
    [Serializable]
    public class ResTypeInfo : IAdapterInfo
    {
        /// <summary>
        /// Only Org and User select an adapter in OrgAdapterFactory.
        /// </summary>
        public OrgTypeEnum ResType { get; set; }
    }

    /// <summary>
    /// Role has no case in OrgAdapterFactory, so it falls back to the DeserializeInfo path.
    /// </summary>
    [Serializable]
    public enum OrgTypeEnum
    {
        /// <summary>
        /// 组织
        /// </summary>
        Org,

        /// <summary>
        /// 用户
        /// </summary>
        User,

        /// <summary>
        /// 角色
        /// </summary>
        Role
    }
}
