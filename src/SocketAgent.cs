/*
 * Manages one accepted TCP socket on the server side and reports its traffic and state through
 * events rather than exceptions. AssignAgent drops any previous socket and receive thread, stores
 * the new socket, starts a background thread that hands each received chunk to DataReceived, and
 * enables a one-second watchdog. The watchdog raises ClientTimeout once the socket has looked
 * disconnected for more than 60 seconds, closing the agent if IdleTerminateEnable is set.
 * AgentSocket is shared by the caller's, receive and timer threads, and any of them may close it
 * and set it to null.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace Net.Core.Communication.Scoket
{
    public class SocketAgent
    {
        #region defines
        private const int RECEIVE_BUFFER_LENGTH = 1024;
        private const int SERVER_IDLE_TIMEOUT = 60;
        #endregion

        #region Members
        private Thread dataReceivedThread = null;
        private System.Timers.Timer watchDogTimer = null;
        private System.Diagnostics.Stopwatch offlineTimer = null;
        #endregion

        #region Public Methods
        public void AssignAgent(Socket socket)
        {
            // AssignSocket fails only for a null socket; nothing changes then, so
            // CanNotAssignAgent is raised only when an earlier socket is still assigned.
            if (AssignSocket(socket))
            {
                dataReceivedThread = new Thread(DataReceivedProc) { IsBackground = true };
                dataReceivedThread.Start();
                watchDogTimer.Enabled = true;

                if (ConnectionStatusNotifid != null)
                {
                    if (AgentSocket != null)
                    {
                        ConnectionStatusNotifid(this, NotificationType.Login);
                    }
                }
            }
            else
            {
                if (ConnectionStatusNotifid != null)
                {
                    if (AgentSocket != null)
                    {
                        ConnectionStatusNotifid(this, NotificationType.CanNotAssignAgent);
                    }
                }
            }
        }

        private bool AssignSocket(Socket socket)
        {
            bool isConnecting = false;

            if (socket != null)
            {
                // The old receive thread is stopped before the socket swap, as it reads
                // AgentSocket on each pass; DestroySocket raises Logout for the old socket.
                DestroyDataReceivedProc();
                DestroySocket();
                AgentSocket = socket;
                isConnecting = true;
            }

            return isConnecting;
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
                    // Receive blocks until data arrives; 0 means the peer closed its side, and any
                    // exception is folded into 0 as well.
                    amount = AgentSocket.Receive(dataArray);
                }
                catch (Exception)
                {
                    amount = 0;
                }

                // Only the received bytes are copied, e.g. a 300-byte read passes a 300-byte
                // array, not the 1024-byte buffer, and the handler runs on this thread.
                if (amount > 0)
                {
                    if (DataReceived != null)
                    {
                        byte[] receivedData = new byte[amount];
                        Array.Copy(dataArray, receivedData, amount);
                        DataReceived(this, receivedData);
                    }
                }
                else
                {
                    // A zero read ends the loop only when polling also says disconnected;
                    // otherwise Receive is called again.
                    isError = !CheckConnectedStatus(AgentSocket);
                }

                if (isError)
                {
                    break;
                }
            }

            DestroySocket();
        }
        #endregion

        public bool IdleTerminateEnable
        {
            get;
            set;
        }

        public Socket AgentSocket
        {
            get;
            internal set;
        }

        public int AgentID
        {
            get;
            internal set;
        }

        public bool IsConnecting
        {
            get;
            internal set;
        }

        public string ParantName
        {
            get;
            set;
        }

        public void Close()
        {
            // The watchdog is stopped first, then the receive thread, then the socket, which
            // raises Logout.
            ClearWatchDogTimer();
            DestroyDataReceivedProc();
            DestroySocket();
        }

        private void ClearWatchDogTimer()
        {
            // Resetting the stopwatch lets the next offline tick after a new AssignAgent start a
            // fresh 60-second count.
            watchDogTimer.Enabled = false;
            offlineTimer.Stop();
            offlineTimer.Reset();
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
            if (AgentSocket != null)
            {
                // Logout is raised before closing, while AgentSocket is still set, so handlers can
                // still read it.
                if (ConnectionStatusNotifid != null)
                {
                    if (AgentSocket != null)
                    {
                        ConnectionStatusNotifid(this, NotificationType.Logout);
                    }
                }

                try
                {
                    AgentSocket.Close();
                    AgentSocket.Dispose();
                }
                catch (Exception e)
                {
                    ThrowException(e.Message);
                }
                // Cleared even when Close or Dispose threw, so a second call does nothing.
                AgentSocket = null;
            }
        }

        #region Constructors

        /// <summary>
        /// Leaves the timers null, so only the public constructor yields an agent whose AssignAgent
        /// and Close work.
        /// </summary>
        private SocketAgent()
        {
        }

        public SocketAgent(int id)
        {
            AgentID = id;
            watchDogTimer = new System.Timers.Timer();
            watchDogTimer.Interval = 1000;
            watchDogTimer.Enabled = false;
            watchDogTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnWatchTimerElapsed);
            offlineTimer = new System.Diagnostics.Stopwatch();
        }
        #endregion

        #region EventHandlers

        public event ConnectionStatusNotifidHandler ConnectionStatusNotifid;

        public event DataReceivedHandler DataReceived;

        public event ExceptionMessageThrownHandler ExceptionMessageThrown;
        #endregion

        #region EventHandlerProcedures

        private void OnWatchTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
            // Updated on the timer thread each tick from a poll of the current socket.
            IsConnecting = CheckConnectedStatus(AgentSocket);
            if (!IsConnecting)
            {
                // Worked case: the first offline tick starts the stopwatch from 0; with one tick
                // per second, the tick near 61 s sees more than 60000 ms and raises ClientTimeout.
                // Without IdleTerminateEnable the count restarts on the next offline tick, so the
                // event repeats about every 62 s.
                if (offlineTimer.ElapsedMilliseconds == 0)
                {
                    offlineTimer.Start();
                }
                else if (offlineTimer.ElapsedMilliseconds > (SERVER_IDLE_TIMEOUT * 1000))
                {
                    offlineTimer.Stop();
                    offlineTimer.Reset();
                    if (ConnectionStatusNotifid != null)
                    {
                        ConnectionStatusNotifid(this, NotificationType.ClientTimeout);
                    }
                    if (IdleTerminateEnable)
                    {
                        Close();
                    }
                }
            }
            else
            {
                // Any online tick cancels the count, so only an unbroken offline period times out.
                offlineTimer.Stop();
                offlineTimer.Reset();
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
                    // Poll in read mode is true when data is waiting or the connection was closed
                    // or reset, so this is true only when neither holds; a null socket or a poll
                    // error counts as disconnected.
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

        private void ThrowException(string message)
        {
            if (ExceptionMessageThrown != null)
            {
                ExceptionMessageThrown(this, message);
            }
        }
        #endregion

        #region Public Methods
        public void SendData(byte[] data)
        {
            try
            {
                // With no socket assigned the data is dropped without any event; send errors go to
                // ExceptionMessageThrown instead of the caller.
                if (AgentSocket == null)
                {
                    return;
                }

                AgentSocket.Send(data);
            }
            catch (Exception e)
            {
                ThrowException(e.Message);
            }
        }
        #endregion
    }
}
