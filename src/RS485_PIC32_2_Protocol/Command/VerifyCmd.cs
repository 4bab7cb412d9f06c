/*
 * Boot-mode verify command sent as code 0x56; the single reply byte goes to Ack, which callers
 * compare with ACK, also 0x56, so the device echoes the command byte.
 */
using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.BootCode;

namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command
{
    internal class VerifyCmd : BootCommandFormatter
    {
        public static byte ACK = 0x56;

        public byte Ack { get; internal set; }

        /// <summary>
        /// VerifyCmd
        /// </summary>
        public VerifyCmd()
        {
            Code = 0x56;
        }

        public override bool Parse(byte[] recvDataArray, int recvLength)
        {
            try
            {
                Ack = recvDataArray[0];
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
