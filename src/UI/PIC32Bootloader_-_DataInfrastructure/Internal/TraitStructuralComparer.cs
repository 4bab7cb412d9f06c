/*
 * Orders traits through three shared instances: by scope, by case-insensitive nominal structure,
 * or by both with scope first. Nulls sort before any trait. StableSort wraps each trait with its
 * original index, so traits the chosen comparer treats as equal keep their relative order, which
 * Array.Sort alone does not guarantee.
 */
using System;
using System.Collections.Generic;

namespace NationalInstruments.DataInfrastructure.Internal
{
    internal sealed class TraitStructuralComparer : IComparer<Trait>, IComparer<TraitStructuralComparer.IndexedTrait>
    {
        private readonly bool _usesScope;
        private readonly bool _usesNominalStructure;

        public static readonly TraitStructuralComparer ByName = new TraitStructuralComparer(false, true);
        public static readonly TraitStructuralComparer ByScope = new TraitStructuralComparer(true, false);
        public static readonly TraitStructuralComparer ByScopeAndName = new TraitStructuralComparer(true, true);
        
        private TraitStructuralComparer(bool usesScope, bool usesNominalStructure)
        {
            _usesScope = usesScope;
            _usesNominalStructure = usesNominalStructure;
        }

        public bool UsesScope
        {
            get { return _usesScope; }
        }

        public bool UsesNominalStructure
        {
            get { return _usesNominalStructure; }
        }
        
        public bool EqualNominalStructure(Trait x, Trait y)
        {
            return (Compare(x, y) == 0);
        }

        public int Compare(Trait x, Trait y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            if (ReferenceEquals(x, null))
            {
                return -1;
            }
            if (ReferenceEquals(y, null))
            {
                return 1;
            }

            // When scope is used, a scope difference decides and the name is consulted only on a
            // tie. ByScope never looks at the name, so traits that differ only in name compare
            // equal.
            int result = _usesScope ? x.Scope.CompareTo(y.Scope) : 0;
            if (_usesNominalStructure && (result == 0))
            {
                result = String.Compare(x.NominalStructure, y.NominalStructure, StringComparison.OrdinalIgnoreCase);
            }
            return result;
        }

        int IComparer<IndexedTrait>.Compare(IndexedTrait x, IndexedTrait y)
        {
            int result = Compare(x.Trait, y.Trait);
            if (result == 0)
            {
                // Falling back to the original index makes no two entries equal, which is what
                // turns the unstable sort into a stable one.
                result = x.Index.CompareTo(y.Index);
            }
            return result;
        }

        public void StableSort(Trait[] traits, int startIndex, int length)
        {
            if (length <= 1)
            {
                return;
            }

            // Sized to startIndex + length so positions line up with traits; slots before
            // startIndex stay default and are never sorted. Example with ByName: "b", "a", "A"
            // sorts to "a", "A", "b", because "a" and "A" tie and index 1 precedes index 2.
            var indexedTraits = new IndexedTrait[startIndex + length];
            for (int i = startIndex; i < indexedTraits.Length; i++)
            {
                indexedTraits[i] = new IndexedTrait(i, traits[i]);
            }
            // The keys are sorted, and traits receives the same permutation over the range.
            Array.Sort(indexedTraits, traits, startIndex, length, this);
        }

        private struct IndexedTrait // Internal type for sorting.
        {
            public readonly Trait Trait;
            public readonly int Index;

            public IndexedTrait(int index, Trait trait)
            {
                Index = index;
                Trait = trait;
            }

            public override string ToString()
            {
                return Index + ": " + (Trait ?? (object)"<null>");
            }
        }
    }
}
