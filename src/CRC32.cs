/*
 * Computes the standard CRC-32 checksum over the first length bytes of an array, using the
 * reflected polynomial 0xEDB88320 with 0xFFFFFFFF as both initial value and final XOR, and a
 * 256-entry table that the first GetInatance call fills.
 */
namespace Net.Core.Communication
{
    public class CRC32
    {
        private static CRC32 inatance;
        private static ulong[] crc32Table;

        public static CRC32 GetInatance()
        {
            if (inatance == null)
            {
                inatance = new CRC32();
            }

            return inatance;
        }

        private CRC32()
        {
            crc32Table = new ulong[256];
            GetCRC32Table();
        }

        void GetCRC32Table()
        {
            for (int i = 0; i < 256; i++)
            {
                ulong Crc = (ulong)i;
                for (int Count = 8; Count > 0; --Count)
                {
                    if ((Crc & 0x00000001) == 0x00000001)
                    {
                        Crc = (Crc >> 1) ^ 0xEDB88320;
                    }
                    else
                    {
                        Crc >>= 1;
                    }

                }
                crc32Table[i] = Crc;
            }
        }

        public static ulong Calculate(byte[] dataArray, int length)
        {
            // Called only so the static table is built before the loop below reads it; the
            // returned instance is not used.
            GetInatance();
            ulong Crc = 0xFFFFFFFF;
            for (int i = 0; i < length; i++)
            {
                // The low 8 bits of the running value XOR the next byte select the table entry;
                // length must not exceed the array size.
                Crc = (Crc >> 8) ^ crc32Table[(Crc & 0x000000FF) ^ dataArray[i]];
            }
            return Crc ^ 0xFFFFFFFF;
        }
    }
}
