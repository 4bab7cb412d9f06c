/*
 * Single-threaded, lazily filled map. Reading a missing key through the indexer runs the
 * initializer and stores the result only when KeyFilter accepts the key, so a filtered key is
 * recomputed on every read. Values live in a plain Dictionary with no locking. The Current members
 * report only what has been stored so far and never run the initializer. GetOrAdd skips the filter
 * and stores whatever its factory returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class LazyLocalMap<TKey, TValue>
    {
        private readonly Func<TKey, TValue> _initialize;
        private readonly Dictionary<TKey, TValue> _values;
        /// <summary>
        /// Starts as LazyMap's accept-all filter for the same type arguments, so every key is
        /// stored until another filter is set.
        /// </summary>
        private Func<TKey, bool> _keyFilter = LazyMap<TKey, TValue>.DefaultKeyFilter;

        public LazyLocalMap(Func<TKey, TValue> initialize, IEqualityComparer<TKey> comparer)
        {
            if (initialize == null)
                throw ExceptionBuilderBase.ArgumentNull("initialize");

            _initialize = initialize;
            // A null comparer falls back to the default equality for TKey.
            _values = new Dictionary<TKey, TValue>(comparer ?? EqualityComparer<TKey>.Default);
        }

        public LazyLocalMap(Func<TKey, TValue> initialize)
            : this(initialize, null)
        {
        }

        /// <summary>
        /// With no initializer, reading a missing key returns and stores default(TValue), e.g. null
        /// or 0.
        /// </summary>
        public LazyLocalMap()
            : this(DefaultInitialize, null)
        {
        }

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                if (!_values.TryGetValue(key, out value))
                {
                    value = _initialize(key);
                    // The filter is checked only after the initializer has run, so the initializer
                    // also runs for filtered keys, once per read.
                    if (KeyFilter(key))
                        _values.Add(key, value);
                }
                return value;
            }
            set
            {
                // Assignments to filtered keys are refused; changing KeyFilter later does not
                // remove entries that were stored earlier.
                if (!KeyFilter(key))
                    throw ExceptionBuilderBase.InvalidOperation("Values cannot be assigned to filtered keys.");

                _values[key] = value;
            }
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
            get { return _values.Count; }
        }

        public ICollection<TKey> CurrentKeys
        {
            get { return _values.Keys; }
        }

        public ICollection<TValue> CurrentValues
        {
            get { return _values.Values; }
        }

        public IEnumerable<KeyValuePair<TKey, TValue>> CurrentItems
        {
            get { return EnumerableExtensions.WrapEnumerable<KeyValuePair<TKey, TValue>>(_values); }
        }

        public bool CurrentlyContainsKey(TKey key)
        {
            return _values.ContainsKey(key);
        }

        public bool TryGetCurrent(TKey key, out TValue value)
        {
            return _values.TryGetValue(key, out value);
        }

        public bool TryRemoveCurrent(TKey key, out TValue value)
        {
            // The lookup fills value before Remove; for a missing key, value is default and the
            // result is false.
            if (_values.TryGetValue(key, out value))
                return _values.Remove(key);

            return false;
        }

        public TValue GetOrAdd(TKey key, Func<TKey, TValue> valueFactory)
        {
            TValue value;
            if (!_values.TryGetValue(key, out value))
            {
                value = valueFactory(key);
                // Unlike the indexer, there is no KeyFilter check here, so filtered keys can be
                // stored this way.
                _values.Add(key, value);
            }
            return value;
        }

        public void Clear()
        {
            _values.Clear();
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
    }
}
