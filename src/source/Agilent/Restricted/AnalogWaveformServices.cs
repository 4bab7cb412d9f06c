using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Provides waveform data update methods for an analog waveform whose sample type is given at run time.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IAnalogWaveformService
	{
		void LoadData(Array data, Type sampleType);

		void LoadData(Array data, Type sampleType, int sampleIndex, int sampleCount);
	}

	/// <summary>
	/// Provides type-specific waveform data update methods for an analog waveform.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IAnalogWaveformService<TData>
	{
		void LoadData(TData data);

		void LoadData(TData data, int sampleIndex, int sampleCount);
	}
}
