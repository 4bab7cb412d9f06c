/*
 * Platform invoke declarations for kernel32 library loading and the DLL search path. SetLastError
 * lets callers read the Win32 error code, and the private constructor blocks instantiation.
 */
using System;
using System.Runtime.InteropServices;

namespace NationalInstruments.Internal
{
    internal class Win32
    {
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string libName);

        [DllImport("kernel32.dll", EntryPoint = "SetDllDirectory", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool SetDllDirectory(string pathName);

        private Win32()
        {
        }
    }
}
