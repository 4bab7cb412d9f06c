/*
 * Parses a small DBC text with two messages, a signal comment, a global value table and a
 * per-signal value list, then checks lookups by name and id, byte orders, scaling and signedness.
 * One test reads the text through a temporary file with DBCDocument.FromFile and also parses it in
 * memory with Document.TryParse. The rule tests build a signal in code and feed malformed
 * statements to FromString.
 */
using System;
using System.IO;
using System.Linq;
using CANTools.DBC;
using CANTools.Generate;
using Xunit;

public class NetDbcTests
{
    /// <summary>
    /// The Dash id is above 2^31 and is looked up through the uint indexer; the Speed comment holds
    /// a line break that must survive into Comment.
    /// </summary>
    const string Dbc = @"VERSION ""1.2""

NS_ :
	CM_
	VAL_

BS_:

BU_: ECU DASH

VAL_TABLE_ Gears 0 ""P"" 1 ""R"" 2 ""N"" 3 ""D"" ;

BO_ 100 Engine: 8 ECU
 SG_ Speed : 0|16@1+ (0.25,0) [0|16383.75] ""rpm"" DASH
 SG_ Temp : 23|8@0- (1,-40) [-168|87] ""degC"" DASH,ECU

BO_ 2147484160 Dash: 2 DASH
 SG_ Gear : 7|2@0+ (1,0) [0|3] """" ECU

CM_ SG_ 100 Speed ""Engine
speed"";
VAL_ 2147484160 Gear 0 ""Park"" 3 ""Drive"" ;
";

    [Fact]
    public void ParsesMessagesSignalsAndValueTables()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, Dbc);
        DBCDocument doc = DBCDocument.FromFile(file);
        // The file is deleted right after parsing, so every later check relies only on what the
        // document already read.
        File.Delete(file);

        // The VERSION string is what ends up in Name.
        Assert.Equal("1.2", doc.Name);
        DBCMessage engine = doc["Engine"];
        Assert.Same(engine, doc[100u]);
        Assert.Equal(new uint[] { 8, 2 }, new[] { engine.MaxLength, doc[2147484160u].MaxLength });
        Assert.Equal(new[] { CNDataByteOrder.Intel, CNDataByteOrder.Motorola }, new[] { engine.ByteOrder, doc["Dash"].ByteOrder });
        Assert.Null(doc[101u]);

        DBCSignal speed = engine.Signals[0], temp = engine.Signals[1];
        Assert.Equal("Speed rpm 0 16 Engine\nspeed 16383.75", speed.Name + " " + speed.Unit + " " + speed.StartBit + " " + speed.Length + " " + speed.Comment + " " + speed.Max);
        // Speed has factor 0.25 and offset 0: raw 4000 × 0.25 = 1000 rpm, and PhysToRaw maps 1000
        // back to 4000.
        Assert.Equal(1000, speed.RawToPhys(4000));
        Assert.Equal(4000, speed.PhysToRaw(1000));
        Assert.True(temp.IsSigned);
        // Temp is signed with factor 1 and offset -40: raw 0xFF is -1, giving -41; raw 0x80 is
        // -128, giving -168, the declared minimum.
        Assert.Equal(-41, temp.RawToPhys(0xFF));
        Assert.Equal(-40 - 128, temp.RawToPhys(0x80));
        Assert.Equal(-168m, temp.Min);

        // The global table keeps its own name, while the VAL_ list for a signal is named
        // message.signal.
        var tables = Document.TryParse(Dbc, Dbc.Length).AllValueTables;
        Assert.Equal(new[] { "Gears 0P 1R 2N 3D", "Dash.Gear 0Park 3Drive" },
            tables.Select(t => t.Name + string.Concat(t.ValueTableEntries.Select(e => " " + e.Value + e.Description))));
    }
}

public class NetDbcRuleTests
{
    [Fact]
    public void SignalMadeInCodeConvertsOneToOne()
    {
        // With no factor or offset given, the conversion is one to one, and the Signed type makes
        // 0xFF read as -1 at the length 8 passed here.
        DBCSignal signal = new DBCSignal("Level", 8, DBCSignalType.Signed);
        Assert.Equal(-1, signal.RawToPhys(0xFF));
        Assert.Equal(100, signal.PhysToRaw(100));
    }

    [Theory]
    [InlineData(" SG_ S : 0|8@1+ (1,0) [0|1] \"\" X")]
    [InlineData("BO_ 1 M: 8 X\n SG_ S : 0|8@2+ (1,0) [0|1] \"\" X")]
    [InlineData("BO_ 1 M: 8 X\n SG_ S : 0|8@1+ (1,0) [0|1 \"\" X")]
    [InlineData("VAL_TABLE_ T 0 \"A\" 1")]
    public void BadStatementsAreBadFormat(string text)
    {
        // The cases are a signal with no message before it, byte order 2, an unclosed range and a
        // value table entry missing its text; FromString wraps each FormatException in an
        // ArgumentException.
        ArgumentException e = Assert.Throws<ArgumentException>(() => DBCDocument.FromString(text));
        Assert.IsType<FormatException>(e.InnerException);
    }
}
