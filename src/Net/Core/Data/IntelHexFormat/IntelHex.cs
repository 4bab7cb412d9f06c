/*
 * Classifies Intel HEX parse failures and names the six record types, each equal to the
 * record-type byte of a HEX line.
 */
namespace Net.Core.Data.IntelHexFormat
{
    public enum IntelHexParserExceptionKind
    {
        INVALID_LINE = 0,
        MISSING_START_CODE = 1,
        UNSUPPORTED_RECORD_TYPE = 2,
        INVALID_CHECKSUM = 3,
        UNKNOWN = 4
    }

    public enum IntelHexRecordType : byte
    {
        DataRecord = 0,
        EndOfFileRecord = 1,
        ExtendedSegmentAddressRecord = 2,
        StartSegmentAddressRecord = 3,
        ExtendedLinearAddressRecord = 4,
        StartLinearAddressRecord = 5
    }
}
