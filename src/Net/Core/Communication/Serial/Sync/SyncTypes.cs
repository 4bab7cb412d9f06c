/*
 * Declares the received-data handler and the port status codes, with InUse, NotExist and WrongName
 * grouped at 0x10–0x12.
 */
namespace Net.Core.Communication.Serial.Sync
{
    public delegate void DataReceivedEventHandler(byte[] dataArray, int length);

    public enum SyncCommStatus : byte
    {
        Opened = 0,
        Closed = 1,
        HeartBeart = 2,
        InUse = 0x10,
        Others = 0xff,
        NotExist = 0x11,
        WrongName = 0x12
    }
}
