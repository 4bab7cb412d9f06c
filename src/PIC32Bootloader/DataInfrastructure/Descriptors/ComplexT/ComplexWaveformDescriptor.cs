using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NationalInstruments.Restricted;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Internal;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Represents a type descriptor for a complex waveform whose samples are of type <typeparamref name="TData"/>.
    /// </summary>
    /// <typeparam name="TData">The data type of the samples stored in the complex waveform.</typeparam>
    public struct ComplexWaveformDescriptor<TData> : IOpObservable<ComplexWaveform<TData>>, IDataTypeDescriptor<ComplexWaveform<TData>>
    {
        
        // IndexTimingSamples Descriptor
        private static readonly ReadOnlyCollection<Type> _indexTimingSamplesDimensionDataTypes = new[] { typeof(PrecisionDateTime), typeof(TData) }.ToReadOnlyCollection();
        // IndexWaveform Descriptor
        private static readonly ReadOnlyCollection<Type> _indexSamplesDimensionDataTypes = new[] { typeof(Int32), typeof(TData) }.ToReadOnlyCollection();

        #region IDataTypeDescriptor<ComplexWaveform<TData>> Members

        /// <summary>
        /// Gets the default value. The default value is an empty ComplexWaveform.
        /// </summary>
        /// <returns>.</returns>
        public ComplexWaveform<TData> GetDefaultValue()
        {
            // Default for this descriptor is a new waveform built with 0, never a shared instance.
            return new ComplexWaveform<TData>(0);
        }

        #endregion

        #region IOpMultiDimensional<ComplexWaveform<TData>> Members

        /// <summary>
        /// Gets the dimension types of the ComplexWaveform.
        /// </summary>
        /// <param name="value">The ComplexWaveform to get the dimension types of.</param>
        /// <param name="decomposeOption">Decomposition options to use when decomposing the given value.</param>
        /// <returns>The dimensions types of the ComplexWaveform.</returns>
        public ReadOnlyCollection<Type> GetDimensionDataTypes(ComplexWaveform<TData> value, Trait decomposeOption)
        {
            Validation.GuardParam(value, "value").NotNull();
            // Uses the same predicate as Decompose, so the reported types match the buffers that
            // Decompose actually produces.
            return ShouldUseIndexSamples(value, decomposeOption) ? _indexSamplesDimensionDataTypes : _indexTimingSamplesDimensionDataTypes;
        }

        /// <summary>
        /// Decomposes a ComplexWaveform into a list of buffers.
        /// </summary>
        /// <param name="value">The ComplexWaveform to decompose.</param>
        /// <param name="decomposeOption">Decomposition options to use when decomposing the given value.</param>
        /// <returns>A list of one dimensional buffers that represents the given ComplexWaveform.</returns>
        public IList<IBuffer> Decompose(ComplexWaveform<TData> value, Trait decomposeOption)
        {
            Validation.GuardParam(value, "value").NotNull();

            IBuffer dimension0;
            if(ShouldUseIndexSamples(value, decomposeOption))
            {
                // An index buffer stands in for the missing or unwanted time stamps.
                dimension0 = SequenceBufferPool.CreateIntervalBuffer(value.SampleCount, Unit.None, 0, 1);
                dimension0.Traits.Add(IndexBufferTrait.Instance);
                // The original timing rides along as a "Timing" trait on dimension 0, so it is not
                // lost when indices replace time stamps.
                dimension0.Traits.Add(new NamedValueTrait("Timing", value.PrecisionTiming));
            }
            else
            {
                dimension0 = value.GetPrecisionTimeStampBuffer();
            }

            Buffer<TData> dimension1 = value.GetBuffer(true);
            return new[] { dimension0, dimension1 };
        }

        /// <summary>
        /// Composes a ComplexWaveform from a collection of buffers.
        /// </summary>
        /// <param name="dimensionValues">Collection of buffers that need to be composed into a ComplexWaveform.</param>
        /// <param name="composeOption">Composition options to use when composing the provided buffers into a ComplexWaveform.</param>
        /// <returns>A <see cref="ComplexWaveform{TData}"/> that was composed from the given collection of buffers.</returns>
        public ComplexWaveform<TData> Compose(IList<IBuffer> dimensionValues, Trait composeOption)
        {
            // Either layout is accepted: time stamps with TData samples, or an index with TData
            // samples.
            Validation.GuardParam(dimensionValues, "dimensionValues")
                .NotNull()
                .NoNullElements()
                .BufferTypesAndSizesMatch(_indexTimingSamplesDimensionDataTypes, _indexSamplesDimensionDataTypes);

            // The samples come only from dimension 1.
            var dimension1 = Validation.AssertType<Buffer<TData>>(dimensionValues[1]);

            var array1D = dimension1.ToArray();
            var composedResult = ComplexWaveform<TData>.FromArray1D(array1D);
            // Timing is rebuilt from dimension 0, whichever of the two layouts it uses.
            var timing = dimensionValues[0]; object reconstructedTiming = CommonDescriptorOperations.ReconstructTiming(timing);
            // When the rebuilt timing is not a PrecisionWaveformTiming, the waveform keeps the
            // timing that FromArray1D gave it.
            if(reconstructedTiming is PrecisionWaveformTiming)
            {
                composedResult.PrecisionTiming =  (PrecisionWaveformTiming)reconstructedTiming;
            }
            return composedResult;
        }
        #endregion

        #region IOpObservable<ComplexWaveform<TData>> Members

        /// <summary>
        /// Returns an observer that watches for value changes in a complex waveform.
        /// Changes that only affect the label are not reported.
        /// </summary>
        /// <param name="value">The value for which to get the value observer.</param>
        /// <param name="decomposeOption">The trait used to configure decomposition.</param>
        /// <returns>An observer watching the value.</returns>
        public IValueObserver<ComplexWaveform<TData>> GetValueObserver(ComplexWaveform<TData> value, Trait decomposeOption)
        {
            // The last argument filters out changes whose ChangeType is Label, so label-only edits
            // never reach the handler.
            var observer = new ValueObserver<ComplexWaveform<TData>>(
                                this,
                                decomposeOption,
                                (observedValue, handler) =>
                                    {
                                        // The wrapper is returned so the unsubscribe callback can
                                        // remove this exact delegate instance. A new lambda there
                                        // would not equal this one, and -= would remove nothing.
                                        EventHandler<WaveformChangedEventArgs<TData>> wrapperEvent =
                                            (sender, args) => handler(sender, args);
                                        var service = observedValue.GetService<IComplexWaveformService2<TData>>();
                                        service.Changed += wrapperEvent;

                                        return wrapperEvent;
                                    },
            (observedValue, o) =>
                                    {
                                        // o is the wrapper that the subscribe callback returned.
                                        var wrapperEvent = Validation.AssertType<EventHandler<WaveformChangedEventArgs<TData>>>(o);
                                        var service = observedValue.GetService<IComplexWaveformService2<TData>>();

                                        service.Changed -= wrapperEvent;
                                    },
                args => Validation.AssertType<WaveformChangedEventArgs<TData>>(args).ChangeType != WaveformChangeType.Label);
                observer.ObservedValue = value;

                return observer;
        }

        #endregion

        /// <summary>
        /// Returns a string representation of the current descriptor.
        /// </summary>
        /// <returns>A string containing the name of this descriptor.</returns>
        public override string ToString()
        {
            return GetType().GetDisplayName();
        }

        // Returns true when the waveform is decomposed with an index buffer instead of time stamps:
        // either the codec explicitly asks for an IndexBufferTrait, or the timing has no time stamps.
        private static bool ShouldUseIndexSamples(ComplexWaveform<TData> value, Trait decomposeOption)
        {
            if(TraitGroup.Contains(decomposeOption, IndexBufferTrait.Instance))
            {
                return true;
            }

            if(!WaveformUtility.HasTimeStamps(value.PrecisionTiming))
            {
                return true;
            }

            return false;
        }
    }
}
