/*
 * Deserializes JSON into T, and returns defaultValue when the JSON text is the literal null.
 */
namespace VALRELIO.Auth.Serialization
{
    /// <summary>
    /// JSON反序列化
    /// </summary>
    public static class JsonSerializer
    {
        public static T ToObject<T>(T defaultValue, string str)
        {
            return System.Text.Json.JsonSerializer.Deserialize<T>(str) ?? defaultValue;
        }
    }
}
