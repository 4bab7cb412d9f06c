using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments
{
    /// <summary>
    /// Represents a collection of spectrums. This class cannot be
    /// inherited.
    /// </summary>
    /// <typeparam name="TData">
    /// The element type of the data held by the spectrums in the collection.
    /// </typeparam>
    [Serializable]
    public sealed class SpectrumCollection<TData> : IServiceProvider, ICollection, ICloneable, ISerializable, ICollection<Spectrum<TData>>
    {
        /// <summary>
        /// Creates a new spectrum collection.
        /// </summary>
        public SpectrumCollection()
        {
        }

        private SpectrumCollection(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(info));

            // A null stored array falls back to an empty one, so _data and _items are never null
            // and Clone, the indexers and enumeration need no null checks.
            _data = (TData[])info.GetValue(DataKey, typeof(TData[])) ?? EmptyData;
            _items = (Spectrum<TData>[])info.GetValue(ItemsKey, typeof(Spectrum<TData>[])) ?? EmptyItems;
            // Count is read back as stored, not recomputed, so the stream must keep it equal to
            // Channels * Records for Clone and the indexers to agree.
            _count = (int)info.GetValue(CountKey, typeof(int));
            _records = (int)info.GetValue(RecordsKey, typeof(int));
            _channels = (int)info.GetValue(ChannelsKey, typeof(int));
        }

        [SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(info));

            // These keys must match the ones the deserialization constructor reads. The collection
            // service is not written; it is created again on first request.
            info.AddValue(DataKey, _data);
            info.AddValue(ItemsKey, _items);
            info.AddValue(CountKey, _count);
            info.AddValue(RecordsKey, _records);
            info.AddValue(ChannelsKey, _channels);
        }

        /// <summary>Creates a data copy of the current SpectrumCollection object.</summary>
        /// <returns>Returns a copy of the <see cref="SpectrumCollection{TData}" />.</returns>
        public SpectrumCollection<TData> Clone()
        {
            // Get a copy of the entire data array
            TData[] dataCopy = new TData[_data.Length];
            // The data is copied so the clone gets its own backing array, because InternalLoadData
            // keeps whatever array it is given by reference.
            Array.Copy(_data, dataCopy, dataCopy.Length);
            // make indexes and sample count arrays
            int[] sampleCounts = new int[Count];
            int[] startIndexes = new int[Count];
            int i;
            for (i = 0; i < Count; i++)
            {
                // Each spectrum's start index and sample count are reused so the clone's spectrums
                // cover the same slices of the copied array.
                AnalogData<TData> analogData = _items[i].AnalogData;
                sampleCounts[i] = analogData.SampleCount;
                startIndexes[i] = analogData.StartIndex;
            }

            // create a new spectrum collection, and initialize it with a copy of the current
            // data, and the indexes/samples arrays from each spectrum.
            SpectrumCollection<TData> newCollection = new SpectrumCollection<TData>();
            ISpectrumCollectionService<TData> newCollectionService = newCollection.GetService<ISpectrumCollectionService<TData>>();
            // This overload requires Count == Channels * Records, since both arrays are sized by
            // Count and checked against Channels * Records.
            newCollectionService.LoadData(dataCopy, Channels, Records, startIndexes, sampleCounts);

            return newCollection;
        }

        object ICloneable.Clone()
             => Clone();

        /// <summary>
        /// Represents the number of spectrum in each record.
        /// </summary>
        public int Channels
        {
            get => _channels;
        }

        /// <summary>
        /// Represents the number of spectrum in the collection.
        /// </summary>
        public int Count
        {
            get => _count;
        }

        /// <summary>
        /// Represents the number of records in the collection.
        /// </summary>
        /// <value>
        /// The number of records in the collection.
        /// </value>
        public int Records
        {
            get => _records;
        }

        /// <summary>
        /// Gets the spectrum at the specified index.
        /// </summary>
        /// <exception cref="IndexOutOfRangeException">
        /// The value of parameter index is out of range.
        /// </exception>
        /// <param name="index">
        /// A <see cref="int" /> indicating a zero-based index.
        /// </param>
        /// <returns>
        /// The spectrum at the specified location.
        /// </returns>
        public Spectrum<TData> this[int index]
        {
            get
            {
                // The bound is Count, the number of loaded spectrums.
                if (index >= Count || index < 0) throw new IndexOutOfRangeException();
                return _items[index];
            }
        }

        /// <summary>
        /// Gets the spectrum of the specified record and channel.
        /// </summary>
        /// <param name="recordIndex">
        /// A <see cref="System.Int32"/> specifing the zero-based record index.
        /// </param>
        /// <param name="channelIndex">
        /// A <see cref="System.Int32"/> specifing the zero-based channel index.
        /// </param>
        /// <returns>The requested spectrum.</returns>
        /// <exception cref="System.IndexOutOfRangeException">
        /// <paramref name="recordIndex"/> is out of bounds; OR
        /// <paramref name="channelIndex"/> is out of bounds.
        /// </exception>
        public Spectrum<TData> this[int recordIndex, int channelIndex]
        {
            get
            {
                if (recordIndex >= Records || recordIndex < 0) throw new IndexOutOfRangeException();
                if (channelIndex < 0 || channelIndex >= Channels) throw new IndexOutOfRangeException();
                // Items are stored record by record. For example, with Channels = 4, record 2 and
                // channel 1 map to item 2 * 4 + 1 = 9.
                return _items[recordIndex * Channels + channelIndex];
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsSynchronized
            => false;

        /// <summary>
        /// IsSynchronized is false, so the collection does no locking of its own. Callers that
        /// share it across threads lock on this object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object SyncRoot
            => _syncRoot;

        /// <summary>
        /// Copies the collection to an array.
        /// </summary>
        public void CopyTo(Spectrum<TData>[] array, int arrayIndex)
        {
            if (array == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(array));

            if (arrayIndex < 0)
                throw ExceptionBuilder.ArgumentLessThanZero(nameof(arrayIndex));

            if (arrayIndex >= array.Length)
            {
                // An arrayIndex of 0 into an empty array is allowed, so an empty collection can be
                // copied into an empty array.
                if (arrayIndex != 0 || array.Length != 0)
                    throw ExceptionBuilder.ArgumentGreaterThanLength(nameof(arrayIndex));
            }

            // This is written as a subtraction. arrayIndex is at most array.Length here, so it
            // cannot overflow the way arrayIndex + Count could.
            if (Count > array.Length - arrayIndex)
                throw ExceptionBuilder.NotEnoughCapacity();

            // _items holds exactly Count entries, because InternalLoadData sizes it that way, so
            // the check above covers the whole copy.
            _items.CopyTo(array, arrayIndex);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            // Only the element type is verified here. Bounds of index are left to Array.CopyTo,
            // which throws on them.
            WaveformUtility.VerifyArray1DIsAssignable(array, typeof(Spectrum<TData>));

            _items.CopyTo(array, index);
        }

        /// <summary>
        /// Iterates through the spectrums in the collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // This enumerates the array held at call time. A later reload that changes the
            // structure replaces _items, and an existing enumerator keeps walking the old array.
            IEnumerable<Spectrum<TData>> enumerable = _items;
            return enumerable.GetEnumerator();
        }

        IEnumerator<Spectrum<TData>> IEnumerable<Spectrum<TData>>.GetEnumerator()
        {
            IEnumerable<Spectrum<TData>> enumerable = _items;
            return enumerable.GetEnumerator();
        }

        /// <summary>
        /// Contents change only through the collection service, so Add, Remove and Clear all throw.
        /// </summary>
        bool ICollection<Spectrum<TData>>.IsReadOnly
            => true;

        bool ICollection<Spectrum<TData>>.Remove(Spectrum<TData> item)
        {
            throw ExceptionBuilder.MethodNotSupported();
        }

        bool ICollection<Spectrum<TData>>.Contains(Spectrum<TData> item)
        {
            // A null item throws here instead of returning false.
            if (item == null)
                throw ExceptionBuilderBase.ArgumentNull(nameof(item));

            int index = Array.IndexOf(_items, item);
            return index >= 0;
        }

        void ICollection<Spectrum<TData>>.Clear()
        {
            throw ExceptionBuilder.MethodNotSupported();
        }

        void ICollection<Spectrum<TData>>.Add(Spectrum<TData> item)
        {
            throw ExceptionBuilder.MethodNotSupported();
        }

        private InternalCollectionService CollectionService
        {
            get
            {
                // The service is created on first request and reused, so every GetService call
                // returns the same instance.
                if (_collectionService == null) _collectionService = new InternalCollectionService(this);
                return _collectionService;
            }
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            // Only the service for this same TData is offered. Clone depends on this, and every
            // other type gets null.
            if (serviceType == typeof(ISpectrumCollectionService<TData>))
                return CollectionService;

            return null;
        }

        private static Spectrum<TData>[] EmptyItems => EnumerableExtensions.EmptyArray<Spectrum<TData>>();

        private static TData[] EmptyData => EnumerableExtensions.EmptyArray<TData>();

        #region InternalCollectionService Class

        private class InternalCollectionService : ISpectrumCollectionService<TData>
        {
            private readonly SpectrumCollection<TData> _collection;

            public InternalCollectionService(SpectrumCollection<TData> collection)
            {
                _collection = collection;
            }

            /// <summary>
            /// All argument checks, including the ones in the public overloads, run before _data is
            /// assigned, so a rejected call leaves the collection unchanged.
            /// </summary>
            private void InternalLoadData(TData[] data, int channelCount, int recordCount)
            {
                if (data == null)
                    throw ExceptionBuilderBase.ArgumentNull(nameof(data));

                if (channelCount < 0)
                    throw ExceptionBuilder.ArgumentLessThanZero(nameof(channelCount));

                if (recordCount < 0)
                    throw ExceptionBuilder.ArgumentLessThanZero(nameof(recordCount));

                // The caller's array becomes the backing store without a copy, so the caller's
                // later writes show up in the spectrums.
                _collection._data = data;

                // With the same shape, the existing Spectrum objects are kept, so references
                // callers already hold stay valid and only their properties are reset.
                if (_collection._records == recordCount && _collection._channels == channelCount)
                {
                    // If the structure of the collection is unchanged, then
                    // tell each member spectrum to update its physical properties.
                    for (int index = 0; index < _collection.Count; index++)
                        _collection._items[index].ResetProperties();
                }
                else
                {
                    // If the structure changed, update the collection with the new structure and
                    // create new spectrum items.
                    _collection._records = recordCount;
                    _collection._channels = channelCount;
                    // For example, 3 channels and 2 records give 6 spectrums. The new spectrums
                    // start empty and are pointed at their data by the loop in the calling
                    // overload.
                    _collection._count = channelCount * recordCount;
                    _collection._items = new Spectrum<TData>[_collection.Count];
                    for (int index = 0; index < _collection.Count; index++)
                        _collection._items[index] = new Spectrum<TData>(0);
                }
            }

            public void LoadData(TData[] data, int channelCount, int recordCount, int sampleCount)
            {
                if (sampleCount > data.Length)
                    throw ExceptionBuilder.ArrayCapacityOverflow("0", nameof(sampleCount), "samples", nameof(data));

                InternalLoadData(data, channelCount, recordCount);

                // Set each record with their respective start and length
                for (int index = 0; index < _collection.Count; index++)
                {
                    IServiceProvider provider = _collection._items[index];
                    var service = provider.GetService<ISpectrumService<TData>>();
                    // The data is laid out contiguously, with spectrum i starting at i *
                    // sampleCount. For example, with sampleCount = 100, spectrum 3 covers samples
                    // 300 to 399.
                    service.LoadData(_collection._data, index * sampleCount, sampleCount);
                }
            }

            public void LoadData(TData[] data, int channelCount, int recordCount, int[] indexes, int[] lengths)
            {
                if (indexes == null)
                    throw ExceptionBuilderBase.ArgumentNull(nameof(indexes));

                if (lengths == null)
                    throw ExceptionBuilderBase.ArgumentNull(nameof(lengths));

                // There is one start and one length per spectrum, in item order (record * Channels
                // + channel).
                if (indexes.Length != channelCount * recordCount || lengths.Length != indexes.Length)
                    throw ExceptionBuilder.ArrayLengthsNotEqual();

                InternalLoadData(data, channelCount, recordCount);

                // Set each record with their respective start and length
                for (int index = 0; index < _collection.Count; index++)
                {
                    IServiceProvider provider = _collection._items[index];
                    var service = provider.GetService<ISpectrumService<TData>>();
                    service.LoadData(_collection._data, indexes[index], lengths[index]);
                }
            }

            /// <summary>
            /// This loads like LoadData but through the spectrums' NoChangedEvent path. OnChanged
            /// below raises the notifications afterward.
            /// </summary>
            public void LoadDataNoChangedEvent(TData[] data, int channelCount, int recordCount, int sampleCount)
            {
                if (sampleCount > data.Length)
                    throw ExceptionBuilder.ArrayCapacityOverflow("0", nameof(sampleCount), "samples", nameof(data));

                InternalLoadData(data, channelCount, recordCount);

                // Set each record with their respective start and length
                for (int index = 0; index < _collection.Count; index++)
                {
                    IServiceProvider provider = _collection._items[index];
                    var service = provider.GetService<ISpectrumService<TData>>();
                    service.LoadDataNoChangedEvent(_collection._data, index * sampleCount, sampleCount);
                }
            }

            public void LoadDataNoChangedEvent(
                TData[] data,
                int channelCount,
                int recordCount,
                int[] indexes,
                int[] lengths)
            {
                if (indexes == null)
                    throw ExceptionBuilderBase.ArgumentNull(nameof(indexes));

                if (lengths == null)
                    throw ExceptionBuilderBase.ArgumentNull(nameof(lengths));

                if (indexes.Length != channelCount * recordCount || lengths.Length != indexes.Length)
                    throw ExceptionBuilder.ArrayLengthsNotEqual();

                InternalLoadData(data, channelCount, recordCount);

                // Set each record with their respective start and length
                for (int index = 0; index < _collection.Count; index++)
                {
                    IServiceProvider provider = _collection._items[index];
                    var service = provider.GetService<ISpectrumService<TData>>();
                    service.LoadDataNoChangedEvent(_collection._data, indexes[index], lengths[index]);
                }
            }

            public void SetStartFrequencyNoChangedEvent(double[] startFrequency)
            {
                if (startFrequency == null)
                    throw ExceptionBuilderBase.ArgumentNull(nameof(startFrequency));

                // The array holds either one value for every spectrum or exactly one value per
                // spectrum. For example, with Count = 6, a length of 1 gives all six spectrums
                // startFrequency[0].
                if (startFrequency.Length != 1 && startFrequency.Length != _collection.Count)
                    throw ExceptionBuilder.ArgumentGreaterThanLength(nameof(startFrequency));

                // Set each spectrum's start frequency, using the single value for all if only one is given
                for (int index = 0; index < _collection.Count; index++)
                {
                    IServiceProvider provider = _collection._items[index];
                    var service = provider.GetService<ISpectrumService<TData>>();
                    double freq = startFrequency[startFrequency.Length == 1 ? 0 : index];
                    service.SetStartFrequencyNoChangedEvent(freq);
                }
            }

            public void SetFrequencyIncrementNoChangedEvent(double[] frequencyIncrement)
            {
                if (frequencyIncrement == null)
                    throw ExceptionBuilderBase.ArgumentNull(nameof(frequencyIncrement));

                // The same one-or-Count rule applies as for start frequencies.
                if (frequencyIncrement.Length != 1 && frequencyIncrement.Length != _collection.Count)
                    throw ExceptionBuilder.ArgumentGreaterThanLength(nameof(frequencyIncrement));

                // Set each spectrum's frequency increment, using the single value for all if only one is given
                for (int index = 0; index < _collection.Count; index++)
                {
                    IServiceProvider provider = _collection._items[index];
                    var service = provider.GetService<ISpectrumService<TData>>();
                    double increment = frequencyIncrement[
                        frequencyIncrement.Length == 1 ? 0 : index];
                    service.SetFrequencyIncrementNoChangedEvent(increment);
                }
            }

            public void OnChanged(SpectrumChangeType changeType)
            {
                for (int index = 0; index < _collection.Count; index++)
                {
                    var target = _collection._items[index];
                    var service = target.GetService<ISpectrumService<TData>>();
                    // Each event covers the whole spectrum, from sample 0 through SampleCount
                    // samples.
                    var e = new SpectrumChangedEventArgs<TData>(target, 0, target.SampleCount, changeType);
                    service.OnChanged(e);
                }
            }

            /// <summary>
            /// This returns the live backing array, not a copy.
            /// </summary>
            public TData[] GetData() => _collection._data;
        }

        #endregion

        private InternalCollectionService _collectionService;
        private Spectrum<TData>[] _items = EmptyItems;
        private int _count;
        private int _records;
        private int _channels;
        private TData[] _data = EmptyData;
        private readonly object _syncRoot = new object();
        private const string DataKey = "Data";
        private const string ItemsKey = "Spectrums";
        private const string CountKey = "Count";
        private const string RecordsKey = "Records";
        private const string ChannelsKey = "Channels";
    }
}
