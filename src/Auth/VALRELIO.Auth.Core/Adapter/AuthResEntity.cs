/*
 * Describes one permission resource node by ID and name, with a parent link, a leaf flag that
 * starts as true and a type string.
 */
using System;

namespace VALRELIO.Auth.Core.Adapter
{
    /// <summary>
    /// 权限资源
    /// </summary>
    public interface IAuthResEntity
    {
        string ID { get; }

        string Name { get; }
    }

    /// <summary>
    /// 权限资源，默认为叶子节点
    /// </summary>
    [Serializable]
    public class AuthResEntity : IAuthResEntity
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string ParentID { get; set; }

        public bool IsLeaf { get; set; } = true;

        public string Type { get; set; }
    }
}
