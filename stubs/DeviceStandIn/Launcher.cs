// Stand-in launcher: starts the bootloader program's own start on a device stand-in instead of a real RS485 port
// (no RS485 adapter or device is attached here). Arguments: the program's, the port name is not used;
// [--stand-in-as <device>]: the device the stand-in plays (default: the device named), so another device named doesn't answer.
// With --pic32 the stand-in plays the device's PIC32 (Pic32StandIn), running only its boot code with --pic32=AppCodeByBootCode;
// else its DSP (DspStandIn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELSAVEL.Bootloader.RS485.StandIn
{
    public static class Launcher
    {
        public static int Main(string[] args)
        {
            List<string> programArgs = new List<string>(args);
            int asIndex = programArgs.IndexOf("--stand-in-as");
            string playedName = (programArgs.Count >= 3) ? programArgs[2] : null;

            if (asIndex >= 0 && asIndex + 1 < programArgs.Count)
            {
                playedName = programArgs[asIndex + 1];
                programArgs.RemoveRange(asIndex, 2);
            }

            DeviceInformation played = (playedName != null) ? Program.FindDevice(playedName) : null;

            if (played == null && asIndex >= 0)
            {
                Console.WriteLine("Unknown device: {0}", playedName);
                return 1;
            }

            if (played == null)
            {
                return Program.Start(programArgs.ToArray(), new DspStandIn(DeviceInformation.C1P1)); // the usage or the unknown device is reported
            }

            if (programArgs.Any(arg => arg.StartsWith("--pic32")))
            {
                Pic32StandIn pic32 = new Pic32StandIn(played);

                if (programArgs.Contains("--pic32=AppCodeByBootCode"))
                {
                    pic32.HasValidAppCode = false; // it runs only its boot code
                    pic32.IsBootCodeRunning = true;
                }

                int pic32ExitCode = Program.Start(programArgs.ToArray(), pic32);
                Console.WriteLine("Stand-in {0} (PIC32): {1} blocks written, app code valid: {2}", played.Name, pic32.BlockCount, pic32.HasValidAppCode);
                return pic32ExitCode;
            }

            DspStandIn standIn = new DspStandIn(played);
            int exitCode = Program.Start(programArgs.ToArray(), standIn);

            Console.WriteLine("Stand-in {0}: {1} blocks ({2} bytes) written from 0x{3:X8}, app code valid: {4}",
                played.Name, standIn.Blocks.Count, standIn.Blocks.Values.Sum(b => b.Length), standIn.Blocks.Keys.FirstOrDefault(), standIn.HasValidAppCode);

            return exitCode;
        }
    }
}
