using System;

namespace NationalInstruments.VisaNS
{
	public interface IMessageBasedSession : IServiceProvider
	{
		bool ReadToFileAppends
		{
			set;
			get;
		}

		int DefaultBufferSize
		{
			set;
			get;
		}

		IOProtocol IOProtocol
		{
			set;
			get;
		}

		bool SendEndEnabled
		{
			set;
			get;
		}

		byte TerminationCharacter
		{
			set;
			get;
		}

		bool TerminationCharacterEnabled
		{
			set;
			get;
		}

		/// <summary>
		/// Invoked when a service request happens in this session.
		/// </summary>
		event MessageBasedSessionEventHandler ServiceRequest;

		/// <summary>
		/// Clears the I/O buffers for this copy of the session.
		/// </summary>
		void Clear();

		/// <summary>
		/// Reads device status byte and returns it.  If this session
		/// type is a GPIB session and this is a device session, a serial poll will
		/// occur.
		/// </summary>
		/// <returns>The device's status byte.</returns>
		StatusByteFlags ReadStatusByte();

		/// <summary>
		/// Begins reading data raw bytes from the device.
		/// </summary>
		/// <param name="count">
		/// The maximum number of bytes to read.
		/// </param>
		IAsyncResult BeginRead(int count);

		/// <summary>
		/// Begins reading data raw bytes from the device.
		/// </summary>
		/// <param name="count">
		/// The maximum number of bytes to read.
		/// </param>
		/// <param name="callback">An optional User-defined callback</param>
		/// <param name="state">An optional user defined state object</param>
		IAsyncResult BeginRead(int count, AsyncCallback callback, object state);
		
		/// <summary>
		/// Finish reading data as a string.
		/// </summary>
		/// <param name="asyncResult">The object returned from
		/// the BeginRead method.</param>
		/// <returns>The data read as a string.</returns>
		string EndReadString(IAsyncResult asyncResult);

		/// <summary>
		/// Finish reading data as a byte array.
		/// </summary>
		/// <param name="asyncResult">The object returned from the BeginRead method.</param>
		/// <returns>The data read as a byte array.</returns>
		byte[] EndReadByteArray(IAsyncResult asyncResult);


		void Terminate();

		void Terminate(IAsyncResult asyncResult);

		IAsyncResult BeginWrite(string buffer);

		IAsyncResult BeginWrite(string buffer, AsyncCallback callback, object state);

		IAsyncResult BeginWrite(byte[] buffer, int offset, int count);

		IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state);

		void EndWrite(IAsyncResult asyncResult);

		void AssertTrigger();

		string ReadString();

		string ReadString(int countToRead);
		
		byte[] ReadByteArray();
		
		byte[] ReadByteArray(int countToRead);

		void ReadToFile(string fileName);
		
		void ReadToFile(string fileName, int countToRead);

		void Write(string data);
		
		void Write(byte[] data);

		void WriteFromFile(string fileName);
		
		void WriteFromFile(string fileName, int countToWrite);

		string Query(string dataToWrite);

		string Query(string dataToWrite, int countToRead);
		
		byte[] Query(byte[] dataToWrite);
		
		byte[] Query(byte[] dataToWrite, int countToRead);

		void EnableEvent(MessageBasedSessionEventType eventToEnable, EventMechanism mechanism);

		void DisableEvent(MessageBasedSessionEventType eventToDisable, EventMechanism mechanism);

		void DiscardEvent(MessageBasedSessionEventType eventToDiscard);

		MessageBasedSessionEventArgs WaitOnEvent(MessageBasedSessionEventType eventToWaitOn);

		MessageBasedSessionEventArgs WaitOnEvent(MessageBasedSessionEventType eventToWaitOn, int timeout);
	}
}
