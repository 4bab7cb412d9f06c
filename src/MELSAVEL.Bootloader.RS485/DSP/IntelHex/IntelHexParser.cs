/*
 * Reads an Intel HEX file line by line, skipping blank lines and turning each line into a record
 * with ParseLine. It stops after the first end-of-file record, so later lines are never read. Any
 * line ParseLine rejects, and any exception, including a read error or a non-hex digit, makes
 * Parse return false with records left null.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MELSAVEL.Bootloader.RS485.DSP.IntelHex
{
    /// <summary>
    /// Reads an Intel HEX file into its records, up to the end-of-file record.
    /// </summary>
    public class IntelHexParser
    {
        /// <summary>
        /// records: null when the file can't be read or a line is not a valid record
        /// (missing start code, bad length or hex digits, invalid checksum, unsupported record type).
        /// </summary>
        public bool Parse(string filePath, out IntelHexRecord[] records)
        {
            records = null;
            List<IntelHexRecord> list = new List<IntelHexRecord>();

            try
            {
                foreach (string text in File.ReadAllLines(filePath))
                {
                    string line = text.Trim();

                    if (line.Length == 0)
                    {
                        continue;
                    }

                    IntelHexRecord record = ParseLine(line);

                    if (record == null)
                    {
                        return false;
                    }

                    list.Add(record);

                    if (record.Type == IntelHexRecordType.EndOfFileRecord)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            records = list.ToArray();
            return true;
        }

        private IntelHexRecord ParseLine(string line)
        {
            if (line[0] != ':')
            {
                return null; // IntelHexParserExceptionKind.MISSING_START_CODE
            }

            // Two hex digits make a byte after ':'. An odd trailing digit is dropped here, and the
            // even-length check below rejects that line.
            byte[] bytes = new byte[(line.Length - 1) / 2];
            byte checkSum = 0;

            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(line.Substring(1 + i * 2, 2), 16);
                // Byte addition wraps mod 256, and a valid record, checksum included, sums to 0:
                // in :00000001FF, 0x01 + 0xFF = 0x100.
                checkSum += bytes[i];
            }

            // Byte 0 is the data count; the 5 extra bytes are two address bytes, the type and the
            // checksum.
            if (bytes.Length < 5 || bytes.Length != bytes[0] + 5 || line.Length % 2 == 0)
            {
                return null; // IntelHexParserExceptionKind.INVALID_LINE
            }

            if (checkSum != 0)
            {
                return null; // IntelHexParserExceptionKind.INVALID_CHECKSUM
            }

            if (bytes[3] > (byte)IntelHexRecordType.StartLinearAddressRecord)
            {
                return null; // IntelHexParserExceptionKind.UNSUPPORTED_RECORD_TYPE
            }

            IntelHexRecord record = new IntelHexRecord();
            record.DataLength = bytes[0];
            // The 16-bit address field is high byte first, so bytes 0x12, 0x34 give 0x1234.
            record.Address = (bytes[1] << 8) + bytes[2];
            record.Type = (IntelHexRecordType)bytes[3];
            record.Data = new byte[record.DataLength];
            // Data stops before the checksum byte.
            Array.Copy(bytes, 4, record.Data, 0, record.DataLength);

            return record;
        }
    }
}
