/*
 * Returns a type's public properties, reflecting each type once and caching the array in a
 * concurrent dictionary keyed by type. Names in ignoreProperties are removed by exact,
 * case-sensitive match into a new array; with none given the cached array itself is returned, so
 * changes to it would show in later calls.
 */
namespace VelviNix
{
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Reflection;

    internal static class TypeMetaDataManager
    {
        private static ConcurrentDictionary<System.Type, PropertyInfo[]> cacheProperties = new ConcurrentDictionary<System.Type, PropertyInfo[]>();

        public static PropertyInfo[] GetPublicProperties(System.Type type, params string[] ignoreProperties)
        {
            PropertyInfo[] properties;

            if (cacheProperties.ContainsKey(type))
            {
                properties = cacheProperties[type];
            }
            else
            {
                properties = type.GetProperties();
                cacheProperties[type] = properties;
            }

            PropertyInfo[] result = properties;

            if (ignoreProperties != null && ignoreProperties.Length > 0)
            {
                var ignorePropertiesList = ignoreProperties.ToList();
                result = properties.Where(o => !ignorePropertiesList.Exists(p => p == o.Name)).ToArray();
            }

            return result;
        }
    }
}
