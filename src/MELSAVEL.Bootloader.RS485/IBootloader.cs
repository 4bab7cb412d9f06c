/*
 * Contract for a bootloader that runs over a synchronous serial port. Callers assign the port,
 * check a device or its application code, parse a HEX file into memory and upload it, and each
 * call takes the DeviceInformation it concerns. Progress, messages, parsed records and outcomes
 * come back through events, where ProcedureType names the operation and BootloadResult gives its
 * result.
 */
namespace MELSAVEL.Bootloader.RS485
{
    using Net.Core.Communication.Serial.Sync;

    public delegate void HexParsedEventHandler(object sender, string[] records);

    public interface IBootloader
    {
        /// <summary>
        /// ISyncCommunicationPlus adds byte-level reads and a Send with no reply buffer to the
        /// blocking send-and-receive calls.
        /// </summary>
        bool AssignComPort(ISyncCommunicationPlus comPort);
        bool CheckDevice(DeviceInformation device);
        void Abort();
        bool CheckAppCode(DeviceInformation device);
        bool Upload(DeviceInformation device);
        void ParseHexToMemory(DeviceInformation device, string filePath);

        string Name { get; }
        bool IsProcedureRunning { get; }
        bool IsCanAgent { get; set; }

        event HexParsedEventHandler HexParsed;
        event MessageShownEventHandler MessageShown;
        event ProcedureCompletedEventHandler ProcedureCompleted;
        event ProcedureProgressChangedEventHandler ProcedureProgressChanged;
        event UploadInformationChangedEventHandler UploadInformationChanged;
    }

    public delegate void MessageShownEventHandler(object sender, string message);

    public enum ProcedureType
    {
        CheckCommunication,
        CheckDevice,
        HexToMemory,
        UploadCheckDevice,
        Upload
    }

    public delegate void ProcedureCompletedEventHandler(object sender, ProcedureType procType, BootloadResult result);

    public delegate void ProcedureProgressChangedEventHandler(object sender, ProcedureType procType, int progressPercentage);

    public delegate void UploadInformationChangedEventHandler(object sender, long current, long total);

    /// <summary>
    /// Values group by stage in tens, and the hexadecimal members continue the decimal ones:
    /// 0x15–0x1B are 21–27, following ImageFileReady = 20, and 0x29 is 41, following Uploaded = 40.
    /// </summary>
    public enum BootloadResult
    {
        SerialPortReady = 0,
        SerialPortNotReady = 1,
        DetectNothing = 10,
        DetectFailed = 11,
        DetectDevice = 12,
        ImageFileReady = 20,
        ImageFileNotAppCode = 0x15,
        ImageFileNotExist = 0x16,
        ImageFileNotMatch = 0x17,
        MemoryAllocationReady = 0x18,
        MemoryAllocationFailed = 0x19,
        FlashErased = 0x1a,
        EraseFlashFailed = 0x1b,
        Uploaded = 40,
        UploadFailed = 0x29,
        HasOthersProcessRunning = 50
    }
}
