/*
 * Declares the COM interface for licence checkout and checkin by edition and major, minor and
 * maintenance version.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NationalInstruments.Internal
{
	/// <summary>
	/// The dual flag allows calls both through the vtable and through IDispatch by DispId.
	/// </summary>
	[ComImport]
	[Guid("FF568D72-35E1-4518-B240-118F334256FE")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
	[ComVisible(true)]
	public interface ICLManager
	{
		/// <summary>
		/// For a ComImport interface, declaration order sets the vtable slots, so reordering or
		/// inserting members here breaks calls into the COM object.
		/// </summary>
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int DoLicenseCheckout([MarshalAs(UnmanagedType.BStr), In] string licenseEdition, [In] int majorVer, [In] int minorVer, [In] int maintVer, [In] bool startDemo, [In] bool anyDemo);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void DoLicenseCheckin([MarshalAs(UnmanagedType.BStr), In] string licenseEdition, [In] int majorVer, [In] int minorVer, [In] int maintVer);

		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void DoAllLicenseCheckin([In] int majorVer, [In] int minorVer, [In] int maintVer);

		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void UpdateLastCheckoutTime();

		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int GetNumberOfCheckouts([MarshalAs(UnmanagedType.BStr), In] string licenseEdition, [In] int majorVer, [In] int minorVer, [In] int maintVer);
	}
}
