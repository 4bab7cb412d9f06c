/*
 * Holds analog samples as a window into a TData array: _startIndex marks where the window starts
 * and _sampleCount its length, and any array slots past it are room for Append. The indexer, the
 * static Copy methods and Append all add _startIndex to the caller's index, and writes call
 * OnChanged. CreateBuffer and CreateWritableBuffer pass the store to the waveform buffer pool or
 * copy its window. Serialization and Clone keep only the window, moved to start at zero.
 */
namespace NationalInstruments.Internal
{
    using NationalInstruments.DataInfrastructure;
    using NationalInstruments.DataInfrastructure.Primitives;
    using NationalInstruments.Restricted;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    
    [Serializable]
    internal sealed class AnalogData<TData> : RawDataStore<TData>, ICloneable, ISerializable
    {
        private const string DataKey = "Data";
        private readonly TData[] _data;
        private readonly int _startIndex;
        /// <summary>
        /// Grown by Append; the indexer checks bounds against it, not against the array length.
        /// </summary>
        private int _sampleCount;

        public AnalogData(int sampleCount)
        {
            _data = new TData[sampleCount];
            _startIndex = 0;
            _sampleCount = sampleCount;
        }

        /// <summary>
        /// Capacity 100 with sampleCount 0 gives an empty store that Append can fill with up to 100
        /// samples.
        /// </summary>
        public AnalogData(int sampleCount, int capacity)
        {
            _data = new TData[capacity];
            _startIndex = 0;
            _sampleCount = sampleCount;
        }

        /// <summary>
        /// Wraps the caller's array without copying it.
        /// </summary>
        public AnalogData(TData[] data, int startIndex, int sampleCount)
        {
            _data = data;
            _startIndex = startIndex;
            _sampleCount = sampleCount;
        }

        AnalogData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw ExceptionBuilderBase.ArgumentNull("info");

            // A store serialized with start 2 and 5 samples comes back with start 0 and a
            // 5-element array.
            _data = (TData[])info.GetValue(DataKey, typeof(TData[]));
            _startIndex = 0;
            _sampleCount = _data.Length;
        }

        [System.Security.SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw ExceptionBuilderBase.ArgumentNull("info");

            TData[] data = GetDataCopy();
            info.AddValue(DataKey, data);
        }

        public override TData this[int sampleIndex]
        {
            get
            {
                if (sampleIndex < 0) throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
                if (sampleIndex >= _sampleCount) throw ExceptionBuilderBase.ArgumentOutOfRange("sampleIndex");

                return _data[_startIndex + sampleIndex];
            }
            set
            {
                if (sampleIndex < 0) throw ExceptionBuilder.ArgumentLessThanZero("sampleIndex");
                if (sampleIndex >= _sampleCount) throw ExceptionBuilderBase.ArgumentOutOfRange("sampleIndex");

                _data[_startIndex + sampleIndex] = value;
                OnChanged();
            }
        }

        public int SampleCount
        {
            get
            {
                return _sampleCount;
            }
        }

        public int StartIndex
        {
            get
            {
                return _startIndex;
            }
        }

        public override int Size
        {
            get
            {
                return SampleCount;
            }
        }

        public override bool IsWritable
        {
            get
            {
                return true;
            }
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

        public Buffer<TData> CreateBuffer(bool copy, string unitDescription, ExtendedPropertyDictionary metadata)
        {
            Unit unit = ParseUnitDescription(unitDescription);

            Buffer<TData> result;
            if (copy)
            {
                // Enumerates the window in place; if ArraySegment isn't an IEnumerable<TData>, a
                // copied array of the window is used instead.
                IEnumerable<TData> dataEnumerable = (object)new ArraySegment<TData>(_data, _startIndex, _sampleCount) as IEnumerable<TData>
                    ?? (IEnumerable<TData>)GetDataCopy();
                result = BufferPool.Default.GetBuffer(dataEnumerable, unit);

                result.Traits.Add(WaveformBufferPool.CreateExtendedPropertiesTrait(metadata));
            }
            else
            {
                // The waveform buffer is built over this store, so it shares its samples.
                result = WaveformBufferPool.Instance.CreateWaveformBuffer<TData>(this, unit, metadata);
            }
            return result;
        }

        public WritableBuffer<TData> CreateWritableBuffer(string unitDescription, ExtendedPropertyDictionary metadata)
        {
            Unit unit = ParseUnitDescription(unitDescription);
            return WaveformBufferPool.Instance.CreateWritableWaveformBuffer<TData>(this, unit, metadata);
        }
        
        public override RawDataStore<TData> Copy()
        {
            return Clone();
        }

        private static Unit ParseUnitDescription(string unitDescription)
        {
            ScientificUnit unit;
            ScientificUnit.TryParse(unitDescription, out unit);
            // When TryParse leaves unit null, the buffer gets Unit.None.
            return unit ?? Unit.None;
        }

        private TData[] GetDataCopy()
        {
            TData[] data = new TData[_sampleCount];
            Array.Copy(_data, _startIndex, data, 0, data.Length);

            return data;
        }

        public static void Copy(AnalogData<TData> sourceData, AnalogData<TData> destinationData, int sampleCount)
        {
            Copy(sourceData, 0, destinationData, 0, sampleCount);
        }

        public static void Copy(AnalogData<TData> sourceData, int sourceSampleIndex, AnalogData<TData> destinationData, int destinationSampleIndex, int sampleCount)
        {
            // Indices are relative to each window: with source start 3 and sourceSampleIndex 2,
            // reading begins at array index 5.
            Array.Copy(
                sourceData._data,
                sourceData._startIndex + sourceSampleIndex,
                destinationData._data,
                destinationData._startIndex + destinationSampleIndex,
                sampleCount);
        }

        /// <summary>
        /// Returns the backing array itself, with any slots before StartIndex and after the window;
        /// callers must offset by StartIndex and stop at SampleCount.
        /// </summary>
        public TData[] GetData()
        {
            return _data;
        }

        public void Append(TData[] data, int startIndex, int sampleCount)
        {
            // Writes just past the last sample: with start 0, 4 samples and 3 appended, elements 4
            // to 6 are filled and the count becomes 7; Array.Copy throws if the array lacks room.
            Array.Copy(data, startIndex, _data, _startIndex + _sampleCount, sampleCount);
            _sampleCount += sampleCount;
            OnChanged();
        }

        public new AnalogData<TData> Clone()
        {
            // The clone's array is exactly _sampleCount long with start 0, so it shares nothing
            // with this store.
            AnalogData<TData> result = new AnalogData<TData>(_sampleCount);
            AnalogData<TData>.Copy(this, result, result._sampleCount);
            return result;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Hides the base member; the indexer setter and Append call it after writing.
        /// </summary>
        public new void OnChanged()
        {
            Invalidate();
        }
    }
}
