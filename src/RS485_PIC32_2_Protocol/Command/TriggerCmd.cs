using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.BootCode;

namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command
{
    /// <summary>
    /// Boot-mode trigger command sent as code 0xC1 that waits for a two-byte reply, copied into
    /// Ack1 and Ack2 so callers can compare them with ACK1 0xD6 and ACK2 0x4B.
    /// </summary>
    internal class TriggerCmd : BootCommandFormatter
    {
        public static byte ACK1 = 0xD6;
        public static byte ACK2 = 0x4B;

        public byte Ack1 { get; internal set; }
        public byte Ack2 { get; internal set; }

        /// <summary>
        /// TriggerCmd
        /// </summary>
        public TriggerCmd()
        {
            Code = 0xC1;
            EstimateAckLength = (byte)2;
        }

        public override bool Parse(byte[] recvDataArray, int recvLength)
        {
            try
            {
                Ack1 = recvDataArray[0];
                // A one-byte reply throws here after Ack1 is already set, and the catch returns
                // false.
                Ack2 = recvDataArray[1];
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
