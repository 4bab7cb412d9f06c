namespace MELSAVEL.Bootloader.RS485.PIC32_2{
	using Net.Core.Communication.Serial.Sync;
	using MELSAVEL.Bootloader.RS485.PIC32_2.Protocol;
	
	
internal enum UpgradeBlockResult : byte{
		Undefine = 0,
		
		NoResponse = 1,
		
		Fail = 0x45,
		
		InvalidAddress = 0x49,
		
		Success = 0x4B,
	}
	
public delegate void UpgradeProgressChangedEventHandler(object sender, UpgradeProgressType progressType, int percentage);
	
public enum UpgradeProgressType{
		EraseFlash = 0,
		
		Upgrade = 1,
		
		CopyFlash = 2,
	}
	
public delegate void UpgradeStatusChangedEventHandler(object sender, UpgradeStatusType statusType);
	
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
