using System;

namespace NationalInstruments
{
    /// <summary>
    /// Specifies how the samples of a waveform are spaced in time.
    /// </summary>
    [Serializable]
    public enum WaveformSampleIntervalMode
    {
        /// <summary>
        /// The waveform has no sample interval.
        /// </summary>
        None,

        /// <summary>
        /// The samples are spaced by a constant sample interval.
        /// </summary>
        Regular,

        /// <summary>
        /// Each sample has its own time stamp.
        /// </summary>
        Irregular
    }
}
