/*
 * Declares the handler types a client socket uses to report connection status as NotificationType
 * values, received byte arrays and exception messages.
 */
namespace Net.Core.Communication.Scoket
{
    using Net.Core.SystemEx;
    using Net.Core.Time;
    using System.Net.Sockets;

    public delegate void ConnectionStatusNotifidHandler(object sender, NotificationType notificationType);

    public delegate void DataReceivedHandler(object sender, byte[] dataArray);

    public delegate void ExceptionMessageThrownHandler(object sender, string message);
}
