/*
 * Builds five-byte boot-mode request packets and hands reply length and parsing to the command
 * object itself. The packet is the command byte framed by 0x55 0xAA in front and the mirrored 0xAA
 * 0x55 behind.
 */
namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol
{
    using Command.BootCode;

    internal class BootCodePacketFactory
    {
        private const byte TX_PACKET_HEAD1 = 0x55;
        private const byte TX_PACKET_HEAD2 = 0xAA;
        private const int TX_PACKET_SIZE = 5;

        public static byte[] Create(IBootCommand cmd)
        {
            // Example: a command with Code 0x45 yields 55 AA 45 AA 55.
            byte[] buffer = new byte[TX_PACKET_SIZE];

            buffer[0] = TX_PACKET_HEAD1;
            buffer[1] = TX_PACKET_HEAD2;
            buffer[2] = cmd.Code;
            buffer[3] = TX_PACKET_HEAD2;
            buffer[4] = TX_PACKET_HEAD1;

            return buffer;
        }

        public static int EstimateResponsePacketLength(IBootCommand cmd)
        {
            return cmd.EstimateAckLength;
        }

        /// <summary>
        /// The ref parameter is never reassigned; parsed values land in the command object's own
        /// properties.
        /// </summary>
        public static bool Parse(byte[] recvDataArray, int recvLength, ref IBootCommand cmd)
        {
            return cmd.Parse(recvDataArray, recvLength);
        }
    }
}
