/*
 * Shape of an application command: address, function type, quantity, and parsing of a received
 * reply.
 */
namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.AppCode
{
    internal interface IAppCommand
    {
        int Address { get; }
        FunctionType FunctionType { get; }
        int Quantity { get; }

        bool Parse(byte[] recvDataArray, int recvLength);
    }
}
