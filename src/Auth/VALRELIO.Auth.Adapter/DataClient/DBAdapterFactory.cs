/*
 * Tagged with AdapterFactory("DataClientAdapter"), it builds a new DataClientDataAdapter from the
 * serialized configuration string and scenarios on each call.
 */
using VALRELIO.Auth.Core.Adapter;
namespace VALRELIO.Auth.Adapter.DataClient
{
    /// <summary>
    /// 数据源Adapter创建工厂
    /// </summary>
    [AdapterFactory("DataClientAdapter")]
    public class DBAdapterFactory : IResAdapterFactory
    {
        public IResAdapter GetAdapter(string serializeStr, string scenarios)
        {
            return new DataClientDataAdapter(serializeStr, scenarios);
        }
    }
}
