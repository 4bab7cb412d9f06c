/*
 * Write command to register 0x0190 with value 0xFF00 that succeeds only when the reply has the
 * expected fixed shape.
 */
using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.AppCode;

namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.AppCode
{
    internal class UpgradeBootloaderCmd : AppCommandFormatter
    {
        public UpgradeBootloaderCmd()
        {
            Address = 0x0190;
            FunctionType = FunctionType.Write;
            Quantity = 0xFF00;
        }

        public override bool Parse(byte[] recvDataArray, int length)
        {
            // Needs exactly ten bytes; bytes 4–5 echo Address 0x0190 and bytes 6–7 echo 0xFF00,
            // while bytes 2, 8 and 9 are not checked.
            return length == 10
                && recvDataArray[0] == 0xF0
                && recvDataArray[1] == 0x10
                && recvDataArray[3] == 0x05
                && recvDataArray[4] == 0x01
                && recvDataArray[5] == 0x90
                && recvDataArray[6] == 0xFF
                && recvDataArray[7] == 0x00;
        }
    }
}
