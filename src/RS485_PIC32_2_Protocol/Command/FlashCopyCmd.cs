/*
 * Boot-mode flash copy command sent as code 0x50, expecting one reply byte that Parse stores in
 * Page. ACK and COPY_DONE both hold 0x4B for callers to compare against.
 */
using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.BootCode;

namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command
{
    internal class FlashCopyCmd : BootCommandFormatter
    {
        public static byte ACK = 0x4B;
        public static byte COPY_DONE = 0x4B;

        public int Page { get; internal set; }

        /// <summary>
        /// FlashCopyCmd
        /// </summary>
        public FlashCopyCmd()
        {
            Code = 0x50;
        }

        public override bool Parse(byte[] recvDataArray, int recvLength)
        {
            try
            {
                Page = recvDataArray[0];
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
