namespace NationalInstruments
{
    /// <summary>
    /// The samples of a <see cref="ComplexWaveform{TData}"/>, read and written by sample index. A complex waveform
    /// stores its samples as an analog one does, so the collection is the analog one over the complex data.
    /// </summary>
    /// <typeparam name="TData">The type of data the waveform manages.</typeparam>
    public sealed class ComplexWaveformSampleCollection<TData> : AnalogWaveformSampleCollection<TData>
    {
        /// <summary>
        /// The data is passed as a lambda, so the base reads the waveform's ComplexData when it
        /// needs it. Writes raise the waveform's change event for the written sample index.
        /// </summary>
        internal ComplexWaveformSampleCollection(ComplexWaveform<TData> waveform)
            : base(() => waveform.ComplexData, sampleIndex => waveform.OnChanged(new Restricted.WaveformChangedEventArgs<TData>(waveform, sampleIndex)))
        {
        }
    }
}
