/*
 * Splits a one-dimensional array into an int index buffer and a data buffer, and rebuilds an array
 * from such a pair. Every non-null array reports the same type pair, and the default value is an
 * empty array.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Descriptor for 1D Array.
    /// </summary>
    /// <typeparam name="TData">The array data type.</typeparam>
    public struct Array1DDescriptor<TData> : IOpMultiSample<TData[]>
    {
        private static readonly ReadOnlyCollection<Type> DimensionTypes = new[] { typeof(int), typeof(TData) }.ToReadOnlyCollection();

        /// <inheritdoc />
        public TData[] GetDefaultValue()
        {
            return new TData[0];
        }

        /// <inheritdoc />
        public ReadOnlyCollection<Type> GetDimensionDataTypes(TData[] value, Trait decomposeOption)
        {
            Validation.NotNull(Validation.GuardParam(value, "value"));

            return DimensionTypes;
        }

        /// <inheritdoc />
        public IList<IBuffer> Decompose(TData[] value, Trait decomposeOption)
        {
            Validation.NotNull(Validation.GuardParam(value, "value"));

            // One index per element, starting at 0 with step 1, tagged so consumers treat it as an
            // index dimension.
            var dimensionBuffer = SequenceBufferPool.CreateIntervalBuffer(value.Length, Unit.None, 0, 1);
            dimensionBuffer.Traits.Add(IndexBufferTrait.Instance);

            var dataBuffer = BufferPool.Default.GetBuffer(value, Unit.None);

            return new IBuffer[]{dimensionBuffer, dataBuffer};
        }

        /// <inheritdoc />
        public TData[] Compose(IList<IBuffer> dimensionValues, Trait composeOption)
        {
            var guard = Validation.NoNullElements(Validation.NotNull(
                Validation.GuardParam(dimensionValues, "dimensionValues")));
            // Once types and sizes match, element 1 is the TData buffer; the new array takes the
            // data buffer's size, so an empty buffer gives an empty array.
            guard.BufferTypesAndSizesMatch(DimensionTypes);

            var dataBuffer = Validation.AssertType<Buffer<TData>>(dimensionValues[1]);
            var array = new TData[dataBuffer.Size];
            dataBuffer.CopyTo(array, 0);

            return array;
        }

        /// <summary>
        /// Returns a display name for this descriptor.
        /// </summary>
        /// <returns> A display name for the descriptor. </returns>
        public override string ToString() => GetType().GetDisplayName();
    }
}
