/*
 * Chooses department or user adapters. GetAdapter first looks for the text "ResType" in the raw
 * string. If it is there, the string is parsed as ResTypeInfo, and Org or User returns OrgAdapter
 * or UserAdapter. Role and any other value fall through to the generic DeserializeInfo path, where
 * GetNewEntityAdapter matches the type name without regard to case.
 */
using System;
using VALRELIO.Auth.Adapter.Entity;
using VALRELIO.Auth.Core.Adapter;
using VALRELIO.Auth.Serialization;

namespace VALRELIO.Auth.Adapter.Org
{
    /// <summary>
    /// 实体树Adapter创建工厂
    /// </summary>
    [AdapterFactory("OrgAdapter")]
    public class OrgAdapterFactory : EntityAdapterFactory
    {
        #region IAdapterFactory 成员

        public override IResAdapter GetAdapter(string deserializeStr, string scenarios)
        {
            // This is a plain substring test, so "ResType" anywhere in the string, even inside a
            // value, takes this path.
            if (deserializeStr.IndexOf("ResType") >= 0)
            {
                var adapterInfo = JsonSerializer.ToObject<ResTypeInfo>(new ResTypeInfo(), deserializeStr);

                switch (adapterInfo.ResType)
                {
                    case OrgTypeEnum.Org:
                        {
                            return new OrgAdapter(scenarios);
                        }
                    case OrgTypeEnum.User:
                        {
                            return new UserAdapter(scenarios);
                        }
                }
            }
            return GetEntityAdapter(JsonSerializer.ToObject(new DeserializeInfo(), deserializeStr), scenarios);
        }

        #endregion

        #region IEntityTreeAdapterFactory 成员

        protected override VALRELIO.Auth.Adapter.Entity.EntityAdapter GetNewEntityAdapter(DeserializeInfo info, string scenarios)
        {
            var typeName = info.TypeName;

            // Matching ignores case. An unmatched type name gets a plain EntityAdapter from the
            // base factory.
            switch (typeName.ToLower())
            {
                case "valrelio.org.dept":
                    {
                        return new OrgAdapter(scenarios);
                    }
                case "valrelio.org.userrel":
                    {
                        return new UserAdapter(scenarios);
                    }
            }
            return base.GetNewEntityAdapter(info, scenarios);
        }

        public override string[] EntityTypeNames
        {
            get
            {
                // These are the two type names GetNewEntityAdapter maps to its own adapters.
                return new[] {"VALRELIO.Org.Dept","VALRELIO.Org.UserRel"};
            }
        }

        #endregion

    }
}
