using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

using NIExtensions = NationalInstruments.Restricted.EnumerableExtensions;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// The base class for a trait that manages a scope of indices.
    /// </summary>
    [Serializable]
    public abstract class IndicesTrait : Trait
    {
        #region Fun, Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="IndicesTrait"/> class.
        /// </summary>
        /// <param name="scope">The scope of indices that the trait manages.</param>
        /// <exception cref="ArgumentNullException"><paramref name="scope"/> is a null reference.</exception>
        /// <exception cref="ArgumentException"><paramref name="scope"/> is an empty scope.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="scope"/> has a negative start index.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The combination of <paramref name="scope"/>'s <see cref="TraitScope.StartIndex"/> and 
        /// <see cref="TraitScope.Length"/> result in an end index that is greater than the valid bounds.</exception>
        protected IndicesTrait(TraitScope scope)
            : base(scope)
        {
            // The base constructor has already stored the scope when this runs. An empty scope or
            // a non-range scope throws here.
            ValidationExtensions.IsRangeScope(ValidationExtensions.NotEmpty(Validation.GuardParam(scope, "scope")));
        }
        #endregion

        #region Fun, Utilities

        /// <summary>
        /// Converts indices into an <see cref="IndexSet"/> and validates that they fall in the 
        /// indicated scope and translate them relative to the scope.
        /// </summary>
        /// <param name="scope">The trait's scope.</param>
        /// <param name="indicesName">The variable name of the collection to validate.</param>
        /// <param name="indices">The set of indices to validate.</param>
        /// <returns>An array containing the validated and scoped set of indices.</returns>
        /// <exception cref="ArgumentException"><paramref name="indices"/> contains an index outside of <paramref name="scope"/>.</exception>
        protected static IndexSet ValidateIndexSet(TraitScope scope, string indicesName, IEnumerable<int> indices)
        {
            // The caller's parameter name is passed through, so any exception names the caller's
            // argument.
            var indexSet = IndexSet.Create(indices, indicesName);

            // Scope length must be greater than 0, otherwise it means no matter what you would pass in, it will get filtered out.
            if (indexSet.Scope.Length > 0 && !scope.Contains(indexSet.Scope))
                Validation.GuardParam(indices, indicesName)
                           .Satisfies(false, "Collection contains index values outside of specified {0} scope.", scope);

            // Values outside the scope have already been rejected, so this step only clips. When
            // nothing is trimmed it returns the same instance.
            return indexSet.InScope(scope);
        }

        #region Obsolete APIs
        /// <summary>
        /// Converts indices into an array and validates that they fall in the 
        /// indicated scope and translate them relative to the scope.
        /// </summary>
        /// <param name="scope">The trait's scope.</param>
        /// <param name="indicesName">The variable name of the collection to validate.</param>
        /// <param name="indices">The set of indices to validate.</param>
        /// <returns>An array containing the validated and scoped set of indices.</returns>
        /// <exception cref="ArgumentException"><paramref name="indices"/> contains an index outside of <paramref name="scope"/>.</exception>
        [Obsolete("Use ValidateIndexSet.", false), EditorBrowsable(EditorBrowsableState.Never)]
        protected static int[] ValidateIndices(TraitScope scope, string indicesName, IEnumerable<int> indices)
        {
            var indexSet = ValidateIndexSet(scope, indicesName, indices);
            // result starts out null, and Array.Resize then allocates a new array of exactly the
            // list's length.
            int[] result = null;
            ToArray(ref result, indexSet);
            return result;
        }

        /// <summary>
        /// Updates a hash code using the given indices collection. 
        /// </summary>
        /// <param name="indices">An array of indices. Must be non-null.</param>
        /// <param name="hash">A hash code value, updated by the method.</param>
        /// <remarks>This supports building hash codes by bit-shifting and XORing. It provides a good way to 
        /// create a mixture of hash codes of several values, including integers, enumerated values, and sequences.
        /// You can also use it to add other primitive hash codes.</remarks>
        /// <exception cref="ArgumentNullException"><paramref name="indices"/> is a null reference.</exception>
        [Obsolete("Use IndexSet.GetHashCode.", false), EditorBrowsable(EditorBrowsableState.Never)]
        protected static void UpdateHashCode(int[] indices, ref int hash)
        {
            Validation.NotNull(Validation.GuardParam(indices, "indices"));

            // AllIndicesInScope is a shared empty array that is used as a sentinel and matched by
            // reference. Any other empty array adds nothing to the hash. Each step computes hash *
            // 33 ^ value, for example hash 1 with index 2 gives 33 ^ 2 = 35.
            if (ReferenceEquals(indices, AllIndicesInScope))
            {
                hash = ((hash << 5) + hash) ^ int.MaxValue;
            }
            else
            {
                foreach (var index in indices)
                    hash = ((hash << 5) + hash) ^ index.GetHashCode();
            }
        }

        /// <summary>
        /// Gets the indices represented by an array and scope.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <param name="indices">The indices.</param>
        /// <returns>An array of indices, projected relative to the scope.</returns>
        [Obsolete("Use IndexSet.", false), EditorBrowsable(EditorBrowsableState.Never)]
        protected static IEnumerable<int> GetIndices(TraitScope scope, int[] indices)
        {
            Validation.NotNull(Validation.GuardParam(indices, "indices"));
            ValidationExtensions.IsRangeScope(Validation.GuardParam(scope, "scope"));

            // The sentinel expands to every index in the scope. For example, start 4 and length 3
            // give 4, 5, 6.
            if (ReferenceEquals(indices, AllIndicesInScope))
                return System.Linq.Enumerable.Range(scope.StartIndex.AssertValue(), scope.Length.AssertValue());

            return NIExtensions.WrapEnumerable(indices);
        }

        /// <summary>
        /// Retargets the indices from one scope to another.
        /// </summary>
        /// <param name="indices">The indices to retarget. If no indices need to change, this array 
        /// will remain the same instance. Nor null.</param>
        /// <param name="newScope">The scope to retarget to.</param>
        /// <param name="offset">The offset to add to the indices.</param>
        /// <returns><see langword="true"/> if there are indices that translate to the new scope; <see langword="false"/> 
        /// if no indices are contained in <paramref name="newScope"/>.</returns>
        [Obsolete("Use IndexSet.ToScope.", false), EditorBrowsable(EditorBrowsableState.Never)]
        protected static bool RetargetIndices(ref int[] indices, TraitScope newScope, int offset)
        {
            // The sentinel is just an empty array to IndexSet.Create, so here it behaves as no
            // indices rather than as all of them.
            var indexSet = IndexSet.Create(indices);
            var retargeted = indexSet.ToScope(newScope, offset);
            ToArray(ref indices, retargeted);
            return !retargeted.IsEmpty;
        }

        private static void ToArray(ref int[] indices, IndexSet indexSet)
        {
            var list = indexSet.ToList();
            // Array.Resize leaves the array untouched when the length already matches. In that
            // case the caller's own array is overwritten in place by CopyTo.
            Array.Resize(ref indices, list.Count);
            list.CopyTo(indices, 0);
        }
        #endregion

        #endregion

        #region Fun, Properties

        /// <summary>
        /// A set of indices that identifies all indices in a particular scope. 
        /// </summary>         
        [Obsolete("Use IndexSet.All to represent the set of all indices for a particular scope.", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal static readonly int[] AllIndicesInScope = new int[0];
        #endregion 
    }
}
