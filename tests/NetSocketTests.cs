/*
 * Exercises SocketServer and SocketClient over loopback: connect notices, data in both directions,
 * sending to one agent and broadcasting, disconnect notices, the exact byte count delivered, and a
 * connect to a port where nothing listens. FreePort borrows a port from the system and releases
 * it, Text turns a received buffer into a string, and WaitFor polls a condition for up to five
 * seconds. Events may arrive on other threads, so they are gathered in concurrent queues and
 * checked by polling.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Net.Core.Communication.Scoket;
using Xunit;

// SocketClient.Connect waits 200 ms for the connect callback, which Mono runs on its thread pool:
// tests running in parallel hold those threads, so these run alone
[CollectionDefinition("NetSockets", DisableParallelization = true)]
public class NetSocketCollection
{
}

/// <summary>
/// Joins the collection defined above, so its tests do not overlap with each other.
/// </summary>
[Collection("NetSockets")]
public class NetSocketTests
{
    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static string Text(byte[] data)
    {
        // Trailing zero bytes are trimmed, so a padded buffer still compares equal to the text
        // that was sent.
        return Encoding.ASCII.GetString(data).TrimEnd('\0');
    }

    static void WaitFor(Func<bool> condition)
    {
        Assert.True(SpinWait.SpinUntil(condition, 5000));
    }

    [Fact]
    public void ServerAndClientsExchangeDataAndNotices()
    {
        int port = FreePort();
        SocketServer server = new SocketServer("test");
        var serverNotices = new ConcurrentQueue<NotificationType>();
        var serverData = new ConcurrentQueue<string>();
        server.ListeningNotified += (s, n) => serverNotices.Enqueue(n);
        server.ConnectionStatusNotifid += (s, n) => serverNotices.Enqueue(n);
        // Server data is prefixed with the sending agent's ID; "1ping" below expects agent IDs to
        // follow the order in which the clients connected.
        server.DataReceived += (s, d) => serverData.Enqueue(((SocketAgent)s).AgentID + Text(d));
        Assert.True(server.Listen(new SocketServerEntry("127.0.0.1", port)));

        var clients = new SocketClient[2];
        var clientNotices = new ConcurrentQueue<NotificationType>();
        var clientData = new ConcurrentQueue<string>();
        for (int i = 0; i < clients.Length; i++)
        {
            // Copies the loop index so each handler keeps its own client number.
            int id = i;
            clients[i] = new SocketClient();
            clients[i].Set(new SocketServerEntry("127.0.0.1", port));
            clients[i].ConnectionStatusNotifid += (s, n) => clientNotices.Enqueue(n);
            clients[i].DataReceived += (s, d) => clientData.Enqueue(id + Text(d));
            Assert.True(clients[i].Connect());
        }
        // Checked right away with no waiting, so each Connect must already have queued its notice
        // when it returns.
        Assert.Equal(new[] { NotificationType.Connect, NotificationType.Connect }, clientNotices.ToArray());

        clients[1].SendData("ping");
        WaitFor(() => serverData.Contains("1ping"));
        // the server sends only to agents its watchdog has seen connected
        WaitFor(() => { server.Send(0, "pong"); Thread.Sleep(100); return clientData.Contains("0pong"); });
        WaitFor(() => { server.Broadcast("all"); Thread.Sleep(100); return clientData.Contains("0all") && clientData.Contains("1all"); });

        clients[0].Disconnect();
        WaitFor(() => serverNotices.Contains(NotificationType.Logout));
        clients[1].Disconnect();
        server.Close();
        // The first four server notices are StartToListen, two Logins and the Logout for client 0;
        // only StopListening is required to come last after that.
        Assert.Equal(new[] { NotificationType.StartToListen, NotificationType.Login, NotificationType.Login, NotificationType.Logout },
            serverNotices.Take(4).ToArray());
        Assert.Equal(NotificationType.StopListening, serverNotices.Last());
    }

    [Fact]
    public void ServerGetsOnlyTheBytesReceived()
    {
        int port = FreePort();
        SocketServer server = new SocketServer("test");
        var lengths = new ConcurrentQueue<int>();
        server.DataReceived += (s, d) => lengths.Enqueue(d.Length);
        Assert.True(server.Listen(new SocketServerEntry("127.0.0.1", port)));
        SocketClient client = new SocketClient();
        client.Set(new SocketServerEntry("127.0.0.1", port));
        Assert.True(client.Connect());

        // The payload ends in a zero byte, so a length of 2 shows the event gets the count
        // actually received, not a padded buffer or one cut at the zero.
        client.SendData(new byte[] { 1, 0 });
        WaitFor(() => lengths.Contains(2));
        client.Disconnect();
        server.Close();
    }

    [Fact]
    public void ClientToClosedPortReportsConnectFail()
    {
        SocketClient client = new SocketClient();
        client.Set(new SocketServerEntry("127.0.0.1", FreePort()));
        var notices = new ConcurrentQueue<NotificationType>();
        client.ConnectionStatusNotifid += (s, n) => notices.Enqueue(n);
        // Nothing listens on the released port, so Connect returns false and the last notice is
        // ConnectFail.
        Assert.False(client.Connect());
        Assert.Equal(NotificationType.ConnectFail, notices.Last());
        // Disconnect is still called after a failed connect and must not throw.
        client.Disconnect();
    }
}
