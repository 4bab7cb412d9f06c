/*
 * Presents an index sequence as a mutable list of ints while avoiding a copy for as long as
 * possible. Reads, Count, Contains and enumeration are served from the wrapped Indices. Any
 * mutating call, or a random-access read the forward-only enumerator cannot serve, copies the
 * values into a List<int> once and drops the indexer for good. After that copy every member works
 * on the list, and Unwrap no longer returns the original IndexSet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using NationalInstruments.DataInfrastructure.Primitives;

namespace NationalInstruments.DataInfrastructure.Internal
{
    [DebuggerTypeProxy(typeof(Restricted.CollectionDebugView))]
    internal sealed class LazilyMutableIndexList : IList<int>
    {
        /// <summary>
        /// Non-null until the list is materialized; its null state is what switches members over to
        /// _explicitIndices.
        /// </summary>
        private OptimisticIndexer _optimisticIndexer;
        private List<int> _explicitIndices;

        public LazilyMutableIndexList(IndexSet indexSet, Indices indices)
        {
            _optimisticIndexer = new OptimisticIndexer(indexSet, indices);
        }
        
        #region IList<int> Members

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int Count
        {
            // Before materialization the count comes from Indices.ValueCount without enumerating
            // anything.
            get { return _explicitIndices?.Count ?? Indices.ValueCount; }
        }

        public int this[int index]
        {
            get
            {
                // Sequential reads (0, 1, 2, ...) or repeated reads of the last index are served
                // by the shared enumerator. Any other index returns null, and the fallback copies
                // the whole sequence, so reading 0 then 5 materializes the list.
                int? value = OptimisticIndexer.TryIndex(index, ref _optimisticIndexer);
                return value ?? GetMutableList()[index];
            }
            set { GetMutableList()[index] = value; }
        }

        #endregion

        public static IndexSet Unwrap(LazilyMutableIndexList list)
        {
            return (list == null || list._optimisticIndexer == null) ? null : list._optimisticIndexer.IndexSet;
        }
        
        public override string ToString()
        {
            return "Count=" + Count;
        }
        
        private Indices Indices
        {
            get { return (_optimisticIndexer == null) ? null : _optimisticIndexer.Indices; }
        }

        private List<int> GetMutableList(Indices indices = null)
        {
            if (_explicitIndices == null)
            {
                // Copy first, then dispose the indexer's enumerator and clear the field; clearing
                // the field is what routes later calls to the list.
                _explicitIndices = (indices ?? Indices).ToList();
                _optimisticIndexer.Dispose();
                _optimisticIndexer = null;
            }
            return _explicitIndices;
        }

        #region ICollection<int> and IEnumerable<int> Members
        
        public IEnumerator<int> GetEnumerator()
        {
            return (_explicitIndices == null)
                ? Indices.GetValuesEnumerator()
                : _explicitIndices.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(int item)
        {
            GetMutableList().Add(item);
        }

        public void Clear()
        {
            // Passing Indices.Empty skips copying values that Clear would discard anyway.
            GetMutableList(Internal.Indices.Empty).Clear();
        }

        public bool Contains(int item)
        {
            return (_explicitIndices == null)
                ? Indices.Contains(item)
                : _explicitIndices.Contains(item);
        }

        public void CopyTo(int[] array, int arrayIndex)
        {
            GetMutableList().CopyTo(array, arrayIndex);
        }

        public int IndexOf(int item)
        {
            return GetMutableList().IndexOf(item);
        }

        public void Insert(int index, int item)
        {
            GetMutableList().Insert(index, item);
        }

        public bool Remove(int item)
        {
            // An item absent from the unmaterialized sequence cannot be removed, so this returns
            // false without forcing a copy.
            if (_optimisticIndexer != null && !Indices.Contains(item))
            {
                return false;
            }

            return GetMutableList().Remove(item);
        }

        public void RemoveAt(int index)
        {
            GetMutableList().RemoveAt(index);
        }

        #endregion
        #region OptimisticIndexer Class
        
        private sealed class OptimisticIndexer
        {
            public readonly IndexSet IndexSet;
            public readonly Indices Indices;

            private IEnumerator<int> _enumerator;
            private int _enumeratedIndex = -1;

            public OptimisticIndexer(IndexSet indexSet, Indices indices)
            {
                IndexSet = indexSet;
                Indices = indices;
            }


            public void Dispose()
            {
                if (_enumerator != null)
                {
                    _enumerator.Dispose();
                }
            }

            /// <summary>
            /// Takes the field by reference because the caller's indexer is null once the list is
            /// materialized; a null result means the caller must use the list.
            /// </summary>
            public static int? TryIndex(int index, ref OptimisticIndexer indexer)
            {
                if (indexer == null || !indexer.MoveToIndexOrAppend(index))
                {
                    return null;
                }
                return indexer._enumerator.Current;
            }

            /// <summary>
            /// _enumeratedIndex counts MoveNext calls starting from -1, so Current sits at that
            /// position. Only a request for the same position or the next one can succeed, and a
            /// failed attempt still advances the enumerator.
            /// </summary>
            private bool MoveToIndexOrAppend(int absoluteIndex)
            {
                if (_enumerator == null)
                {
                    _enumerator = Indices.GetValuesEnumerator();
                }
                else if (_enumeratedIndex == absoluteIndex)
                {
                    return true;
                }

                _enumeratedIndex++;
                return _enumerator.MoveNext() && (_enumeratedIndex == absoluteIndex);
            }
        }

        #endregion
    }
}
