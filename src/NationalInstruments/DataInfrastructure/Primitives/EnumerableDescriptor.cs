using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NationalInstruments.Restricted;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Internal;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary> IOpMultiSample implementations for simple IEnumerable. </summary>
    public struct EnumerableDescriptor<TEnumerable, TData> : IOpMultiSample<TEnumerable>
        where TEnumerable : IEnumerable<TData>
    {
        #region IOpMultiSample Implementation

        /// <summary>
        /// Creates a default value.
        /// </summary>
        public TEnumerable GetDefaultValue()
        {
            // The default value is whatever the composer builds from zero elements.
            using (var sizesBuffer = BufferPool.GetEmptyBuffer<int>())
            using (var valuesBuffer = BufferPool.GetEmptyBuffer<TData>())
            {
                return Compose(new IBuffer[] { sizesBuffer, valuesBuffer }, null);
            }
        }

        /// <summary>
        /// Retrieves the simple data types for the dimensions of a composite data type.
        /// </summary>
        public ReadOnlyCollection<Type> GetDimensionDataTypes(TEnumerable value, Trait decomposeOption)
        {
            // ReferenceEquals is used because TEnumerable is unconstrained. A value-type argument
            // is boxed, never null, and always passes.
            value.GuardParam(nameof(value))
                .Satisfies(!ReferenceEquals(value, null), GuardExceptions.CreateArgumentNullException, " ");

            return dimensionDataTypes;
        }

        /// <summary>
        /// Retrieves the smaller values that compose a larger value.
        /// </summary>
        public IList<IBuffer> Decompose(TEnumerable value, Trait decomposeOption)
        {
            value.GuardParam(nameof(value))
                .Satisfies(!ReferenceEquals(value, null), GuardExceptions.CreateArgumentNullException, " ");

            // The value is enumerated once, and both buffers come from this snapshot.
            var data = value.ToArray();

            // sizes
            var sizes = SequenceBufferPool.CreateIntervalBuffer(data.Length, Unit.None, 0, 1);
            sizes.Traits.Add(IndexBufferTrait.Instance);

            // values
            var values = BufferPool.Default.GetBuffer(data, Unit.None);
            return new IBuffer[] { sizes, values };
        }

        /// <summary>
        /// Retrieves a value composed of a collection of values.
        /// </summary>
        public TEnumerable Compose(IList<IBuffer> dimensionValues, [CanBeNull] Trait composeOption)
        {
            var dimensionValuesGuard = dimensionValues.GuardParam(nameof(dimensionValues))
                .NotNull()
                .NoNullElements();
            dimensionValuesGuard.BufferTypesAndSizesMatch(dimensionDataTypes);
            // The static field belongs to each closed generic type, so the composer is built once
            // per TEnumerable and TData pair.
            if (composer == null)
            {
                // ReSharper disable once RedundantTypeArgumentsOfMethod
                composer = CommonDescriptorOperations.GetCollectionComposer<TData, TEnumerable>();
            }

            // Only buffer 1 feeds the result. Buffer 0 is checked for type and size and then
            // ignored.
            var valuesBuffer = dimensionValues[1].AssertType<Buffer<TData>>();
            return (TEnumerable)composer(valuesBuffer);
        }

        #endregion IOpMultiSample Implementation

        /// <returns>
        /// String representation of this instance, as well as some diagnostic information if operating in debug mode.
        /// </returns>
        public override string ToString() => GetType().GetDisplayName();

        static readonly ReadOnlyCollection<Type> dimensionDataTypes = new[] { typeof(int), typeof(TData) }.ToReadOnlyCollection();
        static Func<Buffer<TData>, object> composer;
    }
}
