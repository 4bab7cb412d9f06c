/*
 * Wraps a registered COM class by CLSID so that constructing it creates the COM object. Each
 * extern method is routed by the runtime to the matching member of the object's interface, with no
 * managed body. String editions are marshaled as BSTR and versions as three separate ints.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NationalInstruments.Internal
{
	/// <summary>
	/// ClassInterfaceType.None means members are reached only through implemented interfaces, not a
	/// generated class interface.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport]
	[ComVisible(true)]
	[Guid("DF639EFF-CAD4-47BB-87A4-7FE05E4F26A8")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class CLManagerClass : ICLManager, CLManager
	{
		/// <summary>
		/// DispIds 1 to 5 must match ICLManager so late-bound calls reach the same members.
		/// </summary>
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern virtual int DoLicenseCheckout([MarshalAs(UnmanagedType.BStr), In] string licenseEdition, [In] int majorVer, [In] int minorVer, [In] int maintVer, [In] bool startDemo, [In] bool anyDemo);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern virtual void DoLicenseCheckin([MarshalAs(UnmanagedType.BStr), In] string licenseEdition, [In] int majorVer, [In] int minorVer, [In] int maintVer);

		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern virtual void DoAllLicenseCheckin([In] int majorVer, [In] int minorVer, [In] int maintVer);

		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern virtual void UpdateLastCheckoutTime();

		/// <summary>
		/// Returns an int count for one edition and version, computed by the COM object.
		/// </summary>
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern virtual int GetNumberOfCheckouts([MarshalAs(UnmanagedType.BStr), In] string licenseEdition, [In] int majorVer, [In] int minorVer, [In] int maintVer);
	}
}
