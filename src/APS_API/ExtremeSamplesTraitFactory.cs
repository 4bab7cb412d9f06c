using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Represents the calculation process for creating <see cref="ExtremeSamplesTrait" /> trait over buffers.
    /// </summary>
    public sealed class ExtremeSamplesTraitFactory : TraitFactory
    {
        private const string LogName = "ExtremeSamplesTrait Factory";

        /// <summary>
        /// Initializes new instance of <see cref="ExtremeSamplesTraitFactory"/>.
        /// </summary>
        public ExtremeSamplesTraitFactory()
        {
        }

        /// <summary>
        /// Gets the type of trait created or aggregated by the receiver.
        /// </summary>
        public override Type TraitType
        {
            get { return typeof(ExtremeSamplesTrait); }
        }

        /// <summary>
        /// Returns the display name of the current factory.
        /// </summary>
        /// <returns>The display name of the current factory.</returns>
        public override string ToString()
        {
            return (GetType().GetDisplayName());
        }

        #region Static Fields

        /// <summary>
        /// Only int, double and DateTime buffers get a factory; each element type is paired with
        /// the descriptor type that supplies its comparisons.
        /// </summary>
        private static readonly IGenericMaker<Func<object>> factoryCtorMaker = 
            // ReSharper disable once RedundantTypeArgumentsOfMethod
            GenericMemberUtility.CreateTypeMaker<object>(typeof(Factory<,>))
                                .Cache(() => new Factory<int, Int32Descriptor>(), Tuple.Create(typeof(int), typeof(Int32Descriptor)))
                                .Cache(() => new Factory<double, DoubleDescriptor>(), Tuple.Create(typeof(double), typeof(DoubleDescriptor)))
                                .Cache(() => new Factory<DateTime, TimeDescriptor>(), Tuple.Create(typeof(DateTime), typeof(TimeDescriptor)));

        #endregion // Static Fields
        #region Methods

        #region Instance Methods

        /// <summary>
        /// Creates traits over a range within a buffer.
        /// </summary>
        /// <remarks>Use this method to add traits the receiver is capable of creating for a <see cref="Buffer{T}" />.</remarks>
        /// <typeparam name="TData">The type of data stored in the buffer.</typeparam>
        /// <param name="buffer">A <see cref="Buffer{T}" /> from which the trait is being created.</param>
        /// <param name="scope">A <see cref="TraitScope" /> on which to add and aggregate traits.</param>
        /// <param name="invalidSamples">A sorted list of sample indices that indicate samples to be excluded in the computation of the trait.</param>
        protected override IEnumerable<Trait> CreateCore<TData>(Buffer<TData> buffer, TraitScope scope, IList<int> invalidSamples)
        {
            Func<object> factoryCtor = factoryCtorMaker.Make(typeof(TData));
            // A null constructor means TData is not one of the cached element types, so no trait
            // is produced; an empty scope also produces none.
            if (factoryCtor == null || scope.IsEmptyScope)
                return Enumerable.Empty<Trait>();
            IFactory<TData> factory = Validation.AssertType<IFactory<TData>>(factoryCtor());
            return factory.Create(buffer, scope, invalidSamples);
        }

        /// <summary>
        /// Aggregate traits to create a trait over buffer.
        /// </summary>
        /// <typeparam name="TData">The type of data in the buffer.</typeparam>
        /// <param name="buffer">A <see cref="Buffer{T}" /> from which the trait is being created.</param>
        /// <param name="traits">An array of traits to be aggregated into a new trait.</param>
        /// <returns>Returns a trait of the type <see cref="TraitType" />.</returns>
        /// <remarks>
        /// <para>Use this method to aggregate existing traits that pertain to the <see cref="Buffer{T}" />
        /// to create an aggregate trait. You cannot modify the passed in traits in any way. You can only 
        /// return a trait of the appropriate type based on the result of your aggregate calculation.</para>
        /// </remarks>
        protected override Trait AggregateCore<TData>(Buffer<TData> buffer, Trait[] traits)
        {
            Func<object> factoryCtor = factoryCtorMaker.Make(typeof(TData));
            // Unsupported element types aggregate to null rather than throwing.
            if (factoryCtor == null)
                return null;
            IFactory<TData> factory = Validation.AssertType<IFactory<TData>>(factoryCtor());
            return factory.Aggregate(buffer, traits);
        }

        #endregion
        #endregion

        private interface IFactory<TData>
        {
            /// <summary>
            ///     Creates traits over a range within a buffer.
            /// </summary>
            /// <remarks>Use this method to add traits the receiver is capable of creating for a <see cref="Buffer{T}" />.</remarks>
            /// <param name="buffer">A <see cref="Buffer{T}" /> from which the trait is being created.</param>
            /// <param name="scope">A <see cref="TraitScope" /> on which to add and aggregate traits.</param>
            /// <param name="invalidSamples">A sorted list of sample indices that indicate samples to be excluded in the computation of the trait.</param>
            IEnumerable<Trait> Create(Buffer<TData> buffer, TraitScope scope, IList<int> invalidSamples);

            /// <summary>
            ///     Aggregate traits to create a trait over buffer.
            /// </summary>
            /// <param name="buffer">A <see cref="Buffer{T}" /> from which the trait is being created.</param>
            /// <param name="traits">An array of traits to be aggregated into a new trait.</param>
            /// <returns>Returns a trait of the type <see cref="TraitType" />.</returns>
            /// <remarks>
            ///     <para>
            ///         Use this method to aggregate existing traits that pertain to the <see cref="Buffer{T}" />
            ///         to create an aggregate trait. You cannot modify the passed in traits in any way. You can only
            ///         return a trait of the appropriate type based on the result of your aggregate calculation.
            ///     </para>
            /// </remarks>
            Trait Aggregate(Buffer<TData> buffer, Trait[] traits);
        }

        private sealed class Factory<TData, TOperations> : IFactory<TData>
            where TOperations : struct, IOpComparison<TData>
        {
            /// <summary>
            /// TOperations is a struct, so a single static instance is shared by every call for
            /// this closed type and its methods are called without boxing.
            /// </summary>
            private static readonly TOperations operations = new TOperations();

            /// <summary>
            ///     Creates traits over a range within a buffer
            /// </summary>
            /// <remarks>Use this method to add traits the receiver is capable of creating for a <see cref="Buffer{T}" />.</remarks>
            public IEnumerable<Trait> Create(Buffer<TData> buffer, TraitScope scope, IList<int> invalidSamples)
            {
                Log.Verbose(LogName, "Creating ExtremeSamplesTrait over {0} in {1}.", scope, buffer);

                // Scopes reaching here are concrete ranges, because TraitFactory.Create replaces
                // the buffer-wide scope; the scan below treats EndIndex as inclusive.
                int shapeBeginIndex = scope.StartIndex.AssertValue();
                int shapeEndIndex = scope.EndIndex.AssertValue();
                // Cursor into the reused-trait ranges, passed to SkipRangeIfInvalidSample as entry
                // index (minIndex), range start (afterMaxIndex) and range end (maxIndex); -1 makes
                // the first call load the first range.
                int minIndex = -1;
                int maxIndex = -1;
                int afterMaxIndex = -1;

                // CreateTrait fills this with the spans of existing traits whose results are
                // reused, so the scan skips those samples instead of reading them again.
                List<int> invalidTraitImpactedSamples = new List<int>();
                TraitQueryOptions queryOptions = new TraitQueryOptions { TraitType = typeof(ExtremeSamplesTrait), Scope = scope, ScopeComparison = ScopeComparison.Overlaps };
                // With no usable overlapping trait, start from Empty so both index lists begin
                // empty.
                ExtremeSamplesTrait existingTrait = CreateTrait(buffer, buffer.Traits.GetTraits(queryOptions), scope, invalidTraitImpactedSamples) ?? ExtremeSamplesTrait.Empty;
                List<int> rangesToUpdate = CreateRangesToUpdate(buffer, scope, shapeBeginIndex, shapeEndIndex);
                int monotonicRangeStart = -1;
                int monotonicRangeEnd = -1;
                int monotonicRangeNext = -1;
                // Without monotonic runs, the run start and end are parked at buffer.Size; no
                // sample index reaches that, so the null range list is never read.
                if (rangesToUpdate == null)
                    monotonicRangeNext = monotonicRangeEnd = buffer.Size;

                int invalidEntryIndex = -1;
                int scopeIndex = invalidSamples.GetNextIndexValue(ref invalidEntryIndex, shapeBeginIndex);
                Log.Verbose(LogName, "Testing unvisited samples over {0} in {1}.", scope, buffer);
                int scalar = 0;
                // Copied into lists because UpdateTrait clears and appends them as better values
                // appear.
                IList<int> minimums = existingTrait.MinimumIndexSet.ToList();
                IList<int> maximums = existingTrait.MaximumIndexSet.ToList();
                // The default value is only a placeholder: with an empty index list the first
                // valid sample is accepted without being compared to it.
                TData extremeMinValue = minimums.Count == 0 ? default(TData) : buffer[minimums[0]];
                TData extremeMaxValue = maximums.Count == 0 ? default(TData) : buffer[maximums[0]];

                // Each sample takes one branch: inside a reused trait span (jump to its end), an
                // invalid sample (advance the invalid cursor), or a sample to evaluate.
                for (int index = shapeBeginIndex; index <= shapeEndIndex; index++)
                {
                    if (SkipRangeIfInvalidSample(index, invalidTraitImpactedSamples, ref minIndex, ref afterMaxIndex, ref maxIndex, invalidSamples, ref invalidEntryIndex, ref scopeIndex))
                    {
                        // Jump to the span end; the loop increment resumes on the first sample
                        // after it.
                        index = maxIndex;
                    }
                    else if (index == scopeIndex)
                    {
                        // Invalid samples are skipped and the cursor moves on so the next invalid
                        // index can be matched.
                        scopeIndex = invalidSamples.GetNextIndexValue(ref invalidEntryIndex);
                    }
                    else
                    {
                        TData value = buffer[index];
                        // Samples that IsDefined rejects and infinite values never become
                        // extremes.
                        if (operations.IsDefined(value) && !operations.IsInfinite(value))
                        {
                            // -1 tracks minimums and 1 maximums; an equal value adds its index, a
                            // strictly better one replaces the list.
                            UpdateTrait(ref extremeMinValue, value, index, minimums, -1);
                            UpdateTrait(ref extremeMaxValue, value, index, maximums, 1);
                            ++scalar;
                            // Inside a monotonic run the extremes can only be at its ends, so
                            // after this sample only the run's last valid sample is compared and
                            // the interior is skipped.
                            if (SkipRangeIfInvalidSample(index, rangesToUpdate, ref monotonicRangeStart,
                                                         ref monotonicRangeNext, ref monotonicRangeEnd, invalidSamples, ref invalidEntryIndex, ref scopeIndex))
                            {
                                int endInvalid = 0;
                                // Entries just before invalidEntryIndex are invalid samples at or
                                // before the run end; count the consecutive block ending exactly
                                // at it. A run ending at 20 with invalid 19 and 20 just before the
                                // cursor gives end 18.
                                while (endInvalid < invalidEntryIndex && invalidSamples[invalidEntryIndex - endInvalid - 1] == (monotonicRangeEnd - endInvalid))
                                    ++endInvalid;
                                int end = monotonicRangeEnd - endInvalid;
                                value = buffer[end];
                                UpdateTrait(ref extremeMinValue, value, end, minimums, -1);
                                UpdateTrait(ref extremeMaxValue, value, end, maximums, 1);
                                ++scalar;
                                // Continue after the run; its interior samples are never read.
                                index = monotonicRangeEnd;
                            }
                        }
                    }
                }
                
                Log.Verbose(LogName, "Visited {0} samples over {1} in {2}.", scalar, scope, buffer);
                ExtremeSamplesTrait trait = new ExtremeSamplesTrait(scope, minimums, maximums);
                // The summary string is only built when Info logging is on.
                if (Log.IsInfoEnabled)
                    Log.Info(LogName, "Created ExtremeSamplesTrait over {0} in {1} {2} and {3}.", scope, buffer, minimums.Count == 1 ? "with one minimum at " + minimums[0] : "referencing " + minimums.Count + " minimums", maximums.Count == 1 ? "one maximum at " + maximums[0] : (minimums.Count == 1 ? "referencing " : null) + maximums.Count + " maximums");
                return new Trait[] { trait };
            }

            /// <summary>
            ///     Aggregate traits to create a trait over buffer.
            /// </summary>
            /// <param name="buffer">A <see cref="Buffer{T}" /> from which the trait is being created.</param>
            /// <param name="traits">An array of traits to be aggregated into a new trait.</param>
            /// <returns>Returns a trait of the type <see cref="TraitType" />.</returns>
            /// <remarks>
            ///     <para>
            ///         Use this method to aggregate existing traits that pertain to the <see cref="Buffer{T}" />
            ///         to create an aggregate trait. You cannot modify the passed in traits in any way. You can only
            ///         return a trait of the appropriate type based on the result of your aggregate calculation.
            ///     </para>
            /// </remarks>
            public Trait Aggregate(Buffer<TData> buffer, Trait[] traits)
            {
                Log.Verbose(LogName, "Aggregating {0} trait{1} from {2}.", traits.Length, Log.Plural(traits.Length), buffer);

                ExtremeSamplesTrait existingTrait = CreateTrait(buffer, traits, TraitScope.BufferScope, null);

                Log.Info(LogName, "Aggregated {0} trait{1} from {2} to {3}", traits.Length, Log.Plural(traits.Length), buffer, existingTrait);
                return (existingTrait);
            }

            /// <summary>
            /// Merges the extreme index sets of traits, clipped to filterScope. A non-null
            /// invalidTraitImpactedSamples also collects the spans of traits that can be reused;
            /// null means plain aggregation. Returns null when no trait was processed.
            /// </summary>
            private static ExtremeSamplesTrait CreateTrait(Buffer<TData> buffer, IEnumerable<Trait> traits, TraitScope filterScope, List<int> invalidTraitImpactedSamples)
            {
                if (invalidTraitImpactedSamples != null)
                    Log.Verbose(LogName, "Aggregating existing traits over {0} in {1}.", filterScope, buffer);
                int minStartIndex = Int32.MaxValue;
                int maxEndIndex = Int32.MinValue;
                List<int> minimums = new List<int>();
                List<int> maximums = new List<int>();
                foreach (ExtremeSamplesTrait trait in traits.Cast<ExtremeSamplesTrait>())
                {
                    TraitScope traitScope = trait.Scope;
                    int traitStartIndex = traitScope.StartIndex.AssertValue();
                    // Stops at the first trait starting past the filter scope, which relies on
                    // traits arriving ordered by start index.
                    if (traitStartIndex > filterScope.EndIndex) break;
                    if (traitStartIndex < minStartIndex) minStartIndex = traitStartIndex;
                    int traitEndIndex = traitScope.EndIndex.AssertValue();
                    if (traitEndIndex > maxEndIndex) maxEndIndex = traitEndIndex;
                    IndexSet minimumIndexSet = trait.MinimumIndexSet.InScope(filterScope);
                    IndexSet maximumIndexSet = trait.MaximumIndexSet.InScope(filterScope);
                    // Sets are merged by value: a set that ties adds its indices, one that beats
                    // the current extreme replaces them.
                    AddIndices(buffer, minimums, minimumIndexSet, -1);
                    AddIndices(buffer, maximums, maximumIndexSet, 1);
                    if (invalidTraitImpactedSamples != null)
                    {
                        // A trait is reused only if neither side is rejected; the maximum side is
                        // checked only when the minimum side passed. A side is rejected only when
                        // its clipped set is empty, so nothing was merged for it above.
                        bool pass = !IndexSetFlushBye(minimumIndexSet, trait.MinimumIndexSet, buffer, minimums, -1) &&
                                    !IndexSetFlushBye(maximumIndexSet, trait.MaximumIndexSet, buffer, maximums, 1);
                        Log.Verbose(LogName, "{0} trait into aggregate results: {1}", pass ? "Incorporating" : "Could not incorporate", trait);
                        // Reused spans are skipped by the scan, since their extremes are already
                        // merged.
                        if (pass)
                            AddRange(invalidTraitImpactedSamples, traitStartIndex, traitEndIndex);
                    }
                }
                if (invalidTraitImpactedSamples != null)
                {
                    // Each range takes two entries, a start and an end, so half the count is the
                    // number of reused traits.
                    int sampleCount = invalidTraitImpactedSamples.Count / 2;
                    Log.Verbose(LogName, "Used {0} existing trait{1} over {2} in {3}.", sampleCount, Log.Plural(sampleCount), filterScope, buffer);
                }
                AddSingles(invalidTraitImpactedSamples, buffer.Size);
                // Computed in long: with no traits the bounds stay at Int32.MaxValue and
                // Int32.MinValue, giving 1 - 2147483648 - 2147483647 = -4294967294, which would
                // wrap in int. Traits spanning 10..19 and 15..29 give start 10, length 20.
                long scopeLength = 1L + maxEndIndex - minStartIndex;
                return scopeLength <= 0
                           ? null
                           : new ExtremeSamplesTrait(new TraitScope(minStartIndex, (int)scopeLength), minimums, maximums);
            }

            /// <summary>
            /// Advances a range cursor to the first range ending at or after index and reports
            /// whether index lies in it. Ranges must be ascending and end with the buffer.Size
            /// sentinel so the loop stops inside the list.
            /// </summary>
            private static bool SkipRangeIfInvalidSample(int index, IList<int> invalidRanges, ref int rangeEntryIndex, ref int skipStartIndex, ref int currentEndIndex, IList<int> invalidSamples, ref int sampleEntryIndex, ref int sampleScopeIndex)
            {
                // Starts fill the first half of invalidRanges and ends the second, so the start at
                // entry i pairs with the end at i + Count / 2.
                for (; currentEndIndex < index; currentEndIndex = invalidRanges[rangeEntryIndex + invalidRanges.Count / 2])
                    skipStartIndex = invalidRanges.GetNextIndexValue(ref rangeEntryIndex);
                bool result = index >= skipStartIndex && index <= currentEndIndex;
                // Invalid samples inside a skipped range are passed over with it, so the sample
                // cursor jumps to the first invalid index after currentEndIndex.
                if (result && sampleScopeIndex >= 0 && sampleScopeIndex <= currentEndIndex)
                    sampleScopeIndex = invalidSamples.GetNextIndexValue(ref sampleEntryIndex, currentEndIndex + 1);
                return result;
            }

            private static void UpdateTrait(ref TData oldTrait, TData value, int index, IList<int> indices, int scalar)
            {
                if (IsEqualToOrMoreScalarLessThan(oldTrait, value, indices, scalar))
                {
                    oldTrait = value;
                    indices.Add(index);
                }
            }

            /// <summary>
            /// All indices in one set share one value, so only the first is compared; the whole set
            /// is added on a tie or a better value, and an empty set adds nothing.
            /// </summary>
            private static void AddIndices(Buffer<TData> buffer, IList<int> indices, IndexSet indexSet, int scalar)
            {
                foreach (int addIndex in indexSet.Values)
                {
                    TData newIndexValue = buffer[addIndex];
                    if (indices.Count == 0 || IsEqualToOrMoreScalarLessThan(buffer[indices[0]], newIndexValue, indices, scalar))
                        indices.AddRange(indexSet.Values);
                    break;
                }
            }

            /// <summary>
            /// An empty list accepts any value, so the first candidate needs no real old value.
            /// </summary>
            private static bool IsEqualToOrMoreScalarLessThan(TData oldValue, TData newValue, IList<int> indices, int scalar)
            {
                if (indices.Count == 0)
                    return true;
                int compareResult;
                bool isEqualToOrMoreScalarLessThan = IsEqualToOrMoreScalarLessThan(oldValue, newValue, scalar, out compareResult);
                // Only a strictly better value discards the old indices. For maximums [4] at value
                // 7, a 7 at index 9 gives [4, 9], then an 8 at index 10 gives [10].
                if (isEqualToOrMoreScalarLessThan && compareResult != 0)
                    indices.Clear();
                return isEqualToOrMoreScalarLessThan;
            }

            private static bool IsEqualToOrMoreScalarLessThan(TData oldData, TData newData, int scalar, out int compareResult)
            {
                // Compare(new, old) times scalar is non-negative when new is no greater (scalar
                // -1) or no smaller (scalar 1).
                compareResult = operations.Compare(newData, oldData);
                return compareResult * scalar >= 0;
            }

            /// <summary>
            /// True when this side of the trait cannot be reused: it has extremes, none lie in
            /// scope, and either nothing has been gathered yet or the sample at its index set's
            /// scope start strictly beats the gathered extreme.
            /// </summary>
            private static bool IndexSetFlushBye(IndexSet inScope, IndexSet indexSet, Buffer<TData> buffer, IList<int> indices, int scalar)
            {
                if (!inScope.IsEmpty || indexSet.IsEmpty)
                    return false; // If we've got points in scope, or the original index set is empty, we don't need to do anything.
                if (indices.Count == 0)
                    return true;
                int originalIndex = indices[0];
                TraitScope originalScope = indexSet.Scope;
                int originalStart = originalScope.StartIndex.AssertValue();
                TData originalValue = buffer[originalIndex];
                TData indexSetValue = buffer[originalStart];
                int compareResult;
                if (IsEqualToOrMoreScalarLessThan(originalValue, indexSetValue, scalar, out compareResult))
                    return compareResult != 0;
                return false;
            }

            /// <summary>
            /// Collects monotonic runs overlapping the scope, clipped to it, in the same start/end
            /// layout as the reused ranges. Returns null when none qualify.
            /// </summary>
            private static List<int> CreateRangesToUpdate(Buffer<TData> buffer, TraitScope scope, int shapeBeginIndex, int shapeEndIndex)
            {
                Log.Verbose(LogName, "Determining monotonic ranges over {0} in {1}.", scope, buffer);
                List<int> rangesToUpdate = null;
                TraitQueryOptions monotonicityQueryOptions = new TraitQueryOptions { TraitType = typeof(MonotonicityTrait), Scope = scope, ScopeComparison = ScopeComparison.Overlaps };
                foreach (MonotonicityTrait monotonicityTrait in buffer.Traits.GetTraits(monotonicityQueryOptions))
                {
                    // An open start is treated as 0 and an open end as the scope end.
                    int start = Math.Max(shapeBeginIndex, monotonicityTrait.Scope.StartIndex ?? 0);
                    int end = Math.Min(shapeEndIndex, monotonicityTrait.Scope.EndIndex ?? shapeEndIndex);
                    // A run needs at least one interior sample to save any reads; 5..6 has none
                    // and is left out.
                    if (monotonicityTrait.IsMonotonic && (start + 1) < end)
                    {
                        if (rangesToUpdate == null)
                            rangesToUpdate = new List<int>();
                        AddRange(rangesToUpdate, start, end);
                    }
                }
                int rangeCount = rangesToUpdate == null ? 0 : rangesToUpdate.Count / 2;
                Log.Verbose(LogName, "Found {0} monotonic range{1} over {2} in {3}.", rangeCount, Log.Plural(rangeCount), scope, buffer);
                AddSingles(rangesToUpdate, buffer.Size);
                return rangesToUpdate;
            }

            /// <summary>
            /// Inserting at the middle keeps starts in the first half and ends in the second:
            /// adding 3..7 then 10..12 gives [3, 10, 7, 12].
            /// </summary>
            private static void AddRange(List<int> ranges, int start, int end)
            {
                ranges.Insert(ranges.Count / 2, start);
                ranges.Add(end);
            }
            /// <summary>
            /// The sentinel range buffer.Size..buffer.Size lies past every sample index, so range
            /// scans always stop inside the list.
            /// </summary>
            private static void AddSingles(List<int> ranges, int bufferSize)
            {
                if (ranges != null)
                {
                    AddRange(ranges, bufferSize, bufferSize);
                }
            }
        }
    }
}
