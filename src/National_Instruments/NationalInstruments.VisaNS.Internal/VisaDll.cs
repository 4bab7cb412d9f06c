/*
 * Binds the VISA instrument I/O functions for managed callers and exposes each native entry point
 * as a static method that returns the native integer status. Every operation is declared twice
 * under the same entry-point name, once against Visa32.Dll and once against Visa64.Dll. A private
 * dispatcher picks one of the two through Is64BitProcess, which is fixed once per process. Most
 * public wrappers catch DllNotFoundException and EntryPointNotFoundException and rethrow what
 * ExceptionBuilder builds from them, while ordinary failures stay as status values. Methods that
 * produce sessions, find lists or event contexts wrap the pointer in a VisaHandle only when the
 * status is not negative.
 */
namespace NationalInstruments.VisaNS.Internal
{
	using System;
	using System.Text;
	using System.Security;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The attribute makes the runtime skip its per-call security stack walk for unmanaged code
	/// permission on the P/Invoke declarations in this class. That lowers the cost of the many
	/// short native calls made through it. Because no demand happens at call time, any member added
	/// here that less trusted callers can reach has no permission check of its own.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	internal sealed class VisaDll
	{
	    /// <summary>
	    /// These are the library file names given to DllImport. Binding is lazy and happens at a
	    /// declaration's first call, and each dispatcher calls only one declaration of its pair. So
	    /// a 64-bit process never searches for the 32 name, and a 32-bit process never searches for
	    /// the 64 name. If the file for the current bitness cannot be found, the first call fails
	    /// with DllNotFoundException rather than the type load failing.
	    /// </summary>
	    private const string VisaDriverFileName32 = "Visa32.Dll";
	    private const string VisaDriverFileName64 = "Visa64.Dll";

	    /// <summary>
	    /// True when IntPtr.Size is 8 (a 64-bit process) and false when it is 4. The type
	    /// initializer sets it once and every dispatcher reads it, so all calls in a process go to
	    /// the same library. Nothing here falls back to the other file when that library is
	    /// missing.
	    /// </summary>
	    static readonly bool Is64BitProcess = IntPtr.Size == 8;

	    /// <summary>
	    /// Private and empty, so the class, which has only static members, is never instantiated.
	    /// </summary>
	    private VisaDll()
	    {
	    }

	    #region --- DllImport Methods ---

	    /// <summary>
	    /// The two declarations of a pair name the same native export through EntryPoint and differ
	    /// only in library file. That lets the managed names carry a 32 or 64 suffix without
	    /// clashing. Here the session comes back as an out pointer.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viOpenDefaultRM", CallingConvention = CallingConvention.StdCall)]
	    static extern int OpenDefaultRM32(out IntPtr sesn);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viOpenDefaultRM", CallingConvention = CallingConvention.StdCall)]
	    static extern int OpenDefaultRM64(out IntPtr sesn);
	    /// <summary>
	    /// Chooses the declaration for the current bitness. The other declaration is never bound,
	    /// so its library need not exist on the machine.
	    /// </summary>
	    private static int OpenDefaultRM(out IntPtr sesn) {if (!Is64BitProcess) return OpenDefaultRM32(out sesn); else return OpenDefaultRM64(out sesn);}
	    /// <summary>
	    /// Opens the default resource-manager session, whose pointer viOpen, viParseRsrc and
	    /// viFindRsrc take as their first argument. On a non-negative status, zero or a positive
	    /// warning alike, the pointer is wrapped in a new VisaHandle. On a negative status sesn is
	    /// null, so callers must check the status or test for null before using it.
	    /// </summary>
	    public static int viOpenDefaultRM(out VisaHandle sesn)
	    {
	        try
	        {
	            IntPtr sesnIntPtr;
	            // The native result lands in a local pointer first, so a VisaHandle is built only
	            // once the status is known.
	            int status = OpenDefaultRM(out sesnIntPtr);
	            if (status >= 0)
	                sesn = new VisaHandle(sesnIntPtr);
	            else
	                sesn = null;
	            return status;
	        }
	        catch (DllNotFoundException ex)
	        {
	            // The original exception is passed to ExceptionBuilder and whatever it returns is
	            // thrown. Callers of these wrappers therefore handle one translated type for a
	            // missing library instead of the loader's raw exception.
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            // This case is kept apart from a missing file: the library loaded, but it exports
	            // no function under the EntryPoint name.
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The declaration gives no CharSet, so rsrcName is marshaled as a null-terminated ANSI
	    /// copy. Characters the ANSI code page cannot represent do not reach the native side
	    /// unchanged. accessMode goes as the underlying integer of the AccessModes enum.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viOpen", CallingConvention = CallingConvention.StdCall)]
	    static extern int Open32(IntPtr sesn, string rsrcName, AccessModes accessMode, int openTimeout, out IntPtr vi);

	    [DllImport(VisaDriverFileName64, EntryPoint = "viOpen", CallingConvention = CallingConvention.StdCall)]
	    static extern int Open64(IntPtr sesn, string rsrcName, AccessModes accessMode, int openTimeout, out IntPtr vi);

	    /// <summary>
	    /// Uses the same bitness rule as the other dispatchers. It returns the raw pointer and
	    /// leaves the wrapping to viOpen.
	    /// </summary>
	    private static int Open(IntPtr sesn, string rsrcName, AccessModes accessMode, int openTimeout, out IntPtr vi)
	    {
	        if (!Is64BitProcess)
                return Open32(sesn, rsrcName, accessMode, openTimeout, out vi);
            else
                return Open64(sesn, rsrcName, accessMode, openTimeout, out vi);
	    }

	    /// <summary>
	    /// Opens a session on rsrcName through the resource-manager session sesn. sesn is a raw
	    /// IntPtr, so the caller passes the pointer of an already open session and must keep that
	    /// session open for the call. openTimeout and accessMode go through unchanged. vi is
	    /// wrapped in a VisaHandle only when status &gt;= 0, so a status of -1, for example, leaves
	    /// vi null.
	    /// </summary>
	    public static int viOpen(IntPtr sesn, string rsrcName, AccessModes accessMode, int openTimeout, out VisaHandle vi)
	    {
	        try
	        {
	            IntPtr viIntPtr;
	            int status = Open(sesn, rsrcName, accessMode, openTimeout, out viIntPtr);
	            // Uses the same success rule as viOpenDefaultRM, so a positive warning status
	            // still yields a handle.
	            if (status >= 0)
	                vi = new VisaHandle(viIntPtr);
	            else
	                vi = null;
	            return status;
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Takes the raw pointer rather than a VisaHandle. Nothing here marks a VisaHandle that
	    /// wraps the same pointer as closed, so keeping the two in step is up to the caller.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viClose", CallingConvention = CallingConvention.StdCall)]
	    static extern int Close32(IntPtr vi);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viClose", CallingConvention = CallingConvention.StdCall)]
	    static extern int Close64(IntPtr vi);
        static int Close(IntPtr vi) { if (!Is64BitProcess) return Close32(vi); else return Close64(vi); }
	    /// <summary>
	    /// The close status is returned as-is, and a failed close raises nothing. Only loader
	    /// failures throw.
	    /// </summary>
	    public static int viClose(IntPtr vi)
	    {
	        try
	        {
	            return Close(vi);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// With a StringBuilder, the marshaler allocates a native buffer from the builder's
	    /// capacity, lets the native call fill it, and copies it back as ANSI text cut at the first
	    /// zero byte. count must not exceed that capacity, because the native side writes up to
	    /// count bytes into the buffer.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viRead", CallingConvention = CallingConvention.StdCall)]
	    static extern int Read32(IntPtr vi, StringBuilder buf, int count, out int retCount);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viRead", CallingConvention = CallingConvention.StdCall)]
	    static extern int Read64(IntPtr vi, StringBuilder buf, int count, out int retCount);
        static int Read(IntPtr vi, StringBuilder buf, int count, out int retCount) { if (!Is64BitProcess) return Read32(vi, buf, count, out retCount); else return Read64(vi, buf, count, out retCount); }
	    /// <summary>
	    /// retCount is the byte count the native call reported. The builder's resulting length can
	    /// be smaller when the data holds a zero byte, so binary reads belong to the byte[]
	    /// overload.
	    /// </summary>
	    public static int viRead(IntPtr vi, StringBuilder buf, int count, out int retCount)
	    {
	        try
	        {
	            return Read(vi, buf, count, out retCount);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// A byte[] is blittable, so the array is pinned and its own memory is passed, and every
	    /// byte, zeros included, lands in buf as written. count must be at most buf.Length: a
	    /// 256-byte array allows a count up to 256.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viRead", CallingConvention = CallingConvention.StdCall)]
	    static extern int Read32(IntPtr vi, byte[] buf, int count, out int retCount);
        [DllImport(VisaDriverFileName64, EntryPoint = "viRead", CallingConvention = CallingConvention.StdCall)]
	    static extern int Read64(IntPtr vi, byte[] buf, int count, out int retCount);
        static int Read(IntPtr vi, byte[] buf, int count, out int retCount) { if (!Is64BitProcess) return Read32(vi, buf, count, out retCount); else return Read64(vi, buf, count, out retCount); }
	    /// <summary>
	    /// retCount tells how many leading bytes of buf the native side reported as read. The
	    /// caller uses it, not buf.Length, to find where the data ends.
	    /// </summary>
	    public static int viRead(IntPtr vi, byte[] buf, int count, out int retCount)
	    {
	        try
	        {
	            return Read(vi, buf, count, out retCount);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The string is sent as a null-terminated ANSI copy while count is passed separately, so
	    /// count should equal the encoded byte length. "*IDN?\n" is 6 characters and 6 ANSI bytes,
	    /// so a count of 6 sends all of it. count must not exceed that encoded length.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viWrite", CallingConvention = CallingConvention.StdCall)]
	    static extern int Write32(IntPtr vi, string buf, int count, out int retCount);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viWrite", CallingConvention = CallingConvention.StdCall)]
	    static extern int Write64(IntPtr vi, string buf, int count, out int retCount);
        static int Write(IntPtr vi, string buf, int count, out int retCount) { if (!Is64BitProcess) return Write32(vi, buf, count, out retCount); else return Write64(vi, buf, count, out retCount); }
	    /// <summary>
	    /// retCount is the byte count the native call reported as written, and it can be less than
	    /// count. Callers that need everything sent compare the two and write the rest.
	    /// </summary>
	    public static int viWrite(IntPtr vi, string buf, int count, out int retCount)
	    {
	        try
	        {
	            return Write(vi, buf, count, out retCount);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Byte-array form of viWrite for binary payloads. The pinned array is read in place, and
	    /// count must be at most buf.Length.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viWrite", CallingConvention = CallingConvention.StdCall)]
	    static extern int Write32(IntPtr vi, byte[] buf, int count, out int retCount);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viWrite", CallingConvention = CallingConvention.StdCall)]
	    static extern int Write64(IntPtr vi, byte[] buf, int count, out int retCount);
        static int Write(IntPtr vi, byte[] buf, int count, out int retCount) { if (!Is64BitProcess) return Write32(vi, buf, count, out retCount); else return Write64(vi, buf, count, out retCount); }
	    /// <summary>
	    /// Loader failures are translated the same way as in the string form, and the status is
	    /// returned without inspection.
	    /// </summary>
	    public static int viWrite(IntPtr vi, byte[] buf, int count, out int retCount)
	    {
	        try
	        {
	            return Write(vi, buf, count, out retCount);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// viBufWrite is bound twice per library, once with a string buffer and once with a byte[]
	    /// buffer. Marshaling follows the two viWrite forms: an ANSI copy for the string, a pinned
	    /// array for the bytes.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viBufWrite", CallingConvention = CallingConvention.StdCall)]
	    static extern int BufWrite32(IntPtr vi, string buffer, int count, out int retCount);    

	    [DllImport(VisaDriverFileName64, EntryPoint = "viBufWrite", CallingConvention = CallingConvention.StdCall)]
	    static extern int BufWrite64(IntPtr vi, string buffer, int count, out int retCount);    

	    /// <summary>
	    /// This dispatcher is written out over several lines but keeps the same rule: when
	    /// Is64BitProcess is false, the call goes to the 32 declaration.
	    /// </summary>
	    static int BufWrite(IntPtr vi, string buffer, int count, out int retCount) 
        { 
            if (!Is64BitProcess) 
                return BufWrite32(vi, buffer, count, out retCount); 
            else 
                return BufWrite64(vi, buffer, count, out retCount); 
        }

	    /// <summary>
	    /// count is again independent of the string and must match the ANSI byte length of buffer,
	    /// e.g. 4 for "ABC\n".
	    /// </summary>
	    public static int viBufWrite(IntPtr vi, string buffer, int count, out int retCount)
	    {
	        try
	        {
	            return BufWrite(vi, buffer, count, out retCount);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    [DllImport(VisaDriverFileName32, EntryPoint = "viBufWrite", CallingConvention = CallingConvention.StdCall)]
	    static extern int BufWrite32(IntPtr vi, byte[] buffer, int count, out int retCount);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viBufWrite", CallingConvention = CallingConvention.StdCall)]
	    static extern int BufWrite64(IntPtr vi, byte[] buffer, int count, out int retCount);    
        static int BufWrite(IntPtr vi, byte[] buffer, int count, out int retCount) { if (!Is64BitProcess) return BufWrite32(vi, buffer, count, out retCount); else return BufWrite64(vi, buffer, count, out retCount); }
	    /// <summary>
	    /// Byte-array counterpart of the string viBufWrite. retCount reports the byte count the
	    /// native call took.
	    /// </summary>
	    public static int viBufWrite(IntPtr vi, byte[] buffer, int count, out int retCount)
	    {
	        try
	        {
	            return BufWrite(vi, buffer, count, out retCount);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Formatted reads use CallingConvention.Cdecl because the native function takes a variable
	    /// argument list, and with such lists the caller clears the arguments off the stack. Each
	    /// declaration passes one fixed argument shape, so the conversions in scanSpecifier must
	    /// ask for exactly that shape.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier, ref int count, sbyte[] data);    
	    /// <summary>
	    /// In the array forms count goes by reference, so the native side gets its address and any
	    /// value it writes there is seen by the caller afterwards. data is pinned and filled in
	    /// place, so it needs room for as many elements as count allows.
	    /// </summary>
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier, ref int count, sbyte[] data);    
        /// <summary>
        /// The viScanf and viPrintf wrappers have no try/catch. A missing library or export
        /// therefore reaches their callers as the raw DllNotFoundException or
        /// EntryPointNotFoundException, not the translated exceptions the other wrappers throw.
        /// </summary>
        public static int viScanf(IntPtr vi, string scanSpecifier, ref int count, sbyte[] data)    
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier, ref count, data);
            else
                return viScanf64(vi, scanSpecifier, ref count, data);
        }

	    /// <summary>
	    /// Unsigned byte array form, one byte per element, so a count of 1024 needs a 1024-element
	    /// array.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier, ref int count, byte[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier, ref int count, byte[] data);    
        /// <summary>
        /// Overload resolution picks this form for byte[] and the previous one for sbyte[]. The
        /// native call sees the same pinned bytes either way.
        /// </summary>
        public static int viScanf(IntPtr vi, string scanSpecifier, ref int count, byte[] data)    
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier, ref count, data);
            else
                return viScanf64(vi, scanSpecifier, ref count, data);
        }

	    /// <summary>
	    /// Unsigned 16-bit form. Each element takes 2 bytes, so 500 values fill 1000 bytes of the
	    /// pinned array.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier, ref int count, ushort[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier, ref int count, ushort[] data);    
        public static int viScanf(IntPtr vi, string scanSpecifier, ref int count, ushort[] data)    
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier, ref count, data);
            else
                return viScanf64(vi, scanSpecifier, ref count, data);
        }

	    /// <summary>
	    /// Signed 16-bit form with the same 2-byte layout as the ushort form. Only the managed view
	    /// of the sign differs: the bit pattern 0xFFFF reads as 65535 there and -1 here.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier, ref int count, short[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier, ref int count, short[] data);    
        public static int viScanf(IntPtr vi, string scanSpecifier, ref int count, short[] data)    
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier, ref count, data);
            else
                return viScanf64(vi, scanSpecifier, ref count, data);
        }

	    /// <summary>
	    /// Signed 32-bit form. Elements are 4 bytes, so a count of 250 covers 1000 bytes.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier, ref int count, int[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier, ref int count, int[] data);    
        public static int viScanf(IntPtr vi, string scanSpecifier, ref int count, int[] data)    
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier, ref count, data);
            else
                return viScanf64(vi, scanSpecifier, ref count, data);
        }

	    /// <summary>
	    /// Unsigned 32-bit form with the same 4 bytes per element as the int form, but 0xFFFFFFFF
	    /// reads as 4294967295 instead of -1.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier, ref int count, uint[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier, ref int count, uint[] data);    
        public static int viScanf(IntPtr vi, string scanSpecifier, ref int count, uint[] data)    
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier, ref count, data);
            else
                return viScanf64(vi, scanSpecifier, ref count, data);
        }

	    /// <summary>
	    /// Single-precision form with 4-byte elements. Because an array address is passed, the
	    /// elements are not widened to double the way a lone float variadic argument would be.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier, ref int count, float[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier, ref int count, float[] data);    
        public static int viScanf(IntPtr vi, string scanSpecifier, ref int count, float[] data)    
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier, ref count, data);
            else
                return viScanf64(vi, scanSpecifier, ref count, data);
        }

	    /// <summary>
	    /// Double-precision form with 8-byte elements, so a count of 100 needs a 100-element array,
	    /// 800 bytes.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier, ref int count, double[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier, ref int count, double[] data);    
        public static int viScanf(IntPtr vi, string scanSpecifier, ref int count, double[] data)    
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier, ref count, data);
            else
                return viScanf64(vi, scanSpecifier, ref count, data);
        }

	    /// <summary>
	    /// Text form. The builder's capacity sizes the native buffer, and the result comes back as
	    /// ANSI text ending at the first zero byte, so the capacity must be at least what count
	    /// allows.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier, ref int count, StringBuilder data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier, ref int count, StringBuilder data);    
        /// <summary>
        /// count still goes by reference here, next to the text buffer, so a value the native side
        /// writes to it is seen by the caller.
        /// </summary>
        public static int viScanf(IntPtr vi, string scanSpecifier, ref int count, StringBuilder data)
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier, ref count, data);
            else
                return viScanf64(vi, scanSpecifier, ref count, data);
        }

	    /// <summary>
	    /// Form with nothing after the specifier, for specifiers that name no argument to store
	    /// into.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier);
        public static int viScanf(IntPtr vi, string scanSpecifier)
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier);
            else
                return viScanf64(vi, scanSpecifier);
        }

	    /// <summary>
	    /// Single-value forms pass the address of the out variable as the one variadic argument.
	    /// Here it is a 4-byte int, so the conversion in scanSpecifier must write 4 bytes.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier, out int receiver);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier, out int receiver);
        public static int viScanf(IntPtr vi, string scanSpecifier, out int receiver)
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier, out receiver);
            else
                return viScanf64(vi, scanSpecifier, out receiver);
        }

	    /// <summary>
	    /// The out double is 8 bytes, so the conversion in scanSpecifier must write an 8-byte
	    /// floating value to fill it.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier, out double receiver);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier, out double receiver);
        public static int viScanf(IntPtr vi, string scanSpecifier, out double receiver)
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier, out receiver);
            else
                return viScanf64(vi, scanSpecifier, out receiver);
        }

	    /// <summary>
	    /// Character form that receives a single char through an out parameter.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf32(IntPtr vi, string scanSpecifier, out char receiver);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viScanf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viScanf64(IntPtr vi, string scanSpecifier, out char receiver);
        public static int viScanf(IntPtr vi, string scanSpecifier, out char receiver)
        {
            if (!Is64BitProcess)
                return viScanf32(vi, scanSpecifier, out receiver);
            else
                return viScanf64(vi, scanSpecifier, out receiver);
        }

	    /// <summary>
	    /// Formatted writes also use Cdecl for the variable argument list. data travels as a
	    /// pointer to a null-terminated ANSI copy of the string.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf32(IntPtr vi, string scanSpecifier, string data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf64(IntPtr vi, string scanSpecifier, string data);    
        /// <summary>
        /// Like the viScanf wrappers, this one returns the native status directly and does not
        /// translate loader failures.
        /// </summary>
        public static int viPrintf(IntPtr vi, string scanSpecifier, string data)
        {
            if (!Is64BitProcess)
                return viPrintf32(vi, scanSpecifier, data);
            else
                return viPrintf64(vi, scanSpecifier, data);
        }

	    /// <summary>
	    /// Form with only the specifier, for output where all the text sits in the specifier
	    /// itself.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf32(IntPtr vi, string scanSpecifier);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf64(IntPtr vi, string scanSpecifier);
        public static int viPrintf(IntPtr vi, string scanSpecifier)
        {
            if (!Is64BitProcess)
                return viPrintf32(vi, scanSpecifier);
            else
                return viPrintf64(vi, scanSpecifier);
        }

	    /// <summary>
	    /// The array forms pass count by value followed by the pinned array, both as variadic
	    /// arguments. count should be at most data.Length: with a 16-element byte[], the largest
	    /// meaningful count is 16.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf32(IntPtr vi, string scanSpecifier, int count, byte[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf64(IntPtr vi, string scanSpecifier, int count, byte[] data);    
        public static int viPrintf(IntPtr vi, string scanSpecifier, int count, byte[] data)
        {
            if (!Is64BitProcess)
                return viPrintf32(vi, scanSpecifier, count, data);
            else
                return viPrintf64(vi, scanSpecifier, count, data);
        }

	    /// <summary>
	    /// Signed byte form with the same layout as byte[]. 0x80 is -128 in this array and 128 in
	    /// the byte form.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf32(IntPtr vi, string scanSpecifier, int count, sbyte[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf64(IntPtr vi, string scanSpecifier, int count, sbyte[] data);    
        public static int viPrintf(IntPtr vi, string scanSpecifier, int count, sbyte[] data)
        {
            if (!Is64BitProcess)
                return viPrintf32(vi, scanSpecifier, count, data);
            else
                return viPrintf64(vi, scanSpecifier, count, data);
        }

	    /// <summary>
	    /// Signed 16-bit form, 2 bytes per element, so 64 elements span 128 bytes.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf32(IntPtr vi, string scanSpecifier, int count, short[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf64(IntPtr vi, string scanSpecifier, int count, short[] data);    
        public static int viPrintf(IntPtr vi, string scanSpecifier, int count, short[] data)
        {
            if (!Is64BitProcess)
                return viPrintf32(vi, scanSpecifier, count, data);
            else
                return viPrintf64(vi, scanSpecifier, count, data);
        }

	    /// <summary>
	    /// Unsigned 16-bit form. The layout is the same as the short form, and values 32768 to
	    /// 65535 are written here without a negative managed view.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf32(IntPtr vi, string scanSpecifier, int count, ushort[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf64(IntPtr vi, string scanSpecifier, int count, ushort[] data);    
        public static int viPrintf(IntPtr vi, string scanSpecifier, int count, ushort[] data)
        {
            if (!Is64BitProcess)
                return viPrintf32(vi, scanSpecifier, count, data);
            else
                return viPrintf64(vi, scanSpecifier, count, data);
        }

	    /// <summary>
	    /// Signed 32-bit form, 4 bytes per element.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf32(IntPtr vi, string scanSpecifier, int count, int[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf64(IntPtr vi, string scanSpecifier, int count, int[] data);    
        public static int viPrintf(IntPtr vi, string scanSpecifier, int count, int[] data)
        {
            if (!Is64BitProcess)
                return viPrintf32(vi, scanSpecifier, count, data);
            else
                return viPrintf64(vi, scanSpecifier, count, data);
        }

	    /// <summary>
	    /// Unsigned 32-bit form, 4 bytes per element. Values above int.MaxValue, such as
	    /// 3000000000, can be stored here directly.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf32(IntPtr vi, string scanSpecifier, int count, uint[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf64(IntPtr vi, string scanSpecifier, int count, uint[] data);    
        public static int viPrintf(IntPtr vi, string scanSpecifier, int count, uint[] data)
        {
            if (!Is64BitProcess)
                return viPrintf32(vi, scanSpecifier, count, data);
            else
                return viPrintf64(vi, scanSpecifier, count, data);
        }

	    /// <summary>
	    /// Single-precision array form. The elements stay 4-byte floats because only the array's
	    /// address is a variadic argument.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf32(IntPtr vi, string scanSpecifier, int count, float[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf64(IntPtr vi, string scanSpecifier, int count, float[] data);    
        public static int viPrintf(IntPtr vi, string scanSpecifier, int count, float[] data)
        {
            if (!Is64BitProcess)
                return viPrintf32(vi, scanSpecifier, count, data);
            else
                return viPrintf64(vi, scanSpecifier, count, data);
        }

	    /// <summary>
	    /// Double-precision form, 8 bytes per element, so a count of 10 spans 80 bytes.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf32(IntPtr vi, string scanSpecifier, int count, double[] data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf64(IntPtr vi, string scanSpecifier, int count, double[] data);    
        public static int viPrintf(IntPtr vi, string scanSpecifier, int count, double[] data)
        {
            if (!Is64BitProcess)
                return viPrintf32(vi, scanSpecifier, count, data);
            else
                return viPrintf64(vi, scanSpecifier, count, data);
        }

	    /// <summary>
	    /// The IntPtr form passes a raw address that the marshaler neither pins nor checks. That
	    /// memory must stay allocated for the whole call and hold count elements of the type the
	    /// specifier names.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf32(IntPtr vi, string scanSpecifier, int count, IntPtr data);    
	    [DllImport(VisaDriverFileName64, EntryPoint = "viPrintf", CallingConvention = CallingConvention.Cdecl)]
	    static extern int viPrintf64(IntPtr vi, string scanSpecifier, int count, IntPtr data);    
        /// <summary>
        /// Lets callers send unmanaged or already pinned buffers without the array marshaling the
        /// other forms go through.
        /// </summary>
        public static int viPrintf(IntPtr vi, string scanSpecifier, int count, IntPtr data)
        {
            if (!Is64BitProcess)
                return viPrintf32(vi, scanSpecifier, count, data);
            else
                return viPrintf64(vi, scanSpecifier, count, data);
        }

	    /// <summary>
	    /// viBufRead is bound only with a byte[] buffer. The pinned array receives up to count
	    /// bytes in place.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viBufRead", CallingConvention = CallingConvention.StdCall)]
	    static extern int BufRead32(IntPtr vi, byte[] buf, int count, out int retCount);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viBufRead", CallingConvention = CallingConvention.StdCall)]
	    static extern int BufRead64(IntPtr vi, byte[] buf, int count, out int retCount);
        static int BufRead(IntPtr vi, byte[] buf, int count, out int retCount) 
        { 
            if (!Is64BitProcess) 
                return BufRead32(vi, buf, count, out retCount); 
            else 
                return BufRead64(vi, buf, count, out retCount); 
        }
	    /// <summary>
	    /// retCount gives the length of the valid prefix of buf, so the caller does not have to
	    /// scan for a terminator.
	    /// </summary>
	    public static int viBufRead(IntPtr vi, byte[] buf, int count, out int retCount)
	    {
	        try
	        {
	            return BufRead(vi, buf, count, out retCount);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// buf's capacity sets the native buffer size, and the text comes back as ANSI, cut at the
	    /// first zero byte. The status argument can be any value these wrappers returned, such as a
	    /// negative one from viOpen.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viStatusDesc", CallingConvention = CallingConvention.StdCall)]
	    static extern int StatusDesc32(IntPtr vi, int status, StringBuilder buf);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viStatusDesc", CallingConvention = CallingConvention.StdCall)]
	    static extern int StatusDesc64(IntPtr vi, int status, StringBuilder buf);
        static int StatusDesc(IntPtr vi, int status, StringBuilder buf) { if (!Is64BitProcess) return StatusDesc32(vi, status, buf); else return StatusDesc64(vi, status, buf); }
	    /// <summary>
	    /// The return value is the status of the description call itself, not the status being
	    /// described.
	    /// </summary>
	    public static int viStatusDesc(IntPtr vi, int status, StringBuilder buf)
	    {
	        try
	        {
	            return StatusDesc(vi, status, buf);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }


	    /// <summary>
	    /// viGetAttribute is bound three times per library: with an out ulong, a StringBuilder, or
	    /// a byte[] as its last argument. The caller picks the reader that fits the attribute,
	    /// because each one offers the native side a buffer of a different size.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viGetAttribute", CallingConvention = CallingConvention.StdCall)]
	    static extern int _GetAttributeUInt64_32(IntPtr vi, AttributeType attribute, out ulong attrState);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viGetAttribute", CallingConvention = CallingConvention.StdCall)]
	    static extern int _GetAttributeUInt64_64(IntPtr vi, AttributeType attribute, out ulong attrState);
        /// <summary>
        /// The underscore-prefixed helpers keep these private dispatchers apart from the public
        /// attribute readers of similar names.
        /// </summary>
        static int _GetAttributeUInt64(IntPtr vi, AttributeType attribute, out ulong attrState) { if (!Is64BitProcess) return _GetAttributeUInt64_32(vi, attribute, out attrState); else return _GetAttributeUInt64_64(vi, attribute, out attrState); }
	    /// <summary>
	    /// attrState is the out ulong copied back after the native call. The status is returned
	    /// unchanged.
	    /// </summary>
	    public static int GetAttributeUInt64(IntPtr vi, AttributeType attribute, out ulong attrState)
	    {
	        try
	        {
	            return _GetAttributeUInt64(vi, attribute, out attrState);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The StringBuilder's capacity sets the buffer size offered to the native side, so the
	    /// caller sizes it for the longest text the attribute can hold.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viGetAttribute", CallingConvention = CallingConvention.StdCall)]
	    static extern int _GetAttributeString32(IntPtr vi, AttributeType attribute, StringBuilder attrState);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viGetAttribute", CallingConvention = CallingConvention.StdCall)]
	    static extern int _GetAttributeString64(IntPtr vi, AttributeType attribute, StringBuilder attrState);
        static int _GetAttributeString(IntPtr vi, AttributeType attribute, StringBuilder attrState) { if (!Is64BitProcess) return _GetAttributeString32(vi, attribute, attrState); else return _GetAttributeString64(vi, attribute, attrState); }
	    /// <summary>
	    /// The result is ANSI-converted text, so non-ASCII characters follow the process code page.
	    /// </summary>
	    public static int GetAttributeString(IntPtr vi, AttributeType attribute, StringBuilder attrState)
	    {
	        try
	        {
	            return _GetAttributeString(vi, attribute, attrState);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Raw byte form of viGetAttribute, for attributes read into a buffer the wrapper
	    /// allocates.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viGetAttribute", CallingConvention = CallingConvention.StdCall)]
	    static extern int _GetAttributeByteArray32(IntPtr vi, AttributeType attribute, byte[] attrState);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viGetAttribute", CallingConvention = CallingConvention.StdCall)]
	    static extern int _GetAttributeByteArray64(IntPtr vi, AttributeType attribute, byte[] attrState);
        static int _GetAttributeByteArray(IntPtr vi, AttributeType attribute, byte[] attrState) { if (!Is64BitProcess) return _GetAttributeByteArray32(vi, attribute, attrState); else return _GetAttributeByteArray64(vi, attribute, attrState); }
	    /// <summary>
	    /// Creates a new zeroed array of bufferSizeToCreate bytes, passes it pinned, and returns it
	    /// through attrState whatever the status, so a caller still receives an array after a
	    /// negative status. A negative size makes the allocation throw OverflowException, which the
	    /// catch blocks below do not translate.
	    /// </summary>
	    public static int GetAttributeByteArray(IntPtr vi, AttributeType attribute, out byte[] attrState, int bufferSizeToCreate)
	    {
	        try
	        {
	            // Allocating inside the try assigns the out parameter before the native call, as
	            // C# requires on every normal return.
	            attrState = new byte[bufferSizeToCreate];
	            return _GetAttributeByteArray(vi, attribute, attrState);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Unlike the readers, the two setter declarations differ in value width: UInt32 for the 32
	    /// library and ulong for the 64 library.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viSetAttribute", CallingConvention = CallingConvention.StdCall)]
	    static extern int _SetAttributeUInt64_32(IntPtr vi, AttributeType attribute, UInt32 attrState);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viSetAttribute", CallingConvention = CallingConvention.StdCall)]
	    static extern int _SetAttributeUInt64_64(IntPtr vi, AttributeType attribute, ulong attrState);
        /// <summary>
        /// On 32-bit the value is cast to uint, which in the default unchecked context keeps only
        /// the low 32 bits: 0x1_0000_0002 arrives as 2, while 7 arrives as 7. The 64-bit path
        /// passes attrState unchanged.
        /// </summary>
        static int _SetAttributeUInt64(IntPtr vi, AttributeType attribute, ulong attrState) { if (!Is64BitProcess) return _SetAttributeUInt64_32(vi, attribute, (uint)attrState); else return _SetAttributeUInt64_64(vi, attribute, attrState); }
	    /// <summary>
	    /// The status comes back unchanged. Callers check it to learn whether the value was
	    /// accepted.
	    /// </summary>
	    public static int SetAttributeUInt64(IntPtr vi, AttributeType attribute, ulong attrState)
	    {
	        try
	        {
	            return _SetAttributeUInt64(vi, attribute, attrState);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// String setter. attrState goes as a null-terminated ANSI copy, so characters outside the
	    /// code page do not reach the native side unchanged.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viSetAttribute", CallingConvention = CallingConvention.StdCall)]
	    static extern int _SetAttributeString_32(IntPtr vi, AttributeType attribute, string attrState);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viSetAttribute", CallingConvention = CallingConvention.StdCall)]
	    static extern int _SetAttributeString_64(IntPtr vi, AttributeType attribute, string attrState);
        static int _SetAttributeString(IntPtr vi, AttributeType attribute, string attrState) { if (!Is64BitProcess) return _SetAttributeString_32(vi, attribute, attrState); else return _SetAttributeString_64(vi, attribute, attrState); }
	    /// <summary>
	    /// Translates loader failures the same way as the other status-returning wrappers.
	    /// </summary>
	    public static int SetAttributeString(IntPtr vi, AttributeType attribute, string attrState)
	    {
	        try
	        {
	            return _SetAttributeString(vi, attribute, attrState);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// viClear is bound with only the session pointer as its argument.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viClear", CallingConvention = CallingConvention.StdCall)]
	    static extern int Clear32(IntPtr vi);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viClear", CallingConvention = CallingConvention.StdCall)]
	    static extern int Clear64(IntPtr vi);
        static int Clear(IntPtr vi) { if (!Is64BitProcess) return Clear32(vi); else return Clear64(vi); }
	    /// <summary>
	    /// No argument checks happen here, so a stale or zero pointer reaches the native call as
	    /// given.
	    /// </summary>
	    public static int viClear(IntPtr vi)
	    {
	        try
	        {
	            return Clear(vi);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

        /// <summary>
        /// intfType comes back as a HardwareInterfaceType enum and intfNum as a signed 16-bit
        /// number. rsrcName is marshaled as ANSI.
        /// </summary>
        [DllImport(VisaDriverFileName32, EntryPoint = "viParseRsrc", CallingConvention = CallingConvention.StdCall)]
        static extern int ParseRsrc32(IntPtr sesn, string rsrcName, out HardwareInterfaceType intfType, out short intfNum);
        [DllImport(VisaDriverFileName64, EntryPoint = "viParseRsrc", CallingConvention = CallingConvention.StdCall)]
        static extern int ParseRsrc64(IntPtr sesn, string rsrcName, out HardwareInterfaceType intfType, out short intfNum);
        static int ParseRsrc(IntPtr sesn, string rsrcName, out HardwareInterfaceType intfType, out short intfNum) { if (!Is64BitProcess) return ParseRsrc32(sesn, rsrcName, out intfType, out intfNum); else return ParseRsrc64(sesn, rsrcName, out intfType, out intfNum); }
        /// <summary>
        /// Both out values are copied back after the call whatever the status, so callers read them
        /// only after checking that the status is not negative.
        /// </summary>
        public static int viParseRsrc(IntPtr sesn, string rsrcName, out HardwareInterfaceType intfType, out short intfNum)
        {
            try
            {
                return ParseRsrc(sesn, rsrcName, out intfType, out intfNum);
            }
            catch (DllNotFoundException ex)
            {
                throw ExceptionBuilder.VisaNotFound(ex);
            }
            catch (EntryPointNotFoundException ex)
            {
                throw ExceptionBuilder.VisaOperationNotFound(ex);
            }
        }

        /// <summary>
        /// The three StringBuilder buffers are filled by the native side. Each needs enough
        /// capacity for the text written there, and the caller sets those capacities before the
        /// call.
        /// </summary>
        [DllImport(VisaDriverFileName32, EntryPoint = "viParseRsrcEx", CallingConvention = CallingConvention.StdCall)]
        static extern int ParseRsrcEx32(IntPtr rmSesn, string rsrcName, out HardwareInterfaceType intfType, out short intfNum, StringBuilder rsrcClass, StringBuilder expandedUnaliasedName, StringBuilder aliasIfExists);
        [DllImport(VisaDriverFileName64, EntryPoint = "viParseRsrcEx", CallingConvention = CallingConvention.StdCall)]
        static extern int ParseRsrcEx64(IntPtr rmSesn, string rsrcName, out HardwareInterfaceType intfType, out short intfNum, StringBuilder rsrcClass, StringBuilder expandedUnaliasedName, StringBuilder aliasIfExists);
        static int ParseRsrcEx(IntPtr rmSesn, string rsrcName, out HardwareInterfaceType intfType, out short intfNum, StringBuilder rsrcClass, StringBuilder expandedUnaliasedName, StringBuilder aliasIfExists) { if (!Is64BitProcess) return ParseRsrcEx32(rmSesn, rsrcName, out intfType, out intfNum, rsrcClass, expandedUnaliasedName, aliasIfExists); else return ParseRsrcEx64(rmSesn, rsrcName, out intfType, out intfNum, rsrcClass, expandedUnaliasedName, aliasIfExists); }
        /// <summary>
        /// Extended parse that also yields three text outputs. As with viParseRsrc, check the
        /// status before reading any of them.
        /// </summary>
        public static int viParseRsrcEx(IntPtr rmSesn, string rsrcName, out HardwareInterfaceType intfType, out short intfNum, StringBuilder rsrcClass, StringBuilder expandedUnaliasedName, StringBuilder aliasIfExists)
        {
            try
            {
                return ParseRsrcEx(rmSesn, rsrcName, out intfType, out intfNum, rsrcClass, expandedUnaliasedName, aliasIfExists);
            }
            catch (DllNotFoundException ex)
            {
                throw ExceptionBuilder.VisaNotFound(ex);
            }
            catch (EntryPointNotFoundException ex)
            {
                throw ExceptionBuilder.VisaOperationNotFound(ex);
            }
        }

        /// <summary>
        /// findList comes back as a raw pointer, retcnt as the match count, and instrDesc as a text
        /// buffer whose capacity the caller sets.
        /// </summary>
        [DllImport(VisaDriverFileName32, EntryPoint = "viFindRsrc", CallingConvention = CallingConvention.StdCall)]
        static extern int FindRsrc32(IntPtr sesn, string expr, out IntPtr findList, out int retcnt, StringBuilder instrDesc);
        [DllImport(VisaDriverFileName64, EntryPoint = "viFindRsrc", CallingConvention = CallingConvention.StdCall)]
        static extern int FindRsrc64(IntPtr sesn, string expr, out IntPtr findList, out int retcnt, StringBuilder instrDesc);
        static int FindRsrc(IntPtr sesn, string expr, out IntPtr findList, out int retcnt, StringBuilder instrDesc) { if (!Is64BitProcess) return FindRsrc32(sesn, expr, out findList, out retcnt, instrDesc); else return FindRsrc64(sesn, expr, out findList, out retcnt, instrDesc); }
        /// <summary>
        /// Starts a search for expr. findList is wrapped in a VisaHandle only when status &gt;= 0
        /// and is null otherwise. instrDesc receives the first match, so with retcnt 3, one
        /// description arrives here and the other two come from two calls to viFindNext on the same
        /// list.
        /// </summary>
        public static int viFindRsrc(IntPtr sesn, string expr, out VisaHandle findList, out int retcnt, StringBuilder instrDesc)
        {
            try
            {
                IntPtr findListIntPtr;
                // retcnt and instrDesc are filled by the same native call that produced
                // findListIntPtr, so they describe that list.
                int status = FindRsrc(sesn, expr, out findListIntPtr, out retcnt, instrDesc);
                if (status >= 0)
                    findList = new VisaHandle(findListIntPtr);
                else
                    findList = null;
                return status;
            }
            catch (DllNotFoundException ex)
            {
                throw ExceptionBuilder.VisaNotFound(ex);
            }
            catch (EntryPointNotFoundException ex)
            {
                throw ExceptionBuilder.VisaOperationNotFound(ex);
            }
        }

        /// <summary>
        /// Takes the list as a raw IntPtr, so the caller passes the pointer wrapped by the
        /// VisaHandle from viFindRsrc and keeps that handle open while iterating.
        /// </summary>
        [DllImport(VisaDriverFileName32, EntryPoint = "viFindNext", CallingConvention = CallingConvention.StdCall)]
        static extern int FindNext32(IntPtr findList, StringBuilder instrDesc);
        [DllImport(VisaDriverFileName64, EntryPoint = "viFindNext", CallingConvention = CallingConvention.StdCall)]
        static extern int FindNext64(IntPtr findList, StringBuilder instrDesc);
        static int FindNext(IntPtr findList, StringBuilder instrDesc) { if (!Is64BitProcess) return FindNext32(findList, instrDesc); else return FindNext64(findList, instrDesc); }
        /// <summary>
        /// Each call overwrites instrDesc with the next description. A single builder can serve the
        /// whole iteration if its capacity fits the longest description.
        /// </summary>
        public static int viFindNext(IntPtr findList, StringBuilder instrDesc)
        {
            try
            {
                return FindNext(findList, instrDesc);
            }
            catch (DllNotFoundException ex)
            {
                throw ExceptionBuilder.VisaNotFound(ex);
            }
            catch (EntryPointNotFoundException ex)
            {
                throw ExceptionBuilder.VisaOperationNotFound(ex);
            }
        }

	    /// <summary>
	    /// The native call takes a fourth integer argument that the public wrapper does not expose.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viEnableEvent", CallingConvention = CallingConvention.StdCall)]
	    static extern int EnableEvent32(IntPtr vi, EventType eventType, short mechanism, int context);
        [DllImport(VisaDriverFileName64, EntryPoint = "viEnableEvent", CallingConvention = CallingConvention.StdCall)]
	    static extern int EnableEvent64(IntPtr vi, EventType eventType, short mechanism, int context);
        static int EnableEvent(IntPtr vi, EventType eventType, short mechanism, int context) { if (!Is64BitProcess) return EnableEvent32(vi, eventType, mechanism, context); else return EnableEvent64(vi, eventType, mechanism, context); }
	    /// <summary>
	    /// Passes 0 as the fourth argument on every call, so callers cannot choose another value.
	    /// mechanism is a raw short, not an enum.
	    /// </summary>
	    public static int viEnableEvent(IntPtr vi, EventType eventType, short mechanism)
	    {
	        try
	        {
	            return EnableEvent(vi, eventType, mechanism, 0);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Disable is bound with the same event type and mechanism shapes as enable, minus the
	    /// extra integer.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viDisableEvent", CallingConvention = CallingConvention.StdCall)]
	    static extern int DisableEvent32(IntPtr vi, EventType eventType, short mechanism);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viDisableEvent", CallingConvention = CallingConvention.StdCall)]
	    static extern int DisableEvent64(IntPtr vi, EventType eventType, short mechanism);
        static int DisableEvent(IntPtr vi, EventType eventType, short mechanism) { if (!Is64BitProcess) return DisableEvent32(vi, eventType, mechanism); else return DisableEvent64(vi, eventType, mechanism); }
	    /// <summary>
	    /// The status comes back unchanged, and loader failures are translated as elsewhere.
	    /// </summary>
	    public static int viDisableEvent(IntPtr vi, EventType eventType, short mechanism)
	    {
	        try
	        {
	            return DisableEvent(vi, eventType, mechanism);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// eventType is a plain int here rather than EventType, so callers pass integers without an
	    /// enum cast.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viDiscardEvents", CallingConvention = CallingConvention.StdCall)]
	    static extern int DiscardEvents32(IntPtr vi, int eventType, short mechanism);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viDiscardEvents", CallingConvention = CallingConvention.StdCall)]
	    static extern int DiscardEvents64(IntPtr vi, int eventType, short mechanism);
        static int DiscardEvents(IntPtr vi, int eventType, short mechanism) { if (!Is64BitProcess) return DiscardEvents32(vi, eventType, mechanism); else return DiscardEvents64(vi, eventType, mechanism); }
	    /// <summary>
	    /// The int event type goes through unchanged, with no mapping from EventType values.
	    /// </summary>
	    public static int viDiscardEvents(IntPtr vi, int eventType, short mechanism)
	    {
	        try
	        {
	            return DiscardEvents(vi, eventType, mechanism);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// requestedKey goes in as an ANSI string, and accesskey is a caller-sized StringBuilder
	    /// that the native side writes into. Both travel with the lock type and timeout.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viLock", CallingConvention = CallingConvention.StdCall)]
	    static extern int Lock32(IntPtr vi, AccessModes lockType, int timeout, string requestedKey, StringBuilder accesskey);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viLock", CallingConvention = CallingConvention.StdCall)]
	    static extern int Lock64(IntPtr vi, AccessModes lockType, int timeout, string requestedKey, StringBuilder accesskey);
        static int Lock(IntPtr vi, AccessModes lockType, int timeout, string requestedKey, StringBuilder accesskey) { if (!Is64BitProcess) return Lock32(vi, lockType, timeout, requestedKey, accesskey); else return Lock64(vi, lockType, timeout, requestedKey, accesskey); }
	    /// <summary>
	    /// The text in accesskey is meaningful only after the status has been checked. The capacity
	    /// the caller gives it bounds what can come back.
	    /// </summary>
	    public static int viLock(IntPtr vi, AccessModes lockType, int timeout, string requestedKey, StringBuilder accesskey)
	    {
	        try
	        {
	            return Lock(vi, lockType, timeout, requestedKey, accesskey);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// viUnlock is bound with only the session pointer.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viUnlock", CallingConvention = CallingConvention.StdCall)]
	    static extern int Unlock32(IntPtr vi);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viUnlock", CallingConvention = CallingConvention.StdCall)]
	    static extern int Unlock64(IntPtr vi);
        static int Unlock(IntPtr vi) { if (!Is64BitProcess) return Unlock32(vi); else return Unlock64(vi); }
	    /// <summary>
	    /// Returns the status unchanged. Callers decide what a failed unlock means.
	    /// </summary>
	    public static int viUnlock(IntPtr vi)
	    {
	        try
	        {
	            return Unlock(vi);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The declarations carry the out event type as a by-value int and the context as an out
	    /// pointer.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viWaitOnEvent", CallingConvention = CallingConvention.StdCall)]
	    static extern int WaitOnEvent32(IntPtr vi, EventType inEventType, int timeout, int outEventType, out IntPtr outContext);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viWaitOnEvent", CallingConvention = CallingConvention.StdCall)]
	    static extern int WaitOnEvent64(IntPtr vi, EventType inEventType, int timeout, int outEventType, out IntPtr outContext);
        static int WaitOnEvent(IntPtr vi, EventType inEventType, int timeout, int outEventType, out IntPtr outContext) { if (!Is64BitProcess) return WaitOnEvent32(vi, inEventType, timeout, outEventType, out outContext); else return WaitOnEvent64(vi, inEventType, timeout, outEventType, out outContext); }
	    /// <summary>
	    /// Passes 0 where the out-event-type argument goes, so no event type comes back to the
	    /// caller. The context pointer is wrapped only when status &gt;= 0, and outContext is null
	    /// otherwise.
	    /// </summary>
	    public static int viWaitOnEvent(IntPtr vi, EventType inEventType, int timeout, out VisaHandle outContext)
	    {
	        try
	        {
	            IntPtr outContextIntPtr;
	            // timeout goes to the native call unchanged, with no conversion or range check.
	            int status = WaitOnEvent(vi, inEventType, timeout, 0, out outContextIntPtr);
	            if (status >= 0)
	                outContext = new VisaHandle(outContextIntPtr);
	            else
	                outContext = null;
	            return status;
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The handler delegate is marshaled into a native function pointer that stays valid only
	    /// while the delegate object is alive.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viInstallHandler", CallingConvention = CallingConvention.StdCall)]
	    static extern int InstallHandler32(IntPtr vi, EventType eventType, VisaDllEventHandler handler, int userHandle);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viInstallHandler", CallingConvention = CallingConvention.StdCall)]
	    static extern int InstallHandler64(IntPtr vi, EventType eventType, VisaDllEventHandler handler, int userHandle);
        static int InstallHandler(IntPtr vi, EventType eventType, VisaDllEventHandler handler, int userHandle) { if (!Is64BitProcess) return InstallHandler32(vi, eventType, handler, userHandle); else return InstallHandler64(vi, eventType, handler, userHandle); }
	    /// <summary>
	    /// Nothing here keeps a reference to handler, so the caller must hold it, for example in a
	    /// field, until viUninstallHandler has run. Otherwise the garbage collector may reclaim it
	    /// while native code can still call it. The user handle is always 0.
	    /// </summary>
	    public static int viInstallHandler(IntPtr vi, EventType eventType, VisaDllEventHandler handler)
	    {
	        try
	        {
	            return InstallHandler(vi, eventType, handler, 0);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Uninstall is bound with the same delegate type and user-handle shape as install.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viUninstallHandler", CallingConvention = CallingConvention.StdCall)]
	    static extern int UninstallHandler32(IntPtr vi, EventType eventType, VisaDllEventHandler handler, int userHandle);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viUninstallHandler", CallingConvention = CallingConvention.StdCall)]
	    static extern int UninstallHandler64(IntPtr vi, EventType eventType, VisaDllEventHandler handler, int userHandle);
        static int UninstallHandler(IntPtr vi, EventType eventType, VisaDllEventHandler handler, int userHandle) { if (!Is64BitProcess) return UninstallHandler32(vi, eventType, handler, userHandle); else return UninstallHandler64(vi, eventType, handler, userHandle); }
	    /// <summary>
	    /// Passes 0 as the user handle, the same value viInstallHandler passes, so the two calls
	    /// agree on it.
	    /// </summary>
	    public static int viUninstallHandler(IntPtr vi, EventType eventType, VisaDllEventHandler handler)
	    {
	        try
	        {
	            return UninstallHandler(vi, eventType, handler, 0);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Two pairs bind viAssertTrigger. This one takes a raw short protocol, and the next takes
	    /// a TriggerProtocol enum.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viAssertTrigger", CallingConvention = CallingConvention.StdCall)]
	    static extern int AssertTrigger32(IntPtr vi, short protocol);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viAssertTrigger", CallingConvention = CallingConvention.StdCall)]
	    static extern int AssertTrigger64(IntPtr vi, short protocol);
        static int AssertTrigger(IntPtr vi, short protocol) { if (!Is64BitProcess) return AssertTrigger32(vi, protocol); else return AssertTrigger64(vi, protocol); }
	    /// <summary>
	    /// The raw short overload lets callers send protocol values that have no enum member.
	    /// </summary>
	    public static int viAssertTrigger(IntPtr vi, short protocol)
	    {
	        try
	        {
	            return AssertTrigger(vi, protocol);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The enum overload marshals the protocol as the enum's underlying integer.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viAssertTrigger", CallingConvention = CallingConvention.StdCall)]
	    static extern int AssertTrigger32(IntPtr vi, TriggerProtocol protocol);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viAssertTrigger", CallingConvention = CallingConvention.StdCall)]
	    static extern int AssertTrigger64(IntPtr vi, TriggerProtocol protocol);
        static int AssertTrigger(IntPtr vi, TriggerProtocol protocol) { if (!Is64BitProcess) return AssertTrigger32(vi, protocol); else return AssertTrigger64(vi, protocol); }
	    /// <summary>
	    /// C# overload resolution sends TriggerProtocol arguments here and short arguments to the
	    /// other form.
	    /// </summary>
	    public static int viAssertTrigger(IntPtr vi, TriggerProtocol protocol)
	    {
	        try
	        {
	            return AssertTrigger(vi, protocol);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// buf is a raw pointer, so the marshaler neither pins nor copies anything. The memory must
	    /// stay valid as long as the native side may write to it, which can outlast this call
	    /// because the call hands back a job id.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viReadAsync", CallingConvention = CallingConvention.StdCall)]
	    static extern int ReadAsync32(IntPtr vi, IntPtr buf, int count, out int jobId);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viReadAsync", CallingConvention = CallingConvention.StdCall)]
	    static extern int ReadAsync64(IntPtr vi, IntPtr buf, int count, out int jobId);
        static int ReadAsync(IntPtr vi, IntPtr buf, int count, out int jobId) { if (!Is64BitProcess) return ReadAsync32(vi, buf, count, out jobId); else return ReadAsync64(vi, buf, count, out jobId); }
	    /// <summary>
	    /// jobId comes back through out, and it is the value viTerminate takes.
	    /// </summary>
	    public static int viReadAsync(IntPtr vi, IntPtr buf, int count, out int jobId)
	    {
	        try
	        {
	            return ReadAsync(vi, buf, count, out jobId);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The out value is a signed 16-bit number, so a bit pattern of 0x8000 or above shows as
	    /// negative: 0xFFFF reads as -1.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viReadSTB", CallingConvention = CallingConvention.StdCall)]
	    static extern int ReadSTB32(IntPtr vi, out short status);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viReadSTB", CallingConvention = CallingConvention.StdCall)]
	    static extern int ReadSTB64(IntPtr vi, out short status);
        static int ReadSTB(IntPtr vi, out short status) { if (!Is64BitProcess) return ReadSTB32(vi, out status); else return ReadSTB64(vi, out status); }
	    /// <summary>
	    /// Here the out parameter named status holds the read value, and the method's own status is
	    /// the return value. The two are easy to confuse.
	    /// </summary>
	    public static int viReadSTB(IntPtr vi, out short status)
	    {
	        try
	        {
	            return ReadSTB(vi, out status);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// fileName is an ANSI string. count and retCount have the same roles as in viRead.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viReadToFile", CallingConvention = CallingConvention.StdCall)]
	    static extern int ReadToFile32(IntPtr vi, string fileName, int count, out int retCount);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viReadToFile", CallingConvention = CallingConvention.StdCall)]
	    static extern int ReadToFile64(IntPtr vi, string fileName, int count, out int retCount);
        static int ReadToFile(IntPtr vi, string fileName, int count, out int retCount) { if (!Is64BitProcess) return ReadToFile32(vi, fileName, count, out retCount); else return ReadToFile64(vi, fileName, count, out retCount); }
	    /// <summary>
	    /// Returns the status unchanged, and retCount gives the byte count reported.
	    /// </summary>
	    public static int viReadToFile(IntPtr vi, string fileName, int count, out int retCount)
	    {
	        try
	        {
	            return ReadToFile(vi, fileName, count, out retCount);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// degree is a short that the public wrapper fixes.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viTerminate", CallingConvention = CallingConvention.StdCall)]
	    static extern int Terminate32(IntPtr vi, short degree, int jobId);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viTerminate", CallingConvention = CallingConvention.StdCall)]
	    static extern int Terminate64(IntPtr vi, short degree, int jobId);
        static int Terminate(IntPtr vi, short degree, int jobId) { if (!Is64BitProcess) return Terminate32(vi, degree, jobId); else return Terminate64(vi, degree, jobId); }
	    /// <summary>
	    /// Always passes 0 as degree, with jobId as returned by viReadAsync or viWriteAsync.
	    /// </summary>
	    public static int viTerminate(IntPtr vi, int jobId)
	    {
	        try
	        {
	            return Terminate(vi, 0, jobId);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Same raw-pointer rule as viReadAsync: the buffer must stay valid after this returns for
	    /// as long as the native side may read it.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viWriteAsync", CallingConvention = CallingConvention.StdCall)]
	    static extern int WriteAsync32(IntPtr vi, IntPtr buf, int count, out int jobId);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viWriteAsync", CallingConvention = CallingConvention.StdCall)]
	    static extern int WriteAsync64(IntPtr vi, IntPtr buf, int count, out int jobId);
        static int WriteAsync(IntPtr vi, IntPtr buf, int count, out int jobId) { if (!Is64BitProcess) return WriteAsync32(vi, buf, count, out jobId); else return WriteAsync64(vi, buf, count, out jobId); }
	    /// <summary>
	    /// jobId is the identifier viTerminate takes to end this job.
	    /// </summary>
	    public static int viWriteAsync(IntPtr vi, IntPtr buf, int count, out int jobId)
	    {
	        try
	        {
	            return WriteAsync(vi, buf, count, out jobId);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// fileName is marshaled as ANSI. count and retCount mirror viWrite.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viWriteFromFile", CallingConvention = CallingConvention.StdCall)]
	    static extern int WriteFromFile32(IntPtr vi, string fileName, int count, out int retCount);
        [DllImport(VisaDriverFileName64, EntryPoint = "viWriteFromFile", CallingConvention = CallingConvention.StdCall)]
        static extern int WriteFromFile64(IntPtr vi, string fileName, int count, out int retCount);
        static int WriteFromFile(IntPtr vi, string fileName, int count, out int retCount) { if (!Is64BitProcess) return WriteFromFile32(vi, fileName, count, out retCount); else return WriteFromFile64(vi, fileName, count, out retCount); }
	    /// <summary>
	    /// Returns the status unchanged, and retCount holds the byte count reported.
	    /// </summary>
	    public static int viWriteFromFile(IntPtr vi, string fileName, int count, out int retCount)
	    {
	        try
	        {
	            return WriteFromFile(vi, fileName, count, out retCount);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// mode goes as the RenMode enum's underlying integer.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viGpibControlREN", CallingConvention = CallingConvention.StdCall)]
	    static extern int GpibControlREN32(IntPtr vi, RenMode mode);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viGpibControlREN", CallingConvention = CallingConvention.StdCall)]
	    static extern int GpibControlREN64(IntPtr vi, RenMode mode);
        static int GpibControlREN(IntPtr vi, RenMode mode) { if (!Is64BitProcess) return GpibControlREN32(vi, mode); else return GpibControlREN64(vi, mode); }
	    /// <summary>
	    /// Translates loader failures like the other GPIB wrappers and returns the status
	    /// unchanged.
	    /// </summary>
	    public static int viGpibControlREN(IntPtr vi, RenMode mode)
	    {
	        try
	        {
	            return GpibControlREN(vi, mode);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// mode goes as the AtnMode enum's underlying integer.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viGpibControlATN", CallingConvention = CallingConvention.StdCall)]
	    static extern int GpibControlATN32(IntPtr vi, AtnMode mode);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viGpibControlATN", CallingConvention = CallingConvention.StdCall)]
	    static extern int GpibControlATN64(IntPtr vi, AtnMode mode);
        static int GpibControlATN(IntPtr vi, AtnMode mode) { if (!Is64BitProcess) return GpibControlATN32(vi, mode); else return GpibControlATN64(vi, mode); }
	    public static int viGpibControlATN(IntPtr vi, AtnMode mode)
	    {
	        try
	        {
	            return GpibControlATN(vi, mode);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// primAddr and secAddr are signed 16-bit values passed unchanged, with no range check
	    /// here.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viGpibPassControl", CallingConvention = CallingConvention.StdCall)]
	    static extern int GpibPassControl32(IntPtr vi, short primAddr, short secAddr);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viGpibPassControl", CallingConvention = CallingConvention.StdCall)]
	    static extern int GpibPassControl64(IntPtr vi, short primAddr, short secAddr);
        static int GpibPassControl(IntPtr vi, short primAddr, short secAddr) { if (!Is64BitProcess) return GpibPassControl32(vi, primAddr, secAddr); else return GpibPassControl64(vi, primAddr, secAddr); }
	    public static int viGpibPassControl(IntPtr vi, short primAddr, short secAddr)
	    {
	        try
	        {
	            return GpibPassControl(vi, primAddr, secAddr);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The byte[] is pinned and read in place, so count must be at most buf.Length. retCount
	    /// reports the bytes taken.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viGpibCommand", CallingConvention = CallingConvention.StdCall)]
	    static extern int GpibCommand32(IntPtr vi, byte[] buf, int count, out int retCount);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viGpibCommand", CallingConvention = CallingConvention.StdCall)]
	    static extern int GpibCommand64(IntPtr vi, byte[] buf, int count, out int retCount);
        static int GpibCommand(IntPtr vi, byte[] buf, int count, out int retCount) { if (!Is64BitProcess) return GpibCommand32(vi, buf, count, out retCount); else return GpibCommand64(vi, buf, count, out retCount); }
	    public static int viGpibCommand(IntPtr vi, byte[] buf, int count, out int retCount)
	    {
	        try
	        {
	            return GpibCommand(vi, buf, count, out retCount);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// viGpibSendIFC is bound with only the session pointer.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viGpibSendIFC", CallingConvention = CallingConvention.StdCall)]
	    static extern int GpibSendIFC32(IntPtr vi);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viGpibSendIFC", CallingConvention = CallingConvention.StdCall)]
	    static extern int GpibSendIFC64(IntPtr vi);
        static int GpibSendIFC(IntPtr vi) { if (!Is64BitProcess) return GpibSendIFC32(vi); else return GpibSendIFC64(vi); }
	    public static int viGpibSendIFC(IntPtr vi)
	    {
	        try
	        {
	            return GpibSendIFC(vi);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Two pairs bind viFlush: this one takes a BufferTypes mask, and the next takes a raw
	    /// short.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viFlush", CallingConvention = CallingConvention.StdCall)]
	    static extern int Flush32(IntPtr vi, BufferTypes mask);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viFlush", CallingConvention = CallingConvention.StdCall)]
	    static extern int Flush64(IntPtr vi, BufferTypes mask);
        /// <summary>
        /// This dispatcher is written out over several lines but keeps the same bitness rule as the
        /// one-line dispatchers.
        /// </summary>
        static int Flush(IntPtr vi, BufferTypes mask) 
        { 
            if (!Is64BitProcess) 
                return Flush32(vi, mask); 
            else 
                return Flush64(vi, mask); 
        }

	    /// <summary>
	    /// The mask is marshaled as the BufferTypes enum's underlying integer.
	    /// </summary>
	    public static int viFlush(IntPtr vi, BufferTypes mask)
	    {
	        try
	        {
	            return Flush(vi, mask);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The short overload lets callers pass mask values as plain numbers without casting to
	    /// BufferTypes.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viFlush", CallingConvention = CallingConvention.StdCall)]
	    static extern int Flush32(IntPtr vi, short mask);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viFlush", CallingConvention = CallingConvention.StdCall)]
	    static extern int Flush64(IntPtr vi, short mask);
        static int Flush(IntPtr vi, short mask) { if (!Is64BitProcess) return Flush32(vi, mask); else return Flush64(vi, mask); }
	    public static int viFlush(IntPtr vi, short mask)
	    {
	        try
	        {
	            return Flush(vi, mask);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// mask is BufferTypes and size is a signed 32-bit count, both passed unchanged.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viSetBuf", CallingConvention = CallingConvention.StdCall)]
	    static extern int SetBuf32(IntPtr vi, BufferTypes mask, int size);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viSetBuf", CallingConvention = CallingConvention.StdCall)]
	    static extern int SetBuf64(IntPtr vi, BufferTypes mask, int size);
        static int SetBuf(IntPtr vi, BufferTypes mask, int size) { if (!Is64BitProcess) return SetBuf32(vi, mask, size); else return SetBuf64(vi, mask, size); }
	    public static int viSetBuf(IntPtr vi, BufferTypes mask, int size)
	    {
	        try
	        {
	            return SetBuf(vi, mask, size);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The non-Ex register readers take a UInt32 offset in the 32 library and a ulong offset in
	    /// the 64 library.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viIn8", CallingConvention = CallingConvention.StdCall)]
	    static extern int In8_32(IntPtr vi, AddressSpace space, UInt32 offset, out byte val8);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viIn8", CallingConvention = CallingConvention.StdCall)]
	    static extern int In8_64(IntPtr vi, AddressSpace space, ulong offset, out byte val8);
        /// <summary>
        /// Both paths cast the int offset to uint first, so the 64-bit path zero-extends rather
        /// than sign-extends. Offsets 0 through int.MaxValue pass unchanged, and -1 becomes
        /// 0xFFFFFFFF (4294967295), never 0xFFFFFFFFFFFFFFFF.
        /// </summary>
        static int In8(IntPtr vi, AddressSpace space, int offset, out byte val8) { if (!Is64BitProcess) return In8_32(vi, space, (uint)offset, out val8); else return In8_64(vi, space, (uint)offset, out val8); }
	    /// <summary>
	    /// The public signature takes an int offset, so offsets above int.MaxValue are reachable
	    /// only as negative values through the cast, or through viIn8Ex.
	    /// </summary>
	    public static int viIn8(IntPtr vi, AddressSpace space, int offset, out byte val8)
	    {
	        try
	        {
	            return In8(vi, space, offset, out val8);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The Ex readers take Int64 offsets in both libraries, so no cast happens. An offset past
	    /// 4 GB, such as 0x1_0000_0000, passes unchanged.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viIn8Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int In8Ex_32(IntPtr vi, AddressSpace space, Int64 offset, out byte val8);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viIn8Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int In8Ex_64(IntPtr vi, AddressSpace space, Int64 offset, out byte val8);
        /// <summary>
        /// The long offset reaches either declaration as is, because both take Int64.
        /// </summary>
        static int In8Ex(IntPtr vi, AddressSpace space, long offset, out byte val8) { if (!Is64BitProcess) return In8Ex_32(vi, space, offset, out val8); else return In8Ex_64(vi, space, offset, out val8); }
	    public static int viIn8Ex(IntPtr vi, AddressSpace space, long offset, out byte val8)
	    {
	        try
	        {
	            return In8Ex(vi, space, offset, out val8);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The 16-bit reader returns a signed short, so a register value of 0x8000 reads as -32768.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viIn16", CallingConvention = CallingConvention.StdCall)]
	    static extern int In16_32(IntPtr vi, AddressSpace space, UInt32 offset, out short val16);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viIn16", CallingConvention = CallingConvention.StdCall)]
	    static extern int In16_64(IntPtr vi, AddressSpace space, ulong offset, out short val16);
        /// <summary>
        /// Uses the same uint cast as In8, so the 64-bit path zero-extends negative offsets.
        /// </summary>
        static int In16(IntPtr vi, AddressSpace space, int offset, out short val16) { if (!Is64BitProcess) return In16_32(vi, space, (uint)offset, out val16); else return In16_64(vi, space, (uint)offset, out val16); }
	    public static int viIn16(IntPtr vi, AddressSpace space, int offset, out short val16)
	    {
	        try
	        {
	            return In16(vi, space, offset, out val16);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long offset, unchanged on both paths, with a signed 16-bit result.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viIn16Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int In16Ex_32(IntPtr vi, AddressSpace space, Int64 offset, out short val16);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viIn16Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int In16Ex_64(IntPtr vi, AddressSpace space, Int64 offset, out short val16);
        static int In16Ex(IntPtr vi, AddressSpace space, long offset, out short val16) { if (!Is64BitProcess) return In16Ex_32(vi, space, offset, out val16); else return In16Ex_64(vi, space, offset, out val16); }
	    public static int viIn16Ex(IntPtr vi, AddressSpace space, long offset, out short val16)
	    {
	        try
	        {
	            return In16Ex(vi, space, offset, out val16);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The 32-bit reader returns a signed int, so 0x80000000 reads as -2147483648.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viIn32", CallingConvention = CallingConvention.StdCall)]
	    static extern int In32_32(IntPtr vi, AddressSpace space, UInt32 offset, out int val32);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viIn32", CallingConvention = CallingConvention.StdCall)]
	    static extern int In32_64(IntPtr vi, AddressSpace space, ulong offset, out int val32);
        /// <summary>
        /// Uses the uint cast for the offset on both paths, like the other non-Ex readers.
        /// </summary>
        static int In32(IntPtr vi, AddressSpace space, int offset, out int val32) { if (!Is64BitProcess) return In32_32(vi, space, (uint)offset, out val32); else return In32_64(vi, space, (uint)offset, out val32); }
	    public static int viIn32(IntPtr vi, AddressSpace space, int offset, out int val32)
	    {
	        try
	        {
	            return In32(vi, space, offset, out val32);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset 32-bit reader, with no offset conversion on either path.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viIn32Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int In32Ex_32(IntPtr vi, AddressSpace space, Int64 offset, out int val32);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viIn32Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int In32Ex_64(IntPtr vi, AddressSpace space, Int64 offset, out int val32);
        static int In32Ex(IntPtr vi, AddressSpace space, long offset, out int val32) { if (!Is64BitProcess) return In32Ex_32(vi, space, offset, out val32); else return In32Ex_64(vi, space, offset, out val32); }
	    public static int viIn32Ex(IntPtr vi, AddressSpace space, long offset, out int val32)
	    {
	        try
	        {
	            return In32Ex(vi, space, offset, out val32);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The 64-bit value reader still takes only a 32-bit offset in this form.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viIn64", CallingConvention = CallingConvention.StdCall)]
	    static extern int In64_32(IntPtr vi, AddressSpace space, UInt32 offset, out Int64 val64);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viIn64", CallingConvention = CallingConvention.StdCall)]
	    static extern int In64_64(IntPtr vi, AddressSpace space, ulong offset, out Int64 val64);
        /// <summary>
        /// The uint cast on the offset applies here too: the value read is 64-bit, but the offset
        /// range is that of the int parameter.
        /// </summary>
        static int In64(IntPtr vi, AddressSpace space, int offset, out long val64) { if (!Is64BitProcess) return In64_32(vi, space, (uint)offset, out val64); else return In64_64(vi, space, (uint)offset, out val64); }
	    public static int viIn64(IntPtr vi, AddressSpace space, int offset, out long val64)
	    {
	        try
	        {
	            return In64(vi, space, offset, out val64);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }
	    /// <summary>
	    /// Long-offset 64-bit reader. Both the offset and the value are 64-bit on both paths.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viIn64Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int In64Ex_32(IntPtr vi, AddressSpace space, Int64 offset, out Int64 val64);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viIn64Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int In64Ex_64(IntPtr vi, AddressSpace space, Int64 offset, out Int64 val64);
        static int In64Ex(IntPtr vi, AddressSpace space, long offset, out long val64) { if (!Is64BitProcess) return In64Ex_32(vi, space, offset, out val64); else return In64Ex_64(vi, space, offset, out val64); }
	    public static int viIn64Ex(IntPtr vi, AddressSpace space, long offset, out long val64)
	    {
	        try
	        {
	            return In64Ex(vi, space, offset, out val64);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Block reads take a pinned array that the native side fills in place. length is passed as
	    /// a signed 32-bit value, and the array must be large enough for what length asks for.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveIn8", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn8_32(IntPtr vi, AddressSpace space, UInt32 offset, Int32 length, byte[] buf8);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveIn8", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn8_64(IntPtr vi, AddressSpace space, ulong offset, Int32 length, byte[] buf8);
        /// <summary>
        /// The offset is cast to uint as in the single-value readers, and length and buf pass
        /// unchanged.
        /// </summary>
        static int MoveIn8(IntPtr vi, AddressSpace space, int offset, int length, byte[] buf8) { if (!Is64BitProcess) return MoveIn8_32(vi, space, (uint)offset, length, buf8); else return MoveIn8_64(vi, space, (uint)offset, length, buf8); }
	    public static int viMoveIn8(IntPtr vi, AddressSpace space, int offset, int length, byte[] buf8)
	    {
	        try
	        {
	            return MoveIn8(vi, space, offset, length, buf8);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset block read of bytes, with no conversion on either path.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveIn8Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn8Ex_32(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, byte[] buf8);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveIn8Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn8Ex_64(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, byte[] buf8);
        static int MoveIn8Ex(IntPtr vi, AddressSpace space, long offset, int length, byte[] buf8) { if (!Is64BitProcess) return MoveIn8Ex_32(vi, space, offset, length, buf8); else return MoveIn8Ex_64(vi, space, offset, length, buf8); }
	    public static int viMoveIn8Ex(IntPtr vi, AddressSpace space, long offset, int length, byte[] buf8)
	    {
	        try
	        {
	            return MoveIn8Ex(vi, space, offset, length, buf8);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// 16-bit block read into a short[]. Elements at 0x8000 and above read as negative.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveIn16", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn16_32(IntPtr vi, AddressSpace space, UInt32 offset, Int32 length, Int16[] buf16);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveIn16", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn16_64(IntPtr vi, AddressSpace space, ulong offset, Int32 length, Int16[] buf16);
        /// <summary>
        /// Same offset cast as the other non-Ex moves.
        /// </summary>
        static int MoveIn16(IntPtr vi, AddressSpace space, int offset, int length, short[] buf16) { if (!Is64BitProcess) return MoveIn16_32(vi, space, (uint)offset, length, buf16); else return MoveIn16_64(vi, space, (uint)offset, length, buf16); }
	    public static int viMoveIn16(IntPtr vi, AddressSpace space, int offset, int length, short[] buf16)
	    {
	        try
	        {
	            return MoveIn16(vi, space, offset, length, buf16);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset 16-bit block read.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveIn16Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn16Ex_32(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, Int16[] buf16);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveIn16Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn16Ex_64(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, Int16[] buf16);
        static int MoveIn16Ex(IntPtr vi, AddressSpace space, long offset, int length, short[] buf16) { if (!Is64BitProcess) return MoveIn16Ex_32(vi, space, offset, length, buf16); else return MoveIn16Ex_64(vi, space, offset, length, buf16); }
	    public static int viMoveIn16Ex(IntPtr vi, AddressSpace space, long offset, int length, short[] buf16)
	    {
	        try
	        {
	            return MoveIn16Ex(vi, space, offset, length, buf16);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// 32-bit block read into an int[] with 4-byte elements.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveIn32", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn32_32(IntPtr vi, AddressSpace space, UInt32 offset, Int32 length, Int32[] buf32);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveIn32", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn32_64(IntPtr vi, AddressSpace space, ulong offset, Int32 length, Int32[] buf32);
        /// <summary>
        /// Same uint cast on the offset, and the pinned int[] is filled in place.
        /// </summary>
        static int MoveIn32(IntPtr vi, AddressSpace space, int offset, int length, int[] buf32) { if (!Is64BitProcess) return MoveIn32_32(vi, space, (uint)offset, length, buf32); else return MoveIn32_64(vi, space, (uint)offset, length, buf32); }
	    public static int viMoveIn32(IntPtr vi, AddressSpace space, int offset, int length, int[] buf32)
	    {
	        try
	        {
	            return MoveIn32(vi, space, offset, length, buf32);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset 32-bit block read.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveIn32Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn32Ex_32(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, Int32[] buf32);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveIn32Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn32Ex_64(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, Int32[] buf32);
        static int MoveIn32Ex(IntPtr vi, AddressSpace space, long offset, int length, int[] buf32) { if (!Is64BitProcess) return MoveIn32Ex_32(vi, space, offset, length, buf32); else return MoveIn32Ex_64(vi, space, offset, length, buf32); }
	    public static int viMoveIn32Ex(IntPtr vi, AddressSpace space, long offset, int length, int[] buf32)
	    {
	        try
	        {
	            return MoveIn32Ex(vi, space, offset, length, buf32);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// 64-bit block read into a long[] with 8-byte elements, at a 32-bit offset.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveIn64", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn64_32(IntPtr vi, AddressSpace space, UInt32 offset, Int32 length, Int64[] buf64);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveIn64", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn64_64(IntPtr vi, AddressSpace space, ulong offset, Int32 length, Int64[] buf64);
        /// <summary>
        /// The offset is zero-extended through uint on the 64-bit path, as in the other non-Ex
        /// calls.
        /// </summary>
        static int MoveIn64(IntPtr vi, AddressSpace space, int offset, int length, long[] buf64) { if (!Is64BitProcess) return MoveIn64_32(vi, space, (uint)offset, length, buf64); else return MoveIn64_64(vi, space, (uint)offset, length, buf64); }
	    public static int viMoveIn64(IntPtr vi, AddressSpace space, int offset, int length, long[] buf64)
	    {
	        try
	        {
	            return MoveIn64(vi, space, offset, length, buf64);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset 64-bit block read.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveIn64Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn64Ex_32(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, Int64[] buf64);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveIn64Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveIn64Ex_64(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, Int64[] buf64);
        static int MoveIn64Ex(IntPtr vi, AddressSpace space, long offset, int length, long[] buf64) { if (!Is64BitProcess) return MoveIn64Ex_32(vi, space, offset, length, buf64); else return MoveIn64Ex_64(vi, space, offset, length, buf64); }
	    public static int viMoveIn64Ex(IntPtr vi, AddressSpace space, long offset, int length, long[] buf64)
	    {
	        try
	        {
	            return MoveIn64Ex(vi, space, offset, length, buf64);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Block writes pass the pinned array for the native side to read. The array is not
	    /// modified, and it must hold what length asks for.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveOut8", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut8_32(IntPtr vi, AddressSpace space, UInt32 offset, Int32 length, byte[] buf8);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveOut8", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut8_64(IntPtr vi, AddressSpace space, ulong offset, Int32 length, byte[] buf8);
        /// <summary>
        /// Same uint offset cast as the block reads.
        /// </summary>
        static int MoveOut8(IntPtr vi, AddressSpace space, int offset, int length, byte[] buf8) { if (!Is64BitProcess) return MoveOut8_32(vi, space, (uint)offset, length, buf8); else return MoveOut8_64(vi, space, (uint)offset, length, buf8); }
	    public static int viMoveOut8(IntPtr vi, AddressSpace space, int offset, int length, byte[] buf8)
	    {
	        try
	        {
	            return MoveOut8(vi, space, offset, length, buf8);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset block write of bytes.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveOut8Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut8Ex_32(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, byte[] buf8);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveOut8Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut8Ex_64(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, byte[] buf8);
        static int MoveOut8Ex(IntPtr vi, AddressSpace space, long offset, int length, byte[] buf8) { if (!Is64BitProcess) return MoveOut8Ex_32(vi, space, offset, length, buf8); else return MoveOut8Ex_64(vi, space, offset, length, buf8); }
	    public static int viMoveOut8Ex(IntPtr vi, AddressSpace space, long offset, int length, byte[] buf8)
	    {
	        try
	        {
	            return MoveOut8Ex(vi, space, offset, length, buf8);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// 16-bit block write from a short[].
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveOut16", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut16_32(IntPtr vi, AddressSpace space, UInt32 offset, Int32 length, Int16[] buf16);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveOut16", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut16_64(IntPtr vi, AddressSpace space, ulong offset, Int32 length, Int16[] buf16);
        /// <summary>
        /// The offset goes through the uint cast, and the array pins for the duration of the call.
        /// </summary>
        static int MoveOut16(IntPtr vi, AddressSpace space, int offset, int length, short[] buf16) { if (!Is64BitProcess) return MoveOut16_32(vi, space, (uint)offset, length, buf16); else return MoveOut16_64(vi, space, (uint)offset, length, buf16); }
	    public static int viMoveOut16(IntPtr vi, AddressSpace space, int offset, int length, short[] buf16)
	    {
	        try
	        {
	            return MoveOut16(vi, space, offset, length, buf16);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset 16-bit block write.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveOut16Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut16Ex_32(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, Int16[] buf16);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveOut16Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut16Ex_64(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, Int16[] buf16);
        static int MoveOut16Ex(IntPtr vi, AddressSpace space, long offset, int length, short[] buf16) { if (!Is64BitProcess) return MoveOut16Ex_32(vi, space, offset, length, buf16); else return MoveOut16Ex_64(vi, space, offset, length, buf16); }
	    public static int viMoveOut16Ex(IntPtr vi, AddressSpace space, long offset, int length, short[] buf16)
	    {
	        try
	        {
	            return MoveOut16Ex(vi, space, offset, length, buf16);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// 32-bit block write from an int[].
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveOut32", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut32_32(IntPtr vi, AddressSpace space, UInt32 offset, Int32 length, Int32[] buf32);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveOut32", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut32_64(IntPtr vi, AddressSpace space, ulong offset, Int32 length, Int32[] buf32);
        /// <summary>
        /// Same offset handling as the other non-Ex moves.
        /// </summary>
        static int MoveOut32(IntPtr vi, AddressSpace space, int offset, int length, int[] buf32) { if (!Is64BitProcess) return MoveOut32_32(vi, space, (uint)offset, length, buf32); else return MoveOut32_64(vi, space, (uint)offset, length, buf32); }
	    public static int viMoveOut32(IntPtr vi, AddressSpace space, int offset, int length, int[] buf32)
	    {
	        try
	        {
	            return MoveOut32(vi, space, offset, length, buf32);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset 32-bit block write.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveOut32Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut32Ex_32(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, Int32[] buf32);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveOut32Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut32Ex_64(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, Int32[] buf32);
        static int MoveOut32Ex(IntPtr vi, AddressSpace space, long offset, int length, int[] buf32) { if (!Is64BitProcess) return MoveOut32Ex_32(vi, space, offset, length, buf32); else return MoveOut32Ex_64(vi, space, offset, length, buf32); }
	    public static int viMoveOut32Ex(IntPtr vi, AddressSpace space, long offset, int length, int[] buf32)
	    {
	        try
	        {
	            return MoveOut32Ex(vi, space, offset, length, buf32);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// 64-bit block write from a long[], at a 32-bit offset.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveOut64", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut64_32(IntPtr vi, AddressSpace space, UInt32 offset, Int32 length, Int64[] buf64);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveOut64", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut64_64(IntPtr vi, AddressSpace space, ulong offset, Int32 length, Int64[] buf64);
        /// <summary>
        /// The offset is zero-extended through uint, and the 8-byte elements pass in place.
        /// </summary>
        static int MoveOut64(IntPtr vi, AddressSpace space, int offset, int length, long[] buf64) { if (!Is64BitProcess) return MoveOut64_32(vi, space, (uint)offset, length, buf64); else return MoveOut64_64(vi, space, (uint)offset, length, buf64); }
	    public static int viMoveOut64(IntPtr vi, AddressSpace space, int offset, int length, long[] buf64)
	    {
	        try
	        {
	            return MoveOut64(vi, space, offset, length, buf64);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset 64-bit block write.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveOut64Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut64Ex_32(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, Int64[] buf64);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveOut64Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveOut64Ex_64(IntPtr vi, AddressSpace space, Int64 offset, Int32 length, Int64[] buf64);
        static int MoveOut64Ex(IntPtr vi, AddressSpace space, long offset, int length, long[] buf64) { if (!Is64BitProcess) return MoveOut64Ex_32(vi, space, offset, length, buf64); else return MoveOut64Ex_64(vi, space, offset, length, buf64); }
	    public static int viMoveOut64Ex(IntPtr vi, AddressSpace space, long offset, int length, long[] buf64)
	    {
	        try
	        {
	            return MoveOut64Ex(vi, space, offset, length, buf64);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Single-value writers take the value by value, with the same UInt32-versus-ulong offset
	    /// split as the readers.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viOut8", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out8_32(IntPtr vi, AddressSpace space, UInt32 offset, byte val8);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viOut8", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out8_64(IntPtr vi, AddressSpace space, ulong offset, byte val8);
        /// <summary>
        /// The offset is cast to uint on both paths, so -1 reaches the 64-bit library as
        /// 4294967295.
        /// </summary>
        static int Out8(IntPtr vi, AddressSpace space, int offset, byte val8) { if (!Is64BitProcess) return Out8_32(vi, space, (uint)offset, val8); else return Out8_64(vi, space, (uint)offset, val8); }
	    public static int viOut8(IntPtr vi, AddressSpace space, int offset, byte val8)
	    {
	        try
	        {
	            return Out8(vi, space, offset, val8);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset byte writer with no conversions.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viOut8Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out8Ex_32(IntPtr vi, AddressSpace space, Int64 offset, byte val8);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viOut8Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out8Ex_64(IntPtr vi, AddressSpace space, Int64 offset, byte val8);
        static int Out8Ex(IntPtr vi, AddressSpace space, long offset, byte val8) { if (!Is64BitProcess) return Out8Ex_32(vi, space, offset, val8); else return Out8Ex_64(vi, space, offset, val8); }
	    public static int viOut8Ex(IntPtr vi, AddressSpace space, long offset, byte val8)
	    {
	        try
	        {
	            return Out8Ex(vi, space, offset, val8);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The 16-bit writer takes a signed short, so a value of 0xFFFF is passed as -1 with the
	    /// same bit pattern.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viOut16", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out16_32(IntPtr vi, AddressSpace space, UInt32 offset, Int16 val16);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viOut16", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out16_64(IntPtr vi, AddressSpace space, ulong offset, Int16 val16);
        /// <summary>
        /// Uses the same offset cast as Out8.
        /// </summary>
        static int Out16(IntPtr vi, AddressSpace space, int offset, short val16) { if (!Is64BitProcess) return Out16_32(vi, space, (uint)offset, val16); else return Out16_64(vi, space, (uint)offset, val16); }
	    public static int viOut16(IntPtr vi, AddressSpace space, int offset, short val16)
	    {
	        try
	        {
	            return Out16(vi, space, offset, val16);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset 16-bit writer.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viOut16Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out16Ex_32(IntPtr vi, AddressSpace space, Int64 offset, Int16 val16);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viOut16Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out16Ex_64(IntPtr vi, AddressSpace space, Int64 offset, Int16 val16);
        static int Out16Ex(IntPtr vi, AddressSpace space, long offset, short val16) { if (!Is64BitProcess) return Out16Ex_32(vi, space, offset, val16); else return Out16Ex_64(vi, space, offset, val16); }
	    public static int viOut16Ex(IntPtr vi, AddressSpace space, long offset, short val16)
	    {
	        try
	        {
	            return Out16Ex(vi, space, offset, val16);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The 32-bit writer takes a signed int. 0x80000000 must be passed as -2147483648, or
	    /// through an unchecked cast.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viOut32", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out32_32(IntPtr vi, AddressSpace space, UInt32 offset, Int32 val32);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viOut32", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out32_64(IntPtr vi, AddressSpace space, ulong offset, Int32 val32);
        /// <summary>
        /// Uses the uint offset cast, like the other non-Ex writers.
        /// </summary>
        static int Out32(IntPtr vi, AddressSpace space, int offset, int val32) { if (!Is64BitProcess) return Out32_32(vi, space, (uint)offset, val32); else return Out32_64(vi, space, (uint)offset, val32); }
	    public static int viOut32(IntPtr vi, AddressSpace space, int offset, int val32)
	    {
	        try
	        {
	            return Out32(vi, space, offset, val32);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset 32-bit writer.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viOut32Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out32Ex_32(IntPtr vi, AddressSpace space, Int64 offset, Int32 val32);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viOut32Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out32Ex_64(IntPtr vi, AddressSpace space, Int64 offset, Int32 val32);
        static int Out32Ex(IntPtr vi, AddressSpace space, long offset, int val32) { if (!Is64BitProcess) return Out32Ex_32(vi, space, offset, val32); else return Out32Ex_64(vi, space, offset, val32); }
	    public static int viOut32Ex(IntPtr vi, AddressSpace space, long offset, int val32)
	    {
	        try
	        {
	            return Out32Ex(vi, space, offset, val32);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// 64-bit value writer that still takes only a 32-bit offset.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viOut64", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out64_32(IntPtr vi, AddressSpace space, UInt32 offset, Int64 val64);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viOut64", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out64_64(IntPtr vi, AddressSpace space, ulong offset, Int64 val64);
        /// <summary>
        /// The offset is zero-extended through uint, and the long value passes unchanged.
        /// </summary>
        static int Out64(IntPtr vi, AddressSpace space, int offset, long val64) { if (!Is64BitProcess) return Out64_32(vi, space, (uint)offset, val64); else return Out64_64(vi, space, (uint)offset, val64); }
	    public static int viOut64(IntPtr vi, AddressSpace space, int offset, long val64)
	    {
	        try
	        {
	            return Out64(vi, space, offset, val64);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset 64-bit writer, with every argument passed as is.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viOut64Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out64Ex_32(IntPtr vi, AddressSpace space, Int64 offset, Int64 val64);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viOut64Ex", CallingConvention = CallingConvention.StdCall)]
	    static extern int Out64Ex_64(IntPtr vi, AddressSpace space, Int64 offset, Int64 val64);
        static int Out64Ex(IntPtr vi, AddressSpace space, long offset, long val64) { if (!Is64BitProcess) return Out64Ex_32(vi, space, offset, val64); else return Out64Ex_64(vi, space, offset, val64); }
	    public static int viOut64Ex(IntPtr vi, AddressSpace space, long offset, long val64)
	    {
	        try
	        {
	            return Out64Ex(vi, space, offset, val64);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Space-to-space copy with separate source and destination widths. Both offsets use the
	    /// UInt32-versus-ulong split.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMove", CallingConvention = CallingConvention.StdCall)]
	    static extern int Move_32(IntPtr vi, AddressSpace srcSpace, UInt32 srcOffset, DataWidth srcWidth, AddressSpace destSpace, UInt32 destOffset, DataWidth destWidth, Int32 length);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMove", CallingConvention = CallingConvention.StdCall)]
	    static extern int Move_64(IntPtr vi, AddressSpace srcSpace, ulong srcOffset, DataWidth srcWidth, AddressSpace destSpace, ulong destOffset, DataWidth destWidth, Int32 length);
        /// <summary>
        /// Both offsets get the uint cast, so a negative srcOffset or destOffset reaches the 64-bit
        /// library zero-extended, e.g. -2 as 4294967294. length passes unchanged.
        /// </summary>
        static int Move(IntPtr vi, AddressSpace srcSpace, int srcOffset, DataWidth srcWidth, AddressSpace destSpace, int destOffset, DataWidth destWidth, int length) { if (!Is64BitProcess) return Move_32(vi, srcSpace, (uint)srcOffset, srcWidth, destSpace, (uint)destOffset, destWidth, length); else return Move_64(vi, srcSpace, (uint)srcOffset, srcWidth, destSpace, (uint)destOffset, destWidth, length); }
	    public static int viMove(IntPtr vi, AddressSpace srcSpace, int srcOffset, DataWidth srcWidth, AddressSpace destSpace, int destOffset, DataWidth destWidth, int length)
	    {
	        try
	        {
	            return Move(vi, srcSpace, srcOffset, srcWidth, destSpace, destOffset, destWidth, length);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset copy. Both offsets pass as Int64 with no conversion.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMoveEx", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveEx_32(IntPtr vi, AddressSpace srcSpace, Int64 srcOffset, DataWidth srcWidth, AddressSpace destSpace, Int64 destOffset, DataWidth destWidth, Int32 length);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMoveEx", CallingConvention = CallingConvention.StdCall)]
	    static extern int MoveEx_64(IntPtr vi, AddressSpace srcSpace, Int64 srcOffset, DataWidth srcWidth, AddressSpace destSpace, Int64 destOffset, DataWidth destWidth, Int32 length);
        /// <summary>
        /// No casting is needed here because both declarations take Int64 offsets.
        /// </summary>
        static int MoveEx(IntPtr vi, AddressSpace srcSpace, long srcOffset, DataWidth srcWidth, AddressSpace destSpace, long destOffset, DataWidth destWidth, int length) { if (!Is64BitProcess) return MoveEx_32(vi, srcSpace, srcOffset, srcWidth, destSpace, destOffset, destWidth, length); else return MoveEx_64(vi, srcSpace, srcOffset, srcWidth, destSpace, destOffset, destWidth, length); }
	    public static int viMoveEx(IntPtr vi, AddressSpace srcSpace, long srcOffset, DataWidth srcWidth, AddressSpace destSpace, long destOffset, DataWidth destWidth, int length)
	    {
	        try
	        {
	            return MoveEx(vi, srcSpace, srcOffset, srcWidth, destSpace, destOffset, destWidth, length);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// cmd goes in as a signed 32-bit value, response comes back through out, and mode is the
	    /// VxiCommandMode enum's integer.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viVxiCommandQuery", CallingConvention = CallingConvention.StdCall)]
	    static extern int VxiCommandQuery_32(IntPtr vi, VxiCommandMode mode, Int32 cmd, out Int32 response);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viVxiCommandQuery", CallingConvention = CallingConvention.StdCall)]
	    static extern int VxiCommandQuery_64(IntPtr vi, VxiCommandMode mode, Int32 cmd, out Int32 response);
        static int VxiCommandQuery(IntPtr vi, VxiCommandMode mode, int cmd, out int response) { if (!Is64BitProcess) return VxiCommandQuery_32(vi, mode, cmd, out response); else return VxiCommandQuery_64(vi, mode, cmd, out response); }
	    public static int viVxiCommandQuery(IntPtr vi, VxiCommandMode mode, int cmd, out int response)
	    {
	        try
	        {
	            return VxiCommandQuery(vi, mode, cmd, out response);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The 32 library returns the offset as Int32 and the 64 library as ulong.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMemAlloc", CallingConvention = CallingConvention.StdCall)]
	    static extern int MemAlloc_32(IntPtr vi, Int32 size, out Int32 offset);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMemAlloc", CallingConvention = CallingConvention.StdCall)]
	    static extern int MemAlloc_64(IntPtr vi, Int32 size, out ulong offset);
        /// <summary>
        /// On 64-bit, unchecked((int)offset64) keeps only the low 32 bits, read as signed:
        /// 0x80000010 becomes -2147483632, and 0x1_0000_0010 becomes 16. On 32-bit the offset is
        /// returned as received.
        /// </summary>
        static int MemAlloc(IntPtr vi, int size, out int offset) { if (!Is64BitProcess) return MemAlloc_32(vi, size, out offset); else { ulong offset64; int status = MemAlloc_64(vi, size, out offset64); offset = unchecked((int)offset64); return status; } }
	    /// <summary>
	    /// The int offset given back here is the value viMemFree takes.
	    /// </summary>
	    public static int viMemAlloc(IntPtr vi, int size, out int offset)
	    {
	        try
	        {
	            return MemAlloc(vi, size, out offset);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The Ex allocator returns an Int64 offset from both libraries, so no narrowing happens.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMemAllocEx", CallingConvention = CallingConvention.StdCall)]
	    static extern int MemAllocEx_32(IntPtr vi, Int32 size, out Int64 offset);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMemAllocEx", CallingConvention = CallingConvention.StdCall)]
	    static extern int MemAllocEx_64(IntPtr vi, Int32 size, out Int64 offset);
        static int MemAllocEx(IntPtr vi, int size, out long offset) { if (!Is64BitProcess) return MemAllocEx_32(vi, size, out offset); else return MemAllocEx_64(vi, size, out offset); }
	    public static int viMemAllocEx(IntPtr vi, int size, out long offset)
	    {
	        try
	        {
	            return MemAllocEx(vi, size, out offset);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// As with allocation, the offset is UInt32 in the 32 library and ulong in the 64 library.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMemFree", CallingConvention = CallingConvention.StdCall)]
	    static extern int MemFree_32(IntPtr vi, UInt32 offset);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMemFree", CallingConvention = CallingConvention.StdCall)]
	    static extern int MemFree_64(IntPtr vi, ulong offset);
        /// <summary>
        /// The offset is cast to uint before reaching either library. On 64-bit it is
        /// zero-extended, so -2147483632 from viMemAlloc goes back as 0x80000010.
        /// </summary>
        static int MemFree(IntPtr vi, int offset) { if (!Is64BitProcess) return MemFree_32(vi, (uint)offset); else return MemFree_64(vi, (uint)offset); }
	    public static int viMemFree(IntPtr vi, int offset)
	    {
	        try
	        {
	            return MemFree(vi, offset);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Long-offset free. The Int64 value passes unchanged to both libraries.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMemFreeEx", CallingConvention = CallingConvention.StdCall)]
	    static extern int MemFreeEx_32(IntPtr vi, Int64 offset);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMemFreeEx", CallingConvention = CallingConvention.StdCall)]
	    static extern int MemFreeEx_64(IntPtr vi, Int64 offset);
        static int MemFreeEx(IntPtr vi, long offset) { if (!Is64BitProcess) return MemFreeEx_32(vi, offset); else return MemFreeEx_64(vi, offset); }
	    public static int viMemFreeEx(IntPtr vi, long offset)
	    {
	        try
	        {
	            return MemFreeEx(vi, offset);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// mode is the VxiInterrupt enum's integer, and statusID is a signed 32-bit value.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viAssertIntrSignal", CallingConvention = CallingConvention.StdCall)]
	    static extern int AssertIntrSignal_32(IntPtr vi, VxiInterrupt mode, Int32 statusID);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viAssertIntrSignal", CallingConvention = CallingConvention.StdCall)]
	    static extern int AssertIntrSignal_64(IntPtr vi, VxiInterrupt mode, Int32 statusID);
        static int AssertIntrSignal(IntPtr vi, VxiInterrupt mode, int statusID) { if (!Is64BitProcess) return AssertIntrSignal_32(vi, mode, statusID); else return AssertIntrSignal_64(vi, mode, statusID); }
	    public static int viAssertIntrSignal(IntPtr vi, VxiInterrupt mode, int statusID)
	    {
	        try
	        {
	            return AssertIntrSignal(vi, mode, statusID);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// line is the VxiUtilitySignal enum's integer and is the only argument besides the
	    /// session.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viAssertUtilSignal", CallingConvention = CallingConvention.StdCall)]
	    static extern int AssertUtilSignal_32(IntPtr vi, VxiUtilitySignal line);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viAssertUtilSignal", CallingConvention = CallingConvention.StdCall)]
	    static extern int AssertUtilSignal_64(IntPtr vi, VxiUtilitySignal line);
        static int AssertUtilSignal(IntPtr vi, VxiUtilitySignal line) { if (!Is64BitProcess) return AssertUtilSignal_32(vi, line); else return AssertUtilSignal_64(vi, line); }
	    public static int viAssertUtilSignal(IntPtr vi, VxiUtilitySignal line)
	    {
	        try
	        {
	            return AssertUtilSignal(vi, line);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The native call takes a 16-bit mode after the two trigger lines.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viMapTrigger", CallingConvention = CallingConvention.StdCall)]
	    static extern int MapTrigger_32(IntPtr vi, TriggerLine trigSrc, TriggerLine trigDest, Int16 mode);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viMapTrigger", CallingConvention = CallingConvention.StdCall)]
	    static extern int MapTrigger_64(IntPtr vi, TriggerLine trigSrc, TriggerLine trigDest, Int16 mode);
        static int MapTrigger(IntPtr vi, TriggerLine trigSrc, TriggerLine trigDest, short mode) { if (!Is64BitProcess) return MapTrigger_32(vi, trigSrc, trigDest, mode); else return MapTrigger_64(vi, trigSrc, trigDest, mode); }
	    /// <summary>
	    /// Always passes 0 as mode, so callers choose only the source and destination lines.
	    /// </summary>
	    public static int viMapTrigger(IntPtr vi, TriggerLine trigSrc, TriggerLine trigDest)
	    {
	        try
	        {
	            return MapTrigger(vi, trigSrc, trigDest, 0);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Unmap is bound with the source and destination lines and no mode.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viUnmapTrigger", CallingConvention = CallingConvention.StdCall)]
	    static extern int UnmapTrigger_32(IntPtr vi, TriggerLine trigSrc, TriggerLine trigDest);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viUnmapTrigger", CallingConvention = CallingConvention.StdCall)]
	    static extern int UnmapTrigger_64(IntPtr vi, TriggerLine trigSrc, TriggerLine trigDest);
        static int UnmapTrigger(IntPtr vi, TriggerLine trigSrc, TriggerLine trigDest) { if (!Is64BitProcess) return UnmapTrigger_32(vi, trigSrc, trigDest); else return UnmapTrigger_64(vi, trigSrc, trigDest); }
	    public static int viUnmapTrigger(IntPtr vi, TriggerLine trigSrc, TriggerLine trigDest)
	    {
	        try
	        {
	            return UnmapTrigger(vi, trigSrc, trigDest);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// The USB control fields are signed 16-bit here, so values above 32767 must be passed as
	    /// their signed equivalents: a wLength of 40000 goes as -25536 through an unchecked cast.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viUsbControlOut", CallingConvention = CallingConvention.StdCall)]
	    static extern int UsbControlOut_32(IntPtr vi, Int16 bmRequestType, Int16 bRequest, Int16 wValue, Int16 wIndex, Int16 wLength, byte[] buf);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viUsbControlOut", CallingConvention = CallingConvention.StdCall)]
	    static extern int UsbControlOut_64(IntPtr vi, Int16 bmRequestType, Int16 bRequest, Int16 wValue, Int16 wIndex, Int16 wLength, byte[] buf);
        /// <summary>
        /// All five fields and the pinned buffer pass unchanged. buf should hold at least wLength
        /// bytes.
        /// </summary>
        static int UsbControlOut(IntPtr vi, short bmRequestType, short bRequest, short wValue, short wIndex, short wLength, byte[] buf) { if (!Is64BitProcess) return UsbControlOut_32(vi, bmRequestType, bRequest, wValue, wIndex, wLength, buf); else return UsbControlOut_64(vi, bmRequestType, bRequest, wValue, wIndex, wLength, buf); }
	    public static int viUsbControlOut(IntPtr vi, short bmRequestType, short bRequest, short wValue, short wIndex, short wLength, byte[] buf)
	    {
	        try
	        {
	            return UsbControlOut(vi, bmRequestType, bRequest, wValue, wIndex, wLength, buf);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    /// <summary>
	    /// Same signed 16-bit fields as viUsbControlOut, plus an out retCnt that is also a short.
	    /// </summary>
	    [DllImport(VisaDriverFileName32, EntryPoint = "viUsbControlIn", CallingConvention = CallingConvention.StdCall)]
	    static extern int UsbControlIn_32(IntPtr vi, Int16 bmRequestType, Int16 bRequest, Int16 wValue, Int16 wIndex, Int16 wLength, byte[] buf, out Int16 retCnt);
	    [DllImport(VisaDriverFileName64, EntryPoint = "viUsbControlIn", CallingConvention = CallingConvention.StdCall)]
	    static extern int UsbControlIn_64(IntPtr vi, Int16 bmRequestType, Int16 bRequest, Int16 wValue, Int16 wIndex, Int16 wLength, byte[] buf, out Int16 retCnt);
        static int UsbControlIn(IntPtr vi, short bmRequestType, short bRequest, short wValue, short wIndex, short wLength, byte[] buf, out short retCnt) { if (!Is64BitProcess) return UsbControlIn_32(vi, bmRequestType, bRequest, wValue, wIndex, wLength, buf, out retCnt); else return UsbControlIn_64(vi, bmRequestType, bRequest, wValue, wIndex, wLength, buf, out retCnt); }
	    /// <summary>
	    /// The pinned buf is filled in place, and retCnt reports how many bytes arrived, so the
	    /// valid data is the first retCnt bytes of buf.
	    /// </summary>
	    public static int viUsbControlIn(IntPtr vi, short bmRequestType, short bRequest, short wValue, short wIndex, short wLength, byte[] buf, out short retCnt)
	    {
	        try
	        {
	            return UsbControlIn(vi, bmRequestType, bRequest, wValue, wIndex, wLength, buf, out retCnt);
	        }
	        catch (DllNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaNotFound(ex);
	        }
	        catch (EntryPointNotFoundException ex)
	        {
	            throw ExceptionBuilder.VisaOperationNotFound(ex);
	        }
	    }

	    #endregion
	}
}
