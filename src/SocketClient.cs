/*
 * Keeps a TCP client connection to the host and port given to Set, which must come before Connect
 * because CheckConfiguration reads that entry without a null check. Connect tears down any earlier
 * socket and receive thread, tries a new connection for up to 200 ms, and on success starts a
 * background receive thread and a one-second watchdog. The watchdog raises ServerTimeout after
 * more than 10 seconds without a connection and, with AutoRelinkEnable, calls Connect again from
 * the timer thread. Socket errors are reported through ExceptionMessageThrown rather than thrown.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Net.Core.Communication.Scoket
{
    public class SocketClient
    {
        #region defines
        private const int RECEIVE_BUFFER_LENGTH = 1024;
        private const int SERVER_IDLE_TIMEOUT = 10;
        #endregion

        #region Members
        private Socket socketClient;

        private SocketServerEntry socketConfiguration;

        private Thread dataReceivedThread = null;

        private System.Timers.Timer watchDogTimer = null;

        private System.Diagnostics.Stopwatch serverIdleTimer = null;
        #endregion

        public bool Connect()
        {
            // When the configuration fails the check nothing is touched, so the notification and
            // return value below reflect the current IsConnecting, which may still be true from an
            // earlier connection.
            if (CheckConfiguration())
            {
                if (dataReceivedThread != null || socketClient != null)
                {
                    // Disconnect(false) leaves the watchdog running, so a reconnect started by the
                    // watchdog itself keeps it alive.
                    Disconnect(false);
                }

                try
                {
                    socketClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    socketClient.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontLinger, false);
                    // IPAddress.Parse needs a numeric address; a host name throws FormatException,
                    // which the catch reports.
                    IAsyncResult result = socketClient.BeginConnect(IPAddress.Parse(socketConfiguration.LocalHost), socketConfiguration.ListeningPort, null, null);
                    // Waits at most 200 ms; a slower connect counts as failure and DestroySocket
                    // runs, which clears the field and raises Disconnect.
                    bool success = result.AsyncWaitHandle.WaitOne(200, true) && socketClient.Connected;

                    if (success)
                    {
                        dataReceivedThread = new Thread(DataReceivedProc) { IsBackground = true };
                        dataReceivedThread.Start();
                        IsConnecting = true;
                        watchDogTimer.Enabled = true;
                    }
                    else
                    {
                        DestroySocket();
                    }
                }
                catch (Exception e)
                {
                    ThrowException(e.Message);
                }
            }

            if (ConnectionStatusNotifid != null)
            {
                ConnectionStatusNotifid(this, IsConnecting ? NotificationType.Connect : NotificationType.ConnectFail);
            }

            return IsConnecting;
        }

        #region Private Methods
        private bool CheckConfiguration()
        {
            return (!string.IsNullOrEmpty(socketConfiguration.LocalHost) && (socketConfiguration.ListeningPort > 0));
        }

        private void DataReceivedProc()
        {
            byte[] dataArray = new byte[RECEIVE_BUFFER_LENGTH];
            bool isError = false;

            while (true)
            {
                Array.Clear(dataArray, 0, dataArray.Length);

                int amount = 0;
                try
                {
                    // Receive blocks; 0 means the server closed its side, and an exception is
                    // treated as 0.
                    amount = socketClient.Receive(dataArray);
                }
                catch (Exception)
                {
                    amount = 0;
                }

                if (amount > 0)
                {
                    if (DataReceived != null)
                    {
                        byte[] receivedData = new byte[amount];
                        // Copies only the bytes read, e.g. 300 of the 1024-byte buffer, and raises
                        // the event on this thread.
                        Array.Copy(dataArray, receivedData, amount);
                        DataReceived(this, receivedData);
                    }
                }
                else
                {
                    // A zero read ends the loop only if polling also reports the socket
                    // disconnected.
                    isError = !CheckConnectedStatus(socketClient);
                }

                if (isError)
                {
                    break;
                }
            }
            // Clears socketClient and raises Disconnect; IsConnecting is corrected on the next
            // watchdog tick.
            DestroySocket();
        }
        #endregion

        public bool AutoRelinkEnable
        {
            get;
            set;
        }

        public bool IsConnecting
        {
            get;
            internal set;
        }

        public event ConnectionStatusNotifidHandler ConnectionStatusNotifid;

        public event DataReceivedHandler DataReceived;

        public event ExceptionMessageThrownHandler ExceptionMessageThrown;

        public SocketClient()
        {
            watchDogTimer = new System.Timers.Timer();
            watchDogTimer.Interval = 1000;
            watchDogTimer.Enabled = false;
            watchDogTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnWatchTimerElapsed);
            serverIdleTimer = new System.Diagnostics.Stopwatch();
        }

        public void Set(SocketServerEntry socketServerEntry)
        {
            // Stores a new entry built from the passed host and port rather than the passed
            // object.
            socketConfiguration = new SocketServerEntry(socketServerEntry.LocalHost, socketServerEntry.ListeningPort);
        }

        private void ThrowException(string message)
        {
            if (ExceptionMessageThrown != null)
            {
                ExceptionMessageThrown(this, message);
            }
        }

        public void Disconnect()
        {
            Disconnect(true);
        }

        private void Disconnect(bool isManual)
        {
            // Only a manual disconnect stops the watchdog; the internal call from Connect keeps
            // it, so timeouts and auto-relink continue.
            if (isManual)
            {
                ClearWatchDogTimer();
            }
            IsConnecting = false;
            DestroyDataReceivedProc();
            DestroySocket();
        }

        private void ClearWatchDogTimer()
        {
            watchDogTimer.Enabled = false;
            serverIdleTimer.Stop();
            serverIdleTimer.Reset();
        }

        private void DestroyDataReceivedProc()
        {
            if (dataReceivedThread != null)
            {
                try
                {
                    if (dataReceivedThread.IsAlive)
                    {
                        // If Abort throws, the exception is reported and dataReceivedThread keeps
                        // its old value.
                        dataReceivedThread.Abort();
                    }

                    dataReceivedThread = null;
                }
                catch (Exception e)
                {
                    ThrowException(e.Message);
                }
            }
        }

        private void DestroySocket()
        {
            if (socketClient != null)
            {
                try
                {
                    // Shutdown comes before Close; if either throws, the exception is reported and
                    // the field is still cleared below.
                    socketClient.Shutdown(SocketShutdown.Both);
                    socketClient.Close();
                }
                catch (Exception e)
                {
                    ThrowException(e.Message);
                }

                socketClient = null;

                if (ConnectionStatusNotifid != null)
                {
                    ConnectionStatusNotifid(this, NotificationType.Disconnect);
                }
            }
        }

        #region EventHandlerProcedures

        private void OnWatchTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
            IsConnecting = CheckConnectedStatus(socketClient);
            if (!IsConnecting)
            {
                // Worked case: the first offline tick starts the stopwatch; with one tick per
                // second, the tick near 11 s sees more than 10000 ms, raises ServerTimeout and,
                // with AutoRelinkEnable, reconnects. If that fails, the count restarts on the next
                // tick, so attempts repeat about every 12 s.
                if (serverIdleTimer.ElapsedMilliseconds == 0)
                {
                    serverIdleTimer.Start();
                }
                else if (serverIdleTimer.ElapsedMilliseconds > (SERVER_IDLE_TIMEOUT * 1000))
                {
                    serverIdleTimer.Stop();
                    serverIdleTimer.Reset();
                    if (ConnectionStatusNotifid != null)
                    {
                        ConnectionStatusNotifid(this, NotificationType.ServerTimeout);
                    }
                    if (AutoRelinkEnable)
                    {
                        Connect();
                    }
                }
            }
            else
            {
                // Any connected tick cancels the count, so only an unbroken offline stretch times
                // out.
                serverIdleTimer.Stop();
                serverIdleTimer.Reset();
            }
        }

        #endregion

        #region Private Functions

        private bool CheckConnectedStatus(Socket socket)
        {
            bool ret;
            if (socket == null)
            {
                ret = false;
            }
            else
            {
                try
                {
                    // True only when Poll finds neither waiting data nor a closed or reset
                    // connection; a null socket or a poll error gives false.
                    ret = !socket.Poll(1, SelectMode.SelectRead);
                }
                catch (Exception e)
                {
                    ThrowException(e.Message);
                    ret = false;
                }
            }

            return ret;
        }
        #endregion

        #region Public Methods
        public void SendData(byte[] data)
        {
            try
            {
                // With no socket the data is dropped silently; send errors go to
                // ExceptionMessageThrown.
                if (socketClient == null)
                {
                    return;
                }

                socketClient.Send(data);
            }
            catch (Exception e)
            {
                ThrowException(e.Message);
            }
        }

        public void SendData(String text)
        {
            // ASCII encoding turns each character outside 0-127 into '?'.
            SendData(Encoding.ASCII.GetBytes(text));
        }
        #endregion
    }
}
