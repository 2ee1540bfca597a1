/*
 * A fixed-size object pool. The constructor creates maxItems instances up front. Pop moves the
 * first free item to the used list, flags it and initialises it with the options. Push returns it
 * to the free list. No items are created after construction, so Pop throws once all of them are in
 * use. Dispose disposes both free and used items and empties both lists.
 */
using System;
using System.Collections.Generic;
using Debug = MLDebug;

namespace Jalvorix.MotionLibrary.Extensions {
    internal class MotionLibraryPool<T, O> : IDisposable where T : IPoolable<O> {
        
        private List<T> pool = new List<T>();
        private List<T> used= new List<T>();
        
        public MotionLibraryPool(int maxItems) {
            for (int i = 0; i < maxItems; i++) {
                // Activator.CreateInstance<T> needs T to have a public parameterless constructor;
                // otherwise the pool constructor throws.
                pool.Add(Activator.CreateInstance<T>());
            }
            
            Debug.Log($"<color=yellow>created pool of {pool.Count} {typeof(T).Name} items</color>");
        }
        
        public T Pop(O options) {
            if (pool.Count == 0) {
                throw new UnityEngine.UnityException("No more items in pool " + typeof(T).Name);
            }
            
            T item=pool[0];
            pool.RemoveAt(0);
            used.Add(item);
            item.Popped = true;
            item.Init(options);
            return item;
        }

        public void Push(T item) {
            // Pushing an item twice, or an item that did not come from this pool, throws instead
            // of adding a duplicate to the free list.
            if (!used.Contains(item)) {
                throw new UnityEngine.UnityException("Item is not currently being used. "+typeof(T).Name);
            }
            
            item.Popped = false;
            used.Remove(item);
            // Returned items go to the front, and Pop takes from the front, so the most recently
            // pushed item is reused first.
            pool.Insert(0,item);
        }

        public void Dispose() {
            foreach (var usedItem in used) {
                usedItem.Dispose();
            }
            
            foreach (var poolItem in pool) {
                poolItem.Dispose();
            }
            
            Debug.Log($"Disposed all items of tye {typeof(T).Name}");
            used.Clear();
            pool.Clear();
        }
    }
}
