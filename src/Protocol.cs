/*
 * Distinguishes three upgrade image kinds: AppCode, AppCodeByBootCode and BootCode.
 */
namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol{
	using Net.Core.Data;
	
	
public enum UpgradeImageType{
		AppCode = 0,
		
		AppCodeByBootCode = 1,
		
		BootCode = 2,
	}
}
