/*
 * Checks parsing, formatting and arithmetic of the complex number types under the invariant
 * culture, array composition into complex values and back, a type-converter round trip, and that
 * malformed text is refused by both TryParse and Parse.
 */
using System.ComponentModel;
using System.Globalization;
using NationalInstruments;
using Xunit;

public class NiCoreComplexTests
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    [Fact]
    public void ParsesFormatsAndComputes()
    {
        // Both the a ± bi form and the parenthesised (re, im) pair are accepted, and the terms may
        // come in either order.
        var a = ComplexDouble.Parse("1.5 - 2.5i", Inv);
        var b = ComplexDouble.Parse("(3, 4)", Inv);
        Assert.Equal(new ComplexDouble(1.5, -2.5), a);
        Assert.Equal("7 - 2i", ComplexDouble.Parse("-2i+7", Inv).ToString(Inv));
        // (1.5 − 2.5i)(3 + 4i) = (4.5 + 10) + (6 − 7.5)i = 14.5 − 1.5i, and |3 + 4i| = 5.
        Assert.Equal(new ComplexDouble(14.5, -1.5), a * b);
        Assert.Equal(5, b.Magnitude);
        // Magnitude 2 at angle π/2 leaves a real part near zero, which F2 prints as 0.00.
        Assert.Equal("0.00 + 2.00i", ComplexDouble.FromPolar(2, System.Math.PI / 2).ToString("F2", Inv));

        ComplexDouble.DecomposeArray(ComplexDouble.ComposeArray(new[] { 1.0, 2 }, new[] { 3.0, 4 }), out var re, out var im);
        Assert.Equal(new[] { 1.0, 2 }, re);
        Assert.Equal(new[] { 3.0, 4 }, im);

        // (1 + 2i)(3 − i) = 3 + 2 + (6 − 1)i = 5 + 5i.
        Assert.Equal(new ComplexSingle(5, 5), ComplexSingle.Parse("1 + 2i", Inv) * ComplexSingle.Parse("3 - 1i", Inv));
        var converter = TypeDescriptor.GetConverter(typeof(ComplexInt16));
        // The string the converter writes must convert back to the same value.
        Assert.Equal(new ComplexInt16(3, -4), converter.ConvertFromString(null, Inv, converter.ConvertToString(null, Inv, new ComplexInt16(3, -4))));
    }

    [Theory]
    [InlineData("1.5 - x")]
    [InlineData("(3; 4)")]
    [InlineData("")]
    public void BadStringsAreRefused(string text)
    {
        Assert.False(ComplexDouble.TryParse(text, Inv, out _));
        Assert.Throws<System.FormatException>(() => ComplexDouble.Parse(text, Inv));
    }
}
