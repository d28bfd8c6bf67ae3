/*
 * Keeps assets of one type by name. addDataWithFile loads from Resources only once per name and
 * stores whatever comes back. loadData adds or replaces entries by asset name, and an asset of
 * another type is stored as null. A name that is not in the cache returns null.
 */
using UnityEngine;
using System.Collections.Generic;

public class CacheData<T> where T : Object {
    Dictionary<string, T> cache = new Dictionary<string, T>();
    public void addDataWithFile(string fileName) {
        if (!cache.ContainsKey(fileName)) {
            T data = Resources.Load<T>(fileName);
            cache.Add(fileName, data);
        }
    }

    public void loadData(Object[] audioFiles) {
        for (int cont=0; cont <audioFiles.Length ; cont++) {
            cache [audioFiles [cont].name] = audioFiles [cont] as T;
        }

    }

    public T dataByFileName(string fileName) {
        T data = default(T);
        cache.TryGetValue(fileName, out data);
        return data;
    }

}
