namespace NationalInstruments.VisaNS
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using NationalInstruments;
    using NationalInstruments.VisaNS.Internal;
    

    #endregion

    /// <summary>
    /// Provides contextual information to the event handler
    /// for <see cref="Session"/> events.
    /// </summary>
    [Serializable()]
    public class VisaEventArgs : EventArgs, IDisposable
    {
        #region Private Fields

        private static readonly string ToStringText = "{0}: CustomEventType={1}"; //$NON-NLS-1$

        // Event handle from VISA
        private VisaHandle _eventHandle;

        // Event type from VISA
        private EventType _eventType;

        // Helper class to get VISA attributes
        private VisaAttributeImpl _attrImpl;

        // Whether or not this object has been disposed already
        private bool _disposed;
        private readonly object _disposedSyncRoot = new object();

        // Whether to close <em>this</em> event context on Dispose or not.
        private bool _closeEventContext;

        // IVI 4.2 Status code of the event
        private VisaStatusCode _status;

        // Job-ID of an asynchronous operation
        private VisaJobHandle _job;

        // IVI 3.2 Number of elements actually read.
        private int _elementsTransferred;

        // IVI 4.2, The name of the operation that generated this SessionEvent.
        private string _operationName;

        // IVI 4.2, The string that AttributeType.ReceivedData hid on the session that raised this
        private string _stringData;

        // IVI 4.2, The byte array that AttributeType.ReceivedData hid on the session that raised this
        private byte[] _byteArrayData;

        // The status identifier in AttributeType.EventData
        private int _statusID;

        // The Trigger Line
        private TriggerLine _triggerLine;

        // The Interrupt Status Id.
        private int _interruptStatusID;

        // The Interrupt Level Id.
        private short _interruptLevel;

        // USB Data buffer received in Interrupt event
        private byte[] _usbDataBuffer;

        // USB Interrupt Buffer size.
        private short _usbInterruptSize;

        // Pxi receive interrupt sequence
        private short _pxiReceiveInterruptSequence;

        // Pxi receive interrupt data
        private uint _pxiReceiveInterruptData;

        // Indicator of whether this results from an event
        // from an interface session's controller-in-charge, VISA 5.9
        private bool _isCic;

        #endregion

        #region Construction

        internal VisaEventArgs(VisaHandle eventHandle, EventType eventType, bool closeEventContext)
        {
            _eventHandle = eventHandle;
            _eventType = eventType;

            _attrImpl = new VisaAttributeImpl(_eventHandle);

            _closeEventContext = closeEventContext;
            // If we're not closing the event context, the user or a SafeHandle wrapper will.
            if (!closeEventContext) GC.SuppressFinalize(_eventHandle);
        }

        ~VisaEventArgs()
        {
            Dispose(false /*disposing*/);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the event type of the received event.
        /// </summary>
        public int CustomEventType
        {
            get { return (int)_eventType; }
        }

        internal bool IsControllerInCharge
        {
            get { return _isCic; }
            set { _isCic = value; }
        }

        internal VisaStatusCode Status
        {
            get { return _status; }
            set { _status = value; }
        }

        internal VisaJobHandle Job
        {
            get { return _job; }
            set { _job = value; }
        }

        internal int ElementsTransferred
        {
            get { return _elementsTransferred; }
            set { _elementsTransferred = value; }
        }

        internal string OperationName
        {
            get { return _operationName; }
            set { _operationName = value; }
        }

        internal string StringData
        {
            get { return _stringData; }
            set { _stringData = value; }
        }

        internal byte[] ByteArrayData
        {
            get { return _byteArrayData; }
            set { _byteArrayData = value; }
        }

        internal int StatusID
        {
            get { return _statusID; }
            set { _statusID = value; }
        }

        internal TriggerLine TriggerLine
        {
            get { return _triggerLine; }
            set { _triggerLine = value; }
        }

        internal int InterruptStatusID
        {
            get { return _interruptStatusID; }
            set { _interruptStatusID = value; }
        }

        internal short InterruptLevel
        {
            get { return _interruptLevel; }
            set { _interruptLevel = value; }
        }

        internal bool CloseEventContext
        {
            get { return _closeEventContext; }
            set { _closeEventContext = value; }
        }

        internal byte[] UsbDataBuffer
        {
            get { return _usbDataBuffer; }
            set { _usbDataBuffer = value; }
        }

        internal short UsbInterruptSize
        {
            get { return _usbInterruptSize; }
            set { _usbInterruptSize = value; }
        }

        internal short PxiReceiveInterruptSequence
        {
            get { return _pxiReceiveInterruptSequence; }
            set { _pxiReceiveInterruptSequence = value; }
        }

        internal uint PxiReceiveInterruptData
        {
            get { return _pxiReceiveInterruptData; }
            set { _pxiReceiveInterruptData = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </summary>
        /// <returns>A <see cref="String"/> that represents the current <see cref="Object"/>.</returns>
        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                ToStringText,
                this.GetType().Name,
                this.CustomEventType);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            lock (_disposedSyncRoot)
            {
                if (!_disposed)
                {
                    if (disposing && _closeEventContext)
                        _eventHandle.Dispose();
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// Used internally in byte attribute properties.
        /// </summary>
        /// <param name="attribute">The attribute to get.</param>
        /// <returns>The value of the attribute.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte GetAttributeByte(AttributeType attribute)
        {
            CheckDisposedAndThrow();
            return _attrImpl.GetAttributeByte(attribute);
        }

        /// <summary>
        /// Used internally in short attribute properties.
        /// </summary>
        /// <param name="attribute">The attribute to get.</param>
        /// <returns>The value of the attribute.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public short GetAttributeInt16(AttributeType attribute)
        {
            CheckDisposedAndThrow();
            return _attrImpl.GetAttributeInt16(attribute);
        }

        /// <summary>
        /// Used internally in int attribute properties.
        /// </summary>
        /// <param name="attribute">The attribute to get.</param>
        /// <returns>The value of the attribute.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GetAttributeInt32(AttributeType attribute)
        {
            CheckDisposedAndThrow();
            return _attrImpl.GetAttributeInt32(attribute);
        }

        /// <summary>
        /// Used internally in string attribute properties.
        /// </summary>
        /// <param name="attribute">The attribute to get.</param>
        /// <returns>The value of the attribute.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetAttributeString(AttributeType attribute)
        {
            CheckDisposedAndThrow();
            return _attrImpl.GetAttributeString(attribute);
        }

        /// <summary>
        /// Used internally in bool attribute properties.
        /// </summary>
        /// <param name="attribute">The attribute to get.</param>
        /// <returns>The value of the attribute.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetAttributeBoolean(AttributeType attribute)
        {
            CheckDisposedAndThrow();
            return _attrImpl.GetAttributeBoolean(attribute);
        }

        internal byte[] GetAttributeByteArray(AttributeType attribute, int bufferSizeToCreate)
        {
            CheckDisposedAndThrow();
            return _attrImpl.GetAttributeByteArray(attribute, bufferSizeToCreate);
        }

        internal int GetEventType(Type eventTypesEnumType)
        {
            if (Enum.IsDefined(eventTypesEnumType, (int)_eventType))
                return (int)_eventType;
            return -1;
        }

        private void CheckDisposedAndThrow()
        {
            lock (_disposedSyncRoot)
            {
                if (_disposed)
                    throw NationalInstruments.Restricted.ExceptionBuilderBase.ObjectDisposed(this);
            }
        }
        #endregion
    }
}
