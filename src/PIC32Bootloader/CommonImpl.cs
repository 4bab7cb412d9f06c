/*
 * Wraps one native VISA session handle. Operations go straight to VisaDll calls, and attribute
 * properties go through a VisaAttributeImpl built on the same handle. Each native call's status is
 * passed to CheckStatusAndThrow, which first lets ErrorChecker inspect it and then raises
 * LastStatusNeedsUpdate for non-negative codes. Status events from the attribute helper are
 * relayed through OnLastStatusNeedsUpdate to the same subscribers. One lock object guards
 * subscribing, unsubscribing and raising, so a handler list change never overlaps a raise.
 */
using System;
using NationalInstruments.Restricted;
using NationalInstruments.VisaNS;

namespace NationalInstruments.VisaNS.Internal
{
	internal class CommonImpl
	{
		/// <summary>
		/// Flush multiplies a buffer mask by this value, which equals a two-bit left shift: 0x0001
		/// becomes 0x0004 and 0x0003 becomes 0x000C.
		/// </summary>
		private const int LeftBitShift2 = 4;
		
		// private fields
		private VisaHandle _sessionHandle;
		/// <summary>
		/// Built on the same handle as _sessionHandle, so attribute reads and writes act on this
		/// session.
		/// </summary>
		private VisaAttributeImpl _attrImpl;
		
		public static readonly TriggerProtocol DefaultTriggerProtocol;
		
		/// <summary>
		/// Backing delegate for LastStatusNeedsUpdate; it is read or changed only while
		/// _lastStatusNeedsUpdateEventSyncRoot is held.
		/// </summary>
		private LastStatusNeedsUpdateEventHandler _lastStatusNeedsUpdateEvent;
    
		/// <summary>
		/// The single lock shared by the event accessors, CheckStatusAndThrow and
		/// OnLastStatusNeedsUpdate.
		/// </summary>
		private object _lastStatusNeedsUpdateEventSyncRoot = new object();
    
		/// <summary>
		/// Raises the event that notifies the
		/// owning session that the last VISA status needs updating.
		/// </summary>
		public event LastStatusNeedsUpdateEventHandler LastStatusNeedsUpdate
		{
			add
			{
				// Monitor.Enter sets lockTaken only once the lock is held, so the finally block
				// releases the lock only when this call actually acquired it.
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(_lastStatusNeedsUpdateEventSyncRoot, ref lockTaken);

					_lastStatusNeedsUpdateEvent += value;
				}
				finally
				{
					if (lockTaken)
						System.Threading.Monitor.Exit(_lastStatusNeedsUpdateEventSyncRoot);
				}
			}
			remove
			{
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(_lastStatusNeedsUpdateEventSyncRoot, ref lockTaken);

					_lastStatusNeedsUpdateEvent -= value;
				}
				finally
				{
					if (lockTaken)
						System.Threading.Monitor.Exit(_lastStatusNeedsUpdateEventSyncRoot);
				}
			}
		}

		internal CommonImpl(VisaHandle sessionHandle)
		{
			_sessionHandle = sessionHandle;

			_attrImpl = new VisaAttributeImpl(sessionHandle);
			// Without this subscription, statuses reported by attribute reads and writes would
			// never reach this object's subscribers.
			_attrImpl.LastStatusNeedsUpdate += new LastStatusNeedsUpdateEventHandler(OnLastStatusNeedsUpdate);
		}

		public LineState RenState
		{
			get 
			{ 
				// The attribute comes back as a short and is cast directly to the enum, so any
				// value the driver returns passes through unchecked.
				return (LineState)_attrImpl.GetAttributeInt16(AttributeType.GpibRenState); 
			}
		}

		public void AssertTrigger(TriggerProtocol protocol)
		{
			CheckStatusAndThrow(VisaDll.viAssertTrigger(_sessionHandle, protocol));
		}

		/// <summary>
		/// Takes the protocol as a raw short, for values that are not named in TriggerProtocol.
		/// </summary>
		public void AssertTrigger(short protocol)
		{
			CheckStatusAndThrow(VisaDll.viAssertTrigger(_sessionHandle, protocol));
		}

		public void ControlRen(RenMode mode)
		{
			CheckStatusAndThrow(VisaDll.viGpibControlREN(_sessionHandle, mode));
		}

		public void Flush(BufferTypes mask, bool discard)
		{
			BufferTypes bufferMask = mask;
			// When discard is true the mask is shifted two bits left before viFlush, so a mask of
			// 0x0002 is sent as 0x0008.
			if (discard)
				bufferMask = (BufferTypes)(((short)bufferMask) * CommonImpl.LeftBitShift2);
			CheckStatusAndThrow(VisaDll.viFlush(_sessionHandle, bufferMask));
		}

		public void Move(AddressSpace srcSpace, int srcOffset, DataWidth srcWidth, AddressSpace destSpace, int destOffset, DataWidth destWidth, int length)
		{
			CheckStatusAndThrow(VisaDll.viMove(_sessionHandle, srcSpace, srcOffset, srcWidth, destSpace, destOffset, destWidth, length));
		}

		public void MoveEx(AddressSpace srcSpace, long srcOffset, DataWidth srcWidth, AddressSpace destSpace, long destOffset, DataWidth destWidth, int length)
		{
			CheckStatusAndThrow(VisaDll.viMoveEx(_sessionHandle, srcSpace, srcOffset, srcWidth, destSpace, destOffset, destWidth, length));
		}

		public void SetBufferSize(BufferTypes mask, int size)
		{
			CheckStatusAndThrow(VisaDll.viSetBuf(_sessionHandle, mask, size));
		}

		/// <summary>
		/// The setter writes the attribute immediately; any failure surfaces from VisaAttributeImpl
		/// rather than from this class.
		/// </summary>
		public short PrimaryAddress
		{
			get 
			{ 
				return _attrImpl.GetAttributeInt16(AttributeType.GpibPrimaryAddr); 
			}
			set
			{
				_attrImpl.SetAttributeInt16(AttributeType.GpibPrimaryAddr, value);
			}
		}
		public short SecondaryAddress
		{
			get 
			{ 
				return _attrImpl.GetAttributeInt16(AttributeType.GpibSecondaryAddr); 
			}
			set
			{
				_attrImpl.SetAttributeInt16(AttributeType.GpibSecondaryAddr, value);
			}
		}
		/// <summary>
		/// Reads the TCP/IP address attribute as a string on each access; nothing is cached here.
		/// </summary>
		public string Address
		{
			get { return _attrImpl.GetAttributeString(AttributeType.TcpipAddr); }
		}
		public string HostName
		{
			get { return _attrImpl.GetAttributeString(AttributeType.TcpipHostname); }
		}
		public ByteOrder DestinationByteOrder
		{
			get 
			{ 
				return (ByteOrder)_attrImpl.GetAttributeInt16(AttributeType.DestByteOrder); 
			}
			set
			{
				_attrImpl.SetAttributeInt16(AttributeType.DestByteOrder, (short)value);
			}
		}
		public AccessPrivilege DestinationPrivilege
		{
			get 
			{ 
				return (AccessPrivilege)_attrImpl.GetAttributeInt16(AttributeType.DestAccessPriv); 
			}
			set
			{
				_attrImpl.SetAttributeInt16(AttributeType.DestAccessPriv, (short)value);
			}
		}
		public short LogicalAddress
		{
			get { return _attrImpl.GetAttributeInt16(AttributeType.VxiLA); }
		}
		public short MainframeLogicalAddress
		{
			get { return _attrImpl.GetAttributeInt16(AttributeType.MainframeLA); }
		}
		public short SlotNumber
		{
			get { return _attrImpl.GetAttributeInt16(AttributeType.Slot); }
		}
		public AccessPrivilege SourcePrivilege
		{
			get 
			{ 
				return (AccessPrivilege)_attrImpl.GetAttributeInt16(AttributeType.SrcAccessPriv); 
			}
			set
			{
				_attrImpl.SetAttributeInt16(AttributeType.SrcAccessPriv, (short)value);

			}
		}
		public ByteOrder SourceByteOrder
		{
			get 
			{ 
				return (ByteOrder)_attrImpl.GetAttributeInt16(AttributeType.SrcByteOrder); 
			}
			set
			{
				_attrImpl.SetAttributeInt16(AttributeType.SrcByteOrder, (short)value);
			}
		}
		/// <summary>
		/// Read as a 32-bit attribute, unlike most properties here, which use 16-bit reads.
		/// </summary>
		public int TriggerSupport
		{
			get { return _attrImpl.GetAttributeInt32(AttributeType.VxiTrigSupport); }
		}
		public string UsbSerialNumber
		{
			get { return _attrImpl.GetAttributeString(AttributeType.UsbSerialNum); }
		}
		public short UsbInterfaceNumber
		{
			get { return _attrImpl.GetAttributeInt16(AttributeType.UsbIntfcNum); }
		}
		public short UsbProtocol
		{
			get { return _attrImpl.GetAttributeInt16(AttributeType.UsbProtocol); }
		}
		public short MaximumInterruptSize
		{
			get 
			{ 
				return _attrImpl.GetAttributeInt16(AttributeType.UsbMaxIntrSize); 
			}
			set
			{
				_attrImpl.SetAttributeInt16(AttributeType.UsbMaxIntrSize, value);
			}
		}
		public bool AllowDma
		{
			get 
			{ 
				return _attrImpl.GetAttributeBoolean(AttributeType.DmaAllowEn); 
			}
			set
			{
				_attrImpl.SetAttributeBoolean(AttributeType.DmaAllowEn, value);
			}
		}
		public TriggerLine TriggerLine
		{
			get 
			{ 
				return (TriggerLine)_attrImpl.GetAttributeInt16(AttributeType.TrigID); 
			}
			set
			{
				_attrImpl.SetAttributeInt16(AttributeType.TrigID, (short)value);
			}
		}

		public bool Is4882Compliant
		{
			get { return _attrImpl.GetAttributeBoolean(AttributeType.Is4882Compliant); }
		}
		public short ManufacturerID
		{
			get { return _attrImpl.GetAttributeInt16(AttributeType.ManfID); }
		}
		public string ManufacturerName
		{
			get { return _attrImpl.GetAttributeString(AttributeType.ManfName); }
		}
		public short ModelCode
		{
			get { return _attrImpl.GetAttributeInt16(AttributeType.ModelCode); }
		}
		public string ModelName
		{
			get { return _attrImpl.GetAttributeString(AttributeType.ModelName); }
		}

		public void ControlOut(short requestType, short request, short val, short index, byte[] buffer)
		{
			// Verify buffer size before attempting marshal
			short length = 0;
			if (buffer != null)
			{
				// Lengths above 0xFFFF are rejected before the buffer is handed to native code.
				if (buffer.Length > 0xFFFF)
					throw ExceptionBuilder.BufferTooLong("buffer", 0xFFFFL);
				length = (short)buffer.Length;
			}
			CheckStatusAndThrow(VisaDll.viUsbControlOut(_sessionHandle, requestType, request, val, index, length, buffer));
		}

		public byte[] ControlIn(short requestType, short request, short val, short index, short length)
		{
			// The buffer is sized to the requested length before the call; the device then reports
			// how many bytes it filled.
			byte[] buffer = new byte[(int)length];
			short actualLength;
			CheckStatusAndThrow(VisaDll.viUsbControlIn(_sessionHandle, requestType, request, val, index, length, buffer, out actualLength));
			
			// Trims the result to the reported size: with length 64 and actualLength 18, an
			// 18-byte copy is returned.
			if (actualLength < buffer.Length)
			{
				byte[] ret = new byte[(int)actualLength];
				Buffer.BlockCopy(buffer, 0, ret, 0, actualLength);
				return ret;
			}
			
			return buffer;
		}

		/// <summary>
		/// Checks a status code and throws an exception if the code indicates an error.
		/// </summary>
		/// <param name="status">status code to check.</param>
		void CheckStatusAndThrow(int status)
		{
			// Every public operation takes this path, so each successful call records its status.
			CheckStatusAndThrow(status, true);
		}

		/// <summary>
		/// Checks a status code and throws an exception if the code indicates an error.
		/// </summary>
		/// <param name="status">status code to check.</param>
		/// <param name="setLastStatus">determines whether or not to fire the 
		/// LastStatusNeedsUpdate event and store the last status for this session.</param>
		void CheckStatusAndThrow(int status, bool setLastStatus)
		{
			// The error check comes before the event, so if ErrorChecker throws, no status event
			// is raised.
			ErrorChecker.CheckStatusAndThrow(status, _sessionHandle);

			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(_lastStatusNeedsUpdateEventSyncRoot, ref lockTaken);

				if (setLastStatus)
				{
					// Only non-negative codes are reported. Handlers run while the lock is held,
					// so subscribe or unsubscribe calls from other threads wait until they finish.
					if (status >= 0 && _lastStatusNeedsUpdateEvent != null)
					{
						LastStatusNeedsUpdateEventArgs e = new LastStatusNeedsUpdateEventArgs((VisaStatusCode)status);
						_lastStatusNeedsUpdateEvent(this, e);
					}
				}
			}
			finally
			{
				if (lockTaken)
					System.Threading.Monitor.Exit(_lastStatusNeedsUpdateEventSyncRoot);
			}
		}

		/// <summary>
		/// Forwards events from the attribute helper with its original sender, under the same lock
		/// used when raising.
		/// </summary>
		void OnLastStatusNeedsUpdate(object sender, LastStatusNeedsUpdateEventArgs e)
		{
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(_lastStatusNeedsUpdateEventSyncRoot, ref lockTaken);

				if (_lastStatusNeedsUpdateEvent != null)
					_lastStatusNeedsUpdateEvent(sender, e);
			}
			finally
			{
				if (lockTaken)
					System.Threading.Monitor.Exit(_lastStatusNeedsUpdateEventSyncRoot);
			}
		}
	}
}
