/*
 * Declares how spectrum data is updated: callers load samples whole or by range, with or without
 * raising Changed, and set the start frequency and increment without raising it. Callers can
 * instead fill a segment from RequestBuffer or GetBuffer, then report the change through
 * OnChanged.
 */
using System;
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ISpectrumService<TData>
	{
		void LoadData(TData[] data);

		void LoadData(TData[] data, int sampleIndex, int sampleCount);

		void LoadDataNoChangedEvent(TData[] data);

		void LoadDataNoChangedEvent(TData[] data, int sampleIndex, int sampleCount);

		void SetStartFrequencyNoChangedEvent(double startFrequency);

		void SetFrequencyIncrementNoChangedEvent(double frequencyIncrement);

		ArraySegment<TData> RequestBuffer(int requestedSize);

		ArraySegment<TData> GetBuffer();

		int Capacity { get; }

		event EventHandler<SpectrumChangedEventArgs<TData>> Changed;

		void OnChanged(int sampleIndex, int sampleCount, SpectrumChangeType changeType);

		void OnChanged(SpectrumChangedEventArgs<TData> e);

		void InvalidateData();
	}
}
