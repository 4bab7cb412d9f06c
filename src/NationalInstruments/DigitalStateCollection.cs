/*
 * Presents a DigitalStatesBase as a non-generic ICollection of DigitalState. Indexing, Count,
 * IsSynchronized and SyncRoot are forwarded to that store. The enumerator reads through this
 * collection's own indexer and Count at each step. The typed CopyTo checks the array, index and
 * capacity before copying. The ICollection CopyTo checks rank and element type, then copies
 * directly into a DigitalState[] or stages the states through a temporary array for other element
 * types.
 */
using System;

using System.Collections;

using System.Collections.Generic;







using NationalInstruments;
using d = NationalInstruments.Internal.ExceptionBuilder;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments
{
    /// <summary>
    /// A collection of DigitalState.
    /// </summary>
    public class DigitalStateCollection : ICollection
    {
        internal DigitalStateCollection(DigitalStatesBase digitalStates)
        {
            // The reference is kept rather than copied, so writes through the indexer land in the
            // wrapped store.
            m_digitalStates = digitalStates;
        }
        
        /// <summary>
        /// Gets or sets the DigitalState at the specified stateIndex.
        /// </summary>
        /// <param name="stateIndex">Indicates the requested item.</param>
        public DigitalState this[int stateIndex]
        {
            get
            {
                return m_digitalStates[stateIndex];
            }

            set
            {
                m_digitalStates[stateIndex] = value;
            }
        }

        /// <summary>
        /// Gets the number of DigitalState in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return m_digitalStates.Count;
            }
        }

        private class EnumeratorImpl : System.Collections.IEnumerator
        {
            public EnumeratorImpl(DigitalStateCollection statesCollection)
            {
                // An index of -1 means "before the first element", so Current throws until
                // MoveNext has been called.
                m_index = -1;
                m_statesCollection = statesCollection;
            }

            public void Reset()
            {
                m_index = -1;
            }

            public object Current
            {
                get
                {
                    // Current throws both before the first MoveNext (index -1) and after
                    // enumeration ends (index clamped to Count).
                    if (m_index < m_statesCollection.Count && m_index >= 0)
                        return m_statesCollection[m_index];
                    throw ExceptionBuilderBase.InvalidOperation();
                }
            }

            public bool MoveNext()
            {
                ++m_index;
                if (m_index >= m_statesCollection.Count)
                {
                    // Clamping stops repeated calls past the end from growing the index. With
                    // Count 3, the fourth call sets it to 3; a fifth call raises it to 4 and
                    // resets it to 3.
                    m_index = m_statesCollection.Count;
                    return false;
                }
                return true;
            }

            private DigitalStateCollection m_statesCollection;
            private int m_index;
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get
            {
                return m_digitalStates.IsSynchronized;
            }
        }

        /// <summary>
        /// Copy all elements of the collection to the specified array.
        /// </summary>
        /// <param name="array">Specifies the target array.</param>
        /// <param name="index">Specifies the destination index into the target array.</param>
        public void CopyTo(DigitalState[] array, int index)
        {
            if (array == null)
                throw ExceptionBuilderBase.ArgumentNull("states");
            if (index < 0)
                throw d.ArgumentLessThanZero("index");
            // An index equal to the array length is rejected except when both are zero, so an
            // empty collection can be copied into an empty array. Length 5 with index 5 throws
            // even when Count is 0.
            if ((index >= array.Length) && !(index==0&&array.Length==0))
                throw d.ArgumentGreaterThanLength("index");
            // With Count 3, length 5 and index 3, only 2 slots remain, so this throws.
            if (Count > array.Length - index)
                throw d.NotEnoughCapacity();

            for (int i = 0; i < Count; ++i, ++index)
                array[index] = this[i];
        }

        void ICollection.CopyTo(System.Array array, int index)
        {
            if (array == null)
                throw ExceptionBuilderBase.ArgumentNull("array");
            if (array.Rank != 1)
                throw ExceptionBuilderBase.InvalidArgument("array");

            // Any element type that a DigitalState can be stored in passes, such as object[];
            // int[] fails here.
            if (!array.GetType().GetElementType().IsAssignableFrom(typeof(DigitalState)))
                throw d.InvalidCast(array.GetType().GetElementType(), typeof(DigitalState));
            DigitalState[] states = array as DigitalState[];
            if (states == null)
            {
                // For other element types such as object[], states are copied at the exact size
                // first. Array.Copy then boxes them into the target and does its own bounds check
                // on index.
                states = new DigitalState[Count];
                CopyTo(states, 0);
                Array.Copy(states, 0, array, index, states.Length);
                return;
            }
            // A DigitalState[] goes through the typed overload and its index and capacity checks.
            CopyTo(states, index);
        }

        object ICollection.SyncRoot
        {
            get
            {
                return m_digitalStates.SyncRoot;
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return new EnumeratorImpl(this);
        }

        private DigitalStatesBase m_digitalStates;
    }
}
