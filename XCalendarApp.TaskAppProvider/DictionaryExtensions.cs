/*
 * Dictionary helpers for insert-or-replace and remove-if-present. Account replay uses them, so
 * repeated upserts, and deletes of keys that were never added, do not throw.
 */
using System.Collections.Generic;

namespace XCalendarApp.TaskAppProvider
{
    internal static class DictionaryExtensions
    {
        internal static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value) where TKey : notnull
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, value);
            }
            else
            {
                dictionary[key] = value;
            }
        }

        /// <summary>
        /// A key that is not present is ignored.
        /// </summary>
        internal static void TryRemove<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) where TKey : notnull
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary.Remove(key);
            }
        }
    }
}
