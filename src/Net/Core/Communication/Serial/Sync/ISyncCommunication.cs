/*
 * Defines a blocking serial port whose send calls return the reply through an out buffer plus a
 * success flag; one overload family also states how many reply bytes to expect.
 * ISyncCommunicationPlus adds single-byte reads and a Send without a reply.
 */
namespace Net.Core.Communication.Serial.Sync
{
    public delegate void CommStatusChangedEventHandler(SyncCommStatus status);

    public interface ISyncCommunication
    {
        bool Close();
        void Open(string portName, int baudRate);
        void SetSyncTime(int msec);
        bool SendWaitTimeReceive(byte[] sendBuffer, int length, out byte[] receivedBuffer);
        bool SendExpectedLengthReceive(byte[] sendBuffer, int length, int expectLength, out byte[] receivedBuffer);
        /// <summary>
        /// Differs from the four-argument overload only by the isAlwaysGet flag.
        /// </summary>
        bool SendExpectedLengthReceive(byte[] txBuffer, int txLength, int expectLength, out byte[] receivedBuffer, bool isAlwaysGet);

        void ChangeBaudRate(int baudRate);

        event CommStatusChangedEventHandler StatusChanged;

        bool IsOpen { get; }

        bool TxSilenceEnable { get; set; }
    }

    public interface ISyncCommunicationPlus : ISyncCommunication
    {
        byte ReadByte();
        bool ReadByte(out byte data);
        void Send(byte[] sendBuffer, int length);
    }
}
