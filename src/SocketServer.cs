/*
 * Runs a TCP listener and keeps one SocketAgent per accepted client, forwarding each agent's
 * connection, data and error events through this object's events. Listen stores the address,
 * closes earlier agents and the socket, binds, and starts an accept chain. ServerWaitAccept picks
 * a free or new agent slot and starts a thread that blocks in Accept. Once a client is handed to
 * that slot, the thread calls ServerWaitAccept again for the next client. A socketless agent is
 * reused before the list grows, so an agent's index stays its list position.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;

namespace Net.Core.Communication.Scoket
{
    public class SocketServer
    {
        #region Members
        private Socket majorSocket;
        private SocketServerEntry socketConfiguration;
        private readonly List<SocketAgent> socketAgentList = null;
        /// <summary>
        /// Written before the accept thread starts and read by it once a client arrives; the next
        /// slot is chosen only after the current one is assigned.
        /// </summary>
        private int socketAgentIndex;
        public string Name { get; internal set; }
        #endregion

        #region Constructors
        private SocketServer()
        {
        }

        public SocketServer(string name)
        {
            Name = name;
            socketAgentList = new List<SocketAgent>();
            // Default address and port, replaced field by field in Listen.
            socketConfiguration = new SocketServerEntry("127.0.0.1", 9000);
        }
        #endregion

        public void Close()
        {
            for (int index = 0; index < socketAgentList.Count; index++)
            {
                socketAgentList[index].Close();
            }
            // The condition is never true, so this always blocks the caller for about 500 ms
            // before the agent list is cleared.
            SpinWait.SpinUntil(() => false, 500);
            socketAgentList.Clear();
            DestroySocket();
        }

        private void DestroySocket()
        {
            if (majorSocket != null)
            {
                try
                {
                    majorSocket.Close();
                    majorSocket.Dispose();
                }
                catch (Exception e)
                {
                    ThrowException(this, e.Message);
                }
                majorSocket = null;

                // StopListening is reported only when a listening socket existed.
                if (ListeningNotified != null)
                {
                    ListeningNotified(this, NotificationType.StopListening);
                }
            }
        }

        public SocketAgent[] GetAgents()
        {
            return socketAgentList.ToArray();
        }

        private void ThrowException(object sender, string message)
        {
            if (ExceptionMessageThrown != null)
            {
                ExceptionMessageThrown(sender, message);
            }
        }

        #region EventHandlers
        public event ListeningNotifiedHandler ListeningNotified;

        public event ConnectionStatusNotifidHandler ConnectionStatusNotifid;

        public event DataReceivedHandler DataReceived;

        public event ExceptionMessageThrownHandler ExceptionMessageThrown;
        #endregion

        #region EventHandlerProcedures

        private void OnConnectNotified(object sender, NotificationType notificationType)
        {
            if (ConnectionStatusNotifid != null)
            {
                ConnectionStatusNotifid(sender, notificationType);
            }
        }

        private void OnDataReceived(object sender, byte[] dataArray)
        {
            if (DataReceived != null)
            {
                DataReceived(sender, dataArray);
            }
        }

        private void OnExceptionMessageThrown(object sender, string message)
        {
            ThrowException(sender, message);
        }
        #endregion

        #region Public Methods
        public bool Listen(SocketServerEntry socketServerEntry)
        {
            bool isSuccess = false;

            socketConfiguration.LocalHost = socketServerEntry.LocalHost;
            socketConfiguration.ListeningPort = socketServerEntry.ListeningPort;
            // Fails without touching sockets when the host is empty or the port is not positive;
            // both cases still report CanNotStartServer.
            if (CheckConfiguration())
            {
                // Closes existing agents and the old socket first, which also ends a pending
                // Accept on the old socket.
                Close();
                try
                {
                    majorSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // LocalHost must be a literal IPv4 address. A name such as localhost makes
                    // IPAddress.Parse throw, which is reported through ExceptionMessageThrown and
                    // makes Listen return false.
                    majorSocket.Bind(new IPEndPoint(IPAddress.Parse(socketConfiguration.LocalHost), socketConfiguration.ListeningPort));
                    majorSocket.Listen(10);   //max 10 connections requests
                    ServerWaitAccept();
                    isSuccess = true;

                    if (ListeningNotified != null)
                    {
                        ListeningNotified(this, NotificationType.StartToListen);
                    }
                }
                catch (Exception e)
                {
                    ThrowException(this, e.Message);
                }
            }

            // Covers both a rejected configuration and an exception while opening.
            if ((ListeningNotified != null) && (!isSuccess))
            {
                ListeningNotified(this, NotificationType.CanNotStartServer);
            }

            return isSuccess;
        }
        #endregion

        #region Private Methods
        private bool CheckConfiguration()
        {
            return (!string.IsNullOrEmpty(socketConfiguration.LocalHost) && (socketConfiguration.ListeningPort > 0));
        }

        private void ServerWaitAccept()
        {
            int index = SearchAgentServer();
            if (index >= 0)
            {
                socketAgentIndex = index;
                Thread th = new Thread(ServerWaitAcceptProc);
                th.Start();
            }
        }

        /// <summary>
        /// Returns the first agent with no socket, or creates one at index Count with its events
        /// routed to this server. With agents 0 and 2 connected and 1 free, the result is 1.
        /// </summary>
        private int SearchAgentServer()
        {
            int index = -1;
            bool foundEmpty = false;
            for (int i = 0; i < socketAgentList.Count; i++)
            {
                if (socketAgentList[i].AgentSocket == null)
                {
                    index = i;
                    foundEmpty = true;
                    break;
                }
            }

            if (!foundEmpty)
            {
                index = socketAgentList.Count;
                SocketAgent agent = new SocketAgent(index);
                agent.ParantName = Name;
                agent.IdleTerminateEnable = true;
                agent.ConnectionStatusNotifid += new ConnectionStatusNotifidHandler(OnConnectNotified);
                agent.DataReceived += new DataReceivedHandler(OnDataReceived);
                agent.ExceptionMessageThrown += new ExceptionMessageThrownHandler(OnExceptionMessageThrown);
                socketAgentList.Add(agent);
            }

            return index;
        }

        private void ServerWaitAcceptProc()
        {
            Socket acceptSocket = null;
            try
            {
                // Accept blocks this dedicated thread. It throws once the listening socket is
                // closed, leaving acceptSocket null and ending the chain.
                acceptSocket = majorSocket.Accept();
            }
            catch (Exception)
            {
            }

            if (acceptSocket != null)
            {
                socketAgentList[socketAgentIndex].AssignAgent(acceptSocket);
                // Prepares the next slot and starts a new accepting thread; this thread then ends.
                ServerWaitAccept();
            }
        }
        #endregion


        public void Send(int agentIndex, string message)
        {
            // Encoding.ASCII turns any non-ASCII character into '?'.
            Send(agentIndex, Encoding.ASCII.GetBytes(message));
        }

        public void Send(int agentIndex, byte[] dataArray)
        {
            if (socketAgentList != null)
            {
                // Indexes at or past the count, and agents that are not connected, are skipped
                // without notice.
                if ((agentIndex < socketAgentList.Count) && (socketAgentList[agentIndex] != null) && (socketAgentList[agentIndex].IsConnecting))
                {
                    try
                    {
                        socketAgentList[agentIndex].SendData(dataArray);
                    }
                    catch (Exception e)
                    {
                        // Send failures are reported through ExceptionMessageThrown rather than
                        // thrown to the caller.
                        ThrowException(this, e.Message);
                    }
                }
            }
        }

        public void Broadcast(string message)
        {
            if (socketAgentList == null)
            {
                return;
            }

            // Every slot is tried, and Send skips the unconnected ones.
            for (int index = 0; index < socketAgentList.Count; index++)
            {
                Send(index, message);
            }
        }

        public void Broadcast(byte[] dataArray)
        {
            if (socketAgentList == null)
            {
                return;
            }

            for (int index = 0; index < socketAgentList.Count; index++)
            {
                Send(index, dataArray);
            }
        }

    }
}
