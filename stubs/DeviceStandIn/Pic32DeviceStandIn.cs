// Stand-in for a PIC32 device (bootloader 2.0) on the RS485 bus, as no device and no usable serial port are here:
// an ISyncCommunicationPlus the program's PIC32Bootloader talks through. It computes each answer from the request:
// app-code frames (F0 10 id fn addr qty CRC16) while its app code runs, and, once told to upgrade, the boot-code
// commands (55 AA code AA 55) and the data blocks (frame in PIC32Bootloader.cs), keeping the flash it is written.
using System;
using System.Collections.Generic;
using Net.Core.Communication;
using Net.Core.Communication.Serial.Sync;

namespace MELSAVEL.Bootloader.RS485.StandIn
{
    public class Pic32DeviceStandIn : ISyncCommunicationPlus
    {
        public const int PROGRAM_FLASH = 0x1D000000, APP_FLASH = 0x1D006000, BOOT_FLASH = 0x1FC00000;

        readonly Queue<byte> replies = new Queue<byte>();
        readonly byte rs485ID, versionMajor, versionMinor;
        bool isUpgradingBootCode, isErased;

        /// <summary>0x1D000000..0x1D07FFFF: boot code 1, app code and its backup</summary>
        public byte[] ProgramFlash = new byte[0x80000];
        /// <summary>0x1FC00000..0x1FC02FFF: boot code 2</summary>
        public byte[] BootFlash = new byte[0x3000];
        public bool HasAppCode { get; set; } = true;
        public bool IsBootCodeRunning { get; private set; }
        public int BlockCount { get; private set; }

        public Pic32DeviceStandIn(byte rs485ID, byte versionMajor, byte versionMinor)
        {
            this.rs485ID = rs485ID;
            this.versionMajor = versionMajor;
            this.versionMinor = versionMinor;
        }

        void Answer(byte[] rx, int length)
        {
            replies.Clear();
            if (IsBootCodeRunning == false && length == 10 && rx[0] == 0xF0 && rx[1] == 0x10 && rx[2] == rs485ID && CRC16.Calculate(rx, 10) == 0)
                AnswerAppCode(rx);
            else if (IsBootCodeRunning && length == 5 && rx[0] == 0x55 && rx[1] == 0xAA && rx[3] == 0xAA && rx[4] == 0x55)
                AnswerBootCode(rx[2]);
            else if (IsBootCodeRunning && length == 135)
                replies.Enqueue(WriteBlock(rx));
        }

        void AnswerAppCode(byte[] rx)
        {
            int address = (rx[4] << 8) + rx[5], quantity = (rx[6] << 8) + rx[7];
            if (rx[3] == 0x03)
            {
                // registers from 0x5800: the version (major, minor), then zeros
                byte[] tx = new byte[quantity * 2 + 7];
                tx[0] = 0xF0; tx[1] = rs485ID; tx[2] = 0x10; tx[3] = 0x03; tx[4] = (byte)(quantity * 2);
                if (address == 0x5800 && quantity > 0) { tx[5] = versionMajor; tx[6] = versionMinor; }
                Reply(tx);
            }
            else if (rx[3] == 0x05 && address == 0x018A)
            {
                IsBootCodeRunning = HasAppCode == false; // reset: no answer, the boot code stays when there is no app code
            }
            else if (rx[3] == 0x05 && (address == 0x018F || address == 0x0190) && quantity == 0xFF00)
            {
                Reply((byte[])rx.Clone()); // echo, then hand over to the boot code
                IsBootCodeRunning = true;
                isUpgradingBootCode = address == 0x0190;
                isErased = false;
            }
        }

        void AnswerBootCode(byte code)
        {
            switch (code)
            {
                case 0xC1: replies.Enqueue(0xD6); replies.Enqueue(0x4B); break; // trigger
                case 0x45: // erase the zones of the upgrade
                    if (isUpgradingBootCode) { Fill(ProgramFlash, 0, APP_FLASH - PROGRAM_FLASH); Fill(BootFlash, 0, BootFlash.Length); }
                    else { Fill(ProgramFlash, APP_FLASH - PROGRAM_FLASH, ProgramFlash.Length - (APP_FLASH - PROGRAM_FLASH)); HasAppCode = false; }
                    isErased = true;
                    BlockCount = 0;
                    replies.Enqueue(0x4B);
                    break;
                case 0x50: replies.Enqueue((byte)(isErased && BlockCount > 0 ? 0x4B : 0x45)); break; // flash copy
                case 0x56: // verify, then run the app code
                    replies.Enqueue((byte)(isErased && BlockCount > 0 ? 0x56 : 0x45));
                    if (isErased && BlockCount > 0) { HasAppCode = true; IsBootCodeRunning = false; }
                    break;
            }
        }

        byte WriteBlock(byte[] rx)
        {
            if (isErased == false || CRC16.Calculate(rx, 133) != rx[133] + (rx[134] << 8))
                return 0x45; // 'E'
            int address = (rx[1] << 24) + (rx[2] << 16) + (rx[3] << 8) + rx[4];
            // zone 0: program flash (boot code 1 or app code, as erased), zone 1: boot flash (boot code 2)
            bool isBootFlash = rx[0] == 1;
            int zoneMin = isBootFlash ? BOOT_FLASH : isUpgradingBootCode ? PROGRAM_FLASH : APP_FLASH;
            int zoneMax = isBootFlash ? BOOT_FLASH + (isUpgradingBootCode ? BootFlash.Length : 0) : isUpgradingBootCode ? APP_FLASH : PROGRAM_FLASH + ProgramFlash.Length;
            if (rx[0] > 1 || address < zoneMin || address + 128 > zoneMax)
                return 0x49; // 'I'
            Array.Copy(rx, 5, isBootFlash ? BootFlash : ProgramFlash, address - (isBootFlash ? BOOT_FLASH : PROGRAM_FLASH), 128);
            BlockCount++;
            return 0x4B; // 'K'
        }

        void Reply(byte[] tx)
        {
            int crc = CRC16.Calculate(tx, tx.Length - 2);
            tx[tx.Length - 2] = (byte)(crc & 0xFF);
            tx[tx.Length - 1] = (byte)(crc >> 8);
            foreach (byte b in tx) replies.Enqueue(b);
        }

        static void Fill(byte[] array, int start, int length)
        {
            for (int i = start; i < start + length; i++) array[i] = 0xFF;
        }

        #region ISyncCommunicationPlus
        public event CommStatusChangedEventHandler StatusChanged;
        public bool IsOpen { get; private set; }
        public bool TxSilenceEnable { get; set; }

        public void Open(string portName, int baudRate) { IsOpen = true; StatusChanged?.Invoke(SyncCommStatus.Opened); }
        public bool Close() { IsOpen = false; StatusChanged?.Invoke(SyncCommStatus.Closed); return true; }
        public void SetSyncTime(int msec) { }
        public void ChangeBaudRate(int baudRate) { }
        public void Send(byte[] sendBuffer, int length) { Answer(sendBuffer, length); }
        public byte ReadByte() { return replies.Dequeue(); }

        public bool ReadByte(out byte data)
        {
            bool isReceived = replies.Count > 0;
            data = isReceived ? replies.Dequeue() : (byte)0;
            return isReceived;
        }

        public bool SendWaitTimeReceive(byte[] sendBuffer, int length, out byte[] receivedBuffer)
        {
            SendExpectedLengthReceive(sendBuffer, length, int.MaxValue, out receivedBuffer, true);
            return receivedBuffer.Length > 0;
        }

        public bool SendExpectedLengthReceive(byte[] sendBuffer, int length, int expectLength, out byte[] receivedBuffer)
        {
            return SendExpectedLengthReceive(sendBuffer, length, expectLength, out receivedBuffer, false);
        }

        public bool SendExpectedLengthReceive(byte[] txBuffer, int txLength, int expectLength, out byte[] receivedBuffer, bool isAlwaysGet)
        {
            Answer(txBuffer, txLength);
            List<byte> received = new List<byte>();
            while (replies.Count > 0 && received.Count < expectLength) received.Add(replies.Dequeue());
            receivedBuffer = (received.Count >= expectLength || isAlwaysGet) ? received.ToArray() : new byte[0];
            return received.Count >= expectLength;
        }
        #endregion
    }
}
