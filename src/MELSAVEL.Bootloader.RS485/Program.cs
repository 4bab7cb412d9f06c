/*
 * Parses the command line into a device, an image path and options, opens the serial port unless
 * one is handed in, picks a PIC32 or DSP bootloader and runs it. Run steps the bootloader through
 * CheckDevice, an optional app-code check, ParseHexToMemory and Upload. It learns each outcome
 * only through the ProcedureCompleted handler, which writes the shared result and releases the
 * AutoResetEvent that Run waits on. The exit code is 0 for a found device or an uploaded image, 1
 * for bad arguments, else the BootloadResult's number.
 */
using System;
using System.Globalization;
using System.Threading;
using Net.Core.Communication.Serial.Sync;
using MELSAVEL.Bootloader.RS485.DSP;
using MELSAVEL.Bootloader.RS485.PIC32_2;
using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol;

namespace MELSAVEL.Bootloader.RS485
{
    /// <summary>The program's start: bootloads a MELSAVEL power module over RS485.</summary>
    public static class Program
    {
        const string USAGE = "usage: MELSAVEL.Bootloader <port> <baud> <device name | 0xRS485ID | index> [image.hex] [--can-agent] [--check-app] [--pic32[=AppCode|AppCodeByBootCode|BootCode]]";

        public static int Main(string[] args)
        {
            return Start(args, null);
        }

        /// <summary>
        /// port: an open port to use instead of opening args[0] (a device stand-in hands in its own); null: open args[0].
        /// </summary>
        /// <returns>0 when the device was found (and the image uploaded), else the final BootloadResult</returns>
        public static int Start(string[] args, ISyncCommunicationPlus port)
        {
            int baudRate = 0;

            // Fewer than three arguments or a baud rate that is not an integer prints the usage
            // and the device table, then exits with 1.
            if (args.Length < 3 || int.TryParse(args[1], out baudRate) == false)
            {
                Console.WriteLine(USAGE);
                Console.WriteLine("devices (index, RS485 ID, name):");

                foreach (string name in DeviceInformation.ListDeviceName)
                {
                    DeviceInformation info = DeviceInformation.ParseByName(name);
                    Console.WriteLine("  {0,2}  0x{1:X2}  {2}", info.Index, info.RS485ID, name);
                }

                return 1;
            }

            DeviceInformation device = FindDevice(args[2]);

            if (device == null)
            {
                Console.WriteLine("Unknown device: {0}", args[2]);
                return 1;
            }

            string imagePath = null;
            bool isCanAgent = false;
            bool isCheckApp = false;
            bool isPic32 = false;
            UpgradeImageType imageType = UpgradeImageType.AppCode;

            // Options after the third argument come in any order; any argument that is not an
            // option is taken as the image path, and the last one wins.
            for (int i = 3; i < args.Length; i++)
            {
                if (args[i] == "--can-agent") { isCanAgent = true; }
                else if (args[i] == "--check-app") { isCheckApp = true; }
                else if (args[i].StartsWith("--pic32"))
                {
                    // '--pic32' alone keeps the AppCode default, and '--pic32=bootcode' matches
                    // BootCode regardless of case; any other text starting with --pic32, or an
                    // unknown type name, ends the run with 1.
                    isPic32 = args[i] == "--pic32" || (args[i].StartsWith("--pic32=") && Enum.TryParse(args[i].Substring(8), true, out imageType));
                    if (isPic32 == false) { Console.WriteLine("Unknown PIC32 image type: {0}", args[i]); return 1; }
                }
                else { imagePath = args[i]; }
            }

            HalfSyncCommHandler handler = null;

            // Only a port opened here is closed at the end; a port handed in is left open for its
            // caller.
            if (port == null)
            {
                handler = new HalfSyncCommHandler();
                handler.StatusChanged += (status) => Console.WriteLine("{0}: {1}", args[0], status);
                handler.Open(args[0], baudRate);
                port = handler;
            }

            IBootloader bootloader = isPic32 ? new PIC32Bootloader { Name = "PIC32", ImageType = imageType } : CreateDspBootloader(isCanAgent);
            BootloadResult result = Run(port, bootloader, device, imagePath, isCheckApp);

            if (handler != null)
            {
                handler.Close();
            }

            // Only DetectDevice and Uploaded count as success, so a run with an image that stopped
            // after detection returns the number of the later result rather than 0.
            return (result == BootloadResult.DetectDevice || result == BootloadResult.Uploaded) ? 0 : (int)result;
        }

        /// <summary>
        /// A device by its name, its RS485 ID ("0xE0") or its index.
        /// </summary>
        public static DeviceInformation FindDevice(string text)
        {
            byte rs485ID;
            int index;

            // Lookups are tried in order: hex RS485 ID, then decimal index, then name, so '0xE0'
            // finds ID 224 and '7' finds index 7. A hex value above 0xFF fails the byte parse and
            // ends in the name lookup.
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && byte.TryParse(text.Substring(2), NumberStyles.HexNumber, null, out rs485ID))
            {
                return DeviceInformation.ParseBy485ID(rs485ID);
            }

            if (int.TryParse(text, out index))
            {
                return DeviceInformation.ParseByIndex(index);
            }

            return DeviceInformation.ParseByName(text);
        }

        /// <summary>
        /// The part after the port is opened, for any bootloader on any port: checks the device (and whether its app code runs),
        /// then with an image loads it into memory and uploads it. Ctrl+C aborts.
        /// </summary>
        public static BootloadResult Run(ISyncCommunicationPlus port, IBootloader bootloader, DeviceInformation device, string imagePath, bool isCheckApp)
        {
            // Stays DetectNothing when no ProcedureCompleted event arrives; SerialPortReady is
            // never stored, so it cannot hide the outcome of the procedure that follows it.
            BootloadResult result = BootloadResult.DetectNothing;
            AutoResetEvent completed = new AutoResetEvent(false);
            int percentage = 0;

            bootloader.MessageShown += (sender, message) => Console.Write(message);
            bootloader.ProcedureProgressChanged += (sender, procType, progressPercentage) => percentage = progressPercentage;
            bootloader.UploadInformationChanged += (sender, current, total) =>
            {
                if (total > 0) { Console.Write("\r\n           {0}% ({1}/{2} bytes) ", percentage, current, total); }
            };
            bootloader.ProcedureCompleted += (sender, procType, procResult) =>
            {
                Console.WriteLine("\r\n[{0}] {1}", procType, procResult);

                if (procResult != BootloadResult.SerialPortReady) { result = procResult; }
                // Only the end of CheckDevice or Upload releases the wait, and both waits share
                // this one auto-reset event.
                if (procType == ProcedureType.CheckDevice || procType == ProcedureType.Upload) { completed.Set(); }
            };

            // Setting e.Cancel keeps the process alive, so Abort can end the procedure and the
            // port can still be closed.
            ConsoleCancelEventHandler abort = (sender, e) => { e.Cancel = true; bootloader.Abort(); };
            Console.CancelKeyPress += abort;
            Console.WriteLine("{0} bootloader: {1}", bootloader.Name, device.Name);

            bootloader.AssignComPort(port);

            // Waits only when CheckDevice reports that it started; otherwise result keeps whatever
            // the events already set.
            if (bootloader.CheckDevice(device)) { completed.WaitOne(); }

            if (result == BootloadResult.DetectDevice && isCheckApp)
            {
                Console.WriteLine("App code runs: {0}", bootloader.CheckAppCode(device));
            }

            if (result == BootloadResult.DetectDevice && imagePath != null)
            {
                bootloader.ParseHexToMemory(device, imagePath); // after CheckDevice, which clears the loaded image

                // No wait follows ParseHexToMemory, so result is read as its ProcedureCompleted
                // handler left it when the call returned.
                if (result == BootloadResult.MemoryAllocationReady && bootloader.Upload(device)) { completed.WaitOne(); }
            }

            Console.CancelKeyPress -= abort;
            return result;
        }

        private static IBootloader CreateDspBootloader(bool isCanAgent)
        {
            DspBootloader dsp = new DspBootloader();
            dsp.Name = "DSP";
            dsp.IsCanAgent = isCanAgent;
            dsp.MetaBlockParsed += (sender, meta) => Console.WriteLine("Meta block {0}: software {1}, {2} - {3}",
                meta.MetaBlockVersion, meta.SoftwareVersion, meta.StartAddressText, meta.StopAddressText);

            return dsp;
        }
    }
}
