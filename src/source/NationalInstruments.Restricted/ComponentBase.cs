using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Reflection;
using NationalInstruments.Restricted;

namespace NationalInstruments
{
    /// <summary>
    /// Provides a base class for component objects that support asynchronous events.
    /// </summary>
    /// <remarks>
    /// This class is public so that custom objects can be built that also
    /// support asynchronous event callbacks.
    /// </remarks>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "The class does use proper dispose pattern with its base class.")]
    [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "This field is either registered with the container of this (which will dispose it) OR is set to null.")]
    public abstract class ComponentBase :
        Component,
        ISupportSynchronizationContext,
        ISynchronizeCallbacks,
        IServiceProvider
    {
        #region Public Properties

        /// <summary>
        /// True if the object has been disposed, false otherwise.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        /// <summary>
        /// Gets or sets whether or not the object synchronizes callbacks
        /// on the thread other than its own worker thread.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SynchronizeCallbacks
        {
            get
            {
                ThrowExceptionIfDisposed();
                return _callbackManager.SynchronizeCallbacks;
            }
            set
            {
                ThrowExceptionIfDisposed();
                _callbackManager.SynchronizeCallbacks = value;
            }
        }

        /// <summary>
        /// Obsolete. Please use <see cref="SynchronizeCallbacks"/> instead.
        /// </summary>
        [Browsable(false)]
        [Obsolete("Use SynchronizeCallbacks to specify that the object marshals callbacks across threads appropriately.")]
        [DefaultValue(null)]
        public virtual ISynchronizeInvoke SynchronizingObject
        {
            get
            {
                lock (this)
                {
                    ThrowExceptionIfDisposed();
                    return _synchronizingObject;
                }
            }
            set
            {
                lock (this)
                {
                    ThrowExceptionIfDisposed();
                    if (!Object.ReferenceEquals(_synchronizingObject, value))
                    {
                        _synchronizingObject = value;
                        OnSynchronizingObjectChanged(EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the object that contains data about the component.
        /// </summary>
        /// <value>The object that contains data about the control. The default is <see langword="null"/>.</value>
        /// <remarks>Use the <see cref="Tag"/> property to store an associated object with the component.
        /// For example, in a loop, you can assign values to multiple controls and have easy access to that
        /// data later when processing events for those controls.
        /// <para><b>Notes to Inheritors:</b> When overriding the <see cref="Tag"/> property in a derived
        /// class, use the following syntax to ensure the Tag property works correctly at design time.</para>
        /// <para>
        /// <b>C#</b>
        /// </para>
        /// <code>
        /// [TypeConverter(typeof(StringConverter)), Bindable(true)]
        /// public override Object Tag
        /// {
        ///     get
        ///     {...}
        ///     set
        ///     {...}
        /// }
        /// </code>
        /// <para>
        /// <b>Visual Basic .NET</b>
        /// </para>
        /// <code>
        /// &lt;Bindable(True), TypeConverter(GetType(StringConverter))&gt; _
        /// Public Overrides Property Tag()
        ///     Get
        ///         '...
        ///     End Get
        ///     Set(ByVal Value)
        ///         '...
        ///     End Set
        /// End Property
        /// </code>
        /// </remarks>
        [TypeConverter(typeof(StringConverter))]
        [Bindable(true)]
        [Category("Data")]
        [Description("The object that contains data about the component.")]
        public virtual object Tag
        {
            get
            {
                ThrowExceptionIfDisposed();
                return _tag;
            }
            set
            {
                ThrowExceptionIfDisposed();
                _tag = value;
            }
        }

        bool ShouldSerializeTag()
        {
            return null != Tag;
        }
        void ResetTag()
        {
            Tag = null;
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// True if the object has been disposed, false otherwise.
        /// </summary>
        bool _isDisposed;

        /// <summary>
        /// Stores the synchronization context in which the object's events are raised.
        /// </summary>
        ISynchronizeInvoke _synchronizingObject = null;

        /// <summary>
        /// Stores the user data associated with the object.
        /// </summary>
        object _tag = null;

        /// <summary>
        /// Determines if object is being disposed by the designer.
        /// </summary>
        bool _disposingOnDesigner = false;

        /// <summary>
        /// Object encapsulating global Invoke logic
        /// </summary>
        CallbackManager _callbackManager;

        #endregion

        #region Public Events

        /// <summary>
        /// An event that is raised after the <see cref="SynchronizingObject"/> property
        /// has been changed.
        /// </summary>
        [Browsable(false)]
        public event EventHandler SynchronizingObjectChanged
        {
            add
            {
                lock (this)
                {
                    ThrowExceptionIfDisposed();
                    Events.AddHandler(synchronizingObjectChangedEventKey, value);
                }
            }
            remove
            {
                lock (this)
                {
                    Events.RemoveHandler(synchronizingObjectChangedEventKey, value);
                }
            }
        }

        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Constructs an instance of the <see cref="ComponentBase"/> class.
        /// </summary>
        /// <remarks>
        /// <b>Notes to Inheritors:</b> When you inherit from this class and
        /// override the <see cref="Dispose(bool)"/> method, remember to call
        /// <see cref="Dispose(bool)"/> on the base class.
        /// </remarks>
        protected ComponentBase()
        {
            _isDisposed = false;
            _synchronizingObject = null;
            _tag = null;
            _disposingOnDesigner = false;
            _callbackManager = new CallbackManager(Events);
            _callbackManager.SynchronizeCallbacks = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Disposes the <see cref="ComponentBase"/> object. After this method
        /// has been called, the object may no longer be used.
        /// </summary>
        /// <param name="disposing">
        /// True if this method is being called from a Dispose method, false
        /// if it is being called from a finalizer.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (this)
                {
                    // Determine if the object is being disposed by the designer.
                    if (null != Site)
                        _disposingOnDesigner = true;

                    if (_callbackManager != null)
                    {
                        _callbackManager.Dispose();
                        _callbackManager = null;
                    }

                    _isDisposed = true;
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Raises an exception if the object has been disposed.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "This method has been left in place for backwards compatibility.")]
        [Obsolete("Use the ThrowExceptionIfDisposed method to achieve the same functionality.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void RaiseExceptionIfDisposed()
        {
            ThrowExceptionIfDisposed();
        }

        /// <summary>
        /// Throws an <see cref="ObjectDisposedException"/> if the object
        /// has been disposed.
        /// </summary>
        /// <exception cref="ObjectDisposedException">
        /// The object has been disposed.
        /// </exception>
        protected void ThrowExceptionIfDisposed()
        {
            if (!_disposingOnDesigner && !DesignMode && IsDisposed)
                throw ExceptionBuilderBase.ObjectDisposed(this);
        }

        /// <summary>
        /// Adds an event handler for the given event key.
        /// </summary>
        /// <param name="eventKey">
        /// A key that an event can use to determine its corresponding
        /// event field.  The key is typically passed by the derived class
        /// to the base class, and is used to determine whether an event is
        /// synchronized using the <see cref="SynchronizingObject"/>.
        /// </param>
        /// <param name="handler">
        /// The event handler to register for the given event key.
        /// </param>
        protected void AddEventHandler(object eventKey, Delegate handler)
        {
            ThrowExceptionIfDisposed();
            _callbackManager.AddEventHandler(eventKey, handler);
        }

        /// <summary>
        /// Removes an event handler for the given event key.
        /// </summary>
        /// <param name="eventKey">
        /// A key that an event can use to determine its corresponding
        /// event field.  The key is typically passed by the derived class
        /// to the base class, and is used to determine whether an event is
        /// synchronized using the <see cref="SynchronizingObject"/>.
        /// </param>
        /// <param name="handler">
        /// The event handler to remove for the given event key.
        /// </param>
        /// <remarks>
        /// It is safe to call this function if the object has been disposed.
        /// </remarks>
        protected void RemoveEventHandler(object eventKey, Delegate handler)
        {
            if (_callbackManager != null)
                _callbackManager.RemoveEventHandler(eventKey, handler);
        }

        /// <summary>
        /// Raises an event with an <see cref="System.EventHandler"/> prototype.
        /// using the behavior specified by <see cref="SynchronizeCallbacks"/>.
        /// </summary>
        /// <param name="eventKey">
        /// A key that an event can use to determine its corresponding
        /// event field.  The key is typically passed by the derived class
        /// to the base class, and is used to determine whether an event is
        /// synchronized using the <see cref="SynchronizingObject"/>.
        /// </param>
        /// <param name="e">
        /// The event arguments to pass to the event.
        /// </param>
        protected void RaiseEvent(object eventKey, EventArgs e)
        {
            if (_callbackManager != null)
                _callbackManager.RaiseEvent(eventKey, this, e);
        }

        /// <summary>
        /// Raises an event with an <see cref="System.EventHandler"/> prototype
        /// directly, ignoring the behavior specified by <see cref="SynchronizeCallbacks"/>.
        /// </summary>
        /// <param name="eventKey">
        /// A key that an event can use to determine its corresponding
        /// event field.  The key is typically passed by the derived class
        /// to the base class, and is used to determine whether an event is
        /// synchronized using the <see cref="SynchronizingObject"/>.
        /// </param>
        /// <param name="e">
        /// The event arguments to pass to the event.
        /// </param>
        protected void RaiseEventDirect(object eventKey, EventArgs e)
        {
            if (_callbackManager != null)
                _callbackManager.RaiseEventDirect(eventKey, this, e);
        }

        /// <summary>
        /// Raises an event with an <see cref="System.EventHandler"/> prototype asynchronously,
        /// ignoring the behavior specified by <see cref="SynchronizeCallbacks"/>.
        /// </summary>
        protected void RaiseEventAsync(object eventKey, EventArgs e)
        {
            if (_callbackManager != null)
                _callbackManager.RaiseEventAsync(eventKey, this, e);
        }

        /// <summary>
        /// Raises an event with an <see cref="EventHandler{TEventArgs}"/> prototype
        /// directly, ignoring the behavior specified by <see cref="SynchronizeCallbacks"/>.
        /// </summary>
        /// <param name="eventKey">
        /// A key that an event can use to determine its corresponding
        /// event field.  The key is typically passed by the derived class
        /// to the base class, and is used to determine whether an event is
        /// synchronized using the <see cref="SynchronizingObject"/>.
        /// </param>
        /// <param name="e">
        /// The event arguments to pass to the event.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "The generic type is determined by the type of the parameter argument.")]
        protected void RaiseGenericEventDirect<TEventArgs>(object eventKey, TEventArgs e) where TEventArgs : EventArgs
        {
            if (_callbackManager != null)
                _callbackManager.RaiseGenericEventDirect(eventKey, this, e);
        }

        /// <summary>
        /// Raises an event with an <see cref="System.EventHandler"/> prototype.
        /// using the behavior specified by <see cref="SynchronizeCallbacks"/>.
        /// </summary>
        /// <param name="eventKey">
        /// A key that an event can use to determine its corresponding
        /// event field.  The key is typically passed by the derived class
        /// to the base class, and is used to determine whether an event is
        /// synchronized using the <see cref="SynchronizingObject"/>.
        /// </param>
        /// <param name="e">
        /// The event arguments to pass to the event.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "The generic type is determined by the type of the parameter argument.")]
        protected void RaiseGenericEvent<TEventArgs>(object eventKey, TEventArgs e) where TEventArgs : EventArgs
        {
            if (_callbackManager != null)
                _callbackManager.RaiseGenericEvent(eventKey, this, e);
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "The generic type is determined by the type of the parameter argument.")]
        protected void RaiseGenericEvent<TEventArgs>(AsyncOperation operation, EventSynchronizationCallback<TEventArgs> callback, TEventArgs e) where TEventArgs : EventArgs
        {
            CallbackManager.RaiseGenericEvent(operation, callback, e);
        }

        /// <summary>
        /// Raises an event with an <see cref="System.EventHandler"/> prototype
        /// asynchronously, ignoring the behavior specified by <see cref="SynchronizeCallbacks"/>.
        /// </summary>
        /// <param name="eventKey">
        /// A key that an event can use to determine its corresponding
        /// event field.  The key is typically passed by the derived class
        /// to the base class, and is used to determine whether an event is
        /// synchronized using the <see cref="SynchronizingObject"/>.
        /// </param>
        /// <param name="e">
        /// The event arguments to pass to the event.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "The generic type is determined by the type of the parameter argument.")]
        protected void RaiseGenericEventAsync<TEventArgs>(object eventKey, TEventArgs e) where TEventArgs : EventArgs
        {
            if (_callbackManager != null)
                _callbackManager.RaiseGenericEventAsync(eventKey, this, e);
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "The generic type is determined by the type of the parameter argument.")]
        protected void RaiseGenericEventAsync<TEventArgs>(AsyncOperation operation, EventSynchronizationCallback<TEventArgs> callback, TEventArgs e) where TEventArgs : EventArgs
        {
            CallbackManager.RaiseGenericEventAsync(operation, callback, e);
        }

        /// <summary>
        /// Calls the event handlers registered for the 
        /// <see cref="SynchronizingObjectChanged"/> event.
        /// </summary>
        /// <param name="e">
        /// The event arguments for the 
        /// <see cref="SynchronizingObjectChanged"/>.
        /// </param>
        protected virtual void OnSynchronizingObjectChanged(EventArgs e)
        {
            RaiseEvent(synchronizingObjectChangedEventKey, e);
        }

        #endregion

        #region Internal Implementation

        private static readonly object synchronizingObjectChangedEventKey = new object();

        #endregion

        #region IServiceProvider Members

        object IServiceProvider.GetService(Type serviceType)
        {
            return GetService(serviceType);
        }

        #region protected GetService override

        protected override object GetService(Type service)
        {
            object result = null;
            if ((!IsDisposed) && (service != null))
            {
                if (service.IsInstanceOfType(this))
                    result = this;
                else
                    result = base.GetService(service);
            }
            return result;
        }

        #endregion protected GetService override

        #endregion IServiceProvider Members
    }
}
