namespace MELSAVEL.Bootloader.RS485{
	using Net.Core.Communication.Serial.Sync;
	using Net.Core.Data.IntelHexFormat;
}
