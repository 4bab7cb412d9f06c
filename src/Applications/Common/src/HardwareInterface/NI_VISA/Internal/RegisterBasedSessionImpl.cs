/*
 * Performs register-level I/O on behalf of a session: 8-, 16-, 32- and 64-bit single reads and
 * writes, block moves, two address-increment attributes, DMA permission and trigger assertion.
 * Each I/O method passes the session's Handle to the matching VisaDll function and hands the
 * returned status to the session's CheckStatusAndThrow before returning any data. The attribute
 * and trigger members go through the session's attribute accessors or its Common object. The only
 * state is the session reference, so every call acts on whatever that session currently holds. The
 * Ex variants differ only in taking a 64-bit offset.
 */
namespace NationalInstruments.VisaNS.Internal {
	/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl"]/*' />
	internal class RegisterBasedSessionImpl {
		/// <summary>
		/// Set once in the constructor and never reassigned. A null session is not rejected there;
		/// the first member that uses it then throws NullReferenceException.
		/// </summary>
		private Session _session;

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.RegisterBasedSessionImpl"]/*' />
		public RegisterBasedSessionImpl(Session s) {
			_session = s;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.DestinationIncrement"]/*' />
		public int DestinationIncrement {
			// Every get and set goes straight to the session attribute with no local copy, so a
			// value changed elsewhere on the same session is seen at once.
			get { return _session.GetAttributeInt32(AttributeType.DestIncrement); }
			set { _session.SetAttributeInt32(AttributeType.DestIncrement, value); }
		}
		
		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.SourceIncrement"]/*' />
		public int SourceIncrement {
			get { return _session.GetAttributeInt32(AttributeType.SrcIncrement); }
			set{ _session.SetAttributeInt32(AttributeType.SrcIncrement, value); }
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.AllowDma"]/*' />
		public bool AllowDma {
			// Forwarded to the session's Common object, so this value and the one seen through
			// Common are the same setting.
			get { return _session.Common.AllowDma; }
			set { _session.Common.AllowDma = value; }
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.AssertTrigger"]/*' />
		public void AssertTrigger(short protocol) {
			// The protocol value is passed through unchanged. PxiSession reserves and releases
			// trigger lines by calling this with its own protocol constants.
			_session.Common.AssertTrigger(protocol);
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.In8"]/*' />
		public byte In8(AddressSpace addressSpace, int offset) {
			// Filled by the native call through the out parameter. It is returned only if
			// CheckStatusAndThrow does not throw, so a failed read never reaches the caller as a
			// value.
			byte value;
			_session.CheckStatusAndThrow(VisaDll.viIn8(_session.Handle, addressSpace, offset, out value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.In8Ex"]/*' />
		public byte In8Ex(AddressSpace addressSpace, long offset) {
			// Same as In8 but with a long offset, so offsets above Int32.MaxValue can be reached,
			// for example 0x100000000 (4294967296), which does not fit the int overload.
			byte value;
			_session.CheckStatusAndThrow(VisaDll.viIn8Ex(_session.Handle, addressSpace, offset, out value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.In16"]/*' />
		public short In16(AddressSpace addressSpace, int offset) {
			short value;
			_session.CheckStatusAndThrow(VisaDll.viIn16(_session.Handle, addressSpace, offset, out value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.In16Ex"]/*' />
		public short In16Ex(AddressSpace addressSpace, long offset) {
			short value;
			_session.CheckStatusAndThrow(VisaDll.viIn16Ex(_session.Handle, addressSpace, offset, out value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.In32"]/*' />
		public int In32(AddressSpace addressSpace, int offset) {
			int value;
			_session.CheckStatusAndThrow(VisaDll.viIn32(_session.Handle, addressSpace, offset, out value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.In32Ex"]/*' />
		public int In32Ex(AddressSpace addressSpace, long offset) {
			int value;
			_session.CheckStatusAndThrow(VisaDll.viIn32Ex(_session.Handle, addressSpace, offset, out value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.In64"]/*' />
		public long In64(AddressSpace addressSpace, int offset) {
			// The 64-bit read still takes an int offset; use In64Ex when the offset needs more
			// than 32 bits.
			long value;
			_session.CheckStatusAndThrow(VisaDll.viIn64(_session.Handle, addressSpace, offset, out value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.In64Ex"]/*' />
		public long In64Ex(AddressSpace addressSpace, long offset) {
			long value;
			_session.CheckStatusAndThrow(VisaDll.viIn64Ex(_session.Handle, addressSpace, offset, out value));
			return value;
		}
		
		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveIn8"]/*' />
		public byte[] MoveIn8(AddressSpace addressSpace, int offset, int length) {
			// Length counts elements, not bytes. A negative length makes the array allocation
			// throw OverflowException before any native call. A length of 0 gives an empty array,
			// and the native call is still made.
			byte[] value = new byte[length];
			// The native call fills the managed array in place. The array is returned only after
			// the status check passes.
			_session.CheckStatusAndThrow(VisaDll.viMoveIn8(_session.Handle, addressSpace, offset, length, value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveIn8Ex"]/*' />
		public byte[] MoveIn8Ex(AddressSpace addressSpace, long offset, int length) {
			byte[] value = new byte[length];
			_session.CheckStatusAndThrow(VisaDll.viMoveIn8Ex(_session.Handle, addressSpace, offset, length, value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveIn16"]/*' />
		public short[] MoveIn16(AddressSpace addressSpace, int offset, int length) {
			// For 16-bit elements the buffer holds length shorts, so a length of 4 moves 8 bytes;
			// the 32- and 64-bit variants scale the same way, by 4 and 8 bytes per element.
			short[] value = new short[length];
			_session.CheckStatusAndThrow(VisaDll.viMoveIn16(_session.Handle, addressSpace, offset, length, value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveIn16Ex"]/*' />
		public short[] MoveIn16Ex(AddressSpace addressSpace, long offset, int length) {
			// Same as MoveIn16 except for the long offset; the element count is still an int.
			short[] value = new short[length];
			_session.CheckStatusAndThrow(VisaDll.viMoveIn16Ex(_session.Handle, addressSpace, offset, length, value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveIn32"]/*' />
		public int[] MoveIn32(AddressSpace addressSpace, int offset, int length) {
			// A fresh array is allocated on every call, so repeated reads of large blocks allocate
			// each time.
			int[] value = new int[length];
			_session.CheckStatusAndThrow(VisaDll.viMoveIn32(_session.Handle, addressSpace, offset, length, value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveIn32Ex"]/*' />
		public int[] MoveIn32Ex(AddressSpace addressSpace, long offset, int length) {
			int[] value = new int[length];
			_session.CheckStatusAndThrow(VisaDll.viMoveIn32Ex(_session.Handle, addressSpace, offset, length, value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveIn64"]/*' />
		public long[] MoveIn64(AddressSpace addressSpace, int offset, int length) {
			long[] value = new long[length];
			_session.CheckStatusAndThrow(VisaDll.viMoveIn64(_session.Handle, addressSpace, offset, length, value));
			return value;
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveIn64Ex"]/*' />
		public long[] MoveIn64Ex(AddressSpace addressSpace, long offset, int length) {
			// The largest block form: 8 bytes per element at a 64-bit offset.
			long[] value = new long[length];
			_session.CheckStatusAndThrow(VisaDll.viMoveIn64Ex(_session.Handle, addressSpace, offset, length, value));
			return value;
		}
		
		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveOut8"]/*' />
		public void MoveOut8(AddressSpace addressSpace, int offset, int length, byte[] dataToMove) {
			// The caller's array and length go to the native call as given; nothing is copied or
			// checked here before the call.
			_session.CheckStatusAndThrow(VisaDll.viMoveOut8(_session.Handle, addressSpace, offset, length, dataToMove));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveOut8Ex"]/*' />
		public void MoveOut8Ex(AddressSpace addressSpace, long offset, int length, byte[] dataToMove) {
			// The long-offset form of MoveOut8; status handling is the same as in every other
			// method in this class.
			_session.CheckStatusAndThrow(VisaDll.viMoveOut8Ex(_session.Handle, addressSpace, offset, length, dataToMove));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveOut16"]/*' />
		public void MoveOut16(AddressSpace addressSpace, int offset, int length, short[] dataToMove) {
			_session.CheckStatusAndThrow(VisaDll.viMoveOut16(_session.Handle, addressSpace, offset, length, dataToMove));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveOut16Ex"]/*' />
		public void MoveOut16Ex(AddressSpace addressSpace, long offset, int length, short[] dataToMove) {
			_session.CheckStatusAndThrow(VisaDll.viMoveOut16Ex(_session.Handle, addressSpace, offset, length, dataToMove));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveOut32"]/*' />
		public void MoveOut32(AddressSpace addressSpace, int offset, int length, int[] dataToMove) {
			// For 32-bit elements a length of 3 writes 12 bytes from the start of dataToMove.
			_session.CheckStatusAndThrow(VisaDll.viMoveOut32(_session.Handle, addressSpace, offset, length, dataToMove));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveOut32Ex"]/*' />
		public void MoveOut32Ex(AddressSpace addressSpace, long offset, int length, int[] dataToMove) {
			_session.CheckStatusAndThrow(VisaDll.viMoveOut32Ex(_session.Handle, addressSpace, offset, length, dataToMove));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveOut64"]/*' />
		public void MoveOut64(AddressSpace addressSpace, int offset, int length, long[] dataToMove) {
			_session.CheckStatusAndThrow(VisaDll.viMoveOut64(_session.Handle, addressSpace, offset, length, dataToMove));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.MoveOut64Ex"]/*' />
		public void MoveOut64Ex(AddressSpace addressSpace, long offset, int length, long[] dataToMove) {
			// The last block write; like all writes it returns nothing and reports failure only
			// through CheckStatusAndThrow.
			_session.CheckStatusAndThrow(VisaDll.viMoveOut64Ex(_session.Handle, addressSpace, offset, length, dataToMove));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.Out8"]/*' />
		public void Out8(AddressSpace addressSpace, int offset, byte data) {
			// A single-value write; the status check is the only result, so success is silent.
			_session.CheckStatusAndThrow(VisaDll.viOut8(_session.Handle, addressSpace, offset, data));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.Out8Ex"]/*' />
		public void Out8Ex(AddressSpace addressSpace, long offset, byte data) {
			_session.CheckStatusAndThrow(VisaDll.viOut8Ex(_session.Handle, addressSpace, offset, data));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.Out16"]/*' />
		public void Out16(AddressSpace addressSpace, int offset, short data) {
			_session.CheckStatusAndThrow(VisaDll.viOut16(_session.Handle, addressSpace, offset, data));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.Out16Ex"]/*' />
		public void Out16Ex(AddressSpace addressSpace, long offset, short data) {
			// Same as Out16 but with a long offset for addresses beyond the int range.
			_session.CheckStatusAndThrow(VisaDll.viOut16Ex(_session.Handle, addressSpace, offset, data));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.Out32"]/*' />
		public void Out32(AddressSpace addressSpace, int offset, int data) {
			_session.CheckStatusAndThrow(VisaDll.viOut32(_session.Handle, addressSpace, offset, data));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.Out32Ex"]/*' />
		public void Out32Ex(AddressSpace addressSpace, long offset, int data) {
			_session.CheckStatusAndThrow(VisaDll.viOut32Ex(_session.Handle, addressSpace, offset, data));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.Out64"]/*' />
		public void Out64(AddressSpace addressSpace, int offset, long data) {
			// Takes an int offset even though the data is 64-bit; Out64Ex covers larger offsets.
			_session.CheckStatusAndThrow(VisaDll.viOut64(_session.Handle, addressSpace, offset, data));
		}

		/// <include file='Doc/en-US/Internal.RegisterBasedSessionImpl.cs.xml' path='docs/doc[@for="RegisterBasedSessionImpl.Out64Ex"]/*' />
		public void Out64Ex(AddressSpace addressSpace, long offset, long data) {
			// The widest write: a long value at a long offset.
			_session.CheckStatusAndThrow(VisaDll.viOut64Ex(_session.Handle, addressSpace, offset, data));
		}
	}
}
