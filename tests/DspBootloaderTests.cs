using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELSAVEL.Bootloader.RS485;
using MELSAVEL.Bootloader.RS485.DSP;
using MELSAVEL.Bootloader.RS485.DSP.IntelHex;
using MELSAVEL.Bootloader.RS485.DSP.Procedure;
using MELSAVEL.Bootloader.RS485.DSP.Protocol;
using MELSAVEL.Bootloader.RS485.StandIn;
using Net.Core.Communication;
using Xunit;

/// <summary>
/// xUnit does not run tests of one collection in parallel, and the Console.Out swaps in this class
/// rely on that.
/// </summary>
[Collection("Console")]
public class DspBootloaderTests
{
    static readonly string Image = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../data/dsp/DSP_PSU_V0105.hex"));
    const string C1P1 = "C1-P1 (PSU 0)";

    /// <summary>
    /// Restores the previous Console.Out in finally, so a throwing Main doesn't leave later output
    /// captured.
    /// </summary>
    static string Start(out int exitCode, params string[] args)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { exitCode = Launcher.Main(args); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>
    /// The handlers are attached before ParseHexToMemory, so every result is recorded in the order
    /// raised; meta stays null when no meta block was parsed.
    /// </summary>
    static List<BootloadResult> Load(string path, out MetaBlockContent meta)
    {
        DspBootloader dsp = new DspBootloader();
        List<BootloadResult> results = new List<BootloadResult>();
        MetaBlockContent parsed = null;
        dsp.MetaBlockParsed += (s, m) => parsed = m;
        dsp.ProcedureCompleted += (s, t, r) => results.Add(r);
        dsp.ParseHexToMemory(DeviceInformation.C1P1, path);
        meta = parsed;
        return results;
    }

    [Fact]
    public void DevicesAreListedAndFoundByNameIdOrIndex()
    {
        int exitCode;
        // With no arguments the launcher finds no device and leaves the output to Program.Start,
        // which lists the devices; C1P1 is listed as index 7 with ID 0xE0.
        Assert.Contains("   7  0xE0  C1-P1 (PSU 0)", Start(out exitCode));
        Assert.Same(DeviceInformation.C1P1, Program.FindDevice(C1P1));
        Assert.Same(DeviceInformation.C1P1, Program.FindDevice("0xE0"));
        Assert.Same(DeviceInformation.C1P1, Program.FindDevice("7"));
        Assert.Contains("Unknown device: C9-P9", Start(out exitCode, "stand-in", "115200", "C9-P9"));
        Assert.Equal(1, exitCode);
    }

    [Fact]
    public void CheckDevicePrintsIdsAndVersionsAndWhetherAppCodeRuns()
    {
        int exitCode;
        string output = Start(out exitCode, "stand-in", "115200", C1P1, "--check-app");
        Assert.Equal(0, exitCode);
        // These values come from DspStandIn's registers for C1P1: the product ID is 0x44535000 +
        // DSP ID 0xD0 = 445350D0, the serial number is SN + D0 + index 0007, and the hardware
        // bytes are 01 02.
        foreach (string text in new[] { "Product ID: 445350D0", "Serial number: SND00007", "Model name: DSP-PSU1", "Hardware version: 01.02",
                                        "PIC(02.03) DSP(01.00)", "[CheckDevice] DetectDevice", "App code runs: True" })
        {
            Assert.Contains(text, output);
        }
    }

    [Fact]
    public void DeviceThatDoesNotAnswerEndsInRetriesAndDetectFailed()
    {
        int exitCode;
        string output = Start(out exitCode, "stand-in", "115200", "C1-P2 (PSU 1)", "--stand-in-as", C1P1);
        Assert.Equal((int)BootloadResult.DetectFailed, exitCode);
        Assert.Equal(25, output.Split(new[] { "Retry!!" }, StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void ImageLoadsWithItsMetaBlock()
    {
        MetaBlockContent meta;
        Assert.Equal(BootloadResult.MemoryAllocationReady, Load(Image, out meta).Last());
        Assert.Equal(new[] { "V00.01", "V01.05", "0x003E8000", "0x003E807F" },
                     new[] { meta.MetaBlockVersion, meta.SoftwareVersion, meta.StartAddressText, meta.StopAddressText });
    }

    [Fact]
    public void MissingWronglyNamedOrBadImagesFail()
    {
        string dir = Path.Combine(Path.GetTempPath(), "dsp-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string wrongName = Path.Combine(dir, "PSU_V0105.hex");
        string badRecord = Path.Combine(dir, "DSP_bad.hex");
        File.Copy(Image, wrongName);
        // Changes the first data byte of the record at 0x8000 without changing its checksum, so
        // that record no longer checks.
        File.WriteAllText(badRecord, File.ReadAllText(Image).Replace(":108000007C", ":108000007D"));
        MetaBlockContent meta;

        Assert.Equal(BootloadResult.ImageFileNotExist, Load(Path.Combine(dir, "DSP_none.hex"), out meta).Last());
        Assert.Equal(BootloadResult.ImageFileNotMatch, Load(wrongName, out meta).Last());
        Assert.Equal(new[] { BootloadResult.ImageFileNotMatch, BootloadResult.MemoryAllocationFailed }, Load(badRecord, out meta).ToArray());
        Directory.Delete(dir, true);
    }

    [Theory]
    [InlineData("10800000")]                 // no start code
    [InlineData(":00000006FA")]              // unsupported record type
    [InlineData(":02000004003EBD")]          // bad checksum
    [InlineData(":02000004003E")]            // short line
    public void ParserRefusesBadRecords(string line)
    {
        string path = Path.GetTempFileName();
        // Each bad line is followed by a valid end-of-file record, so only the line under test can
        // fail the parse. In the checksum case, 02+00+00+04+00+3E = 0x44, whose two's complement
        // is 0xBC, not BD.
        File.WriteAllText(path, line + "\n:00000001FF\n");
        IntelHexRecord[] records;
        Assert.False(new IntelHexParser().Parse(path, out records));
        Assert.Null(records);
        File.Delete(path);
    }

    [Fact]
    public void RepliesWithBadCrcOrFromAnotherDeviceOrCommandAreRefused()
    {
        PacketFactory factory = PacketFactory.GetInstance();
        // Frames a reply as DspStandIn does: head F0, DSP ID D0, master 10, read 03, word address
        // 0x000E (byte 28, the hardware version), a length byte of 2, data 01 02, then the CRC
        // with its low byte first.
        byte[] reply = { 0xF0, 0xD0, 0x10, 0x03, 0x00, 0x0E, 0x02, 0x01, 0x02, 0, 0 };
        int crc = CRC16.Calculate(reply, reply.Length - 2);
        reply[9] = (byte)crc;
        reply[10] = (byte)(crc >> 8);
        ReceivedPacketContent packet;

        Assert.True(factory.Parse(reply, reply.Length, out packet));
        Assert.True(factory.ValidateResponsePacket(DeviceInformation.C1P1, Command.HwVer, Command.HwVer, packet));
        Assert.False(factory.ValidateResponsePacket(DeviceInformation.C1P2, Command.HwVer, Command.HwVer, packet));
        Assert.False(factory.ValidateResponsePacket(DeviceInformation.C1P1, Command.SwVer, Command.SwVer, packet));
        // A changed data byte breaks the CRC, and a frame one byte short fails as well.
        reply[7] ^= 0xFF;
        Assert.False(factory.Parse(reply, reply.Length, out packet));
        Assert.False(factory.Parse(reply, reply.Length - 1, out packet));
    }

    [Fact]
    public void UploadWritesTheImageIntoTheDevice()
    {
        DspStandIn standIn = new DspStandIn(DeviceInformation.C1P1);
        Assert.Equal(BootloadResult.Uploaded, Program.Run(standIn, new DspBootloader(), DeviceInformation.C1P1, Image, false));

        IntelHexRecord[] records;
        new IntelHexParser().Parse(Image, out records);
        byte[] image = records.Where(r => r.Type == IntelHexRecordType.DataRecord).SelectMany(r => r.Data).ToArray();
        // Blocks is ordered by word address, so concatenating its values rebuilds the image in
        // address order for comparison with the data records of the parsed file.
        Assert.Equal(0x3E8000, standIn.Blocks.Keys.First());
        Assert.Equal(image, standIn.Blocks.Values.SelectMany(b => b).ToArray());
        Assert.True(standIn.HasValidAppCode);
    }

    [Fact]
    public void UploadAsCanAgentEndsWithItsSummary()
    {
        int exitCode;
        string output = Start(out exitCode, "stand-in", "115200", C1P1, Image, "--can-agent");
        Assert.Equal(0, exitCode);
        Assert.Contains("100% (256/256 bytes)", output);
        Assert.Contains("Total client # = 16", output);
        Assert.Contains("[Upload] Uploaded", output);
    }

    [Fact]
    public void AbortStopsTheUploadAndTheAppCodeNoLongerRuns()
    {
        DspStandIn standIn = new DspStandIn(DeviceInformation.C1P1);
        DspBootloader dsp = new DspBootloader();
        dsp.ProcedureProgressChanged += (s, t, p) => { if (p > 0) { dsp.Abort(); } };

        Assert.Equal(BootloadResult.UploadFailed, Program.Run(standIn, dsp, DeviceInformation.C1P1, Image, false));
        Assert.Single(standIn.Blocks);
        Assert.False(dsp.CheckAppCode(DeviceInformation.C1P1));
    }

    [Fact]
    public void AbortAfterTheLastBlockFailsTheUpload()
    {
        DspStandIn standIn = new DspStandIn(DeviceInformation.C1P1);
        DspBootloader dsp = new DspBootloader();
        dsp.ProcedureProgressChanged += (s, t, p) => { if (p == 100) { dsp.Abort(); } };

        Assert.Equal(BootloadResult.UploadFailed, Program.Run(standIn, dsp, DeviceInformation.C1P1, Image, false));
        Assert.False(standIn.HasValidAppCode);
    }

    [Fact]
    public void WithNoPortOpenTheResultIsSerialPortNotReady()
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        int exitCode;
        // Calls Program.Main directly rather than the launcher, so a real serial port is opened
        // and the missing device path ends the run at the communication check.
        try { exitCode = Program.Main(new[] { "/dev/ttyNONE", "115200", C1P1, Image }); }
        finally { Console.SetOut(console); }

        Assert.Equal((int)BootloadResult.SerialPortNotReady, exitCode);
        Assert.Contains("/dev/ttyNONE: NotExist", output.ToString());
        Assert.Contains("[CheckCommunication] SerialPortNotReady", output.ToString());
    }
}
