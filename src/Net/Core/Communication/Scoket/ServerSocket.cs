/*
 * Declares the listening notification handler and the NotificationType values that server and
 * client handlers both pass, covering listening, login and logout, connection, and server or
 * client timeouts.
 */
namespace Net.Core.Communication.Scoket
{
    using Net.Core.SystemEx;
    using Net.Core.Time;
    using System.Net.Sockets;

    public delegate void ListeningNotifiedHandler(object sender, NotificationType notificationType);

    public enum NotificationType
    {
        StartToListen = 0,
        StopListening = 1,
        CanNotStartServer = 2,
        CanNotAssignAgent = 3,
        Login = 4,
        Logout = 5,
        Connect = 6,
        ConnectFail = 7,
        Disconnect = 8,
        ServerTimeout = 9,
        ClientTimeout = 10
    }
}
