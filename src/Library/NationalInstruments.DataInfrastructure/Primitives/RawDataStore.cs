using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Provides a typed container for one or more elements of data.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Derived classes override the following methods to define how operations are performed:
    /// <list type="bullet">
    /// <item><description><see cref="RawDataStore{T}.SliceCore(int, int)"/> Create the slice used by <see cref="RawDataStore{T}.Slice(int, int)"/>.</description></item>
    /// <item><description><see cref="RawDataStore{T}.TryJoin(RawDataStore{T})"/> Create a new data store that is the result of joining this data store with another data store, returning null if this is not possible.</description></item>
    /// <item><description><see cref="RawDataStore{T}.Transform{TResult}(Func{T,TResult})"/> Create a new data store by applying a transformation to every sample.</description></item>
    /// <item><description><see cref="RawDataStore{T}.Transform{TResult}(Func{T,int,TResult})"/> Create a new data store by applying a transformation (where the second argument to that function is the index of the sample) to every sample.</description></item>
    /// <item><description><see cref="RawDataStore{T}.TryTransform{TResult}(TryTransform{T,TResult}, TResult, IList{int})"/> Create a new data store by attempting to apply a transformation to every sample and setting a default value and recording the index of any samples that cannot be transformed.</description></item>
    /// <item><description><see cref="RawDataStore{T}.TryTransformInPlace(Func{T,T})"/> Modify the data store in place by applying a transformation to every sample.</description></item>
    /// <item><description><see cref="RawDataStore{T}.TryTransformInPlace(Func{T,int,T})"/> Modify the data store in place by applying a transformation (where the second argument to that function is the index of the sample) to every sample.</description></item>
    /// </list>
    /// </para>
    /// </remarks>
    public abstract class RawDataStore<TData> : RawDataStore
    {
        /// <summary>
        /// Initializes a new instance without dependencies.
        /// </summary>
        protected RawDataStore() : base(null)
        {
        }

        /// <summary>
        /// Initializes a new instance with the given dependencies.
        /// </summary>
        /// <param name="dependencies">The data stores this data store depends on.</param>
        protected RawDataStore(params RawDataStore[] dependencies) : base(dependencies)
        {
        }

        /// <summary>
        /// Initializes a new instance with the given dependencies.
        /// </summary>
        /// <param name="dependencies">The data stores this data store depends on.</param>
        protected RawDataStore(IEnumerable<RawDataStore> dependencies) : base(dependencies)
        {
        }

        /// <summary>
        /// Gets or sets the value for the sample at the specified index in the current <see cref="RawDataStore{T}"/>.
        /// </summary>
        /// <param name="index">The zero-based index of the value to set or to get.</param>
        /// <returns>The value of the sample at the specified index.</returns>
        /// <remarks>
        /// <para>Unless <see cref="IsVolatile"/> is false, use <see cref="RawDataStore.Verify{T}(ref RawDataStore{T}, int)"/> with <see cref="RawDataStore.GetVerifier"/> before
        /// using this method</para>
        /// </remarks>
        public abstract TData this[int index] { get; set; }

        /// <summary>
        /// Gets the BufferPool <see cref="BufferPool"/> associated with this data store.
        /// </summary>
        public abstract BufferPool BufferPool { get; }

        /// <summary>
        /// Adds a reference to this data store.
        /// </summary>
        public abstract void AddReference();

        /// <summary>
        /// Removes a reference from this data store.
        /// </summary>
        public abstract void RemoveReference();

        /// <summary>
        /// Creates a copy of this data store.
        /// </summary>
        /// <returns>The copy.</returns>
        public abstract RawDataStore<TData> Copy();

        /// <summary>
        /// Indicates that the data in this data store may change.
        /// </summary>
        /// <remarks>
        /// If data is volatile, previous verifiers are no-longer valid. Use <see cref="RawDataStore{TData}.Touch()"/> to indicate that data is no-longer
        /// valid and use <see cref="RawDataStore.GetVerifier()"/> to obtain a verifier. Use <see cref="RawDataStore.Verify{T}(ref RawDataStore{T}, int)"/> to verify the
        /// data.
        /// </remarks>
        public virtual bool IsVolatile
        {
            // Stores are volatile by default. Only a non-volatile store can hand out its backing
            // array through TryGetUnderlyingArrayForIndexer.
            get { return true; }
        }

        /// <summary>
        /// Gets the data type of the elements in this raw data store.
        /// </summary>
        public sealed override Type DataType
        {
            get { return typeof(TData); }
        }

        /// <summary>
        /// Lets the non-generic base read the volatility of the typed store.
        /// </summary>
        internal override bool GetIsVolatile() => IsVolatile;

        /// <summary>
        /// Gets a value at the specified index.
        /// </summary>
        /// <param name="dataStore">The data store.</param>
        /// <param name="index">The index.</param>
        /// <param name="expectedVerifier">The expected verifier.</param>
        /// <returns>The value at the specified index.</returns>
        public static TData VerifiedRead(ref RawDataStore<TData> dataStore, int index, int expectedVerifier)
        {
            // Verify is called only when the verifier has changed. It takes the store by ref and
            // may replace it, so the read below uses whichever store it leaves.
            if (dataStore.GetVerifier() != expectedVerifier)
                Verify(ref dataStore, expectedVerifier);

            return dataStore[index];
        }

        /// <summary>
        /// Indicates that the current content of this data store should be considered invalid and provides a new verifier.
        /// </summary>
        /// <seealso cref="RawDataStore.GetVerifier"/>
        public virtual void Touch()
        {
        }

        /// <summary>
        /// Copies a region of a data store into another data store.
        /// </summary>
        /// <param name="sourceIndex">The zero-based index within this data store of the first element to copy.</param>
        /// <param name="destination">The data store that receives the data.</param>
        /// <param name="destinationIndex">The zero-based index in <paramref name="destination" /> where the corresponding element will be stored.</param>
        /// <param name="length">The number of elements to copy.</param>
        /// <remarks>
        /// The variables <paramref name="sourceIndex"/> plus <paramref name="length"/> and <paramref name="destinationIndex"/> plus
        /// <paramref name="length"/> must each be &lt;= the size of the respective data stores as returned by <see cref="RawDataStore.Size"/>.
        /// The variables <paramref name="sourceIndex" />, <paramref name="destinationIndex" /> and <paramref name="length" /> must all be &gt;= 0.
        /// Overlapping copy operations are not supported.
        /// </remarks>
        public virtual void CopyTo(int sourceIndex, RawDataStore<TData> destination, int destinationIndex, int length)
        {
            // Copies forward one element at a time with no bounds checks here. Callers must keep
            // to the ranges in the remarks above.
            for (int i = 0; i < length; i++)
                destination[destinationIndex + i] = this[sourceIndex + i];
        }

        /// <summary>
        /// Searches this data store for a the given value, using the equality comparer for the data type of this data store,
        /// and returns the index of the first occurrence.
        /// </summary>
        /// <param name="item">The object to locate.</param>
        /// <returns>The index of the first found instance of the value, or -1 if not found.</returns>
        public virtual int IndexOf(TData item)
        {
            // The loop stops at the first match, because the condition requires foundIndex < 0.
            EqualityComparer<TData> comparer = EqualityComparer<TData>.Default;
            int size = Size, foundIndex = -1;
            for (int i = 0; foundIndex < 0 && i < size; i++)
            {
                TData sample = this[i];
                if (comparer.Equals(item, sample))
                    foundIndex = i;
            }

            return foundIndex;
        }

        /// <summary>
        /// Create a slice that starts at the given index and has the given length.
        /// </summary>
        /// <param name="startIndex">The zero-based index of the start of the slice, must be a valid index of the data store and less than the size of the data store.</param>
        /// <param name="length">The number of elements in the slice, must be at least one and must be less than or equal to the size of the data store - startIndex.</param>
        /// <returns>A new data store which represents a slice of the existing data store.</returns>
        /// <remarks>
        /// If the slice covers the whole data store, a reference is added and this data store is returned.
        /// A length of zero returns an empty data store.
        /// </remarks>
        public RawDataStore<TData> Slice(int startIndex, int length)
        {
            int size = Size;

            // This check runs before the index check. So Slice(0, 0) on an empty store returns
            // this store instead of failing validation.
            if (startIndex == 0 && length == size)
            {
                // The caller receives this store itself, so its reference count is raised exactly
                // as for a new holder.
                AddReference();
                return this;
            }

            // This is checked before the zero-length shortcut, so a zero-length slice still needs
            // a valid start index.
            Validation.IndexInRange(Validation.GuardParam(startIndex, "startIndex"), size);

            // The shared empty instance is returned with no reference added.
            if (length == 0)
                return EmptyDataStore<TData>.Instance;

            // For example, with size 10 and start 7, length 3 passes and length 4 fails.
            Validation.IsInRange(Validation.GuardParam(length, "length"), length > 0 && (startIndex + length) <= size,
                "Slice range must fall within the size of the buffer.");

            return SliceCore(startIndex, length);
        }

        /// <summary>
        /// Create a slice that starts at the given index and has the given length.
        /// </summary>
        /// <param name="startIndex">The zero-based index of the start of the slice, must be a valid index of the data store and less than the size of the data store.</param>
        /// <param name="length">The number of elements in the slice, must be at least one and must be less than or equal to the size of the data store - startIndex.</param>
        /// <returns>A new data store which represents a slice of the existing data store.</returns>
        protected virtual RawDataStore<TData> SliceCore(int startIndex, int length)
        {
            // The default slice is a SlicedDataStore built on this store, not a copy.
            return new SlicedDataStore<TData>(this, startIndex, length);
        }

        /// <summary>
        /// Attempts to join (concatenate) this data store with another.
        /// </summary>
        /// <param name="other">The data store to append to this one.</param>
        /// <returns>The joined data store, or <see langword="null"/> if it was not possible to join the two.</returns>
        /// <remarks>Joining with a null reference or an empty data store returns this data store. Derived classes may join other data stores.</remarks>
        public virtual RawDataStore<TData> TryJoin(RawDataStore<TData> other)
        {
            // The base class joins only with null or an empty store. Null tells the caller to
            // combine the stores another way, and that includes an empty this joined to a
            // non-empty other.
            return (other == null || other.Size == 0) ? this : null;
        }

        /// <summary>
        /// Creates a data store containing the transformed version of the values in this data store with the given type.
        /// </summary>
        /// <typeparam name="TResult">The type of the data in the transformed data store.</typeparam>
        /// <param name="transformer">The transformation.</param>
        /// <returns>A new data store containing transformed values.</returns>
        public virtual RawDataStore<TResult> Transform<TResult>(Func<TData, TResult> transformer)
        {
            int size = Size;
            // The store's own pool is used when it can allocate; otherwise the default array pool
            // is used.
            var bufferPool = this.BufferPool as AllocatingBufferPool ?? BufferPool.Default;
            // A size of zero yields the shared empty store, and the loop below does nothing.
            RawDataStore<TResult> results = bufferPool.GetRawDataStore<TResult>(size);
            // Derived classes may override Transform and provide a more performant implementation
            for (int i = 0; i < size; i++)
                results[i] = transformer(this[i]);
            return results;
        }

        /// <summary>
        /// Creates a data store containing the transformed version of the values in this data store with the given type. A second argument is
        /// provided to the function that represents the index of the value.
        /// </summary>
        /// <typeparam name="TResult">The type of the data in the transformed data store.</typeparam>
        /// <param name="transformer">The transformation.</param>
        /// <returns>A new data store containing transformed values.</returns>
        public virtual RawDataStore<TResult> Transform<TResult>(Func<TData, int, TResult> transformer)
        {
            int size = Size;
            var bufferPool = this.BufferPool as AllocatingBufferPool ?? BufferPool.Default;
            RawDataStore<TResult> results = bufferPool.GetRawDataStore<TResult>(size);
            // Derived classes may override Transform and provide a more performant implementation
            for (int i = 0; i < size; i++)
                results[i] = transformer(this[i], i);
            return results;
        }

        /// <summary>
        /// Creates a data store containing the transformed version of the values in this data store with the given type, or a fallback value
        /// if the transformation could not be performed for a given sample. Places the index of samples that could
        /// not be converted in the invalid samples list and places the fallback result at that index.
        /// </summary>
        /// <typeparam name="TResult">The type of the data in the transformed buffer.</typeparam>
        /// <param name="transformer">The transformation.</param>
        /// <param name="fallbackResult">The placeholder value.</param>
        /// <param name="invalidSamples">The samples in a buffer that could not be converted.</param>
        /// <returns>A new data store containing transformed values.</returns>
        public virtual RawDataStore<TResult> TryTransform<TResult>(TryTransform<TData, TResult> transformer, TResult fallbackResult, IList<int> invalidSamples)
        {
            int size = Size;
            var bufferPool = this.BufferPool as AllocatingBufferPool ?? BufferPool.Default;
            RawDataStore<TResult> results = bufferPool.GetRawDataStore<TResult>(size);
            // Derived classes may override Transform and provide a more performant implementation
            int insertIndex = -1;
            int nextInvalidSampleValue = invalidSamples.GetNextIndexValue(ref insertIndex);
            for (int i = 0; i < size; i++)
            {
                TResult transformResult;
                // Short-circuit evaluation: the transformer is never called for an index that is
                // already listed.
                if (i != nextInvalidSampleValue && transformer(this[i], out transformResult))
                    results[i] = transformResult;
                else
                {
                    results[i] = fallbackResult;
                    // An index that is already listed is not added a second time.
                    if (i != nextInvalidSampleValue)
                        invalidSamples.Insert(insertIndex, i);
                    // Moves forward after every fallback, whether the index was inserted or
                    // already listed.
                    nextInvalidSampleValue = invalidSamples.GetNextIndexValue(ref insertIndex);
                }
            }
            return results;
        }

        /// <summary>
        /// Modifies the data in this data store by replacing the values in this data store with the result of applying the input transformer.
        /// </summary>
        /// <param name="transformer">The transformation.</param>
        /// <returns>The transformed data store. Generally, method returns this data store.</returns>
        public virtual RawDataStore<TData> TryTransformInPlace(Func<TData, TData> transformer)
        {
            // Derived classes may override Transform and provide a more performant implementation
            int size = Size;
            // Overwrites the samples in place. The base always returns this store.
            for (int i = 0; i < size; i++)
                this[i] = transformer(this[i]);
            return this;
        }

        /// <summary>
        /// Modifies the data in this data store by replacing the values in this data store with the result of applying the input transformer.
        /// A second argument is provided to the function that represents the index of the value.
        /// </summary>
        /// <param name="transformer">The transformation.</param>
        /// <returns>The transformed data store. Generally, method returns this data store.</returns>
        public virtual RawDataStore<TData> TryTransformInPlace(Func<TData, int, TData> transformer)
        {
            // Derived classes may override Transform and provide a more performant implementation
            int size = Size;
            for (int i = 0; i < size; i++)
                this[i] = transformer(this[i], i);
            return this;
        }

        /// <summary>
        /// Gets an array which holds the current values in this data store, or null if there is none.
        /// </summary>
        /// <returns>An array.</returns>
        protected virtual TData[] GetUnderlyingArrayForIndexer()
        {
            // The base class exposes no backing array.
            return null;
        }

        internal void CopyTo(TData[] array, int arrayIndex)
        {
            // Wraps the target array so the virtual CopyTo, including any override, can write into
            // it. It copies all Size samples starting at arrayIndex, and relies on Default being
            // an ArrayBufferPool.
            var arrayBuffer = new ArrayDataStore<TData>(Validation.AssertType<ArrayBufferPool>(BufferPool.Default), array);
            CopyTo(0, arrayBuffer, arrayIndex, Size);
        }

        internal TData[] TryGetUnderlyingArrayForIndexer()
        {
            // A volatile store never exposes its backing array.
            if (IsVolatile)
                return null;

            TData[] underlyingArray = GetUnderlyingArrayForIndexer();
            // The array is returned only if its length equals Size. Callers can then index it from
            // 0 to Size - 1 as if it were the store.
            if (underlyingArray == null || underlyingArray.Length != Size)
                return null;

            return underlyingArray;
        }
    }
}
