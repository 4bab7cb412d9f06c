/*
 * Drives the bootloader against a Pic32StandIn device that the bootloader also uses as its port,
 * both directly and through Program.Start with command-line arguments. xUnit builds a new instance
 * per test, so each test gets fresh fields. The constructor wires the bootloader's events into a
 * message string, status and result lists, and an event set by the final outcome of a detection or
 * upload. Asynchronous calls are awaited with Wait, and flash contents, block counts and the last
 * status show what reached the device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MELSAVEL.Bootloader.RS485;
using MELSAVEL.Bootloader.RS485.DSP.IntelHex;
using MELSAVEL.Bootloader.RS485.PIC32_2;
using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol;
using MELSAVEL.Bootloader.RS485.StandIn;
using Xunit;

/// <summary>
/// Tests in the same xUnit collection run one at a time, not in parallel with each other.
/// </summary>
[Collection("Console")]
public class Pic32BootloaderTests
{
    /// <summary>
    /// Image files are read from a data folder three levels above the test output directory.
    /// </summary>
    static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../data/pic32/");
    readonly Pic32StandIn device = new Pic32StandIn(DeviceInformation.C1P1);
    readonly PIC32Bootloader bootloader = new PIC32Bootloader();
    readonly List<UpgradeStatusType> statuses = new List<UpgradeStatusType>();
    readonly List<BootloadResult> results = new List<BootloadResult>();
    readonly ManualResetEventSlim done = new ManualResetEventSlim();
    string messages = "";

    public Pic32BootloaderTests()
    {
        // The device object is the bootloader's port, so requests go straight to it.
        bootloader.AssignComPort(device);
        bootloader.MessageShown += (s, m) => messages += m;
        bootloader.UpgradeStatusChanged += (s, t) => statuses.Add(t);
        bootloader.ProcedureCompleted += (s, p, r) =>
        {
            results.Add(r);
            // Only the final results of a detection or an upload wake Wait; other results are
            // recorded without setting the event.
            if (r == BootloadResult.DetectDevice || r == BootloadResult.DetectFailed || r == BootloadResult.Uploaded || r == BootloadResult.UploadFailed) done.Set();
        };
    }

    BootloadResult Wait(bool started)
    {
        // started is the call's return value, so a call that did not start, or a run longer than
        // 20 s, fails the test. The event is then reset so the next Wait blocks again, and the
        // last recorded result belongs to this run.
        Assert.True(started && done.Wait(20000));
        done.Reset();
        return results[results.Count - 1];
    }

    [Fact]
    public void ReadsVersionAndResets()
    {
        Assert.Equal(0, Program.Start(new[] { "stand-in", "115200", "C1-P1 (PSU 0)", "--pic32", "--check-app" }, device));
        Assert.Equal(BootloadResult.DetectDevice, Wait(bootloader.CheckDevice(DeviceInformation.C1P1)));
        Assert.Contains("Version: 1.05", messages);
        // The device answers only as C1P1, so detecting C1P2 fails.
        Assert.Equal(BootloadResult.DetectFailed, Wait(bootloader.CheckDevice(DeviceInformation.C1P2)));
        Assert.True(bootloader.CheckAppCode(DeviceInformation.C1P1));
        // Clearing the device's valid-app flag makes the next check report no app code.
        device.HasValidAppCode = false;
        Assert.False(bootloader.CheckAppCode(DeviceInformation.C1P1)); // the boot code stays after the reset
    }

    [Theory]
    [InlineData("PSU_app.hex", UpgradeImageType.AppCode, "CSU-1 (CSU-A)", UpgradeStatusType.ImageFileNotMatch)]
    [InlineData("PSU_app.hex", UpgradeImageType.BootCode, "C1-P1 (PSU 0)", UpgradeStatusType.ImageFileNotAppCode)]
    [InlineData("PSU_badsum.hex", UpgradeImageType.AppCode, "C1-P1 (PSU 0)", UpgradeStatusType.MemoryInvalidCRC)]
    [InlineData("empty.hex", UpgradeImageType.AppCode, "C1-P1 (PSU 0)", UpgradeStatusType.ImageFileEmpty)]
    [InlineData("none.hex", UpgradeImageType.AppCode, "C1-P1 (PSU 0)", UpgradeStatusType.ImageFileNotExist)]
    public void RefusesBadImage(string file, UpgradeImageType imageType, string deviceName, UpgradeStatusType status)
    {
        bootloader.ImageType = imageType;
        // The cases cover an image for another device, the wrong image type, a bad checksum, an
        // empty file and a missing file; each sets its own status.
        bootloader.ParseHexToMemory(DeviceInformation.ParseByName(deviceName), Data + file);
        Assert.Equal(status, statuses[statuses.Count - 1]);
        Assert.False(bootloader.Upload(DeviceInformation.C1P1)); // nothing is left to upload
        Assert.Equal(UpgradeStatusType.MemoryNotAllocated, statuses[statuses.Count - 1]);
    }

    [Theory]
    [InlineData("PSU_app.hex", "--pic32")]
    [InlineData("PSU_boot.hex", "--pic32=BootCode")]
    public void UpgradesDeviceFlash(string file, string chip)
    {
        // Program.Start parses the hex file and uploads it to the device, returning 0 on success.
        Assert.Equal(0, Program.Start(new[] { "stand-in", "115200", "C1-P1 (PSU 0)", Data + file, chip }, device));
        IntelHexRecord[] records;
        new IntelHexParser().Parse(Data + file, out records);
        long upper = 0;
        foreach (IntelHexRecord record in records)
        {
            // An extended linear address record gives the upper 16 bits of later data addresses
            // from its two data bytes, so bytes 0x12 and 0x34 make 0x12340000.
            if (record.Type == IntelHexRecordType.ExtendedLinearAddressRecord) upper = (record.Data[0] << 24) + (record.Data[1] << 16);
            // Only data records carry bytes; for other record types the loop condition is false at
            // once.
            for (int i = 0; record.Type == IntelHexRecordType.DataRecord && i < record.DataLength; i++)
            {
                long address = upper + record.Address + i;
                // Addresses at or above BOOT_FLASH are read from boot flash and others from
                // program flash, each as an offset from its base.
                Assert.Equal(record.Data[i], address >= Pic32StandIn.BOOT_FLASH ? device.BootFlash[address - Pic32StandIn.BOOT_FLASH] : device.ProgramFlash[address - Pic32StandIn.PROGRAM_FLASH]);
            }
        }
        Assert.True(bootloader.CheckAppCode(DeviceInformation.C1P1));
    }

    // a port with a reader thread: the answer to a request sent alone is taken by the thread before the request reads it
    class ReaderThreadPort : Pic32StandIn, Net.Core.Communication.Serial.Sync.ISyncCommunicationPlus
    {
        public ReaderThreadPort() : base(DeviceInformation.C1P1) { }
        /// <summary>
        /// new hides the base Send. Because the class lists the interface again, calls through the
        /// interface reach this method, which reads away every waiting byte after sending.
        /// </summary>
        public new void Send(byte[] buffer, int length) { byte data; base.Send(buffer, length); while (ReadByte(out data)) { } }
    }

    [Fact]
    public void SendsEachBlockWithItsAnswerInOneExchange()
    {
        ReaderThreadPort port = new ReaderThreadPort();
        // The upload over this port succeeds only when each block's answer is read in the same
        // exchange as its request.
        Assert.Equal(0, Program.Start(new[] { "stand-in", "115200", "C1-P1 (PSU 0)", Data + "PSU_app.hex", "--pic32" }, port));
        Assert.Equal(4, port.BlockCount); // each block sent once
    }

    [Fact]
    public void AppCodeByBootCodeNeedsBootCodeRunning()
    {
        // With the app code valid, the AppCodeByBootCode mode fails detection, and Start returns
        // the DetectFailed code.
        Assert.Equal((int)BootloadResult.DetectFailed, Program.Start(new[] { "stand-in", "115200", "C1-P1 (PSU 0)", Data + "PSU_app.hex", "--pic32=AppCodeByBootCode" }, device));
        device.HasValidAppCode = false;
        Assert.False(bootloader.CheckAppCode(DeviceInformation.C1P1)); // only its boot code runs now
        UpgradesDeviceFlash("PSU_app.hex", "--pic32=AppCodeByBootCode"); // found by its boot code from the start, then uploaded
    }

    [Fact]
    public void ImageLoadedDuringUploadIsRefused()
    {
        bootloader.ParseHexToMemory(DeviceInformation.C1P1, Data + "PSU_app.hex");
        // The handler loads an empty image once progress reports a total, that is, while the
        // upload is running.
        bootloader.UploadInformationChanged += (s, current, total) => { if (total > 0) bootloader.ParseHexToMemory(DeviceInformation.C1P1, Data + "empty.hex"); };
        Assert.Equal(BootloadResult.Uploaded, Wait(bootloader.Upload(DeviceInformation.C1P1)));
        Assert.Equal(4, device.BlockCount); // the upload goes on with the image it started with
    }

    [Fact]
    public void AbortStopsUpgrade()
    {
        bootloader.ParseHexToMemory(DeviceInformation.C1P1, Data + "PSU_app.hex");
        // Aborting at the first progress report stops the upload after one block, so the result is
        // UploadFailed and the messages mention the abort.
        bootloader.UploadInformationChanged += (s, current, total) => bootloader.Abort();
        Assert.Equal(BootloadResult.UploadFailed, Wait(bootloader.Upload(DeviceInformation.C1P1)));
        Assert.Equal(1, device.BlockCount);
        Assert.Contains("aborted", messages);
    }
}
