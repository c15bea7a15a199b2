using System;
using System.Collections.Generic;
using System.Linq;

namespace Obratia.Soa.Collections
{
    // Implement a cache that can be searched by key
    public class Cache<Key, Value> where Key : IComparable<Key>
    {
        // map from key to cache handle
        Dictionary<Key, Value> cacheStore;


        // constructor
        public Cache()
        {
        }

        /// <summary>
        /// The dictionary is created on first store, so Count, lookups and enumerations report
        /// empty until then. Dictionary.Add throws on a key already present.
        /// </summary>
        private void StoreItem(Key k, Value v)
        {
            lock (this)
            {

                // allocate hash table if needed
                if (cacheStore == null)
                {
                    cacheStore = new Dictionary<Key, Value>();
                }


                // add item to cache
                cacheStore.Add(k, v);
            }
        }

        // Add a new value to the cache.  If it already exists, replace it.
        public void Add(Key k, Value v)
        {
            lock (this)
            {
                // Replaces by removing first, since StoreItem would throw on an existing key.
                if (ContainsKey(k))
                {
                    Remove(k);
                }

                StoreItem(k, v);
            }
        }
        /// <summary>
        /// Removing an absent key does nothing.
        /// </summary>
        public void Remove(Key k)
        {
            lock (this)
            {
                if (ContainsKey(k))
                {
                    cacheStore.Remove(k);
                }
            }
        }

        // Gets the value at the given key, or null if not in the cache
        public Value GetValue(Key k)
        {
            lock (this)
            {
                if (cacheStore != null && cacheStore.ContainsKey(k))
                {
                    return cacheStore[k];
                }
                // For value types this is the type's default, e.g. 0 for int. ContainsKey is needed to
                // tell a stored default from absence.
                return default(Value); // null
            }
        }


        public bool ContainsKey(Key k)
        {
            return cacheStore != null && cacheStore.ContainsKey(k);
        }

        // Gets the value at the given key, or null if not in the cache
        public Value this[Key k]
        {
            get
            {
                return GetValue(k);
            }
        }


        /// <summary>
        /// These iterators walk the dictionary only when enumerated. Changing the cache meanwhile
        /// makes Dictionary throw InvalidOperationException.
        /// </summary>
        public IEnumerable<Key> GetKeys()
        {
            if (cacheStore == null)
            {
                yield break;
            }
            foreach (KeyValuePair<Key, Value> a in cacheStore)
            {
                yield return a.Key;
            }
        }


        public IEnumerable<Value> GetValues()
        {
            if (cacheStore == null)
            {
                yield break;
            }
            foreach (KeyValuePair<Key, Value> a in cacheStore)
            {
                yield return a.Value;
            }
        }

        public IEnumerable<KeyValuePair<Key, Value>> GetItems()
        {
            if (cacheStore == null)
            {
                yield break;
            }
            foreach (KeyValuePair<Key, Value> a in cacheStore)
            {
                yield return a;
            }
        }

        // Enumerate the values in the cache
        public IEnumerator<Value> GetEnumerator()
        {
            if (cacheStore == null)
            {
                yield break;
            }
            foreach (KeyValuePair<Key, Value> a in cacheStore)
            {
                yield return a.Value;
            }
        }


        // Return the number of elements in the cache
        public int Count
        {
            get
            {
                if (cacheStore != null)
                {
                    return cacheStore.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        // Removes all values from cache
        public void Flush()
        {
            // Empties the dictionary but keeps it allocated.
            lock (this)
            {
                if (cacheStore != null)
                {
                    cacheStore.Clear();
                }
            }
        }
    }
}
