/*
 * Tests waveform timing in its plain and precise forms. It covers the three interval modes, how
 * stamps follow from start, offset and interval, conversion between the two forms, and text round
 * trips through the type's TypeConverter. RoundTrip formats and parses with the invariant culture,
 * so the result does not depend on machine settings.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using NationalInstruments;
using Xunit;

public class NiWaveformTimingTests
{
    static T RoundTrip<T>(T timing)
    {
        var converter = TypeDescriptor.GetConverter(typeof(T));
        var text = converter.ConvertToString(null, CultureInfo.InvariantCulture, timing);
        return (T)converter.ConvertFromString(null, CultureInfo.InvariantCulture, text);
    }

    [Fact]
    public void WaveformTimingJob()
    {
        var start = new DateTime(2020, 1, 1, 12, 0, 0, DateTimeKind.Utc);
        var none = WaveformTiming.CreateWithNoInterval(start);
        // The arguments are interval, start and offset. A stamp is start plus offset plus index
        // times interval, so sample 2 is at 1000 + 2*10 = 1020 ms.
        var regular = WaveformTiming.CreateWithRegularInterval(TimeSpan.FromMilliseconds(10), start, TimeSpan.FromSeconds(1));
        var irregular = WaveformTiming.CreateWithIrregularInterval(new[] { start, start.AddSeconds(3) });
        Assert.Equal(WaveformSampleIntervalMode.None, none.SampleIntervalMode);
        Assert.Equal(WaveformSampleIntervalMode.Irregular, irregular.SampleIntervalMode);
        Assert.Equal(start.AddMilliseconds(1020), regular.GetTimeStamps(3)[2]);
        // Irregular timing returns the given stamps as they are.
        Assert.Equal(start.AddSeconds(3), irregular.GetTimeStamps(2)[1]);

        var precise = PrecisionWaveformTiming.FromWaveformTiming(regular);
        Assert.Equal(WaveformSampleIntervalMode.Regular, precise.SampleIntervalMode);
        // The precise copy keeps the offset, so sample 1 is 1000 + 10 = 1010 ms after the start.
        Assert.Equal(new PrecisionDateTime(start.AddMilliseconds(1010)), precise.GetTimeStamps(2)[1]);
        Assert.Equal(regular, precise.ToWaveformTiming());

        Assert.Equal(regular, RoundTrip(regular));
        Assert.Equal(none, RoundTrip(none));
    }

    [Fact]
    public void PrecisionTimingTextTellsOffsetsFromTimeStamps()
    {
        // This timing has an offset but no time stamp, so its text must keep the two apart for
        // parsing to restore the same kind of value.
        var withOffset = PrecisionWaveformTiming.CreateWithRegularInterval(PrecisionTimeSpan.FromSeconds(0.5), PrecisionTimeSpan.FromSeconds(1));
        Assert.Equal(withOffset, RoundTrip(withOffset));
        var offsetOnly = PrecisionWaveformTiming.CreateWithNoInterval(PrecisionTimeSpan.FromSeconds(2));
        Assert.Equal(offsetOnly, RoundTrip(offsetOnly));
        var stamped = PrecisionWaveformTiming.CreateWithRegularInterval(PrecisionTimeSpan.FromMilliseconds(1), new PrecisionDateTime(new DateTime(2021, 11, 5, 14, 7, 33, 125)));
        Assert.Equal(stamped, RoundTrip(stamped));
        // Text that begins with a mode name and a colon parses into that mode with the given time
        // stamp.
        var parsed = (PrecisionWaveformTiming)TypeDescriptor.GetConverter(typeof(PrecisionWaveformTiming)).ConvertFromString(null, CultureInfo.InvariantCulture, "None: 01/02/2020");
        Assert.Equal(new DateTime(2020, 1, 2), parsed.TimeStamp.ToDateTime());
        // An unknown mode name makes parsing throw NotSupportedException.
        Assert.Throws<NotSupportedException>(() => TypeDescriptor.GetConverter(typeof(WaveformTiming)).ConvertFromString("Sometimes: 1"));
    }
}
