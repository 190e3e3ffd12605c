// Stand-in for the VALRELIO organisation module (VALRELIO.Org), which is not to be had: departments,
// users and department level types kept in memory, filled by the caller; the adapters call these
// static methods by name.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Org
{
    public class Dept
    {
        public static readonly List<Dept> Depts = new List<Dept>();

        public long ID { get; set; }

        public string Name { get; set; }

        public long ParentID { get; set; }

        public bool IsLeaf { get; set; }

        public static IList GetAllDepts()
        {
            return Depts;
        }

        public static IList GetRootDepts()
        {
            return Depts.Where(d => d.ParentID == d.ID || !Depts.Any(p => p.ID == d.ParentID)).ToList();
        }

        // The three flags of the real module; the adapters pass false, which is what this stand-in serves.
        public static IList GetChildDepts(long parentID, bool flag1, bool flag2, bool flag3)
        {
            return Depts.Where(d => d.ParentID == parentID && d.ID != parentID).ToList();
        }

        public static IList GetDeptsByStr(string str, bool flag)
        {
            return Depts.Where(d => d.Name.Contains(str)).ToList();
        }
    }

    public class UserRel
    {
        public static readonly List<UserRel> Users = new List<UserRel>();

        public long ID { get; set; }

        public string Name { get; set; }

        public long DeptID { get; set; }

        /// <summary>
        /// 按姓名查找用户，页码从0开始
        /// </summary>
        public static PageInfo GetUsersPageList(string expression, int pageIndex, int pageSize, bool flag)
        {
            var users = Users.Where(u => string.IsNullOrEmpty(expression) || u.Name.Contains(expression)).ToList();

            return new PageInfo
            {
                data = users.Skip(pageSize * pageIndex).Take(pageSize).ToList(),
                pageCount = (users.Count + pageSize - 1) / pageSize,
                pageIndex = pageIndex
            };
        }
    }

    public class DeptLevelType
    {
        public static readonly List<DeptLevelType> Types = new List<DeptLevelType>();

        public long Id { get; set; }

        public string Value { get; set; }

        public static IList GetList()
        {
            return Types;
        }
    }
}
