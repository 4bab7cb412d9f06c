/*
 * Enumerations classifying Intel HEX parser failures and naming the record types a HEX line
 * carries, with the same values as the same-named enums in Net.Core.Data.IntelHexFormat.
 */
namespace MELSAVEL.Bootloader.RS485.DSP.IntelHex{
	using Net.Core.Data.IntelHexFormat;
	
	
public enum IntelHexParserExceptionKind{
		INVALID_LINE = 0,
		
		MISSING_START_CODE = 1,
		
		UNSUPPORTED_RECORD_TYPE = 2,
		
		INVALID_CHECKSUM = 3,
		
		UNKNOWN = 4,
	}
	
public enum IntelHexRecordType : byte{
		
		DataRecord = 0x00,
		
		EndOfFileRecord = 0x01,
		
		ExtendedSegmentAddressRecord = 0x02,
		
		StartSegmentAddressRecord = 0x03,
		
		ExtendedLinearAddressRecord = 0x04,
		
		StartLinearAddressRecord = 0x05,
	}
}
