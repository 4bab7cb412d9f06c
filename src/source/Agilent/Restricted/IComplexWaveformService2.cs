using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Provides type-specific waveform data update methods for a
	/// <see cref="NationalInstruments.Analysis.Dynamics.ComplexWaveform{TData}"/>.
	/// </summary>
	/// <remarks>
	/// This service supports minimal buffer copies by using the
	/// <see cref="NationalInstruments.Restricted.IComplexWaveformService2.RequestBuffer(int)"/> and
	/// <see cref="NationalInstruments.Restricted.IComplexWaveformService2.SetTimingNoChangedEvent"/> methods.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IComplexWaveformService2<TData>
	{
		/// <summary>
		/// Loads and interprets waveform data to modify and timestamp it.
		/// </summary>
		/// <param name="data">
		/// <para>The sample data of the waveform.</para>
		/// </param>
		void LoadData(TData[] data);

		/// <summary>
		/// Loads and interprets waveform data to modify and timestamp it.
		/// </summary>
		/// <param name="data">
		/// <para>The data for an individual channel.</para>
		/// </param>
		/// <param name="sampleIndex">
		/// <para>Index to the first sample in the waveform array to be updated.</para>
		/// </param>
		/// <param name="sampleCount">
		/// <para>Number of samples to be updated.</para>
		/// </param>
		void LoadData(TData[] data, int sampleIndex, int sampleCount);

		/// <summary>
		/// Loads and interprets waveform data to modify and timestamp it.
		/// Does not fire the changed event.
		/// </summary>
		/// <param name="data">
		/// <para>The sample data of the waveform.</para>
		/// </param>
		void LoadDataNoChangedEvent(TData[] data);

		/// <summary>
		/// Loads and interprets waveform data to modify and timestamp it.
		/// Does not fire the changed event.
		/// </summary>
		/// <param name="data">
		/// <para>The data for an individual channel.</para>
		/// </param>
		/// <param name="sampleIndex">
		/// <para>Index to the first sample in the waveform array to be updated.</para>
		/// </param>
		/// <param name="sampleCount">
		/// <para>Number of samples to be updated.</para>
		/// </param>
		void LoadDataNoChangedEvent(TData[] data, int sampleIndex, int sampleCount);

		/// <summary>
		/// Stores waveform timing information without firing a changed event.
		/// </summary>
		/// <param name="timing"><para>The timing information of the waveform to be updated.</para></param>
		void SetTimingNoChangedEvent(PrecisionWaveformTiming timing);

		/// <summary>
		/// Retrieves a buffer to be used to read into.  After the data has been read into the returned buffer,
		/// server can call <see cref="NationalInstruments.Restricted.IComplexWaveformService2.LoadDataNoChangedEvent"/> to update
		/// waveform sample count and sample count changed properties.  The client can discover
		/// the current available buffer array size through the
		/// <see cref="NationalInstruments.Restricted.IComplexWaveformService2.Capacity"/>
		/// property.
		/// Requesting a larger buffer size than the current capacity may fail
		/// depending on the implementation.
		/// </summary>
		/// <param name="requestedSize">
		/// <para>The requested array size in number of elements.</para>
		/// </param>
		/// <returns>
		/// <para>Returns a read/write ArraySegment that can be used as a read-buffer.
		/// The only guarantee about the type of ArraySegment is that:
		/// result.Count >= requestedSize.</para>
		/// </returns>
		ArraySegment<TData> RequestBuffer(int requestedSize);

		/// <summary>
		/// Retrieves the internal buffer.  After the data has been manipulated,
		/// server can call <see cref="NationalInstruments.Restricted.IComplexWaveformService2.OnChanged(int, int, WaveformChangeType)"/> to
		/// notify the consumers that the data has changed.
		/// The client can discover
		/// the current available buffer array size through the
		/// <see cref="NationalInstruments.Restricted.IComplexWaveformService2.Capacity"/>
		/// property.
		/// </summary>
		/// <returns><para>Returns a read/write ArraySegment that can be used as a read/write buffer.</para></returns>
		ArraySegment<TData> GetBuffer();

		/// <summary>
		/// Gets the total number of elements the internal data structure can hold without resizing.
		/// Consumers can call
		/// <see cref="NationalInstruments.Restricted.IComplexWaveformService2.RequestBuffer"/> to request an internal buffer of a specific capacity.
		/// 
		/// Returns 0 if the implementation does not support this function.
		/// </summary>
		int Capacity { get; }

		/// <summary>
		/// Occurs when a waveform changes.
		/// </summary>
		event EventHandler<WaveformChangedEventArgs<TData>> Changed;

		/// <summary>
		/// Handler for the NationalInstruments.Restricted.IComplexWaveformService2<TData>.Changed event.
		/// It must be invoked from the implementation module when the complex waveform has changed.
		/// </summary>
		/// <param name="sampleIndex">
		/// <para>First waveform sample number changed.</para>
		/// </param>
		/// <param name="sampleCount">
		/// <para>Number of waveform samples changed.</para>
		/// </param>
		/// <param name="changeType">
		/// <para>Data, timing or label or a combination thereof.</para>
		/// </param>
		void OnChanged(int sampleIndex, int sampleCount, WaveformChangeType changeType);

		/// <summary>
		/// Handler for the NationalInstruments.Restricted.IComplexWaveformService2<TData>.Changed event.
		/// It must be invoked from the implementation module when the waveform has changed.
		/// </summary>
		/// <param name="e">Arguments containing details about the waveform changes.</param>
		void OnChanged(WaveformChangedEventArgs<TData> e);

		/// <summary>
		/// Sets the sequence number to an invalid value to indicate that the data is out of date
		/// at this point in time.  It must be called in the event handler for the onChanging event.
		/// </summary>
		void InvalidateData();
	}
}
