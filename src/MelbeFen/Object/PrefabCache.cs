/*
 * Caches prefabs loaded with Resources.Load by path, so each key is loaded at most once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MelbeFen.Object
{
    class PrefabCache
    {
        static Dictionary<string, GameObject> mCache = new Dictionary<string, GameObject>();

        public static GameObject load(string key)
        {
            GameObject result = null;
            if (!mCache.TryGetValue(key, out result)) {
                result = (GameObject)Resources.Load(key);
                // A failed load is cached as null too, so that key is never retried.
                mCache.Add(key, result);
            }
            return result;
        }
    }
}
