/*
 * A message-based VISA session for TCP/IP instruments. It optionally checks that the resource is
 * of the TCP/IP instrument type, and exposes the device name, address and host name. Flush and
 * buffer sizing check disposal and then forward to the shared Common object.
 */
namespace NationalInstruments.VisaNS {
	using System.Net;
	using System.Security.Permissions;

	#region TcpipSession Class
	
	/// <include file='Doc/en-US/TcpipSession.cs.xml' path='docs/doc[@for="TcpipSession"]/*' />
	public class TcpipSession : MessageBasedSession {
		/// <summary>
		/// Used as the expected resource type only when checkResourceType is true; otherwise null
		/// is passed.
		/// </summary>
		private const string ResourceIdentifierName = "TCPIP INSTR";
		
		/// <include file='Doc/en-US/TcpipSession.cs.xml' path='docs/doc[@for="TcpipSession.TcpipSession"]/*' />
		public TcpipSession(string resourceName) : this(resourceName, DefaultAccessMode, DefaultOpenTimeout, true) {
		}

		/// <include file='Doc/en-US/TcpipSession.cs.xml' path='docs/doc[@for="TcpipSession.TcpipSession1"]/*' />
		[SocketPermission(SecurityAction.Demand, Unrestricted=true)]
		public TcpipSession(string resourceName, AccessModes accessMode, int openTimeout, bool checkResourceType) : 
													base(resourceName, accessMode, openTimeout, checkResourceType ? ResourceIdentifierName : null) { 
		}
		
		/// <include file='Doc/en-US/TcpipSession.cs.xml' path='docs/doc[@for="TcpipSession.DeviceName"]/*' />
		public string DeviceName {
			get { return GetAttributeString(AttributeType.TcpipDeviceName); }
		}

		/// <include file='Doc/en-US/TcpipSession.cs.xml' path='docs/doc[@for="TcpipSession.Address"]/*' />
		public string Address {
			get {
				// The Common-backed members check disposal first; DeviceName reads its attribute
				// directly instead.
				CheckDisposedAndThrow();
				return Common.Address;
			}
		}
		
		/// <include file='Doc/en-US/TcpipSession.cs.xml' path='docs/doc[@for="TcpipSession.HostName"]/*' />
		public string HostName {
			get {
				CheckDisposedAndThrow();
				return Common.HostName; 
			}
		}
	
		/// <include file='Doc/en-US/TcpipSession.cs.xml' path='docs/doc[@for="TcpipSession.Flush"]/*' />	
		public void Flush(BufferTypes mask, bool discard) {
			// Mask selects which buffers are affected; discard is passed through to Common
			// unchanged.
			CheckDisposedAndThrow();
			Common.Flush(mask, discard);
		}

		/// <include file='Doc/en-US/TcpipSession.cs.xml' path='docs/doc[@for="TcpipSession.SetBufferSize"]/*' />	
		public void SetBufferSize(BufferTypes mask, int size) {
			CheckDisposedAndThrow();
			// The size is forwarded without a range check here; any rejection comes from Common.
			Common.SetBufferSize(mask, size);
		}
	}
	
	#endregion
}
