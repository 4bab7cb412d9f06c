using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.DataInfrastructure.Primitives;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// This class creates and gets reference to <see cref="RawDataStore{T}"/>.
    /// </summary>
    /// <remarks>
    /// Also provides operations to combine data stores.
    /// </remarks>
    public abstract class BufferPool
    {
        /// <summary>
        /// Called by derived classes to create the <see cref="BufferPool"/> base class. Provides a default constructor
        /// for derived classes.
        /// </summary>
        protected BufferPool()
        {
        }

        /// <summary>
        /// The default array buffer pool.
        /// </summary>
        public static readonly AllocatingBufferPool Default = new ArrayBufferPool();

        /// <summary>
        /// Gets an empty buffer with no samples.
        /// </summary>
        /// <typeparam name="TData">The data type of the buffer.</typeparam>
        /// <returns>
        /// An empty buffer.
        /// </returns>
        public static Buffer<TData> GetEmptyBuffer<TData>()
        {
            // Every empty buffer of a given TData is built on the one shared EmptyDataStore
            // instance instead of a new allocation.
            RawDataStore<TData> dataStore = EmptyDataStore<TData>.Instance;
            return Default.CreateBuffer(dataStore, Unit.None);
        }

        /// <summary>
        /// Creates a buffer by concatenating the data stores from input <paramref name="buffers"/>.
        /// </summary>
        /// <typeparam name="TData">The type of data of the input buffers.</typeparam>
        /// <param name="buffers">The enumerable buffers.</param>
        /// <param name="unit">The units of the joined buffer.</param>
        /// <returns>A new Buffer with all the data from the input buffers concatenated in the respective order.</returns>
        /// <seealso cref="Buffer{T}.Join"/>
        public static Buffer<TData> Join<TData>(IEnumerable<Buffer<TData>> buffers, Unit unit)
        {
            // Same as the overload below with no trait filter.
            return Join<TData>(buffers, unit, null);
        }

        /// <summary>
        /// Creates a buffer by concatenating the data stores from input <paramref name="buffers"/>.
        /// </summary>
        /// <typeparam name="TData">The type of data of the input buffers.</typeparam>
        /// <param name="buffers">The enumerable buffers.</param>
        /// <param name="unit">The units of the joined buffer.</param>
        /// <param name="traitFilter">A function applied to the traits of the joined buffer, or null.</param>
        /// <returns>A new Buffer with all the data from the input buffers concatenated in the respective order.</returns>
        /// <seealso cref="Buffer{T}.Join"/>
        public static Buffer<TData> Join<TData>(IEnumerable<Buffer<TData>> buffers, Unit unit, Func<Trait, Trait> traitFilter)
        {
            // The sequence is enumerated only once, so validation and Join both see the same
            // buffers. A null input stays null so the guard below reports it as the "buffers"
            // argument.
            var buffersArray = buffers == null ? null : buffers.ToArray();

            // Rejects a null sequence or any null element before anything is joined.
            Validation.NoNullElements(Validation.NotNull(Validation.GuardParam(buffersArray, "buffers")));
            Validation.NotNull(Validation.GuardParam(unit, "unit"));

            // The order of buffersArray is kept, so the data appears in the order the buffers were
            // enumerated.
            return Buffer<TData>.Join(buffersArray, unit, traitFilter);
        }

        /// <summary>
        /// Creates a <see cref="Buffer{T}"/> with the given data store and unit.
        /// </summary>
        /// <typeparam name="TData">The data type of the data store.</typeparam>
        /// <param name="dataStore">The data store.</param>
        /// <param name="unit">The unit.</param>
        /// <returns>
        /// The buffer.
        /// </returns>
        protected Buffer<TData> CreateBuffer<TData>(RawDataStore<TData> dataStore, Unit unit)
        {
            // Protected, so only pool implementations wrap a data store in a buffer.
            return new Buffer<TData>(dataStore, unit);
        }

        /// <summary>
        /// Creates a <see cref="WritableBuffer{T}"/> with the given data store and unit.
        /// </summary>
        /// <typeparam name="TData">The data type of the data store.</typeparam>
        /// <param name="dataStore">The data store.</param>
        /// <param name="unit">The unit.</param>
        /// <returns>
        /// The writable buffer.
        /// </returns>
        protected WritableBuffer<TData> CreateWritableBuffer<TData>(RawDataStore<TData> dataStore, Unit unit)
        {
            // Same as CreateBuffer, but produces a buffer whose samples can be written.
            return new WritableBuffer<TData>(dataStore, unit);
        }
    }
}
