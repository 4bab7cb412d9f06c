/*
 * Write command to register 0x018A with value 0xFF00 whose Parse accepts any reply, so success
 * rests only on the handler's earlier checks.
 */
using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.AppCode;

namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.AppCode
{
    internal class ResetCmd : AppCommandFormatter
    {
        public ResetCmd()
        {
            Address = 0x018A;
            FunctionType = FunctionType.Write;
            Quantity = 0xFF00;
        }

        public override bool Parse(byte[] recvDataArray, int length)
        {
            return true; // do nothing
        }
    }
}
