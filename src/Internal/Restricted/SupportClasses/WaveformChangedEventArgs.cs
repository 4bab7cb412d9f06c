/*
 * Carries the details of a change to either an AnalogWaveform<TData> or a ComplexWaveform<TData>:
 * the waveform, which kinds of change happened, and optionally the range of samples affected. Each
 * constructor stores its waveform in the matching field, sets the other field to null and records
 * the kind in WaveformType, so a handler reads WaveformType to learn which property is non-null.
 * Whole-waveform constructors mark the range as absent. Sample-range constructors chain down to a
 * four-argument form that checks the range against the waveform's current SampleCount. Every
 * constructor rejects a change type that IsValidChangeType does not accept.
 */
using System;
using System.ComponentModel;
using NationalInstruments.Restricted;
namespace NationalInstruments.Restricted {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class WaveformChangedEventArgs<TData> : EventArgs {
        /// <summary>
        /// After construction exactly one of these two fields is non-null, and _waveformType says
        /// which one.
        /// </summary>
        private readonly AnalogWaveform<TData> _analogWaveform;
        private readonly ComplexWaveform<TData> _complexWaveform;
        /// <summary>
        /// Holds -1 when the event covers the whole waveform rather than a sample range.
        /// </summary>
        private readonly int _sampleIndex;
        /// <summary>
        /// Left at 0 by the whole-waveform constructors.
        /// </summary>
        private readonly int _sampleCount;
        private readonly WaveformChangeType _changeType;
        private readonly WaveformType _waveformType;
        public WaveformChangedEventArgs(AnalogWaveform<TData> waveform, WaveformChangeType changeType) {
            if (waveform == null) {
                throw ExceptionBuilderBase.ArgumentNull("waveform");
            }
            if (!IsValidChangeType(changeType)) {
                throw ExceptionBuilderBase.InvalidEnumArgument("changeType", (int)changeType, typeof(WaveformChangeType));
            }
            _analogWaveform = waveform;
            _complexWaveform = null;
            _waveformType = WaveformType.Analog;
            // -1 signals that no sample range applies, and _sampleCount stays 0.
            _sampleIndex = -1;
            _changeType = changeType;
        }
        public WaveformChangedEventArgs(ComplexWaveform<TData> waveform, WaveformChangeType changeType) {
            if (waveform == null) {
                throw ExceptionBuilderBase.ArgumentNull("waveform");
            }
            if (!IsValidChangeType(changeType)) {
                throw ExceptionBuilderBase.InvalidEnumArgument("changeType", (int)changeType, typeof(WaveformChangeType));
            }
            _complexWaveform = waveform;
            _analogWaveform = null;
            _waveformType = WaveformType.Complex;
            // Uses the same range-absent marking as the analog form.
            _sampleIndex = -1;
            _changeType = changeType;
        }
        /// <summary>
        /// A single-sample change: the count is 1 and the change type becomes Data through the next
        /// overload.
        /// </summary>
        public WaveformChangedEventArgs(AnalogWaveform<TData> waveform, int sampleIndex) : this(waveform, sampleIndex, 1) {
        }
        /// <summary>
        /// Range notices default to the Data change type.
        /// </summary>
        public WaveformChangedEventArgs(AnalogWaveform<TData> waveform, int sampleIndex, int sampleCount) : this(waveform, sampleIndex, sampleCount, WaveformChangeType.Data) {
        }
        public WaveformChangedEventArgs(AnalogWaveform<TData> waveform, int sampleIndex, int sampleCount, WaveformChangeType changeType) {
            if (waveform == null) {
                throw ExceptionBuilderBase.ArgumentNull("waveform");
            }
            // Checks run in a fixed order: null, negative values, range, then change type. A call
            // with several bad arguments therefore reports the first one that fails.
            if (sampleIndex < 0) {
                throw NationalInstruments.Internal.ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
            }
            if (sampleCount < 0) {
                throw NationalInstruments.Internal.ExceptionBuilder.ArgumentLessThanZero("sampleCount");
            }
            // The index bound applies only when the waveform has samples. For an empty waveform,
            // index 0 passes, and the following check then allows only a count of 0.
            if (waveform.SampleCount > 0 && sampleIndex >= waveform.SampleCount) {
                throw ExceptionBuilderBase.ArgumentOutOfRange("sampleIndex");
            }
            // With SampleCount 100, index 95 and count 5 end at 100 and pass, while count 6 gives
            // 101 and throws.
            if (sampleIndex + sampleCount > waveform.SampleCount) {
                throw ExceptionBuilderBase.ArgumentOutOfRange("sampleCount");
            }
            if (!IsValidChangeType(changeType)) {
                throw ExceptionBuilderBase.InvalidEnumArgument("changeType", (int)changeType, typeof(WaveformChangeType));
            }
            _analogWaveform = waveform;
            _complexWaveform = null;
            _waveformType = WaveformType.Analog;
            _sampleIndex = sampleIndex;
            _sampleCount = sampleCount;
            _changeType = changeType;
        }
        /// <summary>
        /// Complex counterpart of the single-sample overload, with count 1 and change type Data.
        /// </summary>
        public WaveformChangedEventArgs(ComplexWaveform<TData> waveform, int sampleIndex) : this(waveform, sampleIndex, 1) {
        }
        public WaveformChangedEventArgs(ComplexWaveform<TData> waveform, int sampleIndex, int sampleCount) : this(waveform, sampleIndex, sampleCount, WaveformChangeType.Data) {
        }
        public WaveformChangedEventArgs(ComplexWaveform<TData> waveform, int sampleIndex, int sampleCount, WaveformChangeType changeType) {
            if (waveform == null) {
                throw ExceptionBuilderBase.ArgumentNull("waveform");
            }
            if (sampleIndex < 0) {
                throw NationalInstruments.Internal.ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
            }
            if (sampleCount < 0) {
                throw NationalInstruments.Internal.ExceptionBuilder.ArgumentLessThanZero("sampleCount");
            }
            // Applies the same bounds as the analog form, using the complex waveform's
            // SampleCount.
            if (waveform.SampleCount > 0 && sampleIndex >= waveform.SampleCount) {
                throw ExceptionBuilderBase.ArgumentOutOfRange("sampleIndex");
            }
            if (sampleIndex + sampleCount > waveform.SampleCount) {
                throw ExceptionBuilderBase.ArgumentOutOfRange("sampleCount");
            }
            if (!IsValidChangeType(changeType)) {
                throw ExceptionBuilderBase.InvalidEnumArgument("changeType", (int)changeType, typeof(WaveformChangeType));
            }
            _analogWaveform = null;
            _complexWaveform = waveform;
            _waveformType = WaveformType.Complex;
            _sampleIndex = sampleIndex;
            _sampleCount = sampleCount;
            _changeType = changeType;
        }
        /// <summary>
        /// Null when the event came from a ComplexWaveform, so check WaveformType first.
        /// </summary>
        public AnalogWaveform<TData> AnalogWaveform {
            get {
                return _analogWaveform;
            }
        }
        /// <summary>
        /// Null when the event came from an AnalogWaveform.
        /// </summary>
        public ComplexWaveform<TData> ComplexWaveform {
            get {
                return _complexWaveform;
            }
        }
        public int SampleIndex {
            get {
                return _sampleIndex;
            }
        }
        public int SampleCount {
            get {
                return _sampleCount;
            }
        }
        public WaveformChangeType ChangeType {
            get {
                return _changeType;
            }
        }
        public WaveformType WaveformType {
            get {
                return _waveformType;
            }
        }
        /// <summary>
        /// Accepts a value that contains all bits of at least one of Data, Label or Timing. The
        /// pair and triple tests are implied by the single-flag tests, because any value holding a
        /// combination already holds each of its members. Callers throw InvalidEnumArgument for a
        /// value holding none of the three flags.
        /// </summary>
        private static bool IsValidChangeType(WaveformChangeType value) {
            if ((value & WaveformChangeType.Data) != WaveformChangeType.Data && (value & WaveformChangeType.Label) != WaveformChangeType.Label && (value & WaveformChangeType.Timing) != WaveformChangeType.Timing && (value & (WaveformChangeType.Data | WaveformChangeType.Label)) != (WaveformChangeType.Data | WaveformChangeType.Label) && (value & (WaveformChangeType.Data | WaveformChangeType.Timing)) != (WaveformChangeType.Data | WaveformChangeType.Timing) && (value & (WaveformChangeType.Timing | WaveformChangeType.Label)) != (WaveformChangeType.Timing | WaveformChangeType.Label) && (value & (WaveformChangeType.Data | WaveformChangeType.Timing | WaveformChangeType.Label)) != (WaveformChangeType.Data | WaveformChangeType.Timing | WaveformChangeType.Label)) {
                return false;
            }
            return true;
        }
    }
}
