/*
 * Runs request and reply exchanges over an assigned synchronous serial port. Application-mode
 * commands go through AppCodePacketFactory, with a validation step before parsing, while boot-mode
 * commands go through BootCodePacketFactory and are parsed directly. Both paths update the shared
 * transmit and failure counters. AssignComPort must be called before the execute, read and send
 * methods, since they all use comPort. ReadByteAtCertainTime, ReadByte and Send give raw byte
 * access for steps outside the packet exchange.
 */
using System;
using System.Diagnostics;

namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol
{
    using Command.AppCode;
    using Command.BootCode;
    using Net.Core.Communication.Serial.Sync;

    internal class ProtocolHandler
    {
        private ISyncCommunicationPlus comPort;
        private Stopwatch recvStopwatch;

        public long RxPacketErrorCount { get; internal set; }
        public long TxPacketCount { get; internal set; }

        // Constructor
        public ProtocolHandler()
        {
            // stopwatch 
            recvStopwatch = new Stopwatch();
        }

        // assign the communication to use
        public bool AssignComPort(ISyncCommunicationPlus comPort)
        {
            // The port is stored before the null check, so a null argument is kept and then
            // throws.
            this.comPort = comPort;
            if (comPort == null)
            {
                throw new Exception("No specify communication for bootloader 2.0 protocol.");
            }
            return comPort.IsOpen;
        }

        /* application code command without response */
        public bool ExecuteAppCodeCommandNotResp(byte deviceID, IAppCommand cmd)
        {
            // Sends without reading anything back; it always returns true and leaves both counters
            // unchanged.
            byte[] txPacket = AppCodePacketFactory.Create(deviceID, cmd);
            Send(txPacket, txPacket.Length);
            return true;
        }

        /* application code command with response */
        public bool ExecuteAppCodeCommand(byte deviceID, IAppCommand cmd)
        {
            bool isSuccess = false;

            byte[] txPacket = AppCodePacketFactory.Create(deviceID, cmd);
            // Only the low byte of Quantity is passed, so 0x0001 gives 1 and 0xFF00 gives 0.
            int expectedLength = AppCodePacketFactory.EstimateResponsePacketLength(cmd.FunctionType, (byte)(cmd.Quantity & 0xFF));
            byte[] recvDataArray;
            bool isReceived = comPort.SendExpectedLengthReceive(txPacket, txPacket.Length, expectedLength, out recvDataArray);
            
            if (isReceived)
            {
                // The reply must pass validation against the device ID and command before Parse
                // can set success.
                if (AppCodePacketFactory.ValidateResponsePacket(deviceID, cmd, recvDataArray, recvDataArray.Length))
                {
                    isSuccess = AppCodePacketFactory.Parse(recvDataArray, recvDataArray.Length, ref cmd);
                }
            }

            // Every exchange counts as a transmit, and a failed send, validation or parse also
            // counts as an error.
            CalculatePacketErrorCount(isSuccess);

            return isSuccess;
        }

        /* bootloader code command */
        public bool ExecuteBootCodeCommand(IBootCommand cmd)
        {
            bool isSuccess = false;

            byte[] txPacket = BootCodePacketFactory.Create(cmd);
            int expectedLength = BootCodePacketFactory.EstimateResponsePacketLength(cmd);
            byte[] recvDataArray;
            bool isReceived = comPort.SendExpectedLengthReceive(txPacket, txPacket.Length, expectedLength, out recvDataArray);

            if (isReceived)
            {
                // There is no separate validation here; success is whatever the command's own
                // Parse returns.
                isSuccess = BootCodePacketFactory.Parse(recvDataArray, recvDataArray.Length, ref cmd);
            }

            CalculatePacketErrorCount(isSuccess);

            return isSuccess;
        }

        /// <summary>
        /// Busy-polls the port until a byte arrives or msec milliseconds pass. A read is tried
        /// before the time check, so msec of zero still makes one attempt.
        /// </summary>
        public bool ReadByteAtCertainTime(out byte data, int msec)
        {
            recvStopwatch.Reset();
            recvStopwatch.Start();

            bool success = false;
            data = 0;

            while(true)
            {
                if(comPort.ReadByte(out data))
                {
                    success = true;
                    break;
                }
                if (recvStopwatch.Elapsed.TotalMilliseconds >= msec)
                    break;
            }
            recvStopwatch.Stop();
            return success;
    }

        public byte ReadByte()
        {
            return comPort.ReadByte();
        }

        public void Send(byte[] txBuffer, int txLength)
        {
            comPort.Send(txBuffer, txLength);
        }

        private void CalculatePacketErrorCount(bool isSuccess)
        {
            if (!isSuccess)
            {
                // Each counter wraps to zero at long.MaxValue instead of overflowing.
                RxPacketErrorCount = RxPacketErrorCount >= long.MaxValue ? 0 : RxPacketErrorCount + 1;
            }
            TxPacketCount = TxPacketCount >= long.MaxValue ? 0 : TxPacketCount + 1;
        }
    }
}
