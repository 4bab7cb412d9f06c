/*
 * Lists the steps a bootloader procedure script can be in, from reading product and version
 * identity through password checks, bank handling and data loading to waiting for power restore.
 */
namespace MELSAVEL.Bootloader.RS485.DSP.Procedure{
	using Net.Core.Data;
	using Net.Core.Data.IntelHexFormat;
	using MELSAVEL.Bootloader.RS485.DSP.Protocol;
	
	
public enum ScriptType{
		Idle = 0,
		
		ProductID = 1,
		
		SerialNumber = 2,
		
		ModelName = 3,
		
		HwVer = 4,
		
		SwVer = 5,
		
		CheckPassword1 = 6,
		
		CheckPassword2 = 7,
		
		AsignCanAgent = 8,
		
		CanAgentSummary = 9,
		
		DataLoading = 10,
		
		SelectBank = 11,
		
		CloseBank = 12,
		
		UpgradeDone = 13,
		
		Investigate = 14,
		
		WaitPowerRestore = 15,
	}
}
