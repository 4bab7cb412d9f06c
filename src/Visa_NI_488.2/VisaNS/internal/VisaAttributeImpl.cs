/*
 * Reads and writes VISA attributes on a single handle. The integer and Boolean accessors all pass
 * through one 64-bit get or set, narrowing or widening the value at that boundary, while strings
 * and byte arrays use their own VISA calls. Every call's status goes through CheckStatusAndThrow,
 * which lets the error checker throw and otherwise tells subscribers the new status through
 * LastStatusNeedsUpdate.
 */
using System;
using System.Text;

namespace NationalInstruments.VisaNS.Internal
{
	/// <summary>
	/// Gets and sets the VISA attributes of a session or event context.
	/// </summary>
	internal class VisaAttributeImpl
	{
		/// <summary>
		/// Capacity of the StringBuilder that receives a string attribute.
		/// </summary>
		private const int MaxAttributeStringLength = 256;

		private VisaHandle _handle;
		private LastStatusNeedsUpdateEventHandler _lastStatusNeedsUpdateEvent;
		private object _lastStatusNeedsUpdateEventSyncRoot = new object();

		/// <summary>
		/// Raised after each attribute operation to let the owner update its last VISA status.
		/// </summary>
		public event LastStatusNeedsUpdateEventHandler LastStatusNeedsUpdate
		{
			add
			{
				// Subscription changes are locked so concurrent add and remove calls don't lose
				// handlers.
				lock (_lastStatusNeedsUpdateEventSyncRoot)
				{
					_lastStatusNeedsUpdateEvent += value;
				}
			}
			remove
			{
				lock (_lastStatusNeedsUpdateEventSyncRoot)
				{
					_lastStatusNeedsUpdateEvent -= value;
				}
			}
		}

		public VisaAttributeImpl(VisaHandle handle)
		{
			_handle = handle;
		}

		public byte GetAttributeByte(AttributeType attribute)
		{
			// The narrowing cast keeps the low 8 bits, so 0x1FF reads as 0xFF.
			return (byte)GetAttributeUInt64(attribute);
		}

		public short GetAttributeInt16(AttributeType attribute)
		{
			// The low 16 bits are reinterpreted as signed: 0xFFFF reads as -1.
			return (short)GetAttributeUInt64(attribute);
		}

		public int GetAttributeInt32(AttributeType attribute)
		{
			return (int)GetAttributeUInt64(attribute);
		}

		public long GetAttributeInt64(AttributeType attribute)
		{
			return (long)GetAttributeUInt64(attribute);
		}

		public bool GetAttributeBoolean(AttributeType attribute)
		{
			// Any nonzero value reads as true.
			return GetAttributeUInt64(attribute) != 0;
		}

		public string GetAttributeString(AttributeType attribute)
		{
			StringBuilder attributeValue = new StringBuilder(MaxAttributeStringLength);
			CheckStatusAndThrow(VisaDll.GetAttributeString(_handle, attribute, attributeValue));
			return attributeValue.ToString();
		}

		public byte[] GetAttributeByteArray(AttributeType attribute, int bufferSizeToCreate)
		{
			byte[] attributeValue;
			CheckStatusAndThrow(VisaDll.GetAttributeByteArray(_handle, attribute, out attributeValue, bufferSizeToCreate));
			return attributeValue;
		}

		public void SetAttributeByte(AttributeType attribute, byte attributeValue)
		{
			SetAttributeUInt64(attribute, attributeValue);
		}

		public void SetAttributeInt16(AttributeType attribute, short attributeValue)
		{
			// Going through ushort zero-extends: -1 is sent as 0xFFFF, not as 64 set bits.
			SetAttributeUInt64(attribute, (ushort)attributeValue);
		}

		public void SetAttributeInt32(AttributeType attribute, int attributeValue)
		{
			// Likewise -1 is sent as 0xFFFFFFFF.
			SetAttributeUInt64(attribute, (uint)attributeValue);
		}

		public void SetAttributeInt64(AttributeType attribute, long attributeValue)
		{
			// A long is reinterpreted whole, so -1 is sent as 0xFFFFFFFFFFFFFFFF.
			SetAttributeUInt64(attribute, (ulong)attributeValue);
		}

		public void SetAttributeBoolean(AttributeType attribute, bool attributeValue)
		{
			SetAttributeUInt64(attribute, attributeValue ? 1UL : 0UL);
		}

		public void SetAttributeString(AttributeType attribute, string attributeValue)
		{
			CheckStatusAndThrow(VisaDll.SetAttributeString(_handle, attribute, attributeValue));
		}

		private ulong GetAttributeUInt64(AttributeType attribute)
		{
			ulong attributeValue;
			CheckStatusAndThrow(VisaDll.GetAttributeUInt64(_handle, attribute, out attributeValue));
			return attributeValue;
		}

		private void SetAttributeUInt64(AttributeType attribute, ulong attributeValue)
		{
			CheckStatusAndThrow(VisaDll.SetAttributeUInt64(_handle, attribute, attributeValue));
		}

		private void CheckStatusAndThrow(int status)
		{
			// If the error checker throws here, subscribers are not told the status.
			ErrorChecker.CheckStatusAndThrow(status, _handle);

			LastStatusNeedsUpdateEventHandler handler;
			// The delegate is copied under the lock and invoked outside it, so handlers run
			// without the lock held and a concurrent remove cannot empty it between the check and
			// the call.
			lock (_lastStatusNeedsUpdateEventSyncRoot)
			{
				handler = _lastStatusNeedsUpdateEvent;
			}
			if (handler != null)
				handler(this, new LastStatusNeedsUpdateEventArgs((VisaStatusCode)status));
		}
	}
}
