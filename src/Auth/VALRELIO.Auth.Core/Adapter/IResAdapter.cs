/*
 * Defines the contracts through which the permission system obtains resource adapters. A factory
 * class carries AdapterFactoryAttribute, and its name is how a caller finds that factory type. The
 * factory then turns a serialized string plus a scenarios value into an IResAdapter. An adapter
 * may also implement ITreeResourceAdapter to browse resources level by level, and IMetaInfoAble to
 * describe its properties.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Auth.Entity;
using VALRELIO.Auth.ViewFormatter;

namespace VALRELIO.Auth.Core.Adapter
{
    /// <summary>
    /// Adapter工厂名称，权限系统按此名称加载工厂
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AdapterFactoryAttribute : Attribute
    {
        /// <summary>
        /// The name is fixed at construction. A caller compares it with a requested factory name,
        /// so two factories sharing one name make the lookup ambiguous.
        /// </summary>
        public AdapterFactoryAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// 资源Adapter创建工厂
    /// </summary>
    public interface IResAdapterFactory
    {
        IResAdapter GetAdapter(string serializeStr, string scenarios);
    }

    /// <summary>
    /// 实体Adapter创建工厂
    /// </summary>
    public interface IEntityAdapterFactory
    {
        /// <summary>
        /// The factory receives only a type name wrapped in DeserializeInfo. EntityTypeNames lists
        /// the type names this factory can build adapters for.
        /// </summary>
        IEntityAdapter GetEntityAdapter(DeserializeInfo info, string scenarios);

        string[] EntityTypeNames { get; }
    }

    /// <summary>
    /// Adapter序列化信息
    /// </summary>
    public interface IAdapterInfo
    {
    }

    /// <summary>
    /// 实体类型序列化信息
    /// </summary>
    [Serializable]
    public class DeserializeInfo : IAdapterInfo
    {
        public string TypeName { get; set; }
    }

    /// <summary>
    /// 资源Adapter
    /// </summary>
    public interface IResAdapter
    {
        /// <summary>
        /// Report whether the adapter offers script functions, and list them.
        /// GetScriptFunctionFormatString then turns a chosen function value into a string for the
        /// given operator.
        /// </summary>
        string AuthDataItemCode { get; }

        bool SupportFunctionLoader { get; }

        List<AuthResEntity> GetScriptFunctions();

        string GetScriptFunctionFormatString(IOptInfo optInfo, string value);
    }

    /// <summary>
    /// 实体Adapter
    /// </summary>
    public interface IEntityAdapter : IResAdapter
    {
    }

    /// <summary>
    /// 树形资源
    /// </summary>
    public interface ITreeResourceAdapter
    {
        /// <summary>
        /// Browsing starts from the root list. Each non-leaf node is expanded by passing its Type
        /// and ID, together with a depth, to GetChildResources.
        /// </summary>
        List<AuthResEntity> GetRootResource();

        List<AuthResEntity> GetChildResources(string typeName, string parentID, int level);
    }

    /// <summary>
    /// 元数据
    /// </summary>
    public interface IMetaInfoAble
    {
        IGTPPropertyInfoCollection GetMetaInfoList();

        IGTPPropertyInfoCollection GetMetaChildInfoList(string parentId);

        AuthMetaData GetAuthMetaData();
    }
}
