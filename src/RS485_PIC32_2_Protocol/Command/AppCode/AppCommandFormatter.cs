/*
 * Base for application-mode commands, holding the register Address, FunctionType and Quantity that
 * subclasses fix in their constructors.
 */
namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.AppCode
{
    internal abstract class AppCommandFormatter : IAppCommand
    {
        public int Address { get; protected set; }
        public FunctionType FunctionType { get; protected set; }
        public int Quantity { get; protected set; }

        protected AppCommandFormatter() { }

        public abstract bool Parse(byte[] recvDataArray, int recvLength);
    }
}
