/*
 * Uploads an Intel HEX firmware image to a DSP target over a synchronous serial port and reports
 * progress and results through events. ParseHexToMemory runs on the caller's thread. It parses the
 * file, finds a meta block that follows a fixed byte pattern, reads the start address from it, and
 * cuts the data at or above that address into 64-byte blocks keyed by address. CheckDevice and
 * Upload each start a background thread that walks a ScriptType state machine, sending one command
 * per step through RequestFunction and moving on only when a reply validates. The public entry
 * points and these threads share currScriptType and isAbort. Any value other than Idle makes the
 * entry points refuse with HasOthersProcessRunning, and Abort ends a worker loop at its next pass.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using Net.Core.Communication;
using Net.Core.Communication.Serial.Sync;
using MELSAVEL.Bootloader.RS485.DSP.IntelHex;
using MELSAVEL.Bootloader.RS485.DSP.Procedure;
using MELSAVEL.Bootloader.RS485.DSP.Protocol;

namespace MELSAVEL.Bootloader.RS485.DSP
{
    public class DspBootloader : IBootloader
    {
        /// <summary>
        /// Passed to SetSyncTime each time a port is assigned, in the constructor and in
        /// AssignComPort.
        /// </summary>
        const ushort COMM_TIMEOUT = 220;
        /// <summary>
        /// Number of times in a row CheckProcess may fail one step before it gives up on it and
        /// moves to the next ScriptType value.
        /// </summary>
        const ushort CHECK_RETRY_COUNT = 5;
        /// <summary>
        /// Milliseconds CheckProcess waits between passes; SpinUntil with a condition that is
        /// always false just waits out this timeout.
        /// </summary>
        const ushort CHECK_COMMAND_INTERVAL = 10;
        /// <summary>
        /// Number of times in a row an upload step may fail before it falls back: CloseBank goes
        /// back to SelectBank, and other steps go to WaitPowerRestore. DataLoading and
        /// WaitPowerRestore are not counted.
        /// </summary>
        const ushort UPGRADE_RETRY_COUNT = 10;
        const ushort UPGRADE_COMMAND_INTERVAL = 10;
        /// <summary>
        /// Byte size of every memory block. The image is padded to a multiple of it, and block keys
        /// advance by half of it (32 address units), because each address unit holds two bytes.
        /// </summary>
        public const ushort WRITE_MEMORY_BLOCK_LENGTH = 64;
        /// <summary>
        /// Milliseconds the thread blocks after the reset frame is sent, before the boot key goes
        /// out.
        /// </summary>
        const int RESET_DEVICE_DELAY = 500;

        #region --- Delegate and Event ---
        public event HexParsedEventHandler HexParsed;
        public event MessageShownEventHandler MessageShown;
        public event ProcedureCompletedEventHandler ProcedureCompleted;
        public event ProcedureProgressChangedEventHandler ProcedureProgressChanged;
        public event UploadInformationChangedEventHandler UploadInformationChanged;

        /// <summary>
        /// 供外部取得已解析到meta block的資訊，例如:該image檔本身版本號...等。
        /// </summary>
        public delegate void MetaBlockParsedEventHandler(object sender, MetaBlockContent metaBlockContent);
        public event MetaBlockParsedEventHandler MetaBlockParsed;

        /// <summary>
        /// 供外部取得已解析到的DSP目標hex資料，例如:client girdview的更新
        /// </summary>
        public delegate void IntelHexRecordParsedEventHandler(object sender, IntelHexRecord[] hexRecords);
        public event IntelHexRecordParsedEventHandler HexRecordParsed;

        #endregion

        #region --- Properties ---
        public string Name { get; set; }
        /// <summary>
        /// Set while ParseHexToMemory, CheckProcess or UploadImageProcedure runs. The entry points
        /// decide whether they are busy from currScriptType, not from this flag.
        /// </summary>
        public bool IsProcedureRunning { get; private set; }
        /// <summary>
        /// When true, an upload starts with AsignCanAgent and ends with CanAgentSummary instead of
        /// finishing at UpgradeDone.
        /// </summary>
        public bool IsCanAgent { get; set; }

        #endregion

        #region --- VARIABLEs ---
        Net.Core.Communication.Serial.Sync.ISyncCommunicationPlus commPort;
        /// <summary>
        /// Read from IsOpen only when a port is assigned; CheckSerialPort relies on that reading.
        /// </summary>
        bool isComReady; // true: com port已開啟且commPort有被初始化
        IntelHexParser intelHexParser;
        /// <summary>
        /// Start address taken from the meta block. It is the first block key and the first address
        /// DataLoading sends.
        /// </summary>
        long startAddress;
        /// <summary>
        /// Set by Abort on the caller's thread and polled by the worker loops after each pass. It
        /// is cleared when a check or upload starts.
        /// </summary>
        bool isAbort;
        PacketFactory packetFactory;

        /// <summary>
        /// Step the worker is on. Any value other than Idle marks the bootloader as busy.
        /// </summary>
        ScriptType currScriptType;
        /// <summary>
        /// Step from the previous pass. If it still equals currScriptType after a pass, the step
        /// did not advance and the pass counts as a retry.
        /// </summary>
        ScriptType prevScriptType;

        /// <summary>
        /// Stamped when a check or upload starts. WaitPowerRestore stops the upload once a minute
        /// has passed since this time.
        /// </summary>
        DateTime upgradeTime;
        /// <summary>
        /// Maps a block address to its 64-byte block; null means no image is prepared. CheckDevice
        /// and ParseHexToMemory both reset it, so an upload always needs a fresh parse.
        /// </summary>
        Dictionary<long, MemoryBlockContent> memoryDictionary = null;
        /// <summary>
        /// Byte sequence searched for in the hex data to locate the meta block. It is also the
        /// payload of the AsignCanAgent, CheckPassword1 and WaitPowerRestore requests.
        /// </summary>
        byte[] startPatternArray;
        /// <summary>
        /// Payload of the CheckPassword2 request.
        /// </summary>
        byte[] stopPatternArray;
        /// <summary>
        /// Start address in little-endian byte order. bankAddressArray holds a 0x00 byte followed
        /// by the same four bytes.
        /// </summary>
        byte[] startAddressArray;
        byte[] bankAddressArray;
        /// <summary>
        /// A 0x00 byte followed by the image byte count, little-endian; it is sent by CloseBank and
        /// CanAgentSummary.
        /// </summary>
        byte[] dataCountArray;
        /// <summary>
        /// Total image bytes after padding, and the bytes reported as sent so far, both passed to
        /// UploadInformationChanged.
        /// </summary>
        long totalMemorySize;
        long sumMemorySize;
        /// <summary>
        /// Reset frame template. ResetDevice writes the target device ID at index 2 and the CRC at
        /// indexes 8 and 9 before sending it.
        /// </summary>
        byte[] psuResetCmdArray;
        byte[] checkCmdArray;
        #endregion

        /// <summary>
        /// Leaves commPort unset and isComReady false, so a port must be given through
        /// AssignComPort before any check or upload can pass CheckSerialPort.
        /// </summary>
        public DspBootloader()
        {
            InitializeComponent();
        }

        public DspBootloader(ISyncCommunicationPlus syncSerialPort)
        {
            this.commPort = syncSerialPort;
            this.commPort.SetSyncTime(COMM_TIMEOUT);
            this.isComReady = this.commPort.IsOpen;

            InitializeComponent();
        }

        /// <summary>
        /// Only raises a flag. The worker stops after its current request returns and its delay
        /// ends, not at once.
        /// </summary>
        public void Abort()
        {
            this.isAbort = true;
        }

        /// <summary>
        /// Returns whether the port was open at the moment it was assigned.
        /// </summary>
        public bool AssignComPort(Net.Core.Communication.Serial.Sync.ISyncCommunicationPlus syncSerialPort)
        {
            this.commPort = syncSerialPort;
            this.commPort.SetSyncTime(COMM_TIMEOUT);
            this.isComReady = this.commPort.IsOpen;
            return this.isComReady;
        }

        /// <summary>
        /// A return of false means no thread was started, either because the port is not ready or
        /// because another procedure is running. A return of true means only that the check thread
        /// started; the outcome arrives later through ProcedureCompleted.
        /// </summary>
        public bool CheckDevice(DeviceInformation device)
        {
            this.memoryDictionary = null; // 為了確保burn code時，是有重新select message的image

            #region --- check serial port ---
            if (CheckSerialPort() == false)
            {
                return false;
            }

            if (this.currScriptType != ScriptType.Idle)
            {
                CompleteRunWorkCallback(ProcedureType.CheckDevice, BootloadResult.HasOthersProcessRunning);
                return false;
            }
            #endregion

            this.isAbort = false;
            this.upgradeTime = DateTime.Now;

            // Runs as a background thread, so it does not keep the process alive when the caller
            // exits.
            Thread backgroudProcess = new Thread(() => CheckProcess(device));
            backgroudProcess.IsBackground = true;
            backgroudProcess.Name = "CheckDeviceProcess";
            backgroudProcess.Start();

            return true;
        }

        /// <summary>
        /// Runs synchronously and returns the negation of ImplementCheckDevice, so true means the
        /// boot key exchange did not get its two-byte reply.
        /// </summary>
        public bool CheckAppCode(DeviceInformation device)
        {
            #region --- Check serial port ---
            if (CheckSerialPort() == false)
            {
                return false;
            }

            // Searches down from 0xFF for the highest ID that DeviceInformation.ParseBy485ID
            // knows. For example, if only 0x10 and 0x20 are known, it picks 0x20. If none is
            // known, the loop stops at 0x00.
            byte devID = 0xFF;

            while (DeviceInformation.ParseBy485ID(devID) == null && devID != 0x00)
            {
                devID--;
            }

            return !ImplementCheckDevice(devID);

            #endregion
        }

        /// <summary>
        /// Results are reported through events rather than returned. Success ends with
        /// MemoryAllocationReady, and each failure path also clears IsProcedureRunning before
        /// returning.
        /// </summary>
        public void ParseHexToMemory(DeviceInformation device, string filePath)
        {
            if (this.currScriptType != ScriptType.Idle)
            {
                CompleteRunWorkCallback(ProcedureType.HexToMemory, BootloadResult.HasOthersProcessRunning);
                return;
            }

            memoryDictionary = null; // 為了確保burn code時，是有新import message的image檔
            totalMemorySize = 0;
            ShowMessageCallback("\r\nParse image file...\r\n");
            IsProcedureRunning = true;

            #region --- Check file path ---
            if (File.Exists(filePath))
            {
                // VerifyFileName is only reached once the file exists, so a missing file reports
                // ImageFileNotExist and a rejected name reports ImageFileNotMatch.
                if (VerifyFileName(filePath) == false)
                {
                    ShowMessageCallback("           Err: Image file is not match!!\r\n");
                    CompleteRunWorkCallback(ProcedureType.HexToMemory, BootloadResult.ImageFileNotMatch);
                    IsProcedureRunning = false;
                    return;
                }
            }
            else
            {
                ShowMessageCallback("           Err: Image file dose not exist!!\r\n");
                CompleteRunWorkCallback(ProcedureType.HexToMemory, BootloadResult.ImageFileNotExist);
                IsProcedureRunning = false;
                return;
            }
            #endregion

            #region --- Load hex file ---
            IntelHexRecord[] intelHexRecords = null;
            MetaBlockContent metaBlockContent = null;
            // LoadHexFile raises its own ProcedureCompleted events, ImageFileReady or a failure.
            // On failure, subscribers therefore receive that event and then the
            // MemoryAllocationFailed raised below.
            bool result = LoadHexFile(filePath, out intelHexRecords, out metaBlockContent);

            if (result == false)
            {
                ShowMessageCallback("           Err: Regulate hex record failed!!\r\n");
                CompleteRunWorkCallback(ProcedureType.HexToMemory, BootloadResult.MemoryAllocationFailed);
                IsProcedureRunning = false;
                return;
            }

            // Subscribers receive the records as parsed, before any address fixing.
            ParseMetaBlockCallback(metaBlockContent);
            ParseHexRecordCallback(intelHexRecords);

            startAddress = metaBlockContent.StartAddress;
            // The bank address sent by SelectBank is fixed here, so it always matches the image
            // that was last parsed.
            ConvertToStartAddressArray(startAddress);

            // RegulateHexRecord rewrites Address, Data and DataLength on the records it receives.
            // It is therefore given new objects filled by Copy, not the array handed to
            // HexRecordParsed.
            List<IntelHexRecord> records = new List<IntelHexRecord>();

            foreach (IntelHexRecord record in intelHexRecords)
            {
                IntelHexRecord newRecord = new IntelHexRecord();
                newRecord.Copy(record);
                records.Add(newRecord);
            }

            #endregion

            #region --- Classfy records ---
            
            if (RegulateHexRecord(records.ToArray(), startAddress, out this.memoryDictionary))
            {
                // The data count is the number of blocks times 64. For example, 3 blocks give 192
                // bytes, so dataCountArray becomes 00 C0 00 00 00.
                ConvertToDataCountArray(this.memoryDictionary.Count * WRITE_MEMORY_BLOCK_LENGTH);
                ShowMessageCallback("Image file is ready!!\r\n");
                CompleteRunWorkCallback(ProcedureType.HexToMemory, BootloadResult.MemoryAllocationReady);
            }
            else
            {
                ShowMessageCallback("           Err: Regulate hex record failed!!\r\n");
                CompleteRunWorkCallback(ProcedureType.HexToMemory, BootloadResult.MemoryAllocationFailed);
            }

            #endregion

            IsProcedureRunning = false;
        }

        public bool Upload(DeviceInformation device)
        {
            #region --- check serial port ---
            if (CheckSerialPort() == false)
            {
                return false;
            }

            // This failure is reported under ProcedureType.HexToMemory, not Upload, because the
            // missing piece is the prepared image.
            if (memoryDictionary == null)
            {
                CompleteRunWorkCallback(ProcedureType.HexToMemory, BootloadResult.ImageFileNotExist);
                return false;
            }

            if (this.currScriptType != ScriptType.Idle)
            {
                CompleteRunWorkCallback(ProcedureType.Upload, BootloadResult.HasOthersProcessRunning);
                return false;
            }
            #endregion
            
            this.isAbort = false;
            this.upgradeTime = DateTime.Now;

            // The lambda reads startAddress and memoryDictionary when the thread starts running.
            Thread backgroudProcess = new Thread(() => UploadImageProcedure(device, this.startAddress, this.memoryDictionary));
            backgroudProcess.IsBackground = true;
            backgroudProcess.Name = "UploadImageProcess_DSP";
            backgroudProcess.Start();

            return true;
        }

        #region --- private function ---
        /// <summary>
        /// Walks ProductID, SerialNumber, ModelName, HwVer and SwVer in turn, printing one decoded
        /// field per reply. A step that fails five times is skipped. DetectDevice is reported only
        /// if SwVer answers, because that is the only place recoveryState is set.
        /// </summary>
        private void CheckProcess(DeviceInformation device)
        {
            currScriptType = ScriptType.ProductID;
            prevScriptType = ScriptType.ProductID;
            bool isWorkFinish = false;
            bool recoveryState = false;
            int retryCount = 0;

            Command currCmd = Command.ProductID;
            ShowMessageCallback("\r\nCheck device...");
            IsProcedureRunning = true;

            while (true)
            {
                ReceivedPacketContent pktContent;
                
                switch (this.currScriptType)
                {
                    case ScriptType.ProductID:
                        currCmd = Command.Parse(this.currScriptType);

                        if (RequestFunction(device, currCmd, null, 0, out pktContent))
                        {
                            this.currScriptType = ScriptType.SerialNumber;
                            // Prints payload bytes 3 down to 0 as hex. For example, a payload of
                            // 78 56 34 12 prints "12345678".
                            string value = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", pktContent.Payload[3], pktContent.Payload[2], pktContent.Payload[1], pktContent.Payload[0]);
                            ShowMessageCallback(value);
                        }

                        break;

                    case ScriptType.SerialNumber:
                        currCmd = Command.Parse(this.currScriptType);

                        if (RequestFunction(device, currCmd, null, 0, out pktContent))
                        {
                            this.currScriptType = ScriptType.ModelName;
                            // Swaps each byte pair in payload 0 to 7. For example, 'B','A','D','C'
                            // gives "ABCD". Trailing NUL characters are trimmed.
                            string value = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}",
                                Convert.ToChar(pktContent.Payload[1]),
                                Convert.ToChar(pktContent.Payload[0]),
                                Convert.ToChar(pktContent.Payload[3]),
                                Convert.ToChar(pktContent.Payload[2]),
                                Convert.ToChar(pktContent.Payload[5]),
                                Convert.ToChar(pktContent.Payload[4]),
                                Convert.ToChar(pktContent.Payload[7]),
                                Convert.ToChar(pktContent.Payload[6]));
                            ShowMessageCallback(value.TrimEnd('\0'));
                        }

                        break;

                    case ScriptType.ModelName:
                        currCmd = Command.Parse(this.currScriptType);

                        if (RequestFunction(device, currCmd, null, 0, out pktContent))
                        {
                            this.currScriptType = ScriptType.HwVer;
                            // Uses payload bytes 8 to 15 with the same pair swap, without
                            // trimming.
                            string value = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}",
                                Convert.ToChar(pktContent.Payload[9]),
                                Convert.ToChar(pktContent.Payload[8]),
                                Convert.ToChar(pktContent.Payload[11]),
                                Convert.ToChar(pktContent.Payload[10]),
                                Convert.ToChar(pktContent.Payload[13]),
                                Convert.ToChar(pktContent.Payload[12]),
                                Convert.ToChar(pktContent.Payload[15]),
                                Convert.ToChar(pktContent.Payload[14]));
                            ShowMessageCallback(value);
                        }
                        break;

                    case ScriptType.HwVer:
                        currCmd = Command.Parse(this.currScriptType);

                        if (RequestFunction(device, currCmd, null, 0, out pktContent))
                        {
                            this.currScriptType = ScriptType.SwVer;
                            // For example, payload 01 02 prints "01.02".
                            string value = string.Format("{0:X2}.{1:X2}", pktContent.Payload[0], pktContent.Payload[1]);
                            ShowMessageCallback(value);
                        }
                        break;

                    case ScriptType.SwVer:
                        currCmd = Command.Parse(this.currScriptType);

                        if (RequestFunction(device, currCmd, null, 0, out pktContent))
                        {
                            this.currScriptType = ScriptType.Idle;

                            // Payload bytes 2 and 3 are printed as the PIC version and bytes 0 and
                            // 1 as the DSP version.
                            string value = string.Format("PIC({0:X2}.{1:X2}) DSP({2:X2}.{3:X2})\r\n", pktContent.Payload[2], pktContent.Payload[3], pktContent.Payload[0], pktContent.Payload[1]);
                            ShowMessageCallback(value);

                            recoveryState = true;
                            isWorkFinish = true;
                        }
                        break;

                    case ScriptType.Idle:
                        break;
                }

                if (isWorkFinish == false)
                {
                    // The step did not advance during this pass, so the pass counts as a retry.
                    if (this.currScriptType == this.prevScriptType)
                    {
                        ShowMessageCallback("Retry!!");
                        retryCount++;

                        if (retryCount >= CHECK_RETRY_COUNT)
                        {
                            ShowMessageCallback("\r\n           Fail!!\r\n");
                            retryCount = 0;
                            // Moves to the next ScriptType value by its numeric value. The check
                            // ends once that value is above 5, so this depends on the numeric
                            // order of the enum.
                            this.currScriptType += 1;
                            
                            if ((int)this.currScriptType <= 5)
                            {
                                this.prevScriptType = this.currScriptType;
                            }
                            else
                            {
                                isWorkFinish = true;
                            }
                        }
                    }
                    else
                    {
                        // The step advanced, so the retry count starts over for the new step.
                        retryCount = 0;
                        this.prevScriptType = this.currScriptType;
                    }

                    SpinWait.SpinUntil(() => { return false; }, CHECK_COMMAND_INTERVAL);
                }
                else
                {
                    break;
                }

                // Abort is only looked at after a pass that did not finish the work.
                if (this.isAbort)
                {
                    this.isAbort = false;
                    break;
                }
            }

            IsProcedureRunning = false;
            // Setting Idle again lets the entry points accept new work.
            this.currScriptType = ScriptType.Idle;
            CompleteRunWorkCallback(ProcedureType.CheckDevice, recoveryState ? BootloadResult.DetectDevice : BootloadResult.DetectFailed);
        }

        /// <summary>
        /// 驗證選取的image檔(.hex)是否符合指定產產品類型
        /// </summary>
        private bool VerifyFileName(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) == false)
            {
                // Passes only when the first three characters of the file name, compared ignoring
                // case, match none of the PIC_CSU, PIC_PSU and PIC_SBox HexKey prefixes. A null or
                // empty path returns false.
                string fileType = Path.GetFileName(filePath).Substring(0, 3);

                return (string.Compare(fileType, DeviceType.PIC_CSU.HexKey.Substring(0, 3), StringComparison.OrdinalIgnoreCase) != 0
                        && string.Compare(fileType, DeviceType.PIC_PSU.HexKey.Substring(0, 3), StringComparison.OrdinalIgnoreCase) != 0
                        && string.Compare(fileType, DeviceType.PIC_SBox.HexKey.Substring(0, 3), StringComparison.OrdinalIgnoreCase) != 0);
            }

            return false;
        }

        /// <summary>
        /// Raises ImageFileReady as soon as the parser returns records. It then reports
        /// MemoryAllocationFailed if no meta block is found, or ImageFileNotMatch if the parser
        /// returned null.
        /// </summary>
        private bool LoadHexFile(string filePath, out IntelHexRecord[] intelHexRecords, out MetaBlockContent metaBlockContent)
        {
            intelHexRecords = null;
            metaBlockContent = null;

            this.intelHexParser.Parse(filePath, out intelHexRecords);

            if (intelHexRecords != null)
            {
                CompleteRunWorkCallback(ProcedureType.HexToMemory, BootloadResult.ImageFileReady);

                if (ParseMetaBlock(intelHexRecords, out metaBlockContent))
                {
                    return true;
                }
                else
                {
                    CompleteRunWorkCallback(ProcedureType.HexToMemory, BootloadResult.MemoryAllocationFailed);
                    return false;
                }
            }
            else
            {
                CompleteRunWorkCallback(ProcedureType.HexToMemory, BootloadResult.ImageFileNotMatch);
                return false;
            }
        }

        /// <summary>
        /// Scans the data bytes of all records as one stream, so the pattern and the block may
        /// cross record boundaries. After the full start pattern it collects the next 27 bytes. Any
        /// exception, such as Data being shorter than DataLength, returns false.
        /// </summary>
        private bool ParseMetaBlock(IntelHexRecord[] records, out MetaBlockContent outcome)
        {
            bool _hasFound = false;
            bool _dataReady = false;
            int _counter = 0;
            byte[] _tmpArray = new byte[27];
            outcome = null;

            try
            {
                int _index = 0;

                foreach (IntelHexRecord item in records)
                {
                    for (int i = 0; i < item.DataLength; i++)
                    {
                        if (_hasFound)
                        {
                            _tmpArray[_counter++] = item.Data[i];

                            if (_counter >= _tmpArray.Length)
                            {
                                _dataReady = true;
                                // This break only leaves the byte loop; the check below then
                                // leaves the record loop.
                                break;
                            }
                        }
                        else
                        {
                            if (item.Data[i] == startPatternArray[_index])
                            {
                                _index++;

                                if (_index >= startPatternArray.Length)
                                {
                                    _hasFound = true;
                                }
                            }
                            else
                            {
                                // On a mismatch the match restarts from the beginning of the
                                // pattern.
                                _index = 0;
                            }
                        }
                    }

                    if (_dataReady)
                    {
                        break;
                    }
                }

                if (_dataReady == false)
                {
                    return false;
                }

                outcome = new MetaBlockContent();
                outcome.MetaBlockVersion = string.Format("V{0:X2}.{1:X2}", _tmpArray[1], _tmpArray[0]);
                outcome.SoftwareVersion = string.Format("V{0:X2}.{1:X2}", _tmpArray[10], _tmpArray[9]);
                // Multi-byte fields are little-endian. For example, bytes 13 to 16 of 00 80 3F 00
                // give "0x003F8000" and a StartAddress of 0x3F8000.
                outcome.StartAddressText = string.Format("0x{0:X2}{1:X2}{2:X2}{3:X2}", _tmpArray[16], _tmpArray[15], _tmpArray[14], _tmpArray[13]);
                outcome.StopAddressText = string.Format("0x{0:X2}{1:X2}{2:X2}{3:X2}", _tmpArray[20], _tmpArray[19], _tmpArray[18], _tmpArray[17]);
                outcome.StartAddress = Convert.ToInt64(string.Format("{0:X}{1:X2}{2:X2}{3:X2}", _tmpArray[16], _tmpArray[15], _tmpArray[14], _tmpArray[13]), 16);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Turns the records into contiguous 64-byte blocks that start at startAddress, filling
        /// gaps and the tail with 0xFF. Any exception leaves memoryBank null and returns false.
        /// </summary>
        private bool RegulateHexRecord(IntelHexRecord[] records, long startAddress, out Dictionary<long, MemoryBlockContent> memoryBank)
        {
            List<IntelHexRecord> list = new List<IntelHexRecord>();
            List<byte> dataArray = new List<byte>();
            long _fixMemory = 0;

            try
            {
                for (int i = 0; i < records.Length; i++)
                {
                    if (records[i].Type == IntelHexRecordType.ExtendedLinearAddressRecord)
                    {
                        // An extended linear address record sets the upper 16 bits for the data
                        // records that follow. For example, data 00 3F gives an offset of
                        // 0x003F0000.
                        _fixMemory = (records[i].Data[0] << 8);
                        _fixMemory += records[i].Data[1];
                        _fixMemory = (_fixMemory << 16);
                    }
                    else if (records[i].Type == IntelHexRecordType.DataRecord)
                    {
                        records[i].Address += _fixMemory;

                        // Data records below startAddress are dropped.
                        if (records[i].Address >= startAddress)
                        {
                            if (list.Count > 0)
                            {
                                IntelHexRecord previousRecord = list[list.Count - 1];
                                // Addresses count two-byte units, so the address gap is doubled to
                                // get bytes. For example, a previous record at 0x3F8000 holding 16
                                // bytes and a next record at 0x3F8010 give 32 − 16 = 16 bytes of
                                // 0xFF padding. Overlaps, where the padding would be negative, are
                                // left as they are.
                                long diffCount = (records[i].Address - previousRecord.Address) * 2;
                                int paddingCount = (int)(diffCount - previousRecord.DataLength);

                                if (paddingCount > 0)
                                {
                                    int newLength = previousRecord.DataLength + paddingCount;
                                    byte[] tmpArray = new byte[newLength];

                                    for (int j = 0; j < tmpArray.Length; j++)
                                    {
                                        tmpArray[j] = 0xFF;
                                    }

                                    Array.Copy(previousRecord.Data, 0, tmpArray, 0, previousRecord.DataLength);
                                    list[list.Count - 1].Data = tmpArray;
                                    list[list.Count - 1].DataLength = newLength;
                                }
                            }

                            list.Add(records[i]);
                        }
                    }
                }

                dataArray.Clear();

                // The kept data is joined end to end, so the first kept record's bytes are placed
                // at startAddress whatever its own address is.
                foreach (IntelHexRecord item in list)
                {
                    dataArray.AddRange(item.Data);
                }

                // Pads to a whole number of blocks. For example, 100 bytes become 128.
                while ((dataArray.Count % WRITE_MEMORY_BLOCK_LENGTH) != 0)
                {
                    dataArray.Add(0xFF);
                }

                memoryBank = null;
                GC.Collect();
                memoryBank = new Dictionary<long, MemoryBlockContent>();
                byte[] tmpArrays = dataArray.ToArray();

                for (int i = 0; i < dataArray.Count; i += WRITE_MEMORY_BLOCK_LENGTH)
                {
                    MemoryBlockContent temp = new MemoryBlockContent(WRITE_MEMORY_BLOCK_LENGTH);
                    // The key is startAddress plus half the byte offset. For example, the block at
                    // byte 64 is keyed startAddress + 32.
                    temp.Address = startAddress + (i / 2); // 資料量
                    Array.Copy(tmpArrays, i, temp.DataArray, 0, WRITE_MEMORY_BLOCK_LENGTH);

                    memoryBank.Add(temp.Address, temp);
                }

                return true;
            }
            catch
            {
                memoryBank = null;
                return false;
            }
        }

        /// <summary>
        /// Runs the steps [AsignCanAgent], CheckPassword1, CheckPassword2, Investigate, SelectBank,
        /// DataLoading once per block, CloseBank, UpgradeDone and [CanAgentSummary]. Uploaded is
        /// reported only when the last block has passed, which sets recoveryState, and the final
        /// step has answered, which sets isWorkFinish.
        /// </summary>
        private void UploadImageProcedure(DeviceInformation psuType, long startAddress, Dictionary<long, MemoryBlockContent> memDict)
        {
            this.currScriptType = this.IsCanAgent ? ScriptType.AsignCanAgent : ScriptType.CheckPassword1;
            this.prevScriptType = this.IsCanAgent ? ScriptType.AsignCanAgent : ScriptType.CheckPassword1;

            bool isWorkFinish = false;
            bool recoveryState = false;
            int retryCount = 0;
            // Counts resend requests that DataLoading accepts. It starts at −1 so that the first
            // one is not printed.
            int lineIndex = -1;
            Command currCmd = Command.CheckPassword1;
            int dictIndex = 0;
            long currAddress = startAddress;
            // Wait after each pass: 200 ms while handshaking, 10 ms while loading blocks, and 500
            // ms after the last block.
            int dalay = 200;

            ShowMessageCallback("\r\nTransferring program memory...");
            IsProcedureRunning = true;
            while (true)
            {
                ReceivedPacketContent pktContent;

                switch (this.currScriptType)
                {
                    case ScriptType.AsignCanAgent:
                        currCmd = Command.Parse(this.currScriptType);

                        if (RequestFunction(psuType, currCmd, this.startPatternArray, this.startPatternArray.Length, out pktContent))
                        {
                            this.currScriptType = ScriptType.CheckPassword1;
                            ShowMessageCallback("Running...");
                        }
                        break;

                    case ScriptType.CheckPassword1:
                        currCmd = Command.Parse(this.currScriptType);
                        // The block cursor resets whenever the password step runs, so a restart
                        // after a failure sends from the first block again.
                        dictIndex = 0;
                        currAddress = startAddress;

                        if (RequestFunction(psuType, currCmd, this.startPatternArray, this.startPatternArray.Length, out pktContent))
                        {
                            this.currScriptType = ScriptType.CheckPassword2;
                            ShowMessageCallback("Pass!!");
                        }
                        break;

                    case ScriptType.CheckPassword2:
                        currCmd = Command.Parse(this.currScriptType);

                        if (RequestFunction(psuType, currCmd, this.stopPatternArray, this.stopPatternArray.Length, out pktContent))
                        {
                            this.currScriptType = ScriptType.Investigate;
                            ShowMessageCallback("Pass!!");
                        }
                        break;

                    case ScriptType.Investigate:
                        currCmd = Command.Parse(this.currScriptType);

                        if (RequestFunction(psuType, currCmd, null, 0, out pktContent))
                        {
                            this.currScriptType = ScriptType.SelectBank;
                            ShowMessageCallback("OK!!");
                        }
                        break;

                    case ScriptType.SelectBank:
                        currCmd = Command.Parse(this.currScriptType);

                        if (RequestFunction(psuType, currCmd, this.bankAddressArray, this.bankAddressArray.Length, out pktContent))
                        {
                            // The reply must also echo the five bank bytes. If it does not, the
                            // step stays where it is and is retried.
                            if (CompareArray(pktContent.Payload.ToArray(), this.bankAddressArray, this.bankAddressArray.Length))
                            {
                                this.currScriptType = ScriptType.DataLoading;
                                sumMemorySize = 0;
                                dalay = 10;
                                ShowMessageCallback("OK!!");
                                ShowMessageCallback(string.Format("\r\n           {0}...", Command.DataLoading.Text));
                            }
                        }
                        break;

                    case ScriptType.DataLoading:
                        currCmd = Command.Parse(this.currScriptType);
                        MemoryBlockContent memoryBlockContent = null;

                        // If currAddress is not a block key, the cursor moves to the next block by
                        // index, or to CloseBank past the end. After a false return, currAddress
                        // is that next block's key, so the second search finds it.
                        if (SerachMemoryBlock(memDict, currAddress, ref dictIndex, out memoryBlockContent) == false)
                        {
                            if (ProcessNextddress(memDict, ref dictIndex, ref currAddress))
                            {
                                this.currScriptType = ScriptType.CloseBank;
                                dalay = 500;
                                break;
                            }
                            else
                            {
                                SerachMemoryBlock(memDict, currAddress, ref dictIndex, out memoryBlockContent);
                            }
                        }

                        byte[] blockArray = memoryBlockContent.Merge();

                        // ValidateResponsePacket checks the reply against both DataLoading and
                        // ReplayDataLoading. On success, payload bytes 0 to 3, little-endian,
                        // become the next address to send; for example, 00 80 3F 00 gives
                        // 0x3F8000. The thread then waits 600 ms.
                        if (RequestFunction(psuType, currCmd, Command.ReplayDataLoading, blockArray, blockArray.Length, out pktContent))
                        {
                            currAddress = pktContent.Payload[0] + (pktContent.Payload[1] << 8) + (pktContent.Payload[2] << 16) + (pktContent.Payload[3] << 24);
                            lineIndex++;

                            if (lineIndex > 0)
                            {
                                ShowMessageCallback(string.Format(" Resend#{0}... ", lineIndex));
                            }
                            Thread.CurrentThread.Join(600);
                        }
                        else
                        {
                            // Ignore error packet and always pass
                            if (ProcessNextddress(memDict, ref dictIndex, ref currAddress))
                            {
                                this.currScriptType = ScriptType.CloseBank;
                                ShowMessageCallback("OK!!");
                                dalay = 500; // Why: 讓畫面上"OK!!"能被看見
                                recoveryState = true;
                            }

                            // For example, 50 of 200 blocks give 25% and 50 × 64 = 3200 bytes
                            // reported.
                            float percentage = (float)dictIndex / memDict.Count;
                            sumMemorySize = (dictIndex * WRITE_MEMORY_BLOCK_LENGTH);

                            ChangeProcedureProgressCallback(ProcedureType.Upload, (int)(percentage * 100));
                            ChangeUploadInformationCallback(sumMemorySize, totalMemorySize);
                        }
                        break;

                    case ScriptType.CloseBank:
                        currCmd = Command.Parse(this.currScriptType);

                        if (RequestFunction(psuType, currCmd, this.dataCountArray, this.dataCountArray.Length, out pktContent))
                        {
                            this.currScriptType = ScriptType.UpgradeDone;
                            ShowMessageCallback("OK!!");
                        }
                        break;

                    case ScriptType.UpgradeDone:
                        currCmd = Command.Parse(this.currScriptType);

                        if (RequestFunction(psuType, currCmd, new byte[] { 0x00 }, 1, out pktContent))
                        {
                            if (IsCanAgent == false)
                            {
                                ShowMessageCallback("OK!!");
                                ShowMessageCallback("\r\nTransferred program memory successfully ★★★★★\r\n");
                                this.currScriptType = ScriptType.Idle;
                                isWorkFinish = true;
                            }
                            else
                            {
                                ShowMessageCallback("OK!!");
                                this.currScriptType = ScriptType.CanAgentSummary;
                            }
                        }
                        break;

                    // Entered after a step hits the retry limit. It keeps sending CheckPassword1
                    // every 200 ms until the device answers, then resumes at CheckPassword2 from
                    // the first block.
                    case ScriptType.WaitPowerRestore:
                        dalay = 200;
                        currCmd = Command.CheckPassword1;
                        ShowMessageCallback("\r\n           Wait power restore...\r\n");

                        if (RequestFunction(psuType, currCmd, this.startPatternArray, this.startPatternArray.Length, out pktContent))
                        {
                            ShowMessageCallback("Pass!!");
                            dictIndex = 0;
                            currAddress = startAddress;
                            this.currScriptType = ScriptType.CheckPassword2;
                        }
                        break;

                    case ScriptType.CanAgentSummary:
                        currCmd = Command.Parse(this.currScriptType);

                        if (RequestFunction(psuType, currCmd, this.dataCountArray, this.dataCountArray.Length, out pktContent))
                        {
                            ParseCanAgentSummary(currCmd, pktContent.Payload.ToArray());
                            ShowMessageCallback("\r\nTransferred program memory successfully ★★★★★\r\n");
                            this.currScriptType = ScriptType.Idle;
                            isWorkFinish = true;
                        }
                        break;

                    case ScriptType.Idle:
                        break;
                }

                if (isWorkFinish == false)
                {
                    if (this.currScriptType == this.prevScriptType)
                    {
                        if (this.currScriptType == ScriptType.WaitPowerRestore)
                        {
                            // There is no retry count here. Instead the whole upload, timed from
                            // its start, may run for at most one minute, and breaking out leaves
                            // isWorkFinish false, so the result is UploadFailed.
                            TimeSpan span = DateTime.Now - upgradeTime;
                            if (span.TotalMinutes >= 1)
                            {
                                ShowMessageCallback("\r\n           Retry more than 1 mins,\nupgrade stop!!\r\n");
                                break;
                            }
                        }
                        else if (this.currScriptType != ScriptType.DataLoading)
                        {
                            ShowMessageCallback("Retry...");
                            retryCount++;

                            if (retryCount >= UPGRADE_RETRY_COUNT)
                            {
                                ShowMessageCallback("\r\n           Fail!!\r\n");
                                this.currScriptType = (this.currScriptType == ScriptType.CloseBank) ? ScriptType.SelectBank : ScriptType.WaitPowerRestore;
                                retryCount = 0;
                                this.prevScriptType = this.currScriptType;
                            }
                        }
                    }
                    else
                    {
                        retryCount = 0;
                        this.prevScriptType = this.currScriptType;
                    }

                    // Join on the current thread simply blocks for dalay milliseconds.
                    Thread.CurrentThread.Join(dalay);
                }
                else
                {
                    break;
                }

                if (this.isAbort)
                {
                    break;
                }
            }

            // The abort message and the flag reset happen here because the loop breaks right after
            // it sees the flag.
            if (isAbort)
            {
                this.isAbort = false;
                ShowMessageCallback("\r\nTransferring program memory has been aborted!!\r\n");
            }

            IsProcedureRunning = false;
            this.currScriptType = ScriptType.Idle;
            ChangeProcedureProgressCallback(ProcedureType.Upload, 0); // Clear progress
            ChangeUploadInformationCallback(0, 0); // Clear progress
            CompleteRunWorkCallback(ProcedureType.Upload, (recoveryState && isWorkFinish) ? BootloadResult.Uploaded : BootloadResult.UploadFailed);
        }

        /// <summary>
        /// On a hit, dictIndex becomes the key's position in Keys enumeration order, the same order
        /// ProcessNextddress walks. Building that list makes each lookup cost time in proportion to
        /// the number of blocks.
        /// </summary>
        private bool SerachMemoryBlock(Dictionary<long, MemoryBlockContent> memDict, long address, ref int dictIndex, out MemoryBlockContent memBlock)
        {
            if (memDict.ContainsKey(address))
            {
                memBlock = memDict[address];
                dictIndex = memDict.Keys.ToList<long>().IndexOf(address);
                return true;
            }
            else
            {
                memBlock = null;
                return false;
            }
        }

        /// <summary>
        /// A return of true means the end was reached. For example, with Count 3 and dictIndex 2,
        /// the index becomes 3 and the method returns true. Otherwise address is set to the next
        /// block's Address and it returns false.
        /// </summary>
        private bool ProcessNextddress(Dictionary<long, MemoryBlockContent> memDict, ref int dictIndex, ref long address)
        {
            dictIndex += 1;

            if (dictIndex < memDict.Count)
            {
                address = memDict.ToList<KeyValuePair<long, MemoryBlockContent>>()[dictIndex].Value.Address;
                return false;
            }

            return true; // reach end
        }

        /// <summary>
        /// Byte 0 is the client count, and the nonzero bytes after it are listed in hex. For
        /// example, 02 11 00 23 prints "Total client # = 2" and " (11 23)".
        /// </summary>
        private void ParseCanAgentSummary(Command cmd, byte[] dataArray)
        {
            ShowMessageCallback(string.Format("Total client # = {0}", dataArray[0]));
            string values = " (";

            for (int i = 1; i < dataArray.Length; i++)
            {
                if ((dataArray[i] != 0x00))
                {
                    values += string.Format("{0:X2} ", dataArray[i]);
                }
            }

            ShowMessageCallback(values.TrimEnd(' ') + ")");
        }

        /// <summary>
        /// Starts in Idle so that the entry points accept work. It fills the pattern and command
        /// byte arrays and takes the shared PacketFactory instance from GetInstance.
        /// </summary>
        private void InitializeComponent()
        {
            this.startAddress = 0;
            this.intelHexParser = new IntelHexParser();
            this.packetFactory = PacketFactory.GetInstance();

            this.currScriptType = ScriptType.Idle;
            this.prevScriptType = ScriptType.Idle;
            this.startPatternArray = new byte[] { 0x7C, 0x0F, 0x4C, 0xF0, 0x21, 0x4A, 0x55 };
            this.stopPatternArray = new byte[] { 0x96, 0x5A, 0x8F, 0x30, 0xF0, 0x63, 0xE0 };
            this.startAddressArray = new byte[4];
            this.bankAddressArray = new byte[5];
            this.dataCountArray = new byte[5];

            this.psuResetCmdArray = new byte[] { 0xF0, 0x10, 0xFE, 0x05, 0x01, 0x8A, 0xFF, 0x00, 0x00, 0x00 };
            this.checkCmdArray = new byte[] { 0xC1 };
        }

        /// <summary>
        /// Raises a CheckCommunication result on success as well as on failure, before the caller
        /// does its real work.
        /// </summary>
        private bool CheckSerialPort()
        {
            if (this.isComReady == false)
            {
                CompleteRunWorkCallback(ProcedureType.CheckCommunication, BootloadResult.SerialPortNotReady);
                ShowMessageCallback("           Err: Serial port is not ready yet!!\r\n");
            }
            else
            {
                CompleteRunWorkCallback(ProcedureType.CheckCommunication, BootloadResult.SerialPortReady);
            }

            return this.isComReady;
        }

        /// <summary>
        /// Sends the reset frame, waits, then returns whether the boot key got its two-byte reply.
        /// </summary>
        private bool ImplementCheckDevice(byte devID)
        {
            ResetDevice(devID);
            return SendBootKey();
        }

        private bool SendBootKey()
        {
            byte[] readArray;
            // Only the reply's length matters; its bytes are not examined.
            return this.commPort.SendExpectedLengthReceive(this.checkCmdArray, this.checkCmdArray.Length, 2, out readArray);
        }

        private void ResetDevice(byte devID)
        {
            this.psuResetCmdArray[2] = devID;
            // The CRC16 covers the first 8 bytes and is stored low byte first. The reply outcome
            // is not checked.
            int crc16 = CRC16.Calculate(this.psuResetCmdArray, 8);
            this.psuResetCmdArray[8] = (byte)(crc16 & 0x00FF);
            this.psuResetCmdArray[9] = (byte)((crc16 & 0xFF00) >> 8);

            byte[] readArray;
            this.commPort.SendExpectedLengthReceive(this.psuResetCmdArray, this.psuResetCmdArray.Length, 10, out readArray, true);
            Thread.CurrentThread.Join(RESET_DEVICE_DELAY);
        }

        /// <summary>
        /// Prints the step label, such as "\r\n           &lt;Text&gt;: ", before each request, so
        /// the Pass!!, OK!! or Retry... that follows lands on the same line. Idle, WaitPowerRestore
        /// and DataLoading print no label here.
        /// </summary>
        private void ShowRequest(ScriptType type)
        {
            if (type == ScriptType.Idle || type == ScriptType.WaitPowerRestore || type == ScriptType.DataLoading)
            {
                return;
            }
            else
            {
                Command cmd = Command.Parse(type);
                ShowMessageCallback(string.Format("\r\n           {0}: ", cmd.Text));
            }
        }

        /// <summary>
        /// For example, 0x3F8000 gives 00 80 3F 00, and the bank array becomes 00 00 80 3F 00.
        /// </summary>
        private void ConvertToStartAddressArray(long startAddress)
        {
            this.startAddressArray[0] = (byte)(startAddress);
            this.startAddressArray[1] = (byte)(startAddress >> 8);
            this.startAddressArray[2] = (byte)(startAddress >> 16);
            this.startAddressArray[3] = (byte)(startAddress >> 24);

            this.bankAddressArray[0] = 0x00;
            this.bankAddressArray[1] = this.startAddressArray[0];
            this.bankAddressArray[2] = this.startAddressArray[1];
            this.bankAddressArray[3] = this.startAddressArray[2];
            this.bankAddressArray[4] = this.startAddressArray[3];
        }

        private void ConvertToDataCountArray(long dataCount)
        {
            this.dataCountArray[0] = 0x00;
            this.dataCountArray[1] = (byte)(dataCount);
            this.dataCountArray[2] = (byte)(dataCount >> 8);
            this.dataCountArray[3] = (byte)(dataCount >> 16);
            this.dataCountArray[4] = (byte)(dataCount >> 24);

            // Also keeps the count as the total shown in upload progress.
            this.totalMemorySize = dataCount;
        }

        /// <summary>
        /// Expects the reply to carry the same command that was sent.
        /// </summary>
        private bool RequestFunction(DeviceInformation device, Command cmd, byte[] dataArray, int length, out ReceivedPacketContent packetContent)
        {
            return RequestFunction(device, cmd, cmd, dataArray, length, out packetContent);
        }

        /// <summary>
        /// Builds the frame, waits for exactly cmd.ResponsePacketLength bytes, parses them, then
        /// validates the reply against cmd and replyCmd. packetContent may already be filled when
        /// validation fails, so callers read it only when the result is true.
        /// </summary>
        private bool RequestFunction(DeviceInformation device, Command cmd, Command replyCmd, byte[] dataArray, int length, out ReceivedPacketContent packetContent)
        {
            ShowRequest(cmd.ScriptType);
            packetContent = null;

            byte[] requestArray = this.packetFactory.Create(device, cmd, dataArray, length);
            byte[] responseArray;

            bool resultCode = this.commPort.SendExpectedLengthReceive(requestArray, requestArray.Length, (int)cmd.ResponsePacketLength, out responseArray);

            if (resultCode == false)
            {
                return false;
            }

            bool resultPacket = this.packetFactory.Parse(responseArray, responseArray.Length, out packetContent);

            if (resultPacket == false)
            {
                return false;
            }

            bool resultCamparison = this.packetFactory.ValidateResponsePacket(device, cmd, replyCmd, packetContent);

            // Both earlier checks have passed by this point, so the result equals the validation
            // result.
            return (resultCode & resultPacket & resultCamparison);
        }

        private bool CompareArray(byte[] array1, byte[] array2, int len)
        {
            // Returns false if either array is shorter than len.
            if (array1.Length < len || array2.Length < len)
            {
                return false;
            }

            for (int i = 0; i < len; i++)
            {
                if (array1[i] != array2[i])
                {
                    return false;
                }
            }

            return true;
        }

        private void ParseHexCallback(string[] records)
        {
            if (HexParsed != null)
            {
                HexParsed(this, records);
            }
        }

        /// <summary>
        /// Events are raised on the calling thread, which is the background worker during a check
        /// or upload, so subscribers that update a UI must marshal to it.
        /// </summary>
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
            // Clamps the value to 0–100; for example, 120 is reported as 100.
            if (progressPercentage < 0)
            {
                progressPercentage = 0;
            }
            else if (progressPercentage > 100)
            {
                progressPercentage = 100;
            }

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

        private void ParseMetaBlockCallback(MetaBlockContent metaBlockContent)
        {
            if (MetaBlockParsed != null)
            {
                MetaBlockParsed(this, metaBlockContent);
            }
        }

        private void ParseHexRecordCallback(IntelHexRecord[] hexRecords)
        {
            if (HexRecordParsed != null)
            {
                HexRecordParsed(this, hexRecords);
            }
        } 
        #endregion
    }
}
