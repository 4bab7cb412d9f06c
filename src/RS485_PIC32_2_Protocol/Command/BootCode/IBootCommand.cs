/*
 * Shape of a boot command: its code byte, expected reply length, and reply parsing.
 */
namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.BootCode
{
    internal interface IBootCommand
    {
        byte Code { get; }
        byte EstimateAckLength { get; }

        bool Parse(byte[] recvDataArray, int recvLength);
    }
}
