using System.Collections.Generic;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
    /// <summary>
    /// Provides dictionary functionality with key-pair dependency of indexing values.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MultiKeyDictionary<TKey1, TKey2, TValue>
    {
        /// <summary>
        /// Values are found by the pair; the same key2 may appear under several key1 values with
        /// different results.
        /// </summary>
        Dictionary<TKey1, Dictionary<TKey2, TValue>> m_outerMap;

        /// <summary>
        /// Creates a new MultiKeyDictionary.
        /// </summary>
        public MultiKeyDictionary()
        {
            m_outerMap = new Dictionary<TKey1, Dictionary<TKey2, TValue>>();
        }

        /// <summary>
        /// Gets or sets the value with the given key1 and key2.
        /// </summary>
        /// <param name="key1">The first key.</param>
        /// <param name="key2">The second key.</param>
        /// <returns>The value indexed with key1 and key2.</returns>
        public TValue this[TKey1 key1, TKey2 key2]
        {
            get
            {
                // Throws KeyNotFoundException when either key is missing; use TryGetValue for a
                // lookup that may miss.
                Dictionary<TKey2, TValue> innerMap = m_outerMap[key1];
                return innerMap[key2];
            }

            set
            {
                // The inner map is created on the first write for key1, so the outer map holds no
                // empty placeholder before any value exists.
                if (!m_outerMap.ContainsKey(key1))
                {
                    m_outerMap.Add(key1, new Dictionary<TKey2, TValue>());
                }

                Dictionary<TKey2, TValue> innerMap = m_outerMap[key1];
                innerMap[key2] = value;
            }
        }

        /// <summary>
        /// Adds a key/value pair to the dictionary
        /// </summary>
        /// <param name="key1">The first key of the element to add.</param>
        /// <param name="key2">The second key of the element to add.</param>
        /// <param name="value">The value of the element to add.</param>
        public void Add(TKey1 key1, TKey2 key2, TValue value)
        {
            if (!m_outerMap.ContainsKey(key1))
            {
                m_outerMap.Add(key1, new Dictionary<TKey2, TValue>());
            }

            Dictionary<TKey2, TValue> innerMap = m_outerMap[key1];
            // Throws ArgumentException if the pair already exists, while the indexer setter
            // overwrites it.
            innerMap.Add(key2, value);
        }

        /// <summary>
        /// Removes all keys and values from the dictionary.
        /// </summary>
        public void Clear()
        {
            m_outerMap.Clear();
        }

        /// <summary>
        /// Determines whether the dictionary contains the specified keys.
        /// </summary>
        /// <param name="key1">The first key of the element to locate.</param>
        /// <param name="key2">The second key of the element to locate.</param>
        /// <returns>True if the dictionary contains the specified keys, and False otherwise.</returns>
        public bool ContainsKey(TKey1 key1, TKey2 key2)
        {
            bool containsKeys = false;

            if (m_outerMap.ContainsKey(key1))
            {
                Dictionary<TKey2, TValue> innerMap = this.m_outerMap[key1];
                containsKeys = innerMap.ContainsKey(key2);
            }

            return containsKeys;
        }

        /// <summary>
        /// Removes the value with the given keys from the dictionary.
        /// </summary>
        /// <param name="key1">The first key of the element to remove.</param>
        /// <param name="key2">The second key of the element to remove.</param>
        public void Remove(TKey1 key1, TKey2 key2)
        {
            if (m_outerMap.ContainsKey(key1))
            {
                Dictionary<TKey2, TValue> innerMap = m_outerMap[key1];
                // A missing key1 or key2 is ignored without an error.
                innerMap.Remove(key2);

                // Drop the inner map once its last pair is gone, so an entry in the outer map
                // always has at least one value under it.
                if (m_outerMap[key1].Count == 0)
                {
                    m_outerMap.Remove(key1);
                }
            }
        }

        /// <summary>
        /// Gets the value with the given keys from the dictionary.
        /// </summary>
        /// <param name="key1">The first key of the element to get.</param>
        /// <param name="key2">The second key of the element to get.</param>
        /// <param name="value">When this method returns, contains the value associated with the specified key, if the key is found; otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.</param>
        /// <returns>True if the dictionary contains the specified keys, and False otherwise.</returns>
        public bool TryGetValue(TKey1 key1, TKey2 key2, out TValue value)
        {
            value = default(TValue);
            bool returnStatus = false;

            if (m_outerMap.ContainsKey(key1))
            {
                Dictionary<TKey2, TValue> innerMap = m_outerMap[key1];
                returnStatus = innerMap.TryGetValue(key2, out value);
            }

            return returnStatus;
        }
    }
}
