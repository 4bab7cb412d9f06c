using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// Represents a mutable collection of <see cref="Trait"/> objects.
    /// </summary>
    [System.Diagnostics.DebuggerTypeProxy(typeof(CollectionDebugView))]
    public sealed class TraitSetBuilder : ICollection<Trait>
    {
        #region Fields

        private readonly List<Trait> _roList;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TraitSetBuilder"/> class.
        /// </summary>
        public TraitSetBuilder()
        {
            _roList = new List<Trait>();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="TraitSetBuilder"/> class.
        /// </summary>
        public TraitSetBuilder(IEnumerable<Trait> traits)
            : this()
        {
            AddRange(traits);
        }
        #endregion

        #region ICollection<Trait> Members

        /// <summary>
        /// Gets the number of traits in this trait set.
        /// </summary>
        public int Count
        {
            get { return _roList.Count; }
        }

        /// <summary>
        /// Determines whether the trait set contains a particular trait.
        /// </summary>
        /// <param name="trait">The trait to find in the trait set.</param>
        /// <returns>
        /// True if the trait set contains the specified trait, otherwise, false.
        /// </returns>
        public bool Contains(Trait trait)
        {
            int __unused;
            return FindExact(trait, out __unused);
        }
        /// <summary>
        /// Adds a trait to the trait set.
        /// </summary>
        /// <param name="trait">The trait to add to the trait set.</param>
        public void Add(Trait trait)
        {
            trait.GuardParam("trait").NotNull();
            AddOrReplace(trait);
        }

        /// <summary>
        /// Adds a set of traits to the trait set.
        /// </summary>
        /// <param name="traits">The set of traits to add to the trait set.</param>
        public void AddRange(IEnumerable<Trait> traits)
        {
            Trait[] traitArray = traits == null ? null : traits.ToArray();
            traitArray.GuardParam("traits").NotNull().NoNullElements();
            traitArray.ForEach(AddOrReplace);
        }

        /// <summary>
        /// Removes a particular trait from the trait set.
        /// </summary>
        /// <param name="trait">The trait to remove.</param>
        /// <returns>True if the trait was successfully removed from the trait set, otherwise, false. This method also returns false if trait is not found in the original trait set.</returns>
        public bool Remove(Trait trait)
        {
            trait.GuardParam("trait").NotNull();
            int index;
            bool result = FindExact(trait, out index);
            if (result)
            {
                _roList.RemoveAt(index);
            }
            return result;
        }
        /// <summary>
        /// Removes all traits from the trait set.
        /// </summary>
        public void Clear()
        {
            _roList.Clear();
        }
        /// <summary>
        /// Copies the <see cref="TraitSetBuilder"/> elements to an existing one-dimensional Array, starting at the specified array index.
        /// </summary>
        public void CopyTo(Trait[] array, int arrayIndex)
        {
            _roList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Returns the current instance as a <see cref="System.String"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="System.Object"/>.</returns>
        /// <seealso cref="System.Object.ToString()"/>
        public override string ToString()
        {
            return "{0}: Count={1}".FormatWithCurrentCulture(GetType().Name, Count);
        }

        /// <summary>
        /// Gets a value indicating whether the trait set is read-only.
        /// </summary>
        bool ICollection<Trait>.IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region IEnumerable<Trait> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<Trait> GetEnumerator()
        {
            return _roList.GetEnumerator();
        }

        #endregion IEnumerable<Trait> Members

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Implementation

        private void AddOrReplace(Trait item)
        {
            int index;
            if (Find(item, out index))
            {
                _roList[index] = item;
            }
            else
            {
                _roList.Insert(index, item);
            }
        }

        private bool FindExact(Trait item, out int index)
        {
            if (Find(item, out index))
                return item.EqualIgnoringStructure(_roList[index]);
            return false;
        }

        /// <summary>
        /// Tries to find a trait exactly matching the input.
        /// </summary>
        /// <remarks>
        /// As there may appear to be multiple matching traits (of different membership),
        /// first arrange by same nominal on and structure.
        /// if that nominal type and nominal structure returns two, compare the entire object
        /// using the same comparison technique.
        /// </remarks>
        /// <param name="searchItem">item</param>
        /// <param name="index">index</param>
        private bool Find(Trait searchItem, out int index)
        {
            if (searchItem == null)
            {
                index = -1;
                return false;
            }

            int binarySearchIndex = _roList.BinarySearch(searchItem, TraitStructuralComparer.ByScope);
            if (binarySearchIndex < 0)
            {
                index = ~binarySearchIndex;
                return false;
            }
            //We may have found an item that does not exactly match this filter. Search upwards and downwards for (little) luck.
            if (FindAdjacentTrait(-1, searchItem, binarySearchIndex - 1, out index))
                return true;
            return FindAdjacentTrait(1, searchItem, binarySearchIndex, out index);
        }

        private bool FindAdjacentTrait(int indexStep, Trait searchItem, int startingIndex, out int index)
        {
            index = startingIndex;

            Trait current;
            while (_roList.TryGetItem(index, out current) &&
                TraitStructuralComparer.ByScope.EqualNominalStructure(searchItem, current))
            {
                if (searchItem.HasSameStructure(current, false))
                {
                    return true;
                }
                index += indexStep;
            }
            return false;
        }
        #endregion
    }
}
