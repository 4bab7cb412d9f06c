namespace NationalInstruments.VisaNS
{
    using System.Net;
    using System.Security;
    using System.Security.Permissions;

    /// <summary>
    /// Represents a session with a TCPIP socket resource.
    /// </summary>
    /// <remarks>
    /// <para>
    /// To obtain the constructor parameter call <see cref="Configuration.ExpandVisaResourceName(string)"/> to 
    /// expand a short alias name or resource string.
    /// </para>
    /// <para>
    /// To close a session when it is no longer needed, one may call the Dispose method, for example
    /// through a using statement.
    /// </para>
    /// </remarks>
    public class TcpipSocket : MessageBasedSession
    {
        #region Private Fields

        private const string ResourceIdentifierName = "TCPIP SOCKET";

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpipSocket"/> class 
        /// with default access mode and open timeout values.
        /// </summary>
        /// <param name="resourceName">
        /// <para>The name of the resource to be loaded.</para>
        /// </param>
        public TcpipSocket(string resourceName)
            : this(resourceName, DefaultAccessMode, DefaultOpenTimeout, true) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpipSocket"/> class as specified by the 
        /// supplied parameters.
        /// </summary>
        /// <param name="resourceName">
        /// <para>The name of the resource to be loaded.</para>
        /// </param>
        /// <param name="accessMode">
        /// <para><seealso cref="AccessModes"/> to be used for subsequent operations.</para>
        /// </param>
        /// <param name="openTimeout">
        /// <para>Specifies the maximum timeout, in milliseconds, for which to wait 
        /// while trying to open a valid session.</para>
        /// </param>
        /// <param name="checkResourceType">
        /// <para>Value of whether or not the resource to be loaded checked 
        /// to be "TCPIP SOCKET" type.</para>
        /// </param>
        [SocketPermission(SecurityAction.Demand, Unrestricted = true)]
        public TcpipSocket(string resourceName, AccessModes accessMode, int openTimeout,
            bool checkResourceType)
            : base(resourceName, accessMode, openTimeout, checkResourceType ?
            ResourceIdentifierName : null)
        {}

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value that indicates whether the operating system will use or enable 
        /// keep alives for the underlying socket being used in the current VISA Session. This 
        /// attribute is only valid if the protocol being used is SOCKET_STREAM.
        /// </summary>
        public bool KeepAlive
        {
            get { return GetAttributeBoolean(AttributeType.TcpipKeepAlive); }
            set { SetAttributeBoolean(AttributeType.TcpipKeepAlive, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether this option disables Nagle's algorithm 
        /// for data sent over TCP/IP networks for the underlying 
        /// socket being used in the current VISA Session.
        /// </summary>
        public bool NoDelay
        {
            get { return GetAttributeBoolean(AttributeType.TcpipNoDelay); }
            set { SetAttributeBoolean(AttributeType.TcpipNoDelay, value); }
        }

        /// <summary>
        /// Gets the port used by the current VISA session.
        /// </summary>
        public short Port
        {
            get { return GetAttributeInt16(AttributeType.TcpipPort); }
        }

        /// <summary>
        /// Gets the address used by the current VISA Session.
        /// </summary>
        public string Address
        {
            get { CheckDisposedAndThrow(); return Common.Address; }
        }

        /// <summary>
        /// Gets the host name used by the current VISA Session.
        /// </summary>
        public string HostName
        {
            get { CheckDisposedAndThrow(); return Common.HostName; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Flushes the specified buffers.
        /// </summary>
        /// <param name="mask">
        /// 	<para>Used to specify the read, write, or I/O buffers.</para>
        /// </param>
        /// <param name="discard">
        /// 	<para>Determines whether to discard the contents of the specified 
        /// buffer without writing it.</para>
        /// </param>
        public void Flush(BufferTypes mask, bool discard)
        {
            CheckDisposedAndThrow();
            Common.Flush(mask, discard);
        }

        /// <summary>
        /// Sets the VISA specifed buffer size.
        /// </summary>
        /// <param name="mask">
        ///   <para>Type of buffers that are to be initialized or resized.</para>
        /// </param>
        /// <param name="size">
        ///   <para>New size of the buffer. The size should be positive.</para>
        /// </param>
        public void SetBufferSize(BufferTypes mask, int size)
        {
            CheckDisposedAndThrow();
            Common.SetBufferSize(mask, size);
        }
        #endregion
    }
}
