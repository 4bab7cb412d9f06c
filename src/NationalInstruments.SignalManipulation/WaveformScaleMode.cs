using System;
using System.Runtime.Serialization;
using System.Security;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments
{
    /// <summary>
    /// Provides custom settings for scaling waveform data. While the AnalogWaveform retrieves data from the underlying
    /// data array and allows it to be scaled, there are modes available to customize the scaling. 
    /// </summary>
    [System.SerializableAttribute]
    public abstract class WaveformScaleMode
    {
        //==========================================================================================
        // Constructors
        protected WaveformScaleMode()
        {
        }

        /// <summary>
        /// Gets scaled data from a waveform. Scaled data is just the raw data scaled according to the <see cref="WaveformScaleMode"/>.
        /// The size of the returned array is equal to the number of samples in the waveform.
        /// </summary>
        /// <param name="waveform">
        /// <see cref="AnalogWaveform{TData}"/> to retrieve scaled data from.
        /// </param>
        /// <returns>
        /// Scaled data from the waveform.
        /// </returns>
        public double[] GetScaledData<TData>(AnalogWaveform<TData> waveform)
        {
            if (waveform == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(waveform));

            // This covers the whole waveform, from index 0 for SampleCount samples.
            return GetScaledData(waveform, 0, waveform.SampleCount);
        }

        /// <summary>
        /// Gets scaled data from a waveform. Scaled data is just the raw data scaled according to the <see cref="WaveformScaleMode"/>.
        /// The size of the returned array is equal to the count parameter.
        /// </summary>
        /// <param name="waveform">
        /// <see cref="AnalogWaveform{TData}"/> to retrieve scaled data from.
        /// </param>
        /// <param name="sampleIndex">
        /// Starting index within the waveform to retrieve data from.
        /// </param>
        /// <param name="count">
        /// Number of samples to retrieve from the waveform.
        /// </param>
        /// <returns>
        /// Scaled data from the waveform.
        /// </returns>
        public double[] GetScaledData<TData>(AnalogWaveform<TData> waveform, int sampleIndex, int count)
        {
            if (waveform == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(waveform));

            TData[] rawData = waveform.GetRawData(sampleIndex, count);

            // The converted array is handed to TransformData, which may overwrite it in place.
            double[] doubleValues = DataConverter.Convert<double[]>(rawData);
            return TransformData(doubleValues);
        }

        /// <summary>
        /// Gets scaled data from a waveform. Scaled data is just the raw data scaled according to the <see cref="WaveformScaleMode"/>.
        /// </summary>
        /// <param name="waveform">
        /// <see cref="AnalogWaveform{TData}"/> to retrieve scaled data from.
        /// </param>
        /// <param name="sampleIndex">
        /// Starting index within the waveform to retrieve data from.
        /// </param>
        /// <param name="count">
        /// Number of samples to retrieve from the waveform.
        /// </param>
        /// <param name="buffer">
        /// An array of double values that is the destination of the samples copied from the waveform.
        /// </param>
        /// <param name="arrayIndex">
        /// The index of the array where the first raw data element should be stored.
        /// </param>
        public void GetScaledData<TData>(AnalogWaveform<TData> waveform, int sampleIndex, int count, double[] buffer, int arrayIndex)
        {
            if (buffer == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(buffer));

            if (waveform == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(waveform));

            if (sampleIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero(nameof(sampleIndex));

            if (count < 0)
                throw ExceptionBuilder.ArgumentLessThanZero(nameof(count));

            if (arrayIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero(nameof(arrayIndex));

            // For example, with SampleCount = 100, sampleIndex = 90 and count = 20 give 110 and
            // are rejected.
            if (sampleIndex + count > waveform.SampleCount)
                throw ExceptionBuilder.ArrayCapacityOverflow(nameof(sampleIndex), nameof(count), "samples");

            if (arrayIndex + count > buffer.Length)
                throw ExceptionBuilder.BufferOverflow(nameof(arrayIndex), nameof(count), nameof(buffer));

            // Every check above runs before this call, so buffer is written only when the whole
            // request is valid.
            double[] doubleValues = GetScaledData(waveform, sampleIndex, count);
            Array.Copy(doubleValues, 0, buffer, arrayIndex, count);
        }

        //==========================================================================================
        // Methods
        /// <summary>
        /// Factory method for creating a scale mode for linear data acquisition hardware where:
        ///              scaledData = rawData * gain + offset
        /// </summary>
        public static WaveformScaleMode CreateLinearMode(double gain, double offset)
           => new LinearModeImpl(gain, offset);

        /// <summary>
        /// Gets a scale mode that applies no scaling so scaled data is equal to raw data.
        /// </summary>
        public static WaveformScaleMode None => NoneScaleMode;

        /// <summary>
        /// Receives raw values converted to double and returns the scaled values with the same
        /// length and order. An implementation may modify the input array and return it.
        /// </summary>
        protected abstract double[] TransformData(double[] data);

        #region NoneImpl Class

        [Serializable]
        private sealed class NoneImpl : WaveformScaleMode
        {
            protected override double[] TransformData(double[] data)
            {
                // This returns the input array itself, so scaled data equals raw data with no
                // copy.
                return data;
            }
        }

        #endregion

        #region LinearModeImpl Class

        /// <summary>
        /// Gain and offset go through ISerializable under fixed keys, while NoneImpl relies on
        /// default serialization.
        /// </summary>
        [Serializable]
        private sealed class LinearModeImpl : WaveformScaleMode, ISerializable
        {
            public LinearModeImpl(double gain, double offset)
            {
                _gain = gain;
                _offset = offset;
            }

            /// <summary>
            /// The readonly fields are set here because deserialization does not pass through the
            /// public constructor.
            /// </summary>
            private LinearModeImpl(SerializationInfo info, StreamingContext context)
            {
                if (info == null)
                    throw ExceptionBuilderBase.ArgumentNull(nameof(info));

                _gain = info.GetDouble(GainKey);
                _offset = info.GetDouble(OffsetKey);
            }

            [SecurityCritical]
            void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info == null)
                    throw ExceptionBuilderBase.ArgumentNull(nameof(info));

                info.AddValue(GainKey, _gain);
                info.AddValue(OffsetKey, _offset);
            }
            /// <summary>
            /// Renaming these keys stops previously stored instances from reading back.
            /// </summary>
            private const string GainKey = "Gain";
            private const string OffsetKey = "Offset";

            /// <summary>
            /// Transforms a raw data value to scaled data based on gain and offset.
            /// </summary>
            private double Transform(double rawValue) => rawValue * _gain + _offset;

            /// <summary>
            /// Transform data from an array of raw data values
            /// </summary>
            protected override double[] TransformData(double[] data)
            {
                if (data == null)
                    throw ExceptionBuilderBase.ArgumentNull(nameof(data));

                for (int index = 0; index < data.Length; index++)
                {
                    // The array is scaled in place. For example, with gain 2 and offset 1, a raw 3
                    // becomes 3 * 2 + 1 = 7.
                    data[index] = Transform(data[index]);
                }

                return data;
            }

            private readonly double _gain;
            private readonly double _offset;
        }

        #endregion

        /// <summary>
        /// There is a single stateless instance, so None always returns the same object.
        /// </summary>
        private static readonly WaveformScaleMode NoneScaleMode = new NoneImpl();
    }
}
