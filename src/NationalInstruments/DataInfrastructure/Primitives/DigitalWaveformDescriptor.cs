using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NationalInstruments.Restricted;
using NationalInstruments.Internal;
using System.Linq;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Internal;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary> IOpObservable interface implementations for simple DigitalWaveform. </summary>
    public struct DigitalWaveformDescriptor : IOpObservable<DigitalWaveform>
    {
        #region IOpObservable Implementation

        /// <summary>
        /// Creates a zeroed out default value.
        /// </summary>
        public DigitalWaveform GetDefaultValue()
        {
            // Matches the Compose usage of (sample count, signal count): no samples and one
            // signal.
            return new DigitalWaveform(0, 1);
        }

        /// <summary>
        /// Retrieves the simple data types for the dimensions of a composite data type.
        /// </summary>
        public ReadOnlyCollection<Type> GetDimensionDataTypes(DigitalWaveform value, Trait decomposeOption)
        {
            value.GuardParam(nameof(value)).NotNull();

            // There are three layouts for buffer 0: int indices when timing is separate,
            // PrecisionDateTime stamps for precision timing, otherwise DateTime stamps. Compose
            // accepts exactly these three sets.
            return IsTimingSeparate(value, decomposeOption) ?
                dimensionDataTypes2 : value.IsPrecisionTimingInitialized ?
                    dimensionDataTypes : dimensionDataTypes1;
        }

        /// <summary>
        /// Retrieves the smaller values that compose a larger value.
        /// </summary>
        public IList<IBuffer> Decompose(DigitalWaveform value, Trait decomposeOption)
        {
            value.GuardParam(nameof(value)).NotNull();

            // time
            IBuffer timeBuffer;
            // Timing is separate when the option asks for an index buffer or when the waveform has
            // no time stamps.
            if (IsTimingSeparate(value, decomposeOption))
            {
                // create intervals
                timeBuffer = SequenceBufferPool.CreateIntervalBuffer(value.Samples.Count, Unit.None, 0, 1);
                timeBuffer.Traits.Add(IndexBufferTrait.Instance);
                var timing = value.IsPrecisionTimingInitialized ?
                    (object)value.PrecisionTiming : value.Timing;
                timeBuffer.Traits.Add(new NamedValueTrait("Timing", timing));
            }
            else
            {
                timeBuffer = value.IsPrecisionTimingInitialized ?
                    value.GetPrecisionTimeStampBuffer() : value.GetTimeStampBuffer();
            }

            // Contents of a DigitalWaveform are more than one channel of digital data. Because there
            // can be more than one channel, decomposing means creating a 2D Buffer from the 1D Buffer
            // of samples.
            var buffer = value.GetBuffer(true);

            // return values
            return new IBuffer[] { timeBuffer, buffer };
        }

        /// <summary>
        /// Retrieves a value composed of a collection of values.
        /// </summary>
        public DigitalWaveform Compose(IList<IBuffer> dimensionValues, Trait composeOption)
        {
            var dimensionValuesGuard = dimensionValues.GuardParam(nameof(dimensionValues))
                .NotNull()
                .NoNullElements();
            dimensionValuesGuard.BufferTypesAndSizesMatch(
                dimensionDataTypes,
                dimensionDataTypes1,
                dimensionDataTypes2);

            // time is buffer 0
            object timeInfo = CommonDescriptorOperations.ReconstructTiming(dimensionValues[0]);

            // value is buffer 1
            var values = dimensionValues[1].AssertType<Buffer<DigitalSample>>();
            var maxCount = values.Size;
            var largestSampleSizeTrait = NamedValueTrait.GetNamedTrait(values.Traits, TraitScope.BufferScope, "Largest Sample Size");
            // The signal count comes from the "Largest Sample Size" trait when present, otherwise
            // from the first sample. It is 0 when the buffer is empty, so values[0] is never read.
            var count = largestSampleSizeTrait.GetValueOrDefault(trait => trait.Value.AssertType<int>(), maxCount != 0 ? values[0].Count : 0);

            var waveform = new DigitalWaveform(maxCount, count);
            for (var iCache = 0; iCache < maxCount; iCache++)
            {
                var sample = waveform.Samples[iCache];
                var bufferWaveformSample = values[iCache];
                var bufferSignalCount = bufferWaveformSample.Count;
                // A buffer sample with fewer signals than the waveform leaves its remaining states
                // untouched.
                for (var iSig = 0; iSig < bufferSignalCount; iSig++)
                {
                    sample.States[iSig] = bufferWaveformSample[iSig];
                }
            }

            // Any other timing object leaves the waveform's default timing.
            switch (timeInfo)
            {
                case PrecisionWaveformTiming timing:
                    waveform.PrecisionTiming = timing;
                    break;

                case WaveformTiming timing2:
                    waveform.Timing = timing2;
                    break;
            }

            return waveform;
        }

        #endregion IOpObservable Implementation

        #region IOpObservable convenience methods

        /// <inheritdoc cref="IOpObservable{T}.GetValueObserver(T, Trait)" />
        public IValueObserver<DigitalWaveform> GetValueObserver(DigitalWaveform value, Trait decomposeOption)
        {
            var observer = new ValueObserver<DigitalWaveform>(this, decomposeOption, AttachHandler, DetachHandler, EventArgsValidator)
            {
                ObservedValue = value
            };

            return observer;
        }

        /// <summary>
        /// Produces a string representation of this instance. Useful for debugging purposes.
        /// </summary>
        /// <returns>String representation of this instance, as well as some diagnostic information if operating in
        /// debug mode.</returns>
        public override string ToString() => GetType().GetDisplayName();

        // Returns a boolean indicating whether the time information (stamps or intervals) is
        // included in the DigitalWaveform or separate. Traits and existing timing information determines this.
        static bool IsTimingSeparate(DigitalWaveform value, Trait decomposeOption)
        {
            return TraitGroup.Contains(decomposeOption, IndexBufferTrait.Instance) ||
                (value.IsPrecisionTimingInitialized ?
                !value.PrecisionTiming.HasTimeStamps() : !value.Timing.HasTimeStamps());
        }

        static object AttachHandler(DigitalWaveform value, EventHandler handler)
        {
            // The wrapper is returned so DetachHandler can remove the same delegate instance.
            var digitalEventHandler = new DigitalWaveformChangedEventHandler(handler.Invoke);
            var service = value.GetService<IDigitalWaveformService>();
            service.Changed += digitalEventHandler;
            return digitalEventHandler;
        }

        static void DetachHandler(DigitalWaveform value, object handler)
        {
            // The handler must be the object AttachHandler returned for this waveform.
            var digitalEventHandler = handler.AssertType<DigitalWaveformChangedEventHandler>();
            var service = value.GetService<IDigitalWaveformService>();
            service.Changed -= digitalEventHandler;
        }

        static bool EventArgsValidator(EventArgs args)
        {
            var digitalEventArgs = args.AssertType<DigitalWaveformChangedEventArgs>();
            // Label-only changes do not notify observers.
            return digitalEventArgs.ChangeType != DigitalChangeType.Label;
        }

        #endregion IOpObservable convenience methods

        static readonly ReadOnlyCollection<Type> dimensionDataTypes = new[] { typeof(PrecisionDateTime), typeof(DigitalSample) }.ToReadOnlyCollection();
        static readonly ReadOnlyCollection<Type> dimensionDataTypes1 = new[] { typeof(DateTime), typeof(DigitalSample) }.ToReadOnlyCollection();
        static readonly ReadOnlyCollection<Type> dimensionDataTypes2 = new[] { typeof(int), typeof(DigitalSample) }.ToReadOnlyCollection();
    }
}
