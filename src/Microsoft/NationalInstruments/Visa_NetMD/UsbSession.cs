namespace NationalInstruments.VisaNS
{
    using NationalInstruments.VisaNS.Internal;

    /// <summary>
    /// Represents a session with a USB device.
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
    public class UsbSession : MessageBasedSession
    {
        #region Private Fields

        private static readonly VisaEventKey EventUsbInterrupt = new VisaEventKey(EventType.UsbInterrupt);

        private const string ResourceIdentifierName = "USB INSTR";

        #endregion

        #region Construction

        /// <overloads>
        /// Initializes a new instance of the <see cref="UsbSession"/> class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="UsbSession"/> class 
        /// with default access mode and open timeout values as specified by the default properties on 
        /// the <see cref="Session"/> class.
        /// </summary>
        /// <param name="resourceName">The name of the resource to be loaded.</param>
        public UsbSession(string resourceName)
            : this(resourceName, DefaultAccessMode, DefaultOpenTimeout, true) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UsbSession"/> class as specified by the 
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
        /// to be "USB INSTR" type.</param>
        public UsbSession(string resourceName, AccessModes accessMode, int openTimeout, bool checkResourceType)
            : base(resourceName, accessMode, openTimeout, checkResourceType ? ResourceIdentifierName : null)
        { EventImplObject.VisaEvent += new VisaGenericEventHandler(this.OnVisaEvent); }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the ID of the USB device's manufacturer.
        /// </summary>
        public short ManufacturerID
        {
            get { CheckDisposedAndThrow(); return Common.ManufacturerID; }
        }

        /// <summary>
        /// Gets the name of the USB device's manufacturer.
        /// </summary>
        public string ManufacturerName
        {
            get { CheckDisposedAndThrow(); return Common.ManufacturerName; }
        }

        /// <summary>
        /// Gets the USB model code of this device.
        /// </summary>
        public short ModelCode
        {
            get { CheckDisposedAndThrow(); return Common.ModelCode; }
        }

        /// <summary>
        /// Gets the model name of the USB device.
        /// </summary>
        public string ModelName
        {
            get { CheckDisposedAndThrow(); return Common.ModelName; }
        }

        /// <summary>
        /// Gets value indicating whether this USB device supports the IEEE 488.2.
        /// </summary>
        /// <value>If true the device supports the IEEE 488.2; false otherwise.</value>
        public bool Is4882Compliant
        {
            get { CheckDisposedAndThrow(); return Common.Is4882Compliant; }
        }

        /// <summary>
        /// Gets serial number of the USB device.
        /// </summary>
        public string UsbSerialNumber
        {
            get { CheckDisposedAndThrow(); return Common.UsbSerialNumber; }
        }

        /// <summary>
        /// Gets USB interface number of this device.
        /// </summary>
        public short UsbInterfaceNumber
        {
            get { CheckDisposedAndThrow(); return Common.UsbInterfaceNumber; }
        }

        /// <summary>
        /// Gets USB device protocol used in the current session.
        /// </summary>
        public short UsbProtocol
        {
            get { CheckDisposedAndThrow(); return Common.UsbProtocol; }
        }

        /// <summary>
        /// Gets or sets the maximum buffer size used for data received with a USB interrupt event.
        /// </summary>
        public short MaximumInterruptSize
        {
            get { CheckDisposedAndThrow(); return Common.MaximumInterruptSize; }
            set { CheckDisposedAndThrow(); Common.MaximumInterruptSize = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Configures the REN signal for the device.
        /// </summary>
        /// <param name="mode">The new REN mode.</param>
        public void ControlRen(RenMode mode)
        {
            CheckDisposedAndThrow();
            Common.ControlRen(mode);
        }

        /// <summary>
        /// Performs a USB control write transfer on the specified USB session.
        /// </summary>
        /// <remarks>If no buffer is supplied and one is required, an exception will be thrown.</remarks>
        /// <param name="requestType">(bmRequestType) Characteristics of request.</param>
        /// <param name="request">(bRequest) Specific request.</param>
        /// <param name="data">(wValue) Words of data sent in the Setup Stage of the Control Transfer.</param>
        /// <param name="index">(wIndex) Words of data sent in the Setup Stage of the Control Transfer.</param>
        public void ControlOut(short requestType, short request, short data, short index)
        { ControlOut(requestType, request, data, index, null); }

        /// <summary>
        /// Performs a USB control write transfer on the specified USB session.
        /// </summary>
        /// <remarks>If no buffer is supplied and one is required, an exception will be thrown.</remarks>
        /// <param name="requestType">(bmRequestType) Characteristics of request.</param>
        /// <param name="request">(bRequest) Specific request.</param>
        /// <param name="data">(wValue) Words of data sent in the Setup Stage of the Control Transfer.</param>
        /// <param name="index">(wIndex) Words of data sent in the Setup Stage of the Control Transfer.</param>
        /// <param name="buffer">An array of optional data of bytes to send to the device.</param>
        public void ControlOut(short requestType, short request, short data, short index, byte[] buffer)
        {
            CheckDisposedAndThrow();
            Common.ControlOut(requestType, request, data, index, buffer);
        }

        /// <summary>
        /// Performs a USB control read transfer using the specified driver.
        /// </summary>
        /// <param name="requestType">(bmRequestType) Characteristics of request.</param>
        /// <param name="request">(bRequest) Specific request.</param>
        /// <param name="data">(wValue) Words of data sent in the Setup Stage of the Control Transfer.</param>
        /// <param name="index">(wIndex) Words of data sent in the Setup Stage of the Control Transfer.</param>
        /// <param name="length">(wLength) Number of bytes to read.</param>
        /// <returns> Returns an array of bytes read.</returns>
        public byte[] ControlIn(short requestType, short request, short data, short index, short length)
        {
            CheckDisposedAndThrow();
            return Common.ControlIn(requestType, request, data, index, length);
        }

        /// <summary>
        /// Enables notification of a <see cref="UsbSessionEventType"/>.
        /// </summary>
        /// <param name="eventToEnable">The <see cref="UsbSessionEventType"/> to 
        /// enable notification.</param>
        /// <param name="mechanism"><see cref="EventMechanism"/> values.</param>
        /// <remarks>
        /// This operation enables an application to receive notification when events specified 
        /// in the <paramref name="eventToEnable"/> argument occur. It does not attach a handler; 
        /// that must be done separately either before or after calling this method.
        /// </remarks>
        public void EnableEvent(UsbSessionEventType eventToEnable, EventMechanism mechanism)
        {
            SessionImplObject.EnableEvent((EventType)eventToEnable, mechanism, true);
        }

        /// <summary>
        /// Disables notification of registered events according to the specified 
        /// <see cref="UsbSessionEventType"/>.
        /// </summary>
        /// <param name="eventToDisable">The <see cref="UsbSessionEventType"/> to 
        /// disable notification.</param>
        /// <param name="mechanism"><see cref="EventMechanism"/> values.</param>
        public void DisableEvent(UsbSessionEventType eventToDisable,
            EventMechanism mechanism)
        { base.DisableEvent((int)eventToDisable, mechanism); }

        /// <summary>
        /// Discards events of a <see cref="UsbSessionEventType"/> that is stored in a queue.
        /// </summary>
        /// <param name="eventToDiscard">
        /// <para>One <see cref="UsbSessionEventType"/> for which to discard events.</para>
        /// </param>
        public void DiscardEvent(UsbSessionEventType eventToDiscard)
        {
            DiscardEvent((int)eventToDiscard, EventMechanism.Queue);
        }

        /// <overloads>
        /// Suspends execution of the active thread until the
        /// specified event type is received or 
        /// (optionally) a certain time interval has passed.
        /// </overloads>
        /// <summary>
        /// Suspends execution of the active thread until the
        /// specified <see cref="UsbSessionEventType"/> is received.
        /// </summary>
        /// <param name="eventToWaitOn">One <see cref="UsbSessionEventType"/> to wait on.</param>
        /// <returns>A <see cref="UsbSessionEventArgs"/> encapsulating the result of the operation.</returns>
        /// <remarks>
        /// <para>Optionally to specify a wait timeout value use the overloads of this method.</para>
        /// </remarks>
        public UsbSessionEventArgs WaitOnEvent(UsbSessionEventType eventToWaitOn)
        { return (UsbSessionEventArgs)WaitOnEvent((int)eventToWaitOn, typeof(UsbSessionEventArgs)); }

        /// <summary>
        /// Suspends execution of the active thread until the
        /// specified <see cref="UsbSessionEventType"/> is received or the timeout passes.
        /// </summary>
        /// <param name="eventToWaitOn">One <see cref="UsbSessionEventType"/> to wait on.</param>
        /// <param name="timeout">Number of milliseconds to wait on the event.</param>
        /// <returns>A <see cref="UsbSessionEventArgs"/> encapsulating the result of the operation.</returns>
        public UsbSessionEventArgs WaitOnEvent(UsbSessionEventType eventToWaitOn,
            int timeout)
        {
            return (UsbSessionEventArgs)WaitOnEvent((int)eventToWaitOn, timeout,
                typeof(UsbSessionEventArgs));
        }

        /// <summary>
        /// Called when a USB interrupt event is received.
        /// </summary>
        /// <remarks>The USB interrupt event must be enabled with <see cref="EnableEvent"/> 
        /// in order for this member to be called.</remarks>
        /// <param name="e">A UsbSessionInterruptEventArgs that contains the event data.</param>
        protected virtual void OnUsbInterrupt(UsbSessionInterruptEventArgs e)
        { RaiseEvent(EventUsbInterrupt, e); }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Occurs when a USB interrupt is signaled for the session.
        /// </summary>
        public event UsbSessionInterruptEventHandler UsbInterrupt
        {
            add { AddVisaEventHandler(EventUsbInterrupt, value); }
            remove { RemoveVisaEventHandler(EventUsbInterrupt, value); }
        }
        #endregion

        private void OnVisaEvent(VisaEventArgs e)
        {
            UsbSessionEventArgs usbSessionEventArgs = e as UsbSessionEventArgs;
            
            if (usbSessionEventArgs == null)
                return;

            UsbSessionEventType eventType = ((UsbSessionEventArgs)e).EventType;

            switch (eventType) {
                case UsbSessionEventType.UsbInterrupt:
                    OnUsbInterrupt((UsbSessionInterruptEventArgs)usbSessionEventArgs);
                    break;
            }
        }
    }
}
