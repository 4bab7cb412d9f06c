namespace Net.Core.Communication.Scoket
{
    using System.Net.Sockets;
}
