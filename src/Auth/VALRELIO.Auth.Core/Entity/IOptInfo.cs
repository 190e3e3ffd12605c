/*
 * Identifies the operator that the permission system passes in, as an ID plus a user, department
 * or role kind.
 */
namespace VALRELIO.Auth.Entity
{
    /// <summary>
    /// 操作者类型
    /// </summary>
    public enum OptObjectType
    {
        User,
        Dept,
        Role
    }

    /// <summary>
    /// 操作者信息，由权限系统传入
    /// </summary>
    public interface IOptInfo
    {
        string ObjectId { get; }

        OptObjectType ObjectType { get; }
    }
}
