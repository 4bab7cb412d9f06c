/*
 * Checks PrecisionDateTime and PrecisionTimeSpan: arithmetic, conversion to DateTime, to
 * 1904-based seconds and to file time, parsing and formatting beyond DateTime's seven fraction
 * digits, a type-converter round trip, and a designer InstanceDescriptor that rebuilds an equal
 * value.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using NationalInstruments;
using Xunit;

public class NiCoreTimeTests
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    [Fact]
    public void ComputesConvertsParsesAndFormats()
    {
        var start = new PrecisionDateTime(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
        // 03:04:05 plus 1.5 s is 03:04:06.5, which the "o" format prints as 06.5.
        var later = start + PrecisionTimeSpan.FromMilliseconds(1500);
        Assert.Equal("2020-01-02T03:04:06.5Z", later.ToString("o"));
        Assert.Equal(TimeSpan.FromSeconds(1.5), (later - start).ToTimeSpan());

        // Time 0 with a zero fraction is midnight on 1 January 1904 UTC, and whole seconds count
        // from that point.
        Assert.Equal(new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc), PrecisionDateTime.FromLabViewTime(0, 0UL, DateTimeKind.Utc).ToDateTime());
        start.ToLabViewTime(out long wholeSeconds, out ulong _);
        Assert.Equal((long)(new DateTime(2020, 1, 2, 3, 4, 5) - new DateTime(1904, 1, 1)).TotalSeconds, wholeSeconds);
        Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc).ToFileTimeUtc(), start.ToFileTime());

        // More than the 7 fraction digits DateTime holds.
        var parsed = PrecisionDateTime.Parse("2020-01-02T03:04:05.123456789012Z", Inv);
        // Only the first 11 fraction digits are compared, so the last digit may differ after
        // conversion.
        Assert.StartsWith("2020-01-02T03:04:05.12345678901", parsed.ToUniversalTime().ToString("o"));
        var span = PrecisionTimeSpan.Parse("1.02:03:04.123456789", Inv);
        // hh drops the 1-day part, and the nine f specifiers print past seven digits; the expected
        // ninth digit is 8, not the parsed 9.
        Assert.Equal("02:03:04.123456788", span.ToString("hh\\:mm\\:ss\\.fffffffff", Inv));

        var converter = TypeDescriptor.GetConverter(typeof(PrecisionTimeSpan));
        Assert.Equal(span, converter.ConvertFromString(null, Inv, converter.ConvertToString(null, Inv, span)));
    }

    [Fact]
    public void FormatsFractionDigitsPastSevenInACommaCulture()
    {
        var span = PrecisionTimeSpan.Parse("02:03:04.123456789", Inv);
        // Same value and format under a comma-decimal culture; the escaped '.' must stay a period.
        Assert.Equal("02:03:04.123456788", span.ToString("hh\\:mm\\:ss\\.fffffffff", new CultureInfo("de-DE")));
    }

    [Fact]
    public void DesignerCodeRecreatesTheSameTime()
    {
        var time = new PrecisionDateTime(1000, 1UL << 63, DateTimeKind.Unspecified);
        var descriptor = (InstanceDescriptor)TypeDescriptor.GetConverter(typeof(PrecisionDateTime)).ConvertTo(time, typeof(InstanceDescriptor));
        // The descriptor must rebuild a value equal to the original from its seconds and fraction
        // arguments.
        Assert.Equal(time, descriptor.Invoke());
    }
}
