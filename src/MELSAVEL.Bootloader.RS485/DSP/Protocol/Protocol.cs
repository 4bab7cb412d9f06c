/*
 * Distinguishes a device check command from an upgrade command.
 */
namespace MELSAVEL.Bootloader.RS485.DSP.Protocol{
	using Net.Core.Data;
	
	
	public enum CommandType{
		Check = 0,
		
		Upgrade = 1,
	}
}
