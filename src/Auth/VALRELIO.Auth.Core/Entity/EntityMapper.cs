/*
 * Creates a new T and copies values into it from any source object, property by property,
 * following source:target name pairs.
 */
using System;
using System.Linq;

namespace VALRELIO.Auth.Entity
{
    /// <summary>
    /// 实体属性映射
    /// </summary>
    public static class EntityMapper
    {
        /// <summary>
        /// 按"源属性:目标属性;..."复制属性，mapping为空时复制同名属性
        /// </summary>
        public static T GetEntity<T>(object source, string mapping) where T : new()
        {
            var result = new T();

            // An empty mapping becomes "Name:Name" for every property of T. Otherwise the pairs
            // are split on ';' with empty entries dropped, so "Id:ID;Value:Name;" gives two pairs.
            var pairs = string.IsNullOrEmpty(mapping) ? typeof(T).GetProperties().Select(p => p.Name + ":" + p.Name) : mapping.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var pair in pairs)
            {
                // Each pair needs a ':', or reading names[1] throws.
                var names = pair.Split(':');
                var property = source.GetType().GetProperty(names[0].Trim());
                var target = typeof(T).GetProperty(names[1].Trim());

                // Pairs whose source property is missing, or whose target property is missing or
                // read-only, are skipped without error.
                if (property != null && target != null && target.CanWrite)
                {
                    var value = property.GetValue(source);
                    // Values that are not assignable go through Convert.ChangeType, so a long 2
                    // into a string target becomes "2"; nulls are set as they are.
                    if (value != null && !target.PropertyType.IsInstanceOfType(value))
                    {
                        value = Convert.ChangeType(value, target.PropertyType);
                    }
                    target.SetValue(result, value);
                }
            }
            return result;
        }
    }
}
