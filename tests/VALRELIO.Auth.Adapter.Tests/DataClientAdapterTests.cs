/*
 * Exercises the data client adapter against a temporary SQLite file that holds a master table and
 * a detail table. It covers flat lists, trees, master-detail children, grid pages and the tree
 * formatter. Each test builds its adapter from a JSON contract through the same attribute-based
 * factory lookup a host uses, and OrgAdapterTests reuses that lookup. The expected ids and orders
 * follow from the seeded rows.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;
using VALRELIO.Auth.Adapter.DataClient;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.ViewFormatter;
using Xunit;

namespace VALRELIO.Auth.Adapter.Tests
{
    public class DataClientAdapterTests
    {
        /// <summary>
        /// Created once, when the class is first used, and shared by all tests, which only read it.
        /// </summary>
        private static readonly string Db = CreateDb();

        /// <summary>
        /// 如宿主一样按AdapterFactory名称查找工厂并创建Adapter
        /// </summary>
        internal static IResAdapter GetAdapter(string factoryName, string serializeStr, string scenarios)
        {
            // Single requires exactly one factory type in the adapter assembly with that attribute
            // name; none or several throw.
            var type = typeof(DBAdapterFactory).Assembly.GetTypes().Single(t => t.GetCustomAttribute<AdapterFactoryAttribute>(false)?.Name == factoryName);
            return ((IResAdapterFactory)Activator.CreateInstance(type)).GetAdapter(serializeStr, scenarios);
        }

        private static string CreateDb()
        {
            // A new GUID file name per run keeps databases from clashing.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            using (var connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                var command = connection.CreateCommand();
                // Besides row 1 with a NULL parent, rows 2 (its own parent) and 5 (parent 9
                // missing) are roots. LEAF mixes '0'/'1' with 'false'/'true' so both forms are
                // read. Detail d1 hangs under master 1 by MID, and d2 hangs under d1 by DPID.
                command.CommandText = @"
CREATE TABLE master (ID TEXT, NAME TEXT, PID TEXT, SORT INT, LEAF TEXT, CODE TEXT);
INSERT INTO master VALUES ('1', 'Root B', NULL, 2, '0', 'c1'), ('2', 'Root A', '2', 1, 'false', 'c2'),
  ('3', 'Child Z', '1', 2, '1', 'c3'), ('4', 'Child Y', '1', 1, 'true', 'c4'), ('5', 'Orphan', '9', 3, '1', 'c5');
CREATE TABLE detail (DID TEXT, DNAME TEXT, MID TEXT, DPID TEXT);
INSERT INTO detail VALUES ('d1', 'Detail 1', '1', NULL), ('d2', 'Detail 2', NULL, 'd1');";
                command.ExecuteNonQuery();
            }
            return file;
        }

        private static DataClientDataAdapter Adapter(DataRelationType relationType, bool isTree, bool masterIsFirst)
        {
            // Property names must match the contract the adapter deserializes. ColumnInfos Value
            // "1" shows CODE and "0" hides SORT, as the single-list test asserts.
            var contract = new
            {
                DataSourceName = Db,
                RelationType = relationType,
                MasterSql = "SELECT * FROM master",
                MasterTableIdKeyWord = "ID",
                MasterTableNameKeyWord = "NAME",
                MasterTableParentIdKeyWord = "PID",
                MasterSortName = "SORT",
                HasChild = "LEAF",
                MsterTableIsTree = isTree,
                ColumnInfos = new[] { new { Key = "CODE", Value = "1", DisplayName = "编码" }, new { Key = "SORT", Value = "0", DisplayName = "排序" } },
                ChildSql = "SELECT * FROM detail",
                DetailIdKeyWord = "DID",
                DetailTableNameKeyWord = "DNAME",
                DetailFkKeyWord = "MID",
                DetailTableParentIdKeyWord = "DPID",
                MasterIsFirst = masterIsFirst
            };
            return (DataClientDataAdapter)GetAdapter("DataClientAdapter", System.Text.Json.JsonSerializer.Serialize(contract), null);
        }

        private static string Ids(System.Collections.Generic.IEnumerable<IAuthResEntity> list)
        {
            return string.Join(",", list.Select(r => r.ID));
        }

        [Fact]
        public void SingleListGivesEveryRowAsLeafAndItsMetaInfo()
        {
            var adapter = Adapter(DataRelationType.Single, false, true);

            // In Single mode rows come in table order, each a leaf of type Master, with no tree.
            var roots = adapter.GetRootResource();
            Assert.Equal("1,2,3,4,5", Ids(roots));
            Assert.All(roots, r => Assert.True(r.IsLeaf && r.Type == "Master"));
            Assert.Equal("Root B", roots[0].Name);

            var meta = adapter.GetMetaInfoList();
            Assert.Equal(7, meta.Items.Count);
            Assert.True(meta.QueryAble);
            Assert.False(meta.TreeAble);
            var code = meta.Items.Single(i => i.Name == "CODE");
            Assert.True(code.IsExtData && code.IsVisible && code.DisplayName == "编码");
            Assert.False(meta.Items.Single(i => i.Name == "SORT").IsVisible);

            Assert.Equal("名称", adapter.GetAuthMetaData().Name);
            Assert.Empty(adapter.GetScriptFunctions());

            adapter.SetAuthDataItemCode("Store");
            Assert.Equal("Store", ((IResAdapter)adapter).AuthDataItemCode);
        }

        [Fact]
        public void TreeRootsAndChildrenAreOrderedWithLeafFlagFromColumn()
        {
            var adapter = Adapter(DataRelationType.TreeMaster, true, true);

            var roots = adapter.GetRootResource();
            // Roots are ordered by SORT: row 2 (1), row 1 (2), then row 5 (3). LEAF '0' and
            // 'false' both give non-leaves.
            Assert.Equal("2,1,5", Ids(roots));
            Assert.Equal(new[] { false, false, true }, roots.Select(r => r.IsLeaf));

            var children = adapter.GetChildResources("Master", "1", 1);
            // Children of 1 are rows 3 and 4, returned by SORT value 1 then 2.
            Assert.Equal("4,3", Ids(children));
            Assert.All(children, r => Assert.True(r.IsLeaf && r.Type == "Master" && r.ParentID == "1"));
        }

        [Fact]
        public void MasterDetailChildrenHoldDetailRowsInTheGivenOrder()
        {
            var children = Adapter(DataRelationType.MasterDetail, true, true).GetChildResources("Master", "1", 1);
            // With MasterIsFirst, the master children come before the detail rows linked by MID.
            Assert.Equal("4,3,d1", Ids(children));
            Assert.True(children[2].IsLeaf && children[2].Type == "Detail" && children[2].Name == "Detail 1");
            Assert.Equal("4,3,d1", Ids(Adapter(DataRelationType.TreeMasterDetail, true, true).GetChildResources("Master", "1", 1)));

            var adapter = Adapter(DataRelationType.MasterDetail, true, false);
            // With MasterIsFirst false, the detail rows come first.
            Assert.Equal("d1,4,3", Ids(adapter.GetChildResources("Master", "1", 1)));

            // Detail nodes get detail children through DPID, at level 2.
            var details = adapter.GetChildResources("Detail", "d1", 2);
            Assert.Equal("d2", Ids(details));
            Assert.Equal("Detail", details[0].Type);

            // A type name that is neither Master nor Detail throws.
            Assert.ThrowsAny<Exception>(() => adapter.GetChildResources("Other", "1", 1));
        }

        [Fact]
        public void GridPagesFilterByExpressionAndCountPagesFromZero()
        {
            var adapter = Adapter(DataRelationType.Single, false, true);

            // pageSize 2 with pageIndex 1 skips rows 1 and 2 and returns rows 3 and 4, as a
            // DataView.
            var page = adapter.GetPageGridFormatter().GetListByPageIndex(null, null, 2, 1);
            var rows = ((DataView)page.data).Cast<DataRowView>().Select(r => r["ID"].ToString());
            Assert.Equal(new[] { "3", "4" }, rows);
            Assert.Equal(1, page.pageIndex);

            // An empty expression counts as no filter.
            Assert.Equal(5, ((DataView)adapter.GetPageGridFormatter().GetListByPageIndex(null, "", 10, 0).data).Count);

            // The expression filters on column values, and the matching row is mapped to an auth
            // entity.
            var auth = adapter.GetAuthPageGridFormatter().GetAuthEntityPageInfo(null, "NAME = 'Root A'", 10, 0);
            Assert.Equal("2", Ids(auth.data));
            Assert.Equal("Root A", auth.data[0].Name);
        }

        [Fact]
        public void TreeFormatterGivesTheSameRootsAndChildren()
        {
            var formatter = ((ITreeViewFormatAble)Adapter(DataRelationType.MasterDetail, true, true)).GetTreeFormatter();

            // The tree formatter returns the same order as the adapter's own resource methods.
            Assert.Equal("2,1,5", Ids(formatter.GetRootResource()));
            Assert.Equal("4,3,d1", Ids(formatter.GetChildResources("Master", "1", 1)));
            Assert.Equal("ID", formatter.PrimaryKey);
        }
    }
}
