namespace NationalInstruments.Internal
{
    using NationalInstruments.DataInfrastructure;
    using NationalInstruments.DataInfrastructure.Primitives;
    using NationalInstruments.Restricted;
    using System;
    using System.Collections;
    using System.Runtime.Serialization;

    /// <summary>
    /// The storage of a <see cref="DigitalWaveform"/>: one <see cref="DigitalState"/> per sample and signal,
    /// indexed [sample, signal], as <see cref="AnalogData{TData}"/> is for analog waveforms.
    /// </summary>
    [Serializable]
    internal sealed class DigitalData : RawDataStore<DigitalSample>, ICloneable, ISerializable
    {
        private const string DataKey = "Data";
        private DigitalState[,] _data;

        public DigitalData(int sampleCount, int signalCount)
        {
            _data = new DigitalState[sampleCount, signalCount];
        }

        DigitalData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw ExceptionBuilderBase.ArgumentNull("info");

            _data = (DigitalState[,])info.GetValue(DataKey, typeof(DigitalState[,]));
        }

        [System.Security.SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw ExceptionBuilderBase.ArgumentNull("info");

            info.AddValue(DataKey, _data);
        }

        public DigitalState this[int sampleIndex, int signalIndex]
        {
            get { return _data[sampleIndex, signalIndex]; }
            set
            {
                _data[sampleIndex, signalIndex] = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets the states of all signals of one sample.
        /// </summary>
        public override DigitalSample this[int sampleIndex]
        {
            get
            {
                DigitalState[] states = new DigitalState[SignalCount];
                for (int signalIndex = 0; signalIndex < states.Length; signalIndex++)
                    states[signalIndex] = _data[sampleIndex, signalIndex];

                return new DigitalSample(states);
            }
            set
            {
                for (int signalIndex = 0; signalIndex < SignalCount && signalIndex < value.Count; signalIndex++)
                    _data[sampleIndex, signalIndex] = value[signalIndex];

                OnChanged();
            }
        }

        public int SampleCount
        {
            get { return _data.GetLength(0); }
        }

        public int SignalCount
        {
            get { return _data.GetLength(1); }
        }

        /// <summary>
        /// Gets the data as a collection, for its synchronization members.
        /// </summary>
        public ICollection DataCollection
        {
            get { return _data; }
        }

        public override int Size
        {
            get { return SampleCount; }
        }

        public override bool IsWritable
        {
            get { return true; }
        }

        public override BufferPool BufferPool
        {
            get { return WaveformBufferPool.Instance; }
        }

        public override void AddReference()
        {
        }

        public override void RemoveReference()
        {
        }

        /// <summary>
        /// Maps a signal index to the index of the same signal counted from the other end
        /// (line names are listed from the highest line down).
        /// </summary>
        public int FlopSignalIndex(int signalIndex)
        {
            return SignalCount - 1 - signalIndex;
        }

        public Buffer<DigitalSample> CreateBuffer(bool copy, ExtendedPropertyDictionary metadata)
        {
            if (!copy)
                return WaveformBufferPool.Instance.CreateWaveformBuffer<DigitalSample>(this, Unit.None, metadata);

            DigitalSample[] samples = new DigitalSample[SampleCount];
            for (int sampleIndex = 0; sampleIndex < samples.Length; sampleIndex++)
                samples[sampleIndex] = this[sampleIndex];

            Buffer<DigitalSample> result = BufferPool.Default.GetBuffer(samples, Unit.None);
            result.Traits.Add(WaveformBufferPool.CreateExtendedPropertiesTrait(metadata));
            return result;
        }

        public WritableBuffer<DigitalSample> CreateWritableBuffer(ExtendedPropertyDictionary metadata)
        {
            return WaveformBufferPool.Instance.CreateWritableWaveformBuffer<DigitalSample>(this, Unit.None, metadata);
        }

        public override RawDataStore<DigitalSample> Copy()
        {
            return Clone();
        }

        public static void Copy(DigitalData sourceData, int sourceSampleIndex, int sourceSignalIndex, DigitalData destinationData, int destinationSampleIndex, int destinationSignalIndex, int sampleCount, int signalCount)
        {
            for (int sample = 0; sample < sampleCount; sample++)
            {
                for (int signal = 0; signal < signalCount; signal++)
                {
                    destinationData._data[destinationSampleIndex + sample, destinationSignalIndex + signal] =
                        sourceData._data[sourceSampleIndex + sample, sourceSignalIndex + signal];
                }
            }
            destinationData.OnChanged();
        }

        /// <summary>
        /// Replaces the data with <paramref name="data"/>, indexed [sample, signal].
        /// </summary>
        public void LoadData(DigitalState[,] data)
        {
            _data = data;
            OnChanged();
        }

        public DigitalState[,] GetData()
        {
            return _data;
        }

        public new DigitalData Clone()
        {
            DigitalData result = new DigitalData(SampleCount, SignalCount);
            Copy(this, 0, 0, result, 0, 0, SampleCount, SignalCount);
            return result;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public new void OnChanged()
        {
            Invalidate();
        }
    }
}
