/*
 * Loads JSON tables of rows from Resources text assets and caches one deserialized list per row
 * type, keyed by the type's full name.
 */
using System.Collections.Generic;
using UnityEngine;

public class Table
{
    static readonly SortedDictionary<System.Type, object> cache = new SortedDictionary<System.Type, object>(new TypeCompare());

    class TypeCompare : Comparer<System.Type>
    {
        public override int Compare(System.Type x, System.Type y)
        {
            return x.FullName.CompareTo(y.FullName);
        }
    }
    
    protected static IList<T> Load<T>(string path = null)
    {
        if (string.IsNullOrEmpty(path)) path = "Table/" + typeof(T).Name;
        var asset = Resources.Load(path) as TextAsset;
        return GX.Json.Deserialize<IList<T>>(asset.text);
    }

    public static IList<T> Query<T>(string path = null)
    {
        object objT;
        if (!cache.TryGetValue(typeof(T), out objT))
        {
            // The path only matters on the first query for a type, and later calls return the
            // cached list whatever path they pass.
            var list = Load<T>(path);
            cache[typeof(T)] = list;
            objT = list;
        }
        return (IList<T>)objT;
    }
}
