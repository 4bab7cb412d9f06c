namespace NationalInstruments.VisaNS
{
    using System;
    using System.Collections;
    
    using NationalInstruments;
    using NationalInstruments.VisaNS.Internal;

    /// <summary>
    /// Represents a session using a message-based protocol to communicate
    /// with an instrument or device.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The <see cref="MessageBasedSession"/> class is used to control a message-based session VISA resource, 
    /// such as a serial or TCPIP device. Using the methods of this class, one can write to, read from, or
    /// send a trigger to the device.
    /// To obtain the constructor parameter call <see cref="Configuration.ExpandVisaResourceName(string)"/> to 
    /// expand a short alias name or resource string.
    /// </para>
    /// <para>
    /// To close a session when it is no longer needed, one may call the Dispose method, for example
    /// through a using statement.
    /// </para>
    /// </remarks>
    public class MessageBasedSession : Session, IMessageBasedSession, IServiceProvider
    {
        #region Private Fields

        private static readonly VisaEventKey EventServiceRequest = new VisaEventKey(EventType.ServiceRequest);
		
        private MessageBasedSessionImpl _mbsImpl;

        #endregion

        #region Construction

        /// <overloads>
        /// Initializes a new instance of the <see cref="MessageBasedSession"/> class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBasedSession"/> class 
        /// with default access mode and open timeout values as specified by the default properties on 
        /// the <see cref="Session"/> class.
        /// </summary>
        /// <param name="resourceName">The name of the resource to be loaded.</param>
        public MessageBasedSession(string resourceName)
            : this(resourceName, DefaultAccessMode, DefaultOpenTimeout) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBasedSession"/> class as specified by the 
        /// supplied parameters.
        /// </summary>
        /// <param name="resourceName">The name of the resource to be loaded.</param>
        /// <param name="accessMode">
        ///   <para><seealso cref="AccessModes"/> to be used for subsequent operations.</para>
        /// </param>
        /// <param name="openTimeout">Specifies the maximum <see cref="Timeout"/>, in milliseconds,
        ///   for which to wait during the open operation. If timeout expires during the open operation,
        ///   a valid session to the resource will not be opened.</param>
        public MessageBasedSession(string resourceName, AccessModes accessMode, int openTimeout)
            : this(resourceName, accessMode, openTimeout, null)
        { }

	/// <summary>
        /// Initializes a new instance of the <see cref="MessageBasedSession"/> class as specified by the 
        /// supplied parameters.
        /// </summary>
        /// <param name="resourceName">The name of the resource to be loaded.</param>
        /// <param name="accessMode">
        ///   <para><seealso cref="AccessModes"/> to be used for subsequent operations.</para>
        /// </param>
        /// <param name="openTimeout">Specifies the maximum <see cref="Timeout"/>, in milliseconds,
        ///   for which to wait during the open operation. If timeout expires during the open operation,
        ///   a valid session to the resource will not be opened.</param>
        /// <param name="expectedResourceName">Name of the expected resource.</param>
        internal MessageBasedSession(string resourceName, AccessModes accessMode, int openTimeout,
            string expectedResourceName)
            : base(resourceName, accessMode, openTimeout, expectedResourceName)
        {
		    _mbsImpl = new MessageBasedSessionImpl(this);
            EventImplObject.VisaEvent += new VisaGenericEventHandler(this.OnVisaEvent);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value that if set to true, then any read to file operations will append 
        /// to the existing file, otherwise they will overwrite. 
        /// </summary>
        public bool ReadToFileAppends
        {
            get
            {
                CheckDisposedAndThrow();
                return _mbsImpl.ReadToFileAppends;
            }
            set
            {
                CheckDisposedAndThrow();
                _mbsImpl.ReadToFileAppends = value;
            }
        }

        /// <summary>
        /// Gets or sets the default buffer size used for read operations.
        /// </summary>
        public int DefaultBufferSize
        {
            get
            {
                CheckDisposedAndThrow();
                return _mbsImpl.DefaultBufferSize;
            }
            set
            {
                CheckDisposedAndThrow();
                _mbsImpl.DefaultBufferSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the IO protocol that the session is using.
        /// </summary>
        public IOProtocol IOProtocol
        {
            get
            {
                CheckDisposedAndThrow();
                return _mbsImpl.IOProtocol;
            }
            set
            {
                CheckDisposedAndThrow();
                _mbsImpl.IOProtocol = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of SendEND that determines whether or not the EOI line is asserted after a write.
        /// Serial termination method also controlled by this attribute.
        /// </summary>
        /// <value>Value of SendEND determines whether or not the EOI line is asserted after a write. 
        /// Serial termination method also controlled by this attribute.</value>
        public bool SendEndEnabled
        {
            get
            {
                CheckDisposedAndThrow();
                return _mbsImpl.SendEndEnabled;
            }
            set
            {
                CheckDisposedAndThrow();
                _mbsImpl.SendEndEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of TerminationCharacter which determines the termination character for read termination.
        /// </summary>
        /// <value>Value of TerminationCharacter which determines the termination character for read termination.</value>
        public byte TerminationCharacter
        {
            get
            {
                CheckDisposedAndThrow();
                return _mbsImpl.TerminationCharacter;
            }
            set
            {
                CheckDisposedAndThrow();
                _mbsImpl.TerminationCharacter = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of TerminationCharacterEnabled which determines whether termination when 
        /// the termination character is read is enabled. 
        /// </summary>
        /// <value>Value of TerminationCharacterEnabled which determines whether termination when the 
        /// termination character is read is enabled.</value>
        public bool TerminationCharacterEnabled
        {
            get
            {
                CheckDisposedAndThrow();
                return _mbsImpl.TerminationCharacterEnabled;
            }
            set
            {
                CheckDisposedAndThrow();
                _mbsImpl.TerminationCharacterEnabled = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Executes the IVI Clear operation, which clears the services being
        /// requested by the device and clears any data waiting to be written to the device.
        /// </summary>
        public void Clear()
        {
            CheckDisposedAndThrow();
            _mbsImpl.Clear();
        }

        /// <summary>
        /// Reads the status byte of the service request and returns the <see cref="StatusByteFlags"/>, 
        /// which describes the <see cref="StatusByteFlags"/> of the instrument.
        /// </summary>
        /// <returns>
        /// Returns a <see cref="StatusByteFlags"/>, which describes the 
        /// <see cref="StatusByteFlags"/> of the instrument.
        /// </returns>
        public StatusByteFlags ReadStatusByte()
        {
            CheckDisposedAndThrow();
            return _mbsImpl.ReadStatusByte();
        }

        /// <overloads>
        /// Asynchronously begins a read operation on the IO resource of the specified count.
        /// </overloads>
        /// <summary>
        /// Asynchronously begins a read operation on the IO resource of
        /// the specified count.
        /// </summary>
        /// <param name="count">The number of bytes to read.</param>
        /// <returns> The <see cref="System.IAsyncResult"/> that represents
        /// the asynchronous read.</returns>
        public IAsyncResult BeginRead(int count)
        { return BeginRead(count, null, null); }

        /// <summary>
        /// Asynchronously begins a read operation on the IO resource of
        /// the specified count.
        /// </summary>
        /// <param name="count">The number of bytes to read.</param>
        /// <param name="callback">The method to call when the asynchronous read is complete.</param>
        /// <param name="state">An object containing state information to be returned to the callback method upon its completion.</param>
        /// <returns> The <see cref="System.IAsyncResult"/> that represents
        /// the asynchronous read.</returns>
        public IAsyncResult BeginRead(int count, AsyncCallback callback, object state)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.BeginRead(count, callback, state);
        }

        /// <summary>
        /// Completes the pending asynchronous read operation.
        /// </summary>
        /// <param name="asyncResult">
        ///   <para>The asynchronous result object associated with the operation that 
        ///   you wish to complete.</para>
        /// </param>
        /// <returns> The string read from the asynchronous operation.</returns>
        public string EndReadString(IAsyncResult asyncResult)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.EndReadString(asyncResult);
        }

        /// <summary>
        /// Completes the pending asynchronous read operation.
        /// </summary>
        /// <param name="asyncResult">
        ///   <para>The asynchronous result object associated with the operation that 
        ///   you wish to complete.</para>
        /// </param>
        /// <returns> The byte array read from the asynchronous operation.</returns>
        public byte[] EndReadByteArray(IAsyncResult asyncResult)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.EndReadByteArray(asyncResult);
        }

        /// <overloads>
        /// Terminates all pending asynchronous operations for this instance.
        /// </overloads>
        /// <summary>
        /// Terminates all pending asynchronous operations for this instance.
        /// </summary>
        public void Terminate()
        {
            CheckDisposedAndThrow();
            _mbsImpl.Terminate();
        }

        /// <summary>
        /// Terminates the asynchronous operation identified by the specified 
        /// <see cref="System.IAsyncResult"/> object for this instance.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result object associated
        /// with the operation that you wish to terminate.</param>
        public void Terminate(IAsyncResult asyncResult)
        {
            CheckDisposedAndThrow();
            _mbsImpl.Terminate(asyncResult);
        }

        /// <overloads>
        /// Asynchronously begins a write operation on the IO resource of the
        /// specified data.
        /// </overloads>
        /// <summary>
        /// Asynchronously begins a write operation on the IO resource with 
        /// the specified data.
        /// </summary>
        /// <param name="buffer">The string buffer to write to the resource.</param>
        /// <returns> The <see cref="System.IAsyncResult"/> that represents
        /// the asynchronous write.</returns>
        public IAsyncResult BeginWrite(string buffer)
        { return BeginWrite(buffer, null, null); }

        /// <summary>
        /// Asynchronously begins a write operation on the IO resource with 
        /// the specified data.
        /// </summary>
        /// <param name="buffer">The string buffer to write to the resource.</param>
        /// <param name="callback">The method to call when the asynchronous write is complete.</param>
        /// <param name="state">An object containing state information to be returned to the callback method upon its completion.</param>
        /// <returns> The <see cref="System.IAsyncResult"/> that represents
        /// the asynchronous write.</returns>
        public IAsyncResult BeginWrite(string buffer, AsyncCallback callback, object state)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.BeginWrite(buffer, callback, state);
        }

        /// <summary>
        /// Asynchronously begins a write operation on the IO resource of the 
        /// specified data.
        /// </summary>
        /// <param name="buffer">The byte array to write to the resource.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to 
        /// begin writing.</param>
        /// <param name="count">The number of bytes to be written.</param>
        /// <returns> The <see cref="System.IAsyncResult"/> that represents
        /// the asynchronous write.</returns>
        public IAsyncResult BeginWrite(byte[] buffer, int offset, int count)
        { return BeginWrite(buffer, offset, count, null, null); }

        /// <summary>
        /// Asynchronously begins a write operation on the IO resource of the 
        /// specified data.
        /// </summary>
        /// <param name="buffer">The byte array to write to the resource.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to 
        /// begin writing.</param>
        /// <param name="count">The number of bytes to be written.</param>
        /// <param name="callback">The method to call when the asynchronous write is complete.</param>
        /// <param name="state">An object containing state information to be returned to the callback method upon its completion.</param>
        /// <returns> The <see cref="System.IAsyncResult"/> that represents
        /// the asynchronous write.</returns>
        public IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.BeginWrite(buffer, offset, count, callback, state);
        }

        /// <summary>
        /// Completes the pending asynchronous write operation.
        /// </summary>
        /// <param name="asyncResult">
        ///   <para>The asynchronous result object associated with the operation that 
        ///   you wish to complete.</para>
        /// </param>
        public void EndWrite(IAsyncResult asyncResult)
        {
            CheckDisposedAndThrow();
            _mbsImpl.EndWrite(asyncResult);
        }

        /// <summary>
        /// Asserts the hardware trigger on the resource.
        /// </summary>
        public void AssertTrigger()
        {
            CheckDisposedAndThrow();
            _mbsImpl.AssertTrigger(MessageBasedSessionImpl.DefaultTriggerProtocol);
        }

        /// <overloads>
        /// Reads data from the device or interface.
        /// </overloads>
        /// <summary>
        /// Reads a string from the device or interface using the defined description.
        /// </summary>
        /// <returns> The string read.</returns>
        public string ReadString()
        { return ReadString(DefaultBufferSize); }

        /// <summary>
        /// Reads a string from the device or interface using the defined description.
        /// </summary>
        /// <param name="countToRead">The count of bytes to read from the device or interface.</param>
        /// <returns> The string read.</returns>
        public string ReadString(int countToRead)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.ReadString(countToRead);
        }

        /// <summary>
        /// Reads an array of bytes from the device or interface using 
        /// the defined description.
        /// </summary>
        /// <returns>The byte array read.</returns>
        public byte[] ReadByteArray()
        { return ReadByteArray(DefaultBufferSize); }

        /// <summary>
        /// Reads an array of bytes from the device or interface using 
        /// the defined description.
        /// </summary>
        /// <param name="countToRead">The count of bytes to read from the device or interface.</param>
        /// <returns>The byte array read.</returns>
        public byte[] ReadByteArray(int countToRead)
        {
            CheckDisposedAndThrow();
            return _mbsImpl.ReadByteArray(countToRead);
        }

        /// <overloads>
        /// Reads data from the device or interface to the specified file.
        /// </overloads>
        /// <summary>
        /// Reads data from device or interface synchronously and writes it to 
        /// the specified file.
        /// </summary>
        /// <param name="fileName">Name of the file to write with the data read 
        /// from the synchronous read.
        /// </param>
        public void ReadToFile(string fileName)
        { ReadToFile(fileName, DefaultBufferSize); }

        /// <summary>
        /// Reads data from device or interface synchronously and writes it to 
        /// the specified file.
        /// </summary>
        /// <param name="fileName">Name of the file to write with the data read 
        /// from the synchronous read.
        /// </param>
        /// <param name="countToRead">The count of bytes to read from the device or interface.</param>
        public void ReadToFile(string fileName, int countToRead)
        {
            CheckDisposedAndThrow();
            _mbsImpl.ReadToFile(fileName, countToRead);
        }

        /// <overloads>
        /// Writes data to the device or interface.
        /// </overloads>
        /// <summary>
        /// Writes the specified string data to the device or interface synchronously.
        /// </summary>
        /// <param name="data">The string to send to device or interface.</param>
        public void Write(string data)
        {
            CheckDisposedAndThrow();
            _mbsImpl.Write(data);
        }

        /// <summary>
        /// Writes the specified byte array to the device or interface synchronously.
        /// </summary>
        /// <param name="data">The data to send to device or interface.</param>
        public void Write(byte[] data)
        {
            CheckDisposedAndThrow();
            _mbsImpl.Write(data);
        }

        /// <overloads>
        /// Writes the content of a file to the device or interface synchronously.
        /// </overloads>
        /// <summary>
        /// Writes the content of the specified file to the device or interface synchronously.
        /// </summary>
        /// <param name="fileName">The file containing the data to write to the device or interface.</param>
        public void WriteFromFile(string fileName)
        { WriteFromFile(fileName, DefaultBufferSize); }

        /// <summary>
        /// Writes the content of the specified file to the device or interface synchronously.
        /// </summary>
        /// <param name="fileName">The file containing the data to write to the device or interface.</param>
        /// <param name="countToWrite">The number of bytes to write.</param>
        public void WriteFromFile(string fileName, int countToWrite)
        {
            CheckDisposedAndThrow();
            _mbsImpl.WriteFromFile(fileName, countToWrite);
        }

        /// <overloads>
        /// Combines the write and read operations.
        /// </overloads>
        /// <summary>
        /// Combines the write and read operation. This is a convenience method that 
        /// calls the appropriate write and read methods in order.
        /// </summary>
        /// <remarks>This method calls the write and read methods synchronously and sequentially,
        /// reading up to <see cref="DefaultBufferSize"/> bytes.</remarks>
        /// <param name="dataToWrite">The string to write to the session resource.</param>
        /// <returns>The string read from the session resource.</returns>
        public string Query(string dataToWrite)
        { return Query(dataToWrite, DefaultBufferSize); }

        /// <summary>
        /// Combines the write and read operation. This is a convenience method that 
        /// calls the appropriate write and read methods in order.
        /// </summary>
        /// <remarks>This method calls the write and read methods synchronously and sequentially.</remarks>
        /// <param name="dataToWrite">The string to write to the session resource.</param>
        /// <param name="countToRead">The count of bytes to read from the resource.</param>
        /// <returns>The string read from the session resource.</returns>
        public string Query(string dataToWrite, int countToRead)
        {
            Write(dataToWrite);
            return ReadString(countToRead);
        }

        /// <summary>
        /// Combines the write and read operation. This is a convenience method that 
        /// calls the appropriate write and read methods in order.
        /// </summary>
        /// <remarks>This method calls the write and read methods synchronously and sequentially,
        /// reading up to <see cref="DefaultBufferSize"/> bytes.</remarks>
        /// <param name="dataToWrite">The byte array to write to the session resource.</param>
        /// <returns>The byte array read from the session resource.</returns>
        public byte[] Query(byte[] dataToWrite)
        { return Query(dataToWrite, DefaultBufferSize); }

        /// <summary>
        /// Combines the write and read operation. This is a convenience method that 
        /// calls the appropriate write and read methods in order.
        /// </summary>
        /// <remarks>This method calls the write and read methods synchronously and sequentially.</remarks>
        /// <param name="dataToWrite">The byte array to write to the session resource.</param>
        /// <param name="countToRead">Count of bytes to read from the resource.</param>
        /// <returns>The byte array read from the session resource.</returns>
        public byte[] Query(byte[] dataToWrite, int countToRead)
        {
            Write(dataToWrite);
            return ReadByteArray(countToRead);
        }

        /// <summary>
        /// Enables notification of a <see cref="MessageBasedSessionEventType"/>.
        /// </summary>
        /// <param name="eventToEnable">The <see cref="MessageBasedSessionEventType"/> to 
        /// enable notification.</param>
        /// <param name="mechanism"><see cref="EventMechanism"/> values.</param>
        /// <remarks>
        /// This operation enables an application to receive notification when events specified 
        /// in the <paramref name="eventToEnable"/> argument occur. It does not attach a handler; 
        /// that must be done separately either before or after calling this method.
        /// </remarks>
        public void EnableEvent(MessageBasedSessionEventType eventToEnable, EventMechanism mechanism)
        { SessionImplObject.EnableEvent((EventType)eventToEnable, mechanism, true); }

        /// <summary>
        /// Disables notification of registered events according to the specified 
        /// <see cref="MessageBasedSessionEventType"/>.
        /// </summary>
        /// <param name="eventToDisable">The <see cref="MessageBasedSessionEventType"/> to 
        /// disable notification.</param>
        /// <param name="mechanism"><see cref="EventMechanism"/> values.</param>
        public void DisableEvent(MessageBasedSessionEventType eventToDisable,
            EventMechanism mechanism)
        { base.DisableEvent((int)eventToDisable, mechanism); }

        /// <summary>
        /// Discards events of a <see cref="MessageBasedSessionEventType"/> that is stored in a queue.
        /// </summary>
        /// <param name="eventToDiscard">
        /// <para>One <see cref="MessageBasedSessionEventType"/> for which to discard events.</para>
        /// </param>
        public void DiscardEvent(MessageBasedSessionEventType eventToDiscard)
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
        /// specified <see cref="MessageBasedSessionEventType"/> is received.
        /// </summary>
        /// <param name="eventToWaitOn">One <see cref="MessageBasedSessionEventType"/> to wait on.</param>
        /// <returns>A <see cref="MessageBasedSessionEventArgs"/> encapsulating the result of the operation.</returns>
        /// <remarks>
        /// <para>Optionally to specify a wait timeout value use the overloads of this method.</para>
        /// </remarks>
        public MessageBasedSessionEventArgs WaitOnEvent(MessageBasedSessionEventType eventToWaitOn)
        { return (MessageBasedSessionEventArgs)WaitOnEvent((int)eventToWaitOn, 
            typeof(MessageBasedSessionEventArgs)); }

        /// <summary>
        /// Suspends execution of the active thread until the
        /// specified <see cref="MessageBasedSessionEventType"/> is received or the timeout passes.
        /// </summary>
        /// <param name="eventToWaitOn">One <see cref="MessageBasedSessionEventType"/> to wait on.</param>
        /// <param name="timeout">Number of milliseconds to wait on the event.</param>
        /// <returns>A <see cref="MessageBasedSessionEventArgs"/> encapsulating the result of the operation.</returns>
        public MessageBasedSessionEventArgs WaitOnEvent(MessageBasedSessionEventType eventToWaitOn, 
            int timeout)
        { return (MessageBasedSessionEventArgs)WaitOnEvent((int)eventToWaitOn, timeout, 
            typeof(MessageBasedSessionEventArgs)); }

        /// <summary>
        /// Gets the implementation of the specified service.
        /// </summary>
        /// <param name="serviceType">The type of service to retrieve.</param>
        /// <returns>An object that provides the service of the type specified by the serviceType parameter.</returns>
        public object GetService(Type serviceType)
        { return GetServiceImpl(serviceType); }

        /// <summary>
        /// Called when a service request event is received.
        /// </summary>
        /// <remarks>The service request event must be enabled with <see cref="EnableEvent"/> 
        /// in order for this member to be called.</remarks>
        /// <param name="e">A MessageBasedSessionEventArgs that contains the event data.</param>
        protected virtual void OnServiceRequest(MessageBasedSessionEventArgs e)
        { RaiseEvent(EventServiceRequest, e); }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Occurs when a service request true event is signaled for the session.
        /// </summary>
        public event MessageBasedSessionEventHandler ServiceRequest
        {
            add { AddVisaEventHandler(EventServiceRequest, value); }
            remove { RemoveVisaEventHandler(EventServiceRequest, value); }
        }

        #endregion

        private void OnVisaEvent(VisaEventArgs e)
        {
            MessageBasedSessionEventArgs messageBasedSessionEventArgs = e as MessageBasedSessionEventArgs;
            
            if (messageBasedSessionEventArgs == null)
                return;
            
            MessageBasedSessionEventType eventType = ((MessageBasedSessionEventArgs) e).EventType; 

	        switch (eventType) {
			    case MessageBasedSessionEventType.ServiceRequest:
				    OnServiceRequest(messageBasedSessionEventArgs);
				    break;
		    }
	    }
	}
}
