using System;
using System.Collections;
using System.Collections.Generic;
using NationalInstruments;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.DataInfrastructure.Primitives;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// Represents a buffer of data that can be read or written.
    /// </summary>
    [System.Diagnostics.DebuggerTypeProxy(typeof(CollectionDebugView))]
    public sealed class WritableBuffer<TData> : IIndicateDisposed, IList<TData>
    {
        /// <summary>
        /// An indexer that provides access to the underlying array, if any.
        /// Only valid if the buffer has an underlying array.
        /// </summary>
        public struct ArrayDataStoreIndexer
        {
            /// <summary>
            /// Holds the parent rather than the array, so reads and writes follow whichever array
            /// the parent currently caches after its store is replaced.
            /// </summary>
            private readonly WritableBuffer<TData> _parent;

            internal ArrayDataStoreIndexer(WritableBuffer<TData> parent)
            {
                _parent = parent;
            }

            /// <summary>
            /// Indexes the array, if any.
            /// </summary>
            public TData this[int index]
            {
                get { return _parent._dataArray[index]; }
                set { _parent._dataArray[index] = value; }
            }

            /// <summary>
            /// Gets the size of the underlying array.
            /// </summary>
            public int Size
            {
                get { return _parent._dataArray.Length; }
            }
        }
        private readonly TraitSetBuilder _traits;
        /// <summary>
        /// Fixed at construction. Add, Insert, Remove and Clear all throw, so the element count
        /// never changes afterwards.
        /// </summary>
        private readonly int _size;

        private RawDataStore<TData> _dataStore;

        // Non-null if the data store has an underlying array.
        private TData[] _dataArray;
        private Unit _unit;

        /// <summary>
        /// Gets the data type of elements in the buffer.
        /// </summary>
        public Type DataType
        {
            get { return typeof(TData); }
        }

        /// <summary>
        /// Gets the number of elements in the buffer.
        /// </summary>
        public int Size
        {
            get { return _size; }
        }

        /// <summary>
        /// Gets or sets the units that the elements in the buffer represent.
        /// </summary>
        public Unit Unit
        {
            get { return _unit; }
            set
            {
                // Unit must never be null. Units that are Unit.None are left out of ToString.
                value.GuardParam("value").NotNull();
                _unit = value;
            }
        }

        /// <summary>
        /// Gets the set of <see cref="Trait"/> objects representing metadata about the buffer.
        /// </summary>
        public TraitSetBuilder Traits
        {
            get { return _traits; }
        }

        #region IList<Data> Members

        /// <summary>
        /// Gets or sets the item stored in the buffer at the specified index.
        /// </summary>
        public TData this[int index]
        {
            get { return _dataStore[index]; }
            set { _dataStore[index] = value; }
        }

        #endregion

        #region object overrides

        /// <summary>
        /// Gets a string representation of the WritableBuffer.
        /// </summary>
        [AccessibleAfterDispose]
        public override string ToString()
        {
            string displayName = GetType().GetDisplayName();
            if (IsDisposed)
                return displayName + ": Disposed";

            string format = (_unit == Unit.None ? "{0}: Size={1}" : "{0}: Size={1}, Unit={2}");
            return format.FormatWithCurrentCulture(displayName, Size, _unit);
        }

        #endregion

        #region Public API

        /// <summary>
        /// Creates a new <see cref="Buffer&lt;TData&gt;"/>, copying the internal data to the new
        /// <see cref="Buffer&lt;TData&gt;"/>.
        /// </summary>
        public Buffer<TData> GetReadable()
        {
            RawDataStore<TData> copiedStore = _dataStore.Copy();
            return new Buffer<TData>(copiedStore, _unit, _traits);
        }

        /// <summary>
        /// Returns a new readable buffer holding the current data, and disposes this
        /// WritableBuffer
        /// </summary>
        /// <remarks>
        /// The default WritableBuffer type can always be made readable without any copies.
        /// </remarks>
        public Buffer<TData> MakeReadable()
        {
            // Dispose runs only after the returned Buffer has been built from the still-live
            // store.
            using (this)
            {
                // The extra reference is taken before this buffer disposes its store, so the store
                // stays alive for the returned Buffer.
                _dataStore.AddReference();
                return new Buffer<TData>(_dataStore, _unit, _traits);
            }
        }

        /// <summary>
        /// Returns a cloned <see cref="WritableBuffer&lt;TData&gt;"/>, allowing a new encapsulation of the buffer.
        /// </summary>
        public WritableBuffer<TData> GetWritable()
        {
            RawDataStore<TData> duplicate = _dataStore.Copy();
            // The new writable buffer gets its own TraitSetBuilder built from this one's, so trait
            // edits on either buffer do not touch the other.
            TraitSetBuilder clonedTraits = new TraitSetBuilder(_traits);
            return new WritableBuffer<TData>(duplicate, _unit, clonedTraits);
        }

        /// <summary>
        /// Transforms the in-memory representation of this buffer to the specified unit.
        /// </summary>
        /// <remarks>
        /// The <see cref="Unit"/> of this buffer must support conversion to the
        /// specified unit or this method will fail.
        /// </remarks>
        /// <param name="unit">The new unit.</param>
        public void TransformInline(Unit unit)
        {
            var unitGuard = unit.GuardParam("unit").NotNull();
            var converter = Unit.GetConverter<TData>(unit);
            // Checked before any element is touched, so an unsupported conversion throws and
            // leaves the data and Unit unchanged. Because CanConvert has passed, the TryConvert
            // result below is ignored.
            unitGuard.Satisfies(converter.CanConvert, "Cannot convert from unit '{0}' to '{1}'.", Unit, unit);
            TransformInline(value =>
            {
                TData result;
                converter.TryConvert(value, out result);
                return result;
            });
            //We can ignore the return value, because the entire buffer will be converted
            Unit = unit;
        }

        /// <summary>
        /// Applies a mutating transformation to the values in the buffer.
        /// </summary>
        public void TransformInline(Func<TData, TData> transformer)
        {
            transformer.GuardParam("transformer").NotNull();
            // A null result from TryTransformInPlace keeps the current store. A different store
            // replaces the current one, and the current one is disposed.
            AssignStore(_dataStore.TryTransformInPlace(transformer));
        }

        /// <summary>
        /// Applies a mutating transformation to the values in the buffer.
        /// </summary>
        public void TransformInline(Func<TData, int, TData> transformer)
        {
            transformer.GuardParam("transformer").NotNull();
            AssignStore(_dataStore.TryTransformInPlace(transformer));
        }

        /// <summary>
        /// Creates a new <see cref="Buffer{TData}"/> with the same size and transformed values.
        /// </summary>
        public Buffer<TResult> Transform<TResult>(
            Func<TData, TResult> transformer,
            Unit unit,
            IEnumerable<Trait> traits)
        {
            //Guard arguments
            transformer.GuardParam("transformer").NotNull();
            unit.GuardParam("unit").NotNull();
            traits.GuardParam("traits").NotNull();

            var newStore = _dataStore.Transform(transformer);
            return new Buffer<TResult>(newStore, unit, traits);
        }

        /// <summary>
        /// Creates a new <see cref="Buffer{TData}"/> with the same size and transformed values,
        /// based on the index of each item in the buffer.
        /// </summary>
        public Buffer<TResult> Transform<TResult>(
            Func<TData, int, TResult> transformer,
            Unit unit,
            IEnumerable<Trait> traits)
        {
            //Guard arguments
            transformer.GuardParam("transformer").NotNull();
            unit.GuardParam("unit").NotNull();
            traits.GuardParam("traits").NotNull();

            var newStore = _dataStore.Transform(transformer);
            return new Buffer<TResult>(newStore, unit, traits);
        }

        #endregion

        #region IEnumerable<TData> Members

        /// <summary>
        /// Returns an enumerator that iterates through the buffer.
        /// </summary>
        public IEnumerator<TData> GetEnumerator()
        {
            // The verifier is compared before every yield, and Size is reread each step. A change
            // to the store between MoveNext calls throws instead of yielding stale values.
            long version = _dataStore.GetVerifier();
            for (int i = 0; i < _dataStore.Size; i++)
            {
                if (_dataStore.GetVerifier() != version)
                    throw ExceptionBuilder.InvalidOperation("The data store was modified while being enumerated.");
                yield return _dataStore[i];
            }
        }

        /// <summary>
        /// Determines whether a sample exists at a specific element in a writable buffer.
        /// </summary>
        public bool Contains(TData item)
        {
            return _dataStore.IndexOf(item) >= 0;
        }

        /// <summary>
        /// Fetches the index of the provided item from the buffer.
        /// </summary>
        /// <param name="item">The item whose index to find.</param>
        /// <returns>The index of the sample if it is contained in the buffer; otherwise, an invalid index.</returns>
        public int IndexOf(TData item)
        {
            return _dataStore.IndexOf(item);
        }

        /// <summary>
        /// Copies a writable buffer starting at a specified element.
        /// </summary>
        public void CopyTo(TData[] array, int arrayIndex)
        {
            array.GuardParam("array").NotNull();
            // arrayIndex plus Size must fit in the array. For example, with length 10 and Size 4,
            // arrayIndex can be at most 6.
            Validation.CopyToSufficientSize(arrayIndex.GuardParam("arrayIndex").NonNegative(), array.Length, Size, "Destination size and index must be large enough to hold all copied elements.");
            _dataStore.CopyTo(array, arrayIndex);
        }
        #endregion

        #region IIndicateDisposed members

        /// <summary>
        /// Indicates if this writable buffer instance is disposed.
        /// </summary>
        public bool IsDisposed
        {
            // Disposal is recorded only by the store's type. Dispose must leave _dataStore as a
            // DisposedRawDataStore, or this stays false.
            get { return _dataStore is DisposedRawDataStore<TData>; }
        }

        /// <summary>
        /// Releases resources owned by this buffer (if any).
        /// </summary>
        public void Dispose()
        {
            // Repeated calls do nothing.
            if (!IsDisposed)
            {
                // Cleared first, so indexers obtained earlier fail on the null array instead of
                // reaching into the released store.
                _dataArray = null;
                RawDataStore.Dispose(ref _dataStore, 0);
            }
        }

        #endregion

        #region ICollection<> Members

        /// <summary>
        /// Gets the number of items contained in the buffer.
        /// </summary>
        int ICollection<TData>.Count
        {
            get { return _size; }
        }

        /// <summary>
        /// Gets a value indicating whether the buffer is read-only.
        /// </summary>
        bool ICollection<TData>.IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region ICollection<TData> Members

        void ICollection<TData>.Add(TData item)
        {
            throw ExceptionBuilder.NotSupported("Samples cannot be added to a writable buffer.");
        }

        void ICollection<TData>.Clear()
        {
            throw ExceptionBuilder.NotSupported("Samples cannot be removed from a writable buffer.");
        }

        bool ICollection<TData>.Remove(TData item)
        {
            throw ExceptionBuilder.NotSupported("Samples cannot be removed from a writable buffer.");
        }

        #endregion ICollection<TData> Members

        #region IList<TData> Members

        void IList<TData>.Insert(int index, TData item)
        {
            throw ExceptionBuilder.NotSupported("Samples cannot be added to a writable buffer.");
        }

        void IList<TData>.RemoveAt(int index)
        {
            throw ExceptionBuilder.NotSupported("Samples cannot be removed from a writable buffer.");
        }

        #endregion IList<TData> Members

        #region internal constructors and methods
        /// <summary>
        /// Initializes a new instance of the <see cref="WritableBuffer"/> class.
        /// </summary>
        internal WritableBuffer(RawDataStore<TData> dataStore, Unit unit)
            : this(dataStore, unit, new TraitSetBuilder())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WritableBuffer"/> class.
        /// </summary>
        internal WritableBuffer(RawDataStore<TData> dataStore, Unit unit, TraitSetBuilder traits)
        {
            dataStore.GuardParam("dataStore").NotNull();
            unit.GuardParam("unit").NotNull();
            traits.GuardParam("traits").NotNull();

            _dataStore = dataStore;
            // Set before the copy below, because CreateCopy sizes the new store from Size, which
            // returns _size.
            _size = dataStore.Size;
            _unit = unit;
            _traits = traits;

            // A store that cannot be written is replaced by a pooled copy, so writes through this
            // buffer never reach the original store.
            if (!dataStore.IsWritable)
                AssignStore(CreateCopy());

            // Read after any replacement, so the cached array always belongs to the current store.
            _dataArray = _dataStore.TryGetUnderlyingArrayForIndexer();
        }

        /// <summary>
        /// Makes a new copy of the buffer's data store.
        /// </summary>
        private RawDataStore<TData> CreateCopy()
        {
            int size = Size;
            // Pooled store of exactly the current size. AssignStore disposes the store being
            // replaced.
            var result = BufferPool.Default.GetRawDataStore<TData>(size);
            _dataStore.CopyTo(0, result, 0, size);
            return result;
        }

        /// <summary>
        /// Gets the data store for this buffer. Only WaveformProcessing should need to do this.
        /// </summary>
        internal RawDataStore<TData> GetDataStore()
        {
            return _dataStore;
        }

        /// <summary>
        /// Try to get an indexer for the underlying array, if any.
        /// </summary>
        /// <returns>Will return null if there is no underlying array.</returns>
        public ArrayDataStoreIndexer? TryGetArrayIndexer()
        {
            // Returns null when the current store exposes no array, so callers must fall back to
            // the buffer's own indexer.
            var result = new ArrayDataStoreIndexer(this);
            if (_dataArray != null)
                return result;
            _dataStore.Touch();
            return null;
        }

        #endregion


        /// <summary>
        /// Assigns a data store to this instance, disposing the original data store.
        /// </summary>
        private void AssignStore(RawDataStore<TData> newStore)
        {
            newStore = newStore ?? _dataStore;
            // Comparing references keeps a store that was transformed in place from being disposed
            // while it is still in use.
            if (!ReferenceEquals(_dataStore, newStore))
            {
                RawDataStore.Dispose(ref _dataStore, 0);
                _dataStore = newStore;
                // Refreshed on every replacement so that the array indexer never points into the
                // disposed store.
                _dataArray = _dataStore.TryGetUnderlyingArrayForIndexer();
            }
        }
    }
}
