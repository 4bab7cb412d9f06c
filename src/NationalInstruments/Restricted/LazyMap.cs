/*
 * Maps keys to values computed by an initializer, with an optional thread-safe cache. The indexer
 * caches a value in an NIConcurrentDictionary when caching is on and KeyFilter accepts the key;
 * otherwise it calls the initializer on every read. Caching is chosen at construction and can
 * later only be switched off, by DisableCaching, which drops the cache. Each member copies _cache
 * into a local before testing it, so a concurrent DisableCaching cannot make it null between the
 * check and the use. With no cache, the Current members report empty and the setter throws.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace NationalInstruments.Restricted
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class LazyMap<TKey, TValue>
    {
        /// <summary>
        /// Set to AcceptAllKeys in the static constructor; LazyLocalMap also reads it as its
        /// starting filter.
        /// </summary>
        internal static readonly Func<TKey, bool> DefaultKeyFilter;

        private readonly Func<TKey, TValue> _initialize;
        /// <summary>
        /// Null means caching is off; the field is not readonly because DisableCaching clears it.
        /// </summary>
        private NIConcurrentDictionary<TKey, TValue> _cache;
        private Func<TKey, bool> _keyFilter = DefaultKeyFilter;

        static LazyMap()
        {
            DefaultKeyFilter = AcceptAllKeys;
        }

        /// <summary>
        /// With enableCaching false, every read calls initialize and nothing is kept; a null
        /// comparer falls back to the default equality.
        /// </summary>
        public LazyMap(Func<TKey, TValue> initialize, bool enableCaching, IEqualityComparer<TKey> comparer)
        {
            if (initialize == null)
                throw ExceptionBuilderBase.ArgumentNull("initialize");

            _initialize = initialize;
            if (enableCaching)
                _cache = new NIConcurrentDictionary<TKey, TValue>(comparer ?? EqualityComparer<TKey>.Default);
        }

        public LazyMap(Func<TKey, TValue> initialize, bool enableCaching)
            : this(initialize, enableCaching, null)
        {
        }

        public LazyMap(Func<TKey, TValue> initialize, IEqualityComparer<TKey> comparer)
            : this(initialize, true, comparer)
        {
        }

        public LazyMap(Func<TKey, TValue> initialize)
            : this(initialize, true, null)
        {
        }

        /// <summary>
        /// The default initializer returns default(TValue) for each key, and that value is cached.
        /// </summary>
        public LazyMap()
            : this(DefaultInitialize, true, null)
        {
        }

        public TValue this[TKey key]
        {
            get
            {
                NIConcurrentDictionary<TKey, TValue> cache = _cache;
                // For a rejected key the cache is never touched; an accepted key goes through the
                // cache's GetOrAdd, with the initializer as the factory.
                return cache == null || !KeyFilter(key) ? _initialize(key) : cache.GetOrAdd(key, _initialize);
            }
            set
            {
                NIConcurrentDictionary<TKey, TValue> cache = _cache;
                if (cache == null)
                    throw ExceptionBuilderBase.InvalidOperation("Values cannot be assigned when caching is disabled.");
                // The caching check comes first, so with no cache the caching message is thrown
                // even for filtered keys.
                if (!KeyFilter(key))
                    throw ExceptionBuilderBase.InvalidOperation("Values cannot be assigned to filtered keys.");

                cache[key] = value;
            }
        }

        public bool IsCaching
        {
            get { return _cache != null; }
        }

        public Func<TKey, bool> KeyFilter
        {
            get { return _keyFilter; }
            set
            {
                if (value == null)
                    throw ExceptionBuilderBase.ArgumentNull("value");

                _keyFilter = value;
            }
        }

        public int CurrentCount
        {
            get
            {
                NIConcurrentDictionary<TKey, TValue> cache = _cache;
                if (cache != null)
                    return cache.Count;
                // Reports zero while caching is off, even though values may have been computed.
                return 0;
            }
        }

        public IEnumerable<TKey> CurrentKeys
        {
            get
            {
                NIConcurrentDictionary<TKey, TValue> cache = _cache;
                if (cache != null)
                    return cache.Keys;
                return Enumerable.Empty<TKey>();
            }
        }

        public IEnumerable<TValue> CurrentValues
        {
            get
            {
                NIConcurrentDictionary<TKey, TValue> cache = _cache;
                if (cache != null)
                    return cache.Values;
                return Enumerable.Empty<TValue>();
            }
        }

        public IEnumerable<KeyValuePair<TKey, TValue>> CurrentItems
        {
            get
            {
                NIConcurrentDictionary<TKey, TValue> cache = _cache;
                if (cache != null)
                    return EnumerableExtensions.WrapEnumerable<KeyValuePair<TKey, TValue>>(cache);
                return Enumerable.Empty<KeyValuePair<TKey, TValue>>();
            }
        }

        public bool CurrentlyContainsKey(TKey key)
        {
            NIConcurrentDictionary<TKey, TValue> cache = _cache;
            if (cache != null)
                return cache.ContainsKey(key);
            return false;
        }

        public bool TryGetCurrent(TKey key, out TValue value)
        {
            NIConcurrentDictionary<TKey, TValue> cache = _cache;
            if (cache == null)
            {
                value = default(TValue);
                return false;
            }
            return cache.TryGetValue(key, out value);
        }

        public bool TryRemoveCurrent(TKey key, out TValue value)
        {
            NIConcurrentDictionary<TKey, TValue> cache = _cache;
            if (cache == null)
            {
                value = default(TValue);
                return false;
            }
            return cache.TryRemove(key, out value);
        }

        public TValue GetOrAdd(TKey key, Func<TKey, TValue> valueFactory)
        {
            NIConcurrentDictionary<TKey, TValue> cache = _cache;
            if (cache != null)
                return cache.GetOrAdd(key, valueFactory);
            // Without a cache the factory runs on every call and nothing is kept; unlike the
            // indexer, KeyFilter is never consulted here.
            return valueFactory(key);
        }

        public void Clear()
        {
            NIConcurrentDictionary<TKey, TValue> cache = _cache;
            if (cache != null)
                cache.Clear();
        }

        public void DisableCaching()
        {
            // Dropping the reference discards every cached value, and no member of this class
            // turns caching back on.
            _cache = null;
        }

        public override string ToString()
        {
            return CommonExtensions.FormatWithCurrentCulture("{0}: CurrentCount={1}",
                new object[] { CommonExtensions.GetDisplayName(GetType()), CurrentCount });
        }

        private static TValue DefaultInitialize(TKey key)
        {
            return default(TValue);
        }

        private static bool AcceptAllKeys(TKey key)
        {
            return true;
        }
    }
}
