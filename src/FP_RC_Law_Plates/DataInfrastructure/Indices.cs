using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Internal
{
	/// <summary>
	/// Implements a collection of indices. Critically uses the TraitScope ranges <see cref="Scope"/> to store 
	/// minimal information about the collection and implements value merging when necessary.
	/// </summary>
	/// <remarks>
	/// Internally, the cached TraitScope is stored, or, in <see cref="CalculatedScopeImpl"/>, calculated if it was not created consecutively.
	/// The key weakness of this data structure is its inability to preserve the memory savings associated with a TraitScope.
	/// Additionally, the memory of the collection will bloat with more minimal ranges. TraitScopes associated with <see cref="SortedValuesImpl"/> and 
	/// <see cref="SortedRangesImpl"/> won't be calculated until <see cref="Scope"/> is accessed by user code.
	/// Partitions can skip over their own storage for contiguous index merges and  rely on a wrapping instance of <see cref="Indices"/> to prevent merging values.
	/// </remarks>
	[Serializable]
	internal abstract class Indices : IEquatable<Indices>
	{
		/// <summary>
		/// Once true, every Add leaves this instance untouched and returns a copy. While false, Add
		/// may change this instance in place.
		/// </summary>
		private bool _isFinished;
		private TraitScope _scope;

		/// <summary>
		/// Gets an empty instance of <see cref="Indices"/>.
		/// </summary>
		public static readonly Indices Empty = FromScope(default(TraitScope));

		/// <summary>
		/// Gets an instance of <see cref="Indices"/> that applies to all indices in a buffer.
		/// </summary>
		/// <remarks>Load balancing logic for <see cref="DataVector{T}"/> assumes that the <see cref="TraitScope.StartIndex"/> is actually zero.</remarks>
		public static readonly Indices All = FromScope(TraitScope.BufferScope);

		/// <summary>
		/// Returns a new instance of <see cref="Indices"/> implemented with an <see cref="IEnumerable{T}"/> of <see cref="int"/>.
		/// </summary>
		/// <param name="indices">Enumerable collection of integer indices. Expects ordered values, but out-of-sequence values are supported.</param>
		/// <param name="indicesName">Parameter name to expose to callers of this method. Defaults to "indices".</param>
		/// <returns>instance of <see cref="Indices"/> representing the index values of <paramref name="indices"/></returns>
		/// <exception cref="ArgumentNullException"><paramref name="indices"/> is null.</exception>
		public static Indices FromValues(IEnumerable<int> indices, string indicesName = "indices")
		{
			// The shared sentinel maps straight to All without enumerating.
			if (ReferenceEquals(indices, DataInfrastructure.Primitives.IndicesTrait.AllIndicesInScope))
				return All;
			else
			{
				// index is the element's position for the GuardParam report. i is the element's
				// value.
				int index = 0;
				Indices result = Empty;
				foreach (int i in indices)
				{
					if (i < 0)
						indices.GuardParam(indicesName).ElementSatisfies(index, "Index value cannot be negative.");
					result = result.Add(i);
					index++;
				}
				return result.performFinishedAdding();
			}
		}

		public static Indices FromScopes(IEnumerable<TraitScope> scopes)
		{
			return (scopes.Aggregate( Empty,(current, scope) => current.Add(scope))).performFinishedAdding();
		}
		public static Indices FromIndices(IEnumerable<Indices> indices)
		{
			return (indices.Aggregate(Empty, (current, other)=> current.Add(other))).performFinishedAdding();
		}

		/// <summary>
		/// Returns a new instance of <see cref="Indices"/> implemented with a TraitScope.
		/// </summary>
		/// <param name="scope">TraitScope representing a continuous scope of indices.</param>
		/// <returns>instance of <see cref="Indices"/> representing the indices in <paramref name="scope"/></returns>
		public static Indices FromScope(TraitScope scope)
		{
			return (new ScopeImpl(scope)).performFinishedAdding();
		}

		/// <summary>
		/// Returns a new instance of <see cref="Indices"/> implemented with a sorted list of <see cref="Int32"/>.
		/// </summary>
		/// <param name="indices">List of integer indices.</param>
		/// <returns>instance of <see cref="Indices"/> representing the indices of <paramref name="indices"/></returns>
		internal static Indices FromOrderedValues(List<int> indices)
		{
			return (SortedValuesImpl.CreateFromOrderedValues(indices)).performFinishedAdding();
		}

		/// <summary>
		/// Returns a new instance of <see cref="Indices"/> implemented with an evenly spaced pattern of continuous ranges.
		/// </summary>
		/// <param name="startIndex">inclusive start index of ranges in the pattern.</param>
		/// <param name="interval">spacing of indices between the start of each range.</param>
		/// <param name="count">number of ranges in the repeating pattern.</param>
		/// <returns>instance of <see cref="Indices"/> representing the indices of the pattern</returns>
		internal static Indices FromUniformInterval(int startIndex, int interval, int count)
		{
			return (PatternImpl.CreateFromUniformInterval(startIndex, interval, count)).performFinishedAdding();
		}

		/// <summary>
		/// Gets a flag indicating if this instance is definitely immutable.
		/// </summary>
		public bool IsFinished
		{
			get { return _isFinished; }
		}

		/// <summary>
		/// Gets the number of individual indices represented
		/// by this instance.
		/// </summary>
		public abstract int ValueCount { get; }

		/// <summary>
		/// Gets the number of TraitScopes in this instance.
		/// </summary>
		public abstract int RangeCount { get; }

		/// <summary>
		/// Gets the smallest TraitScope encompassing all 
		/// ranges represented by this instance.
		/// </summary>
		public virtual TraitScope Scope
		{
			get
			{
				return _scope;
			}
			protected set
			{
				_scope = value;
			}
		}

		/// <summary>
		/// Checks to see if <paramref name="index"/> exists in this instance.
		/// </summary>
		/// <param name="index">index to validate.</param>
		/// <returns>True, if <paramref name="index"/> is contained within this instance, otherwise false.</returns>
		public abstract bool Contains(int index);

		/// <summary>
		/// Returns a new instance of <see cref="Indices"/> representing the indices in this instance
		/// that also exist in <paramref name="intersection"/>.
		/// </summary>
		/// <param name="intersection">TraitScope to intersect with this instance.</param>
		/// <returns>instance of <see cref="Indices"/> representing the indices that are in this instance the indices that are in <paramref name="intersection"/>.</returns>
		public Indices InScope(TraitScope intersection)
		{
			return InScopeCore(intersection).performFinishedAdding();
		}

		/// <summary>
		/// Performs the work of <see cref="InScope"/>.
		/// </summary>
		/// <param name="intersection">TraitScope to intersect with this instance.</param>
		/// <returns>instance of <see cref="Indices"/> representing the indices of this instance within <paramref name="intersection"/>.</returns>
		protected abstract Indices InScopeCore(TraitScope intersection);

		/// <summary>
		/// Returns a new instance of <see cref="Indices"/> representing the indices in <paramref name="newScope"/>
		/// that also exist in this instance.
		/// </summary>
		/// <param name="newScope">an instance of <see cref="Indices"/> that defines a range that Indices represented by this instance can safely shift into.</param>
		/// <param name="offset">number of indices to add to the indices of this instance</param>
		/// <remarks>
		/// If <paramref name="newScope"/> returns a higher <see cref="WildcardTrait"/>, then <paramref name="offset"/> may shift indices outside the scope of integers.
		/// In this scenario, if <paramref name="offset"/> is negative, as many indices as possible are clipped.
		/// </remarks>
		/// <returns>instance of <see cref="Indices"/> resulting from a shift in indices of this instance represented by <paramref name="offset"/>, filtered by <paramref name="newScope"/>.</returns>
		public Indices ToScope(TraitScope newScope, int offset)
		{
			return ToScopeCore(newScope, offset).performFinishedAdding();
		}

		/// <summary>
		/// Performs the work of <see cref="ToScope"/>.
		/// </summary>
		/// <param name="newScope">TraitScope that filters the shifted indices.</param>
		/// <param name="offset">number of indices to add to the indices of this instance</param>
		/// <returns>instance of <see cref="Indices"/> resulting from the shift, filtered by <paramref name="newScope"/>.</returns>
		protected abstract Indices ToScopeCore(TraitScope newScope, int offset);

		/// <summary>
		/// Returns an <see cref="IEnumerator{T}"/> representing the individual indices in this instance.
		/// </summary>
		/// <returns>an enumerator of individual indices represented in this instance.</returns>
		public IEnumerator<int> GetValuesEnumerator()
		{
			return AsEnumerable().GetEnumerator();
		}

		/// <summary>
		/// Returns an <see cref="IEnumerator{T}"/> representing the ranges of indices represented in this instance.
		/// </summary>
		/// <returns>an enumerator of ranges of indices represented in this instance.</returns>
		public abstract IEnumerator<TraitScope> GetRangesEnumerator();

		/// <summary>
		/// Returns an <see cref="IEnumerable{T}"/> representing the individual indices in this instance.
		/// </summary>
		/// <returns>an enumerator of individual indices represented in this instance.</returns>
		protected abstract IEnumerable<int> AsEnumerable();

		/// <summary>
		/// Returns a list ordered by index representing the individual indices in this instance.
		/// </summary>
		/// <returns>an ordered list of individual indices represented in this instance.</returns>
		/// <remarks>
		/// This method may be called by sorting algorithms. Implement the performance of <see cref="ToList"/> from an enumeration of index ranges, 
		/// rather than attempt to utilize an implementation of this class's aggregate structures.
		/// </remarks>
		public abstract List<int> ToList();

		/// <summary>
		/// Returns a new instance of <see cref="Indices"/> representing the indices in this instance and <paramref name="index"/>.
		/// </summary>
		/// <param name="index">index to add to this instance.</param>
		/// <returns>instance of <see cref="Indices"/> representing the an index of value <paramref name="index"/> in addition to this instance.</returns>
		protected abstract Indices Add(int index);

		/// <summary>
		/// Returns a new instance of <see cref="Indices"/> representing the indices in this instance and <paramref name="scope"/>.
		/// </summary>
		/// <param name="scope">TraitScope to add to this instance.</param>
		/// <returns>instance of <see cref="Indices"/> representing the an index of value <paramref name="scope"/> in addition to this instance.</returns>
		protected abstract Indices Add(TraitScope scope);

		/// <summary>
		/// Returns a new instance of <see cref="Indices"/> representing the indices in this instance and <paramref name="other"/>.
		/// </summary>
		/// <param name="other">Indices to add to this instance.</param>
		/// <returns>instance of <see cref="Indices"/> representing the indices in <paramref name="other"/> in addition to this instance.</returns>
		protected abstract Indices Add(Indices other);

		/// <summary>
		/// Returns a new instance of <see cref="Indices"/> representing the indices of this instance in their most optimal representation.
		/// Expensive to call as it will attempt to perform the most extensive analysis of the state of internal values.
		/// However, subsequent calls will return a copy of the object without analysis.
		/// </summary>
		/// <returns>instance of <see cref="Indices"/> representing the indices of this instance in their most optimal representation.</returns>
		private Indices performFinishedAdding()
		{
			var ret = FinishedAddingCore();
			var scope = ret.Scope;
			// Only instances whose scope has a start index become finished. Clone returns a copy
			// only for finished instances and mutates unfinished ones in place, so the
			// intermediate results built in FromValues, FromScopes and FromIndices grow without
			// copying.
			ret._isFinished = scope.StartIndex != null;
			return ret;
		}

		/// <summary>
		/// Performs the work of <see cref="performFinishedAdding()"/>.
		/// </summary>
		/// <returns>instance of <see cref="Indices"/> representing the indices of this instance in their most optimal representation.</returns>
		protected virtual Indices FinishedAddingCore()
		{
			return this;
		}

		/// <summary>
		/// Performs an equality comparison between this instance of <see cref="Indices"/> and <paramref name="other"/>.
		/// </summary>
		/// <param name="other">instance of Indices to compare to this instance for equality.</param>
		/// <returns>True if this instance is equivalent to <paramref name="other"/> in both structure and order of indices; otherwise, false.</returns>
		protected virtual bool EqualsCore(Indices other)
		{
			return AsEnumerable().SequenceEqual(other.AsEnumerable());
		}

		/// <summary>
		/// Gets a <see cref="String"/> that exposes the number of values in this instance.
		/// </summary>
		/// <returns><see cref="String"/> that exposes the number of values in this instance.</returns>
		public sealed override string ToString()
		{
			// Reading Scope may trigger the lazy scope calculation.
			if (Scope.IsGlobalScope)
				return "All";
			else if (Scope.Length == 0)
				return "Empty";
			else
				return "Count=" + ValueCount;
		}

		/// <summary>
		/// Performs an equality comparison between this instance of <see cref="Indices"/>
		/// and <paramref name="other"/>.
		/// </summary>
		/// <param name="other">instance of <see cref="Indices"/> to compare to this instance.</param>
		/// <returns>True if this instance is equivalent to <paramref name="other"/>; otherwise, false.</returns>
		public bool Equals(Indices other)
		{
			// The scope comparison rejects most unequal pairs before the values are compared.
			return other != null && other.Scope == Scope && EqualsCore(other);
		}

		/// <summary>
		/// Gets a hash code of the trait scope.
		/// </summary>
		/// <returns>Hash code of this instance.</returns>
		public sealed override int GetHashCode()
		{
			// Only the scope is hashed, because equal instances always have equal scopes.
			return Scope.GetHashCode();
		}

		/// <summary>
		/// Performs an equality comparison between this instance of <see cref="Indices"/>
		/// and <paramref name="obj"/>.
		/// </summary>
		/// <param name="obj">instance of <see cref="Object"/>.</param>
		/// <returns>True if this instance is equivalent to <paramref name="obj"/>; otherwise, false.</returns>
		public sealed override bool Equals(object obj)
		{
			return Equals(obj as Indices);
		}

		/// <summary>
		/// Internal implementation of the <see cref="Indices"/> class backed by a single <see cref="TraitScope"/>. 
		/// </summary>
		/// <remarks>
		/// This class provides no special support for merging batches of indices whose ranges are contiguous. Rather it simply ensures that the <see cref="TraitScope"/> 
		/// created using an expensive union operation is cached in this instance.
		/// Use of this class implies a happyeh path end of fragmentation of a range of indices of values.
		/// </remarks>
		[Serializable]
		private sealed class ScopeImpl : Indices
		{
			#region Constructors

			public ScopeImpl(TraitScope scope)
			{
				Scope = scope;
			}

			#endregion

			#region Property Overrides

			public override int ValueCount
			{
				// A scope without a length counts as zero values.
				get { return Scope.Length ?? 0; }
			}

			public override int RangeCount
			{
				get { return Scope.Length == 0 ? 0 : 1; }
			}

			#endregion

			#region Protected Methods

			public override bool Contains(int index)
			{
				return Scope.Contains(index);
			}

			protected override Indices InScopeCore(TraitScope intersection)
			{
				return new ScopeImpl(TraitScope.Intersect(Scope, intersection));
			}

			protected override Indices ToScopeCore(TraitScope newScope, int offset)
			{
				// We don't know if the integer exceeds limitations of newScope, let the other object decide.
				TraitScope scope;
				shiftTraitScope(Scope, offset, out scope);
				var intersection = TraitScope.Intersect(scope, newScope);
				if (!intersection.IsEmptyScope)
					return new ScopeImpl(intersection);
				return Empty;
			}

			protected override Indices Add(int index)
			{
				TraitScope tmp = new TraitScope(index);

				// Adding to an empty scope always yields a new instance, so a shared empty
				// instance is never mutated.
				if (Scope.IsEmptyScope)
					return new ScopeImpl(tmp);

				if (Scope.Contains(index))
					return this;

				int? expectedTotalLength = Scope.Length + 1;

				TraitScope combinedScope = TraitScope.Cover(Scope, tmp);
				// A cover longer than length + 1 means the index is not adjacent, so two separate
				// ranges form a pattern.
				if (combinedScope.Length != expectedTotalLength)
					return PatternImpl.Create(Scope, tmp);

				// A finished instance is copied. An unfinished one grows in place.
				if (_isFinished)
					return new ScopeImpl(combinedScope);

				Scope = combinedScope;
				return this;
			}

			protected override Indices Add(TraitScope scope)
			{
				if (scope.IsEmptyScope || Scope.Contains(scope))
					return this;

				if (Scope.IsEmptyScope || scope.Contains(Scope))
					return new ScopeImpl(scope);

				TraitScope cover = TraitScope.Cover(Scope, scope);
				var coverLength = cover.Length;
				var higherLimit = Scope.Length + scope.Length;
				// A cover no longer than both lengths together means the scopes overlap or touch.
				// Example: [0..4] and [5..7] give 8 = 5 + 3.
				if (coverLength <= higherLimit)
					return new ScopeImpl(cover);

				return PatternImpl.Create(Scope, scope);
			}

			protected override Indices Add(Indices other)
			{
				ScopeImpl t = other as ScopeImpl;
				// A non-scope implementation performs the merge itself.
				return t != null ? Add(t.Scope) : other.Add(this);
			}

			protected override bool EqualsCore(Indices other)
			{
				// Equals has already matched the scopes, so two single-scope instances are equal.
				return other is ScopeImpl ? true : base.EqualsCore(other);
			}

			protected override IEnumerable<int> AsEnumerable()
			{
				int scopeStart = Scope.StartIndex ?? 0;
				int valueCount = ValueCount;
				for (int k = 0; k < valueCount; k++)
				{
					yield return k + scopeStart;
				}
			}

			public override IEnumerator<TraitScope> GetRangesEnumerator()
			{
				if (!Scope.IsEmptyScope)
					yield return Scope;
			}

			public override List<int> ToList()
			{
				return AddToList(new List<int>(ValueCount), Scope);
			}

			#endregion
		}

		/// <summary>
		/// Internal implementation of the <see cref="Indices"/> class backed by an evenly spaced pattern of continuous ranges. 
		/// </summary>
		/// <remarks>
		/// Use of this class implies a stamped pattern of indices.
		/// </remarks>
		[Serializable]
		private sealed class PatternImpl : Indices
		{
			private readonly Int32 _interval;
			private Int32 _gapLength;
			private Int32 _rangeBeginningOverOverlapLength;

			/// <summary>
			/// _interval holds the number of skipped indices between ranges and _gapLength holds
			/// the length of each range, so Interval is their sum (the period).
			/// _rangeBeginningOverOverlapLength is how far the first range starts past its period
			/// boundary. Example: ranges [2..4] and [8..9] give _interval 3, _gapLength 3, offset
			/// 0, Interval 6 and NormalizedStart 2.
			/// </summary>
			private PatternImpl(TraitScope scope, Int32 interval, Int32 gapLength, Int32 rangeOverOverlapAmount)
			{
				Scope = scope;
				_interval = interval;
				_gapLength = gapLength;
				_rangeBeginningOverOverlapLength = rangeOverOverlapAmount;
			}

			public static PatternImpl Create(TraitScope left, TraitScope right)
			{
				if (right.StartIndex < left.StartIndex)
					return Create(right, left);

				TraitScope scope = TraitScope.Cover(left, right);
				int leftLength = left.Length.AssertValue();
				int gapLength = right.StartIndex.AssertValue() - left.StartIndex.AssertValue() - leftLength;
				int maxRangeLength = Math.Max(leftLength, right.Length.AssertValue());
				int rangeBeginningOverOverlapLength = maxRangeLength - leftLength;
				// The arguments fill (scope, interval, gapLength, rangeOverOverlapAmount) in that
				// order, so gapLength becomes _interval and maxRangeLength becomes _gapLength.
				// Example: left [2..3] and right [8..10] give gap 4, range length 3 and offset 1.
				// NormalizedStart is then 1, and the first range 1..3 is trimmed to 2..3.
				return new PatternImpl(scope, gapLength, maxRangeLength, rangeBeginningOverOverlapLength);
			}

			public static Indices CreateFromUniformInterval(int startIndex, int interval, int count)
			{
				int endIndex = startIndex + interval*(count - 1);
				int sectionLength = endIndex - startIndex + 1;
				TraitScope scope = new TraitScope(startIndex, sectionLength);
				// Each range is one index long, followed by interval - 1 skipped indices. Example:
				// start 10, interval 4, count 3 covers [10..18] with values 10, 14 and 18. An
				// interval of 1 has no gaps, so it is a plain scope.
				return interval != 1 ? new PatternImpl(scope, interval - 1, 1, 0) : new ScopeImpl(scope).AssertType<Indices>();
			}

			#region Properties

			/// <summary>
			/// frequency at which the assertion of ranges occur.
			/// </summary>
			private Int32 Interval
			{
				get { return _interval + _gapLength; }
			}

			// start of the range pattern with a gap length of 0.
			private int NormalizedStart
			{
				get { return Scope.StartIndex.AssertValue() - _rangeBeginningOverOverlapLength; }
			}

			// start of the range pattern of the last complete range in the set of ranges comprising this object with a gap length of 0.
			private int LastSectionStart
			{
				get { return NormalizedStart + Interval*(RangeCount - 1); }
			}

			#endregion

			#region Property Overrides

			public override int ValueCount
			{
				// Full ranges times range length, minus the trimmed lead, minus the part of the
				// last full-length section past the scope end. Example: [2..4] and [8..9] give 2*3
				// - 0 - (8+3-1-9) = 5.
				get { return RangeCount * _gapLength - _rangeBeginningOverOverlapLength - (LastSectionStart + _gapLength - 1 - Scope.EndIndex.AssertValue()); }
			}

			public override int RangeCount
			{
				// Adding the leading offset measures from NormalizedStart. Example: a scope of
				// length 8 with offset 0 and period 6 gives 1 + 8/6 = 2 ranges.
				get { return 1 + (Scope.Length.AssertValue() + _rangeBeginningOverOverlapLength) / Interval; }
			}

			#endregion

			#region Public Overrides

			public override bool Contains(int index)
			{
				if (!Scope.Contains(index))
					return false;

				// Scope.Contains has already passed and NormalizedStart is never above the scope
				// start, so the remainder is non-negative. Example: with NormalizedStart 2, period
				// 6 and range length 3, index 9 gives 1 (inside) and index 6 gives 4 (gap).
				int normalizedDelta = (index - NormalizedStart)%Interval;
				return normalizedDelta < _gapLength;
			}

			protected override Indices InScopeCore(TraitScope intersection)
			{
				intersection = TraitScope.Intersect(Scope, intersection);
				if (intersection.IsEmptyScope)
					return Empty;

				int normalizedStart = NormalizedStart;
				int intersectionStart = intersection.StartIndex.AssertValue();

				// shift to the beginning of the containing range.
				int normalizedDelta = (intersectionStart - normalizedStart)%Interval;

				// if the index falls on a gap, shift to beginning of the next containing range.
				if (normalizedDelta >= _gapLength)
				{
					intersectionStart += (_interval - (normalizedDelta - _gapLength));
					normalizedDelta = 0;
				}

				// find intersection start.
				int intersectionStartIndex = intersectionStart;

				// check to see if we end on the beginning of a range.
				if (intersectionStartIndex > intersection.EndIndex)
					return Empty;

				int intersectionEndIndex = intersection.EndIndex.AssertValue();
				int intersectionEndDelta = (intersectionEndIndex - normalizedStart)%Interval;

				// An end that falls in a gap moves back to the last index of the preceding range.
				// Example: end 7 (delta 5) moves back 3 to 4.
				if (intersectionEndDelta >= _gapLength)
				{
					int shiftDelta = (1 + intersectionEndDelta - _gapLength);
					intersectionEndIndex -= shiftDelta;
				}

				var intersectionScope = new TraitScope(intersectionStart, intersectionEndIndex - intersectionStart + 1);
				// A span longer than one range crosses a gap, so it stays a pattern, with the
				// start's position in its range as the new leading offset. Otherwise it is a
				// single range.
				if (intersectionEndIndex - intersectionStart >= _gapLength)
					return new PatternImpl(intersectionScope, _interval, _gapLength, normalizedDelta);

				return new ScopeImpl(intersectionScope).AssertType<Indices>();
			}

			protected override Indices ToScopeCore(TraitScope newScope, int offset)
			{
				// We don't know if the integer exceeds limitations of newScope, let the other object decide.
				TraitScope shiftedScope;
				if (shiftTraitScope(Scope, offset, out shiftedScope) && newScope.Overlaps(shiftedScope))
				{
					int lengthDifference = Scope.Length.AssertValue() - shiftedScope.Length.AssertValue(); // difference between unshifted and shifted scope lengths

					PatternImpl patternImpl;
					// The clip at zero removed less than the remaining length of the first range,
					// so only the leading offset grows.
					if (lengthDifference < _gapLength - _rangeBeginningOverOverlapLength)
					{
						patternImpl = new PatternImpl(shiftedScope, _interval, _gapLength, _rangeBeginningOverOverlapLength + lengthDifference);
					}
					else
					{
						// The clip reached past the first range, so the start is realigned on the
						// period. Any part still below zero is clamped, and the clamped amount
						// becomes the leading offset.
						int unshiftedLocalStart = shiftedScope.StartIndex.AssertValue() - _rangeBeginningOverOverlapLength - (lengthDifference%Interval);
						if (unshiftedLocalStart < 0 && -unshiftedLocalStart >= _gapLength)
							unshiftedLocalStart += Interval;
						int shiftedStart;
						if (unshiftedLocalStart >= 0)
							shiftedStart = 0;
						else
						{
							shiftedStart = -unshiftedLocalStart;
							unshiftedLocalStart = 0;
						}
						int localEnd = shiftedScope.EndIndex.AssertValue() - unshiftedLocalStart + 1;
						patternImpl = new PatternImpl(new TraitScope(unshiftedLocalStart, localEnd), _interval, _gapLength, shiftedStart);
					}

					// The shifted pattern may extend past newScope, so it is trimmed with the same
					// intersection logic.
					if (!newScope.Contains(patternImpl.Scope))
						return patternImpl.InScopeCore(TraitScope.Intersect(patternImpl.Scope, newScope));

					// A pattern no longer than one range is one contiguous range.
					return patternImpl.Scope.Length <= _gapLength ? new ScopeImpl(patternImpl.Scope) : patternImpl;
				}
				return Empty;
			}

			private Indices PerformAdd(int index, int length)
			{
				if (!Contains(index))
					return null;

				// this is an edge case or single index add
				if (length == 1)
					return this;

				int lastIndex = index + length - 1;

				int normalizedStart = NormalizedStart;

				// This succeeds only when both ends of the added range lie in the same existing
				// range, so nothing new is added. A null result hands over to BeginningAdd and
				// EndingAdd.
				if (!(length <= _gapLength && Contains(lastIndex) &&
					  (index - normalizedStart)/Interval == (lastIndex - normalizedStart)/Interval))
					return null;

				return this;
			}

			private Indices BeginningAdd(int index, int length = 1)
			{
				int lastSectionStart = LastSectionStart;

				// if this method executes, there is a chance that the start index is at the end of the scan range.
				if (RangeCount > 2 || index < lastSectionStart)
				{
					return null;
				}
				int startIndex = index;
				if (startIndex > Scope.EndIndex + 1)
				{
					return null;
				}

				// check to see if we can align the end of the scan range unless we would do this within the last range;
				// the calculation for the division of _intervals requires that the last range have a non-zero gap.
				int extension = Math.Max(0, index - lastSectionStart + length - _gapLength);
				var result = Clone();
				result._gapLength = _gapLength + extension;
				result._rangeBeginningOverOverlapLength = _rangeBeginningOverOverlapLength + extension;

				result._scope = TraitScope.Cover(Scope, new TraitScope(index, length));
				return result;
			}

			private Indices EndingAdd(int index, int length = 1)
			{
				int lastSectionStart = LastSectionStart;
				int extensionLength = Scope.EndIndex.AssertValue() - lastSectionStart + 1;
				// A new range is appended only when the last range is full-length and the new
				// range starts exactly one period after it. Example: [2..4],[8..10] with period 6
				// accepts 14.
				if (extensionLength != _gapLength || index != lastSectionStart + Interval || length > _gapLength)
					return null;

				var updating = Clone();
				updating.Scope = TraitScope.Cover(Scope, new TraitScope(index, length));
				return updating;
			}

			protected override Indices Add(int index)
			{
				if (Contains(index))
					return this;

				// Each helper returns null when it cannot absorb the index. The last fallback
				// converts to explicit ranges.
				return BeginningAdd(index)
					   ?? EndingAdd(index)
					   ?? (new SortedRangesImpl(GetRanges().ToArray())).Add(index);
			}

			protected override Indices Add(TraitScope scope)
			{
				if (scope.Contains(Scope))
					return new ScopeImpl(scope);

				if (scope.IsEmptyScope)
					return this;

				int n = scope.StartIndex.AssertValue();
				int count = scope.Length.AssertValue();

				return PerformAdd(n, count)
					   ?? BeginningAdd(n, count)
					   ?? EndingAdd(n, count)
					   ?? (new SortedRangesImpl(GetRanges().ToArray())).Add(scope);
			}

			protected override Indices Add(Indices other)
			{
				var otherScope = other as ScopeImpl;
				var otherRange = other as PatternImpl;
				if (otherScope != null)
					return Add(otherScope.Scope);

				if (otherRange == null)
					return other.Add(this);

				Indices result;
				if (!TryMergeEmbedded(otherRange, out result))
				{
					var allRanges = otherRange.GetRanges();
					// Different patterns are merged range by range, starting from a copy of this
					// one.
					result = allRanges.Aggregate<TraitScope, Indices>(Clone(), (current, range) => current.Add(range));
				}

				return result;
			}

			private bool TryMergeEmbedded(PatternImpl other, out Indices result)
			{
				result = TryMerge(other);
				return result != null;
			}

			private PatternImpl TryMerge(PatternImpl other)
			{
				if (_interval != other._interval || _gapLength != other._gapLength)
					return null;

				int interval = Interval;

				// no recalculation of same mod
				int start = (NormalizedStart + interval)%interval;
				int otherStart = (other.NormalizedStart + interval)%interval;
				if (start != otherStart)
					return null;

				if (Scope.Contains(other.Scope))
					return this;

				if (other.Scope.Contains(Scope))
					return other;


				if (!TryMergeSame(other))
					return null;

				PatternImpl updatedLeft = Clone();
				// The merged pattern starts where the earlier pattern starts, so it takes that
				// pattern's leading offset.
				if (other.Scope.StartIndex < updatedLeft.Scope.StartIndex)
					updatedLeft._rangeBeginningOverOverlapLength = other._rangeBeginningOverOverlapLength;
				updatedLeft.Scope = TraitScope.Cover(updatedLeft.Scope, other.Scope);
				return updatedLeft;
			}

			private bool TryMergeSame(PatternImpl other)
			{
				if (other.Scope.StartIndex < Scope.StartIndex)
					return other.TryMergeSame(this);

				if (Scope.Overlaps(other.Scope))
					return true;

				int last = LastSectionStart;
				int next = last + Interval;
				int lastFragmentLength = Scope.EndIndex.AssertValue() - last + 1;
				// Non-overlapping patterns join only when this one ends on a full range and the
				// other begins untrimmed exactly one period later.
				if (lastFragmentLength == _gapLength && other.Scope.StartIndex == next)
					return other._rangeBeginningOverOverlapLength == 0;

				return false;
			}

			public IEnumerable<TraitScope> GetRanges()
			{
				int normalizedStart = NormalizedStart;
				int rangeCount = RangeCount;
				for (int i = 0; i < rangeCount; i++)
				{
					int rangeStart = normalizedStart + (i*Interval);
					int rangeLength = _gapLength;

					// Only the first range is trimmed by the leading offset, and the last range is
					// cut at the scope end.
					if (i == 0)
					{
						rangeStart += _rangeBeginningOverOverlapLength;
						rangeLength -= _rangeBeginningOverOverlapLength;
					}
					else if (i + 1 == rangeCount)
						rangeLength = Scope.EndIndex.AssertValue() - rangeStart + 1;

					yield return new TraitScope(rangeStart, rangeLength);
				}
			}

			protected override IEnumerable<int> AsEnumerable()
			{
				foreach (TraitScope range in GetRanges())
				{
					int start = range.StartIndex.AssertValue();
					int end = range.Length.AssertValue();
					for (int i = 0; i < end; i++)
					{
						yield return start + i;
					}
				}
			}

			public override IEnumerator<TraitScope> GetRangesEnumerator()
			{
				return GetRanges().GetEnumerator();
			}

			public override List<int> ToList()
			{
				// uses the aggregate nature of sequentially added arrays and lists of smaller, confined values to perform quickly.
				return GetRanges().Aggregate(new List<int>(ValueCount), AddToList);
			}

			private PatternImpl Clone()
			{
				// An unfinished instance is returned itself, so callers mutate it in place.
				return _isFinished ? new PatternImpl(Scope, _interval, _gapLength, _rangeBeginningOverOverlapLength) : this;
			}
			#endregion
		}

		/// <summary>
		/// Partially implemented <see cref="Indices"/> class that lazily calculates its own TraitScope.
		/// </summary>
		[Serializable]
		private abstract class CalculatedScopeImpl : Indices
		{
			#region Fields

			private Int32 _calculatedCount;

			#endregion

			#region Constructors

			protected abstract Int32 CalculateCount();

			protected abstract TraitScope CalculateScope();

			protected CalculatedScopeImpl(TraitScope scope)
			{
				Scope = scope;
				ResetCalculatedCount();
			}

			#endregion

			#region Properties

			protected Int32 CalculatedCount
			{
				get
				{
					if (_calculatedCount < 0)
						_calculatedCount = CalculateCount();
					return _calculatedCount;
				}
			}

			#endregion

			#region Public Overrides

			public sealed override TraitScope Scope
			{
				get
				{
					// An empty raw scope means not yet calculated. ResetCalculatedScope restores
					// that state after a change.
					if (RawScope.IsEmptyScope)
						base.Scope = CalculateScope();

					return RawScope;
				}
				protected set
				{
					base.Scope = value;
				}
			}

			#endregion

			#region Protected Methods

			protected Int32 RawCalculatedCount
			{
				get
				{
					return _calculatedCount;
				}
			}

			protected TraitScope RawScope
			{
				get
				{
					return base.Scope;
				}
			}

			protected void ResetCalculatedCount()
			{
				// -1 marks the count as stale until CalculatedCount recomputes it.
				_calculatedCount = -1;
			}

			protected void ResetCalculatedScope()
			{
				Scope = default(TraitScope);
			}

			#endregion
		}

		/// <summary>
		/// Sorted list implementation of the <see cref="Indices"/> class backed by a <see cref="TraitScope"/> collection. 
		/// </summary>
		/// <remarks>
		/// Use of this class implies that insertion of a value in the middle of an index yielded that index maximally to the number of ranges.
		/// </remarks>
		[Serializable]
		private sealed class SortedRangesImpl : CalculatedScopeImpl
		{
			#region Internal Class

			private sealed class TraitScopeComparer : IComparer<TraitScope>
			{
				#region Singleton

				private TraitScopeComparer()
				{
				}

				#endregion

				#region Implement IComparer<TraitScope>

				public int Compare(TraitScope x, TraitScope y)
				{
					return x.CompareTo(y);
				}

				#endregion

				#region Public Properties

				public static readonly TraitScopeComparer Instance = new TraitScopeComparer();

				#endregion
			}

			#endregion

			private readonly List<TraitScope> _scopes;

			#region Constructors

			/// <summary>
			/// The array is copied into a new list, and the scope is left default so it is
			/// calculated on first access.
			/// </summary>
			public SortedRangesImpl(params TraitScope[] scopes)
				: this(new List<TraitScope>(scopes), default(TraitScope)) // create sorted array of ranges. Belief is that it is rare for most ranges created with this method to overlap.
			{
			}

			private SortedRangesImpl(List<TraitScope> indexRanges, TraitScope scope) : base(scope)
			{
				_scopes = indexRanges;
			}

			#endregion

			#region Property Overrides

			public override Int32 ValueCount
			{
				get
				{
					return CalculatedCount;
				}
			}

			protected override Int32 CalculateCount()
			{
				return _scopes.Sum(s => s.Length ?? 0);
			}

			/// <summary>
			/// This needs at least one range. The ranges are sorted, so the first and last bound
			/// the scope.
			/// </summary>
			protected override TraitScope CalculateScope()
			{
				TraitScope first = _scopes[0];
				TraitScope last = _scopes[_scopes.Count - 1];
				var scopeStart = first.StartIndex.AssertValue();
				int length = last.EndIndex.AssertValue() - scopeStart + 1;
				return new TraitScope(scopeStart, length);
			}

			public override Int32 RangeCount
			{
				get { return _scopes.Count; }
			}

			#endregion

			#region Public Overrides

			public override Boolean Contains(Int32 index)
			{
				if (!Scope.Contains(index))
					return false;

				TraitScope query = new TraitScope(index);
				int position = GetIndexContainer(query);
				return _scopes[position].Contains(index);
			}

			protected override bool EqualsCore(Indices other)
			{
				var otherSortedImpl = other as SortedRangesImpl;

				return otherSortedImpl == null
						 ? base.EqualsCore(other)
						 : _scopes.SequenceEqual(otherSortedImpl._scopes);
			}

			public override IEnumerator<TraitScope> GetRangesEnumerator()
			{
				return _scopes.GetEnumerator();
			}

			protected override IEnumerable<Int32> AsEnumerable()
			{
				foreach (TraitScope range in _scopes)
				{
					int start = range.StartIndex.AssertValue();
					int length = range.Length.AssertValue();
					for (int i = 0; i < length; i++)
					{
						yield return start + i;
					}
				}
			}

			public override List<int> ToList()
			{
				// use aggregate structure of known small instances of index 
				int initialCapacity = Math.Max(RawCalculatedCount, RangeCount);
				List<int> result = new List<int>(initialCapacity);
				foreach (TraitScope range in _scopes)
				{
					AddToList(result, range);
				}
				return result;
			}

			/// <summary>
			/// A SortedRangesImpl always holds at least two ranges. Fewer become Empty or a
			/// ScopeImpl.
			/// </summary>
			private static Indices SortedRangesImplAnyCount(List<TraitScope> sortedScopes)
			{
				// ensures SortedRangesImpl is only created with multiple entries.
				if (sortedScopes.Count == 0)
					return Empty;
				else if (sortedScopes.Count == 1)
					return new ScopeImpl(sortedScopes[0]);
				else
					return new SortedRangesImpl(sortedScopes, default(TraitScope));
			}

			protected override Indices InScopeCore(TraitScope intersection)
			{
				// The intersection may begin before the first range, where the search gives -1.
				int startPos = Math.Max(0, GetIndexContainer(intersection));
				int endPos = GetIndexContainer(new TraitScope(intersection.EndIndex.AssertValue()));

				int ranges = endPos - startPos + 1;

				List<TraitScope> sortedResults = new List<TraitScope>(ranges);// worst case

				for (int i = startPos; i <= endPos; i++)
				{
					TraitScope range = _scopes[i];
					TraitScope isc = TraitScope.Intersect(intersection, range);
					if (!isc.IsEmptyScope)
						sortedResults.Add(isc);
				}
				return SortedRangesImplAnyCount(sortedResults);
			}

			protected override Indices ToScopeCore(TraitScope newScope, int offset)
			{
				List<TraitScope> newSortedScopes = new List<TraitScope>(_scopes.Count);
				foreach (TraitScope t in _scopes)
				{
					TraitScope t2;
					if (shiftTraitScope(t, offset, out t2))
					{
						var i = TraitScope.Intersect(newScope, t2);
						if (!i.IsEmptyScope)
							newSortedScopes.Add(i);
					}
				}
				return SortedRangesImplAnyCount(newSortedScopes);
			}

			private SortedRangesImpl Clone()
			{
				// An unfinished instance is changed in place. A finished one copies the list and
				// keeps any cached scope.
				return _isFinished ? new SortedRangesImpl(new List<TraitScope>(_scopes), RawScope) : this;
			}

			/// <summary>
			/// Modify existing SortedRangesImpl with a new value in indexValue location, if possible
			/// </summary>
			/// <param name="value">New value</param>
			/// <param name="valueLocation">index of range in which the new value will be added, if possible</param>
			/// <returns>True if the value was merged into the range at <paramref name="valueLocation"/>; otherwise, false.</returns>
			private bool UpdateAtLocationIfPossible(TraitScope value, int valueLocation)
			{
				if (valueLocation < 0 || valueLocation >= _scopes.Count)
					return false;

				TraitScope current = _scopes[valueLocation];
				TraitScope cover = TraitScope.Cover(current, value);
				// The value merges only when it overlaps or touches the range. Example: [0..4] and
				// [5..7] cover 8 = 5 + 3.
				if (cover.Length > current.Length + value.Length)
					return false;

				// Edge cases - is index at the end of a continuous chain of scopes
				// so that all scopes merge into one.
				var update = !UpdateAtLocationIfPossible(cover, valueLocation + 1);
				if (update)
					_scopes[valueLocation] = cover;
				else
					_scopes.RemoveAt(valueLocation);
				ResetCalculatedCount();
				ResetCalculatedScope();
				return true;
			}

			private Indices UpdateAtLocation(TraitScope value, int valueLocation)
			{
				if (UpdateAtLocationIfPossible(value, valueLocation)
					 || UpdateAtLocationIfPossible(value, valueLocation + 1))
				{
					return this;
				}
				else if (RangeCount%3 == 0 && RangeCount*3 > ValueCount*2)
				{
					return (new SortedValuesImpl(value)).Add(this);
				}
				else
				{
					// Inserting after the preceding range keeps _scopes sorted. A location of -1
					// inserts at the front.
					_scopes.Insert(1 + valueLocation, value);
					ResetCalculatedCount();
					ResetCalculatedScope();
					return this;
				}
			}

			protected override Indices Add(int index)
			{
				TraitScope candidate = new TraitScope(index);
				int position = GetIndexContainer(candidate);

				if (position >= 0 && _scopes[position].Contains(index))
					return this;

				SortedRangesImpl updating = Clone();
				return updating.UpdateAtLocation(candidate, position);
			}

			protected override Indices Add(TraitScope scope)
			{
				if (scope.Contains(Scope))
					return new ScopeImpl(scope);

				if (scope.IsEmptyScope)
					return this;

				int position = GetIndexContainer(scope);
				if (position >= 0 && _scopes[position].Contains(scope))
					return this;

				SortedRangesImpl updating = Clone();
				return updating.UpdateAtLocation(scope, position);
			}

			protected override Indices Add(Indices other)
			{
				var otherScopeImpl = other as ScopeImpl;
				var otherPatternImpl = other as PatternImpl;
				var otherSortedRangesImpl = other as SortedRangesImpl;

				if (otherScopeImpl != null)
				{
					return Add(otherScopeImpl.Scope);
				}
				else if (otherPatternImpl != null || otherSortedRangesImpl != null)
				{
					var ranges = otherPatternImpl == null ? otherSortedRangesImpl._scopes : otherPatternImpl.GetRanges();
					// The result can change implementation as ranges are added, so it is
					// reassigned each time.
					Indices result = Clone();
					foreach (TraitScope scope in ranges)
					{
						result = result.Add(scope);
					}
					return result;
				}
				else
					return other.Add(this);
			}

			/// <summary>
			/// One range becomes a scope and two become a pattern. More than three ranges averaging
			/// under two values each become a sorted value list. Exactly three stay as ranges.
			/// </summary>
			protected override Indices FinishedAddingCore()
			{
				// return the efficient implementation if possible.
				if (_scopes.Count == 1)
					return new ScopeImpl(_scopes[0]);
				else if (_scopes.Count == 2)
					return PatternImpl.Create(_scopes[0], _scopes[1]);
				else if (RangeCount > 3 && RangeCount*2 > ValueCount)
					return new SortedValuesImpl(default(TraitScope)).Add(this);
				else
					return this;
			}

			private Int32 GetIndexContainer(TraitScope index)
			{
				int m = _scopes.BinarySearch(index, TraitScopeComparer.Instance);
				// A miss yields the complement of the insertion point. Subtracting one gives the
				// last range ordered before the query by TraitScope.CompareTo, or -1 when none is.
				return m < 0 ? ~m - 1 : m;
			}

			#endregion
		}

		[Serializable]
		private sealed class SortedValuesImpl : CalculatedScopeImpl
		{
			#region Constructors

			private SortedValuesImpl(List<Int32> indexValues, TraitScope scope) : base(scope)
			{
				_indexValues = indexValues;
			}

			/// <summary>
			/// The list must be non-empty and ascending, and it becomes this instance's storage as
			/// is.
			/// </summary>
			public static SortedValuesImpl CreateFromOrderedValues(List<int> indexValues)
			{
				var firstInteger = indexValues[0];
				var lastInteger = indexValues[indexValues.Count - 1];
				var length = lastInteger - firstInteger + 1;
				var scope = new TraitScope(firstInteger, length);
				return new SortedValuesImpl(indexValues, scope);
			}

			public SortedValuesImpl(TraitScope scope)
				: this(AddToList(new List<int>(scope.Length.AssertValue() + 1), scope), scope)
			{
			}

			#endregion

			#region Fields

			private readonly List<int> _indexValues;

			#endregion

			#region Property Overrides

			public override Int32 ValueCount
			{
				get { return _indexValues.Count; }
			}

			public override Int32 RangeCount
			{
				get { return CalculatedCount; }
			}

			#endregion

			#region Protected Methods

			public override Boolean Contains(Int32 index)
			{
				int position = _indexValues.BinarySearch(index);
				return position >= 0;
			}

			protected override IEnumerable<Int32> AsEnumerable()
			{
				return _indexValues;
			}

			public override IEnumerator<TraitScope> GetRangesEnumerator()
			{
				return GetRanges().GetEnumerator();
			}

			private IEnumerable<TraitScope> GetRanges()
			{
				// size of current range
				int length = 0;

				// start index of current range
				int value = _indexValues[0];

				foreach (var startValue in _indexValues)
				{
					// The first value always matches, because length starts at 0. Example:
					// [3,4,5,9] yields (3,3) then (9,1). An empty list is not supported.
					if (startValue == value + length)
					{
						++length;
						continue;
					}
					yield return new TraitScope(value, length);

					value = startValue;
					length = 1;
				}

				yield return new TraitScope(value, length);
			}

			public override List<int> ToList()
			{
				return new List<int>(_indexValues);
			}

			#endregion

			protected override Indices InScopeCore(TraitScope intersection)
			{
				// startPos is the first value at or after the start, and endPos is the last value
				// at or before the end. When none fall inside, the loop adds nothing and Empty is
				// returned.
				int startPos = _indexValues.BinarySearch(intersection.StartIndex.AssertValue());
				if (startPos < 0)
					startPos = ~startPos;
				int endPos = _indexValues.BinarySearch(intersection.EndIndex.AssertValue());
				if (endPos < 0)
					endPos = ~endPos - 1;
				int len = endPos - startPos + 1;
				List<int> result = new List<int>(len);
				for (int i = startPos; i <= endPos; ++i)
					result.Add(_indexValues[i]);
				return result.Count > 0 ? new SortedValuesImpl(result, default(TraitScope)) : Empty;
			}

			protected override Indices ToScopeCore(TraitScope newScope, int offset)
			{
				List<int> newValues = new List<int>(_indexValues.Count);
				foreach (int value in _indexValues)
				{
					// A constant offset keeps the filtered values in ascending order.
					int shifted = value + offset;
					if (newScope.Contains(shifted))
						newValues.Add(shifted);
				}
				return newValues.Count > 0 ? new SortedValuesImpl(newValues, default(TraitScope)) : Empty;
			}

			private SortedValuesImpl Clone()
			{
				return _isFinished ? new SortedValuesImpl(new List<int>(_indexValues), RawScope) : this;
			}

			protected override Indices Add(int index)
			{
				// A hit gives a non-negative position whose complement is negative, so the value
				// is already present. A miss gives the insertion point that keeps the list sorted.
				int position = ~_indexValues.BinarySearch(index);
				if (position < 0)
					return this;
				SortedValuesImpl updating = Clone();
				updating.ResetCalculatedCount();
				// The cached scope changes only when the new value becomes the minimum or maximum,
				// and ValueCount is read before the insert. The range count can change anywhere.
				if (position == 0 || position == updating.ValueCount)
					updating.ResetCalculatedScope();
				updating._indexValues.Insert(position, index);
				return updating;
			}

			protected override Indices Add(TraitScope scope)
			{
				if (scope.Contains(Scope))
					return new ScopeImpl(scope);

				if (scope.IsEmptyScope)
					return this;

				SortedValuesImpl updating = Clone();
				int n = scope.StartIndex.AssertValue();
				int last = scope.EndIndex.AssertValue();
				// The copy from Clone is never finished, so each Add inserts into it in place and
				// returns it. The ignored return values are the same instance.
				for (int i = n; i <= last; ++i)
					updating.Add(i);
				return updating;
			}

			protected override Indices Add(Indices other)
			{
				if (other is ScopeImpl && other.Scope.Contains(Scope))
					return other;

				SortedValuesImpl updating = Clone();
				// The same in-place rule as Add(TraitScope) applies to each value.
				foreach (int index in other.AsEnumerable())
				{
					updating.Add(index);
				}
				return updating;
			}

			protected override Indices FinishedAddingCore()
			{
				// When the value count equals the span, the values are contiguous. Example:
				// [4,5,6] spans 3.
				if (Scope.Length == _indexValues.Count)
					return new ScopeImpl(Scope);
				else
					return base.FinishedAddingCore();
			}

			protected override Int32 CalculateCount()
			{
				return GetRanges().Count();
			}

			protected override TraitScope CalculateScope()
			{
				TraitScope first = new TraitScope(_indexValues.FirstOrDefault());
				TraitScope last = new TraitScope(_indexValues.LastOrDefault());
				return TraitScope.Cover(first, last);
			}
		}

		#region Private

		private static List<int> AddToList(List<int> list, TraitScope scope)
		{
			int startIndex = scope.StartIndex.AssertValue();
			int length = scope.Length.AssertValue();
			for (int i = 0; i < length; i++)
			{
				list.Add(startIndex + i);
			}
			return list;
		}

		private static bool shiftTraitScope(TraitScope traitScope, Int32 offset, out TraitScope result)
		{
			// A global scope is returned unshifted.
			if (traitScope.IsGlobalScope)
			{
				result = traitScope;
				return true;
			}

			int start = traitScope.StartIndex.AssertValue() + offset;
			int range = traitScope.Length.AssertValue();

			// clip to 0 if negative offset was over highest integer
			if (start < 0)
			{
				// The indices shifted below zero are dropped. Example: start 4, length 3, offset
				// -4... start 2, length 5, offset -4 gives [0..2]. It returns false when nothing
				// remains.
				range += start;
				start = 0;
			}

			result = new TraitScope(start, Math.Max(0, range));

			return range > 0;
		}

		protected Indices()
		{
		}

		#endregion
	}
}
