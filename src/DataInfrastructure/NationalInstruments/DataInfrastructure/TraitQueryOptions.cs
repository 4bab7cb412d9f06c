using System;
using System.Collections.Generic;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// Specifies a filter criteria for trait queries.
    /// </summary>
	[Serializable]
	public sealed class TraitQueryOptions
	{
        /// <summary>
        /// Specifies the trait type to query.
        /// </summary>
        public Type TraitType
        {
            get
            {
                return m_traitType;
            }
            set
            {
                // Null, or a type not deriving from Trait, throws, so TraitType always names Trait
                // or a subclass.
                value.GuardParam("value").NotNull().Satisfies(typeof(Trait).IsAssignableFrom(value),
                    "Type must derive from Trait base class.");
                if (!EqualityComparer<Type>.Default.Equals(m_traitType, value))
                {
                    m_traitType = value;
                }
            }
        }
        /// <summary>
        /// Defaults: the Trait base type, which matches any trait, StreamScope, the Contains
        /// comparison, and no trait creation.
        /// </summary>
        Type m_traitType = typeof(Trait);

        /// <summary>
        /// Specifies the trait's scope of applicability to be used in queries.
        /// </summary>
        public TraitScope Scope
        {
            get
            {
                return m_traitScope;
            }
            set
            {
                if (!EqualityComparer<TraitScope>.Default.Equals(m_traitScope, value))
                {
                    m_traitScope = value;
                }
            }
        }
        TraitScope m_traitScope = TraitScope.StreamScope;

        /// <summary>
        /// Specifies the type of scope comparison to perform when matching traits for the query.
        /// <seealso cref="TraitDescriptor.Matches"/>.
        /// </summary>
        public ScopeComparison ScopeComparison
        { 
            get
            { 
                return m_scopeComparison;
            }
            set
            {
                // Undefined enum values throw, so ScopeComparison only holds values defined by the
                // enum.
                value.GuardParam("value").EnumIsDefined();
                if (!EqualityComparer<ScopeComparison>.Default.Equals(m_scopeComparison, value))
                {
                    m_scopeComparison = value;
                }
            }
        }
        ScopeComparison m_scopeComparison = ScopeComparison.Contains;

        /// <summary>
        /// Specifies whether or not a new trait should be created if one could not be found.
        /// </summary>
        public bool CreateMissingTraits { get; set; }

        /// <summary>
        /// Creates a new TraitQueryOptions object for finding a single trait that is contained by the specified trait scope.
        /// </summary>
        /// <typeparam name="TTrait">Specifies the trait type to search for.</typeparam>
        /// <param name="scope">Specifies the primary trait scope.</param>
        /// <returns>A TraitQueryOptions that can be passed to the Query method of a TraitCollection.</returns>
		public static TraitQueryOptions FindTrait<TTrait>(TraitScope scope)
			where TTrait : Trait
		{
			var traitQuery = new TraitQueryOptions();
            traitQuery.TraitType = typeof(TTrait);
            traitQuery.Scope = scope;
            // Equals limits the match to a single trait at exactly this scope.
            traitQuery.ScopeComparison = ScopeComparison.Equals;
			return traitQuery;
		}

        /// <summary>
        /// Creates a new TraitQueryOptions object for finding all traits that overlap the specified trait scope.
        /// </summary>
        /// <typeparam name="TTrait">Specifies the trait type to search for.</typeparam>
        /// <param name="scope">Specifies the primary trait scope.</param>
        /// <returns>A TraitQueryOptions that can be passed to the Query method of a TraitCollection.</returns>
        public static TraitQueryOptions FindTraits<TTrait>(TraitScope scope)
            where TTrait : Trait
        {
            var traitQuery = new TraitQueryOptions();
            traitQuery.TraitType = typeof(TTrait);
            traitQuery.Scope = scope;
            // Contains returns every trait under the scope, not just one.
            traitQuery.ScopeComparison = ScopeComparison.Contains;
            return traitQuery;
        }

        /// <summary>
        /// Creates a new TraitQueryOptions object for locating or creating a single trait that is contained by specified scope.
        /// </summary>
        /// <typeparam name="TTrait">Specifies the trait type to search for.</typeparam>
        /// <returns>A TraitQueryOptions that can be passed to the Query method of a TraitCollection.</returns>
        public static TraitQueryOptions CreateTrait<TTrait>()
            where TTrait : Trait
        {
            var traitQuery = new TraitQueryOptions();
            traitQuery.TraitType = typeof(TTrait);
            // CreateTrait always targets BufferScope with Equals and turns on creation of a
            // missing trait.
            traitQuery.Scope = TraitScope.BufferScope;
            traitQuery.ScopeComparison = ScopeComparison.Equals;
            traitQuery.CreateMissingTraits = true;
            return traitQuery;
        }

        /// <summary>
        /// Gets a formatted string describing this query.
        /// </summary>
        /// <returns>A formatted string describing this query.</returns>
        public override string ToString()
        {
            string qualifier = CreateMissingTraits ? " or create" : "";
            // The Trait base type means any trait and reads as "all traits" once the format adds
            // the "s".
            string type      = TraitType == typeof (Trait) ? "all trait" : TraitType.GetDisplayName();
            string scopeSpec;
            switch (ScopeComparison)
            {
                // Any value outside the listed cases gets the same "at" wording as Equals.
                default:
                case ScopeComparison.Equals      : scopeSpec = "at"         ; break;
                case ScopeComparison.Overlaps    : scopeSpec = "overlapping"; break;
                case ScopeComparison.Contains    : scopeSpec = "under"      ; break;
                case ScopeComparison.ContainedBy : scopeSpec = "containing" ; break;
            }

            // Example: CreateTrait gives "Find or create {type}s at {scope}".
            return "Find{0} {1}s {2} {3}".FormatWithCurrentCulture(qualifier,
                                                                   type,
                                                                   scopeSpec,
                                                                   Scope);
        }
    }
}
