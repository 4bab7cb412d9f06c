/*
 * Holds the address text and port that SocketServer.Listen copies and binds to.
 */
namespace Net.Core.Communication.Scoket
{
    #region SocketServerEntry
    public class SocketServerEntry
    {
        #region Constructors
        /// <summary>
        /// Leaves LocalHost null and ListeningPort 0, which Listen rejects as incomplete.
        /// </summary>
        public SocketServerEntry()
        {
        }

        public SocketServerEntry(string localHost, int listeningPort)
        {
            LocalHost = localHost;
            ListeningPort = listeningPort;
        }
        #endregion

        #region Public Attributes

        public string LocalHost
        {
            get;
            set;
        }

        public int ListeningPort
        {
            get;
            set;
        }
        #endregion
    }
    #endregion
}
