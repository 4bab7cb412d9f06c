/*
 * Reads the application firmware version from one register and turns the reply bytes into a text
 * version string stored in Version.
 */
using System;
using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.AppCode;

namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.AppCode
{
    internal class ReadVersionCmd : AppCommandFormatter
    {
        public string Version { get; set; }

        public ReadVersionCmd()
        {
            Address = 0x5800;
            FunctionType = FunctionType.Read;
            Quantity = 0x0001;
        }

        public override bool Parse(byte[] recvDataArray, int length)
        {
            try
            {
                // Bytes 5 and 6 become major and two-digit minor, so 3 and 7 give "3.07"; length
                // is ignored, and a reply shorter than seven bytes throws, which is caught and
                // returns false.
                Version = string.Format("{0}.{1:D2}", recvDataArray[5], recvDataArray[6]);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
