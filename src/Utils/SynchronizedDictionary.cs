/*
 * Wraps a Dictionary so that each operation runs under one private lock. C# locks can be
 * re-entered, so Add and AddRange can call ContainsKey and Remove, which take the same lock again
 * on the same thread. Adding never throws on a duplicate key, because the older entry is replaced.
 * KeysToArray and ValuesToArray copy the contents while the lock is held. Keys, Values and
 * GetEnumerator, by contrast, hand back views of the inner dictionary that are read after the lock
 * has been released.
 */
using System;
using System.Collections.Generic;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils
{
    public class SynchronizedDictionary<TKey, TValue>
    {
        private Dictionary<TKey, TValue> dic = new Dictionary<TKey, TValue>();
        private object obj = new object();

        /// <summary>
        /// Replaces any existing value for key, so repeated adds keep the last value.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            lock (obj)
            {
                if (ContainsKey(key))
                {
                    Remove(key);
                }
                dic.Add(key, value);
            }
        }

        /// <summary>
        /// Keys every item with func, and later items replace earlier ones with the same key; a
        /// null func adds nothing, and a null valueList throws on enumeration.
        /// </summary>
        public void AddRange(ICollection<TValue> valueList, Func<TValue, TKey> func)
        {
            lock (obj)
            {
                if (func != null)
                {
                    TKey tKey = default(TKey);
                    foreach (TValue item in valueList)
                    {
                        tKey = func(item);
                        if (ContainsKey(tKey))
                        {
                            dic.Remove(tKey);
                        }
                        dic.Add(tKey, item);
                        tKey = default(TKey);
                    }
                }
            }
        }

        public void Clear()
        {
            lock (obj)
            {
                dic.Clear();
            }
        }

        public bool Remove(TKey key)
        {
            lock (obj)
            {
                return dic.Remove(key);
            }
        }

        public bool ContainsKey(TKey key)
        {
            lock (obj)
            {
                return dic.ContainsKey(key);
            }
        }

        public bool ContainsValue(TValue value)
        {
            lock (obj)
            {
                return dic.ContainsValue(value);
            }
        }

        public int Count
        {
            get
            {
                lock (obj)
                {
                    return dic.Count;
                }
            }
        }

        public Dictionary<TKey, TValue>.KeyCollection Keys
        {
            get
            {
                lock (obj)
                {
                    return dic.Keys;
                }
            }
        }

        public Dictionary<TKey, TValue>.ValueCollection Values
        {
            get
            {
                lock (obj)
                {
                    return dic.Values;
                }
            }
        }

        public TKey[] KeysToArray
        {
            get
            {
                lock (obj)
                {
                    TKey[] t = new TKey[dic.Keys.Count];
                    dic.Keys.CopyTo(t, 0);
                    return t;
                }
            }
        }

        public TValue[] ValuesToArray
        {
            get
            {
                lock (obj)
                {
                    // The array is sized from the key count, which always equals the value count.
                    TValue[] t = new TValue[dic.Keys.Count];
                    dic.Values.CopyTo(t, 0);
                    return t;
                }
            }
        }

        public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
        {
            lock (obj)
            {
                return dic.GetEnumerator();
            }
        }

        public IEqualityComparer<TKey> Comparer
        {
            get
            {
                lock (obj)
                {
                    return dic.Comparer;
                }
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                lock (obj)
                {
                    return dic[key];
                }
            }
            set
            {
                lock (obj)
                {
                    dic[key] = value;
                }
            }
        }

        /// <summary>
        /// Copies all values to a new array on each call and indexes into it. Positions follow the
        /// dictionary's enumeration order, and an index outside the range throws
        /// IndexOutOfRangeException.
        /// </summary>
        public TValue Value(int index)
        {
            lock (obj)
            {
                return ValuesToArray[index];
            }
        }

        /// <summary>
        /// Same as Value, but over the keys.
        /// </summary>
        public TKey Key(int index)
        {
            lock (obj)
            {
                return KeysToArray[index];
            }
        }
    }
}
