// Stand-in for an RS485 port with a device on the bus (no RS485 adapter or device is attached here, and Mono's
// SerialPort can't open a pseudo-terminal): each request written is answered at once by Answer(), which the device
// stand-in computes from the request; no reply is a reply that never comes.
using System;
using System.Collections.Generic;
using Net.Core.Communication.Serial.Sync;

namespace MELSAVEL.Bootloader.RS485.StandIn
{
    /// <summary>
    /// Each exchange clears the receive queue, hands a copy of the first length bytes to Answer and
    /// queues any reply. The received buffer is filled only when at least expectLength bytes came
    /// or isAlwaysGet is set; bytes past expectLength are dropped. ReadByte throws TimeoutException
    /// once the queue is empty.
    /// </summary>
    public abstract class StandInPort : ISyncCommunicationPlus
    {
        private readonly Queue<byte> rxQueue = new Queue<byte>();

        public event CommStatusChangedEventHandler StatusChanged;

        public bool IsOpen { get; private set; }

        public bool TxSilenceEnable { get; set; }

        protected StandInPort()
        {
            IsOpen = true;
        }

        /// <summary>
        /// The device's reply to a request; null when it does not answer.
        /// </summary>
        protected abstract byte[] Answer(byte[] request);

        public void Open(string portName, int baudRate)
        {
            IsOpen = true;
            ChangeStatus(SyncCommStatus.Opened);
        }

        public bool Close()
        {
            IsOpen = false;
            ChangeStatus(SyncCommStatus.Closed);
            return true;
        }

        public void SetSyncTime(int msec) { }

        public void ChangeBaudRate(int baudRate) { }

        public bool SendWaitTimeReceive(byte[] sendBuffer, int length, out byte[] receivedBuffer)
        {
            SendExpectedLengthReceive(sendBuffer, length, int.MaxValue, out receivedBuffer, true);
            return receivedBuffer.Length > 0;
        }

        public bool SendExpectedLengthReceive(byte[] sendBuffer, int length, int expectLength, out byte[] receivedBuffer)
        {
            return SendExpectedLengthReceive(sendBuffer, length, expectLength, out receivedBuffer, false);
        }

        public bool SendExpectedLengthReceive(byte[] txBuffer, int txLength, int expectLength, out byte[] receivedBuffer, bool isAlwaysGet)
        {
            lock (rxQueue)
            {
                rxQueue.Clear();
                Send(txBuffer, txLength);

                int count = Math.Min(expectLength, rxQueue.Count);
                receivedBuffer = new byte[(count >= expectLength || isAlwaysGet) ? count : 0];

                for (int i = 0; i < receivedBuffer.Length; i++)
                {
                    receivedBuffer[i] = rxQueue.Dequeue();
                }

                rxQueue.Clear();
                return count >= expectLength;
            }
        }

        public void Send(byte[] sendBuffer, int length)
        {
            if (IsOpen == false)
            {
                return;
            }

            byte[] request = new byte[length];
            Array.Copy(sendBuffer, request, length);
            byte[] reply = Answer(request);

            lock (rxQueue)
            {
                if (reply != null)
                {
                    foreach (byte data in reply) { rxQueue.Enqueue(data); }
                }
            }
        }

        public bool ReadByte(out byte data)
        {
            lock (rxQueue)
            {
                data = 0;

                if (rxQueue.Count == 0)
                {
                    return false;
                }

                data = rxQueue.Dequeue();
                return true;
            }
        }

        public byte ReadByte()
        {
            byte data;

            if (ReadByte(out data) == false)
            {
                throw new TimeoutException("The device stand-in has nothing more to send.");
            }

            return data;
        }

        private void ChangeStatus(SyncCommStatus status)
        {
            if (StatusChanged != null)
            {
                StatusChanged(status);
            }
        }
    }
}
