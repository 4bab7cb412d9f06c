using System;
using System.Runtime.InteropServices;

namespace NationalInstruments.Internal
{
    internal class Win32
    {
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string libName);

        private Win32()
        {
        }
    }
}
