namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Represents a session with a GPIB device.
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
    public class GpibSession : MessageBasedSession
    {
        #region Private Fields

        private const string ResourceIdentifierName = "GPIB INSTR";

        #endregion

        #region Construction

        /// <overloads>
        /// Initializes a new instance of the <see cref="GpibSession"/> class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="GpibSession"/> class 
        /// with default access mode and open timeout values as specified by the default properties on 
        /// the <see cref="Session"/> class.
        /// </summary>
        /// <param name="resourceName">The name of the resource to be loaded.</param>
        public GpibSession(string resourceName)
            : this(resourceName, DefaultAccessMode, DefaultOpenTimeout, true) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="GpibSession"/> class as specified by the 
        /// supplied parameters.
        /// </summary>
        /// <param name="resourceName">The name of the resource to be loaded.</param>
        /// <param name="accessMode">
        ///   <para><seealso cref="AccessModes"/> to be used for subsequent operations.</para>
        /// </param>
        /// <param name="openTimeout">Specifies the maximum <see cref="Timeout"/>, in milliseconds,
        ///   for which to wait during the open operation. If timeout expires during the open operation,
        ///   a valid session to the resource will not be opened.</param>
        /// <param name="checkResourceType">Value of whether or not the resource to be loaded checked 
        /// to be "GPIB INSTR" type.</param>
        public GpibSession(string resourceName, AccessModes accessMode, int openTimeout,
            bool checkResourceType)
            : base(resourceName, accessMode, openTimeout, checkResourceType ?
            ResourceIdentifierName : null)
        { }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value that specifies whether the controller should 
        /// readdress the device before every I/O operation.
        /// </summary>
        public bool ReaddressingEnabled
        {
            get { return GetAttributeBoolean(AttributeType.GpibReaddrEn); }
            set { SetAttributeBoolean(AttributeType.GpibReaddrEn, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the device should be 
        /// unaddressed after each data transfer.
        /// </summary>
        public bool UnaddressingEnabled
        {
            get { return GetAttributeBoolean(AttributeType.GpibUnaddrEn); }
            set { SetAttributeBoolean(AttributeType.GpibUnaddrEn, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether to use VISA DMA operations.
        /// </summary>
        public bool AllowDma
        {
            get { CheckDisposedAndThrow(); return Common.AllowDma; }
            set { CheckDisposedAndThrow(); Common.AllowDma = value; }
        }

        /// <summary>
        /// Gets the primary address the session uses.
        /// </summary>
        public short PrimaryAddress
        {
            get { CheckDisposedAndThrow(); return Common.PrimaryAddress; }
        }

        /// <summary>
        /// Gets the REN state the interface session is in.
        /// </summary>
        public LineState RenState
        {
            get { CheckDisposedAndThrow(); return Common.RenState; }
        }

        /// <summary>
        /// Value indicating that no secondary address is used.
        /// </summary>
        public static readonly short NoSecondaryAddress = -1;

        /// <summary>
        /// Gets the secondary address the session uses.
        /// </summary>
        public short SecondaryAddress
        {
            get { CheckDisposedAndThrow(); return Common.SecondaryAddress; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Configures the REN signal for the interface.
        /// </summary>
        /// <param name="mode">The new REN mode.</param>
        public void ControlRen(RenMode mode)
        {
            CheckDisposedAndThrow();
            Common.ControlRen(mode);
        }
        #endregion
    }
}
