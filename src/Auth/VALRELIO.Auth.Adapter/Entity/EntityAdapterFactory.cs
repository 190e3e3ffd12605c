/*
 * GetAdapter builds an adapter from a serialized string. GetEntityAdapter builds one from a parsed
 * DeserializeInfo through the overridable GetNewEntityAdapter, so subclasses such as
 * OrgAdapterFactory can pick a derived adapter by type. EntityTypeNames is null here.
 */
using VALRELIO.Auth.Core.Adapter;

namespace VALRELIO.Auth.Adapter.Entity
{
    /// <summary>
    /// 实体树Adapter创建工厂
    /// </summary>
    [AdapterFactory("EntityAdapter")]
    public class EntityAdapterFactory : IEntityAdapterFactory, IResAdapterFactory
    {
        #region IAdapterFactory 成员

        public virtual IResAdapter GetAdapter(string serializeStr, string scenarios)
        {
            return new EntityAdapter(serializeStr, scenarios);
        }

        #endregion

        #region IEntityTreeAdapterFactory 成员

        public IEntityAdapter GetEntityAdapter(DeserializeInfo info, string scenarios)
        {
            return GetNewEntityAdapter(info, scenarios);
        }

        /// <summary>
        /// Override point: OrgAdapterFactory returns department or user adapters here and falls
        /// back to this base for any other type.
        /// </summary>
        protected virtual EntityAdapter GetNewEntityAdapter(DeserializeInfo info, string scenarios)
        {
            return new EntityAdapter(info, scenarios);
        }

        public virtual string[] EntityTypeNames
        {
            get
            {
                return null;
            }
        }

        #endregion
    }
}
