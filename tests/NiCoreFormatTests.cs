/*
 * Formats numbers with SI prefixes through EngineeringFormatInfo and parses them back, covering
 * prefix symbols and names, digit counts, literal units and exponent form.
 */
using NationalInstruments;
using Xunit;

public class NiCoreFormatTests
{
    [Fact]
    public void FormatsAndParsesWithSIPrefixes()
    {
        var info = EngineeringFormatInfo.Default;
        Assert.Equal("1.235M", string.Format(info, "{0:s}", 1234567.0));
        Assert.Equal("470.000 micro", string.Format(info, "{0:SS}", 0.00047));
        // s1 keeps one decimal, and the quoted 'Hz' is appended after the prefix.
        Assert.Equal("1.2MHz", string.Format(info, "{0:s1'Hz'}", 1234567));
        Assert.Equal("470.000E-6", string.Format(info, "{0:EE}", 0.00047));
        Assert.Equal(1500, info.Parse("s", "1.5k"));
        Assert.Equal(2.5e6, info.Parse("S", "2.5 M"));
        Assert.Equal(0.0047, info.Parse("ee", "4.7E-3"), 12);
        Assert.False(info.TryParse("s", "abc", null, out _));
    }
}
