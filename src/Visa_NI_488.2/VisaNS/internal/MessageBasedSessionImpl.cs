/*
 * Carries out a session's message-based VISA calls: attribute properties read and write through
 * the session's attribute implementation, and each synchronous call hands its VISA status to the
 * session's CheckStatusAndThrow. Asynchronous reads and writes pin their buffer, enable I/O
 * completion events for a handler (when a callback is given) or the queue (when it is not), start
 * the VISA job and record a VisaAsyncResult in _pending under its job. A completion reaches
 * Complete either through OnVisaEvent, subscribed in the constructor, or, in queue mode, through
 * End pulling events off the queue itself. Each begun operation is meant to be ended once: End
 * waits, removes the entry, frees the result and then throws on the stored status.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace NationalInstruments.VisaNS.Internal
{
	/// <summary>
	/// Implements the message-based operations of a session: attributes, synchronous and asynchronous I/O.
	/// </summary>
	internal class MessageBasedSessionImpl
	{
		public static readonly TriggerProtocol DefaultTriggerProtocol = TriggerProtocol.Default;

		private const int InitialDefaultBufferSize = 1024;
		/// <summary>
		/// Passed as the job id by the parameterless Terminate, where no asyncResult names a
		/// particular job.
		/// </summary>
		private const int AllJobs = 0;

		private Session _session;
		/// <summary>
		/// Kept here only, not as a VISA attribute; the DefaultBufferSize setter rejects zero and
		/// negative values.
		/// </summary>
		private int _defaultBufferSize = InitialDefaultBufferSize;

		// The asynchronous operations begun and not yet ended, by job.
		private Hashtable _pending = new Hashtable();
		/// <summary>
		/// Guards _pending and the results' completion flags, and is also the monitor that
		/// handler-mode End waits on and Complete pulses.
		/// </summary>
		private object _asyncSyncRoot = new object();
		/// <summary>
		/// These two flags make EnableIOCompletion enable each mechanism at most once for this
		/// object.
		/// </summary>
		private bool _queueEnabled;
		private bool _handlerEnabled;

		public MessageBasedSessionImpl(Session session)
		{
			_session = session;
			// This is how handler-mode completions reach Complete, whose flag End waits for.
			_session.EventImplObject.VisaEvent += new VisaGenericEventHandler(OnVisaEvent);
		}

		#region Attributes

		public bool ReadToFileAppends
		{
			get { return _session.AttributeImpl.GetAttributeBoolean(AttributeType.FileAppendEn); }
			set { _session.AttributeImpl.SetAttributeBoolean(AttributeType.FileAppendEn, value); }
		}

		public int DefaultBufferSize
		{
			get { return _defaultBufferSize; }
			set
			{
				if (value <= 0)
					throw ExceptionBuilder.SizeOutOfRange("value");
				_defaultBufferSize = value;
			}
		}

		public IOProtocol IOProtocol
		{
			// The attribute is held as a 16-bit value, so the enum round-trips through short.
			get { return (IOProtocol)_session.AttributeImpl.GetAttributeInt16(AttributeType.IOProt); }
			set { _session.AttributeImpl.SetAttributeInt16(AttributeType.IOProt, (short)value); }
		}

		public bool SendEndEnabled
		{
			get { return _session.AttributeImpl.GetAttributeBoolean(AttributeType.SendEndEn); }
			set { _session.AttributeImpl.SetAttributeBoolean(AttributeType.SendEndEn, value); }
		}

		public byte TerminationCharacter
		{
			get { return _session.AttributeImpl.GetAttributeByte(AttributeType.Termchar); }
			set { _session.AttributeImpl.SetAttributeByte(AttributeType.Termchar, value); }
		}

		public bool TerminationCharacterEnabled
		{
			get { return _session.AttributeImpl.GetAttributeBoolean(AttributeType.TermcharEn); }
			set { _session.AttributeImpl.SetAttributeBoolean(AttributeType.TermcharEn, value); }
		}

		#endregion

		#region Synchronous operations

		public void Clear()
		{
			_session.CheckStatusAndThrow(VisaDll.viClear(_session.Handle));
		}

		public StatusByteFlags ReadStatusByte()
		{
			short statusByte;
			_session.CheckStatusAndThrow(VisaDll.viReadSTB(_session.Handle, out statusByte));
			// The 16-bit status byte from VISA is reinterpreted directly as flag bits.
			return (StatusByteFlags)statusByte;
		}

		public void AssertTrigger(TriggerProtocol protocol)
		{
			_session.CheckStatusAndThrow(VisaDll.viAssertTrigger(_session.Handle, protocol));
		}

		public string ReadString(int countToRead)
		{
			byte[] buffer = ReadByteArray(countToRead);
			// ASCII decoding turns any byte above 0x7F into '?'.
			return Encoding.ASCII.GetString(buffer);
		}

		public byte[] ReadByteArray(int countToRead)
		{
			// Zero or negative counts are refused before anything is allocated or sent to VISA.
			if (countToRead <= 0)
				throw ExceptionBuilder.SizeOutOfRange("countToRead");
			byte[] buffer = new byte[countToRead];
			int count;
			_session.CheckStatusAndThrow(VisaDll.viRead(_session.Handle, buffer, countToRead, out count));
			// VISA may deliver fewer bytes than asked: with countToRead 100 and count 12 the
			// caller gets a 12-byte array.
			return Trim(buffer, count);
		}

		public void Write(string data)
		{
			// ASCII encoding replaces characters outside 0x00-0x7F with '?' before sending.
			Write(Encoding.ASCII.GetBytes(data));
		}

		public void Write(byte[] data)
		{
			if (data == null)
				throw Restricted.ExceptionBuilderBase.ArgumentNull("data");
			int count;
			_session.CheckStatusAndThrow(VisaDll.viWrite(_session.Handle, data, data.Length, out count));
		}

		public void ReadToFile(string fileName, int countToRead)
		{
			int count;
			_session.CheckStatusAndThrow(VisaDll.viReadToFile(_session.Handle, fileName, countToRead, out count));
		}

		public void WriteFromFile(string fileName, int countToWrite)
		{
			int count;
			_session.CheckStatusAndThrow(VisaDll.viWriteFromFile(_session.Handle, fileName, countToWrite, out count));
		}

		#endregion

		#region Asynchronous operations

		public IAsyncResult BeginRead(int count, AsyncCallback callback, object state)
		{
			if (count <= 0)
				throw ExceptionBuilder.SizeOutOfRange("count");
			byte[] buffer = new byte[count];
			// Pinned so the native asynchronous read can fill the array after this method returns;
			// Begin frees the handle if the start fails, otherwise it travels with the result and
			// End calls Free.
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			return Begin(true, buffer, bufferHandle, bufferHandle.AddrOfPinnedObject(), count, callback, state);
		}

		public IAsyncResult BeginWrite(string buffer, AsyncCallback callback, object state)
		{
			byte[] data = Encoding.ASCII.GetBytes(buffer);
			return BeginWrite(data, 0, data.Length, callback, state);
		}

		public IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			if (buffer == null)
				throw Restricted.ExceptionBuilderBase.ArgumentNull("buffer");
			// For a 10-byte buffer, offset 4 with count 6 is accepted, while count 7 (past the
			// end) or count 0 is rejected.
			if (offset < 0 || count <= 0 || offset + count > buffer.Length)
				throw ExceptionBuilder.BadSubArray("offset", "count");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			// The address points at buffer[offset]; no read buffer is kept because nothing comes
			// back.
			return Begin(false, null, bufferHandle, Marshal.UnsafeAddrOfPinnedArrayElement(buffer, offset), count, callback, state);
		}

		public string EndReadString(IAsyncResult asyncResult)
		{
			return Encoding.ASCII.GetString(EndReadByteArray(asyncResult));
		}

		public byte[] EndReadByteArray(IAsyncResult asyncResult)
		{
			VisaAsyncResult result = End(asyncResult, true);
			// Count is the transferred element count that Complete copied from the completion
			// event.
			return Trim(result.ReadBuffer, result.Count);
		}

		public void EndWrite(IAsyncResult asyncResult)
		{
			End(asyncResult, false);
		}

		public void Terminate()
		{
			try
			{
				// An ArgumentException wrapping a VisaException becomes the
				// no-operation-in-progress error; any other exception propagates unchanged.
				_session.CheckStatusAndThrow(VisaDll.viTerminate(_session.Handle, AllJobs));
			}
			catch (ArgumentException ex)
			{
				if (ex.InnerException is VisaException)
					throw ExceptionBuilder.NoAsyncOperationInProgress((VisaException)ex.InnerException);
				throw;
			}
		}

		public void Terminate(IAsyncResult asyncResult)
		{
			// Looked up first, so a foreign or already ended result throws before VISA is called.
			VisaAsyncResult result = GetPending(asyncResult);
			try
			{
				_session.CheckStatusAndThrow(VisaDll.viTerminate(_session.Handle, result.Job.JobId));
			}
			catch (ArgumentException ex)
			{
				if (ex.InnerException is VisaException)
					throw ExceptionBuilder.AsyncResultNotInProgress("asyncResult", (VisaException)ex.InnerException);
				throw;
			}
		}

		private IAsyncResult Begin(bool isRead, byte[] readBuffer, GCHandle bufferHandle, IntPtr address, int count, AsyncCallback callback, object state)
		{
			// A callback selects handler delivery; without one, End must pull the completion off
			// the queue.
			EventMechanism mechanism = callback != null ? EventMechanism.Handler : EventMechanism.Queue;
			// Holding the lock across the start and the registration keeps Complete, running on
			// another thread, from looking up this job before it is in _pending.
			lock (_asyncSyncRoot)
			{
				int jobId;
				int status;
				try
				{
					// Completion events are enabled before the job starts so its completion cannot
					// be missed.
					EnableIOCompletion(mechanism);
					status = isRead ? VisaDll.viReadAsync(_session.Handle, address, count, out jobId)
						: VisaDll.viWriteAsync(_session.Handle, address, count, out jobId);
					_session.CheckStatusAndThrow(status);
				}
				catch
				{
					// Any failure while starting unpins the buffer here, since no result will
					// exist for End to free.
					bufferHandle.Free();
					throw;
				}
				VisaAsyncResult result = new VisaAsyncResult(_session.SynchronizeCallbacks, state,
					status == (int)VisaStatusCode.SuccessSyncronous, new VisaJobHandle(jobId), isRead, readBuffer, mechanism, callback, bufferHandle);
				// Set false even when VISA reports synchronous success, so End still waits for the
				// completion event.
				result.IsCompleted = false;
				// VisaJobHandle compares and hashes by job id, so the handle built from a
				// completion event finds this entry.
				_pending[result.Job] = result;
				return result;
			}
		}

		private void EnableIOCompletion(EventMechanism mechanism)
		{
			if (mechanism == EventMechanism.Handler && !_handlerEnabled)
			{
				// In handler mode the stock handler is installed before the event is enabled.
				_session.EventImplObject.InstallStockHandler(EventType.IOCompletion);
				_session.SessionImplObject.EnableEvent(EventType.IOCompletion, mechanism, false);
				_handlerEnabled = true;
			}
			else if (mechanism == EventMechanism.Queue && !_queueEnabled)
			{
				_session.SessionImplObject.EnableEvent(EventType.IOCompletion, mechanism, false);
				_queueEnabled = true;
			}
		}

		private VisaAsyncResult End(IAsyncResult asyncResult, bool isRead)
		{
			VisaAsyncResult result = GetPending(asyncResult);
			// Ending a write with EndRead, or a read with EndWrite, is rejected.
			if (result.IsRead != isRead)
				throw ExceptionBuilder.InvalidAsyncResult();

			if (result.Mechanism == EventMechanism.Queue)
			{
				// Each dequeued event completes whichever pending job it names, possibly another
				// caller's, so the loop repeats until this result is done.
				while (!IsCompleted(result))
				{
					// Infinite timeout: this blocks until some I/O completion event arrives.
					VisaEventArgs e = _session.SessionImplObject.WaitOnEvent(EventType.IOCompletion, Session.InfiniteTimeout);
					using (e)
						Complete(e);
				}
			}
			else
			{
				lock (_asyncSyncRoot)
				{
					while (!result.GetIsCompleted())
						Monitor.Wait(_asyncSyncRoot);
				}
			}

			lock (_asyncSyncRoot)
			{
				// Once removed, a second End or Terminate on the same result fails in GetPending
				// with the ended-result error.
				_pending.Remove(result.Job);
			}
			result.Free();
			if (result.AsyncOperation != null)
				result.AsyncOperation.OperationCompleted();
			// The stored status is checked only after cleanup, so a failed operation still frees
			// its buffer and leaves _pending.
			_session.CheckStatusAndThrow((int)result.Status);
			return result;
		}

		private VisaAsyncResult GetPending(IAsyncResult asyncResult)
		{
			VisaAsyncResult result = asyncResult as VisaAsyncResult;
			if (result == null)
				throw ExceptionBuilder.InvalidAsyncResult();
			lock (_asyncSyncRoot)
			{
				// A reference comparison; a job missing from the Hashtable yields null, which also
				// fails it.
				if (_pending[result.Job] != result)
					throw ExceptionBuilder.AsyncResultEnded();
			}
			return result;
		}

		private bool IsCompleted(VisaAsyncResult result)
		{
			lock (_asyncSyncRoot)
			{
				return result.GetIsCompleted();
			}
		}

		/// <summary>
		/// Marks the operation whose job the I/O completion event names as completed.
		/// </summary>
		private VisaAsyncResult Complete(VisaEventArgs e)
		{
			lock (_asyncSyncRoot)
			{
				// A completion whose job is not pending, for example one already ended, yields
				// null and changes nothing.
				VisaAsyncResult result = (VisaAsyncResult)_pending[e.Job];
				if (result != null)
				{
					result.Status = e.Status;
					result.Count = e.ElementsTransferred;
					result.IsCompleted = true;
					// Wakes every handler-mode End waiting, each of which rechecks its own result.
					Monitor.PulseAll(_asyncSyncRoot);
				}
				return result;
			}
		}

		private void OnVisaEvent(VisaEventArgs e)
		{
			// Other event types on the session are ignored.
			if (e.CustomEventType != (int)EventType.IOCompletion)
				return;
			VisaAsyncResult result = Complete(e);
			// Queue-mode results get no callback; their End call collects them.
			if (result != null && result.Mechanism == EventMechanism.Handler)
				result.RaiseCallback();
		}

		#endregion

		private static byte[] Trim(byte[] buffer, int count)
		{
			// When VISA filled the whole buffer, the same array is returned without copying.
			if (count >= buffer.Length)
				return buffer;
			byte[] trimmed = new byte[count];
			Buffer.BlockCopy(buffer, 0, trimmed, 0, count);
			return trimmed;
		}
	}
}
