using System;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
	/// <summary>
	/// Indicates whether the data in a buffer is monotonic.
	/// </summary>
	[Serializable]
	public sealed class MonotonicityTrait : Trait
	{
		/// <summary>
		/// Gets a static monotonicity trait instance that indicates the buffer of data is
		/// monotonically increasing.
		/// </summary>
		public static MonotonicityTrait StreamIncreasing
		{
			get { return GetStaticTrait(Monotonicity.Increasing); }
		}

		/// <summary>
		/// Gets a static monotonicity trait instance that indicates the buffer of data is
		/// monotonically decreasing.
		/// </summary>
		public static MonotonicityTrait StreamDecreasing
		{
			get { return GetStaticTrait(Monotonicity.Decreasing); }
		}

		/// <summary>
		/// Gets a static monotonicity trait instance that indicates the buffer of data is
		/// monotonically increasing and the elements are monotonically increasing.
		/// </summary>
		public static MonotonicityTrait StreamIncreasingSequence
		{
			get { return GetStaticTrait(Monotonicity.Increasing, true); }
		}

		/// <summary>
		/// Gets a static monotonicity trait instance that indicates the buffer of data is
		/// monotonically decreasing and the elements are monotonically increasing.
		/// </summary>
		public static MonotonicityTrait StreamDecreasingSequence
		{
			get { return GetStaticTrait(Monotonicity.Decreasing, true); }
		}

		/// <summary>
		/// Gets a static monotonicity trait instance that indicates the buffer of data is
		/// not monotonic.
		/// </summary>
		public static MonotonicityTrait StreamNonMonotonic
		{
			get { return GetStaticTrait(Monotonicity.NonMonotonic); }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is monotonic.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is monotonic; otherwise, <c>false</c>.
		/// </value>
		public bool IsMonotonic
		{
			get { return Monotonicity != Monotonicity.NonMonotonic; }
		}

		/// <summary>
		/// Gets the monotonicity from the specified traits.
		/// </summary>
		/// <param name="traits">The traits.</param>
		/// <returns>Monotonicity trait.</returns>
		public static Monotonicity GetMonotonicity(TraitSet traits)
		{
			bool ignored;
			return GetMonotonicity(traits, out ignored);
		}

		/// <summary>
		/// Gets the monotonicity from the specified traits.
		/// </summary>
		/// <param name="traits">The traits.</param>
		/// <param name="isSequence">
		/// If no monotonicity trait is found, <see langword="false"/> is assigned to this output
		/// parameter; otherwise, the value of the <see cref="IsSequence"/> property is assigned.
		/// </param>
		/// <returns>
		/// Monotonicity trait. If there is no monotonicity trait in the traits,
		/// <see cref="Monotonicity.NonMonotonic"/> value is returned.
		/// </returns>
		/// <remarks>
		/// If multiple monotonicity traits exist, this method returns the value from the first value
		/// found. The goal of the algorithm is to allow traits to bubble outward, so the monotonicity
		/// trait that matches the set of data the most closely will be returned first.
		/// </remarks>
		public static Monotonicity GetMonotonicity(TraitSet traits, out bool isSequence)
		{
			traits.GuardParam("traits").NotNull();
			var query = new TraitQueryOptions
			{
				TraitType = typeof(MonotonicityTrait),
				Scope = TraitScope.BufferScope,
				ScopeComparison = ScopeComparison.ContainedBy
			};

			// take the closest trait
			foreach (MonotonicityTrait trait in traits.GetTraits(query))
			{
				isSequence = trait.IsSequence;
				return trait.Monotonicity;
			}

			isSequence = false;
			return Monotonicity.NonMonotonic;
		}

		/// <summary>
		/// Gets the trait for the specified scope.
		/// </summary>
		/// <param name="scope">The scope.</param>
		/// <param name="monotonicity">The monotonicity.</param>
		/// <returns>Instance of a trait.</returns>
		public static MonotonicityTrait GetTrait(TraitScope scope, Monotonicity monotonicity)
		{
			return GetTrait(scope, monotonicity, false);
		}

		/// <summary>
		/// Gets the trait for the specified scope.
		/// </summary>
		/// <param name="scope">The scope.</param>
		/// <param name="monotonicity">The monotonicity.</param>
		/// <param name="isSequence">if set to <see langword="true" /> [is sequence].</param>
		/// <returns>Instance of a trait.</returns>
		public static MonotonicityTrait GetTrait(TraitScope scope, Monotonicity monotonicity, bool isSequence)
		{
			scope.GuardParam("scope").NotEmpty();
			monotonicity.GuardParam("monotonicity").EnumIsDefined().Satisfies((int)monotonicity != 0 || !isSequence, "Cannot have a sequence that is non-monotonic");

			return (scope.IsStreamScope) ? GetStaticTrait(monotonicity, isSequence) : new MonotonicityTrait(scope, monotonicity, isSequence);
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			string monotonic = IsMonotonic ? "Monotonic" : "";
			string sequence = IsSequence ? " Sequence" : "";
			return @"{0} {1}{2}{3}".FormatWithCurrentCulture(Scope, monotonic, Monotonicity, sequence);
		}

		/// <inheritdoc />
		protected override Trait SliceCore(TraitScope newScope, int offset)
		{
			return (!newScope.IsEmptyScope) ? GetTrait(newScope, Monotonicity, IsSequence) : null;
		}

		/// <inheritdoc />
		protected override bool LocalEquals(Trait other)
		{
			var otherTrait = other.AssertType<MonotonicityTrait>();
			return Monotonicity == otherTrait.Monotonicity && IsSequence == otherTrait.IsSequence;
		}

		/// <inheritdoc />
		protected override int GetLocalHashCode()
		{
			return Monotonicity.GetHashCode();
		}

		static MonotonicityTrait GetStaticTrait(Monotonicity monotonicity, bool isSequence = false)
		{
			int index = (int)monotonicity * 2 + (isSequence ? 1 : 0);
			if (StreamTraits[index] == null)
			{
				StreamTraits[index] = new MonotonicityTrait(TraitScope.StreamScope, monotonicity, isSequence);
			}
			return StreamTraits[index];
		}

		private MonotonicityTrait(TraitScope scope, Monotonicity monotonicity, bool isSequence)
			: base(scope)
		{
			monotonicity.GuardParam("monotonicity").EnumIsDefined();
			Monotonicity = monotonicity;
			IsSequence = isSequence;
		}

		private static readonly MonotonicityTrait[] StreamTraits = new MonotonicityTrait[6];

		/// <summary>
		/// Gets the monotonicity of the data.
		/// </summary>
		/// <value>Monotonicity.</value>
		public Monotonicity Monotonicity { get; }

		/// <summary>
		/// Gets a value indicating whether the elements are monotonic.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the elements are monotonic;
		/// otherwise, <see langword="false"/>.
		/// </value>
		public bool IsSequence { get; }
	}
}
