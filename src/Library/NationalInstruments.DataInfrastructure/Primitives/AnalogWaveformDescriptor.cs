/*
 * Splits an analog waveform into a timing buffer and a data buffer, rebuilds a waveform from such
 * a pair, and lets observers follow waveform changes. DecomposedWaveformWithInterval chooses the
 * form of the timing buffer. It is an int index buffer when the caller asks for an index trait or
 * the active timing has no timestamps. Otherwise it holds precision or legacy timestamps.
 * GetDimensionDataTypes reports the same choice as a type pair, and Compose accepts any of the
 * three pairs. The struct has no instance state; the type lists are static per TData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;
using DateTime = System.DateTime;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// A descriptor to indicate how to decompose and compose <see cref="AnalogWaveform{T}" />.
    /// </summary>
    /// <typeparam name="TData">The analog waveform data type.</typeparam>
    public struct AnalogWaveformDescriptor<TData> : IOpObservable<AnalogWaveform<TData>>
    {
        /// <summary>
        /// Each type list pairs the time dimension's type with TData; the data dimension is always
        /// second.
        /// </summary>
        private static readonly ReadOnlyCollection<Type> PrecisionDateTimeWithTimeStamps =
            new[] {typeof(PrecisionDateTime), typeof(TData)}.ToReadOnlyCollection();

        private static readonly ReadOnlyCollection<Type> LegacyDateTimeWithTimeStamps =
            new[] {typeof(DateTime), typeof(TData)}.ToReadOnlyCollection();

        /// <summary>
        /// The index form uses int because the time buffer built in Decompose then holds sample
        /// indexes rather than timestamps.
        /// </summary>
        private static readonly ReadOnlyCollection<Type> LegacyDateTimeWithoutTimeStamps =
            new[] {typeof(int), typeof(TData)}.ToReadOnlyCollection();

        /// <inheritdoc />
        public AnalogWaveform<TData> GetDefaultValue() => new AnalogWaveform<TData>(0);

        /// <inheritdoc />
        public ReadOnlyCollection<Type> GetDimensionDataTypes(AnalogWaveform<TData> value, Trait decomposeOption)
        {
            Validation.NotNull(Validation.GuardParam(value, "value"));

            // The interval case is tested first, so a waveform with precision timing but no
            // timestamps still reports int, matching the buffer Decompose builds for it.
            if (DecomposedWaveformWithInterval(value, decomposeOption))
            {
                return LegacyDateTimeWithoutTimeStamps;
            }
            if (value.IsPrecisionTimingInitialized)
            {
                return PrecisionDateTimeWithTimeStamps;
            }
            return LegacyDateTimeWithTimeStamps;
        }

        /// <inheritdoc />
        public IList<IBuffer> Decompose(AnalogWaveform<TData> value, Trait decomposeOption)
        {
            Validation.NotNull(Validation.GuardParam(value, "value"));

            IBuffer timeBuffer;
            if (DecomposedWaveformWithInterval(value, decomposeOption))
            {
                // One entry per sample, starting at 0 with step 1, so its size equals the data
                // buffer's size.
                timeBuffer = SequenceBufferPool.CreateIntervalBuffer(value.SampleCount, Unit.None, 0, 1);
                timeBuffer.Traits.Add(IndexBufferTrait.Instance);
                // The index buffer carries no time values itself, so the waveform's active timing
                // object is attached as a named trait; Compose passes this buffer to
                // ReconstructTiming to get a timing back.
                timeBuffer.Traits.Add(new NamedValueTrait("Timing", value.IsPrecisionTimingInitialized ?
                    (object)value.PrecisionTiming :
                    value.Timing));
            }
            else if (value.IsPrecisionTimingInitialized)
            {
                timeBuffer = value.GetPrecisionTimeStampBuffer();
            }
            else
            {
                timeBuffer = value.GetTimeStampBuffer();
            }
            Buffer<TData> dataBuffer = value.GetBuffer(true);

            // Compose reads the buffers back by position: timing at 0, data at 1.
            return new IBuffer[] {timeBuffer, dataBuffer};
        }

        /// <inheritdoc />
        public AnalogWaveform<TData> Compose(IList<IBuffer> dimensionValues, Trait composeOption)
        {
            var guard = Validation.NoNullElements(Validation.NotNull(
                Validation.GuardParam(dimensionValues, "dimensionValues")));
            // The list must match one of the three type pairs in types and sizes, which is what
            // makes the cast of element 1 to Buffer<TData> hold for every accepted layout.
            guard.BufferTypesAndSizesMatch(PrecisionDateTimeWithTimeStamps,
                LegacyDateTimeWithTimeStamps,
                LegacyDateTimeWithoutTimeStamps);

            Buffer<TData> dataBuffer = Validation.AssertType<Buffer<TData>>(dimensionValues[1]);
            // ToArray copies the samples into a fresh array before the waveform is built.
            AnalogWaveform<TData> waveform =
                AnalogWaveform<TData>.FromArray1D(dataBuffer.AsEnumerable().ToArray());

            IBuffer timingBuffer = dimensionValues[0];
            object value = CommonDescriptorOperations.ReconstructTiming(timingBuffer);

            // ReconstructTiming returns an untyped object, so it is tested against both timing
            // types; if it is neither, the waveform keeps the timing FromArray1D gave it.
            PrecisionWaveformTiming preciseTiming = value as PrecisionWaveformTiming;
            if (preciseTiming != null)
            {
                waveform.PrecisionTiming = preciseTiming;
            }
            WaveformTiming legacyTiming = value as WaveformTiming;
            if (legacyTiming != null)
            {
                waveform.Timing = legacyTiming;
            }
            return waveform;
        }

        /// <inheritdoc />
        public IValueObserver<AnalogWaveform<TData>> GetValueObserver(AnalogWaveform<TData> value,
            Trait decomposeOption)
        {
            // The observer gets subscribe and unsubscribe callbacks plus a filter; the token
            // returned by AddChangedEvent is what RemoveChangedEvent later receives.
            return new ValueObserver<AnalogWaveform<TData>>(this, decomposeOption, AddChangedEvent, RemoveChangedEvent, ShouldObserveEvent)
                {ObservedValue = value};
        }

        /// <summary>
        /// Returns a display name for this descriptor.
        /// </summary>
        /// <returns> A display name for the descriptor. </returns>
        public override string ToString() => GetType().GetDisplayName();

        /// <summary>
        /// An explicit index trait wins; otherwise the precision timing is checked if initialized,
        /// else the legacy timing.
        /// </summary>
        private static bool DecomposedWaveformWithInterval(AnalogWaveform<TData> value, Trait decomposeOption) =>
            TraitGroup.Contains(decomposeOption, IndexBufferTrait.Instance) ||
            (value.IsPrecisionTimingInitialized
                ? !WaveformUtility.HasTimeStamps(value.PrecisionTiming)
                : !WaveformUtility.HasTimeStamps(value.Timing));

        private static object AddChangedEvent(AnalogWaveform<TData> analogWaveform, EventHandler observer)
        {
            // The wrapper is returned as the token so that RemoveChangedEvent detaches this same
            // delegate; building a new lambda there would not match and the handler would stay
            // attached.
            var wrappedObserver =
                new EventHandler<WaveformChangedEventArgs<TData>>(
                    (sender, e) => observer(sender, e));
            analogWaveform.GetService<IAnalogWaveformService2<TData>>().Changed += wrappedObserver;
            return wrappedObserver;
        }

        private static void RemoveChangedEvent(AnalogWaveform<TData> analogWaveform, object eventHandlerToken)
        {
            var wrappedObserver = Validation.AssertType<EventHandler<WaveformChangedEventArgs<TData>>>(eventHandlerToken);
            analogWaveform.GetService<IAnalogWaveformService2<TData>>().Changed -= wrappedObserver;
        }

        private static bool ShouldObserveEvent(EventArgs changedEvent)
        {
            var e = Validation.AssertType<WaveformChangedEventArgs<TData>>(changedEvent);
            // Label changes are filtered out, so relabeling does not notify observers; every other
            // change type does.
            return e.ChangeType != WaveformChangeType.Label;
        }
    }
}
