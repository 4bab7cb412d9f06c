/*
 * Wraps a native license-manager client library in static P/Invoke methods that choose at run time
 * between a 32-bit and a 64-bit build of the same C API. Most exports are declared twice, with one
 * entry point and two library file names. A public method of the same name reads Is64BitProcess,
 * forwards its arguments to the matching declaration and returns the native int status unchanged.
 * The static constructor sets Is64BitProcess and loads the matching library before any wrapper
 * runs, falling back to a directory read from the registry. Only the two expiry-time wrappers
 * reshape a value, turning a seconds count into a DateTime.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Microsoft.Win32;
using NationalInstruments.Internal;

namespace NationalInstruments.Restricted
{
    /// <summary>
    /// Holds only static members; the private constructor below keeps outside code from creating
    /// instances, so the class acts as a container for the interop calls. CLSCompliant(false) is
    /// needed because public signatures expose uint and UIntPtr, which are not CLS types.
    /// EditorBrowsableState.Never keeps the class out of IntelliSense listings even though it is
    /// public.
    /// </summary>
    [CLSCompliant(false)]
    [SecurityCritical]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class NiLmClientDLL
    {
        ///<summary>
        ///Status returned by NiLmClientDLL.ActivateHardware().
        ///</summary>
        public enum ActivateStatus
        {
            #region Public Fields

            /// <summary>
            /// The activation was successful.
            /// </summary>
            ActivateSuccess = 0x00000000,

            /// <summary>
            /// The activation is pending and will be completed offline.
            /// </summary>
            ActivatePending = 0x00000001,

            /// <summary>
            /// The activation was canceled by the user.
            /// </summary>
            ActivateCanceled = 0x00000002,

            /// <summary>
            /// The user doesn't have write privileges for the target to be activated.
            /// </summary>
            ActivateNoWriteAccessError = 0x00000003,

            /// <summary>
            /// The target channel to be activated was not found.
            /// </summary>
            ActivateNoTargetFoundError = 0x00000004,

            /// <summary>
            /// Failed to load an external required by the activation process (TSSubActivate.dll or MAXStatic.dll).
            /// </summary>
            ActivateDllLoadError = 0x00000005,

            /// <summary>
            /// The Host ID is invalid.
            /// </summary>
            ActivateInvalidHardwareHostIdError = 0x00000006,

            /// <summary>
            /// An unknown error occurred.
            /// </summary>
            ActivateUnknownError = 0x00000007

            #endregion
        }

        /// <summary>
        /// The result of batch activation for a single feature or an entire batch.
        /// </summary>
        public enum MultipleActivationResult
        {
            #region Public Fields

            /// <summary>
            /// The activation of all the licenses was successful.
            /// </summary>
            MultipleActivationSuccess = 0,

            /// <summary>
            /// Activation of at least one license failed.
            /// </summary>
            MultipleActivationFailures = 1,

            /// <summary>
            /// Activation of at least one license failed due to a network error.
            /// </summary>
            MultipleActivationFailureNetwork = 2,

            /// <summary>
            /// The batch activation failed at a particular serial number but subsequent registrations were aborted when
            /// we requested the user to cancel.
            /// </summary>
            MultipleActivationFailureAborted = 3,

            /// <summary>
            /// Failed to load an external required by the activation process (TSSubActivate.dll or MAXStatic.dll).
            /// </summary>
            MultipleActivationFailureDllLoad = 4

            #endregion
        }

        ///<summary>
        ///A single result from the set of batch operations.
        ///</summary>
        public enum ActivateHardwareCallbackStatus
        {
            #region Public Fields

            /// <summary>
            /// The operation was successful.
            /// </summary>
            ActivateHardwareCallbackSuccess = 0,

            /// <summary>
            /// The request was successful, but the serial number for the target was changed since the last registration of a
            /// license (used only by offline multiple-license activation).
            /// </summary>
            ActivateHardwareCallbackPreviousSerialNumberError = 1,

            /// <summary>
            /// Target doesn't have the required feature (used only by the hardware registration lookup service via
            /// NiLmClientDLL.ActivateMultipleFeaturesUi() and NiLmClientDLL.ActivateMultipleFeaturesSilent()).
            /// </summary>
            ActivateHardwareCallbackInvalidFeatureError = 2,

            /// <summary>
            /// Reserved.
            /// </summary>
            ActivateHardwareCallbackInvalidValueError = 3,

            /// <summary>
            /// The registration failed due to some custom error.
            /// </summary>
            ActivateHardwareCallbackCustomError = 4,

            /// <summary>
            /// The serial number specified for this license is a valid evaluation serial number.
            /// </summary>
            ActivateHardwareCallbackInvalidKeycodeError = 5

            #endregion
        }

        /// <summary>
        /// The status returned by NiLmClientDLL.StartupDialog.
        /// </summary>
        public enum SingleActivationResult
        {
            #region Public Fields

            /// <summary>
            /// The activation was successful.
            /// </summary>
            SingleActivationSuccess,

            /// <summary>
            /// The activation failed due to some error.
            /// </summary>
            SingleActivationFailure,

            /// <summary>
            /// A license file was not present on the client.
            /// </summary>
            SingleActivationLicenseFileNotPresent
            #endregion
        }

        /// <summary>
        /// True when the process runs with 8-byte pointers. It is assigned once, in the static
        /// constructor, and read by every dispatching wrapper. Because it is static readonly and
        /// set before any static member can be used, no wrapper ever sees it before it is set. It
        /// is internal, so other types in the assembly can branch on the same answer.
        /// </summary>
        internal static readonly bool Is64BitProcess;
        /// <summary>
        /// Bare file name, with no directory, of the 32-bit library. It has to be a const because
        /// DllImport attribute arguments must be compile-time constants. The static constructor
        /// uses the same constant to preload the file, so a later DllImport binding by this name
        /// can resolve to a module that is already in the process.
        /// </summary>
        const string LicenseManagerCDll32 = "nilmClient.dll";
        /// <summary>
        /// 64-bit counterpart of the name above. Each 64-suffixed extern names this file, and the
        /// static constructor picks it when IntPtr.Size is 8, so in a 64-bit process the
        /// dispatching wrappers bind through this name.
        /// </summary>
        const string LicenseManagerCDll64 = "nilmClient64.dll";
        /// <summary>
        /// Registry value name under the key below. Its string data gives the directory of the
        /// client library for the fallback load.
        /// </summary>
        private const string NILMClientPathKey = "ClientPath";
        /// <summary>
        /// Key path opened read-only under HKEY_LOCAL_MACHINE by the fallback. The string is
        /// verbatim, so each backslash is a literal path separator. Under Windows registry
        /// redirection, a 32-bit process on 64-bit Windows is served the WOW6432Node view of
        /// SOFTWARE, so processes of the two widths can read different ClientPath values.
        /// </summary>
        private const string NIRegistryLocation = @"SOFTWARE\National Instruments\License Manager";

        ///<summary>
        /// The callback used by the startup dialog to notify the UI that its information section just had its visibility
        /// changed.
        ///</summary>
        ///<param name="handle">The handle of the NI LM Client DLL which started the startup dialog.</param>
        ///<param name="startupDialog">The handle of the startup dialog which had its visbility changed.</param>
        ///<param name="mouseClickX">
        ///The X-coordinate of the click which caused the visibility, relative to the startup dialog.
        ///</param>
        ///<param name="mouseClickY">
        ///The Y-coordinate of the click which caused the visibility, relative to the startup dialog.
        ///</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void StartupDialogEvaluationInformationCallbackFn(uint handle, IntPtr startupDialog, 
            int mouseClickX, int mouseClickY);

        ///<summary>
        /// The possible results of calling NiLmClientDLL.CNiLmClient_IsUpdateServiceAllowed()
        ///</summary>
        public enum UpdateServiceResult
        {
            GrantedLocal = 1073807360, ///< The update service is allowed locally by a feature.
            GrantedServer = 1073807361, ///< The update service is allowed by the server.
            DeniedLocal = 1073807376, ///< The update service is explicitly blocked by a feature.
            DeniedServer = 1073807377, ///< The update service is explicitly blocked by the server.
            DeniedTimeout = 1073807378, ///< The update service availability timed out while contacting the server.
        }
        /// <summary>
        /// 32-bit binding of an export. Every pair in the class follows this shape: the same
        /// EntryPoint against two file names, ANSI string marshaling, and the Cdecl convention, in
        /// which the caller pops the arguments. The runtime binds a DllImport on its first call, so
        /// a declaration that its wrapper never calls never loads its file.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_IsBlockedGuest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_IsBlockedGuest32(int attribute,
                ref bool retVal);
        /// <summary>
        /// 64-bit binding of the same export. retVal is a ref bool, which default interop marshals
        /// as a pointer to a 4-byte Win32 BOOL, not a one-byte C++ bool. The native side therefore
        /// writes a BOOL-sized value, and because the parameter is ref, the caller has to assign
        /// retVal before calling.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_IsBlockedGuest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_IsBlockedGuest64(int attribute,
                ref bool retVal);
        /// <summary>
        /// Dispatches on Is64BitProcess: with 4-byte pointers the flag is false and the 32
        /// declaration runs; with IntPtr.Size 8 control falls through to the 64 one. The native int
        /// comes back unchanged, and retVal holds whatever the native side wrote. Nothing here
        /// inspects either value.
        /// </summary>
        public static int CNiLmClient_IsBlockedGuest(int attribute,
                ref bool retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_IsBlockedGuest32(attribute, ref retVal);
            return CNiLmClient_IsBlockedGuest64(attribute, ref retVal);
        }

        /// <summary>
        /// Same query with a showUI flag placed before attribute. Interop passes arguments by
        /// position, not by name, so the order here has to match the native parameter list exactly,
        /// or showUI and attribute would swap meaning.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_IsBlockedGuest2", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_IsBlockedGuest2_32(bool showUI,int attribute,
                ref bool retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_IsBlockedGuest2", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_IsBlockedGuest2_64(bool showUI, int attribute,
                ref bool retVal);
        /// <summary>
        /// Dispatching wrapper for the showUI variant. showUI, attribute and retVal reach the
        /// native call in the declared order on both paths.
        /// </summary>
        public static int CNiLmClient_IsBlockedGuest2(bool showUI, int attribute,
                ref bool retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_IsBlockedGuest2_32(showUI,attribute, ref retVal);
            return CNiLmClient_IsBlockedGuest2_64(showUI, attribute, ref retVal);
        }

        /// <summary>
        /// Each out string receives a native ANSI char pointer, which the interop marshaler turns
        /// into a new managed string after the call. The out enum is read back as its underlying
        /// integer, so a native value with no matching name still arrives as an unnamed enum value
        /// rather than an error.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_GetSerialNumbers", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_GetSerialNumbers32(out string serialNumber, out string displayName,
            out string productIdentifier, out NiLmTypeDLL.ActivationType activationType,
            int attribute,
                ref int retVal);
        /// <summary>
        /// The four out parameters need no initial value from the caller. retVal is ref, so the
        /// caller must assign it before the call, and the native side can both read and overwrite
        /// it.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_GetSerialNumbers", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_GetSerialNumbers64(out string serialNumber, out string displayName,
            out string productIdentifier, out NiLmTypeDLL.ActivationType activationType,
            int attribute,
                ref int retVal);
        /// <summary>
        /// Forwards the four out parameters, attribute and retVal to the declaration for the
        /// process width. C# requires every out argument to be definitely assigned when this method
        /// returns, and passing them straight through as out arguments to the extern satisfies that
        /// on both paths.
        /// </summary>
        public static int CNiLmClient_GetSerialNumbers(out string serialNumber, out string displayName,
            out string productIdentifier, out NiLmTypeDLL.ActivationType activationType,
            int attribute,
                ref int retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_GetSerialNumbers32(out serialNumber, out displayName, out productIdentifier, out activationType, attribute, ref retVal);
            return CNiLmClient_GetSerialNumbers64(out serialNumber, out displayName, out productIdentifier, out activationType, attribute, ref retVal);
        }
        /// <summary>
        /// Locale-aware form of the serial-number query. The NiLmTypeDLL.Locale sits between
        /// activationType and attribute. Because interop matches by position, moving it in one
        /// declaration but not the other would feed the native side wrong values in one process
        /// width only.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_GetSerialNumbers2", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_GetSerialNumbers2_32(out string serialNumber, out string displayName,
            out string productIdentifier, out NiLmTypeDLL.ActivationType activationType, NiLmTypeDLL.Locale locale,
            int attribute,
                ref int retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_GetSerialNumbers2", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_GetSerialNumbers2_64(out string serialNumber, out string displayName,
            out string productIdentifier, out NiLmTypeDLL.ActivationType activationType, NiLmTypeDLL.Locale locale,
            int attribute,
                ref int retVal);
        /// <summary>
        /// Dispatching wrapper for the locale-aware query. locale is forwarded in the same position
        /// on both paths.
        /// </summary>
        public static int CNiLmClient_GetSerialNumbers2(out string serialNumber, out string displayName,
            out string productIdentifier, out NiLmTypeDLL.ActivationType activationType, NiLmTypeDLL.Locale locale,
            int attribute,
                ref int retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_GetSerialNumbers2_32(out serialNumber, out displayName, out productIdentifier, out activationType, locale,attribute, ref retVal);
            return CNiLmClient_GetSerialNumbers2_64(out serialNumber, out displayName, out productIdentifier, out activationType, locale, attribute, ref retVal);
        }

        /// <summary>
        /// Takes no handle: only attribute goes in, and a BOOL comes back through retVal alongside
        /// the int status.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_LaunchLicenseManager", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_LaunchLicenseManager32(
            int attribute,
                ref bool retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_LaunchLicenseManager", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_LaunchLicenseManager64(
            int attribute,
                ref bool retVal);
        /// <summary>
        /// Dispatching wrapper. retVal is ref, so the caller initializes it and the native side may
        /// overwrite it.
        /// </summary>
        public static int CNiLmClient_LaunchLicenseManager(
            int attribute,
                ref bool retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_LaunchLicenseManager32(attribute, ref retVal);
            return CNiLmClient_LaunchLicenseManager64(attribute, ref retVal);
        }

        /// <summary>
        /// Writes text into a caller-supplied StringBuilder. The marshaler passes an ANSI buffer
        /// sized from the builder's capacity and copies its text back after the call. bufferSize is
        /// a UIntPtr, so it has the width of a native size_t in either build. The size passed
        /// should not exceed the builder's capacity: for example new StringBuilder(256) goes with
        /// (UIntPtr)256.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_GetComputerId", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_GetComputerId32(
            StringBuilder buffer, UIntPtr bufferSize, int attribute,
                ref UIntPtr retVal);
        /// <summary>
        /// 64-bit form. Here bufferSize and the pointed-to retVal are 8-byte values, matching a
        /// native size_t in a 64-bit library; in the 32 declaration they are 4 bytes.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_GetComputerId", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_GetComputerId64(
            StringBuilder buffer, UIntPtr bufferSize, int attribute,
                ref UIntPtr retVal);
        /// <summary>
        /// Forwards the buffer, its size and attribute. retVal is a ref UIntPtr, so the caller
        /// assigns it first and the native side may overwrite it.
        /// </summary>
        public static int CNiLmClient_GetComputerId(
            StringBuilder buffer, UIntPtr bufferSize, int attribute,
                ref UIntPtr retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_GetComputerId32(buffer, bufferSize, attribute, ref retVal);
            return CNiLmClient_GetComputerId64(buffer, bufferSize, attribute, ref retVal);
        }

        /// <summary>
        /// Exported without the CNiLmClient_ prefix, but uses the same buffer-and-size pattern as
        /// the computer-id query, filling the caller's StringBuilder with ANSI text.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "GetLicenseManagerPath", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetLicenseManagerPath32(StringBuilder buffer, UIntPtr bufferSize, int attribute,
            ref UIntPtr retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "GetLicenseManagerPath", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetLicenseManagerPath64(StringBuilder buffer, UIntPtr bufferSize, int attribute,
            ref UIntPtr retVal);
        /// <summary>
        /// Dispatching wrapper for the path query. The StringBuilder object the caller passed is
        /// the one filled on both paths.
        /// </summary>
        public static int GetLicenseManagerPath(StringBuilder buffer, UIntPtr bufferSize, int attribute,
            ref UIntPtr retVal)
        {
            if (!Is64BitProcess)
                return GetLicenseManagerPath32(buffer, bufferSize, attribute, ref retVal);
            return GetLicenseManagerPath64(buffer, bufferSize, attribute, ref retVal);
        }

        /// <summary>
        /// componentName travels as a temporary null-terminated ANSI copy, so characters outside
        /// the system ANSI code page may not survive the conversion. The three version ints go by
        /// value, and the four out strings come back as new managed strings.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "GetComponentInfo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetComponentInfo32(string componentName, int majorVersion, int minorVersion, int tinyVersion,
            out string packageIdentifier, out string productName,
                                        out string version, out string label, int attribute,
            ref int retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "GetComponentInfo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetComponentInfo64(string componentName, int majorVersion, int minorVersion, int tinyVersion,
            out string packageIdentifier, out string productName,
                                        out string version, out string label, int attribute,
            ref int retVal);
        /// <summary>
        /// The ten arguments keep the same order on both paths. Adding a parameter means editing
        /// both externs and both calls here together, or one process width would pass misaligned
        /// arguments.
        /// </summary>
        public static int GetComponentInfo(string componentName, int majorVersion, int minorVersion, int tinyVersion,
            out string packageIdentifier, out string productName,
                                        out string version, out string label, int attribute,
            ref int retVal)
        {
            if (!Is64BitProcess)
                return GetComponentInfo32(componentName, majorVersion, minorVersion, tinyVersion, out packageIdentifier, out productName, out version, out label, attribute, ref retVal);
            return GetComponentInfo64(componentName, majorVersion, minorVersion, tinyVersion, out packageIdentifier, out productName, out version, out label, attribute, ref retVal);

        }

        /// <summary>
        /// inSize and outSize are UIntPtr, so they widen with the process. The version triple and
        /// attribute are plain 32-bit ints in both builds.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "Initialize", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int Initialize32(byte input, UIntPtr inSize, byte output, UIntPtr outSize, int majorVersion,
                                       int minorVersion, int tinyVersion, int attribute);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "Initialize", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int Initialize64(byte input, UIntPtr inSize, byte output, UIntPtr outSize, int majorVersion,
                                       int minorVersion, int tinyVersion, int attribute);
        /// <summary>
        /// Dispatching wrapper. All eight arguments are value parameters, so nothing is written
        /// back to the caller and only the returned status carries the outcome.
        /// </summary>
        public static int Initialize(byte input, UIntPtr inSize, byte output, UIntPtr outSize, int majorVersion,
                                       int minorVersion, int tinyVersion, int attribute)
        {
            if (!Is64BitProcess)
                return Initialize32(input, inSize, output, outSize, majorVersion, minorVersion, tinyVersion, attribute);
            return Initialize64(input,inSize,output,outSize,majorVersion,minorVersion, tinyVersion, attribute);
        }

        /// <summary>
        /// The three version parts are ref parameters, so the native side writes through pointers
        /// into the caller's variables. majorVersion is an int while minorVersion and tinyVersion
        /// are uint, and C# requires the caller's variables to have exactly those types.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "GetDllVersion", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetDllVersion32(
            ref int majorVersion,
            ref uint minorVersion,
            ref uint tinyVersion, int attribute);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "GetDllVersion", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetDllVersion64(
            ref int majorVersion,
            ref uint minorVersion,
            ref uint tinyVersion, int attribute);
        /// <summary>
        /// Dispatching wrapper. Each ref argument is passed on by reference, so the caller's own
        /// variables receive the version numbers.
        /// </summary>
        public static int GetDllVersion(
            ref int majorVersion,
            ref uint minorVersion,
            ref uint tinyVersion, int attribute)
        {
            if (!Is64BitProcess)
                return GetDllVersion32(ref majorVersion, ref minorVersion, ref tinyVersion, attribute);
            return GetDllVersion64(ref majorVersion, ref minorVersion, ref tinyVersion, attribute);
        }

        /// <summary>
        /// Four switches go by value, each marshaled as a 4-byte BOOL, in the order
        /// clockRollbackAllowed, useSentries, enhancedSecurity, disableHeartbeats. Because they
        /// share one type, swapping two at a call site compiles cleanly but flips options silently.
        /// retVal is an out uint, so the caller needs no initial value.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_Create", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_Create32(bool clockRollbackAllowed, bool useSentries, 
            bool enhancedSecurity, bool disableHeartbeats, int attribute,
                out uint retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_Create", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_Create64(bool clockRollbackAllowed, bool useSentries,
            bool enhancedSecurity, bool disableHeartbeats, int attribute,
                out uint retVal);
        /// <summary>
        /// Forwards the four switches and attribute in the declared order and returns the native
        /// status. retVal is assigned on both paths through the out argument.
        /// </summary>
        public static int CNiLmClient_Create(bool clockRollbackAllowed, bool useSentries,
            bool enhancedSecurity, bool disableHeartbeats, int attribute, out uint retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_Create32(clockRollbackAllowed, useSentries, enhancedSecurity,
                                            disableHeartbeats, attribute, out retVal);
            return CNiLmClient_Create64(clockRollbackAllowed, useSentries, enhancedSecurity,
                                        disableHeartbeats, attribute, out retVal);
        }

        /// <summary>
        /// Same as the create call above, but with a NiLmTypeDLL.Locale as the first argument,
        /// ahead of the four switches.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_Create2", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_Create2_32(NiLmTypeDLL.Locale locale, bool clockRollbackAllowed, bool useSentries,
            bool enhancedSecurity, bool disableHeartbeats, int attribute,
                out uint retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_Create2", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_Create2_64(NiLmTypeDLL.Locale locale, bool clockRollbackAllowed, bool useSentries,
            bool enhancedSecurity, bool disableHeartbeats, int attribute,
                out uint retVal);
        /// <summary>
        /// Dispatching wrapper for the locale-aware create. The locale keeps its first position on
        /// both paths.
        /// </summary>
        public static int CNiLmClient_Create2(NiLmTypeDLL.Locale locale, bool clockRollbackAllowed, bool useSentries,
            bool enhancedSecurity, bool disableHeartbeats, int attribute,
                out uint retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_Create2_32(locale, clockRollbackAllowed, useSentries, enhancedSecurity,
                                              disableHeartbeats, attribute, out retVal);
            return CNiLmClient_Create2_64(locale, clockRollbackAllowed, useSentries, enhancedSecurity,
                                          disableHeartbeats, attribute, out retVal);
        }

        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_Close", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_Close32(out uint handle, int attribute);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_Close", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_Close64(out uint handle, int attribute);
        /// <summary>
        /// Forwards the caller's handle variable by reference, as an out argument, together with
        /// attribute. After the call that variable holds whatever the native side wrote to it.
        /// </summary>
        public static int CNiLmClient_Close(out uint handle, int attribute)
        {
            if (!Is64BitProcess)
                return CNiLmClient_Close32(out handle, attribute);
            return CNiLmClient_Close64(out handle, attribute);
        }

        /// <summary>
        /// Takes the handle by value and returns only the status; nothing comes back through
        /// parameters.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_ReloadLocalLicenses", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ReloadLocalLicenses32(uint handle, int attribute);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_ReloadLocalLicenses", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ReloadLocalLicenses64(uint handle, int attribute);
        /// <summary>
        /// Dispatching wrapper for reloading local licenses. The int from the native call is its
        /// only result.
        /// </summary>
        public static int CNiLmClient_ReloadLocalLicenses(uint handle, int attribute)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ReloadLocalLicenses32(handle, attribute);
            return CNiLmClient_ReloadLocalLicenses64(handle, attribute);
        }

        /// <summary>
        /// Names a feature by an ANSI string plus a major, minor and tiny triple. There is no out
        /// value, so the int status is the only result.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_Checkin", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_Checkin32(uint handle, string featureName, int majorVersion, int minorVersion,
            int tinyVersion, int attribute);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_Checkin", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_Checkin64(uint handle, string featureName, int majorVersion, int minorVersion,
            int tinyVersion, int attribute);
        /// <summary>
        /// Dispatching wrapper. Its six arguments go through by value on both paths.
        /// </summary>
        public static int CNiLmClient_Checkin(uint handle, string featureName, int majorVersion, int minorVersion,
            int tinyVersion, int attribute)
        {
            if (!Is64BitProcess)
                return CNiLmClient_Checkin32(handle, featureName, majorVersion, minorVersion, tinyVersion, attribute);
            return CNiLmClient_Checkin64(handle, featureName, majorVersion, minorVersion, tinyVersion, attribute);
        }

        /// <summary>
        /// Adds two BOOL flags, startDemo and anyDemo, after the version triple. retVal receives a
        /// uint from the native side.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_Checkout", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_Checkout32(uint handle, string featureName, int majorVersion, int minorVersion,
                                          int tinyVersion, bool startDemo, bool anyDemo, int attribute,
            out uint retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_Checkout", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_Checkout64(uint handle, string featureName, int majorVersion, int minorVersion,
                                          int tinyVersion, bool startDemo, bool anyDemo, int attribute,
            out uint retVal);
        /// <summary>
        /// Dispatching wrapper. The 32-bit call is split across lines but passes the same nine
        /// arguments, in the same order, as the 64-bit one.
        /// </summary>
        public static int CNiLmClient_Checkout(uint handle, string featureName, int majorVersion, int minorVersion,
                                          int tinyVersion, bool startDemo, bool anyDemo, int attribute,
            out uint retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_Checkout32(handle, featureName, majorVersion, minorVersion, tinyVersion, startDemo,
                                              anyDemo, attribute, out retVal);
            return CNiLmClient_Checkout64(handle, featureName, majorVersion, minorVersion, tinyVersion, startDemo, anyDemo, attribute, out retVal);
        }

        /// <summary>
        /// The out locale is marshaled as the underlying integer of the NiLmTypeDLL.Locale enum.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_GetLocale", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_GetLocale32(uint handle, int attribute,
            out NiLmTypeDLL.Locale retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_GetLocale", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_GetLocale64(uint handle, int attribute,
            out NiLmTypeDLL.Locale retVal);
        /// <summary>
        /// Dispatching wrapper for the locale query.
        /// </summary>
        public static int CNiLmClient_GetLocale(uint handle, int attribute,
            out NiLmTypeDLL.Locale retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_GetLocale32(handle, attribute, out retVal);
            return CNiLmClient_GetLocale64(handle, attribute, out retVal);
        }

        /// <summary>
        /// Sets a BOOL flag on the handle. IsLocalOnly below reads a flag back through ref bool,
        /// and neither wrapper caches anything, so each query goes to the native side again.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_SetLocalOnly", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_SetLocalOnly32(uint handle, bool localOnly, int attribute);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_SetLocalOnly", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_SetLocalOnly64(uint handle, bool localOnly, int attribute);
        public static int CNiLmClient_SetLocalOnly(uint handle, bool localOnly, int attribute)
        {
            if (!Is64BitProcess)
                return CNiLmClient_SetLocalOnly32(handle, localOnly, attribute);
            return CNiLmClient_SetLocalOnly64(handle, localOnly, attribute);
        }

        /// <summary>
        /// Query counterpart of the setter above. retVal is ref, so the caller supplies an initial
        /// value that the native side overwrites.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_IsLocalOnly", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_IsLocalOnly32(uint handle, int attribute,
                ref bool retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_IsLocalOnly", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_IsLocalOnly64(uint handle, int attribute,
                ref bool retVal);
        public static int CNiLmClient_IsLocalOnly(uint handle, int attribute,
                ref bool retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_IsLocalOnly32(handle, attribute, ref retVal);
            return CNiLmClient_IsLocalOnly64(handle, attribute, ref retVal);
        }

        /// <summary>
        /// The out status is typed as ActivateStatus, whose named values run from 0 to 7. A native
        /// value outside that range still converts, just without a name, so a switch over the
        /// result needs a default case.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_ActivateFeature", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateFeature32(uint handle, string featureName, int majorVersion,
                                                         int minorVersion, int tinyVersion, int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_ActivateFeature", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateFeature64(uint handle, string featureName, int majorVersion,
                                                         int minorVersion, int tinyVersion, int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        /// <summary>
        /// Dispatching wrapper. The 32-bit call spreads its arguments over three lines but keeps
        /// the order of the 64-bit call.
        /// </summary>
        public static int CNiLmClient_ActivateFeature(uint handle, string featureName, int majorVersion,
                                                         int minorVersion, int tinyVersion, int attribute, out NiLmClientDLL.ActivateStatus retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ActivateFeature32(handle, featureName, majorVersion, minorVersion,
                                                     tinyVersion,
                                                     attribute, out retVal);
            return CNiLmClient_ActivateFeature64(handle, featureName, majorVersion, minorVersion, tinyVersion, attribute, out retVal);
        }

        /// <summary>
        /// Adds a second major, minor and tiny triple, the display version, after the feature's own
        /// version. The two triples are six adjacent ints with no type difference, so transposing
        /// them goes unnoticed by the compiler.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_ActivateFeature2",
                   CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateFeature2_32(uint handle, string featureName, int majorVersion,
                                                           int minorVersion, int tinyVersion,
                                                           int majorDisplayVersion, int minorDisplayVersion,
                                                           int tinyDisplayVersion, int attribute,
                                                           out NiLmClientDLL.ActivateStatus retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_ActivateFeature2",
                   CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateFeature2_64(uint handle, string featureName, int majorVersion,
                                                           int minorVersion, int tinyVersion,
                                                           int majorDisplayVersion, int minorDisplayVersion,
                                                           int tinyDisplayVersion, int attribute,
                                                           out NiLmClientDLL.ActivateStatus retVal);
        /// <summary>
        /// Dispatching wrapper for the display-version activation. All nine inputs go through in
        /// the declared order.
        /// </summary>
        public static int CNiLmClient_ActivateFeature2(uint handle, string featureName, int majorVersion,
                                                           int minorVersion, int tinyVersion,
                                                           int majorDisplayVersion, int minorDisplayVersion,
                                                           int tinyDisplayVersion, int attribute,
                                                           out NiLmClientDLL.ActivateStatus retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ActivateFeature2_32(handle, featureName, majorVersion, minorVersion, tinyVersion,
                                                       majorDisplayVersion, minorDisplayVersion, tinyDisplayVersion,
                                                       attribute, out retVal);
            return CNiLmClient_ActivateFeature2_64(handle, featureName, majorVersion, minorVersion, tinyVersion,
                                                   majorDisplayVersion, minorDisplayVersion, tinyDisplayVersion, attribute,
                                                   out retVal);
        }

        /// <summary>
        /// Activates by a component string and version triple instead of a feature name. The
        /// outcome arrives as ActivateStatus.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_ActivateComponent",
                   CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateComponent32(uint handle, string component, int majorVersion,
                                               int minorVersion, int tinyVersion, int attribute,
                                               out NiLmClientDLL.ActivateStatus retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_ActivateComponent",
                   CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateComponent64(uint handle, string component, int majorVersion,
                                               int minorVersion, int tinyVersion, int attribute,
                                               out NiLmClientDLL.ActivateStatus retVal);
        /// <summary>
        /// Dispatching wrapper for component activation.
        /// </summary>
        public static int CNiLmClient_ActivateComponent(uint handle, string component, int majorVersion,
                                               int minorVersion, int tinyVersion, int attribute,
                                               out NiLmClientDLL.ActivateStatus retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ActivateComponent32(handle, component, majorVersion, minorVersion, tinyVersion, attribute, out retVal);
            return CNiLmClient_ActivateComponent64(handle, component, majorVersion, minorVersion, tinyVersion, attribute, out retVal);
        }

        /// <summary>
        /// Identifies the target only by a family id string; no version is passed.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_ActivateFamily", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateFamily32(uint handle, string familyId, int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_ActivateFamily", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateFamily64(uint handle, string familyId, int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        /// <summary>
        /// Dispatching wrapper for family activation.
        /// </summary>
        public static int CNiLmClient_ActivateFamily(uint handle, string familyId, int attribute,
            out NiLmClientDLL.ActivateStatus retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ActivateFamily32(handle, familyId, attribute, out retVal);
            return CNiLmClient_ActivateFamily64(handle, familyId, attribute, out retVal);
        }

        /// <summary>
        /// Identifies the target by a product string, again with no version.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_ActivateProduct", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateProduct32(uint handle, string product, int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_ActivateProduct", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateProduct64(uint handle, string product, int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        /// <summary>
        /// Dispatching wrapper for product activation.
        /// </summary>
        public static int CNiLmClient_ActivateProduct(uint handle, string product, int attribute,
            out NiLmClientDLL.ActivateStatus retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ActivateProduct32(handle, product, attribute, out retVal);
            return CNiLmClient_ActivateProduct64(handle, product, attribute, out retVal);
        }

        /// <summary>
        /// Names no target at all: only the handle and attribute go in, with ActivateStatus coming
        /// back.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_ActivateAll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateAll32(uint handle, int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_ActivateAll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateAll64(uint handle, int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        /// <summary>
        /// Dispatching wrapper for the activate-all call.
        /// </summary>
        public static int CNiLmClient_ActivateAll(uint handle, int attribute,
            out NiLmClientDLL.ActivateStatus retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ActivateAll32(handle, attribute, out retVal);
            return CNiLmClient_ActivateAll64(handle, attribute, out retVal);
        }

        /// <summary>
        /// Parallel arrays: index i of productTypes, names and the three version arrays together
        /// describe one request, and size is the shared count. Arrays cross as pointers without
        /// their lengths, so each must hold at least size elements. With size 3, for instance, all
        /// five arrays need three or more entries.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_ActivateMultipleProductTypes", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleProductTypes32(uint handle, NiLmTypeDLL.ActivationType[] productTypes,
                                                          string[] names, int[] majorVersions, int[] minorVersions,
                                                          int[] tinyVersions, int size, int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_ActivateMultipleProductTypes", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleProductTypes64(uint handle, NiLmTypeDLL.ActivationType[] productTypes,
                                                          string[] names, int[] majorVersions, int[] minorVersions,
                                                          int[] tinyVersions, int size, int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        /// <summary>
        /// Dispatching wrapper. The arrays are passed on as the same objects, and this method
        /// neither copies them nor checks their lengths against size.
        /// </summary>
        public static int CNiLmClient_ActivateMultipleProductTypes(uint handle, NiLmTypeDLL.ActivationType[] productTypes,
                                                          string[] names, int[] majorVersions, int[] minorVersions,
                                                          int[] tinyVersions, int size, int attribute,
            out NiLmClientDLL.ActivateStatus retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ActivateMultipleProductTypes32(handle, productTypes, names, majorVersions, minorVersions, tinyVersions, size, attribute, out retVal);
            return CNiLmClient_ActivateMultipleProductTypes64(handle, productTypes, names, majorVersions, minorVersions, tinyVersions, size, attribute, out retVal);
        }

        /// <summary>
        /// Adds three display-version arrays after the tiny versions. All eight arrays are indexed
        /// in step and must each hold at least size entries.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32,
                   EntryPoint = "CNiLmClient_ActivateMultipleProductTypes2", CharSet = CharSet.Ansi,
                   CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleProductTypes2_32(uint handle, NiLmTypeDLL.ActivationType[] productTypes,
                                                         string[] names, int[] majorVersions, int[] minorVersions,
                                                         int[] tinyVersions, int[] majorDisplayVersions,
                                                         int[] minorDisplayVersions, int[] tinyDisplayVersions, int size,
                                                         int attribute, out NiLmClientDLL.ActivateStatus retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64,
           EntryPoint = "CNiLmClient_ActivateMultipleProductTypes2", CharSet = CharSet.Ansi,
           CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleProductTypes2_64(uint handle, NiLmTypeDLL.ActivationType[] productTypes,
                                                         string[] names, int[] majorVersions, int[] minorVersions,
                                                         int[] tinyVersions, int[] majorDisplayVersions,
                                                         int[] minorDisplayVersions, int[] tinyDisplayVersions, int size,
                                                         int attribute, out NiLmClientDLL.ActivateStatus retVal);
        /// <summary>
        /// Dispatching wrapper for the batch with display versions.
        /// </summary>
        public static int CNiLmClient_ActivateMultipleProductTypes2(uint handle, NiLmTypeDLL.ActivationType[] productTypes,
                                                         string[] names, int[] majorVersions, int[] minorVersions,
                                                         int[] tinyVersions, int[] majorDisplayVersions,
                                                         int[] minorDisplayVersions, int[] tinyDisplayVersions, int size,
                                                         int attribute, out NiLmClientDLL.ActivateStatus retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ActivateMultipleProductTypes2_32(handle, productTypes, names, majorVersions, minorVersions, tinyVersions, majorDisplayVersions, minorDisplayVersions, tinyDisplayVersions, size, attribute, out retVal);
            return CNiLmClient_ActivateMultipleProductTypes2_64(handle, productTypes, names, majorVersions, minorVersions, tinyVersions, majorDisplayVersions, minorDisplayVersions, tinyDisplayVersions, size, attribute, out retVal);
        }

        /// <summary>
        /// Feature-only batch: featureNames and the three version arrays run in parallel, with size
        /// as their shared count.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_ActivateMultipleFeatures", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleFeatures32(uint handle, string[] featureNames, int[] majorVersions,
                                                      int[] minorVersions, int[] tinyVersions, int size,
                                                      int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_ActivateMultipleFeatures", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleFeatures64(uint handle, string[] featureNames, int[] majorVersions,
                                                      int[] minorVersions, int[] tinyVersions, int size,
                                                      int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        /// <summary>
        /// Dispatching wrapper for the feature batch.
        /// </summary>
        public static int CNiLmClient_ActivateMultipleFeatures(uint handle, string[] featureNames, int[] majorVersions,
                                                      int[] minorVersions, int[] tinyVersions, int size,
                                                      int attribute,
            out NiLmClientDLL.ActivateStatus retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ActivateMultipleFeatures32(handle, featureNames, majorVersions, minorVersions,
                                                               tinyVersions, size, attribute, out retVal);
            return CNiLmClient_ActivateMultipleFeatures64(handle, featureNames, majorVersions, minorVersions, tinyVersions, size, attribute, out retVal);
        }

        /// <summary>
        /// Feature batch with display versions: seven parallel arrays, each holding at least size
        /// entries.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_ActivateMultipleFeatures2",
                   CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleFeatures2_32(uint handle, string[] featureNames,
                                                      int[] majorVersions, int[] minorVersions, int[] tinyVersions,
                                                      int[] majorDisplayVersions, int[] minorDisplayVersions,
                                                      int[] tinyDisplayVersions, int size, int attribute,
                                                      out NiLmClientDLL.ActivateStatus retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_ActivateMultipleFeatures2",
           CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleFeatures2_64(uint handle, string[] featureNames,
                                                      int[] majorVersions, int[] minorVersions, int[] tinyVersions,
                                                      int[] majorDisplayVersions, int[] minorDisplayVersions,
                                                      int[] tinyDisplayVersions, int size, int attribute,
                                                      out NiLmClientDLL.ActivateStatus retVal);
        /// <summary>
        /// Dispatching wrapper. The ten arguments keep the same order on both paths.
        /// </summary>
        public static int CNiLmClient_ActivateMultipleFeatures2(uint handle, string[] featureNames,
                                                      int[] majorVersions, int[] minorVersions, int[] tinyVersions,
                                                      int[] majorDisplayVersions, int[] minorDisplayVersions,
                                                      int[] tinyDisplayVersions, int size, int attribute,
                                                      out NiLmClientDLL.ActivateStatus retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ActivateMultipleFeatures2_32(handle, featureNames, majorVersions, minorVersions,
                                                                tinyVersions, majorDisplayVersions, minorDisplayVersions,
                                                                tinyDisplayVersions, size, attribute, out retVal);
            return CNiLmClient_ActivateMultipleFeatures2_64(handle, featureNames, majorVersions, minorVersions, tinyVersions, majorDisplayVersions, minorDisplayVersions, tinyDisplayVersions, size, attribute, out retVal);
        }

        /// <summary>
        /// Component batch, shaped like the feature batch: one name array and three version arrays
        /// sharing size.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_ActivateMultipleComponents", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleComponents32(uint handle, string[] components, int[] majorVersions,
                                                        int[] minorVersions, int[] tinyVersions, int size,
                                                        int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_ActivateMultipleComponents", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleComponents64(uint handle, string[] components, int[] majorVersions,
                                                        int[] minorVersions, int[] tinyVersions, int size,
                                                        int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        /// <summary>
        /// Dispatching wrapper for the component batch.
        /// </summary>
        public static int CNiLmClient_ActivateMultipleComponents(uint handle, string[] components, int[] majorVersions,
                                                        int[] minorVersions, int[] tinyVersions, int size,
                                                        int attribute,
            out NiLmClientDLL.ActivateStatus retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ActivateMultipleComponents32(handle, components, majorVersions, minorVersions,
                                                                tinyVersions, size, attribute, out retVal);
            return CNiLmClient_ActivateMultipleComponents64(handle, components, majorVersions, minorVersions, tinyVersions, size, attribute, out retVal);
        }

        /// <summary>
        /// Family batch: only familyIds and its count go in, with no versions.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_ActivateMultipleFamilies", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleFamilies32(uint handle, string[] familyIds, int size, int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_ActivateMultipleFamilies", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleFamilies64(uint handle, string[] familyIds, int size, int attribute,
            out NiLmClientDLL.ActivateStatus retVal);
        /// <summary>
        /// Dispatching wrapper for the family batch.
        /// </summary>
        public static int CNiLmClient_ActivateMultipleFamilies(uint handle, string[] familyIds, int size, int attribute,
            out NiLmClientDLL.ActivateStatus retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_ActivateMultipleFamilies32(handle, familyIds, size, attribute, out retVal);
            return CNiLmClient_ActivateMultipleFamilies64(handle, familyIds, size, attribute, out retVal);
        }

        /// <summary>
        /// Batch activation without a dialog. The three version arrays, featureNames and
        /// serialNumbers are parallel and sized by count, and two BOOLs decide whether user
        /// information is registered and whether a confirmation email is sent. Three values come
        /// back: returnedSuccessArray as a SingleActivationResult (0, 1 or 2 by declaration order),
        /// abortSignal as a BOOL, and retVal as a MultipleActivationResult from 0 to 4.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32,
                   EntryPoint = "CNiLmClient_ActivateMultipleFeaturesSilent", CharSet = CharSet.Ansi,
                   CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleFeaturesSilent32(uint handle, string[] featureNames,
                                                                int[] majorVersions, int[] minorVersions,
                                                                int[] tinyVersions, string[] serialNumbers, int count,
                                                                bool registerUserInformation, bool sendEmailConfirmation,
            out NiLmClientDLL.SingleActivationResult returnedSuccessArray,
                out bool abortSignal,
                                                                int attribute,
            out NiLmClientDLL.MultipleActivationResult retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64,
           EntryPoint = "CNiLmClient_ActivateMultipleFeaturesSilent", CharSet = CharSet.Ansi,
           CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_ActivateMultipleFeaturesSilent64(uint handle, string[] featureNames,
                                                                int[] majorVersions, int[] minorVersions,
                                                                int[] tinyVersions, string[] serialNumbers, int count,
                                                                bool registerUserInformation, bool sendEmailConfirmation,
            out NiLmClientDLL.SingleActivationResult returnedSuccessArray,
                out bool abortSignal,
                                                                int attribute,
            out NiLmClientDLL.MultipleActivationResult retVal);
        /// <summary>
        /// Dispatching wrapper. The out arguments are forwarded as out, so returnedSuccessArray,
        /// abortSignal and retVal are all assigned on both paths before return. For example, a
        /// retVal of 2 reads as MultipleActivationFailureNetwork.
        /// </summary>
        public static int CNiLmClient_ActivateMultipleFeaturesSilent(uint handle, string[] featureNames,
                                                                int[] majorVersions, int[] minorVersions,
                                                                int[] tinyVersions, string[] serialNumbers, int count,
                                                                bool registerUserInformation, bool sendEmailConfirmation,
            out NiLmClientDLL.SingleActivationResult returnedSuccessArray,
                out bool abortSignal,
                                                                int attribute,
            out NiLmClientDLL.MultipleActivationResult retVal)
        {
            if (!Is64BitProcess)
                return
                    CNiLmClient_ActivateMultipleFeaturesSilent32(handle, featureNames, majorVersions, minorVersions,
                                                                 tinyVersions, serialNumbers, count,
                                                                 registerUserInformation, sendEmailConfirmation,
                                                                 out returnedSuccessArray, out abortSignal, attribute,
                                                                 out retVal);
            return
                CNiLmClient_ActivateMultipleFeaturesSilent64(handle, featureNames, majorVersions, minorVersions,
                                                             tinyVersions, serialNumbers, count, registerUserInformation,
                                                             sendEmailConfirmation, out returnedSuccessArray,
                                                             out abortSignal, attribute, out retVal);
        }

        /// <summary>
        /// Startup dialog for one feature: a checkout feature and version, an activation feature
        /// and version, application and url strings, and a Cdecl callback. The delegate becomes a
        /// native function pointer for the call. If the native side may invoke it after returning,
        /// the caller has to keep the delegate referenced, because the garbage collector can
        /// reclaim a delegate that only native code holds.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_StartupDialogFeature", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_StartupDialogFeature32(uint handle,
            out NiLmClientDLL unusableClient, string checkoutFeature, int checkoutMajorVersion, int checkoutMinorVersion,
            int checkoutTinyVersion, string activateFeature,
            int activateMajorVersion, int activateMinorVersion, int activateTinyVersion, string application,
            string url, StartupDialogEvaluationInformationCallbackFn evaluationInformationCallback,
                bool evaluatable,
                bool exitable, int attribute,
            out uint retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_StartupDialogFeature", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_StartupDialogFeature64(uint handle,
            out NiLmClientDLL unusableClient, string checkoutFeature, int checkoutMajorVersion, int checkoutMinorVersion,
            int checkoutTinyVersion, string activateFeature,
            int activateMajorVersion, int activateMinorVersion, int activateTinyVersion, string application,
            string url, StartupDialogEvaluationInformationCallbackFn evaluationInformationCallback,
                bool evaluatable,
                bool exitable, int attribute,
            out uint retVal);
        /// <summary>
        /// Dispatching wrapper. evaluatable and exitable are BOOLs passed after the callback, and
        /// retVal receives a uint.
        /// </summary>
        public static int CNiLmClient_StartupDialogFeature(uint handle,
            out NiLmClientDLL unusableClient, string checkoutFeature, int checkoutMajorVersion, int checkoutMinorVersion,
            int checkoutTinyVersion, string activateFeature,
            int activateMajorVersion, int activateMinorVersion, int activateTinyVersion, string application,
            string url, StartupDialogEvaluationInformationCallbackFn evaluationInformationCallback,
                bool evaluatable,
                bool exitable, int attribute,
            out uint retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_StartupDialogFeature32(handle, out unusableClient, checkoutFeature, checkoutMajorVersion, checkoutMinorVersion, checkoutTinyVersion, activateFeature, activateMajorVersion, activateMinorVersion, activateTinyVersion, application, url, evaluationInformationCallback, evaluatable, exitable, attribute, out retVal);
            return CNiLmClient_StartupDialogFeature64(handle, out unusableClient, checkoutFeature, checkoutMajorVersion, checkoutMinorVersion, checkoutTinyVersion, activateFeature, activateMajorVersion, activateMinorVersion, activateTinyVersion, application, url, evaluationInformationCallback, evaluatable, exitable, attribute, out retVal);
        }

        /// <summary>
        /// Startup dialog with an extra display-version triple for the activation feature. The
        /// triple is inserted right after the activation version and before application.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32,
                   EntryPoint = "CNiLmClient_StartupDialogFeature2", CharSet = CharSet.Ansi,
                   CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_StartupDialogFeature2_32(uint handle,
            out NiLmClientDLL unusableClient, string checkoutFeature, int checkoutMajorVersion, int checkoutMinorVersion,
            int checkoutTinyVersion, string activateFeature,
            int activateMajorVersion, int activateMinorVersion, int activateTinyVersion,
            int activateMajorDisplayVersion, int activateMinorDisplayVersion, int activateTinyDisplayVersion,
            string application,
            string url, StartupDialogEvaluationInformationCallbackFn evaluationInformationCallback,
                bool evaluatable,
                bool exitable, int attribute,
            out uint retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64,
           EntryPoint = "CNiLmClient_StartupDialogFeature2", CharSet = CharSet.Ansi,
           CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_StartupDialogFeature2_64(uint handle,
            out NiLmClientDLL unusableClient, string checkoutFeature, int checkoutMajorVersion, int checkoutMinorVersion,
            int checkoutTinyVersion, string activateFeature,
            int activateMajorVersion, int activateMinorVersion, int activateTinyVersion,
            int activateMajorDisplayVersion, int activateMinorDisplayVersion, int activateTinyDisplayVersion,
            string application,
            string url,
            StartupDialogEvaluationInformationCallbackFn evaluationInformationCallback,
                bool evaluatable,
                bool exitable, int attribute,
            out uint retVal);
        /// <summary>
        /// Dispatching wrapper. The nineteen arguments go through in identical order on both paths.
        /// </summary>
        public static int CNiLmClient_StartupDialogFeature2(uint handle,
            out NiLmClientDLL unusableClient, string checkoutFeature, int checkoutMajorVersion, int checkoutMinorVersion,
            int checkoutTinyVersion, string activateFeature,
            int activateMajorVersion, int activateMinorVersion, int activateTinyVersion,
            int activateMajorDisplayVersion, int activateMinorDisplayVersion, int activateTinyDisplayVersion,
            string application,
            string url,
            StartupDialogEvaluationInformationCallbackFn evaluationInformationCallback,
                bool evaluatable,
                bool exitable, int attribute,
            out uint retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_StartupDialogFeature2_32(handle, out unusableClient, checkoutFeature, checkoutMajorVersion, checkoutMinorVersion, checkoutTinyVersion, activateFeature, activateMajorVersion, activateMinorVersion, activateTinyVersion, activateMajorDisplayVersion, activateMinorDisplayVersion, activateTinyDisplayVersion, application, url, evaluationInformationCallback, evaluatable, exitable, attribute, out retVal);
            return CNiLmClient_StartupDialogFeature2_64(handle, out unusableClient, checkoutFeature, checkoutMajorVersion, checkoutMinorVersion, checkoutTinyVersion, activateFeature, activateMajorVersion, activateMinorVersion, activateTinyVersion, activateMajorDisplayVersion, activateMinorDisplayVersion, activateTinyDisplayVersion, application, url, evaluationInformationCallback, evaluatable, exitable, attribute, out retVal);
        }

        /// <summary>
        /// Startup dialog that takes one component name and version triple in place of the separate
        /// checkout and activation pairs of the feature dialogs.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_StartupDialogComponent", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_StartupDialogComponent32(uint handle,
                                                       out NiLmClientDLL unusableClient, string component,
                                                       int majorVersion, int minorVersion, int tinyVersion,
                                                       string application, string url,
                                                       StartupDialogEvaluationInformationCallbackFn
                                                           evaluationInformationCallback,
                                                       bool evaluatable,
                                                       bool exitable, int attribute,
                                                       out uint retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_StartupDialogComponent", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_StartupDialogComponent64(uint handle,
                                                       out NiLmClientDLL unusableClient, string component,
                                                       int majorVersion, int minorVersion, int tinyVersion,
                                                       string application, string url,
                                                       StartupDialogEvaluationInformationCallbackFn
                                                           evaluationInformationCallback,
                                                       bool evaluatable,
                                                       bool exitable, int attribute,
                                                       out uint retVal);
        /// <summary>
        /// Dispatching wrapper for the component dialog. The same callback lifetime rule applies.
        /// </summary>
        public static int CNiLmClient_StartupDialogComponent(uint handle,
                                                       out NiLmClientDLL unusableClient, string component,
                                                       int majorVersion, int minorVersion, int tinyVersion,
                                                       string application, string url,
                                                       StartupDialogEvaluationInformationCallbackFn
                                                           evaluationInformationCallback,
                                                       bool evaluatable,
                                                       bool exitable, int attribute,
                                                       out uint retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_StartupDialogComponent32(handle, out unusableClient, component, majorVersion, minorVersion, tinyVersion,
                                                             application, url, evaluationInformationCallback,
                                                             evaluatable, exitable, attribute, out retVal);
            return CNiLmClient_StartupDialogComponent64(handle, out unusableClient, component, majorVersion, minorVersion, tinyVersion, application, url, evaluationInformationCallback, evaluatable, exitable, attribute, out retVal);
        }

        /// <summary>
        /// Startup dialog that checks out a feature by name and version but activates by a family
        /// id, with no activation version.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_StartupDialogFamily", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_StartupDialogFamily32(uint handle,
                                                     out NiLmClientDLL unusableClient, string checkoutFeature,
                                                     int checkoutMajorVersion, int checkoutMinorVersion,
                                                     int checkoutTinyVersion, string activateFamilyId,
                                                     string application, string url,
                                                     StartupDialogEvaluationInformationCallbackFn
                                                         evaluationInformationCallback,
                                                     bool evaluatable,
                                                     bool exitable, int attribute,
                                                     out uint retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmClient_StartupDialogFamily", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_StartupDialogFamily64(uint handle,
                                                     out NiLmClientDLL unusableClient, string checkoutFeature,
                                                     int checkoutMajorVersion, int checkoutMinorVersion,
                                                     int checkoutTinyVersion, string activateFamilyId,
                                                     string application, string url,
                                                     StartupDialogEvaluationInformationCallbackFn
                                                         evaluationInformationCallback,
                                                     bool evaluatable,
                                                     bool exitable, int attribute,
                                                     out uint retVal);
        /// <summary>
        /// Dispatching wrapper for the family dialog.
        /// </summary>
        public static int CNiLmClient_StartupDialogFamily(uint handle,
                                                     out NiLmClientDLL unusableClient, string checkoutFeature,
                                                     int checkoutMajorVersion, int checkoutMinorVersion,
                                                     int checkoutTinyVersion, string activateFamilyId,
                                                     string application, string url,
                                                     StartupDialogEvaluationInformationCallbackFn
                                                         evaluationInformationCallback,
                                                     bool evaluatable,
                                                     bool exitable, int attribute,
                                                     out uint retVal)
        {
            if (!Is64BitProcess)
                return CNiLmClient_StartupDialogFamily32(handle, out unusableClient, checkoutFeature, checkoutMajorVersion, checkoutMinorVersion, checkoutTinyVersion, activateFamilyId, application, url, evaluationInformationCallback, evaluatable, exitable, attribute, out retVal);
            return CNiLmClient_StartupDialogFamily64(handle, out unusableClient, checkoutFeature, checkoutMajorVersion, checkoutMinorVersion, checkoutTinyVersion, activateFamilyId, application, url, evaluationInformationCallback, evaluatable, exitable, attribute, out retVal);
        }

        /// <summary>
        /// Batch startup dialog: twelve parallel arrays, from featureName through
        /// activationTinyDisplayVersion, describe one request per index, and numberOfRequest is
        /// their shared count. activationType holds, per index, an ActivationType paired with the
        /// same index of activationTarget. It takes exitable and neverShowDialog but, unlike the
        /// single-target dialogs, no evaluatable flag.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_BatchStartupDialog", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_BatchStartupDialog32(uint handle,
                                                    out NiLmClientDLL unusableClient, string[] featureName,
                                                    int[] featureMajorVersion, int[] featureMinorVersion,
                                                    int[] featureTinyVersion,
                                                    NiLmTypeDLL.ActivationType[] activationType,
                                                    string[] activationTarget, int[] activationMajorVersion,
                                                    int[] activationMinorVersion, int[] activationTinyVersion,
                                                    int[] activationMajorDisplayVersion, int[] activationMinorDisplayVersion,
                                                    int[] activationTinyDisplayVersion, int numberOfRequest,
                                                    string application, string url,
                                                    StartupDialogEvaluationInformationCallbackFn
                                                        evaluationInformationCallback,
                                                    bool exitable,
                                                    bool neverShowDialog, int attribute,
                                                    out uint retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64,
           EntryPoint = "CNiLmClient_BatchStartupDialog", CharSet = CharSet.Ansi,
           CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmClient_BatchStartupDialog64(uint handle,
                                                    out NiLmClientDLL unusableClient, string[] featureName,
                                                    int[] featureMajorVersion, int[] featureMinorVersion,
                                                    int[] featureTinyVersion,
                                                    NiLmTypeDLL.ActivationType[] activationType,
                                                    string[] activationTarget, int[] activationMajorVersion,
                                                    int[] activationMinorVersion, int[] activationTinyVersion,
                                                    int[] activationMajorDisplayVersion, int[] activationMinorDisplayVersion,
                                                    int[] activationTinyDisplayVersion, int numberOfRequest,
                                                    string application, string url,
                                                    StartupDialogEvaluationInformationCallbackFn
                                                        evaluationInformationCallback,
                                                    bool exitable,
                                                    bool neverShowDialog, int attribute,
                                                    out uint retVal);
        /// <summary>
        /// Dispatching wrapper. The callback delegate is forwarded as is, so the lifetime rule of
        /// the single-target dialogs applies here too.
        /// </summary>
        public static int CNiLmClient_BatchStartupDialog(uint handle,
                                                    out NiLmClientDLL unusableClient, string[] featureName,
                                                    int[] featureMajorVersion, int[] featureMinorVersion,
                                                    int[] featureTinyVersion,
                                                    NiLmTypeDLL.ActivationType[] activationType,
                                                    string[] activationTarget, int[] activationMajorVersion,
                                                    int[] activationMinorVersion, int[] activationTinyVersion,
                                                    int[] activationMajorDisplayVersion, int[] activationMinorDisplayVersion,
                                                    int[] activationTinyDisplayVersion, int numberOfRequest,
                                                    string application, string url,
                                                    StartupDialogEvaluationInformationCallbackFn
                                                        evaluationInformationCallback,
                                                    bool exitable,
                                                    bool neverShowDialog, int attribute,
                                                    out uint retVal)
        {
            if (!Is64BitProcess)
                return
                    CNiLmClient_BatchStartupDialog32(handle, out unusableClient, featureName, featureMajorVersion,
                                                     featureMinorVersion, featureTinyVersion, activationType,
                                                     activationTarget, activationMajorVersion, activationMinorVersion,
                                                     activationTinyVersion,  activationMajorDisplayVersion,
                                                     activationMinorDisplayVersion, activationTinyDisplayVersion,
                                                     numberOfRequest, application, url, evaluationInformationCallback,
                                                     exitable, neverShowDialog, attribute, out retVal);
            return
                CNiLmClient_BatchStartupDialog64(handle, out unusableClient, featureName, featureMajorVersion,
                                                 featureMinorVersion, featureTinyVersion, activationType, activationTarget,
                                                 activationMajorVersion, activationMinorVersion, activationTinyVersion,
                                                 activationMajorDisplayVersion, activationMinorDisplayVersion,
                                                 activationTinyDisplayVersion, numberOfRequest,
                                                 application, url, evaluationInformationCallback, exitable,
                                                 neverShowDialog, attribute, out retVal);
        }

        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmClient_IsUpdateServiceAllowed", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CNiLmClient_IsUpdateServiceAllowed(uint handle, ulong timeout, int attribute,
            out UpdateServiceResult retVal);

        /// <summary>
        /// Creates a native result object and returns a uint through retVal. The CNiLmResult_ calls
        /// below all take a uint handle as their first argument.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_Create", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_Create32(int attribute,
                out uint retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_Create", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_Create64(int attribute,
                out uint retVal);
        /// <summary>
        /// Dispatching wrapper for result creation. The out retVal is assigned on both paths.
        /// </summary>
        public static int CNiLmResult_Create(int attribute,
                out uint retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_Create32(attribute, out retVal);
            return CNiLmResult_Create64(attribute, out retVal);
        }

        /// <summary>
        /// Copy form of result creation: toCopy goes in by value and a new uint comes back through
        /// retVal.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_CreateFromCopy", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_CreateFromCopy32(uint toCopy, int attribute,
                out uint retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_CreateFromCopy", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_CreateFromCopy64(uint toCopy, int attribute,
                out uint retVal);
        /// <summary>
        /// Dispatching wrapper for the result copy.
        /// </summary>
        public static int CNiLmResult_CreateFromCopy(uint toCopy, int attribute,
                out uint retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_CreateFromCopy32(toCopy, attribute, out retVal);
            return CNiLmResult_CreateFromCopy64(toCopy, attribute, out retVal);
        }

        /// <summary>
        /// Takes two handles and has no out parameter, so the native int is the whole outcome.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_OperatorEqual", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_OperatorEqual32(uint handle, uint other, int attribute);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_OperatorEqual", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_OperatorEqual64(uint handle, uint other, int attribute);
        /// <summary>
        /// Dispatching wrapper; both handles go by value.
        /// </summary>
        public static int CNiLmResult_OperatorEqual(uint handle, uint other, int attribute)
        {
            if (!Is64BitProcess)
                return CNiLmResult_OperatorEqual32(handle, other, attribute);
            return CNiLmResult_OperatorEqual64(handle, other, attribute);
        }


        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_Close", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_Close32(out uint handle, int attribute);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_Close", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_Close64(out uint handle, int attribute);
        /// <summary>
        /// Forwards the caller's handle variable by reference, as out, so that variable holds
        /// whatever the native side wrote once the call returns.
        /// </summary>
        public static int CNiLmResult_Close(out uint handle, int attribute)
        {
            if (!Is64BitProcess)
                return CNiLmResult_Close32(out handle, attribute);
            return CNiLmResult_Close64(out handle, attribute);
        }

        /// <summary>
        /// Reads the result's status as a NiLmResultDLL.Status enum through retVal.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_GetStatus", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_GetStatus32(uint handle, int attribute,
            out NiLmResultDLL.Status retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_GetStatus", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_GetStatus64(uint handle, int attribute,
            out NiLmResultDLL.Status retVal);
        /// <summary>
        /// Dispatching wrapper for the status read.
        /// </summary>
        public static int CNiLmResult_GetStatus(uint handle, int attribute,
            out NiLmResultDLL.Status retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_GetStatus32(handle, attribute, out retVal);
            return CNiLmResult_GetStatus64(handle, attribute, out retVal);
        }

        /// <summary>
        /// BOOL query on a result handle. retVal is ref, so the caller supplies an initial value
        /// that the native side overwrites.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_ExpiredOnLocalServer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_ExpiredOnLocalServer32(uint handle, int attribute,
                ref bool retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_ExpiredOnLocalServer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_ExpiredOnLocalServer64(uint handle, int attribute,
                ref bool retVal);
        /// <summary>
        /// Dispatching wrapper for the local-server expiry flag.
        /// </summary>
        public static int CNiLmResult_ExpiredOnLocalServer(uint handle, int attribute,
                ref bool retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_ExpiredOnLocalServer32(handle, attribute, ref retVal);
            return CNiLmResult_ExpiredOnLocalServer64(handle, attribute, ref retVal);
        }

        /// <summary>
        /// In the 32-bit library this export writes the expiry time as a 4-byte int of seconds. The
        /// private overload below turns it into a DateTime.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_TimeWhenSuccessExpires", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_TimeWhenSuccessExpires32(uint handle, int attribute, out int retVal);
        /// <summary>
        /// In the 64-bit library the same export writes an 8-byte long, so the two externs differ
        /// in their out type as well as in their file.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_TimeWhenSuccessExpires", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_TimeWhenSuccessExpires64(uint handle, int attribute, out long retVal);
        /// <summary>
        /// Public entry point that hides the width difference. Both calls pass retVal typed as
        /// DateTime, so overload resolution picks the private DateTime helpers below, not the
        /// externs, whose out parameter is an int or a long. The int returned is the native status.
        /// </summary>
        public static int CNiLmResult_TimeWhenSuccessExpires(uint handle, int attribute, out DateTime retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_TimeWhenSuccessExpires32(handle, attribute, out retVal);
            return CNiLmResult_TimeWhenSuccessExpires64(handle, attribute, out retVal);
        }
        /// <summary>
        /// Fetches the seconds count into an int and converts it. Zero becomes DateTime.MinValue,
        /// which callers can test for; any other value is added as seconds to the Unix-epoch base.
        /// For example, 3600 gives one hour past the base and -60 one minute before it. The result
        /// has DateTimeKind.Unspecified and is not shifted to local time.
        /// </summary>
        private static int CNiLmResult_TimeWhenSuccessExpires32(uint handle, int attribute, out DateTime retVal)
        {
            int result;
            // Calls the extern: the out argument is an int, so this resolves to the native
            // declaration and not back to this helper.
            int ret = CNiLmResult_TimeWhenSuccessExpires32(handle, attribute, out result);
            // Zero is the only value treated specially. The whole int range, at most 2147483647
            // seconds either way, stays within what AddSeconds accepts from this base.
            if (result != 0)
                retVal = new DateTime(1970, 1, 1).AddSeconds(result);
            else
                retVal = DateTime.MinValue;
            // The native status is returned unchanged; retVal has already been set from result,
            // whatever ret reports.
            return ret;
        }
        /// <summary>
        /// Same conversion for the 64-bit library's long. A long can exceed DateTime's range, and
        /// then AddSeconds throws ArgumentOutOfRangeException, which leaves this method before ret
        /// is returned.
        /// </summary>
        private static int CNiLmResult_TimeWhenSuccessExpires64(uint handle, int attribute, out DateTime retVal)
        {
            long result;
            // The out argument is a long, so this binds to the 64-bit extern rather than to this
            // helper.
            int ret = CNiLmResult_TimeWhenSuccessExpires64(handle, attribute, out result);
            // As in the int helper, zero maps to DateTime.MinValue, and every other value,
            // negative ones included, is an offset from the epoch base.
            if (result != 0)
                retVal = new DateTime(1970, 1, 1).AddSeconds(result);
            else
                retVal = DateTime.MinValue;
            // Returns the native status unchanged.
            return ret;
        }
        
        /// <summary>
        /// Demo-expiry time from the 32-bit library, again a 4-byte seconds count.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_TimeWhenFullDemoExpires", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_TimeWhenFullDemoExpires32(uint handle, int attribute, out int retVal);
        /// <summary>
        /// 64-bit counterpart, writing an 8-byte seconds count.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_TimeWhenFullDemoExpires", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_TimeWhenFullDemoExpires64(uint handle, int attribute, out long retVal);
        /// <summary>
        /// Mirrors the success-expiry wrapper: the out DateTime selects the private helpers, which
        /// convert seconds and pass the status through.
        /// </summary>
        public static int CNiLmResult_TimeWhenFullDemoExpires(uint handle, int attribute, out DateTime retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_TimeWhenFullDemoExpires32(handle, attribute, out retVal);
            return CNiLmResult_TimeWhenFullDemoExpires64(handle, attribute, out retVal);
        }
        /// <summary>
        /// Converts exactly like the success-expiry helper: a returned 0 yields DateTime.MinValue,
        /// and 86400, for example, yields one day after the Unix epoch.
        /// </summary>
        private static int CNiLmResult_TimeWhenFullDemoExpires32(uint handle, int attribute, out DateTime retVal)
        {
            int result;
            // The int out argument binds this call to the 32-bit extern.
            int ret = CNiLmResult_TimeWhenFullDemoExpires32(handle, attribute, out result);
            if (result != 0)
                retVal = new DateTime(1970, 1, 1).AddSeconds(result);
            else
                retVal = DateTime.MinValue;
            // The native status goes back unchanged.
            return ret;
        }
        /// <summary>
        /// 64-bit conversion. A long outside DateTime's range makes AddSeconds throw, as in the
        /// success-expiry helper.
        /// </summary>
        private static int CNiLmResult_TimeWhenFullDemoExpires64(uint handle, int attribute, out DateTime retVal)
        {
            long result;
            // The long out argument binds this call to the 64-bit extern.
            int ret = CNiLmResult_TimeWhenFullDemoExpires64(handle, attribute, out result);
            if (result != 0)
                retVal = new DateTime(1970, 1, 1).AddSeconds(result);
            else
                retVal = DateTime.MinValue;
            return ret;
        }

        /// <summary>
        /// BOOL query on a result handle, read through ref bool.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_IsSuccessFromBackupLicense", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_IsSuccessFromBackupLicense32(uint handle, int attribute,
                ref bool retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_IsSuccessFromBackupLicense", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_IsSuccessFromBackupLicense64(uint handle, int attribute,
                ref bool retVal);
        /// <summary>
        /// Dispatching wrapper for the backup-license flag.
        /// </summary>
        public static int CNiLmResult_IsSuccessFromBackupLicense(uint handle, int attribute,
                ref bool retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_IsSuccessFromBackupLicense32(handle, attribute, ref retVal);
            return CNiLmResult_IsSuccessFromBackupLicense64(handle, attribute, ref retVal);
        }

        /// <summary>
        /// Reads a NiLmResultDLL.Action enum value from the result through retVal.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_SuggestedAction", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_SuggestedAction32(uint handle, int attribute,
            out NiLmResultDLL.Action retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_SuggestedAction", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_SuggestedAction64(uint handle, int attribute,
            out NiLmResultDLL.Action retVal);
        /// <summary>
        /// Dispatching wrapper for the suggested action.
        /// </summary>
        public static int CNiLmResult_SuggestedAction(uint handle, int attribute,
            out NiLmResultDLL.Action retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_SuggestedAction32(handle, attribute, out retVal);
            return CNiLmResult_SuggestedAction64(handle, attribute, out retVal);
        }

        /// <summary>
        /// BOOL query on the result, read through ref bool like the other result flags.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_ClockRollbackOnLocalServer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_ClockRollbackOnLocalServer32(uint handle, int attribute,
                ref bool retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_ClockRollbackOnLocalServer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_ClockRollbackOnLocalServer64(uint handle, int attribute,
                ref bool retVal);
        /// <summary>
        /// Dispatching wrapper for the clock-rollback flag.
        /// </summary>
        public static int CNiLmResult_ClockRollbackOnLocalServer(uint handle, int attribute,
                ref bool retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_ClockRollbackOnLocalServer32(handle, attribute, ref retVal);
            return CNiLmResult_ClockRollbackOnLocalServer64(handle, attribute, ref retVal);
        }

        /// <summary>
        /// Fills a caller-supplied StringBuilder with ANSI text for the result. bufferSize and
        /// retVal are UIntPtr, so they match a native size_t in either build.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_GetDisplayString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_GetDisplayString32(uint handle, StringBuilder buffer, UIntPtr bufferSize,
            int attribute,
                ref UIntPtr retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_GetDisplayString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_GetDisplayString64(uint handle, StringBuilder buffer, UIntPtr bufferSize,
            int attribute,
                ref UIntPtr retVal);

        /// <summary>
        /// Dispatching wrapper. The same StringBuilder object goes to the native side, and its
        /// contents after the call come from the marshaler's copy-back.
        /// </summary>
        public static int CNiLmResult_GetDisplayString(uint handle, StringBuilder buffer, UIntPtr bufferSize, int attribute, 
            ref UIntPtr retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_GetDisplayString32(handle, buffer, bufferSize, attribute, ref retVal);
            return CNiLmResult_GetDisplayString64(handle, buffer, bufferSize, attribute, ref retVal);
        }

        /// <summary>
        /// Same buffer-and-size pattern as the display string, used for the package text.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_GetPackage", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_GetPackage32(uint handle, StringBuilder buffer, UIntPtr bufferSize,
            int attribute,
                ref UIntPtr retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_GetPackage", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_GetPackage64(uint handle, StringBuilder buffer, UIntPtr bufferSize,
            int attribute,
                ref UIntPtr retVal);
        /// <summary>
        /// Dispatching wrapper for the package text.
        /// </summary>
        public static int CNiLmResult_GetPackage(uint handle, StringBuilder buffer, UIntPtr bufferSize, int attribute, 
            ref UIntPtr retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_GetPackage32(handle, buffer, bufferSize, attribute, ref retVal);
            return CNiLmResult_GetPackage64(handle, buffer, bufferSize, attribute, ref retVal);
        }

        /// <summary>
        /// Reads an int day count through ref int; the native side overwrites the caller's
        /// variable.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_GetPotentialDemoDays", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_GetPotentialDemoDays32(uint handle, int attribute,
            ref int retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_GetPotentialDemoDays", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_GetPotentialDemoDays64(uint handle, int attribute,
            ref int retVal);
        /// <summary>
        /// Dispatching wrapper for the demo day count.
        /// </summary>
        public static int CNiLmResult_GetPotentialDemoDays(uint handle, int attribute,
            ref int retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_GetPotentialDemoDays32(handle, attribute, ref retVal);
            return CNiLmResult_GetPotentialDemoDays64(handle, attribute, ref retVal);
        }

        /// <summary>
        /// Companion day count for the full demo, read the same way through ref int.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_GetPotentialFullDemoDays", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_GetPotentialFullDemoDays32(uint handle, int attribute,
            ref int retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_GetPotentialFullDemoDays", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_GetPotentialFullDemoDays64(uint handle, int attribute,
            ref int retVal);
        /// <summary>
        /// Dispatching wrapper for the full-demo day count.
        /// </summary>
        public static int CNiLmResult_GetPotentialFullDemoDays(uint handle, int attribute,
            ref int retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_GetPotentialFullDemoDays32(handle, attribute, ref retVal);
            return CNiLmResult_GetPotentialFullDemoDays64(handle, attribute, ref retVal);
        }

        /// <summary>
        /// BOOL flag on the result, read through ref bool.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_IsCheckoutFromServer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_IsCheckoutFromServer32(uint handle, int attribute,
                ref bool retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_IsCheckoutFromServer", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_IsCheckoutFromServer64(uint handle, int attribute,
                ref bool retVal);
        /// <summary>
        /// Dispatching wrapper for the server-checkout flag.
        /// </summary>
        public static int CNiLmResult_IsCheckoutFromServer(uint handle, int attribute,
                ref bool retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_IsCheckoutFromServer32(handle, attribute, ref retVal);
            return CNiLmResult_IsCheckoutFromServer64(handle, attribute, ref retVal);
        }

        /// <summary>
        /// Reads the result's truth value as a BOOL through ref bool.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResult_OperatorBool", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_OperatorBool32(uint handle, int attribute,
                ref bool retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResult_OperatorBool", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResult_OperatorBool64(uint handle, int attribute,
                ref bool retVal);
        /// <summary>
        /// Dispatching wrapper for the truth-value read.
        /// </summary>
        public static int CNiLmResult_OperatorBool(uint handle, int attribute,
                ref bool retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResult_OperatorBool32(handle, attribute, ref retVal);
            return CNiLmResult_OperatorBool64(handle, attribute, ref retVal);

        }

        /// <summary>
        /// Copy call for the CNiLmResults_ exports, a set separate from the CNiLmResult_ ones
        /// above: toCopy goes in by value and a new uint comes back through retVal.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResults_CreateFromCopy", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResults_CreateFromCopy32(uint toCopy, int attribute,
                out uint retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResults_CreateFromCopy", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResults_CreateFromCopy64(uint toCopy, int attribute,
                out uint retVal);
        /// <summary>
        /// Dispatching wrapper for the results copy.
        /// </summary>
        public static int CNiLmResults_CreateFromCopy(uint toCopy, int attribute,
                out uint retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResults_CreateFromCopy32(toCopy, attribute, out retVal);
            return CNiLmResults_CreateFromCopy64(toCopy, attribute, out retVal);
        }

        /// <summary>
        /// Two-handle call that returns only the native int, like its CNiLmResult_ counterpart.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResults_OperatorEqual", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResults_OperatorEqual32(uint handle, uint other, int attribute);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResults_OperatorEqual", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResults_OperatorEqual64(uint handle, uint other, int attribute);
        /// <summary>
        /// Dispatching wrapper; both handles go by value.
        /// </summary>
        public static int CNiLmResults_OperatorEqual(uint handle, uint other, int attribute)
        {
            if (!Is64BitProcess)
                return CNiLmResults_OperatorEqual32(handle, other, attribute);
            return CNiLmResults_OperatorEqual64(handle, other, attribute);
        }

        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResults_Close", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResults_Close32(out uint handle, int attribute);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResults_Close", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResults_Close64(out uint handle, int attribute);
        /// <summary>
        /// Forwards the caller's handle variable as out, so it holds whatever the native side wrote
        /// after the call.
        /// </summary>
        public static int CNiLmResults_Close(out uint handle, int attribute)
        {
            if (!Is64BitProcess)
                return CNiLmResults_Close32(out handle, attribute);
            return CNiLmResults_Close64(out handle, attribute);
        }

        /// <summary>
        /// Looks up an entry by featureName, passed as an ANSI string, and writes a uint to retVal.
        /// The name has to fit the ANSI code page to arrive intact.
        /// </summary>
        [DllImport(NiLmClientDLL.LicenseManagerCDll32, EntryPoint = "CNiLmResults_GetResult", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResults_GetResult32(uint handle, string featureName, int attribute,
                out uint retVal);
        [DllImport(NiLmClientDLL.LicenseManagerCDll64, EntryPoint = "CNiLmResults_GetResult", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int CNiLmResults_GetResult64(uint handle, string featureName, int attribute,
                out uint retVal);
        /// <summary>
        /// Dispatching wrapper for the per-feature lookup.
        /// </summary>
        public static int CNiLmResults_GetResult(uint handle, string featureName, int attribute,
                out uint retVal)
        {
            if (!Is64BitProcess)
                return CNiLmResults_GetResult32(handle, featureName, attribute, out retVal);
            return CNiLmResults_GetResult64(handle, featureName, attribute, out retVal);
        }
        /// <summary>
        /// Private and empty, so no code outside the class can create an instance; all access goes
        /// through the static members.
        /// </summary>
        private NiLmClientDLL()
        {
        }

        /// <summary>
        /// The runtime runs this once, before any static member is first used, so Is64BitProcess is
        /// set and the library preloaded before any wrapper's DllImport binds. An exception thrown
        /// here would surface as a TypeInitializationException on every later use of the class.
        /// </summary>
        static NiLmClientDLL()
        {
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so a 32-bit process on
            // 64-bit Windows gets false and uses the 32-bit library.
            Is64BitProcess = IntPtr.Size == 8;

            // First try to pre-load the right version from our executable or application's install directory
            string NILMFileName = Is64BitProcess
                ? LicenseManagerCDll64
                : LicenseManagerCDll32;
            // Loads by bare name, so the standard Windows search order applies. If this succeeds,
            // a later DllImport binding by the same name finds the module already in the process.
            // The handle is used only for the zero test, and nothing here frees it.
            IntPtr hDllClient = Win32.LoadLibrary(NILMFileName);
            // A zero handle is the only failure signal checked; on any other value the registry is
            // not consulted.
            if (hDllClient == IntPtr.Zero)
            {
                // If we weren't able to pre-load the right version, fall back on the
                // legacy registry approach in case an old-style intaller is still in use
                string location = string.Empty;
                // OpenSubKey opens the key read-only and returns null when it is missing. The
                // using block closes the key even if reading the value throws.
                using (RegistryKey installed = Registry.LocalMachine.OpenSubKey(NIRegistryLocation))
                {
                    // With no key, location stays string.Empty and SetDllDirectory is not called
                    // with a directory before the load below.
                    if (installed != null)
                    {
                        // GetValue returns null for a missing value, and 'as string' yields null
                        // for non-string data. EnsureTrailingBackslash passes null through, so
                        // both cases skip the block below and leave location null.
                        location = EnsureTrailingBackslash(installed.GetValue(NILMClientPathKey) as string);
                        if (location != null)
                        {
                            // Add the location to the default search directories
                            Win32.SetDllDirectory(location);
                            // Builds the full file path from the directory and the chosen file
                            // name. CultureInfo.CurrentCulture has no effect on plain string
                            // arguments.
                            location = string.Format(CultureInfo.CurrentCulture, @"{0}\{1}", location, NILMFileName);
                        }
                    }
                }


                // By loading the file we're remembering where it is if it isn't in any
                // of the default locations for later LoadLibrary calls.
                Win32.LoadLibrary(location);
                // Passing null undoes the directory added above, so only the load just made used
                // it. This runs whether or not a directory was set.
                Win32.SetDllDirectory(null);
            }
        }

        /// <summary>
        /// Makes a directory string end in a backslash so that a file name can follow it.
        /// </summary>
        private static string EnsureTrailingBackslash(string path)
        {
            // Null and empty strings go back untouched; no separator is added to an empty path.
            if (path == null || path.Length == 0) return path;
            // A path that already ends with a backslash is returned as is: D:\Lm\ stays D:\Lm\.
            if (path[path.Length - 1] == '\\') return path;
            // Appends one backslash, so D:\Lm becomes D:\Lm\. Only a backslash counts as a
            // trailing separator, so a path ending in a forward slash also gets a backslash added.
            return path + '\\';
        }

        
    }
}
