/*
 * Computes a 16-bit CRC over the first length bytes. Bits are shifted out least-significant first
 * against the reflected polynomial 0xA001, starting from 0xFFFF, with no final XOR.
 */
namespace Net.Core.Communication
{
    public class CRC16
    {
        public static int Calculate(byte[] dataArray, int length)
        {
            uint crc;

            // A zero or negative length yields 0, not the start value.
            if (length <= 0)
            {
                return (0);
            }

            crc = 0xFFFF;

            for (int ii = 0; ii < length; ii++)
            {
                crc = (ushort)(crc ^ dataArray[ii]);
                for (int jj = 0; jj < 8; jj++)
                {
                    if ((crc & 0x0001) != 0)
                    {
                        crc = (uint)((crc >> 1) ^ (uint)0xA001);
                    }
                    else
                    {
                        crc = (ushort)(crc >> 1);
                    }
                }
            }

            return (int)crc;
        }
    }
}
