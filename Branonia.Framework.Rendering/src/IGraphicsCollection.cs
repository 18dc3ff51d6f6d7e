/*
 * Pools reusable objects by key: a PoolDictionary makes one Pool per key on first request, and
 * each Pool keeps a stack of returned objects that GetObject hands out before building new ones.
 * All pools of one dictionary share its two counters, Count for objects waiting in any of its
 * pools and ConstructedCount for objects built through them, so callers read the totals from the
 * dictionary rather than from a single pool.
 */
using System;

namespace Branonia.Framework.Rendering
{
    public class Pool<TKey, TValue>
    {
        public Pool(PoolDictionary<TKey, TValue> dictionary)
        {
            _dictionary = dictionary;
        }

        private readonly PoolDictionary<TKey, TValue> _dictionary;
        private readonly object _lock = new object();
        private readonly System.Collections.Generic.Stack<TValue> _pool = new System.Collections.Generic.Stack<TValue>();

        public TValue GetObject(Func<TValue> constructor)
        {
            // The pop is under the lock, as ReturnValue's push is. The counters are shared by
            // every pool of the dictionary, so they change atomically.
            lock (_lock)
            {
                if (_pool.Count > 0)
                {
                    System.Threading.Interlocked.Decrement(ref _dictionary.Count);
                    return _pool.Pop();
                }
            }

            // Reached only when the stack was empty; the constructor runs outside the lock, so two
            // callers can build objects for the same key at once.
            System.Threading.Interlocked.Increment(ref _dictionary.ConstructedCount);

            return constructor();
        }

        public void ReturnValue(TValue value)
        {
            lock (_lock)
            {
                System.Threading.Interlocked.Increment(ref _dictionary.Count);
                _pool.Push(value);
            }
        }

    }

    public class PoolDictionary<TKey, TValue>
    {

        private readonly object _lock = new object();
        private readonly System.Collections.Generic.Dictionary<TKey, Pool<TKey, TValue>> _poolDictionary = new System.Collections.Generic.Dictionary<TKey, Pool<TKey, TValue>>();

        public Pool<TKey, TValue> GetPool(TKey key)
        {
            lock (_lock)
            {
                // The first request for a key adds its pool; later requests for that key return
                // the same instance.
                if (_poolDictionary.ContainsKey(key))
                    return _poolDictionary[key];

                var pool = new Pool<TKey, TValue>(this);
                _poolDictionary.Add(key, pool);
                return pool;
            }
        }
        public int Count;
        public int ConstructedCount;
    }
}
