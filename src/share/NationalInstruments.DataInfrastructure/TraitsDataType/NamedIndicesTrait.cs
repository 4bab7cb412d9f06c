using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.DataInfrastructure.Primitives;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
	/// <summary>
	/// A trait that associates a named set of indices with data.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Named indices traits differ from general indices traits in that they are uniquely identified
	/// by a name, and there can only be a single instance of a named indices trait for a given
	/// scope.
	/// </para>
	/// <para>
	/// Named indices traits can be used to store multiple corresponding indices in a single scope.
	/// During slicing, all of the named indices are sliced for the range of the child, so the indices
	/// can be individually compared to each other and to the actual data in that range.
	/// </para>
	/// </remarks>
	[SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible",
		Justification = NICommon.CoreContract)]
	[Serializable]
	public sealed class NamedIndicesTrait : IndicesTrait
	{
		#region Named Indices

		/// <summary>
		/// Logs the lists of invalid sample locations.
		/// </summary>
		public const string InvalidSamples = "Invalid Samples";

		/// <summary>
		/// Logs the locations where data is repeated due to a decrease in the sample rate.
		/// </summary>
		public const string JoinLocations = "Join Locations";

		/// <summary>
		/// Logs the locations where data is removed due to a reduction in the filling of data during
		/// an increased sample rate condition.
		/// </summary>
		public const string RemoveLocations = "Remove Locations";

		/// <summary>
		/// Logs the visible indices.
		/// </summary>
		public const string VisibleIndices = "Visible Indices";

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedIndicesTrait"/> class.
		/// </summary>
		/// <param name="scope">The scope.</param>
		/// <param name="name">The name.</param>
		/// <param name="indices">The indices.</param>
		public NamedIndicesTrait(TraitScope scope, string name, IEnumerable<int> indices)
			: base(scope)
		{
			// Assign and validate
			name.GuardParam("name").NotNull().NotEmpty();
			_name = name;
			_indexSet = ValidateIndexSet(scope, "indices", indices);

			// set after being validated
			_nominalStructure = base.NominalStructure + ':' + name;

			// Hash code: blend name with index set.
			int nameHash = StringComparer.OrdinalIgnoreCase.GetHashCode(_name);
			_hash = nameHash ^ _indexSet.GetHashCode();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedIndicesTrait"/> class.
		/// </summary>
		/// <param name="scope">The scope.</param>
		/// <param name="name">The name.</param>
		/// <param name="indices">The indices.</param>
		public NamedIndicesTrait(TraitScope scope, string name, IndexSet indices)
			: this(scope, name, (indices == null) ? null : indices.Values)
		{
		}

		/// <summary>
		/// Gets the name instance associated with this set of indices instance.
		/// </summary>
		/// <value>Name instance associated with this set of indices instance.</value>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Gets the index set.
		/// </summary>
		/// <value>Index set.</value>
		public IndexSet IndexSet
		{
			get { return _indexSet; }
		}

		/// <summary>
		/// Gets the indices.
		/// </summary>
		/// <value>Indices.</value>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use IndexSet to access the index values associated with the buffer.")]
		[SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Part of obsolete path.")]
		public IEnumerable<int> Indices
		{
			get { return _indexSet.Values; }
		}

		/// <summary>
		/// Gets an object that is unique to this type of trait and the set of data that is
		/// contained within the trait.
		/// </summary>
		/// <value>Structure identifier.</value>
		internal override string NominalStructure
		{
			get { return _nominalStructure; }
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			return @"{0} {1}: {2}".FormatWithCurrentCulture(Scope, _name, _indexSet.ValueCount);
		}

		#region Traits Helper Methods

		/// <summary>
		/// Gets all of the index sets with the specified name.
		/// </summary>
		/// <param name="traits">The traits.</param>
		/// <param name="name">The name.</param>
		/// <returns>Union of all of the indices with the specified name.</returns>
		public static IndexSet GetAllSets(TraitSet traits, string name)
		{
			traits.GuardParam("traits").NotNull();
			return GetAllSets(traits.GetTraits<NamedIndicesTrait>(), name);
		}

		/// <summary>
		/// Gets all of the index sets with the specified name.
		/// </summary>
		/// <param name="traits">The traits.</param>
		/// <param name="name">The name.</param>
		/// <returns>Union of all of the indices with the specified name.</returns>
		public static IndexSet GetAllSets(IEnumerable<Trait> traits, string name)
		{
			traits.GuardParam("traits").NotNull();
			return GetAllSets(traits.OfType<NamedIndicesTrait>(), name);
		}

		/// <summary>
		/// Gets all of the indices with the specified name.
		/// </summary>
		/// <param name="traits">The traits.</param>
		/// <param name="name">The name.</param>
		/// <returns>All of the indices with the specified name.</returns>
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Matches other GetAll(Traits) methods.")]
		public static IList<int> GetAllIndices(TraitSet traits, string name)
		{
			return GetAllSets(traits, name).ToList();
		}

		/// <summary>
		/// Gets all of the indices with the specified name.
		/// </summary>
		/// <param name="traits">The traits.</param>
		/// <param name="name">The name.</param>
		/// <returns>All of the indices with the specified name.</returns>
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Matches other GetAll(Traits) methods.")]
		public static IList<int> GetAllIndices(IEnumerable<Trait> traits, string name)
		{
			return GetAllSets(traits, name).ToList();
		}

		static IndexSet GetAllSets(IEnumerable<NamedIndicesTrait> traits, string name)
		{
			name.GuardParam("name").NotNull().NotEmpty();
			var allTraitsWithName = traits.Where(trait => StringComparer.OrdinalIgnoreCase.Equals(name, trait.Name));

			// group them all together
			return IndexSet.Union(allTraitsWithName.Select(trait => trait.IndexSet));
		}

		#endregion

		#region Standard Trait Implementations

		/// <inheritdoc />
		protected override bool LocalEquals(Trait other)
		{
			var otherTrait = other.AssertType<NamedIndicesTrait>();
			var res = StringComparer.OrdinalIgnoreCase.Equals(_name, otherTrait._name) &&
				_hash.Equals(otherTrait._hash) &&
				_indexSet.Equals(otherTrait._indexSet);
			return res;
		}

		/// <inheritdoc />
		protected override int GetLocalHashCode()
		{
			return _hash;
		}

		/// <inheritdoc />
		protected override bool HasSameLocalStructure(Trait other)
		{
			var otherTrait = other.AssertType<NamedIndicesTrait>();
			return base.HasSameLocalStructure(other) && StringComparer.OrdinalIgnoreCase.Equals(_name, otherTrait._name);
		}

		/// <inheritdoc />
		protected override Trait SliceCore(TraitScope newScope, int offset)
		{
			var childSet = _indexSet.ToScope(newScope, offset);
			return (childSet.IsEmpty) ? null : new NamedIndicesTrait(newScope, _name, childSet);
		}

		readonly string _name;
		readonly IndexSet _indexSet;
		readonly string _nominalStructure;
		readonly int _hash;
		#endregion

	}
}
