/*
 * Stands in for the permission system to exercise three adapter factories end to end. It first
 * builds a throwaway SQLite file with a region table and a store table. It then adds sample
 * departments, users and level types to static lists. Each adapter is looked up by factory name
 * and created from a JSON string. The program then prints its tree, metadata, first page, a script
 * function format string or an entity list. Main is the only entry point, and every helper only
 * reads from the adapters it is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;
using VALRELIO.Auth.Adapter.DataClient;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Org;

namespace VALRELIO.Auth.Example
{
    /// <summary>
    /// 示例：代替权限系统加载三个Adapter工厂并显示其资源
    /// </summary>
    public static class Program
    {
        private class OptInfo : IOptInfo
        {
            public string ObjectId { get; set; }

            public OptObjectType ObjectType { get; set; }
        }

        public static void Main()
        {
            // The database is deleted first, so each run starts from the same seed rows and the
            // INSERTs do not duplicate data.
            var db = Path.Combine(Path.GetTempPath(), "valrelio-example.db");
            File.Delete(db);
            using (var connection = new SqliteConnection("Data Source=" + db))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = @"
CREATE TABLE region (ID TEXT, NAME TEXT, PID TEXT, SORT INT, LEAF TEXT);
INSERT INTO region VALUES ('1', '全国', NULL, 1, '0'), ('2', '华东', '1', 2, '0'), ('3', '华北', '1', 1, '1');
CREATE TABLE store (SID TEXT, SNAME TEXT, RID TEXT);
INSERT INTO store VALUES ('s1', '上海店', '2'), ('s2', '杭州店', '2');";
                command.ExecuteNonQuery();
            }

            Dept.Depts.AddRange(new[]
            {
                new Dept { ID = 1, Name = "总部", ParentID = 0, IsLeaf = false },
                new Dept { ID = 2, Name = "研发部", ParentID = 1, IsLeaf = true },
                new Dept { ID = 3, Name = "销售部", ParentID = 1, IsLeaf = true }
            });
            UserRel.Users.AddRange(new[] { new UserRel { ID = 10, Name = "张三", DeptID = 2 }, new UserRel { ID = 11, Name = "李四", DeptID = 3 } });
            DeptLevelType.Types.AddRange(new[] { new DeptLevelType { Id = 1, Value = "一级部门" }, new DeptLevelType { Id = 2, Value = "二级部门" } });

            // Backslashes in the path are doubled so the JSON stays valid. A Windows path such as
            // C:\Temp\x.db becomes C:\\Temp\\x.db inside the string. The column names given here
            // must match the CREATE TABLE statements above.
            var contract = "{\"DataSourceName\":\"" + db.Replace("\\", "\\\\") + "\",\"RelationType\":2,\"MasterSql\":\"SELECT * FROM region\","
                + "\"MasterTableIdKeyWord\":\"ID\",\"MasterTableNameKeyWord\":\"NAME\",\"MasterTableParentIdKeyWord\":\"PID\",\"MasterSortName\":\"SORT\","
                + "\"HasChild\":\"LEAF\",\"MsterTableIsTree\":true,\"ChildSql\":\"SELECT * FROM store\",\"DetailIdKeyWord\":\"SID\","
                + "\"DetailTableNameKeyWord\":\"SNAME\",\"DetailFkKeyWord\":\"RID\",\"MasterIsFirst\":true}";
            Show("DataClientAdapter", GetAdapter("DataClientAdapter", contract, null));

            // The same factory yields different adapters depending on the ResType value and the
            // scenarios string.
            var org = GetAdapter("OrgAdapter", "{\"ResType\":0}", "optdefined");
            Show("OrgAdapter {\"ResType\":0} optdefined", org);
            var optInfo = new OptInfo { ObjectId = "10", ObjectType = OptObjectType.User };
            // This prints the format string for the function value CurrentAndSubDept as seen by
            // the user with ID 10.
            Console.WriteLine("CurrentAndSubDept -> " + org.GetScriptFunctionFormatString(optInfo, "CurrentAndSubDept"));

            var users = GetAdapter("OrgAdapter", "{\"ResType\":1}", "roledefined");
            Console.WriteLine("== OrgAdapter {\"ResType\":1} roledefined");
            ShowPage((IAuthGridPageViewFormatAble)users);
            // The parent ID passed here is the full type name string.
            ShowMetaInfo(((IMetaInfoAble)users).GetMetaChildInfoList("VALRELIO.Org.Dept"));

            var levels = GetAdapter("EntityAdapter", "{\"TypeName\":\"VALRELIO.Org.DeptLevelType\"}", null);
            Console.WriteLine("== EntityAdapter VALRELIO.Org.DeptLevelType");
            // The non-generic list is cast element by element, so any element that is not a
            // DeptLevelType throws InvalidCastException.
            foreach (DeptLevelType level in ((IGridViewFormatAble)levels).GetGridFormatter().GetList())
            {
                Console.WriteLine("  " + level.Id + " " + level.Value);
            }
        }

        /// <summary>
        /// 按AdapterFactory名称查找工厂
        /// </summary>
        private static IResAdapter GetAdapter(string factoryName, string serializeStr, string scenarios)
        {
            // Only the assembly that contains DBAdapterFactory is searched, and inherited
            // attributes are ignored. Single throws when no type, or more than one type, carries
            // the requested name. Activator.CreateInstance then needs a public parameterless
            // constructor.
            var type = typeof(DBAdapterFactory).Assembly.GetTypes().Single(t => t.GetCustomAttribute<AdapterFactoryAttribute>(false)?.Name == factoryName);
            return ((IResAdapterFactory)Activator.CreateInstance(type)).GetAdapter(serializeStr, scenarios);
        }

        private static void Show(string title, IResAdapter adapter)
        {
            Console.WriteLine("== " + title);
            // These casts throw InvalidCastException for an adapter that does not also implement
            // the tree, metadata and paged-grid interfaces.
            var tree = (ITreeResourceAdapter)adapter;
            ShowTree(tree, tree.GetRootResource(), 1);
            ShowMetaInfo(((IMetaInfoAble)adapter).GetMetaInfoList());
            ShowPage((IAuthGridPageViewFormatAble)adapter);
        }

        private static void ShowTree(ITreeResourceAdapter tree, List<AuthResEntity> nodes, int level)
        {
            foreach (var node in nodes)
            {
                // Indentation is two spaces per level, and a trailing plus sign marks a node that
                // has children.
                Console.WriteLine(new string(' ', level * 2) + node.ID + " " + node.Name + (node.IsLeaf ? "" : " +"));
                if (!node.IsLeaf)
                {
                    // Children are requested with the parent's own level. Roots are printed at
                    // level 1, their children are fetched with level 1 and printed at level 2, and
                    // so on recursively until every branch reaches nodes with IsLeaf set.
                    ShowTree(tree, tree.GetChildResources(node.Type, node.ID, level), level + 1);
                }
            }
        }

        private static void ShowMetaInfo(IGTPPropertyInfoCollection infos)
        {
            Console.WriteLine("  meta info " + infos.Name + ": queryable " + infos.QueryAble + ", tree " + infos.TreeAble);
            foreach (var info in infos.Items)
            {
                Console.WriteLine("    " + info.Name + " (" + info.DisplayName + (info.IsExtData ? ", ext" : "") + ")");
            }
        }

        private static void ShowPage(IAuthGridPageViewFormatAble adapter)
        {
            // Requests the first page (index 0) of up to 10 entries, with no query type and an
            // empty expression.
            var page = adapter.GetAuthPageGridFormatter().GetAuthEntityPageInfo(null, "", 10, 0);
            Console.WriteLine("  page " + page.pageIndex + ": " + string.Join(", ", page.data.Select(e => e.ID + " " + e.Name)));
        }
    }
}
