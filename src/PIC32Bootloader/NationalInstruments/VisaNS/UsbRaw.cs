using System;
using System.Collections;
using System.ComponentModel;

using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
	/// <summary>
	/// Encapsulates a USB raw connection.
	/// </summary>
	public class UsbRaw : MessageBasedSession
	{
		private const string ResourceIdentifierName = "USB RAW";

		#region EventKeys

		private static readonly VisaEventKey EventUsbInterrupt = new VisaEventKey(EventType.UsbInterrupt);

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the UsbRaw class.
		/// </summary>
		/// <param name="resourceName">
		/// A valid resource Name such as "USB0::1193::5204::A22-5::RAW", 
		/// "USB0::1193::5204::A22-5::0::RAW", "USB::1193::5204::A22-5::RAW, etc...
		/// </param>
		public UsbRaw(string resourceName)
			: this(resourceName, Session.DefaultAccessMode, Session.DefaultOpenTimeout, true)
		{
		}

		/// <summary>
		/// Initializes a new instance of the UsbRaw class.
		/// </summary>
		/// <param name="resourceName">
		/// A valid resource Name such as "USB0::1193::5204::A22-5::RAW", 
		/// "USB0::1193::5204::A22-5::0::RAW", "USB::1193::5204::A22-5::RAW, etc...
		/// </param>
		/// <param name="accessMode">
		/// Specifies how to acquire access to the target resource.
		/// </param>
		/// <param name="openTimeout">
		/// Specifies the open timeout.
		/// </param>
		/// <param name="checkResourceType">
		/// True indicates VisaNS should check the Resource String to see if it is
		/// a valid instance of a UsbRaw resource.
		/// </param>
		public UsbRaw(string resourceName, AccessModes accessMode, int openTimeout, bool checkResourceType)
			: base(resourceName, accessMode, openTimeout, checkResourceType ? ResourceIdentifierName : null)
		{
			EventImplObject.VisaEvent += new VisaGenericEventHandler(OnVisaEvent);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the result of the low-level termination request.
		/// </summary>
		public UsbTerminationMethod ReadTermination
		{
			get
			{
				return (UsbTerminationMethod)GetAttributeInt16(AttributeType.UsbEndIn);
			}
			set
			{
				SetAttributeInt16(AttributeType.UsbEndIn, (short)value);
			}
		}

		/// <summary>
		/// Gets the manufacturer ID of the USB device.
		/// </summary>
		public short ManufacturerID
		{
			get
			{
				CheckDisposedAndThrow();
				return Common.ManufacturerID;
			}
		}

		/// <summary>
		/// Gets the manufacturer name corresponding to the USB device's manufacturer ID.
		/// </summary>
		public string ManufacturerName
		{
			get
			{
				CheckDisposedAndThrow();
				return Common.ManufacturerName;
			}
		}

		/// <summary>
		/// Gets the model code of the USB device.
		/// </summary>
		public short ModelCode
		{
			get
			{
				CheckDisposedAndThrow();
				return Common.ModelCode;
			}
		}

		/// <summary>
		/// Gets the model name corresponding to the USB device's model code.
		/// </summary>
		public string ModelName
		{
			get
			{
				CheckDisposedAndThrow();
				return Common.ModelName;
			}
		}

		/// <summary>
		/// Gets the USB serial number of this device.
		/// </summary>
		public string UsbSerialNumber
		{
			get
			{
				CheckDisposedAndThrow();
				return Common.UsbSerialNumber;
			}
		}

		/// <summary>
		/// Gets the USB interface number of this device.
		/// </summary>
		public short UsbInterfaceNumber
		{
			get
			{
				CheckDisposedAndThrow();
				return Common.UsbInterfaceNumber;
			}
		}

		/// <summary>
		/// Gets the protocol for this USB interface. 
		/// </summary>
		public short UsbProtocol
		{
			get
			{
				CheckDisposedAndThrow();
				return Common.UsbProtocol;
			}
		}

		/// <summary>
		/// Gets or sets the maximum size of data that will be stored in an
		/// interrupt transfer.
		/// </summary>
		public short MaximumInterruptSize
		{
			get
			{
				CheckDisposedAndThrow();
				return Common.MaximumInterruptSize;
			}
			set
			{
				CheckDisposedAndThrow();
				Common.MaximumInterruptSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the bulk out pipe number.
		/// </summary>
		public short BulkOutPipe
		{
			get
			{
				return GetAttributeInt16(AttributeType.UsbBulkOutPipe);
			}
			set
			{
				SetAttributeInt16(AttributeType.UsbBulkOutPipe, value);
			}
		}

		/// <summary>
		/// Gets or sets the bulk in pipe number.
		/// </summary>
		public short BulkInPipe
		{
			get
			{
				return GetAttributeInt16(AttributeType.UsbBulkInPipe);
			}
			set
			{
				SetAttributeInt16(AttributeType.UsbBulkInPipe, value);
			}
		}

		/// <summary>
		/// Gets or sets the interrupt in pipe number.
		/// </summary>
		public short InterruptInPipe
		{
			get
			{
				return GetAttributeInt16(AttributeType.UsbIntrInPipe);
			}
			set
			{
				SetAttributeInt16(AttributeType.UsbIntrInPipe, value);
			}
		}

		/// <summary>
		/// Gets or sets the control pipe number.  Use this pipe number to do a
		/// USB control out or control in USB transaction.
		/// </summary>
		public short ControlPipe
		{
			get
			{
				return GetAttributeInt16(AttributeType.UsbControlPipe);
			}
			set
			{
				SetAttributeInt16(AttributeType.UsbControlPipe, value);
			}
		}

		/// <summary>
		/// Gets the current interface class.
		/// </summary>
		public short UsbClass
		{
			get
			{
				return GetAttributeInt16(AttributeType.UsbClass);
			}
		}

		/// <summary>
		/// Gets the current interface subclass.
		/// </summary>
		public short UsbSubclass
		{
			get
			{
				return GetAttributeInt16(AttributeType.UsbSubclass);
			}
		}

		/// <summary>
		/// Gets or sets the current alternate setting.
		/// </summary>
		public short AlternateSetting
		{
			get
			{
				return GetAttributeInt16(AttributeType.UsbAltSetting);
			}
			set
			{
				SetAttributeInt16(AttributeType.UsbAltSetting, value);
			}
		}

		/// <summary>
		/// Gets the current number of interfaces.
		/// </summary>
		public short NumberOfUsbInterfaces
		{
			get
			{
				return GetAttributeInt16(AttributeType.UsbNumIntfcs);
			}
		}

		/// <summary>
		/// Gets the current number of pipes on this interface.
		/// </summary>
		public short NumberOfPipes
		{
			get
			{
				return GetAttributeInt16(AttributeType.UsbNumPipes);
			}
		}

		/// <summary>
		/// Gets or sets the bulk out pipe status. Set it to ClearHalt to clear the
		/// halt condition of a pipe.
		/// </summary>
		public UsbPipeState BulkOutStatus
		{
			get
			{
				return (UsbPipeState)GetAttributeInt16(AttributeType.UsbBulkOutStatus);
			}
			set
			{
				SetAttributeInt16(AttributeType.UsbBulkOutStatus, (short)value);
			}
		}

		/// <summary>
		/// Gets or sets the bulk in pipe status.  Set it to ClearHalt to clear the
		/// halt condition of a pipe.
		/// </summary>
		public UsbPipeState BulkInStatus
		{
			get
			{
				return (UsbPipeState)GetAttributeInt16(AttributeType.UsbBulkInStatus);
			}
			set
			{
				SetAttributeInt16(AttributeType.UsbBulkInStatus, (short)value);
			}
		}

		/// <summary>
		/// Gets or sets the interrupt in pipe status. Set it to ClearHalt to clear the
		/// halt condition of a pipe.
		/// </summary>
		public UsbPipeState InterruptInStatus
		{
			get
			{
				return (UsbPipeState)GetAttributeInt16(AttributeType.UsbIntrInStatus);
			}
			set
			{
				SetAttributeInt16(AttributeType.UsbIntrInStatus, (short)value);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Do a control out USB control out transfer.
		/// </summary>
		/// <param name="requestType">
		/// Represents the bmRequestType as in the USB specification.
		/// </param>
		/// <param name="request">
		/// Represents bRequest as in the USB specification.
		/// </param>
		/// <param name="data">
		/// Represents wValue as in the USB specification.
		/// </param>
		/// <param name="index">
		/// Represents wIndex as in the USB specification.
		/// </param>
		public void ControlOut(short requestType, short request, short data, short index)
		{
			ControlOut(requestType, request, data, index, null);
		}

		/// <summary>
		/// Do a control out USB control transfer.
		/// </summary>
		/// <param name="requestType">
		/// Represents the bmRequestType as in the USB specification.
		/// </param>
		/// <param name="request">
		/// Represents bRequest as in the USB specification.
		/// </param>
		/// <param name="data">
		/// Represents wValue as in the USB specification.
		/// </param>
		/// <param name="index">
		/// Represents wIndex as in the USB specification.
		/// </param>
		/// <param name="buffer">
		/// Represents the byte array containing the data that is to be sent to the device.
		/// </param>
		public void ControlOut(short requestType, short request, short data, short index, byte[] buffer)
		{
			CheckDisposedAndThrow();
			Common.ControlOut(requestType, request, data, index, buffer);
		}

		/// <summary>
		/// Do a control in USB control in transfer.
		/// </summary>
		/// <param name="requestType">
		/// Represents the bmRequestType as in the USB specification.
		/// </param>
		/// <param name="request">
		/// Represents bRequest as in the USB specification.
		/// </param>
		/// <param name="data">
		/// Represents wValue as in the USB specification.
		/// </param>
		/// <param name="index">
		/// Represents wIndex as in the USB specification.
		/// </param>
		/// <param name="length">
		/// Represents wLength as in the USB specification.
		/// </param>
		/// <returns>
		/// A byte array containing the data returned by the device.
		/// </returns>
		public byte[] ControlIn(short requestType, short request, short data, short index, short length)
		{
			CheckDisposedAndThrow();
			return Common.ControlIn(requestType, request, data, index, length);
		}

		#endregion

		#region Events

		#region UsbRawEvents

		/// <summary>
		/// Indicates that a USB interrupt has been received. 
		/// </summary>
		public event UsbRawInterruptEventHandler UsbInterrupt
		{
			add
			{
				AddVisaEventHandler(EventUsbInterrupt, value);
			}
			remove
			{
				RemoveVisaEventHandler(EventUsbInterrupt, value);
			}
		}

		#endregion

		/// <summary>
		/// Raise the UsbInterrupt event.
		/// </summary>
		protected virtual void OnUsbInterrupt(UsbRawInterruptEventArgs e)
		{
			RaiseEvent(EventUsbInterrupt, e);
		}

		/// <summary>
		/// Enables notification of the specified event type through
		/// the specified mechanism(s).
		/// </summary>
		///
		/// <exception cref="InvalidEnumArgumentException">
		/// You must pass an enum value that is valid for enumeration for the argument "mechanism". 
		/// </exception>
		public void EnableEvent(UsbRawEventType eventToEnable, EventMechanism mechanism)
		{
			SessionImplObject.EnableEvent((EventType)eventToEnable, mechanism, true);
		}

		/// <summary>
		/// Disables notification of the specified event type (or types) via
		/// the specified mechanism(s).
		/// </summary>
		///
		/// <exception cref="InvalidEnumArgumentException">
		/// You must pass an enum value that is valid for enumeration for the argument "mechanism". 
		/// </exception>
		public void DisableEvent(UsbRawEventType eventToDisable, EventMechanism mechanism)
		{
			DisableEvent((int)eventToDisable, mechanism);
		}

		/// <summary>
		/// Discards all generic events of the specified type from the specified
		/// session's event queue.
		/// </summary>
		public void DiscardEvent(UsbRawEventType eventToDiscard)
		{
			DiscardEvent((int)eventToDiscard, EventMechanism.Queue);
		}

		/// <summary>
		/// Waits for an occurrence of the specified event type for this session.
		/// </summary>
		///
		/// <exception cref="InvalidCastException">
		/// The specified event type cannot be cast to an instance of type "UsbRawEventArgs". 
		/// </exception>
		///
		/// <exception cref="VisaException">
		/// A VISA error occurred.
		/// </exception>
		public UsbRawEventArgs WaitOnEvent(UsbRawEventType eventToWaitOn)
		{
			return (UsbRawEventArgs)WaitOnEvent((int)eventToWaitOn, typeof(UsbRawEventArgs));
		}

		/// <summary>
		/// Waits for an occurrence of the specified event type for this session.
		/// </summary>
		///
		/// <exception cref="InvalidCastException">
		/// The specified event type cannot be cast to an instance of type "UsbRawEventArgs". 
		/// </exception>
		///
		/// <exception cref="VisaException">
		/// A VISA error occurred.
		/// </exception>
		public UsbRawEventArgs WaitOnEvent(UsbRawEventType eventToWaitOn, int timeout)
		{
			return (UsbRawEventArgs)WaitOnEvent((int)eventToWaitOn, timeout, typeof(UsbRawEventArgs));
		}

		private void OnVisaEvent(VisaEventArgs e)
		{
			UsbRawEventArgs eventArgs = e as UsbRawEventArgs;
			if (eventArgs == null)
			{
				return;
			}

			UsbRawEventType eventType = eventArgs.EventType;
			switch (eventType)
			{
				case UsbRawEventType.UsbInterrupt:
					OnUsbInterrupt((UsbRawInterruptEventArgs)eventArgs);
					break;
			}
		}

		#endregion
	}
}
