/*
 * Checks the organisation adapters and the generic entity adapter over in-memory departments,
 * users and level types, with each adapter made by the OrgAdapter factory. The static constructor
 * seeds the shared lists once, so every test sees the same data: department 1 at the top, 2 and 4
 * under it, and 3 under 2. Cases cover type dispatch, flat and tree resources, the optdefined and
 * roledefined scenarios, search pages and script function strings.
 */
using System.Collections;
using System.Linq;
using VALRELIO.Auth.Adapter.Entity;
using VALRELIO.Auth.Adapter.Org;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Org;
using Xunit;

namespace VALRELIO.Auth.Adapter.Tests
{
    public class OrgAdapterTests
    {
        /// <summary>
        /// Minimal operator info that carries the id and object type used in script formatting.
        /// </summary>
        private class OptInfo : IOptInfo
        {
            public string ObjectId { get; set; }

            public OptObjectType ObjectType { get; set; }
        }

        /// <summary>
        /// A static constructor runs once per class, so the static lists are filled a single time.
        /// </summary>
        static OrgAdapterTests()
        {
            Dept.Depts.AddRange(new[]
            {
                new Dept { ID = 1, Name = "总部", ParentID = 0, IsLeaf = false },
                new Dept { ID = 2, Name = "研发部", ParentID = 1, IsLeaf = false },
                new Dept { ID = 3, Name = "研发一组", ParentID = 2, IsLeaf = true },
                new Dept { ID = 4, Name = "销售部", ParentID = 1, IsLeaf = true }
            });
            DeptLevelType.Types.AddRange(new[] { new DeptLevelType { Id = 1, Value = "一级部门" }, new DeptLevelType { Id = 2, Value = "二级部门" } });
            UserRel.Users.AddRange(new[] { new UserRel { ID = 7, Name = "张三" }, new UserRel { ID = 8, Name = "李四" }, new UserRel { ID = 9, Name = "王五" } });
        }

        private static IResAdapter Org(string serializeStr, string scenarios = null)
        {
            return DataClientAdapterTests.GetAdapter("OrgAdapter", serializeStr, scenarios);
        }

        private static string Ids(IEnumerable list)
        {
            return string.Join(",", list.Cast<IAuthResEntity>().Select(r => r.ID));
        }

        [Fact]
        public void EntityAdapterListsAnyTypeFlat()
        {
            // The lowercase name resolves to VALRELIO.Org.DeptLevelType because the type lookup
            // ignores case.
            var adapter = (EntityAdapter)DataClientAdapterTests.GetAdapter("EntityAdapter", "{\"TypeName\":\"valrelio.org.deptleveltype\"}", null);

            var roots = adapter.GetRootResource();
            Assert.Equal(2, roots.Count);
            // With no leaf property, every node is a leaf.
            Assert.All(roots, r => Assert.True(r.IsLeaf && r.Type == "VALRELIO.Org.DeptLevelType"));
            Assert.Empty(adapter.GetChildResources(roots[0].Type, "1", 1));
            // The trailing ';' in the mapping is dropped, and Value maps onto Name.
            Assert.Equal("二级部门", adapter.GetRootResource("Id:ID;Value:Name;", null)[1].Name);
            // An empty mapping copies same-named properties, just as null does.
            Assert.Equal(2, adapter.GetRootResource("", null).Count);

            Assert.Equal("二级部门", ((DeptLevelType)adapter.GetGridFormatter().GetList()[1]).Value);
            Assert.Equal(new[] { "Id", "Value" }, adapter.GetMetaInfoList().Items.Select(i => i.Name));
            // pageSize 1 with pageIndex 1 gives the second level type, and pageCount is (2+0)/1 =
            // 2.
            var page = adapter.GetPageGridFormatter().GetListByPageIndex(null, null, 1, 1);
            Assert.Equal("二级部门", ((IList)page.data).Cast<DeptLevelType>().Single().Value);
            Assert.Equal(2, page.pageCount);
        }

        [Fact]
        public void FactoryDispatchesByResTypeAndTypeName()
        {
            // ResType 0 gives the department adapter and 1 the user adapter. A TypeName is matched
            // ignoring case, and other types fall back to EntityAdapter.
            Assert.IsType<OrgAdapter>(Org("{\"ResType\":0}"));
            Assert.IsType<UserAdapter>(Org("{\"ResType\":1}"));
            Assert.IsType<OrgAdapter>(Org("{\"TypeName\":\"valrelio.org.dept\"}"));
            Assert.IsType<UserAdapter>(Org("{\"TypeName\":\"VALRELIO.ORG.USERREL\"}"));
            Assert.IsType<EntityAdapter>(Org("{\"TypeName\":\"VALRELIO.Org.DeptLevelType\"}"));

            var factory = new OrgAdapterFactory();
            Assert.Equal(new[] { "VALRELIO.Org.Dept", "VALRELIO.Org.UserRel" }, factory.EntityTypeNames);
            Assert.IsType<UserAdapter>(factory.GetEntityAdapter(new DeserializeInfo { TypeName = "VALRELIO.Org.UserRel" }, null));
        }

        [Fact]
        public void DepartmentTreeComesFromRootAndChildDepts()
        {
            var adapter = (OrgAdapter)Org("{\"ResType\":0}");

            var roots = adapter.GetRootResource();
            // Department 1 is the only root because its ParentID 0 matches no department.
            Assert.Equal("1", Ids(roots));
            Assert.False(roots[0].IsLeaf);

            var children = adapter.GetChildResources(roots[0].Type, "1", 1);
            Assert.Equal("2,4", Ids(children));
            // Leaf flags come from Dept.IsLeaf: 研发部 has a child and 销售部 has none.
            Assert.Equal(new[] { false, true }, children.Select(r => r.IsLeaf));
            Assert.True(adapter.GetMetaInfoList().TreeAble);
        }

        [Fact]
        public void OptDefinedAddsTheRelatedRootAndLevelTypes()
        {
            var adapter = (OrgAdapter)Org("{\"ResType\":0}", "optdefined");

            var roots = adapter.GetRootResource();
            // The optdefined scenario puts a "#" node named 相关部门 ahead of the real roots.
            Assert.Equal("#,1", Ids(roots));
            Assert.Equal("相关部门", roots[0].Name);
            Assert.False(roots[0].IsLeaf);

            var levels = adapter.GetChildResources(roots[0].Type, "#", 1);
            // Its children are the level types, with ids prefixed by '#'.
            Assert.Equal("#1,#2", Ids(levels));
            Assert.Equal("二级部门", levels[1].Name);
            Assert.True(levels[1].IsLeaf);

            // Child departments are followed by the level type nodes.
            Assert.Equal("2,4,#1,#2", Ids(adapter.GetChildResources(roots[1].Type, "1", 1)));
        }

        [Fact]
        public void SearchPageListsMatchingDepartments()
        {
            var adapter = (OrgAdapter)Org("{\"ResType\":0}");

            // The search expression keeps departments whose names contain it, in list order.
            var page = adapter.GetPageGridFormatter().GetListByPageIndex(null, "研发", 10, 0);
            Assert.Equal(new[] { "研发部", "研发一组" }, ((IList)page.data).Cast<Dept>().Select(d => d.Name));
            Assert.Equal("2,3", Ids(adapter.GetAuthPageGridFormatter().GetAuthEntityPageInfo(null, "研发", 10, 0).data));
        }

        [Theory]
        [InlineData("SubDept", "SubDept('u1','1')")]
        [InlineData(" CURRENTDEPT ", "CurrentDept('u1','1')")]
        [InlineData("currentAndSubDept", "CurrentAndSubDept('u1','1')")]
        [InlineData("GetCurrentUserLevelXDept: 2", "GetCurrentUserLevelXDept('u1','1',2)")]
        [InlineData("OtherFunction", "OtherFunction")]
        public void ScriptFunctionsAreFormattedWithTheOperator(string value, string expected)
        {
            // Known function names, trimmed and matched ignoring case, receive the operator id and
            // object type as arguments. A number after ':' becomes a third argument, and an
            // unknown name comes back unchanged.
            var optInfo = new OptInfo { ObjectId = "u1", ObjectType = OptObjectType.Dept };

            Assert.Equal(expected, Org("{\"ResType\":0}").GetScriptFunctionFormatString(optInfo, value));
        }

        [Fact]
        public void UsersPageAndRoleDefinedChildMetaInfo()
        {
            // Three users with pageSize 2 and pageIndex 1 leave only 王五 on the second page.
            var page = ((UserAdapter)Org("{\"ResType\":1}")).GetPageGridFormatter().GetListByPageIndex(null, "", 2, 1);
            Assert.Equal(new[] { "王五" }, ((IList)page.data).Cast<UserRel>().Select(u => u.Name));

            // Only the roledefined scenario adds the three Boolean extension fields for a
            // department parent; without it the list is empty.
            var meta = ((UserAdapter)Org("{\"ResType\":1}", "roledefined")).GetMetaChildInfoList("VALRELIO.Org.Dept");
            Assert.Equal(new[] { "HasPTUser", "HasChildDeptUser", "IsInCharge" }, meta.Items.Select(i => i.Name));
            Assert.All(meta.Items, i => Assert.True(i.IsExtData && ((VALRELIOEntityPropertyInfo)i).PropertyType == VALRELIOEntityPropertyInfoType.Boolean));
            Assert.Empty(((UserAdapter)Org("{\"ResType\":1}")).GetMetaChildInfoList("VALRELIO.Org.Dept").Items);
        }
    }
}
