/*
 * All behaviour is inherited, and only constructors are added. The protected scenarios-only
 * constructor lets subclasses such as OrgAdapter skip deserialization and call Init with a fixed
 * type name.
 */
using System;
using VALRELIO.Auth.Core.Adapter;
namespace VALRELIO.Auth.Adapter.Entity
{
    /// <summary>
    /// 实体树Adapter
    /// </summary>
    [Serializable]
    public class EntityAdapter : EntityAdapterBase
    {
        #region 构造函数

        protected EntityAdapter(string scenarios) : base(scenarios) { }

        internal EntityAdapter(string deserializeStr, string scenarios)
            : base(deserializeStr, scenarios)
        {
        }

        internal EntityAdapter(DeserializeInfo info, string scenarios)
            : base(info, scenarios)
        {
        }
        #endregion
    }
}
