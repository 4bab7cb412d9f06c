using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// A set of index values.
    /// </summary>
    [Serializable]
    public sealed class IndexSet : IEquatable<IndexSet>
    {
        #region Fun, Static Members

        /// <summary>
        /// The set of all possible index values.
        /// </summary>
        public static readonly IndexSet All = new IndexSet(Indices.All);
        /// <summary>
        /// The empty set of index values.
        /// </summary>
        public static readonly IndexSet Empty = new IndexSet(Indices.Empty);
        #endregion

        #region Fun, Factory Methods

        /// <summary>
        /// Creates an <see cref="IndexSet"/> for all indices in the specified <see cref="TraitScope"/>.
        /// </summary>
        /// <param name="indices">The indices to convert.</param>
        /// <returns>A corresponding <see cref="IndexSet"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="indices"/> is a null reference.</exception>
        public static IndexSet Create(TraitScope indices)
        {
            // Goes through Create(Indices), so a global scope yields the shared All instance and
            // an empty scope yields the shared Empty instance.
            return Create(Indices.FromScope(indices));
        }

        /// <summary>
        /// Creates an <see cref="IndexSet"/> of ranges.
        /// </summary>
        /// <param name="indices">The indices to convert.</param>
        /// <returns>A corresponding <see cref="IndexSet"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="indices"/> is a null reference.</exception>
        public static IndexSet Create(IEnumerable<TraitScope> indices)
        {
            // The null check runs before the wrapper lookup, so a null argument throws
            // ArgumentNullException and is never cast.
            Validation.NotNull(Validation.GuardParam(indices, "indices"));

            // If indices is the Ranges collection of an existing IndexSet, that set is returned as
            // is and nothing is rebuilt. Any other enumerable, including a LINQ query over Ranges,
            // falls through to a full conversion.
            var indexSet = GetIndexSet(indices);
            if (indexSet != null)
                return indexSet;
            
            return Create(Indices.FromScopes(indices));
        }

        /// <summary>
        /// Creates an <see cref="IndexSet"/> of values.
        /// </summary>
        /// <param name="indices">The indices to convert.</param>
        /// <returns>A corresponding <see cref="IndexSet"/>.</returns>       
        /// <exception cref="ArgumentNullException"><paramref name="indices"/> is a null reference.</exception>
        public static IndexSet Create(IEnumerable<int> indices)
        {
            return Create(indices, "indices");
        }

        internal static IndexSet Create(IEnumerable<int> indices, string indicesName)
        {
            Validation.NotNull(Validation.GuardParam(indices, indicesName));

            // This is the same shortcut for the Values collection of an existing set.
            var indexSet = GetIndexSet(indices);
            if (indexSet != null)
                return indexSet;

            // A list made by ToList is tried next. When Unwrap gives a non-null set, that set is
            // returned without reading the values one by one.
            var unwrapped = LazilyMutableIndexList.Unwrap(indices as LazilyMutableIndexList);
            if (unwrapped != null) return unwrapped;

            return Create(Indices.FromValues(indices, indicesName));
        }
        #endregion

        #region Fun, Instance Members

        /// <summary>
        /// Gets the <see cref="TraitScope"/> of the current index set.
        /// </summary>
        /// <value>The scope of the current index set.</value>
        /// <remarks>This scope can be used to determine if an <see cref="IndexSet"/> is empty by examining whether 
        /// <c>Scope.<see cref="TraitScope.IsEmptyScope">IsEmptyScope</see></c> is <see langword="true"/>.</remarks>
        public TraitScope Scope
        {
            get { return Indices.Scope; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="IndexSet"/> is empty.
        /// </summary>
        /// <value><see langword="true"/> if this instance is empty; otherwise, <see langword="false"/>.</value>
        /// <seealso cref="ValueCount"/>
        public bool IsEmpty
        {
            get { return Scope.IsEmptyScope; }
        }

        /// <summary>
        /// Gets the number of index values included in the index set.
        /// </summary>
        /// <value>The number of unique index values included in the index set.</value>
        /// <seealso cref="IsEmpty"/>
        public int ValueCount
        {
            get { return Indices.ValueCount; }
        }

        /// <summary>
        /// Gets the number of contiguous index ranges contained in the index set.
        /// </summary>
        /// <value>The number of contiguous index ranges in the index set.</value>
        public int RangeCount
        {
            get { return Indices.RangeCount; }
        }

        /// <summary>
        /// Gets an enumerator of individual index values that are present in the index set.
        /// </summary>
        /// <value>An enumerator of values.</value>
        public IEnumerable<int> Values
        {
            // The wrapper is built on first access and cached. The field is NonSerialized, so
            // after deserialization the wrapper is rebuilt on first use. The wrapper keeps a
            // reference to this set so that Create can map it back.
            get { return values ?? (values = GetCollection(Indices.GetValuesEnumerator)); }
            private set { values = value; }
        }

        /// <summary>
        /// Gets an enumerator of index ranges that are included in the index set.
        /// </summary>
        /// <value>The enumerator of ranges.</value>
        public IEnumerable<TraitScope> Ranges
        {
            get { return ranges ?? (ranges = GetCollection(Indices.GetRangesEnumerator)); }
            private set { ranges = value; }
        }

        /// <summary>
        /// Determines whether the index set contains the specified index.
        /// </summary>
        /// <param name="index">The index to search for.</param>
        /// <returns><see langword="true"/> if <paramref name="index"/> is present in the index set; otherwise, <see langword="false"/>.</returns>
        public bool Contains(int index)
        {
            return Indices.Contains(index);
        }

        /// <summary>
        /// Returns the index values that intersect with the indicated scope.
        /// </summary>
        /// <param name="scope">The scope to slice by.</param>
        /// <returns>An <see cref="IndexSet"/> containing a sliced down version of the current instance.</returns>
        public IndexSet InScope(TraitScope scope)
        {
            // This returns Empty or this instead of allocating. An intersection equal to the set's
            // own scope means nothing would be trimmed.
            var intersection = TraitScope.Intersect(scope, Scope);
            if (intersection.IsEmptyScope) return Empty;
            if (intersection == Scope) return this;
            return new IndexSet(Indices.InScope(intersection));
        }

        /// <summary>
        /// Translates all contained index values to a new scope, and offsets them appropriately.
        /// </summary>
        /// <param name="scope">The scope to convert to.</param>
        /// <param name="offset">The amount to offset the indices.</param>
        /// <returns>An <see cref="IndexSet"/> whose index values are now defined in terms of the new scope.</returns>
        public IndexSet ToScope(TraitScope scope, int offset)
        {
            // An empty set or an empty target always yields Empty, whatever the offset.
            if (Scope.IsEmptyScope || scope.IsEmptyScope) return Empty;
            
            // With no offset, retargeting reduces to clipping to the new scope.
            if (offset == 0) return InScope(scope);
            return new IndexSet(Indices.ToScope(scope, offset)); 
        }

        private static IndexSet GetIndexSet<T>(IEnumerable<T> collection)
        {
            // Only wrappers produced by GetCollection are recognised. Every other enumerable gives
            // null and is converted normally.
            var wrapper = collection as CollectionWrapper<T>;
            if (wrapper == null)
                return null;
            
            return wrapper.Owner;
        }
        
        /// <summary>
        /// Performs the union on a collection of index sets.
        /// </summary>
        /// <param name="sets">The sets to union together.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sets"/> is a null reference (Nothing in Visual Basic) or any of 
        /// the elements in the collection are a null references.</exception>
        /// <returns>An <see cref="IndexSet"/> representing the union of all sets.</returns> 
        public static IndexSet Union(IEnumerable<IndexSet> sets) 
        {
            // The input is materialised once, so the null checks and the union read the same
            // elements. A null argument stays null here and is rejected by the guard.
            var nonNullSets = sets?.ToArray();
            Validation.NoNullElements(Validation.NotNull(Validation.GuardParam(nonNullSets, "sets")));

            // Short circut on simple cases.
            if (nonNullSets.Length == 0)
                return Empty;

            // A single set is returned as the same instance, not as a copy.
            if (nonNullSets.Length == 1)
                return nonNullSets[0];

            return new IndexSet(Indices.FromIndices(nonNullSets.Select(s => s.Indices)));
        }
        #endregion

        #region Utilities

        private readonly Indices Indices;

        /// <summary>
        /// The delegate runs on every GetEnumerator call, so each enumeration starts fresh from
        /// Indices.
        /// </summary>
        private IEnumerable<TElement> GetCollection<TElement>(Func<IEnumerator<TElement>> getEnumerator)
        {
            return new CollectionWrapper<TElement>(this, getEnumerator);
        }

        /// <summary>
        /// Creates a copy of the index set as a list. 
        /// </summary>
        /// <returns>A list of the index values in the set.</returns>
        public IList<int> ToList()
        {
            // Each call builds a new list tied to this set, so changes to one list do not reach
            // another caller.
            return new LazilyMutableIndexList(this, Indices);
        }
        #endregion

        #region CollectionWrapper helper, wrapper does not redefine execution in anyway.
        /// <summary>
        /// Helper object to redefine 
        /// <see cref="IEnumerable"/> and 
        /// <see cref="IEnumerable{T}"/> as it may contain an lambda generation function
        /// </summary> 
        /// <typeparam name="T">The element type.</typeparam>
        [System.Diagnostics.DebuggerTypeProxy(typeof(EnumerableDebugView))]
        private sealed class CollectionWrapper<T> : IEnumerable<T>
        {
            /// <summary>
            /// Owner is what lets GetIndexSet turn a Values or Ranges collection back into its set.
            /// </summary>
            public readonly IndexSet Owner;
            private readonly Func<IEnumerator<T>> _getEnumerator;

            public CollectionWrapper(IndexSet owner, Func<IEnumerator<T>> getEnumerator)
            {
                Owner = owner;
                _getEnumerator = getEnumerator;
            }

            public IEnumerator<T> GetEnumerator()
            {
                return _getEnumerator();
            } 
            
            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
        #endregion

        #region Utilities

        /// <summary>
        /// Global and empty scopes collapse to the shared All and Empty instances. Union, InScope
        /// and ToScope call the constructor directly and bypass this mapping.
        /// </summary>
        internal static IndexSet Create(Indices indices)
        {
            if (indices.Scope.IsGlobalScope) return All;
            if (indices.Scope.IsEmptyScope) return Empty;

            return new IndexSet(indices);
        }

        private IndexSet(Indices indices)
        {
            Indices = indices;
        }
        #endregion

        /// <summary>
        /// These caches hold only lazily built views, so they are not serialized. They are ignored
        /// by equality and hashing.
        /// </summary>
        [NonSerialized]
        IEnumerable<int> values;
        [NonSerialized]
        IEnumerable<TraitScope> ranges;

        #region IEquatable implementation  

        /// <summary>
        /// Determines if the two are equal
        /// </summary> 
        /// <returns>true if the two are equal</returns>
        public bool Equals(IndexSet other)
        {
            if (ReferenceEquals(other, null))
                return false;

            // Equality depends only on Indices. Two sets built by different routes are equal when
            // their Indices are equal.
            return EqualityComparer<Indices>.Default.Equals(Indices, other.Indices);
        }

        /// <summary>
        /// Determines if the two are equal
        /// <see cref="IEquatable{T}"/>
        /// </summary> 
        /// <param name="left">left of the == operator</param>
        /// <param name="right">right side of the == operator</param>
        /// <returns>true if the two are equal</returns>
        public static bool operator ==(IndexSet left, IndexSet right)
        {
            // EqualityComparer.Default deals with null first: two nulls are equal, and one null is
            // unequal to any set.
            return EqualityComparer<IndexSet>.Default.Equals(left, right);
        }

        /// <summary>
        /// Determines if the two objects are inequal
        /// </summary> 
        /// <param name="left">left of the != operator</param>
        /// <param name="right">right side of the != operator</param>
        /// <returns>true if the two are inequal</returns>
        public static bool operator !=(IndexSet left, IndexSet right)
        {
            return !EqualityComparer<IndexSet>.Default.Equals(left, right);
        }

        /// <summary>
        /// Determines if the two are equal
        /// <see cref="IEquatable{T}"/>
        /// </summary> 
        /// <param name="obj">the object to be compared against</param>
        /// <returns>true if the two are equal</returns>
        public sealed override bool Equals(object obj)
        {
            return Equals(obj as IndexSet);
        }

        #endregion

        #region IHashable Members  

        /// <summary>
        /// Override to determine the hashcode, required to be implemented since equals was overloaded
        /// </summary> 
        /// <returns>the hash code of the object</returns>
        public override int GetHashCode()
        {
            // The hash is taken from the same Indices that Equals compares, so equal sets hash
            // alike.
            return EqualityComparer<Indices>.Default.GetHashCode(Indices);
        }

        #endregion

        #region IConvertible Members 

        /// <summary>
        /// The string representation
        /// </summary> 
        /// <returns>The string representation</returns>
        public override string ToString()
        {
            return GetType().Name + ": " + Indices;
        }
        #endregion 
    }
}
