/*
 * Holds one CAN message definition: address, maximum length, byte order and its signals. The
 * values come either directly from the public constructor or from a parsed Message, whose signals
 * each become a DBCSignal in the same order.
 */
using System.Collections.Generic;
using CANTools.Generate;

namespace CANTools.DBC
{
    public class DBCMessage
    {
        public CNDataByteOrder ByteOrder;
        public uint Address;
        public readonly uint MaxLength;
        /// <summary>
        /// readonly fixes only the list reference; callers can still add or remove signals.
        /// </summary>
        public readonly List<DBCSignal> Signals = new List<DBCSignal>();

        public DBCMessage(uint Address, uint MaxLength, CNDataByteOrder ByteOrder, params DBCSignal[] Signals)
        {
            this.Address = Address;
            this.MaxLength = MaxLength;
            this.ByteOrder = ByteOrder;
            this.Signals.AddRange(Signals);
        }

        internal DBCMessage(Message message)
        {
            Address = message.Address;
            MaxLength = message.MaxLength;
            ByteOrder = message.ByteOrder;

            foreach (Signal signal in message.Signals)
            {
                Signals.Add(new DBCSignal(signal));
            }
        }
    }
}
