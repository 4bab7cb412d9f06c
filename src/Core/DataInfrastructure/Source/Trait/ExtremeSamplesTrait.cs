using System;
using System.Collections.Generic;
using System.ComponentModel;
using NationalInstruments.Restricted;
using System.Diagnostics.CodeAnalysis;
using NationalInstruments.DataInfrastructure.Primitives;

namespace NationalInstruments.DataInfrastructure
{
	/// <summary>
	/// Identifies the location of the smallest and largest finite values in a buffer.
	/// </summary>
	[TraitFactory(typeof (ExtremeSamplesTraitFactory))]
	[Serializable]
	public sealed class ExtremeSamplesTrait : IndicesTrait
	{
		/// <summary>
		/// Defines an immutable empty ExtremeSamplesTrait instance.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1825:AvoidZeroLengthArrayAllocations", Justification = "This is for generic traits not the ExtremeSamples trait.  This doesn't perform a generic trait allocation, and is fairly cheap all in all.")]
		public static readonly ExtremeSamplesTrait Empty = new ExtremeSamplesTrait(
			IndexSet.Empty,
			IndexSet.Empty,
			new TraitScope(0));

		private readonly IndexSet _minimumIndexSet;
		private readonly IndexSet _maximumIndexSet;
		private readonly int _hash;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtremeSamplesTrait"/> class.
		/// </summary>
		/// <param name="scope">Defines the scope of the trait.</param>
		/// <param name="minimumIndices">Specifies the index of the minimum values in the buffer.</param>
		/// <param name="maximumIndices">Specifies the index of the maximum values in the buffer.</param>
		public ExtremeSamplesTrait(TraitScope scope, IEnumerable<int> minimumIndices, IEnumerable<int> maximumIndices)
			: this(
				ValidateIndexSet(scope, nameof(minimumIndices), minimumIndices),
				ValidateIndexSet(scope, nameof(maximumIndices), maximumIndices),
				scope)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtremeSamplesTrait"/> class.
		/// </summary>
		/// <param name="scope">Defines the scope of the trait.</param>
		/// <param name="minimumIndices">Specifies the index of the minimum values in the buffer.</param>
		/// <param name="maximumIndices">Specifies the index of the maximum values in the buffer.</param>
		public ExtremeSamplesTrait(TraitScope scope, IndexSet minimumIndices, IndexSet maximumIndices)
			: this(
				ValidateIndexSet(scope, nameof(minimumIndices), minimumIndices == null ? null : minimumIndices.Values),
				ValidateIndexSet(scope, nameof(maximumIndices), maximumIndices == null ? null : maximumIndices.Values),
				scope)
		{
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Analyzer is confused by constructor calling another public constructor")]
		private ExtremeSamplesTrait(IndexSet minimumIndices, IndexSet maximumIndices, TraitScope scope)
			: base(scope)
		{
			// This constructor does no validation. The public constructors validate first, and
			// Empty calls it directly with empty sets and a zero scope.
			_minimumIndexSet = minimumIndices;
			_maximumIndexSet = maximumIndices;

			int minHash = _minimumIndexSet.GetHashCode();
			int maxHash = _maximumIndexSet.GetHashCode();
			// Computes minHash * 33 ^ maxHash, e.g. minHash 2 and maxHash 5 give 66 ^ 5 = 71.
			// Swapping the minimum and maximum sets changes the hash.
			_hash = (((minHash << 5) + minHash) ^ maxHash);
		}

		/// <summary>
		/// Index of all of the minimum values.
		/// </summary>
		public IndexSet MinimumIndexSet
		{
			get { return _minimumIndexSet; }
		}

		/// <summary>
		/// Index of all of the maximum values.
		/// </summary>
		public IndexSet MaximumIndexSet
		{
			get { return _maximumIndexSet; }
		}

		/// <summary>
		/// Specifies the index of the minimum values in the buffer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use MinimumIndexSet to access the indices of the smallest finite samples in the associated buffer.")]
		public IEnumerable<int> MinimumIndices
		{
			get { return _minimumIndexSet.Values; }
		}

		/// <summary>
		/// Specifies the index of the maximum values in the buffer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use MaximumIndexSet to access the indices of the largest finite samples in the associated buffer.")]
		public IEnumerable<int> MaximumIndices
		{
			get { return _maximumIndexSet.Values; }
		}

		/// <inheritdoc/>
		protected override bool LocalEquals(Trait other)
		{
			ExtremeSamplesTrait cds = Validation.AssertType<ExtremeSamplesTrait>(other);
			// The cached hash is a cheap early reject. Equal hashes still require comparing both
			// sets.
			if (!_hash.Equals(cds._hash))
			{
				return false;
			}

			return _minimumIndexSet.Equals(cds._minimumIndexSet)
			    && _maximumIndexSet.Equals(cds._maximumIndexSet);
		}

		/// <inheritdoc/>
		protected override Int32 GetLocalHashCode()
		{
			return _hash;
		}

		/// <inheritdoc/>
		protected override Trait SliceCore(TraitScope newScope, int offset)
		{
			IndexSet minimum = _minimumIndexSet;
			IndexSet maximum = _maximumIndexSet;

			// If either set is empty in the new scope, the trait is dropped. Short-circuiting
			// skips slicing the maximum once the minimum comes out empty.
			if (!(Slice(ref minimum, newScope, offset) && Slice(ref maximum, newScope, offset)))
			{
				return null;
			}

			// This goes through the public constructor, so the sliced sets are validated against
			// newScope again.
			return new ExtremeSamplesTrait(newScope, minimum, maximum);
		}

		private static bool Slice(ref IndexSet val, TraitScope newScope, int offset)
		{
			// val is overwritten with the result of ToScope, so the caller's variable changes even
			// when false is returned.
			val = val.ToScope(newScope, offset);
			return !val.IsEmpty;
		}
	}
}
