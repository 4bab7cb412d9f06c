using System;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments
{
    /// <summary>
    /// Provides custom settings for scaling complex waveform data. Like <see cref="WaveformScaleMode"/>
    /// for the <see cref="AnalogWaveform{TData}"/>, it determines how raw samples become scaled data.
    /// </summary>
    [System.SerializableAttribute]
    public abstract class ComplexWaveformScaleMode
    {
        //==========================================================================================
        // Constructors
        protected ComplexWaveformScaleMode()
        {
        }

        /// <summary>
        /// Gets scaled data from a waveform. The size of the returned array is equal to the number of samples in the waveform.
        /// </summary>
        /// <param name="waveform">
        /// <see cref="ComplexWaveform{TData}"/> to retrieve scaled data from.
        /// </param>
        public ComplexDouble[] GetScaledData<TData>(ComplexWaveform<TData> waveform)
        {
            if (waveform == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(waveform));

            return GetScaledData(waveform, 0, waveform.SampleCount);
        }

        /// <summary>
        /// Gets scaled data from a waveform. The size of the returned array is equal to the count parameter.
        /// </summary>
        /// <param name="waveform">
        /// <see cref="ComplexWaveform{TData}"/> to retrieve scaled data from.
        /// </param>
        /// <param name="sampleIndex">
        /// Starting index within the waveform to retrieve data from.
        /// </param>
        /// <param name="count">
        /// Number of samples to retrieve from the waveform.
        /// </param>
        public ComplexDouble[] GetScaledData<TData>(ComplexWaveform<TData> waveform, int sampleIndex, int count)
        {
            if (waveform == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(waveform));

            TData[] rawData = waveform.GetRawData(sampleIndex, count);

            ComplexDouble[] complexValues = DataConverter.Convert<ComplexDouble[]>(rawData);
            return TransformData(complexValues);
        }

        /// <summary>
        /// Copies scaled data from a waveform to <paramref name="buffer"/>, starting at <paramref name="arrayIndex"/>.
        /// </summary>
        public void GetScaledData<TData>(ComplexWaveform<TData> waveform, int sampleIndex, int count, ComplexDouble[] buffer, int arrayIndex)
        {
            if (buffer == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(buffer));

            if (waveform == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(waveform));

            if (arrayIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero(nameof(arrayIndex));

            if (arrayIndex + count > buffer.Length)
                throw ExceptionBuilder.BufferOverflow(nameof(arrayIndex), nameof(count), nameof(buffer));

            ComplexDouble[] complexValues = GetScaledData(waveform, sampleIndex, count);
            Array.Copy(complexValues, 0, buffer, arrayIndex, count);
        }

        //==========================================================================================
        // Methods
        /// <summary>
        /// Gets a scale mode that applies no scaling so scaled data is equal to raw data.
        /// </summary>
        public static ComplexWaveformScaleMode None => NoneScaleMode;

        protected abstract ComplexDouble[] TransformData(ComplexDouble[] data);

        #region NoneImpl Class

        [Serializable]
        private sealed class NoneImpl : ComplexWaveformScaleMode
        {
            protected override ComplexDouble[] TransformData(ComplexDouble[] data)
            {
                return data;
            }
        }

        #endregion

        private static readonly ComplexWaveformScaleMode NoneScaleMode = new NoneImpl();
    }
}
