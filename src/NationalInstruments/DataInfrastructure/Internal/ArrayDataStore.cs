/*
 * Keeps a buffer's samples in a plain array that an ArrayBufferPool hands out, and implements
 * RawDataStore by reading and writing that array directly. AddReference and RemoveReference pass
 * this store to the pool, which tracks its lifetime. Transform and TryTransform ask the pool for a
 * new store of the same length and cast it to ArrayDataStore, so they can fill its array directly.
 * Copy allocates a fresh array itself but keeps the same pool. The in-place transforms overwrite
 * this store's own array.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.DataInfrastructure.Primitives;
using NationalInstruments.Restricted;
using static NationalInstruments.Internal.Log;

namespace NationalInstruments.DataInfrastructure.Internal
{
    internal sealed class ArrayDataStore<TData> : RawDataStore<TData>
    {
        private readonly ArrayBufferPool _bufferPool;
        /// <summary>
        /// The only storage: Size is its length, and the indexer and GetUnderlyingArrayForIndexer
        /// work on this same array.
        /// </summary>
        private readonly TData[] _samples;

        internal object Token { get; set; }

        public ArrayDataStore(ArrayBufferPool bufferPool, TData[] samples)
        {
            _bufferPool = bufferPool;
            _samples = samples;
        }

        #region Overrides

        public override TData this[int index]
        {
            get => _samples[index];
            set => _samples[index] = value;
        }

        public override int Size => _samples.Length;

        public override bool IsWritable => true;

        public override bool IsVolatile => false;

        public override BufferPool BufferPool => _bufferPool;

        public override void AddReference() => _bufferPool.AddReference<TData>(this);

        public override void RemoveReference() => _bufferPool.RemoveReference<TData>(this);

        public override void CopyTo(int sourceIndex, RawDataStore<TData> destination, int destinationIndex, int length)
        {
            // When the destination is also array-backed, one Array.Copy moves the whole range; any
            // other destination falls back to the base copy.
            var cast = destination as ArrayDataStore<TData>;
            if (cast != null) Array.Copy(_samples, sourceIndex, cast._samples, destinationIndex, length);
            else base.CopyTo(sourceIndex, destination, destinationIndex, length);
        }

        public override int IndexOf(TData item) => Array.IndexOf(_samples, item);

        /// <summary>
        /// The new array is allocated here rather than taken through the pool's GetRawDataStore,
        /// yet the clone still reports the same pool, so its reference calls go to that pool.
        /// </summary>
        public override RawDataStore<TData> Copy()
        {
            var size = _samples.Length;
            Info("Array Buffer Pool", "Cloning {0} data store of size {1}.", typeof(TData), size);

            var samples = new TData[size];
            Array.Copy(_samples, 0, samples, 0, size);
            return new ArrayDataStore<TData>(_bufferPool, samples);
        }

        #endregion

        #region Transforming Methods

        public override RawDataStore<TResult> Transform<TResult>(Func<TData, TResult> transformer)
        {
            // AssertType requires the pool to return an array-backed store, because the loop
            // writes straight into that store's _samples.
            var other = _bufferPool.GetRawDataStore<TResult>(_samples.Length).AssertType<ArrayDataStore<TResult>>();
            for (var i = 0; i < _samples.Length; ++i)
                other._samples[i] = transformer(_samples[i]);
            return other;
        }

        public override RawDataStore<TResult> Transform<TResult>(Func<TData, int, TResult> transformer)
        {
            var other = _bufferPool.GetRawDataStore<TResult>(_samples.Length).AssertType<ArrayDataStore<TResult>>();
            for (var i = 0; i < _samples.Length; ++i)
                other._samples[i] = transformer(_samples[i], i);
            return other;
        }

        #endregion

        #region TryTransform Methods

        /// <summary>
        /// Indices already listed in invalidSamples are not passed to the transformer and get
        /// fallbackResult. A sample whose transformer returns false also gets fallbackResult, and
        /// its index is inserted into invalidSamples at the cursor position that GetNextIndexValue
        /// keeps.
        /// </summary>
        public override RawDataStore<TResult> TryTransform<TResult>(TryTransform<TData, TResult> transformer, TResult fallbackResult, IList<int> invalidSamples)
        {
            var other = _bufferPool.GetRawDataStore<TResult>(_samples.Length).AssertType<ArrayDataStore<TResult>>();
            var index = -1;
            var currentInvalidIndex = invalidSamples.GetNextIndexValue(ref index, -1);
            for (var i = 0; i < _samples.Length; ++i)
            {
                // Because && short-circuits, a known-invalid index never reaches the transformer.
                // The out argument writes its result straight into the destination array.
                if (i != currentInvalidIndex && transformer(this[i], out other._samples[i])) continue;
                other._samples[i] = fallbackResult;
                // Only indices that newly failed are inserted, so an index that was already listed
                // is not added a second time.
                if (i != currentInvalidIndex) invalidSamples.Insert(index, i);
                currentInvalidIndex = invalidSamples.GetNextIndexValue(ref index, -1);
            }
            return other;
        }

        /// <summary>
        /// Writes each result back into this store's own array and returns this same store. No pool
        /// store is requested.
        /// </summary>
        public override RawDataStore<TData> TryTransformInPlace(Func<TData, TData> transformer)
        {
            for (var i = 0; i < _samples.Length; ++i)
                _samples[i] = transformer(_samples[i]);
            return this;
        }

        public override RawDataStore<TData> TryTransformInPlace(Func<TData, int, TData> transformer)
        {
            for (var i = 0; i < _samples.Length; ++i)
                _samples[i] = transformer(_samples[i], i);
            return this;
        }

        #endregion

        #region Internal Methods

        protected override TData[] GetUnderlyingArrayForIndexer() => _samples;

        /// <summary>
        /// ICollection.CopyTo throws if the collection has more items than the array. A shorter
        /// collection leaves the tail of the array unchanged.
        /// </summary>
        internal void CopyFrom(ICollection<TData> collection) => collection.CopyTo(_samples, 0);

        #endregion
    }
}
