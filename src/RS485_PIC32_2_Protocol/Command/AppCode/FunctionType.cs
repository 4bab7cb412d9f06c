/*
 * Byte values naming the two application-command function types: Read and Write.
 */
namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.AppCode
{
    internal enum FunctionType : byte
    {
        Read = 0x03,
        Write = 0x05,
    }
}
