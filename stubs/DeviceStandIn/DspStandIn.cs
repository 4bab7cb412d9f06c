// Stand-in for the DSP of a MELSAVEL power module (PSU/PFC) on the RS485 bus, for the DSP bootloader: it answers the
// frames of PacketFactory addressed to its DSP ID, computing each reply from the request: its own product ID, serial
// number, model and versions; the passwords, the bank, the blocks and the close of an upload (a block out of order is
// asked for again, the blocks taken are kept and counted); as CAN agent, the summary of its CAN clients. It answers the
// app code's reset (to its RS485 ID or the broadcast ID) and, without valid app code, the boot key after it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Net.Core.Communication;
using MELSAVEL.Bootloader.RS485.DSP.Protocol;

namespace MELSAVEL.Bootloader.RS485.StandIn
{
    public class DspStandIn : StandInPort
    {
        private const byte BROADCAST_ID = 0xFE;
        private const byte BOOT_KEY = 0xC1;
        private const int RESET_ADDRESS = 0x018A;
        private static readonly byte[] startPattern = new byte[] { 0x7C, 0x0F, 0x4C, 0xF0, 0x21, 0x4A, 0x55 }; // password 1
        private static readonly byte[] stopPattern = new byte[] { 0x96, 0x5A, 0x8F, 0x30, 0xF0, 0x63, 0xE0 }; // password 2

        private readonly DeviceInformation device;
        private readonly byte[] registers = new byte[34]; // product ID, serial number, model, hardware and software versions: 16-bit words, low byte first
        private int passwordCount;
        private bool isReset;
        private bool isCanAgent;
        private long nextAddress;

        /// <summary>The blocks written since the bank was selected, by (word) address.</summary>
        public SortedDictionary<long, byte[]> Blocks { get; private set; }

        public bool HasValidAppCode { get; private set; }

        public DspStandIn(DeviceInformation device)
        {
            this.device = device;
            Blocks = new SortedDictionary<long, byte[]>();
            HasValidAppCode = true;

            BitConverter.GetBytes(0x44535000 + device.CorrespondDspID).CopyTo(registers, 0);
            SwapToWords(string.Format("SN{0:X2}{1:D4}", device.CorrespondDspID, device.Index)).CopyTo(registers, 4);
            SwapToWords(device.Type == DeviceType.PIC_PFC ? "MELSAVELDSP-PFC1" : "MELSAVELDSP-PSU1").CopyTo(registers, 12);
            new byte[] { 0x01, 0x02, 0x01, 0x00, 0x02, 0x03 }.CopyTo(registers, 28); // hardware 01.02, DSP 01.00, PIC 02.03
        }

        protected override byte[] Answer(byte[] request)
        {
            if (request.Length == 1 && request[0] == BOOT_KEY)
            {
                bool isBootloaderRunning = isReset && !HasValidAppCode;
                isReset = false;
                return isBootloaderRunning ? new byte[] { BOOT_KEY, device.CorrespondDspID } : null;
            }

            int crcValue = CRC16.Calculate(request, request.Length - 2);

            if (request.Length < PacketFactory.REQUEST_FRAME_LENGTH || request[0] != PacketFactory.PACKET_HEAD || request[1] != PacketFactory.PACKET_MASTER
                || request[request.Length - 2] != (crcValue & 0xFF) || request[request.Length - 1] != (crcValue >> 8))
            {
                return null;
            }

            int address = (request[4] << 8) + request[5];
            int quantity = (request[6] << 8) + request[7];

            if (request[3] == 0x05 && address == RESET_ADDRESS && (request[2] == device.RS485ID || request[2] == BROADCAST_ID))
            {
                isReset = true;
                return request;
            }

            if (request[2] != device.CorrespondDspID)
            {
                return null;
            }

            if (request[3] == PacketFactory.FUNCTION_READ && address * 2 + quantity <= registers.Length)
            {
                return Reply(request[3], address, registers.Skip(address * 2).Take(quantity).ToArray());
            }

            byte[] data = request.Skip(8).Take(request.Length - PacketFactory.REQUEST_FRAME_LENGTH).ToArray();
            return (request[3] == PacketFactory.FUNCTION_WRITE && data.Length == quantity) ? Write(address, data) : null;
        }

        private byte[] Write(int address, byte[] data)
        {
            if (address == Command.CheckPassword1.Address && data.SequenceEqual(startPattern))
            {
                passwordCount = 1;
            }
            else if (address == Command.CheckPassword2.Address && passwordCount == 1 && data.SequenceEqual(stopPattern))
            {
                passwordCount = 2;
                HasValidAppCode = false; // the flash is erased for the new app code
            }
            else if (address == Command.AsignCanAgent.Address && data.SequenceEqual(startPattern))
            {
                isCanAgent = true;
            }
            else if (address == Command.CanAgentSummary.Address && isCanAgent)
            {
                byte[] clients = DeviceInformation.GetList(device.Type).Where(d => d != device && d.CanBusID != BROADCAST_ID).Select(d => d.CanBusID).Take(16).ToArray();
                byte[] summary = new byte[Command.CanAgentSummary.ReplyDataLength];
                summary[0] = (byte)clients.Length;
                clients.CopyTo(summary, 1);
                return Reply(PacketFactory.FUNCTION_WRITE, address, summary);
            }
            else if (passwordCount < 2)
            {
                return null;
            }
            else if (address == Command.Investigate.Address)
            {
                return Reply(PacketFactory.FUNCTION_WRITE, address, new byte[0]);
            }
            else if (address == Command.SelectBank.Address && data.Length == 5)
            {
                nextAddress = BitConverter.ToUInt32(data, 1);
                Blocks.Clear();
            }
            else if (address == Command.DataLoading.Address && data.Length > 4)
            {
                long blockAddress = BitConverter.ToUInt32(data, 0);

                if (blockAddress != nextAddress)
                {
                    return Reply(PacketFactory.FUNCTION_WRITE, Command.ReplayDataLoading.Address, BitConverter.GetBytes((uint)nextAddress));
                }

                Blocks[blockAddress] = data.Skip(4).ToArray();
                nextAddress += (data.Length - 4) / 2;
                return null; // taken
            }
            else if (address == Command.CloseBank.Address && data.Length == 5 && BitConverter.ToUInt32(data, 1) == Blocks.Values.Sum(b => b.Length))
            {
                // all the bytes announced were taken
            }
            else if (address == Command.UpgradeDone.Address && data.Length == 1)
            {
                HasValidAppCode = true;
                passwordCount = 0;
            }
            else
            {
                return null;
            }

            return Reply(PacketFactory.FUNCTION_WRITE, address, data);
        }

        private byte[] Reply(byte function, int address, byte[] payload)
        {
            byte[] packet = new byte[PacketFactory.RESPONSE_FRAME_LENGTH + payload.Length];
            packet[0] = PacketFactory.PACKET_HEAD;
            packet[1] = device.CorrespondDspID;
            packet[2] = PacketFactory.PACKET_MASTER;
            packet[3] = function;
            packet[4] = (byte)(address >> 8);
            packet[5] = (byte)(address & 0xFF);
            packet[6] = (byte)payload.Length;
            payload.CopyTo(packet, 7);

            int crcValue = CRC16.Calculate(packet, packet.Length - 2);
            packet[packet.Length - 2] = (byte)(crcValue & 0xFF);
            packet[packet.Length - 1] = (byte)(crcValue >> 8);

            return packet;
        }

        private static byte[] SwapToWords(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);

            for (int i = 0; i + 1 < bytes.Length; i += 2)
            {
                byte low = bytes[i];
                bytes[i] = bytes[i + 1];
                bytes[i + 1] = low;
            }

            return bytes;
        }
    }
}
