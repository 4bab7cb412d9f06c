/*
 * Checks CRC16 and CRC32 results against fixed values for the nine ASCII digits "123456789", for
 * four zero bytes and for a zero length.
 */
using System.Text;
using Net.Core.Communication;
using Xunit;

public class NetCrcTests
{
    [Fact]
    public void Crc16ModbusAndCrc32OfKnownInputs()
    {
        byte[] data = Encoding.ASCII.GetBytes("123456789");
        Assert.Equal(0x4B37, CRC16.Calculate(data, data.Length));
        // A length of zero gives 0, whatever the buffer holds.
        Assert.Equal(0, CRC16.Calculate(data, 0));
        CRC32.GetInatance();
        Assert.Equal(0xCBF43926UL, CRC32.Calculate(data, data.Length));
        Assert.Equal(0x2144DF1CUL, CRC32.Calculate(new byte[] { 0, 0, 0, 0 }, 4));
    }
}
