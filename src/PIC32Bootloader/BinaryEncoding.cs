using System;

namespace NationalInstruments.VisaNS
{
	/// <summary>
	/// Specifies the type of binary data encoding to use when reading and writing binary data.
	/// </summary>
	[Serializable]
	public class BinaryEncoding : EnumObject
	{
		private string _sByteFormat;
		private string _byteFormat;
		private string _int16Format;
		private string _uInt16Format;
		private string _int32Format;
		private string _uInt32Format;
		private string _singleFormat;
		private string _doubleFormat;

		private string _sByteScan;
		private string _byteScan;
		private string _int16Scan;
		private string _uInt16Scan;
		private string _int32Scan;
		private string _uInt32Scan;
		private string _singleScan;
		private string _doubleScan;

		private string _name;

		/// <summary>
		/// Create the "Definite Length Block Data" format data encoding.
		/// </summary>
		private static BinaryEncoding CreateDefiniteLengthEncoding()
		{
			BinaryEncoding definiteLength = new BinaryEncoding();
			// '*' modifier on format codes to request auto endianness handling

			// '*b' appends the definite length block.
			definiteLength._byteFormat = "%*b";
			definiteLength._sByteFormat = "%*b";
			definiteLength._int16Format = "%*hb";
			definiteLength._uInt16Format = "%*hb";
			definiteLength._int32Format = "%*lb";
			definiteLength._uInt32Format = "%*lb";
			definiteLength._singleFormat = "%*zb";
			definiteLength._doubleFormat = "%*Zb";

			// '#b' signals engine to expect the definite length block
			definiteLength._byteScan = "%#b";
			definiteLength._sByteScan = "%#b";
			definiteLength._int16Scan = "%#hb";
			definiteLength._uInt16Scan = "%#hb";
			definiteLength._int32Scan = "%#lb";
			definiteLength._uInt32Scan = "%#lb";
			definiteLength._singleScan = "%#zb";
			definiteLength._doubleScan = "%#Zb";

			definiteLength._name = "DefiniteLengthBlockData";

			return definiteLength;
		}

		/// <summary>
		/// Create the "Indefinite Length Block Data" data encoding.
		/// </summary>
		private static BinaryEncoding CreateIndefiniteLengthEncoding()
		{
			BinaryEncoding indefiniteLength = new BinaryEncoding();
			// '*' modifier on format codes to request auto endianness handling

			// '*B' appends the indefinite length format
			indefiniteLength._byteFormat = "%*B";
			indefiniteLength._sByteFormat = "%*B";
			indefiniteLength._int16Format = "%*hB";
			indefiniteLength._uInt16Format = "%*hB";
			indefiniteLength._int32Format = "%*lB";
			indefiniteLength._uInt32Format = "%*lB";
			indefiniteLength._singleFormat = "%*zB";
			indefiniteLength._doubleFormat = "%*ZB";

			// '#b' signals engine to expect the definite length block
			indefiniteLength._byteScan = "%#b";
			indefiniteLength._sByteScan = "%#b";
			indefiniteLength._int16Scan = "%#hb";
			indefiniteLength._uInt16Scan = "%#hb";
			indefiniteLength._int32Scan = "%#lb";
			indefiniteLength._uInt32Scan = "%#lb";
			indefiniteLength._singleScan = "%#zb";
			indefiniteLength._doubleScan = "%#Zb";

			indefiniteLength._name = "IndefiniteLengthBlockData";

			return indefiniteLength;
		}

		/// <summary>
		/// Create the "Raw Big Endian" data encoding.
		/// </summary>
		private static BinaryEncoding CreateRawBigEndianEncoding()
		{
			BinaryEncoding rawBigEndian = new BinaryEncoding();

			// Read the block as Big Endian, the '*' is needed to indicate that auto endianness
			// should be used for Intel-based systems
			rawBigEndian._byteFormat = "%*y";
			rawBigEndian._sByteFormat = "%*y";
			rawBigEndian._int16Format = "%*hy";
			rawBigEndian._uInt16Format = "%*hy";
			rawBigEndian._int32Format = "%*ly";
			rawBigEndian._uInt32Format = "%*ly";
			rawBigEndian._singleFormat = "%*zy";
			rawBigEndian._doubleFormat = "%*Zy";

			// '#y' signals engine to expect the raw block
			rawBigEndian._byteScan = "%#y";
			rawBigEndian._sByteScan = "%#y";
			rawBigEndian._int16Scan = "%#hy";
			rawBigEndian._uInt16Scan = "%#hy";
			rawBigEndian._int32Scan = "%#ly";
			rawBigEndian._uInt32Scan = "%#ly";
			rawBigEndian._singleScan = "%#zy";
			rawBigEndian._doubleScan = "%#Zy";

			rawBigEndian._name = "RawBigEndian";

			return rawBigEndian;
		}

		/// <summary>
		/// Create the "Raw Little Endian" data encoding.
		/// </summary>
		private static BinaryEncoding CreateRawLittleEndianEncoding()
		{
			BinaryEncoding rawLittleEndian = new BinaryEncoding();

			// Read the block as Little Endian, the '*' is needed to indicate that auto endianness
			// should be used for Intel-based systems. The '!' is needed to suppress the
			// defaulting to Big Endian for non-Intel-based systems.
			rawLittleEndian._byteFormat = "%*!oly";
			rawLittleEndian._sByteFormat = "%*!oly";
			rawLittleEndian._int16Format = "%*!olhy";
			rawLittleEndian._uInt16Format = "%*!olhy";
			rawLittleEndian._int32Format = "%*!olly";
			rawLittleEndian._uInt32Format = "%*!olly";
			rawLittleEndian._singleFormat = "%*!olzy";
			rawLittleEndian._doubleFormat = "%*!olZy";

			// '#y' signals engine to expect the raw block
			rawLittleEndian._byteScan = "%#!oly";
			rawLittleEndian._sByteScan = "%#!oly";
			rawLittleEndian._int16Scan = "%#!olhy";
			rawLittleEndian._uInt16Scan = "%#!olhy";
			rawLittleEndian._int32Scan = "%#!olly";
			rawLittleEndian._uInt32Scan = "%#!olly";
			rawLittleEndian._singleScan = "%#!olzy";
			rawLittleEndian._doubleScan = "%#!olZy";

			rawLittleEndian._name = "RawLittleEndian";

			return rawLittleEndian;
		}

		private BinaryEncoding()
		{
		}

		internal string SByteFormatString
		{
			get { return _sByteFormat; }
		}

		internal string ByteFormatString
		{
			get { return _byteFormat; }
		}

		internal string Int16FormatString
		{
			get { return _int16Format; }
		}

		internal string UInt16FormatString
		{
			get { return _uInt16Format; }
		}

		internal string Int32FormatString
		{
			get { return _int32Format; }
		}

		internal string UInt32FormatString
		{
			get { return _uInt32Format; }
		}

		internal string SingleFormatString
		{
			get { return _singleFormat; }
		}

		internal string DoubleFormatString
		{
			get { return _doubleFormat; }
		}

		internal string SByteScanString
		{
			get { return _sByteScan; }
		}

		internal string ByteScanString
		{
			get { return _byteScan; }
		}

		internal string Int16ScanString
		{
			get { return _int16Scan; }
		}

		internal string UInt16ScanString
		{
			get { return _uInt16Scan; }
		}

		internal string Int32ScanString
		{
			get { return _int32Scan; }
		}

		internal string UInt32ScanString
		{
			get { return _uInt32Scan; }
		}

		internal string SingleScanString
		{
			get { return _singleScan; }
		}

		internal string DoubleScanString
		{
			get { return _doubleScan; }
		}

		/// <summary>
		/// Gets the binary format using a definite length block prefix.
		/// </summary>
		public static BinaryEncoding DefiniteLengthBlockData
		{
			get { return _definiteLength; }
		}

		/// <summary>
		/// Gets the binary format using an indefinite length block prefix.
		/// </summary>
		public static BinaryEncoding IndefiniteLengthBlockData
		{
			get { return _indefiniteLength; }
		}

		/// <summary>
		/// Gets the raw binary format in big endian encoding.
		/// </summary>
		public static BinaryEncoding RawBigEndian
		{
			get { return _rawBigEndian; }
		}

		/// <summary>
		/// Gets the raw binary format in little endian encoding.
		/// </summary>
		public static BinaryEncoding RawLittleEndian
		{
			get { return _rawLittleEndian; }
		}

		private static readonly BinaryEncoding _definiteLength =
			CreateDefiniteLengthEncoding();

		private static readonly BinaryEncoding _indefiniteLength =
			CreateIndefiniteLengthEncoding();

		private static readonly BinaryEncoding _rawBigEndian =
			CreateRawBigEndianEncoding();

		private static readonly BinaryEncoding _rawLittleEndian =
			CreateRawLittleEndianEncoding();

		/// <summary>
		/// Gets the name of this item as represented in the .NET Framework enumeration.
		/// </summary>
		public override string Name
		{
			get
			{
				return _name;
			}
		}

		/// <summary>
		/// Gets the underlying data type of the enumeration value.
		/// </summary>
		public override Type UnderlyingType
		{
			get { return typeof(NationalInstruments.VisaNS.BinaryEncoding); }
		}
	}
}
