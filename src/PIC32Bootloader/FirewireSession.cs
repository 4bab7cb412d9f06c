using System;
using NationalInstruments.Restricted;

namespace NationalInstruments.VisaNS
{
	/// <summary>
	/// Represents a Firewire session.
	/// </summary>
	public class FirewireSession : RegisterBasedSession
	{
		private const string ResourceIdentifierName = "FIREWIRE INSTR";

		/// <summary>
		/// Initializes a new instance of the FirewireSession object using the specified resource name.
		/// </summary>
		/// <param name="resourceName">The resource name of the device to open.</param>
		public FirewireSession(string resourceName) 
			: this(resourceName, DefaultAccessMode, DefaultOpenTimeout, true)
		{
		}

		/// <summary>
		/// Initializes a new instance of the FirewireSession object using the specified resource name,
		/// access mode, and open timeout.
		/// </summary>
		/// <param name="resourceName">The resource name of the device to open.</param>
		/// <param name="accessMode">The access mode for opening the resource as specified in
		/// <see cref="NationalInstruments.VisaNS.AccessModes"/>.</param>
		/// <param name="openTimeout">The timeout, in milliseconds, that a function opening a session (and
		/// that specifies this value) waits for a locked resource to be unlocked.</param>
		/// <param name="checkResourceType">If true, check the resource name for the correct instrument type.
		/// If false, do not check the resource name for the correct instrument type.</param>
		public FirewireSession(string resourceName, AccessModes accessMode, int openTimeout, bool checkResourceType)
			: base(resourceName, accessMode, openTimeout, checkResourceType ? ResourceIdentifierName : null)
		{
		}

		/// <summary>
		/// Gets and sets the destination upper offset.  Valid values are between 0 and 0xFFFF.
		/// </summary>
		public int DestinationUpperOffset
		{
			get
			{
				return ((int)GetAttributeInt16(AttributeType.FirewireDestUpperOffset)) & 0xFFFF;
			}
			set
			{
				if (value > 0xFFFF)
					throw ExceptionBuilderBase.ArgumentOutOfRange("DestinationUpperOffset");
				else
					SetAttributeInt16(AttributeType.FirewireDestUpperOffset, (short)value);
			}
		}

		/// <summary>
		/// Gets and sets the source upper offset.  Valid values are between 0 and 0xFFFF.
		/// </summary>
		public int SourceUpperOffset
		{
			get
			{
				return ((int)GetAttributeInt16(AttributeType.FirewireSrcUpperOffset)) & 0xFFFF;
			}
			set
			{
				if (value > 0xFFFF)
					throw ExceptionBuilderBase.ArgumentOutOfRange("SourceUpperOffset");
				else
					SetAttributeInt16(AttributeType.FirewireSrcUpperOffset, (short)value);
			}
		}

		/// <summary>
		/// IEEE-assigned vendor ID.
		/// </summary>
		public int VendorId
		{
			get
			{
				return GetAttributeInt32(AttributeType.FirewireVendorId);
			}
		}

		/// <summary>
		/// Chip ID for the device.
		/// </summary>
		public long ChipId
		{
			get
			{
				return ((long)GetAttributeByte(AttributeType.FirewireUpperChipId) << 32) |
					(uint)GetAttributeInt32(AttributeType.FirewireLowerChipId);
			}
		}

		/// <summary>
		/// Name of the manufacturer of the device. Returns an empty string if unknown.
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
		/// Name of the model of the device. Returns an empty string if unknown.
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
		/// Writes a 64-bit value at the given offset.
		/// </summary>
		/// <param name="addressSpace">
		///		A constant representing either the memory or I/O address space.
		/// </param>
		/// <param name="offset">
		///		Offset relative to the start of the address space from which to
		///		begin writing.
		/// </param>
		/// <param name="data">
		///		64-bit value to be written.
		/// </param>
		public void Out64(AddressSpace addressSpace, long offset, long data)
		{
			CheckDisposedAndThrow();
			RbsImpl.Out64Ex(addressSpace, offset, data);
		}
		/// <summary>
		/// Writes a 32-bit value at the given offset.
		/// </summary>
		/// <param name="addressSpace">
		///		A constant representing either the memory or I/O address space.
		/// </param>
		/// <param name="offset">
		///		Offset relative to the start of the address space from which to
		///		begin writing.
		/// </param>
		/// <param name="data">
		///		32-bit value to be written.
		/// </param>
		public void Out32(AddressSpace addressSpace, long offset, int data)
		{
			CheckDisposedAndThrow();
			RbsImpl.Out32Ex(addressSpace, offset, data);
		}

		/// <summary>
		/// Reads a 64-bit value at the given offset.
		/// </summary>
		/// <param name="addressSpace">
		///		A constant representing either the memory or I/O address space.
		/// </param>
		/// <param name="offset">
		///		Offset relative to the start of the address space from which to
		///		begin reading.
		/// </param>
		/// <returns>
		///		Value read at the specified offset.
		/// </returns>
		public long In64(AddressSpace addressSpace, long offset)
		{
			CheckDisposedAndThrow();
			return RbsImpl.In64Ex(addressSpace, offset);
		}

		/// <summary>
		/// Reads a 32-bit value at the given offset.
		/// </summary>
		/// <param name="addressSpace">
		///		A constant representing either the memory or I/O address space.
		/// </param>
		/// <param name="offset">
		///		Offset relative to the start of the address space from which to
		///		begin reading.
		/// </param>
		/// <returns>
		///		Value read at the specified offset.
		/// </returns>
		public int In32(AddressSpace addressSpace, long offset)
		{
			CheckDisposedAndThrow();
			return RbsImpl.In32Ex(addressSpace, offset);
		}

		/// <summary>
		/// Reads a 16-bit value at the given offset.
		/// </summary>
		/// <param name="addressSpace">
		///		A constant representing either the memory or I/O address space.
		/// </param>
		/// <param name="offset">
		///		Offset relative to the start of the address space from which to
		///		begin reading.
		/// </param>
		/// <returns>
		///		Value read at the specified offset.
		/// </returns>
		public short In16(AddressSpace addressSpace, long offset)
		{
			CheckDisposedAndThrow();
			return RbsImpl.In16Ex(addressSpace, offset);
		}

		/// <summary>
		/// Reads an 8-bit value at the given offset.
		/// </summary>
		/// <param name="addressSpace">
		///		A constant representing either the memory or I/O address space.
		/// </param>
		/// <param name="offset">
		///		Offset relative to the start of the address space from which to
		///		begin reading.
		/// </param>
		/// <returns>
		///		Value read at the specified offset.
		/// </returns>
		public byte In8(AddressSpace addressSpace, long offset)
		{
			CheckDisposedAndThrow();
			return RbsImpl.In8Ex(addressSpace, offset);
		}

		/// <summary>
		/// Reads a buffer of 64-bit values at the given offset.
		/// </summary>
		/// <param name="addressSpace">
		///		A constant representing either the memory or I/O address space.
		/// </param>
		/// <param name="offset">
		///		Offset relative to the start of the address space from which to
		///		begin reading.
		/// </param>
		/// <param name="length">
		///		Number of 64-bit values to be read.
		/// </param>
		/// <returns>
		///		Buffer of values read at the specified offset.
		/// </returns>
		public long[] MoveIn64(AddressSpace addressSpace, long offset, int length)
		{
			CheckDisposedAndThrow();
			return RbsImpl.MoveIn64Ex(addressSpace, offset, length);
		}

		/// <summary>
		/// Reads a buffer of 32-bit values at the given offset.
		/// </summary>
		/// <param name="addressSpace">
		///		A constant representing either the memory or I/O address space.
		/// </param>
		/// <param name="offset">
		///		Offset relative to the start of the address space from which to
		///		begin reading.
		/// </param>
		/// <param name="length">
		///		Number of 32-bit values to be read.
		/// </param>
		/// <returns>
		///		Buffer of values read at the specified offset.
		/// </returns>
		public int[] MoveIn32(AddressSpace addressSpace, long offset, int length)
		{
			CheckDisposedAndThrow();
			return RbsImpl.MoveIn32Ex(addressSpace, offset, length);
		}

		/// <summary>
		/// Reads a buffer of 16-bit values at the given offset.
		/// </summary>
		/// <param name="addressSpace">
		///		A constant representing either the memory or I/O address space.
		/// </param>
		/// <param name="offset">
		///		Offset relative to the start of the address space from which to
		///		begin reading.
		/// </param>
		/// <param name="length">
		///		Number of 16-bit values to be read.
		/// </param>
		/// <returns>
		///		Buffer of values read at the specified offset.
		/// </returns>
		public short[] MoveIn16(AddressSpace addressSpace, long offset, int length)
		{
			CheckDisposedAndThrow();
			return RbsImpl.MoveIn16Ex(addressSpace, offset, length);
		}

		/// <summary>
		/// Reads a buffer of 8-bit values at the given offset.
		/// </summary>
		/// <param name="addressSpace">
		///		A constant representing either the memory or I/O address space.
		/// </param>
		/// <param name="offset">
		///		Offset relative to the start of the address space from which to
		///		begin reading.
		/// </param>
		/// <param name="length">
		///		Number of 8-bit values to be read.
		/// </param>
		/// <returns>
		///		Buffer of values read at the specified offset.
		/// </returns>
		public byte[] MoveIn8(AddressSpace addressSpace, long offset, int length)
		{
			CheckDisposedAndThrow();
			return RbsImpl.MoveIn8Ex(addressSpace, offset, length);
		}

		/// <summary>
		/// Writes a buffer of 64-bit values at the given offset.
		/// </summary>
		/// <param name="addressSpace">
		///		A constant representing either the memory or I/O address space.
		/// </param>
		/// <param name="offset">
		///		Offset relative to the start of the address space from which to
		///		begin writing.
		/// </param>
		/// <param name="length">
		///		Number of 64-bit values to be written.
		/// </param>
		/// <param name="dataToMove">
		///		Buffer of 64-bit values to be written.
		/// </param>
		public void MoveOut64(AddressSpace addressSpace, long offset, int length, long[] dataToMove)
		{
			CheckDisposedAndThrow();
			RbsImpl.MoveOut64Ex(addressSpace, offset, length, dataToMove);
		}

		/// <summary>
		/// Writes a buffer of 32-bit values at the given offset.
		/// </summary>
		/// <param name="addressSpace">
		///		A constant representing either the memory or I/O address space.
		/// </param>
		/// <param name="offset">
		///		Offset relative to the start of the address space from which to
		///		begin writing.
		/// </param>
		/// <param name="length">
		///		Number of 32-bit values to be written.
		/// </param>
		/// <param name="dataToMove">
		///		Buffer of 32-bit values to be written.
		/// </param>
		public void MoveOut32(AddressSpace addressSpace, long offset, int length, int[] dataToMove)
		{
			CheckDisposedAndThrow();
			RbsImpl.MoveOut32Ex(addressSpace, offset, length, dataToMove);
		}
	}
}
