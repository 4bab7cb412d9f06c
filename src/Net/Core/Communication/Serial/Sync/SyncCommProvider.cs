/*
 * Wraps a SerialPort for request/reply exchanges. Each transaction drops stale input, writes the
 * request and polls for the reply until enough bytes have come or the sync time has passed. Reads,
 * writes and closing all go through keyLock, so Close waits for a running transaction. The sync
 * time is both the polling deadline and the port's ReadTimeout for the blocking ReadByte. Derived
 * handlers plug in through the open and close hooks.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace Net.Core.Communication.Serial.Sync
{
    /// <summary>
    /// Synchronous request/reply over a serial port: the base of the serial handlers.
    /// <para>A request holds keyLock until its reply has come (or the sync time has passed), so no other reader takes the reply.</para>
    /// </summary>
    public abstract class SyncCommProvider : ISyncCommunicationPlus
    {
        /// <summary>
        /// Milliseconds, applied by the constructor until SetSyncTime changes it.
        /// </summary>
        private const int DEFAULT_SYNC_TIME = 100;

        protected SerialPort serialPort;
        protected object keyLock;
        /// <summary>
        /// Starts empty and is replaced only by SetRxBufferSize; the transactions here read into
        /// their own local buffers.
        /// </summary>
        protected byte[] rxBuffer;

        private int syncTime;

        public event CommStatusChangedEventHandler StatusChanged;

        public bool IsOpen { get { return serialPort.IsOpen; } }

        public bool TxSilenceEnable { get; set; }

        protected SyncCommProvider()
        {
            serialPort = new SerialPort();
            keyLock = new object();
            rxBuffer = new byte[0];
            SetSyncTime(DEFAULT_SYNC_TIME);
        }

        #region hooks of the handlers
        protected abstract void DoSometingAfterCommOpened(String portName, int baudRate);

        protected abstract Boolean DoSometingBeforeCommClosed();

        protected abstract void DoSometingAfterCommClosed();
        #endregion

        /// <summary>
        /// A failed open raises StatusChanged with the mapped status and returns without throwing
        /// and without calling the after-open hook; for example, an IOException gives NotExist.
        /// </summary>
        public void Open(string portName, int baudRate)
        {
            try
            {
                serialPort.PortName = portName;
                serialPort.BaudRate = baudRate;
                serialPort.Open();
            }
            catch (UnauthorizedAccessException)
            {
                ChangeStatusCallback(SyncCommStatus.InUse);
                return;
            }
            catch (IOException)
            {
                ChangeStatusCallback(SyncCommStatus.NotExist);
                return;
            }
            catch (ArgumentException)
            {
                ChangeStatusCallback(SyncCommStatus.WrongName);
                return;
            }
            catch (InvalidOperationException)
            {
                ChangeStatusCallback(SyncCommStatus.InUse);
                return;
            }

            DoSometingAfterCommOpened(portName, baudRate);
        }

        public bool Close()
        {
            // The hook's result is ignored.
            DoSometingBeforeCommClosed();

            lock (keyLock)
            {
                serialPort.Close();
            }

            DoSometingAfterCommClosed();
            return !serialPort.IsOpen;
        }

        public void ChangeBaudRate(int baudRate)
        {
            serialPort.BaudRate = baudRate;
        }

        /// <summary>
        /// msec: how long a reply is waited for
        /// </summary>
        public void SetSyncTime(int msec)
        {
            syncTime = msec;
            // ReadTimeout makes the blocking ReadByte give up after the same time the polling loop
            // waits.
            serialPort.ReadTimeout = msec;
        }

        public bool SendWaitTimeReceive(byte[] sendBuffer, int length, out byte[] receivedBuffer)
        {
            // With int.MaxValue the buffer is capped at 8192 bytes, so the loop runs for the whole
            // sync time unless 8192 bytes arrive. isAlwaysGet hands back whatever came, and the
            // result is true if at least one byte came.
            SendExpectedLengthReceive(sendBuffer, length, int.MaxValue, out receivedBuffer, true);
            return receivedBuffer.Length > 0;
        }

        public bool SendExpectedLengthReceive(byte[] sendBuffer, int length, int expectLength, out byte[] receivedBuffer)
        {
            return SendExpectedLengthReceive(sendBuffer, length, expectLength, out receivedBuffer, false);
        }

        /// <summary>
        /// Sends, then reads until expectLength bytes have come or the sync time has passed.
        /// </summary>
        /// <param name="isAlwaysGet">"TRUE": hand back what came even when it is short</param>
        /// <returns>"TRUE": expectLength bytes came</returns>
        public bool SendExpectedLengthReceive(byte[] txBuffer, int txLength, int expectLength, out byte[] receivedBuffer, bool isAlwaysGet)
        {
            receivedBuffer = new byte[0];

            lock (keyLock)
            {
                try
                {
                    // Bytes left over from an earlier exchange are dropped so they are not taken
                    // as part of this reply.
                    serialPort.DiscardInBuffer();
                    serialPort.Write(txBuffer, 0, txLength);

                    byte[] buffer = new byte[Math.Min(expectLength, 8192)];
                    int count = 0;
                    // The deadline counts from the end of the write.
                    DateTime deadline = DateTime.Now.AddMilliseconds(syncTime);

                    while (count < buffer.Length && DateTime.Now < deadline)
                    {
                        if (serialPort.BytesToRead > 0)
                        {
                            // Reads no more than is pending and no more than the space left, so
                            // count never passes the buffer size.
                            count += serialPort.Read(buffer, count, Math.Min(serialPort.BytesToRead, buffer.Length - count));
                        }
                        else
                        {
                            Thread.Sleep(1);
                        }
                    }

                    // Example: with expectLength 9 and 5 bytes received, receivedBuffer stays
                    // empty without isAlwaysGet and holds the 5 bytes with it; both cases return
                    // false.
                    if (count >= expectLength || isAlwaysGet)
                    {
                        receivedBuffer = new byte[count];
                        Array.Copy(buffer, receivedBuffer, count);
                    }

                    return count >= expectLength;
                }
                catch (Exception)
                {
                    // Any exception, such as writing to a closed port, yields false instead of
                    // propagating.
                    return false;
                }
            }
        }

        public byte ReadByte()
        {
            lock (keyLock)
            {
                // Blocks for up to the sync time, and SerialPort.ReadByte throws a
                // TimeoutException if nothing arrives; holding keyLock meanwhile stalls every
                // other transaction.
                return (byte)serialPort.ReadByte();
            }
        }

        public bool ReadByte(out byte data)
        {
            data = 0;

            lock (keyLock)
            {
                // Returns false at once when the port is closed or nothing is pending.
                if (serialPort.IsOpen == false || serialPort.BytesToRead == 0)
                {
                    return false;
                }

                data = (byte)serialPort.ReadByte();
                return true;
            }
        }

        public void Send(byte[] sendBuffer, int length)
        {
            lock (keyLock)
            {
                serialPort.Write(sendBuffer, 0, length);
            }
        }

        protected void SetRxBufferSize(int size)
        {
            rxBuffer = new byte[size];
        }

        protected void ChangeStatusCallback(SyncCommStatus status)
        {
            if (StatusChanged != null)
            {
                StatusChanged(status);
            }
        }
    }
}
