/*
 * Gives adapters a base class with default IResAdapter behaviour: no data item code, no function
 * loader, no script functions, and format strings that return the value unchanged. Subclasses must
 * supply deserialization, metadata and page formatters.
 */
using System.Collections.Generic;
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Core.Adapter
{
    /// <summary>
    /// 资源Adapter基类
    /// </summary>
    public abstract class ResAdapter : IResAdapter, IMetaInfoAble, IGridPageViewFormatAble, IAuthGridPageViewFormatAble
    {
        protected string scenarios;

        #region 构造函数
        /// <summary>
        /// scenarios is stored before DeserializeByStr runs, so the override can read it. That
        /// override runs inside this base constructor, before the derived constructor body. It must
        /// not rely on state that the derived constructor body sets.
        /// </summary>
        protected ResAdapter(string deserializeStr, string scenarios)
        {
            this.scenarios = scenarios;
            this.DeserializeByStr(deserializeStr);
        }
        #endregion

        #region IResAdapter 成员
        public virtual string AuthDataItemCode
        {
            get
            {
                return null;
            }
        }

        public virtual bool SupportFunctionLoader
        {
            get
            {
                return false;
            }
        }

        public virtual List<AuthResEntity> GetScriptFunctions()
        {
            return new List<AuthResEntity>();
        }

        /// <summary>
        /// The default is the identity: for example, a value of "X" returns "X" whatever optInfo
        /// holds.
        /// </summary>
        public virtual string GetScriptFunctionFormatString(IOptInfo optInfo, string value)
        {
            return value;
        }
        #endregion

        protected abstract void DeserializeByStr(string deserializeStr);

        public abstract IGTPPropertyInfoCollection GetMetaInfoList();

        public abstract IGTPPropertyInfoCollection GetMetaChildInfoList(string parentId);

        public abstract AuthMetaData GetAuthMetaData();

        public abstract IGTPGridPageViewFormatter GetPageGridFormatter();

        public abstract IGTPAuthGridPageViewFormatter GetAuthPageGridFormatter();
    }
}
