/*
 * Exposes one row or one column of a digital waveform's sample-by-signal state table as a flat
 * list you can index. The base class turns each state index into a sample index and a signal index
 * through two abstract methods. It then reads or writes the waveform's DigitalData at that pair,
 * and raises the waveform's change notification after every write. DigitalSignalStates fixes the
 * sample and walks the signals; DigitalSampleStates fixes the signal and walks the samples.
 */
using NationalInstruments.Restricted;

namespace NationalInstruments.Internal
{
    /// <summary>
    /// A view of some of the states of a <see cref="DigitalWaveform"/>, behind a <see cref="DigitalStateCollection"/>.
    /// </summary>
    internal abstract class DigitalStatesBase
    {
        protected DigitalStatesBase(DigitalWaveform waveform)
        {
            m_waveform = waveform;
        }

        public abstract int Count { get; }

        public DigitalState this[int stateIndex]
        {
            get
            {
                return m_waveform.DigitalData[GetSampleIndex(stateIndex), GetSignalIndex(stateIndex)];
            }

            set
            {
                // Both indices are computed once and reused, so the change event names the same
                // cell that was written.
                int sampleIndex = GetSampleIndex(stateIndex);
                int signalIndex = GetSignalIndex(stateIndex);
                m_waveform.DigitalData[sampleIndex, signalIndex] = value;
                // The event is raised after the store, so a handler that reads the waveform sees
                // the new value.
                m_waveform.OnChanged(new DigitalWaveformChangedEventArgs(m_waveform, sampleIndex, signalIndex, DigitalChangeType.Data));
            }
        }

        public bool IsSynchronized
        {
            // Synchronization goes to the waveform's data collection, so locking this SyncRoot
            // locks the same object as locking the waveform's data.
            get { return m_waveform.DataCollection.IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return m_waveform.DataCollection.SyncRoot; }
        }

        protected abstract int GetSampleIndex(int stateIndex);

        protected abstract int GetSignalIndex(int stateIndex);

        protected readonly DigitalWaveform m_waveform;
    }

    /// <summary>
    /// The states of all signals at one sample.
    /// </summary>
    internal sealed class DigitalSignalStates : DigitalStatesBase
    {
        public DigitalSignalStates(DigitalWaveform waveform, int sampleIndex)
            : base(waveform)
        {
            m_sampleIndex = sampleIndex;
        }

        public override int Count
        {
            // Read on each call, so it follows the waveform's current signal count; with 8
            // signals, state indices 0 to 7 map to signals 0 to 7 at the fixed sample.
            get { return m_waveform.DigitalData.SignalCount; }
        }

        /// <summary>
        /// The state index is ignored because every state in this view lies at the same sample.
        /// </summary>
        protected override int GetSampleIndex(int stateIndex) => m_sampleIndex;

        protected override int GetSignalIndex(int stateIndex) => stateIndex;

        private readonly int m_sampleIndex;
    }

    /// <summary>
    /// The states of one signal at all samples.
    /// </summary>
    internal sealed class DigitalSampleStates : DigitalStatesBase
    {
        public DigitalSampleStates(DigitalWaveform waveform, int signalIndex)
            : base(waveform)
        {
            m_signalIndex = signalIndex;
        }

        public override int Count
        {
            get { return m_waveform.DigitalData.SampleCount; }
        }

        protected override int GetSampleIndex(int stateIndex) => stateIndex;

        protected override int GetSignalIndex(int stateIndex) => m_signalIndex;

        private readonly int m_signalIndex;
    }
}
