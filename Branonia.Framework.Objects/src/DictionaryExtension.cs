/*
 * Dictionary helpers that insert only when the key is absent: AddIfNotExists silently keeps an
 * existing value, and GetOrAdd returns the stored value or calls create once and stores its
 * result.
 */
using System;
using System.Collections.Generic;

namespace Branonia.Framework.Objects
{
    public static class DictionaryExtension
    {
        public static void AddIfNotExists<TKey, T>(this Dictionary<TKey,T> dictionary, TKey key, T value)
        {
            if (dictionary.ContainsKey(key))
                return;

            dictionary.Add(key,value);
        }

        public static T GetOrAdd<TKey, T>(this Dictionary<TKey, T> dictionary, TKey key, Func<T> create)
        {
            if (dictionary.ContainsKey(key))
                return dictionary[key];

            var obj = create();
            dictionary.Add(key,obj);

            return obj;
        }
    }
}
