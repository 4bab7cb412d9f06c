using System.Collections.Generic;

namespace CANTools.Generate
{
    public class Message
    {
        public uint Address { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Data length (DLC) in bytes
        /// </summary>
        public uint MaxLength { get; set; }

        /// <summary>
        /// Byte order of the message's first signal
        /// </summary>
        public CNDataByteOrder ByteOrder { get; set; }

        public List<Signal> Signals { get; } = new List<Signal>();
    }
}
