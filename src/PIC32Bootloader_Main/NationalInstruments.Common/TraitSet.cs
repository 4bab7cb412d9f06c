using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
	/// <summary>
	/// Represents a collection of <see cref="Trait"/> objects that describe a specific <see cref="IBuffer"/> from which this instance was obtained.
	/// </summary>
	[DebuggerTypeProxy(typeof(CollectionDebugView))]
	public sealed class TraitSet : ICollection<Trait>
	{
		private readonly IBuffer _buffer;
		/// <summary>
		/// Replaced as a whole on every change, never modified in place.
		/// </summary>
		private ImmutableTraitSet _set;

		private TraitSet(IBuffer buffer, ImmutableTraitSet set)
		{
			_buffer = buffer;
			_set = set;
		}

		internal static TraitSet Create<TData>(Buffer<TData> buffer, IEnumerable<Trait> traits)
		{
			// A plain sequence is copied and checked for null elements; an existing set for the
			// same buffer size is reused.
			var set = ImmutableTraitSet.CreateSet<TData>(buffer.Size, traits);
			return new TraitSet(buffer, set);
		}

		/// <summary>
		/// Adds the specified trait to this set.
		/// </summary>
		/// <param name="trait">The trait to be added.</param>
		/// <returns>true if the <paramref name="trait"/> was successfully added, otherwise false.</returns>
		public bool Add(Trait trait)
		{
			Validation.NotNull(Validation.GuardParam(trait, "trait"));
			var traits = new SafeArrayCopy(new[] { trait });

			// A trait that ends before the buffer size needs no capping, and a one-element array
			// is already sorted, so both passes are skipped. A null EndIndex counts as 0, so such
			// a trait takes this path whenever the buffer is non-empty.
			if (trait.Scope.EndIndex.GetValueOrDefault() < _buffer.Size)
			{
				traits.Capped = true;
				traits.Ordered = true;
			}

			return AddTraits(traits);
		}

		/// <summary>
		/// Copies the <paramref name="traits">items</paramref> from a collection into this set.
		/// </summary>
		/// <param name="traits">A collection of <see cref="Trait"/> objects to be copied into the set.</param>
		/// <remarks>
		/// Duplicates are only checked within the same scope and trait type.
		/// Any traits within scopes that extend out of the buffer will have their scope capped to the buffer size.
		/// </remarks>
		/// <returns>true if any traits were successfully added, otherwise false.</returns>
		public bool UnionWith(IEnumerable<Trait> traits)
		{
			Validation.NotNull(Validation.GuardParam(traits, "traits"));

			return AddTraits(traits);
		}

		/// <summary>
		/// Determines whether the set contains a specific value.
		/// </summary>
		/// <param name="trait">The <see cref="Trait"/> object to locate in the set.</param>
		/// <returns>true if the set contains an identical version of <paramref name="trait"/>, otherwise false.</returns>
		public bool Contains(Trait trait)
		{
			Validation.NotNull(Validation.GuardParam(trait, "trait"));

			// Look only at traits from the specified scope with trait comparison.
			var scope = GetTraits(trait.GetType(), trait.Scope, ScopeComparison.Equals, false);

			// Check if the trait exists in that scope.
			return scope.Contains(trait);
		}
		
		/// <summary>
		/// Gets traits based on the given query.
		/// </summary>
		/// <param name="query">A <see cref="TraitQueryOptions" /> class that describes the traits to return. This cannot be null.</param>
		/// <returns>An enumerable list of traits that match the given query.</returns>
		public IEnumerable<Trait> GetTraits(TraitQueryOptions query)
		{
			Validation.NotNull(Validation.GuardParam(query, "query"));

			return GetTraits(query.TraitType, query.Scope, query.ScopeComparison, query.CreateMissingTraits);
		}

		/// <summary>
		/// Gets all traits in the specified scope.
		/// </summary>
		/// <param name="scope">The scope with which to search within.</param>
		/// <returns>An enumerable list of traits.</returns>
		/// <remarks>
		/// <para>Only the traits that were <i>explicitly added</i> to the buffer will be returned.
		/// If multiple traits occur within the same scope, they will all be returned.</para>
		/// <para>Global traits - or those with a <see cref="TraitScope.BufferScope" /> scope - overlap any scope and are always included in the result.
		/// Traits within that scope may <i>not</i> overlap that specified scope if the <see cref="Trait.Slice" /> method has not been called.</para>
		/// <para>To guarantee a return type derived from <see cref="Trait"/> that overlaps a passed-in <see cref="TraitScope"/> use the <see cref="Trait.Slice" /> method to perform scoping.</para>
		/// </remarks>
		public IEnumerable<Trait> GetTraits(TraitScope scope)
		{
			return GetTraits(typeof(Trait), scope, ScopeComparison.Equals, false);
		}

		/// <summary>
		/// Gets all traits of the specified type from this buffer.
		/// </summary>
		/// <typeparam name="TTrait">The common type of trait to get.</typeparam>
		/// <returns>An enumerable list of traits.</returns>
		/// <remarks>
		/// Only the traits that were <i>explicitly added</i> to the buffer will be returned.
		/// If multiple traits occur within the same scope, they will all be returned.
		/// Global traits will overlap any scope and are always included in the result.
		/// </remarks>
		public IEnumerable<TTrait> GetTraits<TTrait>()
			where TTrait : Trait
		{
			// The scope comparison here doesn't matter since TraitScope.StreamScope is always returned.
			return GetTraits(typeof(TTrait), TraitScope.StreamScope, ScopeComparison.Contains, false).Cast<TTrait>();
		}

		/// <summary>
		/// Gets all traits in the specified scope.
		/// </summary>
		/// <typeparam name="TTrait">The common type of trait to get.</typeparam>
		/// <param name="scope">The scope with which to search within.</param>
		/// <returns>An enumerable list of traits.</returns>
		/// <remarks>
		/// <para>Only the traits that were <i>explicitly added</i> to the buffer will be returned.
		/// If multiple traits occur within the same scope, they will all be returned.</para>
		/// <para>Global traits - or those with a <see cref="TraitScope.BufferScope" /> scope - overlap any scope and are always included in the result.
		/// Traits within that scope may not overlap that specified scope if the <see cref="Trait.Slice" /> method has not been called.</para>
		/// <para>To guarantee a return type of <c>TTrait</c> that overlaps a passed-in <see cref="TraitScope"/> use the <see cref="Trait.Slice" /> method to perform scoping.</para>
		/// </remarks>
		public IEnumerable<TTrait> GetTraits<TTrait>(TraitScope scope)
			where TTrait : Trait
		{
			return GetTraits(typeof(TTrait), scope, ScopeComparison.Equals, false).Cast<TTrait>();
		}

		/// <summary>
		/// Slices all traits so that the traits fit within the specified scope.
		/// </summary>
		/// <param name="scope">The trait scope that defines the starting trait.</param>
		/// <returns>A new trait set containing no traits before the start of the scope; otherwise all traits that overlap the given scope.</returns>
		/// <remarks>
		/// The trait scopes are offset so that the start of <paramref name="scope"/> becomes the start of the new set.
		/// </remarks>
		public IEnumerable<Trait> Slice(TraitScope scope)
		{
			// Passing the negated start moves the sliced scopes so that the start of scope becomes
			// index 0. Example: for a scope starting at 10 the offset is -10, so a trait at 12..14
			// ends up at 2..4.
			return Slice(scope, -scope.StartIndex.GetValueOrDefault(), true);
		}

		/// <summary>
		/// Slices all traits so that the traits fit within the specified scope and offsets the trait scopes by the specified amount.
		/// </summary>
		/// <param name="scope">The trait scope that defines the starting trait.</param>
		/// <param name="offset">An offset to apply to the start and length of any trait scope that isn't a <see cref="TraitScope.BufferScope" />.</param>
		/// <param name="preserveGlobalTraits">
		/// A value indicating whether global traits are preserved in the new set.
		/// If true, global traits are preserved and the concrete type of each <see cref="Trait"/> is maintained.
		/// If false, global traits are removed and only traits with a slicable scope are kept.
		/// </param>
		/// <returns>A new trait set containing no traits before the start of the scope; otherwise all traits that overlap the given scope.</returns>
		/// <remarks>
		/// Traits of type <see cref="Trait" /> in the current set are always kept.
		/// <para>If <paramref name="scope"/> specifies an erased scope (<see cref="TraitScope.StartIndex"/> is null and <see cref="TraitScope.Length"/> is not),
		/// then all traits that can be sliced successfully are kept.</para>
		/// </remarks>
		public IEnumerable<Trait> Slice(TraitScope scope, int offset, bool preserveGlobalTraits)
		{
			return Slice(scope, offset, preserveGlobalTraits, null);
		}

		/// <summary>
		/// Slices all traits so that the traits fit within the specified scope, offsets the trait scopes by the specified amount, and then filters the traits based on the specified predicate.
		/// </summary>
		/// <param name="scope">The trait scope that defines the starting trait.</param>
		/// <param name="offset">An offset to apply to the start and length of any trait scope that isn't a <see cref="TraitScope.BufferScope" />.</param>
		/// <param name="preserveGlobalTraits">
		/// A value indicating whether global traits are preserved in the new set.
		/// If true, global traits are preserved and the concrete type of each <see cref="Trait"/> is maintained.
		/// If false, global traits are removed and only traits with a slicable scope are kept.
		/// </param>
		/// <param name="traitFilter">A lambda function to apply to each of the sliced traits.</param>
		/// <returns>A new trait set containing no traits before the start of the scope; otherwise all traits that overlap the given scope that that the predicate did not remove.</returns>
		/// <remarks>
		/// Traits of type <see cref="Trait" /> in the current set are always kept.
		/// <para>If <paramref name="scope"/> specifies an erased scope (<see cref="TraitScope.StartIndex"/> is null and <see cref="TraitScope.Length"/> is not),
		/// then all traits that can be sliced successfully are kept.</para>
		/// </remarks>
		public IEnumerable<Trait> Slice(TraitScope scope, int offset, bool preserveGlobalTraits, Func<Trait, Trait> traitFilter)
		{
			// Only a range scope is accepted.
			Internal.ValidationExtensions.IsRangeScope(Validation.GuardParam(scope, "scope"));
			return _set.SliceTraits(scope, offset, preserveGlobalTraits, traitFilter);
		}

		/// <summary>
		/// For debugging, displays the count.
		/// </summary>
		public override string ToString()
		{
			return CommonExtensions.FormatWithCurrentCulture("{0}: Count={1}", new object[] { GetType().Name, _set.Count });
		}

		#region ICollection<Trait> Members

		int ICollection<Trait>.Count => _set.Count;

		/// <summary>
		/// Reports writable because Add works; Clear and Remove still throw.
		/// </summary>
		bool ICollection<Trait>.IsReadOnly => false;

		void ICollection<Trait>.Add(Trait item) => Add(item);

		void ICollection<Trait>.CopyTo(Trait[] array, int arrayIndex)
		{
			// Argument checks
			Validation.NotNull(Validation.GuardParam(array, "array"));
			// Requires a non-null array, a non-negative index, and room for Count elements from
			// arrayIndex on.
			Validation.CopyToSufficientSize(Validation.NonNegative(Validation.GuardParam(arrayIndex, "arrayIndex")), array.Length, _set.Count, "Destination size and index must be large enough to hold all copied elements.");

			_set.CopyTo(array, arrayIndex);
		}

		public IEnumerator<Trait> GetEnumerator()
		{
			return _set.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		void ICollection<Trait>.Clear()
		{
			throw ExceptionBuilderBase.NotSupported("Traits cannot be removed from a TraitSet.");
		}

		bool ICollection<Trait>.Remove(Trait item)
		{
			throw ExceptionBuilderBase.NotSupported("Traits cannot be removed from a TraitSet.");
		}

		#endregion

		#region Modification Methods

		// These algorithms are used for adding traits.

		/// <summary>
		/// The entry point for adding one or more traits to this set.
		/// </summary>
		private bool AddTraits(IEnumerable<Trait> traits)
		{
			var state = new[] { traits };

			// The state is an array so that the ref parameter of the inner AddTraits can write the
			// replacement sequence back into it; any later invocation with the same state sees
			// that private copy instead of the caller's sequence.
			return CommonExtensions.AtomicUpdate(ref _set, state, (set, s) => set.AddTraits(ref s[0]));
		}

		#endregion

		#region TraitSet Enumerable-Querying Methods

		// These algorithms are used for searching for traits.

		// Returns existing traits or creates the missing ones.
		private IEnumerable<Trait> GetTraits(Type queryType, TraitScope queryScope, ScopeComparison queryComparison, bool createMissingTraits)
		{
			if (createMissingTraits)
			{
				// Anonymous type members are read-only, so the result travels out through a
				// one-element array that the callback fills via its out parameter.
				var state =
					new { _buffer, queryType, queryScope, queryComparison, traits = new IEnumerable<Trait>[1] };

				// Atomic update of the immutable trait set.
				CommonExtensions.AtomicUpdate(ref _set, state, (set, s) => set.CreateTraits(s._buffer, s.queryType, s.queryScope, s.queryComparison, out s.traits[0]));
				// Holds the traits written by the last invocation of the callback.
				return state.traits[0];
			}

			return _set.GetTraits(queryType, queryScope, queryComparison);
		}

		#endregion

		#region Traits and TraitSet Inner Classes/Structs

		/// <summary>
		/// Wraps an array owned by this class alone, so it may be capped and sorted in place.
		/// Capped and Ordered record which of those passes have already run.
		/// </summary>
		sealed class SafeArrayCopy : IEnumerable<Trait>
		{
			public readonly Trait[] Traits;

			public bool Capped { get; set; }

			public bool Ordered { get; set; }

			public SafeArrayCopy(Trait[] traits)
			{
				Traits = traits;
			}

			public IEnumerator<Trait> GetEnumerator()
			{
				return Traits.AsEnumerable().GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		// This class is used to find a trait by its scope and return its index.
		sealed class ScopeSearchTrait : Trait
		{
			public ScopeSearchTrait(TraitScope scope)
				: base(scope)
			{
			}

			/// <summary>
			/// Every probe hashes to 0 and compares equal in LocalEquals, leaving its scope as the
			/// only thing that tells probes apart.
			/// </summary>
			protected override int GetLocalHashCode()
			{
				return 0;
			}

			protected override bool LocalEquals(Trait other)
			{
				return true;
			}

			/// <summary>
			/// A probe is only handed to BinarySearch and is never sliced.
			/// </summary>
			protected override Trait SliceCore(TraitScope newScope, int offset)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Two segments over the same array: Global holds the traits covering the whole buffer and
		/// Local the rest.
		/// </summary>
		struct TraitSegments
		{
			public readonly ArraySegment<Trait> Global;
			public readonly ArraySegment<Trait> Local;

			public TraitSegments(ArraySegment<Trait> global, ArraySegment<Trait> local)
			{
				Global = global;
				Local = local;
			}
		}

		// Creates traits for the data type of the buffer that owns the set.
		interface ITraitCreator
		{
			Type DataType { get; }
			IEnumerable<Trait> Create(Primitives.TraitFactory factory, IBuffer buffer, TraitScope scope, IList<Int32> invalidSamples);
		}

		sealed class TraitCreator<TData> : ITraitCreator
		{
			/// <summary>
			/// One stateless instance per data type; the private constructor keeps it the only one.
			/// </summary>
			public static readonly TraitCreator<TData> Instance = new TraitCreator<TData>();

			TraitCreator()
			{
			}

			public Type DataType
			{
				get { return typeof(TData); }
			}

			public IEnumerable<Trait> Create(Primitives.TraitFactory factory, IBuffer buffer, TraitScope scope, IList<int> invalidSamples)
			{
				// The buffer must be a Buffer<TData>; AssertType checks it.
				return factory.Create(Validation.AssertType<Buffer<TData>>(buffer), scope, invalidSamples);
			}
		}

		// A global constant empty traits array to reduce garbage allocations.
		internal static readonly Trait[] NoTraits = EnumerableExtensions.EmptyArray<Trait>();

		// Immutable, enumerable collection of traits.
		// Global and local traits are held in separate sorted arrays.
		// New instances are created when traits are added to the set.
		[DebuggerTypeProxy(typeof(EnumerableDebugView))]
		sealed class ImmutableTraitSet : IEnumerable<Trait>
		{
			/// <summary>
			/// _globalTraits is kept sorted by name and _localTraits by scope then name; both
			/// arrays are only read after construction.
			/// </summary>
			private readonly int _bufferSize;
			private readonly Trait[] _globalTraits;
			private readonly Trait[] _localTraits;
			private readonly ITraitCreator _traitCreator;

			ImmutableTraitSet(ITraitCreator creator, int size, Trait[] globalTraits, Trait[] localTraits)
			{
				_bufferSize = size;
				_globalTraits = globalTraits;
				_localTraits = localTraits;
				_traitCreator = creator;
			}

			public int Count
			{
				get { return _globalTraits.Length + _localTraits.Length; }
			}

			public IEnumerator<Trait> GetEnumerator()
			{
				// Globals come first, the same order CopyTo writes and SliceTraits reads.
				return _globalTraits.Concat(_localTraits).GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public override string ToString()
			{
				return CommonExtensions.FormatWithCurrentCulture("Count={0}", new object[] { Count });
			}

			public void CopyTo(Trait[] array, int index)
			{
				_globalTraits.CopyTo(array, index);
				_localTraits.CopyTo(array, index + _globalTraits.Length);
			}

			/// <summary>
			/// TraitSet, TraitSetBuilder and SafeArrayCopy pass through unchanged; any other
			/// sequence is enumerated once into a new array, checked for null elements and wrapped,
			/// so later in-place capping and sorting never touch the caller's collection.
			/// </summary>
			private static void EnsureSafeDestination(ref IEnumerable<Trait> traits)
			{
				// Do nothing for TraitSets which are always safe.
				if (!(traits is TraitSet) && !(traits is TraitSetBuilder)
					// Do nothing for SafeArrayCopy.
					&& !(traits is SafeArrayCopy))
				{
					// Create a safe array copy and update the out parameter.
					var array = traits.ToArray();
					Validation.NoNullElements(Validation.GuardParam(array, "traits"));
					traits = new SafeArrayCopy(array);
				}
			}

			private static ImmutableTraitSet AsTraitSet(IEnumerable<Trait> traits)
			{
				var set = traits as TraitSet;

				if (set != null)
					return set._set;

				return traits as ImmutableTraitSet;
			}

			public static ImmutableTraitSet CreateSet<TData>(int bufferSize, IEnumerable<Trait> traits)
			{
				EnsureSafeDestination(ref traits);

				return CreateSet(TraitCreator<TData>.Instance, bufferSize, traits);
			}

			/// <summary>
			/// A different buffer size, or a sequence that is not a set, goes through the full add
			/// path; when that adds nothing (empty input, or only nulls and duplicates) an empty
			/// set is built instead of returning null.
			/// </summary>
			private static ImmutableTraitSet CreateSet(ITraitCreator traitCreator, int bufferSize, IEnumerable<Trait> traits)
			{
				// If the traits are another set, use its traits.
				var set = AsTraitSet(traits);

				// With the same buffer size the other set's arrays are reused, and when only the
				// data type differs they are shared by a new instance with this creator. Sharing
				// is possible because no method here writes to an ImmutableTraitSet's arrays after
				// construction.
				if (set != null && set._bufferSize == bufferSize)
				{
					// If the trait types are different, this returns a new immutable set that recognizes the new type.
					// This is safe because all concrete trait classes used to create it must be of type TData.
					if (set._traitCreator.DataType != traitCreator.DataType)
						return new ImmutableTraitSet(traitCreator, bufferSize, set._globalTraits, set._localTraits);

					// Otherwise, return this instance for fast-path behavior.
					return set;
				}

				// We have a new trait set; add the traits into it.
				return AddTraits(traitCreator, bufferSize, NoTraits, NoTraits, traits) ?? new ImmutableTraitSet(traitCreator, bufferSize, NoTraits, NoTraits);
			}

			public ImmutableTraitSet AddTraits(ref IEnumerable<Trait> traits)
			{
				EnsureSafeDestination(ref traits);

				return AddTraits(_traitCreator, _bufferSize, _globalTraits, _localTraits, traits);
			}

			/// <summary>
			/// Sets go to AddDefaultTraits, a TraitSetBuilder to AddOpearationTraits, and anything
			/// else must already be a SafeArrayCopy, which EnsureSafeDestination or the caller
			/// provides. Returns null when neither segment gained a trait, so callers can tell
			/// nothing changed.
			/// </summary>
			private static ImmutableTraitSet AddTraits(ITraitCreator creator, int bufferSize, Trait[] globalTraits, Trait[] localTraits, IEnumerable<Trait> traits)
			{
				// Use a target scope that spans the entire buffer to avoid skipping traits.
				var targetScope = new TraitScope(0, bufferSize);

				// Attempt to add traits using the fastest possible algorithms.
				var state = AddDefaultTraits(ref traits, targetScope)
					?? AddOpearationTraits(ref traits, targetScope)
					?? AddTraitsWithEnumeration(ref traits, targetScope);

				// Sort the new traits.
				var globals = AddTraits(TraitStructuralComparer.ByName, state.Global, globalTraits);
				// Global traits are merged by name alone and local traits by scope then name; each
				// incoming segment must already be sorted by the same comparer for the merge to
				// hold.
				var locals = AddTraits(TraitStructuralComparer.ByScopeAndName, state.Local, localTraits);

				// Return null if no segment added any traits.
				if (globals == null && locals == null)
					return null;

				// Return a new set containing the updated lists of traits.
				return new ImmutableTraitSet(creator, bufferSize, globals ?? globalTraits, locals ?? localTraits);
			}

			// Add using the fastest possible trait-sorting algorithm.
			// Caller transfers ownership of the current set object to this method.
			private static TraitSegments? AddDefaultTraits(ref IEnumerable<Trait> traits, TraitScope targetScope)
			{
				var set = AsTraitSet(traits);

				if (set == null)
					return null;

				int startIndex;

				// A source set from a larger buffer may hold scopes that run past this buffer, so
				// its traits are copied and re-capped; a set from a buffer of the same or smaller
				// size is used as is. Example: a source of size 100 added to target 0..50 is
				// copied and capped, a source of size 50 shares its arrays.
				if (targetScope.Length == null || set._bufferSize > targetScope.Length.Value)
				{
					// We must create a copy because it does not have capped global scopes.
					// Cannot reuse Traits array from traits collection.
					var array = new Trait[set.Count];
					// The copy keeps the in-place capping and sorting below from touching the
					// source set's arrays.
					set.CopyTo(array, 0);
					var safe = new SafeArrayCopy(array);
					traits = safe;

					// Sort, cap, and split the trait array in-place to transfer ownership of
					// the Traits array to the caller who will handle subsequent sorting needs.
					var segments = SplitTraitScopesInPlace(safe, targetScope);

					return segments;
				}

				// Use immutable collection unmodified, since its scopes are capped to the target scope's length.
				traits = set;
				// The fast path hands out segments over the source set's own arrays; the merge
				// only reads from them.
				startIndex = set._globalTraits.Length;

				// Skip sorting altogether since the traits are already sorted correctly.
				return new TraitSegments(
					new ArraySegment<Trait>(set._globalTraits, 0, startIndex),
					new ArraySegment<Trait>(set._localTraits, 0, set._localTraits.Length));
			}

			// Add the traits of a TraitSetBuilder.
			// Caller retains ownership of the current set object.
			private static TraitSegments? AddOpearationTraits(ref IEnumerable<Trait> traits, TraitScope targetScope)
			{
				var set = traits as TraitSetBuilder;

				if (set == null)
					return null;

				// The traits are already capped to the same length, since TraitSetBuilder creates ScopedTrait instances upon assignment.
				// The builder should not contain any duplicates.
				// Search the builder by linear time because it is not sorted.
				int globalCount = 0;
				// ToArray gives a private array, so the builder itself is never reordered.
				var array = traits.ToArray();
				int targetEnd = targetScope.EndIndex.GetValueOrDefault();

				for (int i = 0;
					// Exit now if we have found some globals, but then find a non-global.
					globalCount >= 0 && i < array.Length; i++)
				{
					var trait = array[i];
					var traitScope = trait.Scope;
					// A null EndIndex counts as reaching the end of the target scope.
					var end = traitScope.EndIndex ?? targetEnd;

					if (end == targetEnd && traitScope.Contains(targetScope))
					{
						// Count this as a global trait.
						globalCount++;
					}
					else
					{
						// If we see globals at the beginning and then a non-global, there cannot be 
						// any global traits left. Our work is done.
						globalCount = -1;
					}
				}

				var safe = new SafeArrayCopy(array);
				TraitSegments segments;

				// globalCount stays non-negative only when every element passed the test above,
				// because any failing element sets it to -1 and the loop condition then exits. In
				// the else branch the local segment is therefore always empty.
				if (globalCount < 0)
				{
					// Split using trait sorting algorithm for non-global traits.
					segments = SplitTraitScopesInPlace(safe, targetScope);
				}
				else
				{
					// The global traits were found in a sequence at the beginning of the array.
					safe.Capped = true;
					safe.Ordered = true;

					segments = new TraitSegments(
						// Segments must begin at the start of the array, so the lower bound is 0.
						new ArraySegment<Trait>(array, 0, globalCount),
						new ArraySegment<Trait>(array, globalCount, array.Length - globalCount));
				}

				traits = safe;
				return segments;
			}

			// Add any traits from the specified traits.
			// Caller transfers ownership of the current set object to this method.
			private static TraitSegments AddTraitsWithEnumeration(ref IEnumerable<Trait> traits, TraitScope targetScope)
			{
				var safe = Validation.AssertType<SafeArrayCopy>(traits, "Private AddTraits method should only be called with a TraitSet, TraitSetBuilder, or SafeArrayCopy.");

				return SplitTraitScopesInPlace(safe, targetScope);
			}

			// Caps the traits to the target scope, sorts them in-place, and splits them into
			// a segment of traits whose scope contains the target scope and a segment of the remaining traits.
			private static TraitSegments SplitTraitScopesInPlace(SafeArrayCopy traits, TraitScope targetScope)
			{
				var array = traits.Traits;

				if (array.Length == 0)
					return new TraitSegments(new ArraySegment<Trait>(array, 0, 0), new ArraySegment<Trait>(array, 0, 0));

				// Capped lets a caller whose traits already lie within the buffer skip the
				// re-slicing pass.
				if (!traits.Capped)
				{
					// Cap all buffer-length-scoped traits that end after the end of the buffer.

					// Use the size of the buffer to determine the end of the buffer.
					var bufferEnd = targetScope.EndIndex.GetValueOrDefault();

					for (int i = 0; i < array.Length; i++)
					{
						var trait = array[i];

						if (trait != null)
						{
							var scope = trait.Scope;
							var scopeEnd = scope.EndIndex;

							// Only traits that end past the buffer end are re-sliced to the target
							// scope with no offset; a null end is left alone. Example: with a
							// 50-sample buffer a trait at 40..60 becomes 40..50 while one at
							// 10..20 is kept.
							if (scopeEnd.GetValueOrDefault() > bufferEnd && scopeEnd != null)
							{
								array[i] = trait.Slice(targetScope, 0, false);
							}
						}
					}

					traits.Capped = true;
				}

				if (!traits.Ordered)
				{
					// Entire range is sorted by scope then name.
					TraitStructuralComparer.ByScopeAndName.StableSort(array, 0, array.Length);
				}

				// In this loop globalCount counts the leading null entries and localCount the
				// traits whose scope covers the whole target scope. The Global segment therefore
				// starts after the nulls, so null entries fall out of both returned segments.
				// Example: [null, null, A(0..50), B(0..50), C(10..20)] with target 0..50 gives
				// globalCount 2 and localCount 2, so Global is [A, B] and Local is [C].
				int globalCount = 0;
				int localCount = 0;

				// Count the leading erased traits and the traits whose scope contains the target scope.
				foreach (var trait in array)
					if (trait == null)
					{
						// Skip nulls. Erased traits are always at the beginning.
						globalCount++;
					}
					else if (trait.Scope.Contains(targetScope))
					{
						localCount++;
					}
					else
					{
						// We have found the end of the globals segment.
						break;
					}

				if (!traits.Ordered)
				{
					// Runs only for arrays that were not already ordered: the traits covering the
					// target scope are re-sorted by name alone, the order the global array is
					// merged in, while nulls and the remaining traits keep the scope-and-name
					// order.
					TraitStructuralComparer.ByName.StableSort(array, globalCount, localCount);
				}

				// From here on the array counts as sorted, so a later split of the same
				// SafeArrayCopy skips both sorts.
				traits.Ordered = true;

				// Calculate the start and the length of the local traits segment.
				var localStart = globalCount + localCount;
				var endCount = array.Length - localStart;

				// Return segments inside of the array that contain the sorted traits.
				return new TraitSegments(new ArraySegment<Trait>(array, globalCount, localCount), new ArraySegment<Trait>(array, localStart, endCount));
			}

			// Gets a value from a private array segment.
			[DebuggerStepThrough]
			private static Trait GetItem(ArraySegment<Trait> arraySegment, int index)
			{
				return arraySegment.Array[arraySegment.Offset + index];
			}

			// Attempts to get a value from a private array segment.
			static bool TryGetItem(ArraySegment<Trait> arraySegment, int index, out Trait value)
			{
				// The unsigned cast makes a negative index fail the same bounds check as one past
				// the end.
				bool isValidIndex = (uint)index < arraySegment.Count;

				value = isValidIndex ? GetItem(arraySegment, index) : null;

				return isValidIndex;
			}

			/// <summary>
			/// The hash set is allocated on first use, so a merge with no rejected traits allocates
			/// none.
			/// </summary>
			private static void AddIndexIfMissing(ref HashSet<int> indexSet, int index)
			{
				if (indexSet == null)
					indexSet = new HashSet<int>();

				// Attempt to add the index to the hash set.
				indexSet.Add(index);
			}

			private static bool Contains(HashSet<int> indexSet, int index)
			{
				return indexSet != null && indexSet.Contains(index);
			}

			// Merge new traits into an existing set.
			private static Trait[] AddTraits(TraitStructuralComparer comparer, ArraySegment<Trait> traits, Trait[] destination)
			{
				// null means nothing to merge; the caller keeps the existing array.
				if (traits.Count == 0)
					return null;

				int newTraitsCount = 0;
				int destinationIndex = 0;
				HashSet<int> removedIndexes = null;

				// Calculate how many additional entries are needed to completely stuff
				// the new traits into the collection.
				for (int sourceIndex = 0; sourceIndex < traits.Count; sourceIndex++)
				{
					// The destination check runs only when the source check did not already reject
					// the trait. destinationIndex is shared across iterations and only moves
					// forward, which relies on the source segment being sorted by the same
					// comparer as destination.
					if (IsDuplicateInSourceCollection(comparer, traits, sourceIndex, newTraitsCount, removedIndexes)
						|| IsDuplicateInDestinationCollection(comparer, GetItem(traits, sourceIndex), destination, ref destinationIndex))
					{
						// This indicates that we should ignore this trait and remove it from further processing.
						AddIndexIfMissing(ref removedIndexes, sourceIndex);
					}
					else
					{
						// The trait wasn't a duplicate; count it.
						newTraitsCount++;
					}
				}

				// Every incoming trait was a duplicate or null, so the existing array is kept.
				if (newTraitsCount == 0)
					return null; // No new traits added.

				// Allocate a new destination array since we know we need one.
				var newTraitsArray = new Trait[destination.Length + newTraitsCount];

				// Loop and test the new traits and push them into the new array according to
				// their sorted order.
				for (int sourceIndex = 0, destinationIndex2 = 0, newTraitsIndex = 0; newTraitsIndex < newTraitsArray.Length; newTraitsIndex++)
				{
					// Loop forward over removed index array in separate variable.
					while (sourceIndex < traits.Count && Contains(removedIndexes, sourceIndex))
						sourceIndex++;

					// Merge of two sorted runs: the output has exactly destination.Length plus
					// newTraitsCount slots, skipped source indexes never reach it, and on a tie
					// the existing destination trait goes first because only a strictly smaller
					// source trait wins. Example: destination [A, C] and new [B, C2], where C2
					// sorts equal to C but differs in structure, gives [A, B, C, C2].
					Trait left, right;
					bool hasLeft = TryGetItem(traits, sourceIndex, out left);
					bool hasRight = EnumerableExtensions.TryGetItem(destination, destinationIndex2, out right);

					if (hasLeft && (!hasRight || comparer.Compare(left, right) < 0))
					{
						newTraitsArray[newTraitsIndex] = left;
						sourceIndex++;
					}
					else
					{
						newTraitsArray[newTraitsIndex] = right;
						destinationIndex2++;
					}
				}

				return newTraitsArray;
			}

			// Guarantee (best effort): all scoped traits are a subset of a larger scoped trait of a different type.
			// i.e. Scoped traits always have traits in their scope with less-specific types.
			// Optimization: will not detect duplication with traits that come after the current index.
			private static bool IsDuplicateInSourceCollection(TraitStructuralComparer comparer, ArraySegment<Trait> traits, int index, int numberAdded, HashSet<int> removedIndexes)
			{
				// Identify any traits that are removed in this operation so we don't consider
				// them for the purpose of duplicate checking.
				var currentTrait = GetItem(traits, index);
				// A null entry is reported as a duplicate, so nulls left by failed slices or the
				// filter are put in removedIndexes and never reach the merged array.
				bool isDuplicated = currentTrait == null;

				// Process in reverse direction to simplify implementation; traits are stored in a hash set only
				// in the region of the traits collection that has been processed.
				int scanIndex = index - 1;

				// i counts the kept traits still available to compare against, so the backward
				// scan never goes past the numberAdded traits accepted so far, and it stops at the
				// first kept trait with a different sort key because equal keys sit next to each
				// other in a sorted segment.
				for (int i = numberAdded;
					!isDuplicated && i > 0 && scanIndex >= 0;
					scanIndex--)
				{
					if (!Contains(removedIndexes, scanIndex))
					{
						// Only count non-duplicate traits we've forward-removed.
						// The global traits come first in any segment,
						// so we need not even handle null elements.
						var potentialDuplicateTrait = GetItem(traits, scanIndex);

						// Loop back over previously-added traits.
						if (comparer.Compare(currentTrait, potentialDuplicateTrait) != 0)
						{
							// We are too far along in the collection to conclude anything about duplicates.
							break;
						}

						i--;

						// Perform a duplicate check.
						isDuplicated = currentTrait.HasSameStructure(potentialDuplicateTrait, comparer.UsesScope);
					}
				}

				return isDuplicated;
			}

			// Guarantee (best effort): all scoped traits are a subset of
			// a larger scoped trait of a different type.
			// i.e. - Scoped traits always have traits in their scope
			// with less-specific types.
			// Optimization: will not detect duplication with traits
			// that come after the current index.
			private static bool IsDuplicateInDestinationCollection(TraitStructuralComparer comparer, Trait currentTrait, Trait[] destination, ref int destinationIndex)
			{
				// Loop forward over destination array and incrementing index to correct starting location.
				while (destinationIndex < destination.Length && comparer.Compare(currentTrait, destination[destinationIndex]) > 0)
					destinationIndex++;

				// Because destinationIndex is passed by ref, the position reached above carries
				// over to the next source trait, so the whole segment is checked against
				// destination in one forward pass.
				bool isDuplicated = false;

				// Scan forward from the destination index while the traits compare as equal.
				for (int scanIndex = destinationIndex;
					// Loop forward while scope doesn't change.
					!isDuplicated && scanIndex < destination.Length; scanIndex++)
				{
					var potentialDuplicateTrait = destination[scanIndex];

					// Stop if we start scanning different scopes.
					if (comparer.Compare(currentTrait, potentialDuplicateTrait) != 0)
					{
						break;
					}

					// Perform the duplicate test: equal structure means equal traits.
					isDuplicated = currentTrait.HasSameStructure(potentialDuplicateTrait, comparer.UsesScope);
				}

				return isDuplicated;
			}

			// Returns the existing traits that match the query, or creates them with a trait factory
			// and returns a new set that contains them.
			public ImmutableTraitSet CreateTraits(IBuffer buffer, Type queryType, TraitScope queryScope, ScopeComparison queryComparison, out IEnumerable<Trait> traits)
			{
				// Copied into a list because generated traits may be appended.
				var traitsFound = new List<Trait>(GetTraits(queryType, queryScope, queryComparison));

				Primitives.TraitFactory traitFactory;
				// Traits are generated only when none matched and TryGetFactory finds a factory
				// for queryType; otherwise the found traits are returned and the set is left as it
				// is.
				if (traitsFound.Count == 0 && Primitives.TraitFactory.TryGetFactory(queryType, out traitFactory))
				{
					// Indices from the buffer's "Invalid Samples" named-indices traits are passed
					// on to the factory.
					var invalidSamples = NamedIndicesTrait.GetAllIndices(buffer.Traits, "Invalid Samples");

					traitsFound.AddRange(_traitCreator.Create(traitFactory, buffer, queryScope, invalidSamples));

					var safeArrayCopy = new SafeArrayCopy(traitsFound.ToArray());

					// Find if we actually add any non-null traits to the buffer.
					var set = AddTraits(_traitCreator, buffer.Size, _globalTraits, _localTraits, safeArrayCopy);

					// Re-querying the new set returns the traits as stored, after capping and
					// duplicate removal; when nothing was added the caller gets an empty sequence.
					traits = set != null ? set.GetTraits(queryType, queryScope, queryComparison) : Enumerable.Empty<Trait>();
					return set;
				}
				else
				{
					traits = traitsFound;
				}

				// null means no new set was produced.
				return null;
			}

			// Gets traits that overlap the given scope. Based on the scope type,
			// not all overlapping traits will be returned; For examples, getting
			// traits with scope equal to TraitScope.StreamScope will only return
			// traits with StreamScope as well; Getting equal to TraitScope.BufferScope
			// will return traits with BufferScope as well as every other trait in the buffer
			// as well.
			public IEnumerable<Trait> GetTraits(Type queryType, TraitScope queryScope, ScopeComparison queryComparison)
			{
				// Iterate through the traits from each segment and return the traits based on
				// the passed in parameters.
				var targetScope = new TraitScope(0, _bufferSize);

				var globalEnumerable = GetGlobalTraits(_globalTraits, targetScope, queryType, queryScope, queryComparison);
				var localEnumerable = GetLocalTraits(_localTraits, targetScope, queryType, queryScope, queryComparison);
				return Enumerable.Concat(globalEnumerable, localEnumerable);
			}

			// Get all traits in the (global) segment that match the specified trait's type and name.
			static IEnumerable<Trait> GetGlobalTraits(Trait[] globalTraits, TraitScope targetScope, Type queryType, TraitScope queryScope, ScopeComparison queryComparison)
			{
				// Quit early if there are no global traits.
				if (globalTraits.Length == 0)
					return Enumerable.Empty<Trait>();

				// Here addGlobals selects stream-scoped entries of the global array and addLocals
				// the other entries, as passed to GetGlobalOrLocalTraits. Example: a stream-scope
				// query with Overlaps returns both kinds, one with Equals only the stream-scoped
				// entries.
				bool addGlobals;
				bool addLocals;

				// Return all buffer-scoped traits if the query references the buffer explicitly.
				if (queryScope.IsStreamScope)
				{
					// Anything that overlaps with the global scope.
					addGlobals = true;

					// Any sub-scope that the user requests.
					addLocals = queryComparison != ScopeComparison.Equals
						&& queryComparison != ScopeComparison.ContainedBy;
				}
				else if (queryScope.IsBufferScope || queryScope.Equals(targetScope))
				{
					addGlobals = queryComparison != ScopeComparison.Equals
						&& queryComparison != ScopeComparison.Contains;

					addLocals = true;
				}
				else
				{
					addGlobals =
						queryComparison != ScopeComparison.Equals
						&& queryComparison != ScopeComparison.Contains;

					// For a scope inside the buffer, global entries match only for comparisons
					// other than Equals and Contains, and then both kinds are returned.
					addLocals = addGlobals;
				}

				if (addGlobals && addLocals)
				{
					return (queryType == typeof(Trait))
						? EnumerableExtensions.WrapEnumerable<Trait>(globalTraits)
						: globalTraits.Where(queryType.IsInstanceOfType);
				}

				if (addGlobals || addLocals)
				{
					return GetGlobalOrLocalTraits(globalTraits, queryType, addGlobals, addLocals);
				}

				// No traits to return; the parameters dictate that no globals should be returned.
				return Enumerable.Empty<Trait>();
			}

			// Caller determines that one of globals or locals is false - not both.
			private static IEnumerable<Trait> GetGlobalOrLocalTraits(Trait[] globalTraits, Type queryType, bool includeStreamTraits, bool includeBufferTraits)
			{
				// The walk begins at the first entry of queryType and ends at the first entry
				// after it that is not of that type, so only one contiguous run of matching
				// entries is examined.
				var index = EnumerableExtensions.IndexOf<Trait>(globalTraits, queryType.IsInstanceOfType);

				while (EnumerableExtensions.TryGetItem(globalTraits, index, out var globalTrait)
					&& queryType.IsInstanceOfType(globalTrait))
				{
					// Determines whether to filter based on stream scope or buffer scope.
					var isStreamTrait = globalTrait.Scope.IsStreamScope;
					var matchesFilter = isStreamTrait ? includeStreamTraits : includeBufferTraits;

					if (matchesFilter)
					{
						yield return globalTrait;
					}

					index++;
				}
			}

			// Gets all traits from the local trait collection that overlap the given scope.
			static IEnumerable<Trait> GetLocalTraits(Trait[] localTraits, TraitScope targetScope, Type queryType, TraitScope queryScope, ScopeComparison queryComparison)
			{
				if (localTraits.Length == 0)
					return Enumerable.Empty<Trait>();

				// Find the subset of overlapping traits.
				var effectiveScope = TraitScope.Intersect(queryScope, targetScope);

				// A query scope that does not intersect the buffer yields nothing; only a default
				// query scope, whose intersection is also default, carries on.
				if (effectiveScope == default(TraitScope))
				{
					// Stream scopes do not intersect with buffer-length scopes.
					// Use a separate check to handle traits in the buffer scope but not in the stream scope.
					if (queryScope != default(TraitScope))
						return Enumerable.Empty<Trait>();
				}

				// Equals and ContainedBy compare against the full query scope, which here reaches
				// outside the buffer, so they return nothing.
				if (effectiveScope != queryScope)
				{
					// If we are asked for traits within this scope
					// but we have to slice them, none of them are appropriate
					switch (queryComparison)
					{
						case ScopeComparison.Equals:
						case ScopeComparison.ContainedBy:
							return Enumerable.Empty<Trait>();
					}
				}

				IEnumerable<Trait> results;

				// The query spans the whole buffer, so the search is skipped and the whole local
				// array is returned.
				if (effectiveScope == targetScope
					&& (queryComparison == ScopeComparison.Overlaps
						|| queryComparison == ScopeComparison.Contains))
				{
					// The query covers the whole buffer, so all local traits are returned.
					results = EnumerableExtensions.WrapEnumerable<Trait>(localTraits);
				}
				else
				{
					switch (queryComparison)
					{
						case ScopeComparison.Overlaps:
							results = GetTraitsOverlaps(localTraits, effectiveScope);
							break;
						case ScopeComparison.Contains:
							results = GetTraitsContains(localTraits, effectiveScope);
							break;
						case ScopeComparison.ContainedBy:
							results = GetTraitsContainedBy(localTraits, effectiveScope);
							break;
						case ScopeComparison.Equals:
						default:
							// Any comparison value not listed is treated as Equals.
							results = GetTraitsEquals(localTraits, effectiveScope);
							break;
					}
				}

				// Only types that match the query are returned.
				return queryType == typeof(Trait)
					? results
					: results.Where(queryType.IsInstanceOfType);
			}

			/// <summary>
			/// BinarySearch may return any one of several equal elements, so after a hit the index
			/// is walked to the edge of the run with the same scope: backward to the first when
			/// startOfRange is true, forward to the last otherwise. On a miss the complement gives
			/// the insertion point, from 0 to localTraits.Length. Example: scopes [a, b, b, b, c]
			/// searched for b may hit index 2, which yields 1 for the start and 3 for the end.
			/// </summary>
			static int GetTraitStartOfScope(Trait[] localTraits, TraitScope scope, bool startOfRange = true)
			{
				// Create an artificial trait with the scope.
				var trait = new ScopeSearchTrait(scope);

				// Goal: this method only finds the index of one occurrence of a trait, either its start or end position.
				// Requirement: on entry, localTraits must exist and must be ordered correctly.
				int index = Array.BinarySearch<Trait>(localTraits, trait, TraitStructuralComparer.ByScope);

				if (index < 0)
				{
					index = ~index;
				}
				else
				{
					var offset = startOfRange ? -1 : 1;

					// Back up or skip forward to make sure we are at the first trait that matches the scope.
					// This makes the search return the first item with a matching scope from the start of the array.
					while (EnumerableExtensions.TryGetItem(localTraits, index + offset, out var candidate)
						&& candidate.Scope == scope)
					{
						index += offset;
					}
				}

				return index;
			}

			private static int GetTargetEnd(TraitScope targetScope)
			{
				// The end is start plus length; a null length counts as 0 and a null start fails
				// the assertion. Example: start 10, length 5 gives 15.
				return Validation.AssertValue(targetScope.StartIndex) + targetScope.Length.GetValueOrDefault();
			}

			static IEnumerable<Trait> GetTraitsEquals(Trait[] localTraits, TraitScope targetScope)
			{
				var startIndex = GetTraitStartOfScope(localTraits, targetScope);

				while (EnumerableExtensions.TryGetItem(localTraits, startIndex, out var localTrait))
				{
					var traitScope = localTrait.Scope;
					if (!traitScope.Equals(targetScope))
					{
						// We walked off of the end of our elements, time to leave.
						yield break;
					}

					yield return localTrait;
					startIndex++;
				}
			}

			static IEnumerable<Trait> GetTraitsOverlaps(Trait[] localTraits, TraitScope targetScope)
			{
				var targetEnd = GetTargetEnd(targetScope);

				// Start at the first trait that does not end before the target scope starts.
				var index = EnumerableExtensions.IndexOf<Trait>(localTraits, t => GetTargetEnd(t.Scope) >= targetScope.StartIndex);

				while (EnumerableExtensions.TryGetItem(localTraits, index, out var localTrait)
					// Iterate until a trait starts after the end of the target scope.
					&& localTrait.Scope.StartIndex <= targetEnd)
				{
					// Look at the scope of the current trait to see if we're going past its end yet.
					if (!localTrait.Scope.Overlaps(targetScope))
					{
						// We surpassed the length, it's on to the next!
						index++;
						continue;
					}

					// If we get here, we are within range of each trait's specified start and end and we
					// can continue to iterate and produce results.
					yield return localTrait;

					// Prepare to read the next trait
					index++;
				}
			}

			static IEnumerable<Trait> GetTraitsContains(Trait[] localTraits, TraitScope targetScope)
			{
				var targetEnd = GetTargetEnd(targetScope);
				// Starts at the first trait with exactly the target scope, or where such a trait
				// would be inserted.
				var index = Math.Max(0, GetTraitStartOfScope(localTraits, targetScope));

				while (EnumerableExtensions.TryGetItem(localTraits, index, out var localTrait)
					// Iterate until a trait starts after the end of the target scope.
					&& localTrait.Scope.StartIndex <= targetEnd)
				{
					// Skip traits that are not inside the target scope.
					if (!targetScope.Contains(localTrait.Scope))
					{
						index++;
						continue;
					}

					// If we get here, we are within range of each trait's specified start and end and we can continue to iterate and produce results.
					yield return localTrait;

					// Prepare to read the next trait
					index++;
				}
			}

			/// <summary>
			/// Starts near the target scope's position in the sorted array, clamped to the last
			/// element, and walks back to index 0 returning each trait whose scope contains the
			/// target scope; every earlier trait is visited because a wide scope can start well
			/// before the target.
			/// </summary>
			static IEnumerable<Trait> GetTraitsContainedBy(Trait[] localTraits, TraitScope targetScope)
			{
				// Find the last trait that could be outside this range by finding the
				// last one starting before the trait.
				var index = Math.Min(localTraits.Length - 1, GetTraitStartOfScope(localTraits, targetScope, false));

				while (index >= 0)
				{
					// Get our trait.
					var localTrait = localTraits[index];

					// Return the trait if it has the same range or falls under the range.
					if (localTrait.Scope.Contains(targetScope))
					{
						yield return localTrait;
					}

					index--;
				}
			}

			// Slices each trait into the given scope and returns a new set of the sliced traits.
			public IEnumerable<Trait> SliceTraits(TraitScope scope, int offset, bool preserveGlobalTraits, Func<Trait, Trait> traitFilter)
			{
				var globalCount = _globalTraits.Length;
				// Entries whose trait cannot be sliced stay null, as do entries the filter maps to
				// null; CreateSet later drops every null, so the result can hold fewer traits than
				// this set.
				var sliced = new Trait[Count];

				// Copy and slice each new trait into the area of the array.
				for (int i = 0; i < sliced.Length; i++)
				{
					// Copy each trait into the next blank spot in the collection.
					// Check whether the trait is slicable by calling TrySlice.
					var trait = i < globalCount ? _globalTraits[i] : _localTraits[i - globalCount];

					if (trait.TrySlice(scope, offset, preserveGlobalTraits, out var newTrait))
					{
						sliced[i] = traitFilter != null
							? traitFilter(newTrait)
							: newTrait;
					}
				}

				// The scope length becomes the buffer size of the new set, so scope must carry a
				// length. Example: a scope of length 5 yields a set whose target scope is 0..5.
				var length = Validation.AssertValue(scope.Length);

				// Create a safe copy and pre-mark it as capped.
				var traits = new SafeArrayCopy(sliced) { Capped = true };

				// Capped is preset because every entry was just sliced; Ordered stays false, so
				// the sliced array is re-sorted before it is split.
				return CreateSet(_traitCreator, length, traits);
			}
		}

		#endregion
	}

}
