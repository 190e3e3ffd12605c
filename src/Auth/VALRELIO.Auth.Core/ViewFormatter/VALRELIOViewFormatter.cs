/*
 * Declares the data shapes and formatter contracts through which adapters present resources as
 * metadata, as paged grids, as plain lists or as trees. Each ...FormatAble interface lets an
 * adapter hand out its matching formatter. VALRELIOViewFormatter is a tree formatter that owns no
 * data. It forwards root and child requests to two delegates supplied by its creator, together
 * with the primary and display key names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VALRELIO.Auth.Core.Adapter;

namespace VALRELIO.Auth.ViewFormatter
{
    #region 数据
    /// <summary>
    /// 权限元数据
    /// </summary>
    public class AuthMetaData
    {
        public string Name { get; set; }

        public string ExtName { get; set; }
    }

    /// <summary>
    /// 分页数据
    /// </summary>
    public class PageInfo
    {
        /// <summary>
        /// data is untyped, so the caller must know what the page holds. AuthResEntityPageInfo
        /// below carries permission resources with a typed list.
        /// </summary>
        public object data { get; set; }

        public int pageCount { get; set; }

        public int pageIndex { get; set; }
    }

    /// <summary>
    /// 权限资源分页数据
    /// </summary>
    public class AuthResEntityPageInfo
    {
        public List<IAuthResEntity> data { get; set; }

        public int pageCount { get; set; }

        public int pageIndex { get; set; }
    }
    #endregion

    #region 格式化器
    public interface IGTPViewFormatter
    {
        string PrimaryKey { get; }

        string DisplayKey { get; }

        string ExtDataKey { get; }
    }

    public interface IGTPGridViewFormatter : IGTPViewFormatter
    {
        IList GetList();
    }

    public interface IGTPGridPageViewFormatter : IGTPViewFormatter
    {
        /// <summary>
        /// Both paged formatters take a query type value, an expression, a page size and a page
        /// index. Whether pageIndex counts from zero is left to each implementation.
        /// </summary>
        PageInfo GetListByPageIndex(string queryTypeKeyValue, string expression, int pageSize, int pageIndex);
    }

    public interface IGTPAuthGridPageViewFormatter : IGTPViewFormatter
    {
        AuthResEntityPageInfo GetAuthEntityPageInfo(string queryTypeKeyValue, string expression, int pageSize, int pageIndex);
    }

    /// <summary>
    /// Because this extends ITreeResourceAdapter, a tree formatter can be passed wherever a tree
    /// adapter is expected.
    /// </summary>
    public interface IGTPTreeViewFormatter : IGTPViewFormatter, ITreeResourceAdapter
    {
    }

    public interface IGridViewFormatAble
    {
        IGTPGridViewFormatter GetGridFormatter();
    }

    public interface IGridPageViewFormatAble
    {
        IGTPGridPageViewFormatter GetPageGridFormatter();
    }

    public interface IAuthGridPageViewFormatAble
    {
        IGTPAuthGridPageViewFormatter GetAuthPageGridFormatter();
    }

    public interface ITreeViewFormatAble
    {
        IGTPTreeViewFormatter GetTreeFormatter();
    }

    /// <summary>
    /// 树格式化器，由根节点和子节点函数提供资源
    /// </summary>
    public class VALRELIOViewFormatter : IGTPTreeViewFormatter
    {
        /// <summary>
        /// The delegates are invoked on every request and nothing is cached, so each call reflects
        /// the current data behind them.
        /// </summary>
        private readonly Func<List<AuthResEntity>> rootFunc;

        private readonly Func<string, string, int, List<AuthResEntity>> childFunc;

        public VALRELIOViewFormatter(Func<List<AuthResEntity>> rootFunc, Func<string, string, int, List<AuthResEntity>> childFunc, string primaryKey, string displayKey)
        {
            this.rootFunc = rootFunc;
            this.childFunc = childFunc;
            this.PrimaryKey = primaryKey;
            this.DisplayKey = displayKey;
        }

        public string PrimaryKey { get; private set; }

        public string DisplayKey { get; private set; }

        /// <summary>
        /// This tree formatter never has an extension data key.
        /// </summary>
        public string ExtDataKey
        {
            get
            {
                return string.Empty;
            }
        }

        public List<AuthResEntity> GetRootResource()
        {
            return this.rootFunc();
        }

        /// <summary>
        /// The arguments are passed through unchanged, so their meaning, and how level is counted,
        /// is decided by childFunc.
        /// </summary>
        public List<AuthResEntity> GetChildResources(string typeName, string parentID, int level)
        {
            return this.childFunc(typeName, parentID, level);
        }
    }
    #endregion
}
