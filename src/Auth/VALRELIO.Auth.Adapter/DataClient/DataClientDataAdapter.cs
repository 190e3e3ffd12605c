/*
 * Turns rows from configured SQL queries into a tree of authorization resources and into paged
 * lists. The serialized string given to the constructor is parsed into a DataJsonContract by
 * DeserializeByStr. Every query wraps MasterSql or ChildSql as a subquery and swaps placeholder
 * tokens for column names taken from that contract. GetRootResource returns the top master rows.
 * GetChildResources returns master children, detail rows or both for one parent ID, and tags each
 * result "Master" or "Detail" so that the tag passed back on the next expansion picks the right
 * branch. The tree formatter and the metadata builder both reuse these two methods.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.ViewFormatter;
using VALRELIO.Auth.Serialization;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Auth.Adapter.DataClient
{

    /// <summary>
    /// 自定义数据源Adapter
    /// </summary>
    public class DataClientDataAdapter : ResAdapter,ITreeResourceAdapter,IResAdapter,IMetaInfoAble,IAuthGridPageViewFormatAble,IGridPageViewFormatAble,ITreeViewFormatAble,IGTPGridPageViewFormatter,IGTPAuthGridPageViewFormatter,IGTPViewFormatter
    {
        #region 常量
        /// <summary>
        /// Master and Detail are the type tags put on every returned entity and expected back as
        /// typeName in GetChildResources; any other value makes it throw.
        /// </summary>
        static string Master = "Master";
        static string Detail = "Detail";
        /// <summary>
        /// Name of an optional result column. InnerExecute copies its value into Type, but
        /// GetRootResource and GetChildResources then overwrite Type with Master or Detail.
        /// </summary>
        static string Type = "NODE__TYPE__";
        #endregion

        #region 属性
        /// <summary>
        /// Set only through SetAuthDataItemCode and returned both by this override and by the
        /// explicit IResAdapter property further down.
        /// </summary>
        private string authDataItemCode;
        public override string AuthDataItemCode
        {
            get
            {
                return this.authDataItemCode;
            }
        }

        /// <summary>
        /// 从GTPAuth调用
        /// auth中存储实体资源时，是存储的实体对象类型名和ID，
        /// 层级关系是由实体自身关系决定的。只有作为权限根资源的实体，
        /// 资源是作为该实体的权限控制类型的一个成员被处理的
        /// </summary>
        public string ExtDataKey
        {
            get
            {
                return string.Empty;
            }
        }
        #endregion

        public void SetAuthDataItemCode(string authDataItemCode)
        {
            this.authDataItemCode = authDataItemCode;
        }

        #region 构造函数
        /// <summary>
        /// No state of its own is set here. DataInfo stays null until DeserializeByStr assigns it,
        /// and every query method dereferences it.
        /// </summary>
        internal DataClientDataAdapter(string str, string scenarios)
            : base(str, scenarios)
        {
        }
        #endregion

        #region 属性
        /// <summary>
        /// Holds the query texts, column names and flags that every query and row mapping below
        /// reads.
        /// </summary>
        internal DataJsonContract DataInfo { get; set; }
        #endregion

        protected override void DeserializeByStr(string deserializeStr)
        {
            // Replaces DataInfo as a whole with the configuration parsed from deserializeStr.
            this.DataInfo = JsonSerializer.ToObject(new DataJsonContract(), deserializeStr);
        }

        public void SetScenarios(string scenarios)
        {
            // Overwrites the base class's scenarios field after construction.
            base.scenarios = scenarios;
        }

        /// <summary>
        /// Returns the value of the first name in columnNames that is non-null and exists in the
        /// row's table, otherwise defValue. The first matching column wins even if its value is
        /// empty, and DBNull gives an empty string. Example: with names ("ID", "DID"), a master row
        /// that has ID yields ID, and a detail row that has only DID yields DID.
        /// </summary>
        private string GetReaderInfo(string defValue ,DataRow dr,params string[] columnNames)
        {
            foreach (string item in columnNames)
            {
                if(item != null && dr.Table.Columns.Contains(item))
                {
                    return dr[item].ToString();
                }
            }
            return defValue;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' literal: O'Neil becomes
        /// O''Neil. Null stays null, and AppendFormat renders null as an empty string, so a null
        /// parentID compares against ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Opens a data access object for DataSourceName on each call and disposes it when the
        /// using block ends. The returned DataSet is disconnected, so it stays readable afterwards.
        /// </summary>
        private DataSet InnerExecuteDataSet(string sql)
        {
            using (var sqlHelper = GSqlDataAccessFactory.GetDataAccess(this.DataInfo.DataSourceName))
            {
                sqlHelper.OpenDatabase();
                return sqlHelper.SelectDataSet(sql);
            }
        }

        /// <summary>
        /// Maps the rows of the first result table only. A result with no tables or no rows gives
        /// an empty list.
        /// </summary>
        private List<AuthResEntity> InnerExecute(string sql)
        {

            var result = new List<AuthResEntity>();

            var dataSet = InnerExecuteDataSet(sql);

            if (dataSet.Tables.Count>0)
            {
                foreach (DataRow item in dataSet.Tables[0].Rows)
                {
                    var info = new AuthResEntity();

                    // Master column names are probed before detail ones, so one mapping serves
                    // both master and detail queries.
                    info.ID = GetReaderInfo(string.Empty, item, this.DataInfo.MasterTableIdKeyWord, this.DataInfo.DetailIdKeyWord);

                    info.Name = GetReaderInfo(string.Empty, item, this.DataInfo.MasterTableNameKeyWord, this.DataInfo.DetailTableNameKeyWord);

                    info.ParentID = GetReaderInfo(string.Empty, item, this.DataInfo.MasterTableParentIdKeyWord, this.DataInfo.DetailFkKeyWord);

                    // HasChild names the column to read. If HasChild is null or the column is
                    // absent, the default "True" makes the row a leaf. A value of 1 or true (in
                    // any case) marks a leaf; 0, false or DBNull (read as "") marks a row with
                    // children.
                    var isleaf = GetReaderInfo(true.ToString(), item, this.DataInfo.HasChild);

                    info.IsLeaf = (isleaf == "1" || isleaf.ToLower() == "true");

                    if (dataSet.Tables[0].Columns.Contains(Type))
                    {
                        info.Type = GetReaderInfo(string.Empty, item, Type);
                    }

                    result.Add(info);
                }

            }
            return result;
        }


        public List<AuthResEntity> GetChildResources(string typeName, string parentID,int level)
        {
            var sql = new StringBuilder();

            var result = new List<AuthResEntity>();

            var master = new List<AuthResEntity>();

            var detail = new List<AuthResEntity>();

            // The Master branch can run two queries: master rows whose parent column equals
            // parentID, when the master is a tree, and detail rows whose foreign key equals
            // parentID, when the relation has details. The level argument is not read.
            if (typeName == Master)
            {
                //添加树本身
                if (this.DataInfo.MsterTableIsTree)
                {

                    sql.Clear();

                    // Example: MasterSql "SELECT * FROM Dept", parentID 10 and parent column
                    // PARENT_ID give SELECT * FROM (SELECT * FROM Dept) as MASTER WHERE
                    // MASTER.PARENT_ID = '10'. The placeholder is replaced only after the ORDER BY
                    // is appended, so the Replace covers the whole text, including MasterSql
                    // itself.
                    sql.AppendFormat("\r\nSELECT * FROM ({0}) as MASTER WHERE MASTER.<#PID#> = '{1}'", this.DataInfo.MasterSql, EscapeSqlValue(parentID));

                    if (!string.IsNullOrEmpty(this.DataInfo.MasterSortName))
                    {
                        sql.AppendFormat("\r\nORDER BY {0}", this.DataInfo.MasterSortName);
                    }

                    sql.Replace("<#PID#>", this.DataInfo.MasterTableParentIdKeyWord);

                    master = InnerExecute(sql.ToString());

                    master.ForEach((item) =>
                    {
                        // The Master tag routes the expansion of these nodes back into this
                        // branch.
                        item.Type = Master;
                    });
                }

                //添加主子关系
                if (this.DataInfo.RelationType == DataRelationType.MasterDetail || this.DataInfo.RelationType == DataRelationType.TreeMasterDetail)
                {
                    sql.Clear();

                    sql.AppendFormat("\r\nSELECT * FROM ({0}) AS DETTAIL WHERE DETTAIL.<#FK#> = '{1}' ", this.DataInfo.ChildSql, EscapeSqlValue(parentID));
                    if (!string.IsNullOrEmpty(this.DataInfo.DetailSortName))
                    {
                        sql.AppendFormat("\r\nORDER BY {0}", this.DataInfo.DetailSortName);
                    }

                    // Detail rows hang under a master through the foreign key column, not through
                    // a parent column.
                    sql.Replace("<#FK#>", this.DataInfo.DetailFkKeyWord);

                    detail = InnerExecute(sql.ToString());

                    // When the detail table is not a tree, its rows are forced to leaves so they
                    // cannot be expanded. Tree detail rows keep the leaf flag read from the
                    // HasChild column.
                    if (!this.DataInfo.DetailTableIsTree)
                    {
                        detail.ForEach((item) =>
                        {
                            item.IsLeaf = true;
                        });
                    }

                    detail.ForEach((item) =>
                    {
                        // The Detail tag sends the expansion of these rows to the branch below,
                        // which follows detail-to-detail parent links.
                        item.Type = Detail;
                    });

                }
            }
            else if (typeName == Detail)
            {
                //树
                sql.Clear();

                // Only detail rows are queried here, matched on DetailTableParentIdKeyWord. Master
                // rows never appear under a detail node.
                sql.AppendFormat("\r\nSELECT * FROM ({0}) AS DETTAIL WHERE DETTAIL.<#PID#> = '{1}'", this.DataInfo.ChildSql, EscapeSqlValue(parentID));
                if (!string.IsNullOrEmpty(this.DataInfo.DetailSortName))
                {
                    sql.AppendFormat("\r\nORDER BY {0}", this.DataInfo.DetailSortName);
                }

                sql.Replace("<#PID#>", this.DataInfo.DetailTableParentIdKeyWord);

                detail = InnerExecute(sql.ToString());

                detail.ForEach((item) =>
                {
                    item.Type = Detail;
                });
            }
            else
            {
                // Any typeName other than Master or Detail, including null, throws.
                throw new Exception();
            }

            // Both lists are joined in an order set by MasterIsFirst. A list whose query did not
            // run stays empty.
            if (this.DataInfo.MasterIsFirst)
            {
                result.AddRange(master);
                result.AddRange(detail);
            }
            else
            {
                result.AddRange(detail);
                result.AddRange(master);
            }

            return result;
        }

        public List<AuthResEntity> GetRootResource()
        {
            var sql = new StringBuilder();

            // When the master is not a tree, every row of MasterSql is returned, with no filter
            // and no ORDER BY.
            sql.AppendFormat("\r\nSELECT * FROM ({0}) as MASTER ", this.DataInfo.MasterSql);

            if (this.DataInfo.MsterTableIsTree)
            {
                // A root is a row whose parent is not the ID of any row, is its own ID, or is
                // null. Example: rows (ID 1, parent null), (2, 1) and (3, 99) give roots 1 and 3,
                // because no row has ID 99.
                sql.AppendFormat("\r\nWHERE \r\n    MASTER.<#PID#> NOT IN (SELECT <#ID#> FROM ({0}) AS A) \r\n    OR MASTER.<#PID#> = MASTER.<#ID#>\r\n    OR MASTER.<#PID#> IS NULL\r\n", this.DataInfo.MasterSql);

                if (!string.IsNullOrEmpty(this.DataInfo.MasterSortName))
                {
                    sql.AppendFormat("\r\nORDER BY {0}", this.DataInfo.MasterSortName);
                }

                sql.Replace("<#PID#>", this.DataInfo.MasterTableParentIdKeyWord);

                sql.Replace("<#ID#>", this.DataInfo.MasterTableIdKeyWord);
            }

            var result = InnerExecute(sql.ToString());

            // If neither table is a tree, all roots are leaves. If the detail table is a tree, all
            // roots are shown as expandable. Otherwise the flag read from the HasChild column
            // stands.
            if (!this.DataInfo.DetailTableIsTree && !this.DataInfo.MsterTableIsTree)
            {
                result.ForEach((item) => { item.IsLeaf = true; });
            }

            if (this.DataInfo.DetailTableIsTree)
            {
                result.ForEach((item) => { item.IsLeaf = false; });
            }


            result.ForEach((item) =>
            {
                // The Master tag makes the first expansion of any root take the Master branch of
                // GetChildResources.
                item.Type = DataClientDataAdapter.Master;
            });

            return result;
        }

        public override IGTPPropertyInfoCollection GetMetaInfoList()
        {
            // Runs the root query and adds one property per root row. For MasterDetail and
            // TreeMasterDetail the key is "NAME"; otherwise it is the master name column. All root
            // entries therefore share one key and differ only in IsLeafNode.
            var infos = new GTPDBPropertyInfoCollection("$DataClient");

            var roots = GetRootResource();

            bool isTree = DataInfo.RelationType == DataRelationType.TreeMasterDetail || DataInfo.RelationType == DataRelationType.MasterDetail;

            foreach (var item in roots)
            {
                var key = isTree ? "NAME" : this.DataInfo.MasterTableNameKeyWord;

                var propertyInfo = new GTPDBPropertyInfo(infos, key);

                propertyInfo.displayName = isTree ? "Name" : this.DataInfo.MasterTableNameKeyWord;

                propertyInfo.isExtData = false;

                propertyInfo.IsLeafNode = item.IsLeaf;

                propertyInfo.isVisible = true;

                infos.Add(propertyInfo);
            }

            // Only Single relations add one extra-data property per ColumnInfo and become
            // queryable. Every other relation, TreeMaster included, is marked tree-able instead.
            if (DataInfo.RelationType == DataRelationType.Single)
            {
                foreach (var item in DataInfo.ColumnInfos)
                {
                    var propertyInfo = new GTPDBPropertyInfo(infos, item.Key);

                    propertyInfo.displayName = item.DisplayName;

                    propertyInfo.isExtData = true;

                    propertyInfo.IsLeafNode = true;

                    // A column is visible when its Value is "1" or "true" in any case.
                    propertyInfo.isVisible = item.Value == "1" || item.Value.ToLower() == "true";

                    infos.Add(propertyInfo);
                }
                infos.queryable = true;

                infos.treeAble = false;
            }
            else
            {
                infos.queryable = false;
                infos.treeAble = true;
            }

            return infos;
        }


        public override VALRELIO.Auth.ViewFormatter.AuthMetaData GetAuthMetaData()
        {
            return new AuthMetaData(){
                Name = "名称",
                ExtName = ""
            };
        }

        public override IGTPPropertyInfoCollection GetMetaChildInfoList(string parentId)
        {
            return null;
        }

        /// <summary>
        /// 树主键
        /// </summary>
        public string PrimaryKey
        {
            get
            {
                // Both the tree key and the display column come from the master configuration
                // alone, even when detail rows appear in the tree.
                return DataInfo.MasterTableIdKeyWord;
            }
        }

        /// <summary>
        /// 树显示
        /// </summary>
        public string DisplayKey
        {
            get { return DataInfo.MasterTableNameKeyWord; }
        }

        /// <summary>
        /// 如果不是权限控制类型，只支持单个类型的列表
        /// </summary>
        /// <param name="queryTypeKeyValue"></param>
        /// <param name="expression"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public PageInfo GetListByPageIndex(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
        {
            var result = new PageInfo();

            var sql = new StringBuilder();

            // pageIndex is zero-based: pageSize 20 with pageIndex 2 gives LIMIT 20 OFFSET 40,
            // which is rows 41 to 60. The expression goes in verbatim as the WHERE clause, and an
            // empty one becomes 1=1. queryTypeKeyValue is not read.
            sql.AppendFormat(@"SELECT * FROM ({3}) as ListGrid WHERE {2} LIMIT {0} OFFSET {1}", pageSize, pageSize * pageIndex, (string.IsNullOrEmpty(expression) ? "1=1" : expression), DataInfo.MasterSql);

            // The first table's DefaultView becomes the page data, and GetAuthEntityPageInfo casts
            // it back to DataView.
            var dvData = this.InnerExecuteDataSet(sql.ToString()).Tables[0].DefaultView;

            result.data = dvData;

            // pageCount gets the number of rows in the returned view, for example 20 for a full
            // page of size 20.
            result.pageCount = dvData.Count;

            result.pageIndex = pageIndex;

            return result;
        }

        public AuthResEntityPageInfo GetAuthEntityPageInfo(string queryTypeKeyValue, string expression, int pageSize, int pageIndex)
        {
            var result = new AuthResEntityPageInfo();

            // Reuses the paged query and turns each row into an entity through the master ID and
            // name columns.
            var plain = this.GetListByPageIndex(queryTypeKeyValue, expression, pageSize, pageIndex);

            var dvDataPlain = (DataView)plain.data;

            var list = new List<IAuthResEntity>();

            foreach (DataRowView item in dvDataPlain)
            {
                var entity = new AuthResEntity();

                // A DBNull cell is not null, but its ToString is empty, so a row with a DBNull ID
                // is dropped by the check below. The list can therefore be shorter than pageCount.
                entity.ID = item[DataInfo.MasterTableIdKeyWord] != null ? item[DataInfo.MasterTableIdKeyWord].ToString() : "";

                entity.Name = item[DataInfo.MasterTableNameKeyWord] != null ? item[DataInfo.MasterTableNameKeyWord].ToString() : "";
                
                if(!string.IsNullOrEmpty(entity.ID))
                {
                    list.Add(entity);
                }
            }

            result.data = list;

            result.pageCount = plain.pageCount;

            result.pageIndex = plain.pageIndex;

            return result;
        }

        public override IGTPGridPageViewFormatter GetPageGridFormatter()
        {
            // This one instance serves as both the grid formatter and the auth grid formatter.
            return this;
        }

        public override IGTPAuthGridPageViewFormatter GetAuthPageGridFormatter()
        {
            return this;
        }

        /// <summary>
        /// The explicit implementations return the same backing field as the override, and report
        /// that function loading is not supported.
        /// </summary>
        string IResAdapter.AuthDataItemCode
        {
            get { return this.authDataItemCode; }
        }

        bool IResAdapter.SupportFunctionLoader
        {
            get { return false; }
        }

        VALRELIO.Auth.ViewFormatter.IGTPTreeViewFormatter ITreeViewFormatAble.GetTreeFormatter()
        {
            // The formatter calls back into GetRootResource and GetChildResources on each request.
            // "ID" and "Name" match the properties set on each AuthResEntity.
            return new VALRELIOViewFormatter(() =>
            {
                return GetRootResource();
            }, (getTypeName, parentId, level) =>
            {
                return GetChildResources(getTypeName, parentId, level);
            }, "ID", "Name");
        }

        public override List<AuthResEntity> GetScriptFunctions()
        {
            // An empty list is returned instead of null, so callers can enumerate it directly.
            return new List<AuthResEntity>();
        }

    }
}
