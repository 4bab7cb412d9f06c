/*
 * Carries the details of a change to a Spectrum<TData>: the spectrum itself, which kinds of change
 * happened, and optionally the range of samples affected. Whole-spectrum notices use the
 * two-argument constructor and mark the range as absent. Sample-range notices go through the
 * four-argument constructor, which checks the range against the spectrum's current SampleCount.
 * Every constructor rejects a change type that IsValidChangeType does not accept, and no value can
 * change after construction.
 */
using System;
using System.ComponentModel;
using NationalInstruments.Restricted;
namespace NationalInstruments.Restricted {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SpectrumChangedEventArgs<TData> : EventArgs {
        private readonly Spectrum<TData> spectrum;
        private readonly int sampleIndex;
        /// <summary>
        /// Stays at its default of 0 when the whole-spectrum constructor is used.
        /// </summary>
        private readonly int sampleCount;
        private readonly SpectrumChangeType changeType;
        public SpectrumChangedEventArgs(Spectrum<TData> spectrum, SpectrumChangeType changeType) {
            if (spectrum == null) {
                throw ExceptionBuilderBase.ArgumentNull("spectrum");
            }
            if (!IsValidChangeType(changeType)) {
                throw ExceptionBuilderBase.InvalidEnumArgument("changeType", (int)changeType, typeof(SpectrumChangeType));
            }
            this.spectrum = spectrum;
            // -1 marks that no particular sample range applies, and sampleCount keeps its default
            // of 0.
            this.sampleIndex = -1;
            this.changeType = changeType;
        }
        /// <summary>
        /// Reports a single sample: the count is 1 and the change type becomes Data through the
        /// next overload.
        /// </summary>
        public SpectrumChangedEventArgs(Spectrum<TData> spectrum, int sampleIndex) : this(spectrum, sampleIndex, 1) {
        }
        /// <summary>
        /// Range notices default to the Data change type.
        /// </summary>
        public SpectrumChangedEventArgs(Spectrum<TData> spectrum, int sampleIndex, int sampleCount) : this(spectrum, sampleIndex, sampleCount, SpectrumChangeType.Data) {
        }
        public SpectrumChangedEventArgs(Spectrum<TData> spectrum, int sampleIndex, int sampleCount, SpectrumChangeType changeType) {
            if (spectrum == null) {
                throw ExceptionBuilderBase.ArgumentNull("spectrum");
            }
            if (sampleIndex < 0) {
                throw NationalInstruments.Internal.ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
            }
            if (sampleCount < 0) {
                throw NationalInstruments.Internal.ExceptionBuilder.ArgumentLessThanZero("sampleCount");
            }
            // The upper bound on sampleIndex applies only to a non-empty spectrum. With
            // SampleCount 0, index 0 passes here, and the next check then allows only a count of
            // 0.
            if (spectrum.SampleCount > 0 && sampleIndex >= spectrum.SampleCount) {
                throw ExceptionBuilderBase.ArgumentOutOfRange("sampleIndex");
            }
            // The range must end inside the spectrum. With SampleCount 10, index 8 and count 3
            // give 11 > 10 and throw, while index 8 and count 2 end exactly at 10 and pass.
            if (sampleIndex + sampleCount > spectrum.SampleCount) {
                throw ExceptionBuilderBase.ArgumentOutOfRange("sampleCount");
            }
            if (!IsValidChangeType(changeType)) {
                throw ExceptionBuilderBase.InvalidEnumArgument("changeType", (int)changeType, typeof(SpectrumChangeType));
            }
            this.spectrum = spectrum;
            this.sampleIndex = sampleIndex;
            this.sampleCount = sampleCount;
            this.changeType = changeType;
        }
        public Spectrum<TData> Spectrum {
            get {
                return this.spectrum;
            }
        }
        public int SampleIndex {
            get {
                return this.sampleIndex;
            }
        }
        public int SampleCount {
            get {
                return this.sampleCount;
            }
        }
        public SpectrumChangeType ChangeType {
            get {
                return this.changeType;
            }
        }
        /// <summary>
        /// Accepts a value that contains all bits of at least one of Data, Label or Frequency. The
        /// pair and triple tests are implied by the single-flag tests, since a value holding a pair
        /// already holds each of its members. A value holding none of the three flags is rejected.
        /// </summary>
        private static bool IsValidChangeType(SpectrumChangeType value) {
            if ((value & SpectrumChangeType.Data) != SpectrumChangeType.Data && (value & SpectrumChangeType.Label) != SpectrumChangeType.Label && (value & SpectrumChangeType.Frequency) != SpectrumChangeType.Frequency && (value & (SpectrumChangeType.Data | SpectrumChangeType.Label)) != (SpectrumChangeType.Data | SpectrumChangeType.Label) && (value & (SpectrumChangeType.Data | SpectrumChangeType.Frequency)) != (SpectrumChangeType.Data | SpectrumChangeType.Frequency) && (value & (SpectrumChangeType.Frequency | SpectrumChangeType.Label)) != (SpectrumChangeType.Frequency | SpectrumChangeType.Label) && (value & (SpectrumChangeType.Data | SpectrumChangeType.Frequency | SpectrumChangeType.Label)) != (SpectrumChangeType.Data | SpectrumChangeType.Frequency | SpectrumChangeType.Label)) {
                return false;
            }
            return true;
        }
    }
}
