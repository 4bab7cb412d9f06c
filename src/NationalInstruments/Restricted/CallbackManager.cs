using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using NationalInstruments;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Represents a stateful class that manages asynchronous operations and provides convenient routines for marshalling method calls and event invocations from a background thread to a thread that has synchronization support, such as a UI thread.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	public class CallbackManager : ISupportSynchronizationContext, IDisposable
	{
		/// <summary>
		/// This one constant has two jobs. The default constructor passes it as disposeEvents, so
		/// the manager owns the list it creates. Dispose() passes it as the disposing flag.
		/// </summary>
		private const bool dispose = true;
		private EventHandlerList events;
		private readonly bool disposeEvents;
		private bool disposed;
		private readonly MultiKeyDictionary<object, Delegate, EventSynchronization> eventDictionary;
		private bool synchronizeCallbacks;

		/// <summary>
		/// Initializes a new instance of the <see cref="CallbackManager"/> class.
		/// </summary>
		public CallbackManager()
			: this(new EventHandlerList(), dispose)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CallbackManager"/> class specifying a container to use to provide scoping to the event keys of the new instance. Note that the container will not be disposed when this instance is disposed.
		/// </summary>
		/// <param name="events">
		/// The event container to scope the event keys used by this instance.
		/// </param>
		public CallbackManager(EventHandlerList events)
			: this(events, false)
		{
		}

		/// <summary>
		/// The events list must not be null. disposeEvents is true only for the list built by the
		/// default constructor, so a list supplied by the caller is never disposed here.
		/// </summary>
		private CallbackManager(EventHandlerList events, bool disposeEvents)
		{
			if (events == null) throw ExceptionBuilderBase.ArgumentNull("events");

			this.events = events;
			this.disposeEvents = disposeEvents;

			this.eventDictionary = new MultiKeyDictionary<object, Delegate, EventSynchronization>();
			this.synchronizeCallbacks = true;
		}

		#region IDisposable
		/// <summary>
		/// The disposed flag is set before the list is released. Dispatchers check IsDisposed when
		/// a handler actually runs, so any handler still queued on the thread pool or posted to a
		/// context is skipped from this point on.
		/// </summary>
		public void Dispose()
		{
			this.disposed = true;
			this.Dispose(dispose);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only an owned list is disposed and set to null. After that, adding, removing and
			// raising all become no-ops through their null checks, and a second Dispose does
			// nothing. A caller-supplied list stays assigned.
			if (disposing && this.disposeEvents && null != this.events)
			{
				this.events.Dispose();
				this.events = null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has been disposed.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if this instance is disposed; otherwise, <see langword="false"/>.
		/// </value>
		public bool IsDisposed
		{
			get
			{
				return this.disposed;
			}
		}

		[Obsolete("Use IsDisposed to achieve the same functionality.")]
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsDiposed
		{
			get { return IsDisposed; }
		}
		#endregion

		#region ISupportSynchronizationContext Members
		/// <summary>
		/// Gets or sets a value indicating whether to use the <see cref="SynchronizationContext"/> of each callback to synchronize callback invocations.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to synchronize callbacks; otherwise, <see langword="false"/>.
		/// </value>
		public bool SynchronizeCallbacks
		{
			get
			{
				return this.synchronizeCallbacks;
			}

			set
			{
				this.synchronizeCallbacks = value;
			}
		}
		#endregion

		/// <summary>
		/// The key is the event key plus the delegate. Delegate equality compares target and
		/// method, so two delegates built for the same method and target share one entry. The
		/// context is taken from the subscribing thread. AsyncOperationManager falls back to a
		/// plain SynchronizationContext when that thread has none.
		/// </summary>
		public void AddEventHandler(object eventKey, Delegate value)
		{
			if (events != null)
			{
				events.AddHandler(eventKey, value);

				// A repeat subscription only raises the reference count. The context captured on
				// the first subscription is kept, even if this call comes from another thread.
				if (eventDictionary.ContainsKey(eventKey, value))
				{
					eventDictionary[eventKey, value].AddReference();
				}
				else
				{
					SynchronizationContext context = AsyncOperationManager.SynchronizationContext;
					EventSynchronization eventSynch = new EventSynchronization(context);
					eventDictionary.Add(eventKey, value, eventSynch);
				}
			}
		}

		/// <summary>
		/// The list drops one occurrence of the delegate. The context entry survives until every
		/// subscription of that delegate is removed. Removing a delegate that was never added
		/// leaves the dictionary unchanged.
		/// </summary>
		public void RemoveEventHandler(object eventKey, Delegate value)
		{
			if (null != events)
			{
				events.RemoveHandler(eventKey, value);

				if (eventDictionary.ContainsKey(eventKey, value))
				{
					EventSynchronization eventSynch = eventDictionary[eventKey, value];
					eventSynch.RemoveReference();

					if (!eventSynch.IsReferenced)
						eventDictionary.Remove(eventKey, value);
				}
			}
		}

		/// <summary>
		/// This counts entries in the invocation list, so a delegate added twice counts as 2. It
		/// returns 0 for an unknown key, and after an owned list has been disposed.
		/// </summary>
		public int GetHandlerCount(object eventKey)
		{
			int handlerCount = 0;

			if (null != events)
			{
				MulticastDelegate handlers = events[eventKey] as MulticastDelegate;

				if (handlers != null)
				{
					Delegate[] invocationList = handlers.GetInvocationList();
					handlerCount = invocationList.Length;
				}
			}

			return handlerCount;
		}

		/// <summary>
		/// With an operation context, Send blocks the caller until the callback has run on that
		/// context. With no operation, or an operation without a context, the callback runs inline
		/// on the calling thread.
		/// </summary>
		public static void InvokeAsyncCallback(AsyncOperation operation, AsyncCallback callback, IAsyncResult result)
		{
			if (callback == null)
				throw ExceptionBuilderBase.ArgumentNull("callback");

			SynchronizationContext context = GetContext(operation);

			if (context != null)
			{
				// context is SynchronizationContext
				context.Send(delegate { InvokeAsyncCallback(callback, result); }, null);
			}
			else
			{
				// no context, just invoke the callback
				InvokeAsyncCallback(callback, result);
			}
		}

		/// <summary>
		/// The caller never waits. Post queues the callback on the context; without a context it
		/// goes to the thread pool.
		/// </summary>
		public static void InvokeAsyncCallbackAsync(AsyncOperation operation, AsyncCallback callback, IAsyncResult result)
		{
			if (callback == null)
				throw ExceptionBuilderBase.ArgumentNull("callback");

			SynchronizationContext context = GetContext(operation);

			if (context != null)
			{
				// context is SynchronizationContext
				context.Post(delegate { InvokeAsyncCallback(callback, result); }, null);
			}
			else
			{
				// no context, just invoke the callback
				ThreadPool.QueueUserWorkItem(delegate { InvokeAsyncCallback(callback, result); });
			}
		}

		/// <summary>
		/// Each member of the invocation list runs on its own and its exceptions are swallowed. A
		/// failing member does not stop the rest, and nothing reaches the raiser or the pool
		/// thread.
		/// </summary>
		private static void InvokeAsyncCallback(AsyncCallback callback, IAsyncResult result)
		{
			if (callback == null)
				throw ExceptionBuilderBase.ArgumentNull("callback");

			foreach (AsyncCallback handler in Enumerate<AsyncCallback>(callback))
			{
				try
				{
					handler(result);
				}
				catch
				{
				}
			}
		}

		public static void RaiseGenericEvent<TEventArgs>(AsyncOperation operation, EventSynchronizationCallback<TEventArgs> callback, TEventArgs e)
			where TEventArgs : EventArgs
		{
			SynchronizationContext context = GetContext(operation);

			if (context != null)
			{
				// context is SynchronizationContext
				context.Send(delegate { RaiseEvent<TEventArgs>(callback, e); }, null);
			}
			else
			{
				// no context, just invoke the callback
				RaiseEvent<TEventArgs>(callback, e);
			}
		}

		public static void RaiseGenericEventAsync<TEventArgs>(AsyncOperation operation, EventSynchronizationCallback<TEventArgs> callback, TEventArgs e)
			where TEventArgs : EventArgs
		{
			SynchronizationContext context = GetContext(operation);

			if (context != null)
			{
				// context is SynchronizationContext
				context.Post(delegate { RaiseEvent<TEventArgs>(callback, e); }, null);
			}
			else
			{
				// no context, just invoke the callback
				ThreadPool.QueueUserWorkItem(delegate { RaiseEvent<TEventArgs>(callback, e); });
			}
		}

		private static void RaiseEvent<TEventArgs>(EventSynchronizationCallback<TEventArgs> callback, TEventArgs e)
			where TEventArgs : EventArgs
		{
			if (callback == null)
				throw ExceptionBuilderBase.ArgumentNull("callback");

			foreach (EventSynchronizationCallback<TEventArgs> handler in Enumerate<EventSynchronizationCallback<TEventArgs>>(callback))
			{
				try
				{
					handler(e);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// This ignores captured contexts and SynchronizeCallbacks. The whole multicast delegate is
		/// passed to one DynamicInvoke on the calling thread, so an exception in one handler ends
		/// the call before the later handlers run. That exception is swallowed.
		/// </summary>
		public void RaiseEventDirect(object eventKey, object sender, EventArgs e)
		{
			if (null != events)
			{
				Delegate callbacks = events[eventKey];

				if (callbacks != null)
					CallbackDispatcher.CreateSynchronousDispatcher(this).Invoke(callbacks, sender, e);
			}
		}

		/// <summary>
		/// Nothing is raised unless the stored delegate is exactly EventHandler&lt;TEventArgs&gt;.
		/// </summary>
		public void RaiseGenericEventDirect<TEventArgs>(object eventKey, object sender, TEventArgs e)
			where TEventArgs : EventArgs
		{
			if (null != events)
			{
				EventHandler<TEventArgs> callbacks = events[eventKey] as EventHandler<TEventArgs>;

				if (callbacks != null)
					CallbackDispatcher.CreateSynchronousDispatcher(this).Invoke<TEventArgs>(callbacks, sender, e);
			}
		}

		/// <summary>
		/// This blocks until every handler has run. Each handler runs inline or through Send on its
		/// own context.
		/// </summary>
		public void RaiseEvent(object eventKey, object sender, EventArgs e)
		{
			this.RaiseGenericEvent(CallbackDispatcher.CreateSynchronousDispatcher(this), eventKey, sender, e);
		}

		/// <summary>
		/// This can return before any handler has run.
		/// </summary>
		public void RaiseEventAsync(object eventKey, object sender, EventArgs e)
		{
			this.RaiseGenericEvent(CallbackDispatcher.CreateAsynchronousDispatcher(this), eventKey, sender, e);
		}

		/// <summary>
		/// Handlers are dispatched one at a time, so each goes to the context captured when it
		/// subscribed. A handler with no entry, for example one added straight to a shared list,
		/// gets a null context and falls back to the dispatcher's default.
		/// </summary>
		private void RaiseGenericEvent(CallbackDispatcher dispatcher, object eventKey, object sender, EventArgs e)
		{
			if (null == dispatcher)
				throw ExceptionBuilderBase.ArgumentNull("dispatcher");

			foreach (Delegate handler in this.Enumerate<Delegate>(eventKey))
			{
				if (this.SynchronizeCallbacks)
				{
					SynchronizationContext context = null;

					if (eventDictionary.ContainsKey(eventKey, handler))
						context = eventDictionary[eventKey, handler].Context;

					dispatcher.InvokeWithContext(handler, sender, e, context, null);
				}
				else
				{
					dispatcher.Invoke(handler, sender, e);
				}
			}
		}

		public void RaiseGenericEvent<TEventArgs>(object eventKey, object sender, TEventArgs e)
			where TEventArgs : EventArgs
		{
			this.RaiseGenericEvent<TEventArgs>(CallbackDispatcher.CreateSynchronousDispatcher(this), eventKey, sender, e);
		}

		public void RaiseGenericEventAsync<TEventArgs>(object eventKey, object sender, TEventArgs e)
			where TEventArgs : EventArgs
		{
			this.RaiseGenericEvent<TEventArgs>(CallbackDispatcher.CreateAsynchronousDispatcher(this), eventKey, sender, e);
		}

		private void RaiseGenericEvent<TEventArgs>(CallbackDispatcher dispatcher, object eventKey, object sender, TEventArgs e)
			where TEventArgs : EventArgs
		{
			if (null == dispatcher)
				throw ExceptionBuilderBase.ArgumentNull("dispatcher");

			// Entries that are not EventHandler<TEventArgs> are skipped without error.
			foreach (EventHandler<TEventArgs> handler in this.Enumerate<EventHandler<TEventArgs>>(eventKey))
			{
				if (this.SynchronizeCallbacks)
				{
					SynchronizationContext context = null;

					if (eventDictionary.ContainsKey(eventKey, handler))
						context = eventDictionary[eventKey, handler].Context;

					dispatcher.InvokeWithContext<TEventArgs>(handler, sender, e, context, null);
				}
				else
				{
					dispatcher.Invoke<TEventArgs>(handler, sender, e);
				}
			}
		}

		#region Private Utility Methods
		/// <summary>
		/// The list is read once per raise. Delegates are immutable, so subscribing or
		/// unsubscribing during a raise affects only later raises.
		/// </summary>
		private IEnumerable<TDelegate> Enumerate<TDelegate>(object eventKey)
			where TDelegate : class
		{
			MulticastDelegate callbacks = null;

			if (null != events)
				callbacks = events[eventKey] as MulticastDelegate;

			return Enumerate<TDelegate>(callbacks);
		}

		/// <summary>
		/// A null delegate yields nothing. Members that are not of type TDelegate are skipped.
		/// </summary>
		private static IEnumerable<TDelegate> Enumerate<TDelegate>(MulticastDelegate callbacks)
			where TDelegate : class
		{
			if (callbacks != null)
			{
				foreach (Delegate callback in callbacks.GetInvocationList())
				{
					TDelegate handler = callback as TDelegate;

					if (handler != null)
						yield return handler;
				}
			}

			yield break;
		}

		/// <summary>
		/// A null result means no marshalling: the work runs inline or on the thread pool.
		/// </summary>
		private static SynchronizationContext GetContext(AsyncOperation operation)
		{
			SynchronizationContext context = null;

			if (operation != null)
				context = operation.SynchronizationContext;

			return context;
		}
		#endregion

		#region Private Nested Types
		/// <summary>
		/// The constructor is private, so only the nested dispatchers can derive from this class. A
		/// new dispatcher is created for each raise.
		/// </summary>
		private abstract class CallbackDispatcher
		{
			private readonly CallbackManager manager;

			public abstract void Invoke(Delegate handler, object sender, EventArgs e);

			public abstract void Invoke<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs e)
				where TEventArgs : EventArgs;

			public abstract void InvokeWithContext(Delegate handler, object sender, EventArgs e, SynchronizationContext context, object state);

			public abstract void InvokeWithContext<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs e, SynchronizationContext context, object state)
				where TEventArgs : EventArgs;

			public static CallbackDispatcher CreateSynchronousDispatcher(CallbackManager manager)
			{
				return new SynchronousCallbackDispatcher(manager);
			}

			public static CallbackDispatcher CreateAsynchronousDispatcher(CallbackManager manager)
			{
				return new AsynchronousCallbackDispatcher(manager);
			}

			/// <summary>
			/// Initializes a new instance of the dispatcher for the specified manager.
			/// </summary>
			/// <param name="manager">
			/// The <see cref="CallbackManager"/> whose callbacks are executed by this instance.
			/// </param>
			private CallbackDispatcher(CallbackManager manager)
			{
				if (manager == null)
					throw ExceptionBuilderBase.ArgumentNull("manager");

				this.manager = manager;
			}

			private CallbackManager Manager
			{
				get { return manager; }
			}

			#region Private Invocation Utility Methods
			/// <summary>
			/// IsDisposed is checked when the handler runs, not when it is queued. All exceptions
			/// are swallowed, including a TargetInvocationException from the handler and an
			/// argument mismatch from DynamicInvoke when the handler's signature does not take
			/// (sender, e).
			/// </summary>
			private void InvokeCore(Delegate handler, object sender, EventArgs e)
			{
				if (handler == null)
					throw ExceptionBuilderBase.ArgumentNull("handler");

				try
				{
					if (!Manager.IsDisposed)
					{
						handler.DynamicInvoke(sender, e);
					}
				}
				catch
				{
				}
			}

			/// <summary>
			/// A direct typed call; reflection is not needed.
			/// </summary>
			private void InvokeCore<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs e)
				where TEventArgs : EventArgs
			{
				if (handler == null)
					throw ExceptionBuilderBase.ArgumentNull("handler");

				try
				{
					if (!Manager.IsDisposed)
					{
						handler(sender, e);
					}
				}
				catch
				{
				}
			}
			#endregion

			#region Nested SynchronousCallbackDispatcher
			/// <summary>
			/// Represents a dispatcher that can synchronously invoke the callback methods of a <see cref="CallbackManager"/> instance.
			/// </summary>
			private class SynchronousCallbackDispatcher : CallbackDispatcher
			{
				/// <summary>
				/// <para>Initializes a new instance of the <strong>SynchronousCallbackDispatcher</strong> class specifying the <see cref="CallbackManager"/> to manage the callbacks executed by this instance.</para>
				/// </summary>
				/// <param name="manager">
				/// <para>The <see cref="CallbackManager"/>.</para>
				/// </param>
				public SynchronousCallbackDispatcher(CallbackManager manager)
					: base(manager)
				{
				}

				/// <summary>
				/// <para>Invokes the specified callback with the specified sender and event data.</para>
				/// </summary>
				/// <param name="handler">
				/// <para>A <see cref="EventHandler"/>.</para>
				/// </param>
				/// <param name="sender">
				/// <para>The value of the <paramref name="sender"/> argument to the callback.</para>
				/// </param>
				public override void Invoke(Delegate handler, object sender, EventArgs e)
				{
					this.InvokeCore(handler, sender, e);
				}

				/// <summary>
				/// <para>Invokes the specified callback with the specified sender and event data.</para>
				/// </summary>
				/// <param name="handler">
				/// <para>A strongly-typed <see cref="EventHandler{TEventArgs}"/>.</para>
				/// </param>
				/// <param name="sender">
				/// <para>The value of the <paramref name="sender"/> argument to the callback.</para>
				/// </param>
				/// <param name="e">
				/// <para>The value of the <paramref name="e"/> argument to the callback.</para>
				/// </param>
				public override void Invoke<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs e)
				{
					this.InvokeCore<TEventArgs>(handler, sender, e);
				}

				/// <summary>
				/// <para>Invokes the specified callback with the specified sender and event data.</para>
				/// </summary>
				/// <param name="handler">
				/// <para>A <see cref="EventHandler"/>.</para>
				/// </param>
				/// <param name="sender">
				/// <para>The value of the <paramref name="sender"/> argument to the callback.</para>
				/// </param>
				/// <param name="e">
				/// <para>The value of the <paramref name="e"/> argument to the callback.</para>
				/// </param>
				public override void InvokeWithContext(Delegate handler, object sender, EventArgs e, SynchronizationContext context, object state)
				{
					// Send blocks until the handler has finished on that context. A null context
					// runs the handler inline.
					if (context != null)
					{
						context.Send(delegate { InvokeCore(handler, sender, e); }, state);
					}
					else
					{
						Invoke(handler, sender, e);
					}
				}

				/// <summary>
				/// <para>Invokes the specified callback with the specified sender and event data.</para>
				/// </summary>
				/// <param name="handler">
				/// <para>A strongly-typed <see cref="EventHandler{TEventArgs}"/>.</para>
				/// </param>
				/// <param name="sender">
				/// <para>The value of the <paramref name="sender"/> argument to the callback.</para>
				/// </param>
				/// <param name="e">
				/// <para>The value of the <paramref name="e"/> argument to the callback.</para>
				/// </param>
				public override void InvokeWithContext<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs e, SynchronizationContext context, object state)
				{
					if (context != null)
					{
						context.Send(delegate { InvokeCore<TEventArgs>(handler, sender, e); }, state);
					}
					else
					{
						Invoke<TEventArgs>(handler, sender, e);
					}
				}
			}
			#endregion

			#region Nested AsynchronousCallbackDispatcher
			/// <summary>
			/// Represents a dispatcher that can asynchronously invoke the callback methods of a <see cref="CallbackManager"/> instance.
			/// </summary>
			private class AsynchronousCallbackDispatcher : CallbackDispatcher
			{
				/// <summary>
				/// <para>Initializes a new instance of the <strong>AsynchronousCallbackDispatcher</strong> class specifying the <see cref="CallbackManager"/> to manage the callbacks executed by this instance.</para>
				/// </summary>
				/// <param name="manager">
				/// <para>The <see cref="CallbackManager"/>.</para>
				/// </param>
				public AsynchronousCallbackDispatcher(CallbackManager manager)
					: base(manager)
				{
				}

				/// <summary>
				/// <para>Invokes the specified callback with the specified sender and event data.</para>
				/// </summary>
				/// <param name="handler">
				/// <para>A <see cref="EventHandler"/>.</para>
				/// </param>
				/// <param name="sender">
				/// <para>The value of the <paramref name="sender"/> argument to the callback.</para>
				/// </param>
				/// <param name="e">
				/// <para>The value of the <paramref name="e"/> argument to the callback.</para>
				/// </param>
				public override void Invoke(Delegate handler, object sender, EventArgs e)
				{
					if (handler == null)
						throw ExceptionBuilderBase.ArgumentNull("handler");

					// Handlers raised together may run in any order and at the same time on
					// different pool threads.
					ThreadPool.QueueUserWorkItem(delegate { InvokeCore(handler, sender, e); });
				}

				/// <summary>
				/// <para>Invokes the specified callback with the specified sender and event data.</para>
				/// </summary>
				/// <param name="handler">
				/// <para>A strongly-typed <see cref="EventHandler{TEventArgs}"/>.</para>
				/// </param>
				/// <param name="sender">
				/// <para>The value of the <paramref name="sender"/> argument to the callback.</para>
				/// </param>
				/// <param name="e">
				/// <para>The value of the <paramref name="e"/> argument to the callback.</para>
				/// </param>
				public override void Invoke<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs e)
				{
					if (handler == null)
						throw ExceptionBuilderBase.ArgumentNull("handler");

					ThreadPool.QueueUserWorkItem(delegate { InvokeCore<TEventArgs>(handler, sender, e); });
				}

				/// <summary>
				/// <para>Invokes the specified callback with the specified sender and event data.</para>
				/// </summary>
				/// <param name="handler">
				/// <para>A <see cref="EventHandler"/>.</para>
				/// </param>
				/// <param name="sender">
				/// <para>The value of the <paramref name="sender"/> argument to the callback.</para>
				/// </param>
				/// <param name="e">
				/// <para>The value of the <paramref name="e"/> argument to the callback.</para>
				/// </param>
				public override void InvokeWithContext(Delegate handler, object sender, EventArgs e, SynchronizationContext context, object state)
				{
					if (handler == null)
						throw ExceptionBuilderBase.ArgumentNull("handler");

					if (context != null)
					{
						// Post returns at once. Handlers run in whatever order the context
						// imposes.
						context.Post(delegate { InvokeCore(handler, sender, e); }, state);
					}
					else
					{
						Invoke(handler, sender, e);
					}
				}

				/// <summary>
				/// <para>Invokes the specified callback with the specified sender and event data.</para>
				/// </summary>
				/// <param name="handler">
				/// <para>A strongly-typed <see cref="EventHandler{TEventArgs}"/>.</para>
				/// </param>
				/// <param name="sender">
				/// <para>The value of the <paramref name="sender"/> argument to the callback.</para>
				/// </param>
				/// <param name="e">
				/// <para>The value of the <paramref name="e"/> argument to the callback.</para>
				/// </param>
				public override void InvokeWithContext<TEventArgs>(EventHandler<TEventArgs> handler, object sender, TEventArgs e, SynchronizationContext context, object state)
				{
					if (handler == null)
						throw ExceptionBuilderBase.ArgumentNull("handler");

					if (context != null)
					{
						context.Post(delegate { InvokeCore<TEventArgs>(handler, sender, e); }, state);
					}
					else
					{
						Invoke<TEventArgs>(handler, sender, e);
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Holds the synchronization context for a given event.
		/// </summary>
		private class EventSynchronization
		{
			/// <summary>
			/// The entry is created by the first subscription, which counts as one reference.
			/// </summary>
			private const int initialCount = 1;

			private readonly SynchronizationContext context;

			int referenceCount;

			/// <summary>
			/// Initializes a new instance of the <see cref="EventSynchronization"/> class.
			/// </summary>
			/// <param name="context">
			/// The synchronization context.
			/// </param>
			public EventSynchronization(SynchronizationContext context)
			{
				// A context is required. AddEventHandler always passes the one from
				// AsyncOperationManager.
				if (context == null)
					throw ExceptionBuilderBase.ArgumentNull("context");

				this.context = context;
				this.referenceCount = initialCount;
			}

			/// <summary>
			/// Gets the synchronization context.
			/// </summary>
			public SynchronizationContext Context
			{
				get
				{
					return context;
				}
			}

			/// <summary>
			/// Gets a value indicating whether the event is referenced.
			/// </summary>
			public bool IsReferenced
			{
				get
				{
					return (referenceCount > 0);
				}
			}

			/// <summary>
			/// Adds a reference to the event.
			/// </summary>
			public void AddReference()
			{
				referenceCount++;
			}

			/// <summary>
			/// Removes a reference from the event.
			/// </summary>
			public void RemoveReference()
			{
				// The count stops at zero, so extra removals have no effect.
				if (referenceCount != 0)
					referenceCount--;
			}
		}
		#endregion
	}
}
