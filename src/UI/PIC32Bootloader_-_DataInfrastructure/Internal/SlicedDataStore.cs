/*
 * Presents a contiguous range of another typed store as a store of its own. Element reads and
 * writes are checked against the slice length, then shifted by the start index into the wrapped
 * store. Writability, volatility, buffer pool and reference counting are forwarded to the wrapped
 * store. The constructor adds one reference on that store.
 */
using NationalInstruments;
using NationalInstruments.DataInfrastructure.Primitives;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Internal
{
    internal sealed class SlicedDataStore<TData> : RawDataStore<TData>
    {
        #region Construction

        public SlicedDataStore(RawDataStore<TData> dataStore, int startIndex, int length)
            : base(new RawDataStore[] { dataStore })
        {
            _dataStore = dataStore;
            _startIndex = startIndex;
            _length = length;
            // AddReference forwards to the wrapped store, so each slice counts as one reference on
            // it.
            AddReference();
        }

        #endregion
        #region RawDataStore Overrides
        
        public override int Size
        {
            get { return _length; }
        }

        public override bool IsWritable
        {
            get { return _dataStore.IsWritable; }
        }

        public override bool IsVolatile
        {
            get { return _dataStore.IsVolatile; }
        }

        public override BufferPool BufferPool
        {
            get { return _dataStore.BufferPool; }
        }

        public override TData this[int index]
        {
            get
            {
                // With start 10 and length 5, index 3 reads element 13 of the wrapped store, and
                // index 5 fails this check.
                Validation.IndexInRange(index.GuardParam("index"), _length);
                return _dataStore[_startIndex + index];
            }
            set
            {
                Validation.IndexInRange(index.GuardParam("index"), _length);
                _dataStore[_startIndex + index] = value;
            }
        }

        public override void AddReference()
        {
            _dataStore.AddReference();
        }

        public override void RemoveReference()
        {
            _dataStore.RemoveReference();
        }

        public override RawDataStore<TData> Copy()
        {
            // The whole wrapped store is copied, then re-sliced with the same start and length.
            return new SlicedDataStore<TData>(_dataStore.Copy(), _startIndex, _length);
        }

        protected override RawDataStore<TData> SliceCore(int startIndex, int length)
        {
            // Offsets are rebased onto the wrapped store, so slicing a slice does not nest. With
            // start 10, a slice at (2, 3) becomes Slice(12, 3).
            return _dataStore.Slice((_startIndex + startIndex), length);
        }

        #endregion

        private readonly RawDataStore<TData> _dataStore;
        private readonly int _length;
        private readonly int _startIndex;
    }
}
