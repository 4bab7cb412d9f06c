/*
 * Drives an RS485 firmware upgrade of a PIC32 device through its boot code. ParseHexToMemory must
 * run first: it fills the shared UpgradeMemoryHandler from an Intel HEX file and checks the
 * image's signature and checksum, and Upload refuses to start until that memory is ready.
 * CheckDevice and Upload each run their work on a background thread and report back only through
 * the events. Upload runs five steps in order, stopping at the first failure: trigger the boot
 * code, erase flash, send the blocks, copy flash, then verify. The isAbort and IsProcedureRunning
 * flags are shared by all procedures, so only one of them runs at a time.
 */
namespace MELSAVEL.Bootloader.RS485.PIC32_2{
	using Net.Core.Communication.Serial.Sync;
	using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol;
	using System;
	using System.IO;
	using System.Threading;
	using MELSAVEL.Bootloader.RS485.DSP.IntelHex;
	using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command;
	using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.AppCode;
	using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol.Command.BootCode;
	
    /// <summary>
    /// Bootloader 2.0 of the PIC32 devices: the app code is asked (UpgradeAppCmd/UpgradeBootloaderCmd) to hand over
    /// to the boot code, which is triggered, erases its flash, takes the image in blocks, copies and verifies it.
    /// </summary>
    public class PIC32Bootloader : IBootloader
    {
        /// <summary>
        /// Default wait passed to SetSyncTime; every method that changes the wait sets it back to
        /// this value afterwards.
        /// </summary>
        const ushort COMM_TIMEOUT = 220;
        /// <summary>
        /// Longer wait, used for both EraseCmd and FlashCopyCmd.
        /// </summary>
        const int ERASE_TIMEOUT = 5000;
        const int BLOCK_TIMEOUT = 500;
        /// <summary>
        /// Number of ReadVersion attempts made by CheckProcess; CheckAppCode makes one attempt
        /// only.
        /// </summary>
        const ushort CHECK_RETRY_COUNT = 5;
        /// <summary>
        /// Maximum attempts per boot code command and per data block.
        /// </summary>
        const ushort UPGRADE_RETRY_COUNT = 3;
        /// <summary>
        /// Passed to Thread.Join on the current thread, which never ends, so it acts as a pause in
        /// milliseconds after a reset or hand-over.
        /// </summary>
        const int RESET_DEVICE_DELAY = 500;

        #region --- Delegate and Event ---
        /// <summary>
        /// Each event is raised on the thread running the procedure, which for CheckDevice and
        /// Upload is a background thread, so handlers that touch a UI must marshal back themselves.
        /// </summary>
        public event HexParsedEventHandler HexParsed;
        public event MessageShownEventHandler MessageShown;
        public event ProcedureCompletedEventHandler ProcedureCompleted;
        public event ProcedureProgressChangedEventHandler ProcedureProgressChanged;
        public event UploadInformationChangedEventHandler UploadInformationChanged;
        public event UpgradeProgressChangedEventHandler UpgradeProgressChanged;
        public event UpgradeStatusChangedEventHandler UpgradeStatusChanged;
        #endregion

        #region --- Properties ---
        public string Name { get; set; }
        /// <summary>
        /// Set by BeginProcedure and cleared at the end of each procedure; while it is true,
        /// another CheckDevice, ParseHexToMemory or Upload call is refused.
        /// </summary>
        public bool IsProcedureRunning { get; private set; }
        public bool IsCanAgent { get; set; }
        public UpgradeImageType ImageType { get; set; }

        /// <summary>
        /// the memory of AppCodeByBootCode (app code sent straight to a boot code) is laid out as app code
        /// </summary>
        private UpgradeImageType MemoryType
        {
            get { return ImageType == UpgradeImageType.BootCode ? UpgradeImageType.BootCode : UpgradeImageType.AppCode; }
        }
        #endregion

        #region --- VARIABLEs ---
        ISyncCommunicationPlus commPort;
        /// <summary>
        /// Checked by CheckSerialPort at the start of CheckDevice, CheckAppCode and Upload.
        /// </summary>
        bool isComReady; // true: com port opened and assigned
        /// <summary>
        /// Set by Abort and polled by ReadVersion, ExecuteBootCodeCommand and each block of
        /// UpgradeBlocks; BeginProcedure clears it, and so does the upload's end.
        /// </summary>
        bool isAbort;
        ProtocolHandler protocolHandler = new ProtocolHandler();
        /// <summary>
        /// Holds the parsed image between ParseHexToMemory and Upload; LoadImage clears it before
        /// loading and on every failure.
        /// </summary>
        UpgradeMemoryHandler memoryHandler = new UpgradeMemoryHandler();
        IntelHexParser intelHexParser = new IntelHexParser();
        #endregion

        /// <summary>
        /// Only raises the flag, so the running step stops at its next check, not at once; the
        /// procedure still finishes through its normal completion events.
        /// </summary>
        public void Abort()
        {
            this.isAbort = true;
        }

        /// <summary>
        /// Sets the default wait before passing the port to the protocol handler; the handler's
        /// return value decides whether later procedures may run.
        /// </summary>
        public bool AssignComPort(ISyncCommunicationPlus syncSerialPort)
        {
            this.commPort = syncSerialPort;
            this.commPort.SetSyncTime(COMM_TIMEOUT);
            this.isComReady = this.protocolHandler.AssignComPort(syncSerialPort);
            return this.isComReady;
        }

        /// <summary>
        /// Returns true when the check has been started, not when a device was found; the outcome
        /// comes later as DetectDevice or DetectFailed through ProcedureCompleted.
        /// </summary>
        public bool CheckDevice(DeviceInformation device)
        {
            if (CheckSerialPort() == false || BeginProcedure(ProcedureType.CheckDevice) == false)
            {
                return false;
            }

            Thread backgroudProcess = new Thread(() => CheckProcess(device));
            backgroudProcess.IsBackground = true;
            backgroudProcess.Name = "CheckDeviceProcess_PIC32";
            backgroudProcess.Start();

            return true;
        }

        /// <summary>
        /// restarts the device; its app code answers again when there is one
        /// </summary>
        public bool CheckAppCode(DeviceInformation device)
        {
            // Runs on the caller's thread and skips BeginProcedure, so it does not take part in
            // the IsProcedureRunning lock.
            if (CheckSerialPort() == false)
            {
                return false;
            }

            // No reply is awaited, because the device restarts; the pause lets it come back up
            // before the single version read.
            this.protocolHandler.ExecuteAppCodeCommandNotResp(device.RS485ID, new ResetCmd());
            Thread.CurrentThread.Join(RESET_DEVICE_DELAY);

            string version;
            return ReadVersion(device, 1, out version);
        }

        /// <summary>
        /// Runs on the caller's thread. ProcedureCompleted fires twice when the file parses: once
        /// with ImageFileReady from LoadImage, then again with the final result.
        /// </summary>
        public void ParseHexToMemory(DeviceInformation device, string filePath)
        {
            ShowMessageCallback("\r\nParse image file...\r\n");
            if (BeginProcedure(ProcedureType.HexToMemory) == false)
            {
                return;
            }

            BootloadResult result = LoadImage(device, filePath);
            IsProcedureRunning = false;
            CompleteRunWorkCallback(ProcedureType.HexToMemory, result);
        }

        public bool Upload(DeviceInformation device)
        {
            if (CheckSerialPort() == false)
            {
                return false;
            }

            // Uploading needs an image already loaded by ParseHexToMemory; without one the failure
            // is reported as a HexToMemory result.
            if (this.memoryHandler.IsMemReady == false)
            {
                ChangeUpgradeStatusCallback(UpgradeStatusType.MemoryNotAllocated);
                CompleteRunWorkCallback(ProcedureType.HexToMemory, BootloadResult.ImageFileNotExist);
                return false;
            }

            if (BeginProcedure(ProcedureType.Upload) == false)
            {
                return false;
            }

            Thread backgroudProcess = new Thread(() => UploadImageProcedure(device));
            backgroudProcess.IsBackground = true;
            backgroudProcess.Name = "UploadImageProcess_PIC32";
            backgroudProcess.Start();

            return true;
        }

        #region --- private function ---
        private void CheckProcess(DeviceInformation device)
        {
            ShowMessageCallback("\r\nCheck device...");
            string version = "boot code";
            TriggerCmd cmd = new TriggerCmd(); // a device running only its boot code answers its trigger
            // With AppCodeByBootCode the device is expected to run only its boot code, so a
            // correct trigger answer counts as found and the version text stays "boot code";
            // otherwise the app code must answer ReadVersion.
            bool found = (ImageType == UpgradeImageType.AppCodeByBootCode) ? ExecuteBootCodeCommand(cmd, COMM_TIMEOUT) && cmd.Ack1 == TriggerCmd.ACK1 && cmd.Ack2 == TriggerCmd.ACK2
                : ReadVersion(device, CHECK_RETRY_COUNT, out version);
            ShowMessageCallback(found ? string.Format("\r\n           Version: {0}\r\n", version) : "\r\n           Fail!!\r\n");

            IsProcedureRunning = false;
            CompleteRunWorkCallback(ProcedureType.CheckDevice, found ? BootloadResult.DetectDevice : BootloadResult.DetectFailed);
        }

        private bool ReadVersion(DeviceInformation device, int tryCount, out string version)
        {
            ReadVersionCmd cmd = new ReadVersionCmd();
            version = null;

            // Stops at the first success, after tryCount failures, or once an abort is requested;
            // version stays null when no attempt succeeds.
            for (int i = 0; i < tryCount && this.isAbort == false; i++)
            {
                if (this.protocolHandler.ExecuteAppCodeCommand(device.RS485ID, cmd))
                {
                    version = cmd.Version;
                    return true;
                }
            }

            return false;
        }

        private BootloadResult LoadImage(DeviceInformation device, string filePath)
        {
            // Cleared first so a failed load never leaves an earlier image behind for Upload.
            this.memoryHandler.Clear();

            if (File.Exists(filePath) == false)
            {
                return FailImage(UpgradeStatusType.ImageFileNotExist, BootloadResult.ImageFileNotExist);
            }

            IntelHexRecord[] records;
            // A null record array means parsing failed and is reported as a memory allocation
            // failure.
            this.intelHexParser.Parse(filePath, out records);

            if (records == null)
            {
                return FailImage(UpgradeStatusType.MemoryAllocationFailed, BootloadResult.MemoryAllocationFailed);
            }

            ChangeUpgradeStatusCallback(UpgradeStatusType.ImageFileReady);
            CompleteRunWorkCallback(ProcedureType.HexToMemory, BootloadResult.ImageFileReady);

            // Upper 16 address bits from the most recent extended linear address record, added to
            // each following data record's 16-bit address.
            long upperAddress = 0;

            foreach (IntelHexRecord record in records)
            {
                if (record.Type == IntelHexRecordType.ExtendedLinearAddressRecord)
                {
                    // Example: data bytes 0x12, 0x34 give 0x12340000; a data record at 0x0010 then
                    // puts its byte i = 2 at 0x12340012.
                    upperAddress = (long)((record.Data[0] << 8) + record.Data[1]) << 16;
                }
                else if (record.Type == IntelHexRecordType.DataRecord)
                {
                    for (int i = 0; i < record.DataLength; i++)
                    {
                        // FillMemory refusing an address is reported as ImageFileNotAppCode, and
                        // the whole image is dropped.
                        if (this.memoryHandler.FillMemory((int)(upperAddress + record.Address + i), record.Data[i], MemoryType) == false)
                        {
                            return FailImage(UpgradeStatusType.ImageFileNotAppCode, BootloadResult.ImageFileNotAppCode);
                        }
                    }
                }
            }

            // AppCodeByBootCode is checked as app code here, because MemoryType maps it to
            // AppCode.
            bool isBootCode = MemoryType == UpgradeImageType.BootCode;

            // A file with no data records, or none kept by the handler, leaves the memory not
            // ready and is reported as ImageFileEmpty.
            if (this.memoryHandler.IsMemReady == false)
            {
                return FailImage(UpgradeStatusType.ImageFileEmpty, BootloadResult.MemoryAllocationFailed);
            }

            // The image's signature must match device.Type before its checksum is checked; either
            // failure clears the memory.
            if ((isBootCode ? this.memoryHandler.VerifyBootCodeSign(device.Type) : this.memoryHandler.VerifyAppCodeSign(device.Type)) == false)
            {
                return FailImage(UpgradeStatusType.ImageFileNotMatch, BootloadResult.ImageFileNotMatch);
            }

            if ((isBootCode ? this.memoryHandler.VerifyBootCodeCheckSum() : this.memoryHandler.VerifyAppCodeCheckSum()) == false)
            {
                return FailImage(UpgradeStatusType.MemoryInvalidCRC, BootloadResult.MemoryAllocationFailed);
            }

            ChangeUpgradeStatusCallback(UpgradeStatusType.MemoryAllocated);
            return BootloadResult.MemoryAllocationReady;
        }

        /// <summary>
        /// Clears the memory and reports the status, returning the result so each caller can fail
        /// in a single return statement.
        /// </summary>
        private BootloadResult FailImage(UpgradeStatusType statusType, BootloadResult result)
        {
            this.memoryHandler.Clear();
            ChangeUpgradeStatusCallback(statusType);
            return result;
        }

        private void UploadImageProcedure(DeviceInformation device)
        {
            // The && chain runs each step only while all earlier ones have succeeded, so a failed
            // trigger never erases flash.
            bool isSuccess = Trigger(device) && EraseFlash() && UpgradeBlocks() && CopyFlash() && VerifyFlash();

            // An abort is reported instead of success or failure text, and the flag is cleared
            // here so the next run starts clean; the completion result is still UploadFailed.
            if (this.isAbort)
            {
                this.isAbort = false;
                ShowMessageCallback("\r\nTransferring program memory has been aborted!!\r\n");
            }
            else if (isSuccess)
            {
                ShowMessageCallback("\r\nTransferred program memory successfully ★★★★★\r\n");
            }

            IsProcedureRunning = false;
            // Progress and byte counts are reset to zero whatever the outcome.
            ChangeProcedureProgressCallback(ProcedureType.Upload, 0); // Clear progress
            ChangeUploadInformationCallback(0, 0); // Clear progress
            CompleteRunWorkCallback(ProcedureType.Upload, isSuccess ? BootloadResult.Uploaded : BootloadResult.UploadFailed);
        }

        private bool Trigger(DeviceInformation device)
        {
            // With AppCodeByBootCode the device is already in its boot code, so the hand-over
            // command to the app code is skipped.
            if (ImageType != UpgradeImageType.AppCodeByBootCode)
            {
                // A boot code image asks the app code for a bootloader upgrade, any other image
                // type for an app upgrade.
                IAppCommand upgradeCmd = (ImageType == UpgradeImageType.BootCode) ? (IAppCommand)new UpgradeBootloaderCmd() : new UpgradeAppCmd();

                if (this.protocolHandler.ExecuteAppCodeCommand(device.RS485ID, upgradeCmd) == false)
                {
                    return ChangeUpgradeStatusCallback(UpgradeStatusType.TriggerFailed, false);
                }

                Thread.CurrentThread.Join(RESET_DEVICE_DELAY); // the app code hands over to the boot code
            }

            TriggerCmd cmd = new TriggerCmd();

            if (ExecuteBootCodeCommand(cmd, COMM_TIMEOUT) == false)
            {
                return ChangeUpgradeStatusCallback(UpgradeStatusType.TriggerNoResponse, false);
            }

            // A reply counts only when both acknowledge bytes match the expected ones; otherwise
            // it is reported as an invalid response.
            if (cmd.Ack1 != TriggerCmd.ACK1 || cmd.Ack2 != TriggerCmd.ACK2)
            {
                return ChangeUpgradeStatusCallback(UpgradeStatusType.TriggerInvalidResponse, false);
            }

            return ChangeUpgradeStatusCallback(UpgradeStatusType.TriggerFinished, true);
        }

        private bool EraseFlash()
        {
            ChangeUpgradeStatusCallback(UpgradeStatusType.FlashErasing);
            ChangeUpgradeProgressCallback(UpgradeProgressType.EraseFlash, 0);
            EraseCmd cmd = new EraseCmd();

            // Uses the longer ERASE_TIMEOUT for each of up to UPGRADE_RETRY_COUNT attempts.
            if (ExecuteBootCodeCommand(cmd, ERASE_TIMEOUT) == false)
            {
                return ChangeUpgradeStatusCallback(UpgradeStatusType.EraseFlashCommandFailed, false);
            }

            // The erase succeeded only when the returned page equals ERASE_DONE.
            if (cmd.Page != EraseCmd.ERASE_DONE)
            {
                return ChangeUpgradeStatusCallback(UpgradeStatusType.EraseFlashFailed, false);
            }

            ChangeUpgradeProgressCallback(UpgradeProgressType.EraseFlash, 100);
            return ChangeUpgradeStatusCallback(UpgradeStatusType.EraseFlashFinished, true);
        }

        /*
         * Data block, sent to the boot code after EraseCmd, one per UpgradeMemoryHandler.MemBlockSize (128) bytes:
         *   [0]        zone, UpgradeMemoryHandler.GetZoneIndex(address): 0 program flash, 1 boot flash
         *   [1..4]     flash address of the first byte (ConvertMemoryIndexToAddress), high byte first
         *   [5..132]   128 data bytes (UpgradeMemoryHandler.GetMemory)
         *   [133..134] CRC16 of bytes 0..132, low byte first
         * answered by one UpgradeBlockResult byte: Success ('K') written, Fail ('E') bad CRC or not written,
         * InvalidAddress ('I') address out of the zone. Blocks left blank (all 0xFF) are not sent: erased flash holds them.
         */
        private bool UpgradeBlocks()
        {
            ChangeUpgradeStatusCallback(UpgradeStatusType.Upgrading);
            int blockSize = this.memoryHandler.MemBlockSize;
            byte[] blockArray = new byte[blockSize];
            byte[] txPacket = new byte[blockSize + 7];
            // Rounds the first used index down to a block boundary, for example MemIndexMin 300
            // with 128-byte blocks gives 256.
            int indexMin = this.memoryHandler.MemIndexMin - this.memoryHandler.MemIndexMin % blockSize;
            // Counts bytes from the aligned start to the last used index; with MemIndexMax 1000
            // and start 256 this is 745.
            long total = this.memoryHandler.MemIndexMax + 1 - indexMin;

            for (int index = indexMin; index <= this.memoryHandler.MemIndexMax; index += blockSize)
            {
                if (this.isAbort)
                {
                    return false;
                }

                this.memoryHandler.GetMemory(index, ref blockArray);

                // Blank blocks are skipped, and progress is only reported after blocks that were
                // sent.
                if (Array.TrueForAll(blockArray, value => value == 0xFF) == false)
                {
                    int address = this.memoryHandler.ConvertMemoryIndexToAddress(MemoryType, index);
                    txPacket[0] = this.memoryHandler.GetZoneIndex(address);
                    txPacket[1] = (byte)(address >> 24);
                    txPacket[2] = (byte)(address >> 16);
                    txPacket[3] = (byte)(address >> 8);
                    txPacket[4] = (byte)address;
                    Array.Copy(blockArray, 0, txPacket, 5, blockSize);
                    // The CRC covers zone, address and data, the first blockSize + 5 bytes, and is
                    // stored in the last two bytes of the packet.
                    int crc16 = Net.Core.Communication.CRC16.Calculate(txPacket, blockSize + 5);
                    txPacket[blockSize + 5] = (byte)(crc16 & 0xFF);
                    txPacket[blockSize + 6] = (byte)(crc16 >> 8);

                    UpgradeBlockResult result = SendBlock(txPacket);

                    if (result != UpgradeBlockResult.Success)
                    {
                        // Maps the final block result to a status; any value other than the three
                        // named ones is reported as UpgradeResponseUndefine.
                        return ChangeUpgradeStatusCallback(result == UpgradeBlockResult.InvalidAddress ? UpgradeStatusType.UpgradeInvalidAddress
                            : result == UpgradeBlockResult.NoResponse ? UpgradeStatusType.UpgradeNoResponse
                            : result == UpgradeBlockResult.Fail ? UpgradeStatusType.UpgradeFailed : UpgradeStatusType.UpgradeResponseUndefine, false);
                    }

                    // Capped at total because the last block may pass MemIndexMax; in the example
                    // the block at 896 gives min(768, 745) = 745, that is 100%.
                    long current = Math.Min(index + blockSize - indexMin, total);
                    ChangeUpgradeProgressCallback(UpgradeProgressType.Upgrade, (int)(current * 100 / total));
                    ChangeProcedureProgressCallback(ProcedureType.Upload, (int)(current * 100 / total));
                    ChangeUploadInformationCallback(current, total);
                }
            }

            return ChangeUpgradeStatusCallback(UpgradeStatusType.UpgradeFinished, true);
        }

        private UpgradeBlockResult SendBlock(byte[] txPacket)
        {
            UpgradeBlockResult result = UpgradeBlockResult.Undefine;
            this.commPort.SetSyncTime(BLOCK_TIMEOUT);

            // Retries up to three times but stops early on Success or InvalidAddress, so an
            // InvalidAddress answer is never resent.
            for (int i = 0; i < UPGRADE_RETRY_COUNT && result != UpgradeBlockResult.Success && result != UpgradeBlockResult.InvalidAddress; i++)
            {
                byte[] answer;

                // Exactly one answer byte is expected; a timeout or wrong length counts as
                // NoResponse for this attempt.
                if (this.commPort.SendExpectedLengthReceive(txPacket, txPacket.Length, 1, out answer) == false)
                {
                    result = UpgradeBlockResult.NoResponse;
                }
                else
                {
                    byte ack = answer[0];
                    // Only bytes above NoResponse that name a member are accepted, so a device
                    // byte of 0 or 1 becomes Undefine and cannot pass for a local result.
                    result = (ack > (byte)UpgradeBlockResult.NoResponse && Enum.IsDefined(typeof(UpgradeBlockResult), ack)) ? (UpgradeBlockResult)ack : UpgradeBlockResult.Undefine;
                }
            }

            // Restores the default wait even when every attempt failed.
            this.commPort.SetSyncTime(COMM_TIMEOUT);
            return result;
        }

        private bool CopyFlash()
        {
            ChangeUpgradeStatusCallback(UpgradeStatusType.MemoryCopying);
            ChangeUpgradeProgressCallback(UpgradeProgressType.CopyFlash, 0);
            FlashCopyCmd cmd = new FlashCopyCmd();

            if (ExecuteBootCodeCommand(cmd, ERASE_TIMEOUT) == false)
            {
                return ChangeUpgradeStatusCallback(UpgradeStatusType.MemoryCopyCommandFailed, false);
            }

            // The copy counts as done only when the returned page equals COPY_DONE.
            if (cmd.Page != FlashCopyCmd.COPY_DONE)
            {
                return ChangeUpgradeStatusCallback(UpgradeStatusType.MemoryCopyNotDone, false);
            }

            ChangeUpgradeProgressCallback(UpgradeProgressType.CopyFlash, 100);
            return ChangeUpgradeStatusCallback(UpgradeStatusType.MemoryCopyFinished, true);
        }

        private bool VerifyFlash()
        {
            VerifyCmd cmd = new VerifyCmd();

            if (ExecuteBootCodeCommand(cmd, COMM_TIMEOUT) == false)
            {
                return ChangeUpgradeStatusCallback(UpgradeStatusType.VerifyNoResponse, false);
            }

            // Final check in the upload chain: the boot code must answer with the expected
            // acknowledge byte.
            if (cmd.Ack != VerifyCmd.ACK)
            {
                return ChangeUpgradeStatusCallback(UpgradeStatusType.VerifyCommandFailed, false);
            }

            return ChangeUpgradeStatusCallback(UpgradeStatusType.VerifyFinished, true);
        }

        /// <summary>
        /// Applies the given wait, tries up to UPGRADE_RETRY_COUNT times unless aborted, then
        /// restores COMM_TIMEOUT.
        /// </summary>
        private bool ExecuteBootCodeCommand(IBootCommand cmd, int timeout)
        {
            bool isSuccess = false;
            this.commPort.SetSyncTime(timeout);

            for (int i = 0; i < UPGRADE_RETRY_COUNT && isSuccess == false && this.isAbort == false; i++)
            {
                isSuccess = this.protocolHandler.ExecuteBootCodeCommand(cmd);
            }

            this.commPort.SetSyncTime(COMM_TIMEOUT);
            return isSuccess;
        }

        /// <summary>
        /// Reports a CheckCommunication result on every call, ready or not, so listeners see that
        /// event before the procedure's own.
        /// </summary>
        private bool CheckSerialPort()
        {
            if (this.isComReady == false)
            {
                CompleteRunWorkCallback(ProcedureType.CheckCommunication, BootloadResult.SerialPortNotReady);
                ChangeUpgradeStatusCallback(UpgradeStatusType.SerialPortNotReady);
            }
            else
            {
                CompleteRunWorkCallback(ProcedureType.CheckCommunication, BootloadResult.SerialPortReady);
            }

            return this.isComReady;
        }

        /// <summary>
        /// Clears any abort requested earlier so it cannot stop the procedure now starting.
        /// </summary>
        private bool BeginProcedure(ProcedureType procType)
        {
            if (IsProcedureRunning)
            {
                ChangeUpgradeStatusCallback(UpgradeStatusType.HasOthersProcessRunning);
                CompleteRunWorkCallback(procType, BootloadResult.HasOthersProcessRunning);
                return false;
            }

            this.isAbort = false;
            IsProcedureRunning = true;
            return true;
        }

        private void ShowMessageCallback(string message)
        {
            if (MessageShown != null)
            {
                MessageShown(this, message);
            }
        }

        private void CompleteRunWorkCallback(ProcedureType procType, BootloadResult result)
        {
            if (ProcedureCompleted != null)
            {
                ProcedureCompleted(this, procType, result);
            }
        }

        private void ChangeProcedureProgressCallback(ProcedureType procType, int progressPercentage)
        {
            if (ProcedureProgressChanged != null)
            {
                ProcedureProgressChanged(this, procType, progressPercentage);
            }
        }

        private void ChangeUploadInformationCallback(long current, long total)
        {
            if (UploadInformationChanged != null)
            {
                UploadInformationChanged(this, current, total);
            }
        }

        private void ChangeUpgradeProgressCallback(UpgradeProgressType progressType, int percentage)
        {
            if (UpgradeProgressChanged != null)
            {
                UpgradeProgressChanged(this, progressType, percentage);
            }
        }

        /// <summary>
        /// Prints the status member's name as a message before raising the event, so renaming an
        /// UpgradeStatusType member changes the text users see. The result argument is passed back,
        /// so a step can report and return in one statement.
        /// </summary>
        private bool ChangeUpgradeStatusCallback(UpgradeStatusType statusType, bool result = true)
        {
            ShowMessageCallback(string.Format("\r\n           {0}", statusType));

            if (UpgradeStatusChanged != null)
            {
                UpgradeStatusChanged(this, statusType);
            }

            return result;
        }
        #endregion
    }
	
/// <summary>
/// Block answer codes. Undefine and NoResponse are set locally by SendBlock; only the other three
/// are accepted from the device's answer byte.
/// </summary>
internal enum UpgradeBlockResult : byte{
		Undefine = 0,
		
		NoResponse = 1,
		
		Fail = 0x45,
		
		InvalidAddress = 0x49,
		
		Success = 0x4B,
	}
	
/// <summary>
/// Raised with a stage and a percentage from 0 to 100.
/// </summary>
public delegate void UpgradeProgressChangedEventHandler(object sender, UpgradeProgressType progressType, int percentage);
	
/// <summary>
/// Stages of an upload: erase and copy report only 0 and 100, while Upgrade reports the share of
/// block bytes sent.
/// </summary>
public enum UpgradeProgressType{
		EraseFlash = 0,
		
		Upgrade = 1,
		
		CopyFlash = 2,
	}
	
/// <summary>
/// Raised by ChangeUpgradeStatusCallback after it has shown the status name as a message.
/// </summary>
public delegate void UpgradeStatusChangedEventHandler(object sender, UpgradeStatusType statusType);
	
/// <summary>
/// Values are grouped in tens by stage: port, trigger, image file, memory, erase, block upgrade,
/// copy, verify, then the busy state.
/// </summary>
public enum UpgradeStatusType{
		SerialPortNotReady = 0,
		
		TriggerFinished = 10,
		
		TriggerNoResponse = 11,
		
		TriggerInvalidResponse = 12,
		
		TriggerFailed = 13,
		
		ImageFileReady = 20,
		
		ImageFileNotAppCode = 21,
		
		ImageFileNotExist = 22,
		
		ImageFileNotMatch = 23,
		
		ImageFileEmpty = 24,
		
		MemoryAllocated = 30,
		
		MemoryNotAllocated = 31,
		
		MemoryAllocationFailed = 32,
		
		MemoryInvalidCRC = 33,
		
		FlashErasing = 40,
		
		EraseFlashFinished = 41,
		
		EraseFlashCommandFailed = 42,
		
		EraseFlashSizeError = 43,
		
		EraseFlashFailed = 44,
		
		Upgrading = 50,
		
		UpgradeFinished = 51,
		
		UpgradeInvalidAddress = 52,
		
		UpgradeNoResponse = 53,
		
		UpgradeResponseUndefine = 54,
		
		UpgradeFailed = 55,
		
		MemoryCopying = 60,
		
		MemoryCopyFinished = 61,
		
		MemoryCopyCommandFailed = 62,
		
		MemoryCopyEmptyPage = 63,
		
		MemoryCopyNotDone = 64,
		
		MemoryCopySizeErorr = 65,
		
		MemoryCopyNoVerified = 66,
		
		VerifyNoResponse = 70,
		
		VerifyCommandFailed = 71,
		
		VerifyFinished = 72,
		
		HasOthersProcessRunning = 80,
	}
}
