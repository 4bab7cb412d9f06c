/*
 * Holds the state of one asynchronous VISA read or write: its job handle, read buffer, buffer
 * GCHandle, event mechanism and callback, plus Count and Status, which other code sets when the
 * job ends. A new instance starts with IsCompleted equal to completedSynchronously, Count at -1
 * and Status at Success. When callbacks are synchronized, the captured AsyncOperation goes to
 * CallbackManager in RaiseCallback. Free releases the buffer handle.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

using NationalInstruments.Restricted;

namespace NationalInstruments.VisaNS.Internal
{
	/// <summary>
	/// Represents the status of an asynchronous operation in progress.
	/// </summary>
	internal class VisaAsyncResult : MarshalByRefObject, IAsyncResult
	{
		AsyncOperation _asyncOperation;
		object _state;
		bool _completedSynchronously;
		VisaJobHandle _job;
		bool _isRead;
		byte[] _readBuffer;
		EventMechanism _mechanism;
		AsyncCallback _callback;
		bool _isCompleted;
		int _count;
		VisaStatusCode _status;
		/// <summary>
		/// Handle to the buffer for this operation; Free releases it.
		/// </summary>
		GCHandle _bufferGCHandle;

		public VisaAsyncResult(bool synchronizeCallbacks, object state, bool completedSynchronously, VisaJobHandle job, bool isRead, byte[] readBuffer, EventMechanism mechanism, AsyncCallback callback, GCHandle bufferGCHandle)
			: this(state, completedSynchronously, job, isRead, readBuffer, mechanism, callback, bufferGCHandle)
		{
			// CreateOperation captures the caller's synchronization context; without this,
			// _asyncOperation stays null when it is passed to CallbackManager.
			if (synchronizeCallbacks)
				_asyncOperation = AsyncOperationManager.CreateOperation(state);
		}

		public VisaAsyncResult(object state, bool completedSynchronously, VisaJobHandle job, bool isRead, byte[] readBuffer, EventMechanism mechanism, AsyncCallback callback, GCHandle bufferGCHandle)
		{
			_state = state;
			_completedSynchronously = completedSynchronously;
			_job = job;
			_isRead = isRead;
			_readBuffer = readBuffer;
			_mechanism = mechanism;
			_callback = callback;
			_isCompleted = _completedSynchronously;
			// -1 means no byte count has been recorded yet.
			_count = -1;
			_status = VisaStatusCode.Success;
			_bufferGCHandle = bufferGCHandle;
		}

		public AsyncOperation AsyncOperation { get { return _asyncOperation; } }

		public object AsyncState { get { return _state; } }

		public WaitHandle AsyncWaitHandle { get { throw ExceptionBuilderBase.NotImplemented(); } }

		public bool CompletedSynchronously { get { return _completedSynchronously; } set { _completedSynchronously = value; } }

		public bool IsCompleted
		{
			get
			{
				// When notification goes through the Queue mechanism, this getter throws;
				// GetIsCompleted reads the same flag without the check.
				if (Mechanism == EventMechanism.Queue)
					throw ExceptionBuilder.IsCompletedNotSupported();

				return _isCompleted;
			}
			set { _isCompleted = value; }
		}

		public bool IsRead { get { return _isRead; } }

		public byte[] ReadBuffer { get { return _readBuffer; } }

		public EventMechanism Mechanism { get { return _mechanism; } }

		public VisaJobHandle Job { get { return _job; } set { _job = value; } }

		public int Count { get { return _count; } set { _count = value; } }

		public VisaStatusCode Status { get { return _status; } set { _status = value; } }

		public AsyncCallback Callback { get { return _callback; } }

		/// <summary>
		/// Call asynchronously the callback associated with this asynchronous operation.
		/// </summary>
		public void RaiseCallback()
		{
			if (null != _callback)
				CallbackManager.InvokeAsyncCallbackAsync(_asyncOperation, _callback, this);
		}

		/// <summary>
		/// Get the value of IsCompleted, avoiding the check for event mechanism Queue.
		/// </summary>
		public bool GetIsCompleted()
		{
			return _isCompleted;
		}

		/// <summary>
		/// Free stuff associated with this asynchronous operation.
		/// </summary>
		public void Free()
		{
			// Releases the handle only while it still has a target.
			if (null != _bufferGCHandle.Target)
				_bufferGCHandle.Free();
		}
	}
}
