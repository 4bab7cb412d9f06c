// Stand-in for the PIC32 of a MELSAVEL module (bootloader 2.0) on the RS485 bus, for the PIC32 bootloader: it computes
// each answer from the request: while its app code runs, the app-code frames to its RS485 ID (F0 10 id fn addr qty CRC16:
// its version at 0x5800, the reset, the hand-over to the boot code for an upgrade of app or boot code); then, in its
// boot code, the commands 55 AA code AA 55 (trigger, erase, flash copy, verify) and the data blocks (frame in
// PIC32Bootloader.cs), keeping the flash written. Without valid app code its boot code stays after a reset.
using System;
using Net.Core.Communication;

namespace MELSAVEL.Bootloader.RS485.StandIn
{
    public class Pic32StandIn : StandInPort
    {
        public const int PROGRAM_FLASH = 0x1D000000, APP_FLASH = 0x1D006000, BOOT_FLASH = 0x1FC00000;
        private const byte VERSION_MAJOR = 1, VERSION_MINOR = 5;

        private readonly DeviceInformation device;
        private bool isUpgradingBootCode;
        private bool isErased;

        /// <summary>0x1D000000..0x1D07FFFF: boot code 1, app code and its backup</summary>
        public byte[] ProgramFlash { get; private set; }
        /// <summary>0x1FC00000..0x1FC02FFF: boot code 2</summary>
        public byte[] BootFlash { get; private set; }
        public bool HasValidAppCode { get; set; }
        public bool IsBootCodeRunning { get; set; }
        public int BlockCount { get; private set; }

        public Pic32StandIn(DeviceInformation device)
        {
            this.device = device;
            ProgramFlash = new byte[0x80000];
            BootFlash = new byte[0x3000];
            HasValidAppCode = true;
        }

        protected override byte[] Answer(byte[] rx)
        {
            if (IsBootCodeRunning == false && rx.Length == 10 && rx[0] == 0xF0 && rx[1] == 0x10 && rx[2] == device.RS485ID && CRC16.Calculate(rx, 10) == 0)
            {
                return AnswerAppCode(rx, (rx[4] << 8) + rx[5], (rx[6] << 8) + rx[7]);
            }

            if (IsBootCodeRunning && rx.Length == 5 && rx[0] == 0x55 && rx[1] == 0xAA && rx[3] == 0xAA && rx[4] == 0x55)
            {
                return AnswerBootCode(rx[2]);
            }

            return (IsBootCodeRunning && rx.Length == 135) ? new byte[] { WriteBlock(rx) } : null;
        }

        private byte[] AnswerAppCode(byte[] rx, int address, int quantity)
        {
            if (rx[3] == 0x03)
            {
                // registers from 0x5800: the version (major, minor), then zeros
                byte[] tx = new byte[quantity * 2 + 7];
                tx[0] = 0xF0; tx[1] = device.RS485ID; tx[2] = 0x10; tx[3] = 0x03; tx[4] = (byte)(quantity * 2);
                if (address == 0x5800 && quantity > 0) { tx[5] = VERSION_MAJOR; tx[6] = VERSION_MINOR; }
                int crc = CRC16.Calculate(tx, tx.Length - 2);
                tx[tx.Length - 2] = (byte)(crc & 0xFF);
                tx[tx.Length - 1] = (byte)(crc >> 8);
                return tx;
            }

            if (rx[3] == 0x05 && address == 0x018A)
            {
                IsBootCodeRunning = HasValidAppCode == false; // reset: no answer
                return null;
            }

            if (rx[3] == 0x05 && (address == 0x018F || address == 0x0190) && quantity == 0xFF00)
            {
                IsBootCodeRunning = true; // echo, then hand over to the boot code
                isUpgradingBootCode = address == 0x0190;
                isErased = false;
                return rx;
            }

            return null;
        }

        private byte[] AnswerBootCode(byte code)
        {
            bool isWritten = isErased && BlockCount > 0;

            switch (code)
            {
                case 0xC1: // trigger
                    return new byte[] { 0xD6, 0x4B };
                case 0x45: // erase the zones of the upgrade
                    if (isUpgradingBootCode) { Fill(ProgramFlash, 0, APP_FLASH - PROGRAM_FLASH); Fill(BootFlash, 0, BootFlash.Length); }
                    else { Fill(ProgramFlash, APP_FLASH - PROGRAM_FLASH, ProgramFlash.Length); HasValidAppCode = false; }
                    isErased = true;
                    BlockCount = 0;
                    return new byte[] { 0x4B };
                case 0x50: // flash copy
                    return new byte[] { (byte)(isWritten ? 0x4B : 0x45) };
                case 0x56: // verify, then run the app code
                    HasValidAppCode |= isWritten;
                    IsBootCodeRunning = isWritten == false;
                    return new byte[] { (byte)(isWritten ? 0x56 : 0x45) };
            }

            return null;
        }

        private byte WriteBlock(byte[] rx)
        {
            if (isErased == false || CRC16.Calculate(rx, 135) != 0)
            {
                return 0x45; // 'E'
            }

            // zone 0: program flash (boot code 1 or app code, as erased), zone 1: boot flash (boot code 2)
            int address = (rx[1] << 24) + (rx[2] << 16) + (rx[3] << 8) + rx[4];
            bool isBootFlash = rx[0] == 1;
            int zoneMin = isBootFlash ? BOOT_FLASH : isUpgradingBootCode ? PROGRAM_FLASH : APP_FLASH;
            int zoneMax = isBootFlash ? BOOT_FLASH + (isUpgradingBootCode ? BootFlash.Length : 0) : isUpgradingBootCode ? APP_FLASH : PROGRAM_FLASH + ProgramFlash.Length;

            if (rx[0] > 1 || address < zoneMin || address + 128 > zoneMax)
            {
                return 0x49; // 'I'
            }

            Array.Copy(rx, 5, isBootFlash ? BootFlash : ProgramFlash, address - (isBootFlash ? BOOT_FLASH : PROGRAM_FLASH), 128);
            BlockCount++;
            return 0x4B; // 'K'
        }

        private static void Fill(byte[] array, int start, int end)
        {
            for (int i = start; i < end; i++) { array[i] = 0xFF; }
        }
    }
}
