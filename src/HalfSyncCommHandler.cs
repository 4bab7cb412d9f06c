/*
 * Reads serial data on a BackgroundWorker and hands each chunk to DataReceived subscribers.
 * DoSometingAfterCommOpened starts the worker, and DoSometingBeforeCommClosed asks it to stop. The
 * worker polls the port and reads under the inherited keyLock into the inherited rxBuffer. It then
 * copies each read into one of two alternating buffers and raises the event on the worker thread.
 * keepReading tracks whether the worker loop is running, and the worker's start and end produce
 * the Opened and Closed status reports.
 */
using System;

namespace Net.Core.Communication.Serial.Sync
{
    public class HalfSyncCommHandler : SyncCommProvider
    {
        #region MyRegion
        /// <summary>
        /// One size serves the base receive buffer, each read request and both copy buffers, so any
        /// read count fits either copy.
        /// </summary>
        private const int RX_BUFFER_LENGTH = 8192;

        private byte[] recvBuffer0;
        private byte[] recvBuffer1;
        private UInt16 recvBufferIndex;

        private System.ComponentModel.BackgroundWorker readThread;
        /// <summary>
        /// Written on the worker thread and read from the thread that opens or closes the port,
        /// hence volatile.
        /// </summary>
        private volatile Boolean keepReading;
        #endregion

        #region public explicit
        /// <summary>
        /// construction
        /// </summary>
        public HalfSyncCommHandler()
        {
            SetRxBufferSize(RX_BUFFER_LENGTH);

            recvBuffer0 = new byte[RX_BUFFER_LENGTH];
            recvBuffer1 = new byte[RX_BUFFER_LENGTH];
            recvBufferIndex = 0;

            readThread = new System.ComponentModel.BackgroundWorker();
            readThread.WorkerSupportsCancellation = true;
            readThread.DoWork += new System.ComponentModel.DoWorkEventHandler(ReadThread_DoWork);
            readThread.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(ReadThread_RunWorkerCompleted);
        }

        public event DataReceivedEventHandler DataReceived;
        #endregion

        #region class methods
        /// <summary>
        /// To initiate background receive thread
        /// </summary>
        protected override void DoSometingAfterCommOpened(String portName, int baudRate)
        {
            // Skips the start while a worker is already reading; calling RunWorkerAsync on a busy
            // BackgroundWorker throws.
            if (!keepReading)
            {
                readThread.RunWorkerAsync(portName);
            }
        }

        /// <summary>
        /// To Close the background thread
        /// </summary>
        /// <returns>"TRUE": keep open the RS232 port, "FALSE": close RS232 port</returns>
        protected override Boolean DoSometingBeforeCommClosed()
        {
            // Only requests cancellation: the loop ends on its next check, and the Closed report
            // comes later from the completion handler.
            if (keepReading)
            {
                readThread.CancelAsync();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// nothing to do
        /// </summary>
        protected override void DoSometingAfterCommClosed()
        {
        }

        private void DataReceivedCallback(byte[] dataArray, int length)
        {
            if (DataReceived != null)
            {
                DataReceived(dataArray, length);
            }
        }

        /// <summary>
        /// To receive the RS232 data
        /// </summary>
        private void ReadThread_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            keepReading = true;
            ChangeStatusCallback(SyncCommStatus.Opened);
            while (!readThread.CancellationPending)
            {
                if (serialPort.BytesToRead > 0)
                {
                    lock (keyLock)
                    {
                        // A failed read is dropped, and polling continues until cancellation.
                        try
                        {
                            int count = serialPort.Read(rxBuffer, 0, RX_BUFFER_LENGTH);
                            if (count > 0)
                            {
                                CopyToDoubleBuffer(rxBuffer, count);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            e.Result = e.Argument;
        }

        /// <summary>
        /// Subscribers get a reference, not a copy. Read one fills recvBuffer0, read two fills
        /// recvBuffer1, and read three overwrites recvBuffer0, so data must be copied out before
        /// the read after next.
        /// </summary>
        private void CopyToDoubleBuffer(byte[] dataArray, int length)
        {
            if (recvBufferIndex == 0)
            {
                Array.Copy(dataArray, 0, recvBuffer0, 0, length);
                DataReceivedCallback(recvBuffer0, length);
            }
            else
            {
                Array.Copy(dataArray, 0, recvBuffer1, 0, length);
                DataReceivedCallback(recvBuffer1, length);
            }

            recvBufferIndex ^= 0x1;
        }

        private void ReadThread_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            keepReading = false;
            ChangeStatusCallback(SyncCommStatus.Closed);
        }
        #endregion
    }
}
