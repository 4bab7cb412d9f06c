using System;
using Net.Core.Communication;

namespace MELSAVEL.Bootloader.RS485.DSP.Protocol
{
    /// <summary>
    /// Frames of the DSP bootloader protocol on RS485 (the frame of the app code's reset request, carrying data):
    /// <para>request: F0 | 10 (master) | DSP ID | function | address high | address low | quantity high | quantity low | data[] | CRC16 low | CRC16 high</para>
    /// <para>  function 03 (CommandType.Check): reads "quantity" bytes at the address, no data;</para>
    /// <para>  function 10 (CommandType.Upgrade): writes the "quantity" bytes of data at the address.</para>
    /// <para>reply:   F0 | DSP ID | 10 (master) | function | address high | address low | length | payload[length] | CRC16 low | CRC16 high</para>
    /// <para>  a read is answered with the bytes read; a write with the data written (Select/Close bank, passwords, upgrade done),</para>
    /// <para>  with nothing (Investigate) or with the CAN agent's summary: client count, then the client IDs (CanAgentSummary).</para>
    /// <para>  A DataLoading request (address of the block, 4 bytes low byte first, then the block) is not answered when the block was taken;</para>
    /// <para>  else the reply is ReplayDataLoading whose payload is the address of the block to send (4 bytes, low byte first).</para>
    /// <para>DSP ID: DeviceInformation.CorrespondDspID. CRC16: Net.Core.Communication.CRC16 of all the bytes before it.</para>
    /// </summary>
    public class PacketFactory
    {
        public const byte PACKET_HEAD = 0xF0;
        public const byte PACKET_MASTER = 0x10;
        public const byte FUNCTION_READ = 0x03;
        public const byte FUNCTION_WRITE = 0x10;
        public const int REQUEST_FRAME_LENGTH = 10;
        public const int RESPONSE_FRAME_LENGTH = 9;

        private static PacketFactory instance;

        private PacketFactory() { }

        public static PacketFactory GetInstance()
        {
            if (instance == null)
            {
                instance = new PacketFactory();
            }

            return instance;
        }

        public byte[] Create(DeviceInformation device, Command cmd, byte[] dataArray, int length)
        {
            byte[] packet = new byte[REQUEST_FRAME_LENGTH + length];
            int quantity = (cmd.Type == CommandType.Check) ? cmd.ReplyDataLength : length;

            packet[0] = PACKET_HEAD;
            packet[1] = PACKET_MASTER;
            packet[2] = device.CorrespondDspID;
            packet[3] = cmd.Function;
            packet[4] = (byte)(cmd.Address >> 8);
            packet[5] = (byte)(cmd.Address & 0xFF);
            packet[6] = (byte)(quantity >> 8);
            packet[7] = (byte)(quantity & 0xFF);

            if (length > 0)
            {
                Array.Copy(dataArray, 0, packet, 8, length);
            }

            int crcValue = CRC16.Calculate(packet, 8 + length);
            packet[8 + length] = (byte)(crcValue & 0xFF);
            packet[9 + length] = (byte)(crcValue >> 8);

            return packet;
        }

        public bool Parse(byte[] recvDataArray, int recvLength, out ReceivedPacketContent packetContent)
        {
            packetContent = null;

            if (recvLength < RESPONSE_FRAME_LENGTH || recvDataArray[0] != PACKET_HEAD || recvDataArray[6] != recvLength - RESPONSE_FRAME_LENGTH)
            {
                return false;
            }

            int crcValue = CRC16.Calculate(recvDataArray, recvLength - 2);

            if (recvDataArray[recvLength - 2] != (crcValue & 0xFF) || recvDataArray[recvLength - 1] != (crcValue >> 8))
            {
                return false;
            }

            packetContent = new ReceivedPacketContent();
            packetContent.Source = recvDataArray[1];
            packetContent.Destination = recvDataArray[2];
            packetContent.Function = recvDataArray[3];
            packetContent.Address = (recvDataArray[4] << 8) + recvDataArray[5];
            packetContent.Payload = new byte[recvDataArray[6]];
            Array.Copy(recvDataArray, 7, packetContent.Payload, 0, packetContent.Payload.Length);

            return true;
        }

        /// <summary>
        /// The reply comes from the device, to the master, for the expected command with its payload length.
        /// </summary>
        public bool ValidateResponsePacket(DeviceInformation device, Command sendingCmd, Command replyCmd, ReceivedPacketContent packetContent)
        {
            return packetContent.Source == device.CorrespondDspID
                && packetContent.Destination == PACKET_MASTER
                && packetContent.Function == replyCmd.Function
                && packetContent.Address == replyCmd.Address
                && packetContent.Payload.Length == replyCmd.ReplyDataLength;
        }
    }
}
