using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// <see cref="TraitGroup"/> is a composite <see cref="Trait"/> used to group together unrelated 
    /// traits together.
    /// </summary>
    [Serializable]
    public sealed class TraitGroup : Trait
    {
        private readonly ReadOnlyCollection<Trait> _traits;
        private readonly int _hash;

        /// <summary>
        /// Constructs a <see cref="TraitGroup"/>
        /// </summary>
        /// <param name="traits">zero or more traits to group</param>
        public TraitGroup(params Trait[] traits)
            : base(TraitScope.BufferScope)
        {
            traits.GuardParam("traits").NotNull().NoNullElements();

            Trait[] clone = new Trait[traits.Length];
            traits.CopyTo(clone, 0);
            _traits = new ReadOnlyCollection<Trait>(clone);

            foreach (Trait trait in clone)
            {
                _hash = (_hash << 5) + _hash ^ trait.GetHashCode();
            }
        }

        /// <summary>
        /// Readonly collection of traits
        /// </summary>
        public ReadOnlyCollection<Trait> Traits
        {
            get { return _traits; }
        }

        /// <summary>
        /// Checks if a trait combination contains target.
        /// </summary>
        /// <param name="trait">The combined trait.</param>
        /// <param name="target">Target to be checked for existence in trait.</param>
        /// <returns>True if the trait contains the target (either at the top level or within a group,
        /// false otherwise.</returns>
        public static bool Contains(Trait trait, Trait target)
        {
            target.GuardParam("target").NotNull();
            return Contains(trait, (t) => target.Equals(t));
        }

        private static bool Contains(Trait trait, Predicate<Trait> condition)
        {
            if (condition(trait))
            {
                return true;
            }
            else
            {
                TraitGroup scopedTrait = trait as TraitGroup;
                if (scopedTrait != null)
                {
                    return scopedTrait.Traits.Any(t => Contains(t, condition));
                }
            }
            return false;
        }

        /// <summary>
        /// Returns string with type name and number of traits in the collection
        /// </summary>
        public override string ToString()
        {
            return "{0}: Count={1}".FormatWithCurrentCulture(
                this.GetType().GetDisplayName(),
                _traits.Count);
        }

        /// <summary>
        /// Slice with a specific scope and offset
        /// </summary>
        protected override Trait SliceCore(TraitScope newScope, int offset)
        {
            return null;
        }

        /// <summary>
        /// checks if the rest of the trait collection equals
        /// </summary>
        protected override bool LocalEquals(Trait other)
        {
            TraitGroup compareTrait = other.AssertType<TraitGroup>();

            if (_hash.Equals(compareTrait._hash))
            {
                return _traits.SequenceEqual(compareTrait._traits);
            }

            return false;
        }

        /// <summary>
        /// Gets the hash of the trait
        /// </summary>
        protected override int GetLocalHashCode()
        {
            return _hash;
        }
    }
}
