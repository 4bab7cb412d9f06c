using System;
using NationalInstruments.DataInfrastructure;
using NationalInstruments.DataInfrastructure.Primitives;

namespace NationalInstruments.Internal
{
	/// <summary>
	/// A pool of <see cref="Buffer{T}"/> and <see cref="WritableBuffer{T}"/> objects.
	/// </summary>
	internal sealed class WaveformBufferPool : BufferPool
	{
		/// <summary>
		/// The constructor is private, so Instance is the only pool.
		/// </summary>
		private WaveformBufferPool()
		{ }

		/// <summary>
		/// The singleton <see cref="WaveformBufferPool"/> instance.
		/// </summary>
		public static readonly WaveformBufferPool Instance = new WaveformBufferPool();

		/// <summary>
		/// Creates a new <see cref="Trait"/> for the Metadata within an ExtendedPropertyDictionary.
		/// </summary>
		/// <param name="metadata">The ExtendedPropertyDictionary that contains the Metadata.</param>
		/// <returns>A <see cref="Trait"/> for the ExtendedPropertyDictionary's Metadata</returns>
		public static Trait CreateExtendedPropertiesTrait(ExtendedPropertyDictionary metadata)
		{
			// Each call builds a new trait named "Metadata" around the dictionary instance it is
			// given, so every buffer gets its own trait object. Code that reads this trait back by
			// name depends on this exact string.
			return new NamedValueTrait("Metadata", metadata);
		}

		/// <summary>
		/// Constructs a <see cref="Buffer{TData}"/> wrapping a given <see cref="RawDataStore{T}"/>
		/// and using a given <see cref="Unit"/>.
		/// </summary>
		/// <typeparam name="TData">The type of data.</typeparam>
		/// <param name="dataStore">The raw data store.</param>
		/// <param name="unit">The unit of the data.</param>
		/// <param name="metadata">A collection of string-object pairs to be associated with the data buffer.

		/// </param>
		/// <returns>A waveform data buffer.</returns>
		public Buffer<TData> CreateWaveformBuffer<TData>(RawDataStore<TData> dataStore, Unit unit,
			ExtendedPropertyDictionary metadata)
		{
			Buffer<TData> buf = CreateBuffer<TData>(dataStore, unit);
			// The metadata trait is added only after CreateBuffer returns, on top of whatever
			// traits the base pool attaches.
			buf.Traits.Add(CreateExtendedPropertiesTrait(metadata));
			return buf;
		}

		/// <summary>
		/// Constructs a <see cref="Buffer{TData}"/> wrapping a given <see cref="RawDataStore{T}"/>
		/// and using a given <see cref="Unit"/>.
		/// </summary>
		/// <typeparam name="TData">The type of data.</typeparam>
		/// <param name="dataStore">The raw data store.</param>
		/// <param name="unit">The unit of the data.</param>
		/// <param name="metadata">A collection of string-object pairs to be associated with the data buffer.
		/// </param>
		/// <returns>A waveform data buffer.</returns>
		public WritableBuffer<TData> CreateWritableWaveformBuffer<TData>(RawDataStore<TData> dataStore, Unit unit,
			ExtendedPropertyDictionary metadata)
		{
			WritableBuffer<TData> buf = CreateWritableBuffer<TData>(dataStore, unit);
			// The writable path attaches the same "Metadata" trait as CreateWaveformBuffer, so
			// both buffer kinds carry it.
			buf.Traits.Add(CreateExtendedPropertiesTrait(metadata));
			return buf;
		}
	}

}
