/*
 * Each test builds its own inputs, mostly buffers from BufferPool.Default or SequenceBufferPool,
 * and asserts exact results. Descriptor tests reach operations by casting the object from
 * DataTypeDescriptors.GetDescriptorInstance to an operation interface. Buffer tests chain Slice,
 * Join, Transform and CopyTo, then dispose the source and check that reads fail. Trait, index-set,
 * unit and observer tests check computed values such as extreme indices, merged ranges, converted
 * magnitudes and capped scopes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments;
using NationalInstruments.DataInfrastructure;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Primitives;
using Xunit;

namespace Tests
{
    // The jobs of NationalInstruments.DataInfrastructure: descriptors and conversions, generic operations,
    // buffers, traits, index sets, units, decomposition and observation.
    public class NiDataInfrastructureTests
    {
        [Fact]
        public void DescribesTypesAndConvertsBetweenThem()
        {
            Assert.IsType<Int32Descriptor>(DataTypeDescriptors.GetDescriptorInstance<int>());

            var widen = DataTypeDescriptors.GetConverter<int, double>();
            // Widening int to double is reported as Lossless and keeps the value, 7 becoming 7.0.
            Assert.Equal(ConversionResult.Lossless, widen.TryConvert(7, out double d));
            Assert.Equal(7.0, d);
            Assert.NotNull(DataTypeDescriptors.GetLosslessConverter<int, double>());

            var narrow = DataTypeDescriptors.GetConverter<double, int>();
            // Narrowing 2.5 to int still writes a value, 2, but reports LossOfPrecision instead of
            // failing.
            Assert.Equal(ConversionResult.LossOfPrecision, narrow.TryConvert(2.5, out int i));
            Assert.Equal(2, i);

            // No descriptor converts short to TimeSpan directly: the search goes through other types.
            var multiStep = DataTypeDescriptors.GetConverter<short, TimeSpan>();
            Assert.NotNull(multiStep);
            // A short 3 arrives as three seconds, so the multi-step path treats the number as
            // seconds.
            Assert.Equal(ConversionResult.Lossless, multiStep.TryConvert((short)3, out TimeSpan span));
            Assert.Equal(TimeSpan.FromSeconds(3), span);
        }

        [Fact]
        public void OperatesGenericallyThroughDescriptors()
        {
            var int32 = (IOpAddition<int, int>)DataTypeDescriptors.GetDescriptorInstance<int>();
            Assert.Equal(5, int32.Add(2, 3));
            Assert.True(((IOpComparison<int>)int32).Compare(2, 3) < 0);

            var dbl = (IOpFormat<double>)DataTypeDescriptors.GetDescriptorInstance<double>();
            // Formatting with RoundTripFormat and parsing back must give exactly 1.25; Parse
            // receives a null format here.
            Assert.Equal(1.25, dbl.Parse(dbl.ToString(1.25, dbl.RoundTripFormat, CultureInfo.InvariantCulture), null, CultureInfo.InvariantCulture));
            Assert.False(dbl.TryParse("x", null, CultureInfo.InvariantCulture, out _));

            var time = DataTypeDescriptors.GetDescriptorInstance<PrecisionDateTime>();
            var start = new PrecisionDateTime(new DateTime(2020, 1, 2, 3, 4, 5));
            var later = ((IOpAddition<PrecisionDateTime, PrecisionTimeSpan>)time).Add(start, new PrecisionTimeSpan(1.5));
            // Difference undoes Add: later minus start gives back the 1.5 span that was added.
            Assert.Equal(new PrecisionTimeSpan(1.5), ((IOpSubtraction<PrecisionDateTime, PrecisionTimeSpan>)time).Difference(later, start));
            var format = (IOpFormat<PrecisionDateTime>)time;
            Assert.Equal(later, format.Parse(format.ToString(later, format.RoundTripFormat, CultureInfo.InvariantCulture), format.RoundTripFormat, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void TwoBuffersJoinedEachWayAtOnceDoNotDeadlock()
        {
            var first = BufferPool.Default.GetBuffer(new[] { 1, 2 }, Unit.None);
            var second = BufferPool.Default.GetBuffer(new[] { 3 }, Unit.None);
            // The two tasks join the same pair in opposite orders. Buffer.Join releases its own
            // store's lock before the static Join locks each store in turn; if it held its lock,
            // each task could wait on the other, and WaitAll would return false after 60 seconds.
            var firstWithSecond = Task.Run(() => { for (var i = 0; i < 20000; i++) first.Join(second, Unit.None); });
            var secondWithFirst = Task.Run(() => { for (var i = 0; i < 20000; i++) second.Join(first, Unit.None); });
            Assert.True(Task.WaitAll(new[] { firstWithSecond, secondWithFirst }, TimeSpan.FromSeconds(60)));
        }

        [Fact]
        public void BuffersSliceJoinTransformCopyAndDispose()
        {
            var buffer = BufferPool.Default.GetBuffer(new[] { 1, 2, 3, 4 }, Unit.None);
            // Slice takes a start index and a length: from index 1, two items give 2 and 3.
            Assert.Equal(new[] { 2, 3 }, buffer.Slice(1, 2).ToArray());
            var joined = buffer.Join(BufferPool.Default.GetBuffer(new[] { 5 }, Unit.None), Unit.None);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, joined.ToArray());
            // This slice crosses the seam of the join: index 3 is the last item of the first
            // buffer and index 4 is the appended 5.
            Assert.Equal(new[] { 4, 5 }, joined.Slice(3, 2).ToArray());
            var three = BufferPool.Join(new[] { buffer, buffer.Slice(0, 1), buffer }, Unit.None);
            // The joined data is 1,2,3,4 then 1 then 1,2,3,4; indices 3 to 6 are 4, 1, 1, 2.
            Assert.Equal(new[] { 4, 1, 1, 2 }, three.Slice(3, 4).ToArray());
            // Transform can change the element type, here producing a double buffer with doubled
            // values.
            Assert.Equal(new[] { 2.0, 4, 6, 8 }, buffer.Transform(x => x * 2.0, Unit.None, Enumerable.Empty<Trait>()).ToArray());
            var copy = new int[4];
            buffer.CopyTo(copy, 0);
            Assert.Equal(new[] { 1, 2, 3, 4 }, copy);

            Assert.Equal(new[] { 7, 7, 7 }, SequenceBufferPool.CreateConstantBuffer(3, Unit.None, 7).ToArray());
            Assert.Equal(new[] { 1.0, 1.5, 2.0 }, SequenceBufferPool.CreateIntervalBuffer(3, Unit.None, 1.0, 0.5).ToArray());

            // Dispose swaps the buffer's store through RawDataStore.Dispose, so IsDisposed turns
            // true and the indexer's next read throws ObjectDisposedException.
            buffer.Dispose();
            Assert.True(buffer.IsDisposed);
            Assert.ThrowsAny<ObjectDisposedException>(() => buffer[0]);
        }

        [Fact]
        public void ConstantBufferTakesFallbackWhereTransformFails()
        {
            var constant = SequenceBufferPool.CreateConstantBuffer(3, Unit.None, 7);
            // The transformer reports failure for every item, so all three results take the
            // fallback -1; only the values are checked here.
            var failed = constant.Transform((int v, out int r) => { r = v; return false; }, -1, Unit.None, Enumerable.Empty<Trait>());
            Assert.Equal(new[] { -1, -1, -1 }, failed.ToArray());
        }

        [Fact]
        public void TryParseInBaseRefusesEmptyInput()
        {
            var int32 = (IOpFormatInBase<int>)DataTypeDescriptors.GetDescriptorInstance<int>();
            // An empty string in base 16 must make TryParse return false.
            Assert.False(int32.TryParse("", 16, CultureInfo.InvariantCulture, out _));
        }

        [Fact]
        public void ApproximatesNegativeAndLargeDoublesAsRationals()
        {
            // The rational approximation of -e must match to 12 decimal places.
            Assert.Equal(-Math.E, (double)(RationalInt32)(-Math.E), 12);
            // 123456.789 converts exactly to 123456789 over 1000.
            Assert.Equal(new RationalInt32(123456789, 1000), (RationalInt32)123456.789);
        }

        [Fact]
        public void FindsTraitsByTypeScopeAndExtremes()
        {
            var writable = BufferPool.Default.GetWritableBuffer<double>(5, Unit.None);
            // ToList forces the lazy Select to run; without it no element would be written.
            new[] { 3.0, -1, 4, -1, 5 }.Select((v, n) => writable[n] = v).ToList();
            writable.Traits.Add(new NamedValueTrait("Gain", 2.5));
            writable.Traits.Add(new NamedValueTrait(new TraitScope(1, 2), "Note", "mid"));
            var buffer = writable.GetReadable();

            Assert.Equal(2.5, NamedValueTrait.GetNamedTrait(buffer.Traits, TraitScope.BufferScope, "Gain").Value);
            // The query scope covering indices 0 and 1 overlaps the Note scope covering 1 and 2 at
            // index 1.
            var inRange = buffer.Traits.GetTraits(new TraitQueryOptions { TraitType = typeof(NamedValueTrait), Scope = new TraitScope(0, 2), ScopeComparison = ScopeComparison.Overlaps });
            Assert.Contains(inRange.Cast<NamedValueTrait>(), t => t.Name == "Note");

            // CreateMissingTraits makes the query compute extremes: in 3, -1, 4, -1, 5 the minimum
            // -1 sits at indices 1 and 3 and the maximum 5 at index 4.
            var extremes = buffer.Traits.GetTraits(new TraitQueryOptions { TraitType = typeof(ExtremeSamplesTrait), Scope = TraitScope.BufferScope, ScopeComparison = ScopeComparison.Equals, CreateMissingTraits = true })
                                 .Cast<ExtremeSamplesTrait>().Single();
            Assert.Equal(new[] { 1, 3 }, extremes.MinimumIndices);
            Assert.Equal(new[] { 4 }, extremes.MaximumIndices);
        }

        [Fact]
        public void IndexSetsUniteAndContain()
        {
            // TraitScope(5, 2) covers 5 and 6, so the union is 1, 2, 3, 5, 6, 7, and 5 to 7 merge
            // into one range of length 3.
            var set = IndexSet.Union(new[] { IndexSet.Create(new[] { 1, 2, 3, 7 }), IndexSet.Create(new TraitScope(5, 2)) });
            Assert.True(set.Contains(6));
            Assert.False(set.Contains(4));
            Assert.Equal(new[] { 1, 2, 3, 5, 6, 7 }, set.Values);
            Assert.Equal(new[] { new TraitScope(1, 3), new TraitScope(5, 3) }, set.Ranges);
        }

        [Fact]
        public void ParsesFormatsAndConvertsUnits()
        {
            var kmPerS = ScientificUnit.Parse("km/s");
            Assert.Equal(kmPerS, ScientificUnit.Parse(kmPerS.ToString()));
            var ms = ScientificUnit.Parse("ms");
            Assert.Equal(SIPrefix.Milli, ms.Prefix);

            // 1500 milliseconds converts to 1.5 seconds.
            Assert.True(ms.TryConvert(ScientificUnit.Second, 1500.0, out double seconds));
            Assert.Equal(1.5, seconds, 12);
            // A converter from seconds to milliseconds turns 2 into 2000.
            Assert.True(ScientificUnit.Second.GetConverter<double>(ms).TryConvert(2.0, out double millis));
            Assert.Equal(2000.0, millis, 9);
            // Time and length share no dimension, so no conversion is offered.
            Assert.False(ScientificUnit.Second.CanConvert<double>(ScientificUnit.Meter));
        }

        [Fact]
        public void DecomposesComposesAndObservesValues()
        {
            var array = new Array1DDescriptor<double>();
            var buffers = array.Decompose(new[] { 1.0, 2.0 }, null);
            Assert.Equal(new[] { 0, 1 }, ((Buffer<int>)buffers[0]).ToArray());
            // Compose must rebuild the original array from the buffers that Decompose produced.
            Assert.Equal(new[] { 1.0, 2.0 }, array.Compose(buffers, null));

            var values = new ObservableCollection<int> { 4 };
            var descriptor = (IOpObservable<ObservableCollection<int>>)DataTypeDescriptors.GetDescriptorInstance<ObservableCollection<int>>();
            var observer = descriptor.GetValueObserver(values, null);
            IList<IBuffer> changed = null;
            // The handler keeps the buffers from the latest change event; after Add, the second
            // one holds both items, 4 and 9.
            observer.ObservedValueChanged += (s, e) => changed = e.Buffers;
            values.Add(9);
            Assert.Equal(new[] { 4, 9 }, ((Buffer<int>)changed[1]).ToArray());
        }

        [Fact]
        public void TraitsPastTheBufferEndAreCappedToIt()
        {
            var buffer = BufferPool.Default.GetBuffer(new double[5], Unit.None);
            buffer.Traits.Add(new NamedValueTrait(new TraitScope(1, 5), "Note", "tail"));
            // A scope starting at 1 with length 5 would reach index 5 in a five-item buffer, so it
            // is capped to length 4.
            Assert.Equal(new TraitScope(1, 4), buffer.Traits.Single().Scope);
        }
    }
}
