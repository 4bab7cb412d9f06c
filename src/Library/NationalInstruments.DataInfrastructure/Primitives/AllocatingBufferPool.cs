using System;
using System.Collections.Generic;
using NationalInstruments.Restricted;
using NationalInstruments.DataInfrastructure.Internal;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// A buffer pool that allocates new raw data stores.
    /// </summary>
    public abstract class AllocatingBufferPool : BufferPool
    {
        /// <summary>Used by <see cref="GetRawDataStore{T}(int)"/>.</summary>
        /// <typeparam name="TData">The type of element in the data store.</typeparam>
        /// <param name="size">The size of the raw data store.</param>
        /// <returns>A new raw data store with the given size.</returns>
        protected abstract RawDataStore<TData> GetRawDataStoreCore<TData>(int size);

        /// <summary>Used by <see cref="GetRawDataStore{T}(IEnumerable{T})"/>.</summary>
        /// <typeparam name="TData">The type of element in the data store.</typeparam>
        /// <param name="samples">The collection of samples to store in the raw data store.</param>
        /// <returns>A new raw data store with the given samples.</returns>
        protected abstract RawDataStore<TData> GetRawDataStoreCore<TData>(IEnumerable<TData> samples);

        /// <summary>
        /// Called by derived classes to create the <see cref="AllocatingBufferPool"/> base class. Provides a default constructor
        /// for derived classes.
        /// </summary>
        protected AllocatingBufferPool() { }

        /// <summary>
        /// Creates a <see cref="Buffer{T}"/> with the given contents and the given <see cref="Unit"/>.
        /// </summary>
        /// <typeparam name="TData">The data type of the sample data.</typeparam>
        /// <param name="samples">The data for the sample data in the buffer.</param>
        /// <param name="unit">A description of the unit of measurement of the sample data.</param>
        /// <returns>A buffer with the given contents and unit.</returns>
        public Buffer<TData> GetBuffer<TData>(IEnumerable<TData> samples, Unit unit)
        {
            // The unit is checked before the data store is created, so a bad unit never causes an
            // allocation.
            Validation.NotNull(Validation.GuardParam(unit, "unit"));

            var dataStore = GetRawDataStore<TData>(samples);
            return CreateBuffer(dataStore, unit);
        }

        /// <summary>
        /// Creates a <see cref="WritableBuffer{T}"/> with the given size and the given <see cref="Unit"/>.
        /// </summary>
        /// <typeparam name="TData">The data type of the sample data.</typeparam>
        /// <param name="size">The number of samples in the buffer.</param>
        /// <param name="unit">A description of the unit of measurement of the sample data.</param>
        /// <returns>A buffer with the given size and unit.</returns>
        public WritableBuffer<TData> GetWritableBuffer<TData>(int size, Unit unit)
        {
            // The unit is checked before allocation, as in GetBuffer.
            Validation.NotNull(Validation.GuardParam(unit, "unit"));

            var dataStore = GetRawDataStore<TData>(size);
            return CreateWritableBuffer(dataStore, unit);
        }

        /// <summary>
        /// Size must be zero or more. Zero returns the shared empty store, so this path never
        /// passes zero to GetRawDataStoreCore.
        /// </summary>
        protected internal RawDataStore<TData> GetRawDataStore<TData>(int size)
        {
            Validation.NonNegative(Validation.GuardParam(size, "size"));

            // Empty data stores share a single instance
            if (size == 0)
                return EmptyDataStore<TData>.Instance;

            // A null result from a derived implementation fails here, not later inside a buffer.
            return CheckPostConditions(GetRawDataStoreCore<TData>(size));
        }

        /// <summary>
        /// Unlike the size overload, an empty sequence still goes to GetRawDataStoreCore. There is
        /// no shared-empty shortcut here.
        /// </summary>
        protected internal RawDataStore<TData> GetRawDataStore<TData>(IEnumerable<TData> samples)
        {
            Validation.NotNull(Validation.GuardParam(samples, "samples"));

            return CheckPostConditions(GetRawDataStoreCore<TData>(samples));
        }

        /// <summary>
        /// Shared check for both overloads. A derived GetRawDataStoreCore must never return null.
        /// </summary>
        static RawDataStore<TData> CheckPostConditions<TData>(RawDataStore<TData> result)
        {
            Validation.GuardValue(result, "GetRawDataStoreCore").Satisfies(result != null,
                "The implementation of AllocatingBufferPool.GetRawDataStoreCore should not return a null data store.");

            return result;
        }
    }
}
