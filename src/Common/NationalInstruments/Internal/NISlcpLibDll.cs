/*
 * Declares native entry points in nislcplib.dll, and on first use of the class its static
 * constructor tries to load that DLL. GetLibraryPaths supplies the candidates: first the bare file
 * name, then a path read from a local-machine registry value. That registry path is also kept and
 * exposed through SlcpDllPath. Loading stops at the first candidate that yields a nonzero handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32;

namespace NationalInstruments.Internal
{
    [SecuritySafeCritical]
    internal class NISlcpLibDll
    {
        private const string NISlcpLibDllName = "nislcplib.dll";
        private const string RegKeyGeneral = @"SOFTWARE\National Instruments\Measurement Studio\Shared\Components\Common";
        private const string RegKeyNISlcpDllPath = "SlcpDllPath";
        private static string _SlcpDllPath = null;
        private static readonly bool On64BitProcess = IntPtr.Size == 8;
        /// <summary>
        /// Zero means nothing has been loaded yet, which is what IsLibraryLoaded tests.
        /// </summary>
        private static IntPtr _Handle = IntPtr.Zero;

        [DllImport(NISlcpLibDllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = ("IsTAPInstalled"))]
        public static extern int IsTAPInstalled();

        [DllImport(NISlcpLibDllName, CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = ("TAPSaveDataValidated"))]
        public static extern void TAPSaveDataValidated(string clientName, string version, string UID, string value, string reservedField);

        [DllImport(NISlcpLibDllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = ("TAPLaunchIOProcess"))]
        public static extern int TAPLaunchIOProcess();

        private static bool IsLibraryLoaded
        {
            get
            {
                return !_Handle.Equals(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Candidates are tried in list order. A load that returns zero or throws leaves the handle
        /// at zero and moves on to the next path, so no exception escapes from here.
        /// </summary>
        static NISlcpLibDll()
        {
            var libraryPaths = GetLibraryPaths();

            foreach(var libraryPath in libraryPaths)
            {
                try
                {
                    _Handle = Win32.LoadLibrary(libraryPath);
                    if(IsLibraryLoaded)
                    {
                        break;
                    }
                }
                catch{}
            }
        }

        private static List<string> GetLibraryPaths()
        {
            List<string> listOfPaths = new List<string>();
            listOfPaths.Add(NISlcpLibDllName);
            try
            {
                // If the key is missing, this line throws and the exception is swallowed, so only
                // the bare DLL name is tried and SlcpDllPath stays null.
                _SlcpDllPath = (string)(Registry.LocalMachine.OpenSubKey(RegKeyGeneral).GetValue(RegKeyNISlcpDllPath));
                listOfPaths.Add(_SlcpDllPath);
            }
            catch { }
            return listOfPaths;
        }

        public static string SlcpDllPath
        {
            get { return _SlcpDllPath; }
        }
    }
}
