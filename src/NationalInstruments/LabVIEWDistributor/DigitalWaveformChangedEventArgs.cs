using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
    /// <summary>
    /// Provides data for events raised when the samples or signals of a <see cref="DigitalWaveform"/> change.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DigitalWaveformChangedEventArgs : EventArgs
    {
        readonly DigitalWaveform _waveform;
        readonly int _sampleIndex;
        readonly int _signalIndex;
        readonly DigitalChangeType _changeType;
        
        /// <summary>
        /// Initializes a new instance of <see cref="DigitalWaveformChangedEventArgs"/> for when all samples are changed.
        /// </summary>
        public DigitalWaveformChangedEventArgs(DigitalWaveform waveform, DigitalChangeType changeType)
            : this(waveform, -1, -1, changeType) { }
        
        /// <summary>
        /// Initializes a new instance of <see cref="DigitalWaveformChangedEventArgs"/> for a single sample index and signal index.
        /// </summary>
        public DigitalWaveformChangedEventArgs(DigitalWaveform waveform, int sampleIndex, int signalIndex, DigitalChangeType changeType)
        {
            // The enum check runs before the null check, so a call with both bad arguments reports
            // changeType. Any bit outside DigitalChangeType.All is rejected, while combinations of
            // bits inside it are allowed.
            if ((changeType & ~DigitalChangeType.All) != 0)
                throw ExceptionBuilderBase.InvalidEnumArgument("changeType", (int)changeType, typeof(DigitalChangeType));

            if (waveform == null)
                throw ExceptionBuilderBase.ArgumentNull("waveform");

            _waveform = waveform;
            // Indices are stored as given, with no range check. The two-argument constructor
            // passes -1 for both, which means all samples and all signals.
            _sampleIndex = sampleIndex;
            _signalIndex = signalIndex;
            _changeType = changeType;
        }
        
        /// <summary>
        /// Gets the <see cref="DigitalWaveform"/> that notified the events.
        /// </summary>
        public DigitalWaveform Waveform
        {
            get { return _waveform; }
        }
        
        /// <summary>
        /// Gets the sample index that changed, or -1 for all samples.
        /// </summary>
        public int SampleIndex
        {
            get { return _sampleIndex; }
        }
        
        /// <summary>
        /// Gets the signal index that changed, or -1 for all signals.
        /// </summary>
        public int SignalIndex
        {
            get { return _signalIndex; }
        }

        /// <summary>
        /// Gets the <see cref="DigitalChangeType"/> for a particular event.
        /// </summary>
        public DigitalChangeType ChangeType
        {
            get { return _changeType; }
        }
    }
}
