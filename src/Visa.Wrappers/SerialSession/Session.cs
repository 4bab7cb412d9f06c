using System;
using System.Text;
using System.ComponentModel;
using System.Globalization;
using System.Collections;
using System.Security.Permissions;
using System.Threading;
using System.Reflection;

using NationalInstruments.Restricted;

using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Wraps one native VISA session opened through its own default resource manager handle. The
    /// session owns both handles and releases them in Dispose. As a MarshalByRefObject, a session
    /// passed across an application domain boundary is used through a proxy rather than copied.
    /// </summary>
    public class Session : MarshalByRefObject, IDisposable, ISynchronizeCallbacks, ISupportSynchronizationContext
	{
        #region Defaults

		private const ISynchronizeInvoke InitialSynchronizingObject = null;
		private const bool DefaultSynchronizeCallbacks = true;

		#endregion // Defaults

		/// <summary>
		/// Gets the value that specifies an immediate timeout.  For operations, it indicates not to wait.
		/// </summary>
		public static readonly int ImmediateTimeout = 0;

		/// <summary>
		/// Gets the value that specifies there is an infinite timeout.  For operations, it indicates to wait
		/// until the operation either completes or terminates at the hardware level.
		/// </summary>
        public static readonly int InfiniteTimeout = -1;

		#region Internal Static

		internal static readonly AccessModes DefaultAccessMode = AccessModes.NoLock;
		/// <summary>
		/// Zero is the immediate timeout, so by default opening does not wait for the resource to
		/// become available.
		/// </summary>
		internal static readonly int DefaultOpenTimeout = 0;

		static readonly VisaStatusCode InitialLastStatus = VisaStatusCode.Success;
        static readonly string ToStringText = "{0}: ResourceName={1}";
		static readonly int DefaultWaitOnEventTimeout = InfiniteTimeout;  

		/// <summary>
		/// IntPtr.Size is 8 only in a 64-bit process.
		/// </summary>
		internal static readonly bool Is64BitProcess = IntPtr.Size == 8;

		#endregion // Internal Static

		#region Callback Manager

		NationalInstruments.Restricted.CallbackManager _callbacks;

		#endregion // Callback Manager

		#region Handles and other Native Impl stuff

		NationalInstruments.VisaNS.Internal.VisaHandle _resourceManagerHandle;
		NationalInstruments.VisaNS.Internal.VisaHandle _sessionHandle;

		bool _disposed;

		NationalInstruments.VisaNS.Internal.SessionImpl _sessionImpl;
		NationalInstruments.VisaNS.Internal.CommonImpl _commonImpl;
		NationalInstruments.VisaNS.Internal.VisaAttributeImpl _attrImpl;

		#endregion // Handles and other Native Impl stuff

		ISynchronizeInvoke _synchronizingObject;

		VisaStatusCode _lastStatus = InitialLastStatus;
		object _eventSyncRoot = new object();
		object _disposedSyncRoot = new object();

		/// <summary>
		/// Creates and initializes a new session using the specified resource.  Uses
		/// the default access mode and no timeout for opening the session.
		/// </summary>
		/// <param name="resourceName">The resource to use.</param>
		public Session(string resourceName) : this(resourceName, DefaultAccessMode, DefaultOpenTimeout)
		{
		}

		/// <summary>
		/// Creates and initializes a new session using the specified resource,
		/// access mode, and timeout.
		/// </summary>
		/// <param name="resourceName">The resource to use.</param>
		/// <param name="accessMode">The access mode to use.</param>
		/// <param name="openTimeout">The timeout value to use.</param>
		[SecurityPermission(SecurityAction.Demand, Flags=SecurityPermissionFlag.UnmanagedCode)]
		public Session(string resourceName, AccessModes accessMode, int openTimeout) : this(resourceName, accessMode, openTimeout, null)
		{
		}

		/// <summary>
		/// A true checkResourceType becomes a non-null string, which enables the resource-type
		/// check in the main constructor. A false one becomes null, which skips it.
		/// </summary>
		internal Session(string resourceName, AccessModes accessMode, int openTimeout, bool checkResourceType)
            : this(resourceName, accessMode, openTimeout, checkResourceType ? String.Empty : null)
		{
		}

        /// <summary>
        /// Opens the session in a fixed order: the optional type check runs before any native
        /// handle exists, so a type mismatch throws with nothing opened. The default resource
        /// manager is opened before the resource because viOpen needs its handle. The attribute and
        /// common helpers and SessionImpl are built only after the session handle exists, since
        /// they are created from it.
        /// </summary>
        internal Session(string resourceName, AccessModes accessMode, int openTimeout, string expectedResourceName)
        {
            // Any non-null expectedResourceName, including an empty one, turns on the
            // resource-type check. Null skips it, which is what the public constructors pass. The
            // name is used only in the exception message.
            if (expectedResourceName != null)
            {
                ResourceIdentifier resourceIdentifier = ResourceManager.GetResourceIdentifier(resourceName);
                // The type parsed from the resource name must be this runtime class or a base of
                // it. A derived session class therefore accepts a resource whose type is one of
                // its ancestors, but a resource of an unrelated session type is rejected.
                if (!resourceIdentifier.ResourceType.IsAssignableFrom(this.GetType()))
                    throw ExceptionBuilder.InvalidResourceTypeInConstructor(expectedResourceName);
            }
		    ErrorChecker.CheckStatusAndThrow(VisaDll.viOpenDefaultRM(out _resourceManagerHandle), _resourceManagerHandle);

		    ErrorChecker.CheckStatusAndThrow(VisaDll.viOpen(_resourceManagerHandle, resourceName, accessMode, openTimeout, out _sessionHandle), _sessionHandle);

		    // Both helpers raise LastStatusNeedsUpdate, and it is routed to
		    // OnLastStatusNeedsUpdate. That way, status codes from attribute access and from
		    // common operations both reach LastStatus.
		    _attrImpl = new VisaAttributeImpl(_sessionHandle);
		    _attrImpl.LastStatusNeedsUpdate += new LastStatusNeedsUpdateEventHandler(OnLastStatusNeedsUpdate);

		    _commonImpl = new CommonImpl(_sessionHandle);
		    _commonImpl.LastStatusNeedsUpdate += new LastStatusNeedsUpdateEventHandler(OnLastStatusNeedsUpdate);

		    _sessionImpl = new SessionImpl(this);

		    _callbacks = new NationalInstruments.Restricted.CallbackManager();
            // Callbacks are marshalled through the callback manager by default;
            // SynchronizeCallbacks turns this off per session.
            _callbacks.SynchronizeCallbacks = true;
		}

		/// <summary>
		/// Runs only if Dispose was not called, because Dispose suppresses finalization.
		/// </summary>
		~Session()
		{
			Dispose(false);
		}

		#region Attributes

		#region Session Attributes

		/// <summary>
		/// Gets a string that contains the name of the hardware interface for the session,
		/// if the concept is defined for the VISA implementation and the resource class of the
		/// session.
		/// </summary>
        public string HardwareInterfaceName
		{
			get
			{
				CheckDisposedAndThrow();

				return GetAttributeString(AttributeType.IntfInstName);
			}
		}

		/// <summary>
		/// Gets a 16-bit value that contains the logical board number of the hardware interface for the 
		/// session, if the concept is defined for the VISA implementation and the resource class 
		/// of the session.
		/// </summary>
		public short HardwareInterfaceNumber
		{
			get
			{
				CheckDisposedAndThrow();

				return GetAttributeInt16(AttributeType.IntfNum);
			}
		}

		/// <summary>
		/// Gets a 16-bit value that identifies the type of the hardware interface for the session. 
		/// </summary>
		public HardwareInterfaceType HardwareInterfaceType
		{
			get
			{
				CheckDisposedAndThrow();

				// The driver returns a 16-bit value, which is cast directly to the enum. A value
				// with no named member passes through unchanged.
				return (HardwareInterfaceType)GetAttributeInt16(AttributeType.IntfType);
			}
		}

		/// <summary>
		/// Gets the value that specifies the last status of the session.
		/// </summary>
		public VisaStatusCode LastStatus
		{
			get 
			{
				CheckDisposedAndThrow();

				// This is the cached value from the last recorded operation, not a query to the
				// driver. Only non-negative statuses and LastStatusNeedsUpdate notifications
				// change it.
				return _lastStatus;
			}
		}

		/// <summary>
		/// Gets a string that identifies the resource class (for example, <c>INSTR</c>) of
		/// the session.
		/// </summary>
        public string ResourceClass
		{
			get
			{
				CheckDisposedAndThrow();

				return GetAttributeString(AttributeType.RsrcClass);
			}
		}

		/// <summary>
		/// Gets the number that identifies the version of this resource's VISA driver implementation.
		/// </summary>
		public int ResourceImplementationVersion
		{
			get
			{
				CheckDisposedAndThrow();

				return GetAttributeInt32(AttributeType.RsrcImplVersion);
			}
		}

		/// <summary>
		/// Gets the current lock state of the resource.
        /// </summary>         
        public AccessModes ResourceLockState
		{
			get
			{
				CheckDisposedAndThrow();

				// As with HardwareInterfaceType, the raw 16-bit attribute is cast to AccessModes
				// without validation.
				return (AccessModes)GetAttributeInt16(AttributeType.RsrcLockState);
			}
		}

		/// <summary>
		/// Gets a manufacturer ID associated with the vendor that created this resource's driver.
		/// </summary>
		public short ResourceManufacturerID
		{
			get
			{
				CheckDisposedAndThrow();

				return GetAttributeInt16(AttributeType.RsrcManfID);
			}
		}

		/// <summary>
		/// Gets the name of the vendor that created this resource's driver.
		/// </summary>
        public string ResourceManufacturerName
		{
			get
			{
				CheckDisposedAndThrow();

				return GetAttributeString(AttributeType.RsrcManfName);
			}
		}

		/// <summary>
		/// Gets a unique identifier for this resource.
		/// </summary>
        public string ResourceName
		{
			get
			{
				CheckDisposedAndThrow();

				return GetAttributeString(AttributeType.RsrcName);
			}
		}

		/// <summary>
		/// Gets the version of the VISA resource template that was implemented in this driver.
		/// </summary>
		public int ResourceSpecificationVersion
		{
			get
			{
				CheckDisposedAndThrow();

				return GetAttributeInt32(AttributeType.RsrcSpecVersion);
			}
		}

		/// <summary>
		/// Gets or sets the timeout value (in milliseconds) for operations for this resource.
		/// </summary>
		public int Timeout
		{
			get
			{
				CheckDisposedAndThrow();

				return GetAttributeInt32(AttributeType.TmoValue);
			}
			set
			{
				CheckDisposedAndThrow();

				SetAttributeInt32(AttributeType.TmoValue, value);
			}
		}

		/// <summary>
		/// Gets or sets the number of events that are queued for a user's application before VISA discards
		/// events or refuses to enqueue new events.
		/// </summary>
		public int VisaEventQueueLength
		{
			get
			{
				CheckDisposedAndThrow();

				return GetAttributeInt32(AttributeType.MaxQueueLength);
			}
			set
			{
				CheckDisposedAndThrow();

				SetAttributeInt32(AttributeType.MaxQueueLength, value);
			}
		}

		/// <summary>
		/// Gets or sets the object responsible for marshalling callbacks across threads
		/// </summary>
		[Obsolete("Use SynchronizeCallbacks to specify that the object marshals callbacks across threads appropriately.")]
		[Browsable(false)]
		public ISynchronizeInvoke SynchronizingObject
		{
			get 
			{
				CheckDisposedAndThrow();
				// The same lock object guards event-related state, so this value changes
				// atomically with respect to code that holds EventSyncRoot.
				lock (EventSyncRoot)
				{
					return _synchronizingObject; 
				}
			}
			set 
			{
				CheckDisposedAndThrow();
				lock (EventSyncRoot)
				{
					_synchronizingObject = value;
				}
			}
		}

		#endregion // Session Attributes

		internal CommonImpl Common
		{
			get {return _commonImpl;}
		}

		internal EventImpl EventImplObject
		{
			get {return _sessionImpl.EventImplObject;}
		}

		internal VisaAttributeImpl AttributeImpl
		{
			get {return _attrImpl;}
		}

		internal SessionImpl SessionImplObject
		{
			get {return _sessionImpl;}
		}

		internal Hashtable EnabledEvents
		{
			get {return _sessionImpl.EnabledEvents;}
		}

		internal VisaHandle SessionHandle
		{
			get {return _sessionHandle;}
		}

		internal object EventSyncRoot
		{
			get {return _eventSyncRoot;}
		}
		
		/// <summary>
		/// Gets the handle to the underlying native VISA object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IntPtr Handle
		{
			get {return _sessionHandle.ToHandle();}
		}

		/// <summary>
		/// Gets a string representation of the object.
		/// </summary>
        /// <returns>A string representation of the object.</returns>
        /// <remarks>This is mostly intended for debug display.</remarks>
		public override string ToString()
		{
			// ResourceName is read from the driver, so this throws ObjectDisposedException once
			// the session is disposed.
			return string.Format(CultureInfo.InvariantCulture, ToStringText, GetType().Name, ResourceName);
		}

		#endregion // Attributes

		/// <summary>
		/// Releases the resources associated with this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Dispose has already run, so finalization is suppressed to keep the finalizer from
			// calling Dispose(false) later.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources associated with this object.  Optionally releases the managed resources too.
		/// </summary>
		/// <param name="disposing">True to release managed and unmanaged resources;
		/// false to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{	
			// The lock together with the _disposed flag makes cleanup run at most once, even when
			// Dispose is called repeatedly or from several threads at the same moment. When
			// disposing is false (the finalizer path), the native handles, SessionImpl and the
			// callback manager are not released here; only the flag is set.
			lock (_disposedSyncRoot)
			{
				if (!_disposed)
				{
					if (disposing)
					{
						// SessionImpl is released before the session handle, and the session
						// handle before the resource manager handle it was opened from. This is
						// the reverse of the order they were created in the constructor.
						_sessionImpl.Dispose();

						_sessionHandle.Dispose();
						_resourceManagerHandle.Dispose();
						// Clearing _callbacks is harmless to SynchronizeCallbacks and the handler
						// methods, because each of them calls CheckDisposedAndThrow first and
						// never reaches the null field.
						if (_callbacks != null)
						{
							_callbacks.Dispose();
							_callbacks = null;
						}
					}
					_disposed = true;
				}
			}
		}

		internal void CheckDisposedAndThrow()
		{
			lock (_disposedSyncRoot)
			{
				// We need to check if the object is already disposed
				if (_disposed == true)
					throw ExceptionBuilderBase.ObjectDisposed(this);
			}
		}

		internal void ThrowIf64bitMode()
		{
			if (Is64BitProcess)
				throw ExceptionBuilder.NotSupportedIn64bitMode();
		}
		
		#region Events

		/// <summary>
		/// Enables notification of a VISA event identified by a custom eventType.
		/// </summary>
		/// <param name="customEventType">A custom identifier for the VISA event type.</param>
		/// <param name="mechanism">The type of callback for the specified VISA event type.</param>
		public void EnableEvent(int customEventType, EventMechanism mechanism)
		{	
			CheckDisposedAndThrow();
			_sessionImpl.EnableEvent((EventType) customEventType, mechanism, false);
		}
		
		/// <summary>
		/// Disables notification of a VISA event identified by a custom eventType.
		/// </summary>
		/// <param name="customEventType">A custom identifier for the VISA event type.</param>
		/// <param name="mechanism">The type of callback for the specified VISA event type.</param>
		public void DisableEvent(int customEventType, EventMechanism mechanism)
		{
			CheckDisposedAndThrow();
			_sessionImpl.DisableEvent((EventType)customEventType, mechanism);
		}

        /// <summary>
        /// Discards event occurrence information and special handling for a specified VISA event type and mechanism. 
        /// </summary>
        /// <param name="customEventType">A custom identifier for the VISA event type.</param>
        /// <param name="mechanism">The type of callback for the specified VISA event type.</param>
        public void DiscardEvent(int customEventType, EventMechanism mechanism)
		{
			CheckDisposedAndThrow();
			_sessionImpl.DiscardEvent(customEventType, mechanism);
		}

		/// <summary>
		/// Installs a handler for the given custom event.
		/// </summary>
		/// <param name="customEventType">The type of the event.</param>
		/// <param name="handler">Callback routine to be invoked when the specified event occurs.</param>
		public void InstallCustomEventHandler(int customEventType, VisaEventHandler handler)
		{
			CheckDisposedAndThrow();
			_sessionImpl.InstallCustomEventHandler(customEventType, handler);
		}

		/// <summary>
		/// Uninstalls a handler for the given custom event.
		/// </summary>
		/// <param name="customEventType">The type of the event.</param>
		/// <param name="handler">Event handler to be uninstalled for the specified event type.</param>
		public void UninstallCustomEventHandler(int customEventType, VisaEventHandler handler)
		{
			CheckDisposedAndThrow();
			_sessionImpl.UninstallCustomEventHandler(customEventType, handler);
		}
		
		/// <summary>
		/// Suspends the thread until an event of the given event type has occurred or timed out.
		/// </summary>
		/// <param name="customEventType">The type of the event.</param>
		public VisaEventArgs WaitOnEvent(int customEventType) => WaitOnEvent(customEventType, DefaultWaitOnEventTimeout);
		
		/// <summary>
        /// Suspends the thread until an event of the given event type has occurred or timed out.
		/// </summary>
		/// <param name="customEventType">The type of the event.</param>
		/// <param name="timeout">Timeout value in milliseconds.</param>
		/// <returns>
		/// An instance of <see cref="VisaEventArgs"/> that contains information about the event 
		/// that occurred.
		/// </returns>
		public VisaEventArgs WaitOnEvent(int customEventType, int timeout)
		{
			CheckDisposedAndThrow();
			return _sessionImpl.WaitOnEvent((EventType) customEventType, timeout);
		}
		
		#endregion // Events

		#region Resource Locking

		/// <summary>
		/// Obtains a lock on the session with default wait time.
		/// </summary>
		public void LockResource() => LockResource(Timeout);
		
		/// <summary>
		/// Obtains a lock on the session.
		/// </summary>
		/// <param name="timeout">Maximum time (in milliseconds) that this operation waits before returning an error.</param>
		public void LockResource(int timeout)
		{
			CheckDisposedAndThrow();
			_sessionImpl.LockResource(timeout);
		}

        /// <summary>
        /// Obtains a lock on the session with shared access.
        /// </summary>
        /// <param name="timeout">Maximum time (in milliseconds) that this operation waits before returning
        /// an error.</param>
        /// <param name="requestedKey">The user-defined lock key.</param>
        /// <returns>The unique access key that is associated with the locked session</returns>
        public string LockResource(int timeout, string requestedKey)
		{
			CheckDisposedAndThrow();
			return _sessionImpl.LockResource(timeout, requestedKey);
		}
		
		/// <summary>
		/// Relinquishes a lock for the specified resource.
		/// </summary>
		public void UnlockResource()
		{
			CheckDisposedAndThrow();
			_sessionImpl.UnlockResource();
		}

		#endregion // Resource Locking
		#region GetAttribute

		/// <summary>
		/// Gets the value of the given attribute with a return value of type byte.
		/// </summary>
		/// <param name="attribute">The attribute to get.</param>
		/// <returns>The value of the attribute.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte GetAttributeByte(AttributeType attribute) 
		{
			CheckDisposedAndThrow();
			return AttributeImpl.GetAttributeByte(attribute);
		}

		/// <summary>
		/// Gets the value of the given attribute with a return value of type short.
		/// </summary>
		/// <param name="attribute">The attribute to get.</param>
		/// <returns>The value of the attribute.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public short GetAttributeInt16(AttributeType attribute) 
		{
			CheckDisposedAndThrow();
			return AttributeImpl.GetAttributeInt16(attribute);
		}

		/// <summary>
		/// Gets the value of the given attribute with a return value of type int.
		/// </summary>
		/// <param name="attribute">The attribute to get.</param>
		/// <returns>The value of the attribute.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetAttributeInt32(AttributeType attribute) 
		{
			CheckDisposedAndThrow();
			return AttributeImpl.GetAttributeInt32(attribute);
		}

		/// <summary>
		/// Gets the value of the given attribute with a return value of type long.
		/// </summary>
		/// <param name="attribute">The attribute to get.</param>
		/// <returns>The value of the attribute.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long GetAttributeInt64(AttributeType attribute) 
		{
			CheckDisposedAndThrow();
			return AttributeImpl.GetAttributeInt64(attribute);
		}

		/// <summary>
		/// Gets the value of the given attribute with a return value of type string.
		/// </summary>
		/// <param name="attribute">The attribute to get.</param>
		/// <returns>The value of the attribute.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetAttributeString(AttributeType attribute) 
		{
			CheckDisposedAndThrow();
			return AttributeImpl.GetAttributeString(attribute);
		}

		/// <summary>
		/// Gets the value of the given attribute with a return value of type boolean.
		/// </summary>
		/// <param name="attribute">The attribute to get.</param>
		/// <returns>The value of the attribute.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetAttributeBoolean(AttributeType attribute) 
		{
			CheckDisposedAndThrow();
			return AttributeImpl.GetAttributeBoolean(attribute);
		}
		#endregion // GetAttribute
		#region SetAttribute
		/// <summary>
		/// Sets the value of the given attribute.
		/// </summary>
		/// <param name="attribute">The attribute to set.</param>
		/// <param name="attributeValue">The value to write to the attribute.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetAttributeByte(AttributeType attribute, byte attributeValue) 
		{
			CheckDisposedAndThrow();
			AttributeImpl.SetAttributeByte(attribute, attributeValue);
		}

		/// <summary>
		/// Sets the value of the given attribute.
		/// </summary>
		/// <param name="attribute">The attribute to set.</param>
		/// <param name="attributeValue">The value to write to the attribute.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetAttributeInt16(AttributeType attribute, short attributeValue) 
        {
			CheckDisposedAndThrow();
			AttributeImpl.SetAttributeInt16(attribute, attributeValue);
		}

		/// <summary>
		/// Sets the value of the given attribute.
		/// </summary>
		/// <param name="attribute">The attribute to set.</param>
		/// <param name="attributeValue">The value to write to the attribute.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetAttributeInt32(AttributeType attribute, int attributeValue) 
		{
			CheckDisposedAndThrow();
			AttributeImpl.SetAttributeInt32(attribute, attributeValue);
		}

		/// <summary>
		/// Sets the value of the given attribute.
		/// </summary>
		/// <param name="attribute">The attribute to set.</param>
		/// <param name="attributeValue">The value to write to the attribute.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetAttributeInt64(AttributeType attribute, long attributeValue) 
		{
			CheckDisposedAndThrow();
			AttributeImpl.SetAttributeInt64(attribute, attributeValue);
		}

		/// <summary>
		/// Sets the value of the given attribute.
		/// </summary>
		/// <param name="attribute">The attribute to set.</param>
		/// <param name="attributeValue">The value to write to the attribute.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetAttributeString(AttributeType attribute, string attributeValue) 
		{
			CheckDisposedAndThrow();
			AttributeImpl.SetAttributeString(attribute, attributeValue);
		}

		/// <summary>
		/// Sets the value of the given attribute.
		/// </summary>
		/// <param name="attribute">The attribute to set.</param>
		/// <param name="attributeValue">The value to write to the attribute.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetAttributeBoolean(AttributeType attribute, bool attributeValue) 
		{
			CheckDisposedAndThrow();
			AttributeImpl.SetAttributeBoolean(attribute, attributeValue);
		}

		#endregion // SetAttribute

		internal void CheckStatusAndThrow(int status)
		{
			CheckStatusAndThrow(status, true);
		}
		
		internal void CheckStatusAndThrow(int status, bool setLastStatus)
		{
			ErrorChecker.CheckStatusAndThrow(status, _sessionHandle);
			// Only non-negative codes are stored, which in VISA are success and warning codes. A
			// negative code never replaces LastStatus, so the last good status survives a failing
			// call. Pass setLastStatus as false to check a status without recording it.
			if (setLastStatus && status >= 0)
				_lastStatus = (VisaStatusCode)status;
		}

		internal VisaEventArgs WaitOnEvent(int customEventType, Type createThisSubclassEventArgs) => WaitOnEvent(customEventType, DefaultWaitOnEventTimeout, createThisSubclassEventArgs);

		internal VisaEventArgs WaitOnEvent(int customEventType, int timeout, Type createThisSubclassEventArgs)
		{
			CheckDisposedAndThrow();
			return _sessionImpl.WaitOnEvent((EventType) customEventType, timeout, createThisSubclassEventArgs);
		}

		/// <summary>
		/// Each call builds a new service object, and its constructor rewrites a buffer attribute
		/// on the session. Any service type other than the buffered reader or writer returns null.
		/// </summary>
		internal object GetServiceImpl(Type serviceType)
		{
			CheckDisposedAndThrow();
            if (typeof(IBufferedWriter) == serviceType)
                return new BufferedWriterService(this);
            else if (typeof(IBufferedReader) == serviceType)
                return new BufferedReaderService(this);
            return null;
		}

		/// <summary>
		/// Called from the attribute and common helpers' LastStatusNeedsUpdate events. It stores
		/// e.LastStatus as given, without the non-negative filter that CheckStatusAndThrow applies.
		/// </summary>
		void OnLastStatusNeedsUpdate(object sender, LastStatusNeedsUpdateEventArgs e)
		{
			_lastStatus = e.LastStatus;
		}

        #region Callback Handling

        public bool SynchronizeCallbacks
        {
            get
            {
                CheckDisposedAndThrow();
                return _callbacks.SynchronizeCallbacks;
            }
            set
            {
                CheckDisposedAndThrow();
                _callbacks.SynchronizeCallbacks = value;
            }
        }

        internal virtual NationalInstruments.Restricted.CallbackManager Callbacks => _callbacks;

        /// <summary>
        /// The delegate is registered in the callback manager before the stock native handler for
        /// the event type is installed. This way a native event that arrives right after
        /// installation already finds a managed handler.
        /// </summary>
        internal virtual void AddVisaEventHandler(VisaEventKey key, Delegate value)
        {
            CheckDisposedAndThrow();
            _callbacks.AddEventHandler(key, value);
            this.EventImplObject.InstallStockHandler(key.EventType);           
        }
        
        /// <summary>
        /// Removal mirrors AddVisaEventHandler: the managed delegate goes first, then the stock
        /// native handler for the event type is uninstalled.
        /// </summary>
        internal virtual void RemoveVisaEventHandler(VisaEventKey key, Delegate value)
        {
            CheckDisposedAndThrow();
            _callbacks.RemoveEventHandler(key, value);
            this.EventImplObject.UninstallStockHandler(key.EventType);          
        }
       
         /// <summary>
         /// The session itself is passed as the sender to every raised handler.
         /// </summary>
         internal virtual void RaiseEvent(VisaEventKey key, EventArgs eventArgs) => _callbacks.RaiseEvent(key, this, eventArgs);
        #endregion // Callback Handling

        class BufferedReaderService : MarshalByRefObject, IBufferedReader
        {
            private const short FlushReadBuffer = 1;
            private const short DisableReadFlush = 3;
            private const short FlushReadBufferDiscard = 4;
            /// <summary>
            /// The reader borrows the session and never disposes it. The session must outlive the
            /// service, and every call checks the session's disposed state first.
            /// </summary>
            Session _session;   // do not dispose

            readonly byte[] NewlineBytes = System.Text.Encoding.ASCII.GetBytes("\n");
            short _flushMode = FlushReadBuffer;

            /// <summary>
            /// Creating this service changes RdBufOperMode on the shared session, so it affects
            /// every later read on that session and not only reads made through this object. Serial
            /// sessions flush their read buffer with FlushReadBufferDiscard; all other sessions use
            /// FlushReadBuffer.
            /// </summary>
            public BufferedReaderService(Session session)
            {
                _session = session;
                _session.SetAttributeInt16(AttributeType.RdBufOperMode, DisableReadFlush);
                if (_session is SerialSession)
                    _flushMode = FlushReadBufferDiscard;
            }

            void IBufferedReader.Scan(string scanSpecifier, ref int count, StringBuilder receiver)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier, ref count, receiver));
            }

            /// <summary>
            /// The native call writes to a local, and receiver is assigned only after the status
            /// check passes. A failing status therefore throws without assigning receiver.
            /// </summary>
            void IBufferedReader.Scan(string scanSpecifier, out char receiver)
            {
                _session.CheckDisposedAndThrow();
                char localReceiver;
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier, out localReceiver));
                receiver = localReceiver;
            }

            void IBufferedReader.Scan(string scanSpecifier, out int receiver)
            {
                _session.CheckDisposedAndThrow();
                int localReceiver;
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier, out localReceiver));
                receiver = localReceiver;
            }

            void IBufferedReader.Scan(string scanSpecifier, out double receiver)
            {
                _session.CheckDisposedAndThrow();
                double localReceiver;
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier, out localReceiver));
                receiver = localReceiver;
            }

            void IBufferedReader.Scan(string scanSpecifier)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier));
            }

            /// <summary>
            /// count is passed by reference, so the native scan can read it and update it. The
            /// array must be the element type that scanSpecifier expects.
            /// </summary>
            void IBufferedReader.Scan(string scanSpecifier, ref int count, sbyte[] receiver)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier, ref count, receiver));
            }

            void IBufferedReader.Scan(string scanSpecifier, ref int count, byte[] receiver)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier, ref count, receiver));
            }

            void IBufferedReader.Scan(string scanSpecifier, ref int count, short[] receiver)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier, ref count, receiver));
            }

            void IBufferedReader.Scan(string scanSpecifier, ref int count, ushort[] receiver)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier, ref count, receiver));
            }

            void IBufferedReader.Scan(string scanSpecifier, ref int count, int[] receiver)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier, ref count, receiver));
            }

            void IBufferedReader.Scan(string scanSpecifier, ref int count, uint[] receiver)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier, ref count, receiver));
            }

            void IBufferedReader.Scan(string scanSpecifier, ref int count, float[] receiver)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier, ref count, receiver));
            }

            void IBufferedReader.Scan(string scanSpecifier, ref int count, double[] receiver)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viScanf(_session.Handle, scanSpecifier, ref count, receiver));
            }

            /// <summary>
            /// Flushes with the mode chosen in the constructor, which depends on whether the
            /// session is a serial session.
            /// </summary>
            void IBufferedReader.Flush()
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viFlush(_session.Handle, _flushMode));
            }
        }

        class BufferedWriterService : MarshalByRefObject, IBufferedWriter
        {
            private const short FlushWriteBuffer = 2;
            public const short FlushOnFull = 2;
            /// <summary>
            /// The writer borrows the session without owning it, as the reader service does; each
            /// call checks that the session has not been disposed.
            /// </summary>
            Session _session;   // do not dispose

            /// <summary>
            /// Creating this service sets WrBufOperMode to FlushOnFull on the shared session. This
            /// affects all later buffered writes on the session, whichever object makes them.
            /// </summary>
            public BufferedWriterService(Session session)
            {
                _session = session;
                _session.SetAttributeInt16(AttributeType.WrBufOperMode, FlushOnFull);
            }

            int IBufferedWriter.Write(byte[] data)
            {
                _session.CheckDisposedAndThrow();
                int localWritten;
                _session.CheckStatusAndThrow(VisaDll.viBufWrite(_session.Handle, data, data.Length, out localWritten));
                return localWritten;
            }

            int IBufferedWriter.Write(string data)
            {
                _session.CheckDisposedAndThrow();
                int localWritten;
                // For a string, the length passed is data.Length, its count of UTF-16 characters.
                _session.CheckStatusAndThrow(VisaDll.viBufWrite(_session.Handle, data, data.Length, out localWritten));
                return localWritten;
            }

            void IBufferedWriter.WriteLine()
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viPrintf(_session.Handle, "\n"));
            }

            /// <summary>
            /// The "%*y" conversion takes the element count first and then the array. The count is
            /// taken from data.Length, and the newline is appended by the format itself.
            /// </summary>
            void IBufferedWriter.WriteLine(byte[] data)
            {
                int count = data.Length;
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viPrintf(_session.Handle, "%*y\n", count, data));
            }

            /// <summary>
            /// The "%s\n" format appends the newline, so data should not already end with one
            /// unless a blank line is wanted.
            /// </summary>
            void IBufferedWriter.WriteLine(string data) // it will add the \n
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viPrintf(_session.Handle, "%s\n", data));
            }

            /// <summary>
            /// Here the caller supplies count and a raw pointer. The data it points to must stay
            /// valid, and must hold at least count elements of the kind the format expects, for the
            /// whole call.
            /// </summary>
            void IBufferedWriter.Print(string format, int count, IntPtr data)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viPrintf(_session.Handle, format, count, data));
            }

            /// <summary>
            /// The array length is passed as the count argument ahead of the array. The format
            /// string must therefore have a conversion that takes a count followed by the data,
            /// otherwise the arguments are read out of step.
            /// </summary>
            void IBufferedWriter.Print(string format, byte[] data)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viPrintf(_session.Handle, format, data.Length, data));
            }

            void IBufferedWriter.Print(string format, sbyte[] data)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viPrintf(_session.Handle, format, data.Length, data));
            }

            void IBufferedWriter.Print(string format, short[] data)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viPrintf(_session.Handle, format, data.Length, data));
            }

            void IBufferedWriter.Print(string format, ushort[] data)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viPrintf(_session.Handle, format, data.Length, data));
            }

            void IBufferedWriter.Print(string format, int[] data)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viPrintf(_session.Handle, format, data.Length, data));
            }

            void IBufferedWriter.Print(string format, uint[] data)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viPrintf(_session.Handle, format, data.Length, data));
            }

            void IBufferedWriter.Print(string format, float[] data)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viPrintf(_session.Handle, format, data.Length, data));
            }

            void IBufferedWriter.Print(string format, double[] data)
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viPrintf(_session.Handle, format, data.Length, data));
            }

            /// <summary>
            /// Writes any buffered output now instead of waiting for the buffer to fill.
            /// </summary>
            void IBufferedWriter.Flush()
            {
                _session.CheckDisposedAndThrow();
                _session.CheckStatusAndThrow(VisaDll.viFlush(_session.Handle, FlushWriteBuffer));
            }
        }
    }
}
