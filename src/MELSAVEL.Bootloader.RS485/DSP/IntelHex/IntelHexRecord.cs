/*
 * One parsed Intel HEX line: the 16-bit address field, type, data count and data without checksum.
 * Copy takes another record's values, with a cloned data array of its own.
 */
namespace MELSAVEL.Bootloader.RS485.DSP.IntelHex
{
    /// <summary>
    /// One line of an Intel HEX file: ":LLAAAATT[DD...]CC".
    /// </summary>
    public class IntelHexRecord
    {
        public long Address { get; set; }
        public IntelHexRecordType Type { get; set; }
        public int DataLength { get; set; }
        public byte[] Data { get; set; }

        public void Copy(IntelHexRecord record)
        {
            Address = record.Address;
            Type = record.Type;
            DataLength = record.DataLength;
            Data = (byte[])record.Data.Clone();
        }
    }
}
