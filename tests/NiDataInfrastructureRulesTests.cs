/*
 * Exercises the descriptor and buffer layer directly: converter lookup between type pairs, slice
 * and compose argument checks, re-targeting an observer, unit conversion with SI prefixes, and
 * trait queries under each scope comparison. Buffers come from the default pools, and traits are
 * added to a writable buffer and read back through its readable view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NationalInstruments.DataInfrastructure;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Primitives;
using Xunit;

namespace Tests
{
    // The rules the DataInfrastructure jobs rest on: conversion paths and their losses, buffer and
    // composition errors, observer subscriptions, SI prefix arithmetic and trait scope comparisons.
    public class NiDataInfrastructureRulesTests
    {
        [Fact]
        public void ConversionPathsKeepTheWorstLossAndFindNoneWhereNoneExists()
        {
            // short -> double is lossless, double -> DateTime loses range for negative seconds.
            var toDate = DataTypeDescriptors.GetConverter<short, DateTime>();
            // 5 seconds becomes 5 × TicksPerSecond ticks from DateTime's zero point; -5 seconds
            // would fall before that, so the result is LossOfRange.
            Assert.Equal(ConversionResult.Lossless, toDate.TryConvert(5, out DateTime date));
            Assert.Equal(new DateTime(5 * TimeSpan.TicksPerSecond), date);
            Assert.Equal(ConversionResult.LossOfRange, toDate.TryConvert(-5, out date));

            // double to int can lose data, so no lossless converter exists, while short widens to
            // long without loss; Guid has no descriptor, so neither a converter nor an instance is
            // found.
            Assert.Null(DataTypeDescriptors.GetLosslessConverter<double, int>());
            Assert.NotNull(DataTypeDescriptors.GetLosslessConverter<short, long>());
            Assert.Null(DataTypeDescriptors.GetConverter<int, Guid>());
            Assert.Null(DataTypeDescriptors.GetDescriptorInstance<Guid>());
        }

        [Fact]
        public void BuffersAndCompositionRejectWrongInput()
        {
            var buffer = BufferPool.Default.GetBuffer(new[] { 1.0, 2.0 }, Unit.None);
            // Start 1 with length 5 runs past the end of the two-element buffer.
            Assert.ThrowsAny<ArgumentException>(() => buffer.Slice(1, 5));

            var array = new Array1DDescriptor<double>();
            // The second buffer holds int where the descriptor is for double; wrongSize below
            // pairs a three-sample interval buffer with the two-value double buffer.
            var wrongType = new IBuffer[] { SequenceBufferPool.CreateIntervalBuffer(2, Unit.None, 0, 1), BufferPool.Default.GetBuffer(new[] { 1, 2 }, Unit.None) };
            Assert.ThrowsAny<ArgumentException>(() => array.Compose(wrongType, null));
            var wrongSize = new IBuffer[] { SequenceBufferPool.CreateIntervalBuffer(3, Unit.None, 0, 1), buffer };
            Assert.ThrowsAny<ArgumentException>(() => array.Compose(wrongSize, null));
        }

        [Fact]
        public void ObserverFollowsOnlyTheObservedValue()
        {
            var first = new ObservableCollection<int>();
            var second = new ObservableCollection<int>();
            var observer = new ObservableCollectionDescriptor<ObservableCollection<int>, int>().GetValueObserver(first, null);
            int changes = 0;
            observer.ObservedValueChanged += (s, e) => changes++;
            // Replacing ObservedValue moves the subscription: changes to the old collection are no
            // longer reported, and changes to the new one are.
            observer.ObservedValue = second;
            first.Add(1);
            Assert.Equal(0, changes);
            second.Add(2);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void PrefixesAddAsPowersOfTen()
        {
            var kHz = ScientificUnit.Parse("kHz");
            // kHz and MHz differ by 10^3, so 1500 kHz converts to 1.5 MHz.
            Assert.True(kHz.TryConvert(ScientificUnit.Parse("MHz"), 1500.0, out double mHz));
            Assert.Equal(1.5, mHz, 12);
            var km = ScientificUnit.Parse("km");
            // km × km carries 10^3 × 10^3 = 10^6, so 2 km² becomes 2e6 m².
            Assert.True((km * km).TryConvert(ScientificUnit.Meter * ScientificUnit.Meter, 2.0, out double squareMeters));
            Assert.Equal(2e6, squareMeters, 6);
        }

        [Fact]
        public void PrefixedDerivedUnitKeepsItsScale()
        {
            // The k prefix on the derived unit J scales by 1000: 1 kJ = 1000 J.
            Assert.True(ScientificUnit.Parse("kJ").TryConvert(ScientificUnit.Parse("J"), 1.0, out double joules));
            Assert.Equal(1000.0, joules, 9);
        }

        [Fact]
        public void TraitQueriesCompareScopes()
        {
            var writable = BufferPool.Default.GetWritableBuffer<int>(6, Unit.None);
            writable.Traits.Add(new NamedValueTrait(new TraitScope(1, 2), "Note", 1));
            // The trait added to the writable buffer must show up in its readable view.
            var traits = writable.GetReadable().Traits;
            // count gives how many NamedValueTrait entries match the given scope under the given
            // comparison.
            Func<TraitScope, ScopeComparison, int> count = (scope, comparison) => traits.GetTraits(
                new TraitQueryOptions { TraitType = typeof(NamedValueTrait), Scope = scope, ScopeComparison = comparison }).Count();

            // As asserted, (0, 5) contains the trait's (1, 2) without equalling it, the single
            // scope 2 lies within it, and (4, 2) does not overlap it.
            Assert.Equal(1, count(new TraitScope(1, 2), ScopeComparison.Equals));
            Assert.Equal(0, count(new TraitScope(0, 5), ScopeComparison.Equals));
            Assert.Equal(1, count(new TraitScope(0, 5), ScopeComparison.Contains));
            Assert.Equal(1, count(new TraitScope(2), ScopeComparison.ContainedBy));
            Assert.Equal(0, count(new TraitScope(4, 2), ScopeComparison.Overlaps));
        }

        [Fact]
        public void TraitEndingOnTheLastSampleStaysLocal()
        {
            var writable = BufferPool.Default.GetWritableBuffer<int>(8, Unit.None);
            writable.Traits.Add(new NamedValueTrait(new TraitScope(5, 3), "Tail", 1));
            // Scope (5, 3) ends on the last of the 8 samples and must still be found by its own
            // scope and name; ?. yields null instead of throwing if it is missing.
            Assert.Equal(1, NamedValueTrait.GetNamedTrait(writable.GetReadable().Traits, new TraitScope(5, 3), "Tail")?.Value);
        }
    }
}
