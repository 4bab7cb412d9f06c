/*
 * Base for boot-mode commands: Code is the byte placed in the packet, and EstimateAckLength is the
 * reply length awaited, one byte unless a subclass changes it.
 */
namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.BootCode
{
    internal abstract class BootCommandFormatter : IBootCommand
    {
        public byte Code { get; protected set; }

        public byte EstimateAckLength { get; protected set; } = 0x01;

        protected BootCommandFormatter() { }

        public abstract bool Parse(byte[] recvDataArray, int recvLength);
    }
}
