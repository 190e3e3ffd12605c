/*
 * Holds the configuration the data-client adapter parses: the data source, the master and child
 * SQL that get wrapped as subqueries, the column names put into WHERE clauses and read from result
 * rows, sort clauses, tree flags and the relation type that decides which queries run.
 * DataRelationType values are separate bits (1, 2, 4, 8), but the adapter compares them only for
 * equality.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace VALRELIO.Auth.Adapter.DataClient
{
    /// <summary>
    /// 关系类型
    /// </summary>
    public enum DataRelationType
    {
        /// <summary>
        /// 单列表
        /// </summary>
        Single = 1,
        /// <summary>
        /// 主子
        /// </summary>
        MasterDetail = 1 << 1,
        /// <summary>
        /// 树
        /// </summary>
        TreeMaster = 1 << 2,
        /// <summary>
        /// 树+详细
        /// </summary>
        TreeMasterDetail = 1 << 3
    }

    /// <summary>
    /// Describes an extra column for Single lists. Key becomes the property name, a Value of "1" or
    /// "true" makes it visible, and DisplayName is the label.
    /// </summary>
    public sealed class ColumnInfo
    {
        public string Key { get; set; }

        public string Value { get; set; }
        /// <summary>
        /// 为了国际化
        /// </summary>
        public string DisplayName { get; set; }
    }

    [Serializable]
    [DataContract]
    public sealed class DataJsonContract
    {
        public DataJsonContract() { }

        [DataMember]
        public string DataSourceName { get; set; }

        [DataMember]
        public DataRelationType RelationType { get; set; }

        /// <summary>
        /// The sort names are appended verbatim after ORDER BY.
        /// </summary>
        [DataMember]
        public string MasterSortName { get; set; }

        [DataMember]
        public string MasterTableIdKeyWord { get; set; }

        [DataMember]
        public string MasterTableNameKeyWord { get; set; }

        [DataMember]
        public string MasterTableParentIdKeyWord { get; set; }

        public string DetailSortName { get; set; }

        [DataMember]
        public string DetailIdKeyWord { get; set; }

        [DataMember]
        public string DetailFkKeyWord { get; set; }

        [DataMember]
        public string DetailTableNameKeyWord { get; set; }

        [DataMember]
        public IList<ColumnInfo> ColumnInfos { get; set; }

        [DataMember]
        public string MasterSql { get; set; }

        [DataMember]
        public string ChildSql { get; set; }

        /// <summary>
        /// Names the result column whose value "1" or "true" marks a row as a leaf.
        /// </summary>
        [DataMember]
        public string HasChild { get; set; }

        [DataMember]
        public bool MsterTableIsTree { get; set; }

        [DataMember]
        public bool DetailTableIsTree { get; set; }

        [DataMember]
        public string DetailHasChild { get; set; }

        [DataMember]
        public string DetailTableParentIdKeyWord { get; set; }

        /// <summary>
        /// When true, master rows come before detail rows in child lists.
        /// </summary>
        [DataMember]
        public bool MasterIsFirst { get; set; }
    }
}
