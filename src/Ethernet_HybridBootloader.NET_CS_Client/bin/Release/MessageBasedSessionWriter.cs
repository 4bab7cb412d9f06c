using System;
using System.Globalization;
using System.Text;
using System.Runtime.InteropServices;

using NationalInstruments.Restricted;
using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Provides methods for writing to a message-based session.
    /// </summary>
    public class MessageBasedSessionWriter : MarshalByRefObject
    {
        private static readonly string VisaNewLine = "\n";
        private static readonly byte[] VisaNewLineBytes = Encoding.ASCII.GetBytes(VisaNewLine);
        /// <summary>
        /// One provider is shared by every write. Number ToString calls pick up its
        /// NumberFormatInfo, and String.Format also routes each argument through the
        /// ICustomFormatter below.
        /// </summary>
        private static readonly IFormatProvider VisaFormatinfo = new VisaCustomFormatter();

        // support class for the Visa custom formatter
        private class VisaCustomFormatter : ICustomFormatter, IFormatProvider
        {
            /// <summary>
            /// Format letters are compared after upper-casing and must be the whole format string.
            /// Output carries a prefix: 255 gives "#HFF", "#Q377" or "#B11111111".
            /// </summary>
            private static readonly string HexFormat = "H";
            private static readonly string BinFormat = "B";
            private static readonly string OctFormat = "Q";

            /// <summary>
            /// Non-finite values print as these symbols. For example, double.NegativeInfinity
            /// formatted with "R" through this provider gives "NINF".
            /// </summary>
            private const string NaNString = "NAN";
            private const string PositiveInfinityString = "INF";
            private const string NegativeInfinityString = "NINF";

            // format strings for various number formats
            private static readonly string HexFormatSpecifier = "#H{0}";
            private static readonly string BinFormatSpecifier = "#B{0}";
            private static readonly string OctFormatSpecifier = "#Q{0}";

            // need custom number format info for NaN and infinity strings
            private NumberFormatInfo _numberFormatInfo;

            private String _elementDelimiter = ",";

            #region VisaCustomFormatter Construction
            public VisaCustomFormatter()
            {
                // The invariant culture's NumberFormatInfo is read-only, so setting the symbols
                // without cloning first would throw.
                _numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                _numberFormatInfo.NaNSymbol = NaNString;
                _numberFormatInfo.PositiveInfinitySymbol = PositiveInfinityString;
                _numberFormatInfo.NegativeInfinitySymbol = NegativeInfinityString;
            }
            #endregion

            #region VisaCustomFormatter - IFormatProvider
            /// <summary>
            /// Number types ask for NumberFormatInfo and receive the NAN/INF symbols. String.Format
            /// asks for ICustomFormatter and receives this instance. Every other request falls back
            /// to the invariant culture.
            /// </summary>
            object IFormatProvider.GetFormat(Type formatType)
            {
                if (formatType == typeof(NumberFormatInfo))
                    return _numberFormatInfo;
                if (formatType == typeof(ICustomFormatter))
                    return this;
                return CultureInfo.InvariantCulture.GetFormat(formatType);
            }
            #endregion

            #region VisaCustomFormatter - ICustomFormatter
            string ICustomFormatter.Format(string format, object arg, IFormatProvider formatProvider)
            {
                // String.Format passes a null format for an item such as "{0}". The empty string
                // then selects default formatting further down.
                format = format ?? String.Empty;
                Type argType = arg.GetType();
                if (argType == typeof(Byte))
                    return FormatByte(format, (byte)arg, formatProvider);
                // Only H, Q and B reinterpret the signed bits. For example, -1 with "H" gives
                // "#HFF", while -1 with "D" keeps its sign and gives "-1".
                if (argType == typeof(SByte))
                {
                    sbyte value = (sbyte)arg;
                    if (!IsCustomFormat(format))
                        return FormatDefault(format.ToUpper(CultureInfo.InvariantCulture), value, formatProvider);
                    return FormatByte(format, (byte)value, formatProvider);
                }
                if (argType == typeof(Int16))
                    return FormatInt16(format, (short)arg, formatProvider);
                if (argType == typeof(UInt16))
                {
                    // With "H", 65535 is cast to -1 as a short and prints as "#HFFFF".
                    ushort value = (ushort)arg;
                    if (!IsCustomFormat(format))
                        return FormatDefault(format.ToUpper(CultureInfo.InvariantCulture), value, formatProvider);
                    return FormatInt16(format, (short)value, formatProvider);
                }
                if (argType == typeof(Int32))
                    return FormatInt32(format, (int)arg, formatProvider);
                if (argType == typeof(UInt32))
                {
                    // With "H", 0xFFFFFFFF is cast to -1 as an int, which Convert.ToString renders
                    // as "ffffffff" and then upper-cases to "#HFFFFFFFF".
                    uint value = (uint)arg;
                    if (!IsCustomFormat(format))
                        return FormatDefault(format.ToUpper(CultureInfo.InvariantCulture), value, formatProvider);
                    return FormatInt32(format, (int)value, formatProvider);
                }
                // Only these eight array types are expanded element by element; any other array
                // falls through to FormatDefault.
                if (argType == typeof(Byte[]) ||
                    argType == typeof(SByte[]) ||
                    argType == typeof(Int16[]) ||
                    argType == typeof(UInt16[]) ||
                    argType == typeof(Int32[]) ||
                    argType == typeof(UInt32[]) ||
                    argType == typeof(Single[]) ||
                    argType == typeof(Double[]))
                    return FormatNumericArray(format, (Array)arg, formatProvider);
                return FormatDefault(format, arg, formatProvider);
            }

            private static bool IsCustomFormat(string format)
            {
                // Matches "H" or "h", but not "H4".
                string upper = format.ToUpper(CultureInfo.InvariantCulture);
                return upper.Equals(HexFormat) || upper.Equals(OctFormat) || upper.Equals(BinFormat);
            }

            private string FormatByte(string format, byte value, IFormatProvider formatProvider)
            {
                format = format.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                if (format.Equals(HexFormat))
                {
                    // Convert.ToString with base 16 yields lowercase digits, hence the
                    // upper-casing; octal and binary digits need none. For example, 10 gives
                    // "#HA".
                    string str = Convert.ToString(value, 16).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    return String.Format(HexFormatSpecifier, str);
                }
                if (format.Equals(OctFormat))
                    return String.Format(OctFormatSpecifier, Convert.ToString(value, 8));
                if (format.Equals(BinFormat))
                    return String.Format(BinFormatSpecifier, Convert.ToString(value, 2));
                return FormatDefault(format, value, formatProvider);
            }

            private string FormatInt16(string format, Int16 value, IFormatProvider formatProvider)
            {
                format = format.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                if (format.Equals(HexFormat))
                {
                    // A negative short prints its 16-bit two's-complement pattern, so -2 gives
                    // "#HFFFE".
                    string str = Convert.ToString(value, 16).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    return String.Format(HexFormatSpecifier, str);
                }
                if (format.Equals(OctFormat))
                    return String.Format(OctFormatSpecifier, Convert.ToString(value, 8));
                if (format.Equals(BinFormat))
                    return String.Format(BinFormatSpecifier, Convert.ToString(value, 2));
                return FormatDefault(format, value, formatProvider);
            }

            private string FormatInt32(string format, Int32 value, IFormatProvider formatProvider)
            {
                format = format.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                if (format.Equals(HexFormat))
                {
                    string str = Convert.ToString(value, 16).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    return String.Format(HexFormatSpecifier, str);
                }
                if (format.Equals(OctFormat))
                    return String.Format(OctFormatSpecifier, Convert.ToString(value, 8));
                if (format.Equals(BinFormat))
                    return String.Format(BinFormatSpecifier, Convert.ToString(value, 2));
                return FormatDefault(format, value, formatProvider);
            }

            /// <summary>
            /// Every element uses the same format, and the delimiter precedes every element except
            /// the first. For example, {10, 255} with "H" gives "#HA,#HFF", and an empty array
            /// gives an empty string.
            /// </summary>
            private string FormatNumericArray(string format, Array arg, IFormatProvider formatProvider)
            {
                StringBuilder builder = new StringBuilder();
                bool firstElement = false;
                foreach (IFormattable item in arg)
                {
                    if (firstElement == true)
                        builder.Append(_elementDelimiter);
                    builder.Append(((ICustomFormatter)this).Format(format, item, formatProvider));
                    firstElement = true;
                }
                return builder.ToString();
            }

            /// <summary>
            /// An IFormattable value gets the format and this provider, so float and double
            /// elements also print as NAN or INF. Any other object uses plain ToString.
            /// </summary>
            private string FormatDefault(string format, object arg, IFormatProvider formatProvider)
            {
                IFormattable formattable = arg as IFormattable;
                if (formattable != null)
                    return formattable.ToString(format, formatProvider);
                if (arg != null)
                    return arg.ToString();
                return null;
            }
            #endregion
        }

        private const byte VisaNewLineByte = (byte)'\n';
        private IBufferedWriter _bufIo;
        private BinaryEncoding _binaryEncoding;

        /// <summary>
        /// Initializes an instance of this class for the specified message-based instrument session.
        /// </summary>
        /// <param name="session">A message-based instrument session.</param>
        public MessageBasedSessionWriter(IMessageBasedSession session)
        {
            if (session == null) throw ExceptionBuilderBase.ArgumentNull("session");

            // The session must expose IBufferedWriter through GetService; a session without
            // formatted I/O support is rejected here rather than on the first write.
            _bufIo = session.GetService(typeof(IBufferedWriter)) as IBufferedWriter;
            if (_bufIo == null)
                throw ExceptionBuilder.FormattedIoNotSupported("session");

            // Definite-length block data matches the reader's default, so binary data written and
            // read back uses the same framing unless either side changes it.
            _binaryEncoding = BinaryEncoding.DefiniteLengthBlockData;
        }

        /// <summary>
        /// Gets or sets the binary encoding.
        /// </summary>
        public BinaryEncoding BinaryEncoding
        {
            get
            {
                return _binaryEncoding;
            }
            set
            {
                // Any non-null encoding is accepted here, including the indefinite-length format
                // that the reader refuses.
                if (value == null)
                    throw ExceptionBuilderBase.ArgumentNull("value");
                _binaryEncoding = value;
            }
        }

        #region Write
        #region Write - Scalar
        /// <summary>
        /// Writes a scalar character to the instrument session.
        /// </summary>
        /// <param name="value">A scalar character to write to the instrument.</param>
        public void Write(char value)
        {
            // One byte per character; any character above U+007F is sent as '?'.
            byte[] bytes = Encoding.ASCII.GetBytes(new char[] { value });
            _bufIo.Write(bytes);
        }

        /// <summary>
        /// Writes a character string to the instrument session.  No end-of-line terminator is appended.
        /// </summary>
        /// <param name="value">The character string to write to the instrument.</param>
        public void Write(string value)
        {
            if (value == null)
                throw ExceptionBuilderBase.ArgumentNull("value");
            _bufIo.Write(Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// Writes the text representation of a Boolean value to the instrument session.
        /// </summary>
        /// <param name="value">A Boolean value to write to the instrument.</param>
        public void Write(bool value)
        {
            // Boolean ignores the provider, so this writes "True" or "False".
            _bufIo.Write(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar 1-byte unsigned integer to the instrument session.
        /// </summary>
        /// <param name="value">A scalar 1-byte unsigned integer to write to the instrument.</param>
        public void Write(byte value)
        {
            // Integer ToString(provider) consults only NumberFormatInfo. The H, Q and B radix
            // forms are reached only through the format-string overloads.
            _bufIo.Write(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar 1-byte signed integer to the instrument session.
        /// </summary>
        /// <param name="value">A scalar 1-byte signed integer to write to the instrument.</param>
        [CLSCompliant(false)]
        public void Write(sbyte value)
        {
            _bufIo.Write(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar 2-byte signed integer to the instrument session.
        /// </summary>
        /// <param name="value">A scalar 2-byte signed integer to write to the instrument.</param>
        public void Write(short value)
        {
            _bufIo.Write(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar 2-byte unsigned integer to the instrument session.
        /// </summary>
        /// <param name="value">A scalar 2-byte unsigned integer to write to the instrument.</param>
        [CLSCompliant(false)]
        public void Write(ushort value)
        {
            _bufIo.Write(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar 4-byte signed integer to the instrument session.
        /// </summary>
        /// <param name="value">A scalar 4-byte signed integer to write to the instrument.</param>
        public void Write(int value)
        {
            _bufIo.Write(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar 4-byte unsigned integer to the instrument session.
        /// </summary>
        /// <param name="value">A scalar 4-byte unsigned integer to write to the instrument.</param>
        [CLSCompliant(false)]
        public void Write(uint value)
        {
            _bufIo.Write(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar single-precision float-point number to the instrument session.
        /// </summary>
        /// <param name="value">A scalar single-precision float-point number to write to the instrument.</param>
        public void Write(float value)
        {
            // "R" round-trips, so the instrument can parse back the same float. For example, 0.1f
            // writes "0.1" and NaN writes "NAN".
            _bufIo.Write(value.ToString("R", VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar double-precision float-point number to the instrument session.
        /// </summary>
        /// <param name="value">A scalar double-precision float-point number to write to the instrument.</param>
        public void Write(double value)
        {
            _bufIo.Write(value.ToString("R", VisaFormatinfo));
        }
        #endregion

        #region Write - Complex Data
        /// <summary>
        /// Writes the object to the instrument session.
        /// </summary>
        /// <param name="value">The value to write.</param>
        public void Write(object value)
        {
            // A null value writes nothing and raises no error, unlike Write(string).
            if (value == null) return;
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                // Only the number symbols apply here, not the custom formatter. Doubles get NAN or
                // INF, but an array is not IFormattable and goes through ToString.
                string textToWrite = formattable.ToString(null, VisaFormatinfo);
                _bufIo.Write(textToWrite);
            }
            else
                _bufIo.Write(value.ToString());
        }

        /// <summary>
        /// Writes the specified array of characters to the instrument session.
        /// </summary>
        /// <param name="buffer">The character array to write.</param>
        public void Write(char[] buffer)
        {
            TestArray(buffer);
            byte[] byteValues = Encoding.ASCII.GetBytes(buffer);
            _bufIo.Write(byteValues);
        }

        /// <summary>
        /// Writes the specified array of characters to the instrument session.
        /// </summary>
        /// <param name="buffer">The character array to write from.</param>
        /// <param name="index">
        /// The starting index of the subset of <paramref name="buffer"/> to write.
        /// </param>
        /// <param name="count">
        /// The number of characters from <paramref name="buffer"/> to write.
        /// </param>
        public void Write(char[] buffer, int index, int count)
        {
            TestArray(buffer, index, count);
            _bufIo.Write(Encoding.ASCII.GetBytes(buffer, index, count));
        }

        /// <summary>
        /// Writes a string to the text stream using ASCII encoding, using the same semantics as String.Format().
        /// </summary>
        /// <param name="format">A combination of fixed text and format items used to format the data.</param>
        /// <param name="arg0">An object to format when the formatting is started.</param>
        public void Write(string format, object arg0)
        {
            if (format == null)
                throw ExceptionBuilderBase.ArgumentNull("format");
            // String.Format passes every argument through the custom formatter first. That makes
            // "{0:H}" and comma-joined numeric arrays work here; for example, Write("{0:H}", 255)
            // writes "#HFF".
            _bufIo.Write(String.Format(VisaFormatinfo, format, arg0));
        }

        /// <summary>
        /// Writes a string to the text stream using ASCII encoding, using the same semantics as String.Format().
        /// </summary>
        /// <param name="format">A combination of fixed text and format items used to format the data.</param>
        /// <param name="arg0">An object to format when the formatting is started.</param>
        /// <param name="arg1">An object to format after arg0 is formatted.</param>
        public void Write(string format, object arg0, object arg1)
        {
            if (format == null)
                throw ExceptionBuilderBase.ArgumentNull("format");
            _bufIo.Write(String.Format(VisaFormatinfo, format, arg0, arg1));
        }

        /// <summary>
        /// Writes a string to the text stream using ASCII encoding, using the same semantics as String.Format().
        /// </summary>
        /// <param name="format">A combination of fixed text and format items used to format the data.</param>
        /// <param name="arg0">An object to format when the formatting is started.</param>
        /// <param name="arg1">An object to format after arg0 is formatted.</param>
        /// <param name="arg2">An object to format after arg1 is formatted.</param>
        public void Write(string format, object arg0, object arg1, object arg2)
        {
            if (format == null)
                throw ExceptionBuilderBase.ArgumentNull("format");
            _bufIo.Write(String.Format(VisaFormatinfo, format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Writes a string to the text stream using ASCII encoding, using the same semantics as String.Format().
        /// </summary>
        /// <param name="format">A combination of fixed text and format items used to format the data.</param>
        /// <param name="arg">the objects used to format the data.</param>
        public void Write(string format, params object[] arg)
        {
            if (format == null)
                throw ExceptionBuilderBase.ArgumentNull("format");
            _bufIo.Write(String.Format(VisaFormatinfo, format, arg));
        }
        #endregion
        #endregion

        #region WriteLine
        #region WriteLine - Scalar
        /// <summary>
        /// Writes an end-of-line terminator to the instrument session.
        /// </summary>
        public void WriteLine()
        {
            _bufIo.WriteLine();
        }

        /// <overloads>
        /// Writes a scalar character or character string to the instrument session and
        /// then appends an end-of-line terminator.
        /// </overloads>
        /// <summary>
        /// Writes a scalar character to the instrument session.
        /// </summary>
        /// <param name="value">A scalar character to write to the instrument.</param>
        public void WriteLine(char value)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(new char[] { value });
            _bufIo.WriteLine(bytes);
        }

        /// <summary>
        /// Writes a character string to the instrument session.
        /// </summary>
        /// <param name="value">The character string to write to the instrument.</param>
        /// <exception cref="System.ArgumentNullException">
        /// This exception is thrown when the <paramref name="value"/> is null.
        /// </exception>
        public void WriteLine(string value)
        {
            if (value == null)
                throw ExceptionBuilderBase.ArgumentNull("value");
            _bufIo.WriteLine(value);
        }

        /// <summary>
        /// Writes the text representation of a Boolean value to the instrument session.
        /// </summary>
        /// <param name="value">A Boolean value to write to the instrument.</param>
        public void WriteLine(bool value)
        {
            _bufIo.WriteLine(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar 1-byte unsigned integer to the instrument session.
        /// </summary>
        /// <param name="value">A scalar 1-byte unsigned integer to write to the instrument.</param>
        public void WriteLine(byte value)
        {
            _bufIo.WriteLine(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar 1-byte signed integer to the instrument session.
        /// </summary>
        /// <param name="value">A scalar 1-byte signed integer to write to the instrument.</param>
        [CLSCompliant(false)]
        public void WriteLine(sbyte value)
        {
            _bufIo.WriteLine(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar 2-byte signed integer to the instrument session.
        /// </summary>
        /// <param name="value">A scalar 2-byte signed integer to write to the instrument.</param>
        public void WriteLine(short value)
        {
            _bufIo.WriteLine(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar 2-byte unsigned integer to the instrument session.
        /// </summary>
        /// <param name="value">A scalar 2-byte unsigned integer to write to the instrument.</param>
        [CLSCompliant(false)]
        public void WriteLine(ushort value)
        {
            _bufIo.WriteLine(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar 4-byte signed integer to the instrument session.
        /// </summary>
        /// <param name="value">A scalar 4-byte signed integer to write to the instrument.</param>
        public void WriteLine(int value)
        {
            _bufIo.WriteLine(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar 4-byte unsigned integer to the instrument session.
        /// </summary>
        /// <param name="value">A scalar 4-byte unsigned integer to write to the instrument.</param>
        [CLSCompliant(false)]
        public void WriteLine(uint value)
        {
            _bufIo.WriteLine(value.ToString(VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar single-precision float-point number to the instrument session.
        /// </summary>
        /// <param name="value">A scalar single-precision float-point number to write to the instrument.</param>
        public void WriteLine(float value)
        {
            _bufIo.WriteLine(value.ToString("R", VisaFormatinfo));
        }

        /// <summary>
        /// Writes the text representation of a scalar double-precision float-point number to the instrument session.
        /// </summary>
        /// <param name="value">A scalar double-precision float-point number to write to the instrument.</param>
        public void WriteLine(double value)
        {
            _bufIo.WriteLine(value.ToString("R", VisaFormatinfo));
        }
        #endregion

        #region WriteLine - Complex Data
        /// <summary>
        /// Writes the object to the instrument session followed by an end-of-line terminator.
        /// </summary>
        /// <param name="value">The value to write.</param>
        public void WriteLine(object value)
        {
            // A null value writes nothing, not even the end-of-line terminator.
            if (value == null) return;
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                string textToWrite = formattable.ToString(null, VisaFormatinfo);
                _bufIo.WriteLine(textToWrite);
            }
            else
                _bufIo.WriteLine(value.ToString());
        }

        /// <summary>
        /// Writes the specified array of characters to the instrument session, followed by
        /// an end-of-line terminator.
        /// </summary>
        /// <param name="buffer">The character array to write.</param>
        public void WriteLine(char[] buffer)
        {
            TestArray(buffer);
            byte[] byteValues = Encoding.ASCII.GetBytes(buffer);
            _bufIo.WriteLine(byteValues);
        }

        /// <summary>
        /// Writes the specified array of characters to the instrument session, followed by
        /// an end-of-line terminator.
        /// </summary>
        /// <param name="buffer">The character array to write from.</param>
        /// <param name="index">
        /// The starting index of the subset of <paramref name="buffer"/> to write.
        /// </param>
        /// <param name="count">
        /// The number of characters from <paramref name="buffer"/> to write.
        /// </param>
        public void WriteLine(char[] buffer, int index, int count)
        {
            TestArray(buffer, index, count);
            _bufIo.WriteLine(Encoding.ASCII.GetBytes(buffer, index, count));
        }

        /// <summary>
        /// Writes a string to the text stream using ASCII encoding, using the same semantics as String.Format().
        /// </summary>
        /// <param name="format">A combination of fixed text and format items used to format the data.</param>
        /// <param name="arg0">An object to format when the formatting is started.</param>
        public void WriteLine(string format, object arg0)
        {
            if (format == null)
                throw ExceptionBuilderBase.ArgumentNull("format");
            _bufIo.WriteLine(String.Format(VisaFormatinfo, format, arg0));
        }

        /// <summary>
        /// Writes a string to the text stream using ASCII encoding, using the same semantics as String.Format().
        /// </summary>
        /// <param name="format">A combination of fixed text and format items used to format the data.</param>
        /// <param name="arg0">An object to format when the formatting is started.</param>
        /// <param name="arg1">An object to format after arg0 is formatted.</param>
        public void WriteLine(string format, object arg0, object arg1)
        {
            if (format == null)
                throw ExceptionBuilderBase.ArgumentNull("format");
            _bufIo.WriteLine(String.Format(VisaFormatinfo, format, arg0, arg1));
        }

        /// <summary>
        /// Writes a string to the text stream using ASCII encoding, using the same semantics as String.Format().
        /// </summary>
        /// <param name="format">A combination of fixed text and format items used to format the data.</param>
        /// <param name="arg0">An object to format when the formatting is started.</param>
        /// <param name="arg1">An object to format after arg0 is formatted.</param>
        /// <param name="arg2">An object to format after arg1 is formatted.</param>
        public void WriteLine(string format, object arg0, object arg1, object arg2)
        {
            if (format == null)
                throw ExceptionBuilderBase.ArgumentNull("format");
            _bufIo.WriteLine(String.Format(VisaFormatinfo, format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Writes a string to the text stream using ASCII encoding, using the same semantics as String.Format().
        /// </summary>
        /// <param name="format">A combination of fixed text and format items used to format the data.</param>
        /// <param name="arg">The objects used to format the data.</param>
        public void WriteLine(string format, params object[] arg)
        {
            if (format == null)
                throw ExceptionBuilderBase.ArgumentNull("format");
            _bufIo.WriteLine(String.Format(VisaFormatinfo, format, arg));
        }
        #endregion
        #endregion

        #region WriteBinary
        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        public void WriteBinary(byte[] buffer)
        {
            TestArray(buffer);
            // Reads the property, which returns the same field that the other overloads use
            // directly.
            _bufIo.Print(BinaryEncoding.ByteFormatString, buffer);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        [CLSCompliant(false)]
        public void WriteBinary(sbyte[] buffer)
        {
            TestArray(buffer);
            _bufIo.Print(_binaryEncoding.ByteFormatString, buffer);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        public void WriteBinary(short[] buffer)
        {
            TestArray(buffer);
            _bufIo.Print(_binaryEncoding.Int16FormatString, buffer);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        [CLSCompliant(false)]
        public void WriteBinary(ushort[] buffer)
        {
            TestArray(buffer);
            // Shares the Int16 format string with short[]; both element types are two bytes wide.
            _bufIo.Print(_binaryEncoding.Int16FormatString, buffer);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        public void WriteBinary(int[] buffer)
        {
            TestArray(buffer);
            _bufIo.Print(_binaryEncoding.Int32FormatString, buffer);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        [CLSCompliant(false)]
        public void WriteBinary(uint[] buffer)
        {
            TestArray(buffer);
            // Shares the Int32 format string with int[]; both element types are four bytes wide.
            _bufIo.Print(_binaryEncoding.Int32FormatString, buffer);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        public void WriteBinary(float[] buffer)
        {
            TestArray(buffer);
            _bufIo.Print(_binaryEncoding.SingleFormatString, buffer);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        public void WriteBinary(double[] buffer)
        {
            TestArray(buffer);
            _bufIo.Print(_binaryEncoding.DoubleFormatString, buffer);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The array from which to write.</param>
        /// <param name="index">Starting offset in buffer.</param>
        /// <param name="count">Number of Bytes to write.</param>
        public void WriteBinary(byte[] buffer, int index, int count)
        {
            WriteSubArray(_binaryEncoding.ByteFormatString, buffer, index, count);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        /// <param name="index">Starting offset in <paramref name="buffer"/>.</param>
        /// <param name="count">Number of Bytes to write.</param>
        [CLSCompliant(false)]
        public void WriteBinary(sbyte[] buffer, int index, int count)
        {
            WriteSubArray(_binaryEncoding.ByteFormatString, buffer, index, count);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        /// <param name="index">Starting offset in <paramref name="buffer"/>.</param>
        /// <param name="count">Number of elements to write.</param>
        public void WriteBinary(short[] buffer, int index, int count)
        {
            WriteSubArray(_binaryEncoding.Int16FormatString, buffer, index, count);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        /// <param name="index">Starting offset in <paramref name="buffer"/>.</param>
        /// <param name="count">Number of elements to write.</param>
        [CLSCompliant(false)]
        public void WriteBinary(ushort[] buffer, int index, int count)
        {
            WriteSubArray(_binaryEncoding.Int16FormatString, buffer, index, count);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        /// <param name="index">Starting offset in <paramref name="buffer"/>.</param>
        /// <param name="count">Number of elements to write.</param>
        public void WriteBinary(int[] buffer, int index, int count)
        {
            WriteSubArray(_binaryEncoding.Int32FormatString, buffer, index, count);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        /// <param name="index">Starting offset in <paramref name="buffer"/>.</param>
        /// <param name="count">Number of elements to write.</param>
        [CLSCompliant(false)]
        public void WriteBinary(uint[] buffer, int index, int count)
        {
            WriteSubArray(_binaryEncoding.Int32FormatString, buffer, index, count);
        }
        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        /// <param name="index">Starting offset in <paramref name="buffer"/>.</param>
        /// <param name="count">Number of elements to write.</param>
        public void WriteBinary(float[] buffer, int index, int count)
        {
            WriteSubArray(_binaryEncoding.SingleFormatString, buffer, index, count);
        }

        /// <summary>
        /// Writes a block of binary data to the instrument session.
        /// </summary>
        /// <param name="buffer">The buffer from which to write.</param>
        /// <param name="index">Starting offset in <paramref name="buffer"/>.</param>
        /// <param name="count">Number of elements to write.</param>
        public void WriteBinary(double[] buffer, int index, int count)
        {
            WriteSubArray(_binaryEncoding.DoubleFormatString, buffer, index, count);
        }
        #endregion

        /// <summary>
        /// Forces the output buffer to be written to the instrument.
        /// </summary>
        public void Flush()
        {
            // Writes are buffered, so data may not reach the instrument until this is called.
            _bufIo.Flush();
        }

        /// <summary>
        /// Validates the range, then hands Print a pointer to the first selected element together
        /// with count, which counts elements, not bytes.
        /// </summary>
        private void WriteSubArray(string formatString, Array data, int offset, int count)
        {
            TestArray(data, offset, count);
            // Pinned so the garbage collector cannot move the array while Print reads through the
            // raw pointer.
            GCHandle gch = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                // This is the address of element offset; for an int[] with offset 2, it is the
                // array start plus 8 bytes.
                IntPtr ptr = Marshal.UnsafeAddrOfPinnedArrayElement(data, offset);
                _bufIo.Print(formatString, count, ptr);
            }
            finally
            {
                // Freed in finally, so an exception from Print never leaves the array pinned.
                gch.Free();
            }
        }

        private void TestArray(System.Array buffer)
        {
            // Only null is rejected here, so an empty array is passed on to the writer.
            if (buffer == null)
                throw ExceptionBuilderBase.ArgumentNull("buffer");
        }

        private void TestArray(System.Array buffer, int index, int count)
        {
            if (buffer == null)
                throw ExceptionBuilderBase.ArgumentNull("buffer");
            int length = buffer.Length;
            // index must name an existing element, so an empty array is always rejected. count
            // must be at least 1 and the range must fit. For example, length 10, index 8, count 3
            // fails because 8 + 3 = 11 > 10.
            if (index < 0 || index >= buffer.Length)
                throw ExceptionBuilderBase.ArgumentOutOfRange("index");
            if (count < 1 || count > buffer.Length)
                throw ExceptionBuilderBase.ArgumentOutOfRange("count");
            if (index + count > length)
                throw ExceptionBuilder.BadSubArray("index", "count");
        }
    }
}
