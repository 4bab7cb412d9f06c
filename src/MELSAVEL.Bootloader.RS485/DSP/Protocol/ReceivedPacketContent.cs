namespace MELSAVEL.Bootloader.RS485.DSP.Protocol
{
    /// <summary>
    /// A reply frame of the DSP bootloader protocol, taken apart (see PacketFactory).
    /// </summary>
    public class ReceivedPacketContent
    {
        public byte Source { get; set; }
        public byte Destination { get; set; }
        public byte Function { get; set; }
        public int Address { get; set; }
        public byte[] Payload { get; set; }
    }
}
