/*
 * Exposes functions of the native ControlCAN.dll to managed code as static P/Invoke declarations,
 * with no managed logic of its own. Each method forwards straight to the native library with a
 * device type and device index, plus a CAN channel index for channel-level calls, and returns a
 * UInt32 code whose meaning is set by that library. Structs and bytes passed by ref reach the
 * native side as pointers, so it can read inputs from them or write results back into the caller's
 * variable. No state is kept here, so any order of calls, such as opening a device before
 * initializing and starting a channel, is left to callers.
 */
using System;
using System.Runtime.InteropServices;

namespace Net.Core.Communication.CAN.CANalyst2
{
    #region Controler Area Networ (CAN) x86 bridge
    public class ControlCANx86
    {
        #region Standrad API (BEST use)
        /// <summary>
        /// The DLL is loaded on the first call to any of these methods. If it cannot be found, that
        /// call throws DllNotFoundException, and a missing export throws
        /// EntryPointNotFoundException. No CallingConvention is set, so the default applies to
        /// every declaration.
        /// </summary>
        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_OpenDevice(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 reserved);

        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_CloseDevice(
            UInt32 deviceType,
            UInt32 deviceIndex);
        
        /// <summary>
        /// canInit is passed by ref, so the native function receives the address of the caller's
        /// struct rather than a copy.
        /// </summary>
        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_InitCAN(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex,
            ref CanInit canInit);

        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_ReadBoardInfo(
            UInt32 deviceType,
            UInt32 deviceIndex,
            ref BoardInfo boardInfo);

        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_ReadErrInfo(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex,
            ref ErrorInfo errorInfo);

        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_ReadCANStatus(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex,
            ref CanStatus canStatus);

        /// <summary>
        /// data is a single byte passed by reference, so the native function gets its address and
        /// can write the result into the caller's variable.
        /// </summary>
        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_GetReference(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex,
            UInt32 reserved,
            ref Byte data);

        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_SetReference(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex,
            UInt32 refType,
            ref Byte data);

        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_GetReceiveNum(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex);

        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_ClearBuffer(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex);

        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_StartCAN(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex);

        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_ResetCAN(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex);

        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_Transmit(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex,
            ref CanFrame sendFrame,
            UInt32 length);

        /// <summary>
        /// receiveFrame is passed by ref so received data can be written into the caller's
        /// variable; waitTime is forwarded as given.
        /// </summary>
        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_Receive(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex,
            ref CanFrame receiveFrame,
            UInt32 length,
            UInt32 waitTime);
        #endregion

        #region Extended API
        /// <summary>
        /// Follows the same pattern as VCI_GetReference, but the output is marshaled into a
        /// Reference struct instead of a single byte.
        /// </summary>
        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_GetReference2(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex,
            UInt32 reserved,
            ref Reference reference);

        /// <summary>
        /// Has the same managed signature as VCI_SetReference and differs only in the native export
        /// it binds to.
        /// </summary>
        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_SetReference2(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex,
            UInt32 refType,
            ref Byte data);       
        
        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_ResumeConfig(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 canIndex);
        #endregion

        #region Not recommended
        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_ConnectDevice(
            UInt32 deviceType, 
            UInt32 deviceIndex);

        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_UsbDeviceReset(
            UInt32 deviceType,
            UInt32 deviceIndex,
            UInt32 reserved);
        #endregion

        #region Find USB device
        /// <summary>
        /// This is the only function here without a device type or index; its results come back
        /// through the BoardInfo1 struct passed by ref.
        /// </summary>
        [DllImport("ControlCAN.dll")]
        public static extern UInt32 VCI_FindUsbDevice(ref BoardInfo1 boardInfo1);
        #endregion
    }
#endregion
}
