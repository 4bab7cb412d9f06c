using System;
using System.Collections.Generic;
using System.ComponentModel;

using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// The base class for a trait, which represents additional information about part of an array.
    /// </summary>
    /// <remarks>Traits typically describe some meta-data about one or more elements in an array. Examples of traits include units associated with an array, 
    /// conditions represented by an array, and anything else that can be done at an element level in an array. Traits may exist at an array level as well, 
    /// which allows them to be independent of a specific scope. Such traits are called <i>global traits</i>. They are useful if you wish to record meta-data 
    /// like the title of an array or acquistion timestamps, without them being comingled with information about specific ranges of elements.</remarks>
    [Serializable]
    public abstract class Trait : IEquatable<Trait>
    {
        #region Utility, Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Trait"/> class.
        /// </summary>
        /// <param name="scope">The indices that the trait applies to.</param>
        /// <exception cref="ArgumentNullException"><paramref name="scope"/> is a null reference.</exception>
        /// <exception cref="ArgumentException"><paramref name="scope"/> is an empty scope.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="scope"/> has a negative start index.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The combination of <paramref name="scope"/>'s <see cref="TraitScope.StartIndex"/> and 
        /// <see cref="TraitScope.Length"/> result in an end index that is greater than the valid bounds.</exception>
        protected Trait(TraitScope scope)
        {
            // No validation happens here. The scope is stored exactly as given.
            Scope = scope;
        }
        #endregion

        /// <summary>
        /// A character used to separate local structure when user readable presentation is required for <see cref="NominalStructure"/>.
        /// </summary>
        internal const char LocalStructureSeparator = ':';

        #region Fun, Properties
 
        /// <summary>
        /// Gets the scope of the current trait. 
        /// All traits associated with an array must have a scope.
        /// </summary>
        /// <value>The scope of the current trait.</value>
        /// <remarks>This scope can be used to determine if a trait is a global trait by examining whether 
        /// <c>Scope.<see cref="TraitScope.IsGlobalScope">IsGlobalScope</see></c> is <see langword="true"/>.</remarks>
        public TraitScope Scope { get; }
        #endregion

        #region Fun, Members

        /// <summary>
        /// Splits a trait using the specified scope and offset, and returns a new trait that has been offset by the indicated value.
        /// </summary>
        /// <param name="scope">The scope to slice by.</param>
        /// <param name="offset">The offset to add to the existing indices.</param>
        /// <param name="preserveGlobalTraits">If <see langword="true"/>, global traits should be returned unmodified; if 
        /// <see langword="false"/>, they should be returned offset just like other traits.</param>
        /// <exception cref="ArgumentNullException"><paramref name="scope"/> is a null reference.</exception>
        /// <exception cref="ArgumentException"><paramref name="scope"/> is an empty scope.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="scope"/> has a negative <see cref="TraitScope.StartIndex"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The combination of <paramref name="scope"/>'s <see cref="TraitScope.StartIndex"/> and 
        /// <see cref="TraitScope.Length"/> result in an end index that is greater than the valid bounds.</exception>
        /// <returns>A new instance of the trait.</returns>
        /// <remarks>This can be used to remove unwanted traits when extracting a range of samples, or 
        /// to translate a trait into a different scope. For example, when inserting one array into another, traits from 
        /// the original array can be sliced at the destination index, offset to the new array, and then 
        /// stitched together with the destination array at the insertion point.</remarks>
        /// <seealso cref="TrySlice"/>
        public Trait Slice(TraitScope scope, int offset, bool preserveGlobalTraits)
        {
            ValidationExtensions.IsRangeScope(Validation.GuardParam(scope, "scope"));
            // The intersection is computed before the overlap test, so it must also be valid for
            // disjoint scopes.
            var intersect = TraitScope.Intersect(Scope, scope);

            // Disjoint scopes yield null, which TrySlice reports as false.
            if (!Scope.Overlaps(scope))
                return null;

            // The same instance is returned when slicing would change nothing. That is the case
            // when there is no offset and the slice covers the whole scope, or when global traits
            // are preserved.
            if ((offset == 0 && Scope == intersect) || (preserveGlobalTraits && Scope.IsGlobalScope))
                return this;

            // For example, a trait at 10 with length 10, sliced at 15 with length 10 and offset
            // -15, intersects to 15 with length 5 and becomes 0 with length 5.
            var intersectWithOffset = new TraitScope(intersect.StartIndex.AssertValue() + offset, 
                                                     intersect.Length.AssertValue());
            
            // SliceCore may also return null, and TrySlice reports that as false as well.
            return SliceCore(intersectWithOffset, offset);
        }

        /// <summary>
        /// Indicates whether the structure of this <see cref="Trait" /> object is same as the specified <see cref="Trait" /> object.
        /// </summary>
        /// <param name="other">The <see cref="Trait" /> object to compare with.</param>
        /// <returns>true if the structure of the current <see cref="Trait" /> object matches the structure of the specified <see cref="Trait" /> object; otherwise, false.</returns>
        /// <remarks>This API is only for advanced consumer scenarios.</remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool HasSameStructure(Trait other)
        {
            return HasSameStructure(other, true);
        }

        /// <summary>
        /// Indicates whether the structure of this <see cref="Trait" /> object is same as the specified <see cref="Trait" /> object.
        /// </summary>
        /// <param name="other">The <see cref="Trait" /> object to compare with.</param>
        /// <param name="includeScope">A value indicating whether to include the scope in the comparison.</param>
        /// <returns>true if the structure of the current <see cref="Trait" /> object matches the structure of the specified <see cref="Trait" /> object; otherwise, false.</returns>
        /// <remarks>This API is only for advanced consumer scenarios. </remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool HasSameStructure(Trait other, bool includeScope)
        {
            // Null never matches and the runtime types must be identical. Two global scopes count
            // as the same structure even if they differ in other ways.
            return (!ReferenceEquals(other, null)) &&
                    (GetType() == other.GetType()) &&
                   (!includeScope || ScopesHaveSameStructure(Scope, other.Scope)) &&
                    HasSameLocalStructure(other);
        }

        /// <summary>
        /// Indicates whether structure defined by derived classes is the same as this one.
        /// </summary>
        /// <param name="other">The <see cref="Trait" /> object to compare with.</param>
        /// <returns>true if the derived class' defined structure is the current object the same as the specified <see cref="Trait" /> object.</returns>
        /// <remarks>Even if HasSameLocalStructure returns true, Scope and Type comparisons may still return false. <see cref="P:NationalInstruments.DataInfrastructure.Trait.Scope"/></remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected virtual bool HasSameLocalStructure(Trait other)
        {
            return true;
        }

        /// <summary>
        /// A user readable representation of the structure.
        /// </summary>
        /// <remarks>This user readable representation is included as part of the trait's <see cref="object.ToString()"/> implementation.</remarks>
        internal virtual String NominalStructure { get { return GetType().Name; } }
        #endregion

        #region Utilities

        /// <summary>
        /// Determines whether the local values of this trait equal those of another trait, ignoring structure.
        /// </summary>
        /// <param name="other">The trait to compare with.</param>
        /// <returns><c>true</c> if the local values are equal, otherwise <c>false</c>.</returns>
        internal bool EqualIgnoringStructure(Trait other)
        {
            return LocalEquals(other);
        }

        /// <inheritdoc cref="Trait.Slice"/>
        /// <param name="slicedTrait">The resultant sliced <see cref="Trait"/>.</param>
        /// <returns><c>true</c> if the slice was successful, otherwise <c>false</c>.</returns>
        internal bool TrySlice(TraitScope scope, int offset, bool preserveGlobalTraits, out Trait slicedTrait)
        {
            slicedTrait = Slice(scope, offset, preserveGlobalTraits);
            return slicedTrait != null;
        }

        private static bool ScopesHaveSameStructure(TraitScope scope, TraitScope otherScope)
        {
            if (scope.Equals(otherScope))
                return true;

            return scope.IsGlobalScope && otherScope.IsGlobalScope;
        }

        #region Fun, Abstracts

        /// <inheritdoc cref="Trait.Slice"/>
        /// <remarks>Implementors are expected to validate the validity of this slice, but they do not need to 
        /// implement the boolean logic present in the public version of this function, e.g. skipping when 
        /// there is zero overlap. This method may return <see langword="null"/> if part of the trait needs 
        /// to be excluded from the trait's new scope.</remarks>
        protected abstract Trait SliceCore(TraitScope newScope, int offset);

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="System.Object"/>.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>true if the specified <see cref="System.Object"/> is equal to the current <see cref="System.Object"/>; otherwise, false.</returns>
        protected abstract bool LocalEquals(Trait other);

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        protected abstract int GetLocalHashCode();
        #endregion
        #endregion 

        #region IConvertible Members

        /// <summary>
        /// The string representation
        /// </summary>
        /// <returns>The string representation</returns>
        public override string ToString()
        {
            return "{0} {1}".FormatWithCurrentCulture(Scope, GetType().GetDisplayName());
        }
        #endregion

        #region IEquatable implementation

        /// <summary>
        /// Determines if the two are equal
        /// </summary>
        /// <param name="other">the object to be compared against</param>
        /// <returns>true if the two are equal</returns>
        public bool Equals(Trait other)
        {
            // The exact type check lets LocalEquals implementations assume other is their own
            // type.
            return (!ReferenceEquals(other, null)) &&
                   (GetType() == other.GetType()) &&
                   (EqualityComparer<TraitScope>.Default.Equals(Scope, other.Scope)) &&
                   (LocalEquals(other));
        }

        /// <summary>
        /// Determines if the two objects are equal
        /// <see cref="IEquatable{T}"/>
        /// </summary>
        /// <param name="left">left of the == operator</param>
        /// <param name="right">right side of the == operator</param>
        /// <returns>true if the two are equal</returns>
        public static bool operator ==(Trait left, Trait right)
        {
            // EqualityComparer.Default handles nulls first, so LocalEquals never sees a null.
            return EqualityComparer<Trait>.Default.Equals(left, right);
        }

        /// <summary>
        /// Determines if the two objects are inequal
        /// </summary>
        /// <param name="left">left of the != operator</param>
        /// <param name="right">right side of the != operator</param>
        /// <returns>true if the two are inequal</returns>
        public static bool operator !=(Trait left, Trait right)
        {
            return !EqualityComparer<Trait>.Default.Equals(left, right);
        }

        /// <summary>
        /// Determines if the two are equal
        /// <see cref="IEquatable{T}"/>
        /// </summary>
        /// <param name="obj">the object to be compared against</param>
        /// <returns>true if the two are equal</returns>
        public sealed override Boolean Equals(Object obj)
        {
            return Equals(obj as Trait);
        }
        #endregion

        #region IHashable Members

        /// <summary>
        /// Override to determine the hashcode, required to be implemented since equals was overloaded
        /// </summary>
        /// <returns>the hash code of the object</returns>
        public sealed override int GetHashCode()
        {
            // GetHashCode is sealed, so subclasses supply only GetLocalHashCode. That value must
            // agree with LocalEquals.
            int hash = EqualityComparer<TraitScope>.Default.GetHashCode(Scope);
            // + binds tighter than ^, so this is (hash * 33) ^ local. For example, a scope hash of
            // 1 and a local hash of 2 give 35.
            hash = (hash << 5) + hash ^ GetLocalHashCode();
            return hash;
        }
        #endregion
    }
}
