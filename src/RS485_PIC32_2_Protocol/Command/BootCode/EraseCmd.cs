/*
 * Boot-mode erase command sent as code 0x45, expecting a one-byte reply that Parse stores in Page.
 */
namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.BootCode
{
    internal class EraseCmd : BootCommandFormatter
    {
        public static byte ERASE_DONE = 0x4B;

        public int Page { get; internal set; }

        /// <summary>
        /// EraseCmd
        /// </summary>
        public EraseCmd()
        {
            Code = 0x45;
        }

        public override bool Parse(byte[] recvDataArray, int recvLength)
        {
            try
            {
                // An empty reply throws here, which is caught and reported as false.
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
