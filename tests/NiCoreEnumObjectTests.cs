/*
 * Defines an EnumObject subclass whose values come from a static field, a static property and a
 * static factory method, then checks how EnumObject lists them and parses names, ignoring case on
 * request, and factory arguments.
 */
using System;
using NationalInstruments;
using Xunit;

public class NiCoreEnumObjectTests
{
    public sealed class Shade : EnumObject
    {
        readonly string _name;
        public readonly int Level;
        Shade(string name, int level) { _name = name; Level = level; }
        public override string Name => _name;
        public override Type UnderlyingType => typeof(Shade);
        /// <summary>
        /// A property, so each read builds a new Shade rather than returning one shared instance.
        /// </summary>
        public static Shade Red => new Shade("Red", 0);
        public static readonly Shade Blue = new Shade("Blue", 0);
        public static Shade Gray(int level) => new Shade("Gray", level);
    }

    [Fact]
    public void ListsAndParsesTheValues()
    {
        // Only Blue and Red are listed; Gray, which needs an argument, is not.
        Assert.Equal(new[] { "Blue", "Red" }, EnumObject.GetNames(typeof(Shade)));
        // Parsing a field's name returns that very instance.
        Assert.Same(Shade.Blue, EnumObject.Parse(typeof(Shade), "Blue"));
        Assert.Equal("Red", EnumObject.Parse(typeof(Shade), "red", true).ToString());
        // Factory arguments follow a colon, either by position or as name=value using the
        // parameter's name.
        Assert.Equal(7, ((Shade)EnumObject.Parse(typeof(Shade), "Gray: 7")).Level);
        Assert.Equal(9, ((Shade)EnumObject.Parse(typeof(Shade), "Gray: level=9")).Level);
    }

    [Theory]
    [InlineData("Green")]
    [InlineData("red")]
    [InlineData("Gray: x")]
    [InlineData("Gray: depth=1")]
    public void UnknownNamesAndBadArgumentsAreRefused(string text)
    {
        // Refused: an unknown name, a wrongly cased name without the ignore-case flag, an argument
        // that is not an int and an unknown parameter name.
        Assert.Throws<ArgumentException>(() => EnumObject.Parse(typeof(Shade), text));
    }
}
