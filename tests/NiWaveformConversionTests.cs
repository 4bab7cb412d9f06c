/*
 * Tests the general converter. It covers scalars, times, arrays and waveforms built from plain
 * arrays, and its refusal of unknown pairs and out-of-range times. It also checks text round trips
 * of precise times under a culture other than the invariant one.
 */
using System;
using System.Globalization;
using NationalInstruments;
using Xunit;

public class NiWaveformConversionTests
{
    [Fact]
    public void DataConverterJob()
    {
        // 3.7 rounds to 4 rather than truncating to 3.
        Assert.Equal(4, DataConverter.Convert<int>(3.7));
        Assert.Equal("2.5", DataConverter.Convert<string>(2.5));
        // A double is read as seconds from DateTime.MinValue, so 10.0 is ten seconds past it.
        Assert.Equal(new DateTime(1, 1, 1, 0, 0, 10), DataConverter.Convert<DateTime>(10.0));
        var time = new PrecisionDateTime(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
        Assert.Equal(time.ToDateTime(), DataConverter.Convert<DateTime>(time));
        Assert.Equal(new[] { 1.0, 2.0 }, DataConverter.Convert<double[]>(new[] { 1, 2 }));
        Assert.Equal(new[] { new ComplexDouble(1, 2) }, DataConverter.Convert<ComplexDouble[]>(new[] { new ComplexSingle(1, 2) }));

        Assert.Equal(new[] { 1.0, 2.0 }, DataConverter.Convert<AnalogWaveform<double>>(new[] { 1.0, 2.0 }).GetRawData());
        // Each row of the 2D array becomes one waveform, giving two.
        Assert.Equal(2, DataConverter.Convert<AnalogWaveform<int>[]>(new[,] { { 1 }, { 2 } }).Length);
        // One short sample gives 16 signals, one for each of its bits.
        Assert.Equal(16, DataConverter.Convert<DigitalWaveform>(new short[] { 3 }).Signals.Count);
        Assert.Equal(new ComplexInt16(1, 1), DataConverter.Convert<ComplexWaveform<ComplexInt16>>(new[] { new ComplexInt16(1, 1) }).GetRawData()[0]);
    }

    [Fact]
    public void UnknownPairsAndOutOfRangeTimesAreRefused()
    {
        // CanConvert reports an unknown pair as false, while Convert on the same pair throws
        // InvalidCastException.
        Assert.False(DataConverter.CanConvert<DigitalWaveform>(new double[] { 1 }));
        Assert.ThrowsAny<InvalidCastException>(() => DataConverter.Convert<DigitalWaveform>(new double[] { 1 }));
        // A negative number of seconds falls before DateTime.MinValue and is refused.
        Assert.ThrowsAny<ArgumentException>(() => DataConverter.Convert<DateTime>(-1.0));
    }

    [Fact]
    public void PreciseTimeTextRoundTripsInTheCurrentCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // German formatting uses a comma as the decimal separator, so the round trip only works if
        // formatting and parsing both use the current culture. The finally block restores the
        // caller's culture for later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var time = new PrecisionDateTime(new DateTime(2020, 1, 2, 3, 4, 5));
            Assert.Equal(time, DataConverter.Convert<PrecisionDateTime>(DataConverter.Convert<string>(time)));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
