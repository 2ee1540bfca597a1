/*
 * Keeps at most 128 disposable items keyed by their GetKey value and evicts the least recently
 * used one. The priority list holds items in order of use, newest at index 0. AddToCache and Get
 * move items to the front, eviction takes from the end, and whatever leaves the cache is disposed.
 */
using System;
using System.Collections.Generic;

namespace Jalvorix.MotionLibrary
{
    [Injectable(Injectable.Type.SINGLE_INSTANCE, true, 0)]
    internal class MotionLibraryCache : IDisposable
    {
        private int maxItems = 128;
        private Dictionary<string, ICacheable> cache = new Dictionary<string, ICacheable>();
        private List<ICacheable> priority = new List<ICacheable>();

        public void AddToCache<T>(T item) where T : ICacheable
        {
            // Adding an item whose key is already cached disposes the stored item first, even when
            // it is the same instance being added again.
            ExpireFromCache(item);
            cache.Add(item.GetKey(), item);
            priority.Insert(0, item);
            if (priority.Count > maxItems)
            {
                // For example, the 129th distinct key raises the count to 129, and the oldest
                // entry, at the end of the list, is disposed and removed.
                ExpireFromCache(priority[priority.Count - 1]);
            }
        }

        public T Get<T>(string key)
        {
            if (cache.ContainsKey(key))
            {
                priority.Remove(cache[key]);
                priority.Insert(0, cache[key]);
                // A stored item of another type makes this cast throw InvalidCastException. A
                // missing key returns default(T), which is null for reference types.
                return (T)cache[key];
            }
            return default(T);
        }

        public bool HasKey(string key)
        {
            return cache.ContainsKey(key);
        }

        public void ExpireFromCache(ICacheable item)
        {
            if (cache.ContainsKey(item.GetKey()))
            {
                // Disposes the item stored under that key, which can be a different object from
                // the one passed in.
                cache[item.GetKey()].Dispose();
                priority.Remove(cache[item.GetKey()]);
                cache.Remove(item.GetKey());
            }
        }

        public void Dispose()
        {
            foreach (var item in cache)
            {
                item.Value.Dispose();
            }
            cache.Clear();
        }

        public void ExpireAll()
        {
            foreach (var item in cache)
            {
                item.Value.Dispose();
            }
            priority.Clear();
            cache.Clear();
        }
    }
}
