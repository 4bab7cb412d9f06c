using System;
using System.Globalization;
using System.Text;

using NationalInstruments.Restricted;
using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Provides methods for reading from a message-based session.
    /// </summary>
    public class MessageBasedSessionReader : MarshalByRefObject
    {
        private const int InitialDefaultStringSize = 1024;
        private const int InitialDefaultArraySize = 1024;

        private IBufferedReader _bufIo;
        private int _defaultStringSize = InitialDefaultStringSize;
        private BinaryEncoding _binaryEncoding = BinaryEncoding.DefiniteLengthBlockData;

        /// <summary>
        /// Initializes an instance of this class for the specified message-based instrument session.
        /// </summary>
        /// <param name="session">A message-based instrument session.</param>
        public MessageBasedSessionReader(IMessageBasedSession session)
        {
            if (session == null) throw ExceptionBuilderBase.ArgumentNull("session");
            // The session must expose IBufferedReader through GetService. A session without
            // formatted I/O support is rejected here rather than on the first read.
            _bufIo = session.GetService(typeof(IBufferedReader)) as IBufferedReader;
            if (_bufIo == null)
                throw ExceptionBuilder.FormattedIoNotSupported("session");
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
                if (value == null)
                    throw ExceptionBuilderBase.ArgumentNull("value");
                // The object casts make this a reference comparison, so no overloaded == is
                // involved. The reader refuses the indefinite-length block format, while the
                // writer's setter accepts it.
                if ((object)value == (object)BinaryEncoding.IndefiniteLengthBlockData)
                    throw ExceptionBuilder.IndefiniteLengthFormatNotSupported("value");
                _binaryEncoding = value;
            }
        }

        /// <summary>
        /// Gets or sets the initial default buffer size to use when allocating buffer for strings
        /// if the count parameter is not specified.
        /// </summary>
        public int DefaultStringSize
        {
            get
            {
                return _defaultStringSize;
            }
            set
            {
                // Must stay positive, because the overloads that fall back on this size pass it to
                // CommonReadString, which rejects zero or less. It also caps how many characters
                // those overloads can return.
                if (value <= 0)
                    throw ExceptionBuilder.SizeOutOfRange("value");
                _defaultStringSize = value;
            }
        }

        #region ReadData
        /// <summary>
        /// Discards unread data.
        /// </summary>
        /// <remarks>
        /// Flushes the buffered read session, discarding any unread data.
        /// </remarks>
        public void DiscardUnreadData()
        {
            // Anything buffered but not yet scanned is lost, so the next read starts on fresh data
            // from the instrument.
            _bufIo.Flush();
        }

        /// <summary>
        /// Skips the specified number of bytes.
        /// </summary>
        /// <param name="count">The number of Bytes to skip.</param>
        public void Skip(int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            // The '*' suppresses assignment, so the bytes are consumed and stored nowhere. For
            // example, count 5 gives "%*5c", which skips five bytes.
            string format = string.Format(CultureInfo.InvariantCulture, "%*{0}c",count);
            _bufIo.Scan(format);
        }

        /// <summary>
        /// Reads a character from the instrument session.
        /// </summary>
        /// <returns>
        /// The character read from the instrument session.
        /// </returns>
        public char ReadChar()
        {
            char value;
            _bufIo.Scan("%c",out value);
            return value;
        }

        /// <overloads>
        /// Reads a string from the instrument session.
        /// </overloads>
        /// <summary>
        /// Reads a string from the instrument session.
        /// </summary>
        /// <remarks>
        /// Uses the initial <see cref="DefaultStringSize"/> value to allocate buffer.
        /// </remarks>
        /// <returns>The string obtained from the instrument.</returns>
        public string ReadString()
        {
            // Returns at most DefaultStringSize characters; use the count overload for longer
            // responses.
            return ReadString(_defaultStringSize);
        }

        /// <summary>
        /// Reads a specified number of bytes as a string from the instrument session.
        /// </summary>
        /// <param name="count">The number of Bytes to read.</param>
        /// <returns>The string obtained from the instrument.</returns>
        public string ReadString(int count)
        {
            return CommonReadString("%#s",count);
        }

        /// <summary>
        /// Scans the instrument session using the specified string as the scan format.
        /// </summary>
        /// <param name="match">The string to match.</param>
        /// <returns>The string passed in <paramref name="match"/>.</returns>
        public string ReadString(string match)
        {
            if (match == null)
                throw ExceptionBuilderBase.ArgumentNull("match");
            // The argument itself is the scan format, so any '%' sequences in it are interpreted.
            // The return value is the argument, not text read from the instrument.
            _bufIo.Scan(match);
            return match;
        }

        /// <summary>
        /// Reads everything from the instrument session and returns a string.
        /// </summary>
        /// <returns>The string obtained from the instrument.</returns>
        public string ReadToEnd()
        {
            // Reads to the end of the message, capped at DefaultStringSize characters.
            return CommonReadString("%#t",_defaultStringSize);
        }

        /// <summary>
        /// Reads a string from the instrument session until it encounters an end-of-line terminator.
        /// </summary>
        /// <returns>The string obtained from the instrument.</returns>
        public string ReadLine()
        {
            // Stops at the end-of-line terminator, capped at DefaultStringSize characters.
            return CommonReadString("%#T",_defaultStringSize);
        }

        /// <overloads>
        /// Reads from the instrument session until the beginning of the specified match.
        /// </overloads>
        /// <summary>
        /// Reads from the instrument session until the beginning of the specified match.
        /// </summary>
        /// <remarks>
        /// Uses the initial <see cref="DefaultStringSize"/> value to allocate buffer.
        /// </remarks>
        /// <param name="match">The string to match.</param>
        /// <returns>The matched string.</returns>
        public string ReadMatch(string match)
        {
            return ReadMatch(match, _defaultStringSize);
        }

        /// <summary>
        /// Reads from the instrument session until the beginning of the specified match.
        /// </summary>
        /// <param name="match">The string to match.</param>
        /// <param name="count">The number of Bytes to read.</param>
        /// <returns>The matched string.</returns>
        public string ReadMatch(string match, int count)
        {
            if (match == null)
                throw ExceptionBuilderBase.ArgumentNull("match");
            // Checked here as well, so that the format string is never built for an invalid count.
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            // The characters of match form a scan set and are inserted as given. For example,
            // "0123456789" gives "%#[0123456789]", which keeps reading while each character is a
            // digit.
            string format = String.Format(CultureInfo.InvariantCulture, "%#[{0}]",match);
            return CommonReadString(format,count);
        }

        /// <overloads>
        /// Reads from the instrument session until the beginning of the specified mismatch.
        /// </overloads>
        /// <summary>
        /// Reads from the instrument session until the beginning of the specified mismatch.
        /// </summary>
        /// <remarks>
        /// Uses the initial <see cref="DefaultStringSize"/> value to allocate buffer.
        /// </remarks>
        /// <param name="match">The string to match.</param>
        /// <returns>The matched string.</returns>
        public string ReadMismatch(string match)
        {
            return ReadMismatch(match, _defaultStringSize);
        }

        /// <summary>
        /// Reads from the instrument session until the mismatch at the beginning of the specified match.
        /// </summary>
        /// <param name="match">The string to match.</param>
        /// <param name="count">The number of Bytes to read.</param>
        public string ReadMismatch(string match, int count)
        {
            if (match == null)
                throw ExceptionBuilderBase.ArgumentNull("match");
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            // The '^' negates the set, so reading stops at the first character that appears in
            // match. For example, "," gives "%#[^,]".
            string format = String.Format(CultureInfo.InvariantCulture, "%#[^{0}]",match);
            return CommonReadString(format,count);
        }

        /// <summary>
        /// Reads a Int32 from the instrument session.
        /// </summary>
        /// <returns>The Int32 read from the instrument session.</returns>
        public int ReadInt32()
        {
            int value = 0;
            _bufIo.Scan("%ld",out value);
            return value;
        }

        /// <summary>
        /// Reads a double from the instrument session.
        /// </summary>
        /// <returns>The double read from the instrument session.</returns>
        public double ReadDouble()
        {
            double value = 0;
            _bufIo.Scan("%lf",out value);
            return value;
        }

        /// <summary>
        /// Reads a specified number of character elements to read and returns the data in an array.
        /// </summary>
        /// <param name="count">Number of character elements to read.</param>
        /// <returns>
        /// An array of type char.  This array contains the data read from the instrument
        /// session and has a length between zero and count.
        /// </returns>
        public char[] ReadChars(int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            byte[] tempBuffer = new byte[count];
            // Scan lowers count to the number of bytes actually read, so only that prefix is
            // decoded. ASCII decoding turns each byte above 0x7F into '?'.
            _bufIo.Scan("%#c",ref count,tempBuffer);
            return Encoding.ASCII.GetChars(tempBuffer, 0, count);
        }

        /// <summary>
        /// Reads an array of comma-delimited signed 4-byte integers from the instrument session.
        /// </summary>
        /// <returns>The signed 4-byte integers read from the instrument.</returns>
        public int[] ReadCommaDelimitedInt32s(int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            int[] buffer = new int[count];
            // With ',' and '#', Scan reads up to count comma-separated values and leaves the
            // number actually parsed in count.
            _bufIo.Scan("%,#ld",ref count,buffer);
            // A short read is copied into a new array of exactly count elements. BlockCopy counts
            // bytes, not elements, so 40 ints read out of 100 copies 160 bytes. A full read
            // returns the scan buffer itself without copying.
            if (count < buffer.Length)
            {
                int[] tempBuffer = new int[count];
                int sizeInBytes = count * sizeof(Int32);
                Buffer.BlockCopy(buffer,0,tempBuffer,0,sizeInBytes);
                return tempBuffer;
            }
            return buffer;
        }

        /// <summary>
        /// Reads an array of specified encoded signed 4-byte integers from the instrument session.
        /// </summary>
        /// <param name="count">The element count to read.</param>
        /// <returns>An array of type <see cref="System.Int32"/>.</returns>
        public int[] ReadInt32s(int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            int[] buffer = new int[count];
            // The scan string comes from the current BinaryEncoding, so changing that property
            // changes how the same incoming bytes are decoded.
            _bufIo.Scan(_binaryEncoding.Int32ScanString, ref count, buffer);
            if (count < buffer.Length)
            {
                int[] tempBuffer = new int[count];
                int sizeInBytes = count * sizeof(Int32);
                Buffer.BlockCopy(buffer,0,tempBuffer,0,sizeInBytes);
                return tempBuffer;
            }
            return buffer;
        }

        /// <summary>
        /// Reads an array of comma-delimited double-precision floating-point numbers from
        /// the instrument session.
        /// </summary>
        /// <returns>The double-precision floating-point numbers read from the instrument.</returns>
        public double[] ReadCommaDelimitedDoubles(int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            double[] buffer = new double[count];
            _bufIo.Scan("%,#lf",ref count,buffer);
            if (count < buffer.Length)
            {
                double[] tempBuffer = new double[count];
                // For example, 10 doubles read copies 80 bytes.
                int sizeInBytes = count * sizeof(Double);
                Buffer.BlockCopy(buffer,0,tempBuffer,0,sizeInBytes);
                return tempBuffer;
            }
            return buffer;
        }

        /// <summary>
        /// Reads an array of specified encoded double-precision floating-point numbers from
        /// the instrument session.
        /// </summary>
        /// <param name="count">The element count to read.</param>
        /// <returns>An array of type <see cref="System.Double"/>.</returns>
        public double[] ReadDoubles(int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            double[] buffer = new double[count];
            _bufIo.Scan(_binaryEncoding.DoubleScanString, ref count, buffer);
            if (count < buffer.Length)
            {
                double[] tempBuffer = new double[count];
                int sizeInBytes = count * sizeof(Double);
                Buffer.BlockCopy(buffer, 0, tempBuffer, 0, sizeInBytes);
                return tempBuffer;
            }
            return buffer;
        }

        /// <summary>
        /// Reads an array of specified encoded signed 1-byte integers from the instrument session.
        /// </summary>
        /// <param name="count">The element count to read.</param>
        /// <returns>An array of type <see cref="System.SByte"/>.</returns>
        [CLSCompliant(false)]
        public sbyte[] ReadSBytes(int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            sbyte[] buffer = new sbyte[count];
            _bufIo.Scan(_binaryEncoding.SByteScanString, ref count, buffer);
            if (count < buffer.Length)
            {
                sbyte[] tempBuffer = new sbyte[count];
                // Each element is one byte, so count already equals the byte count BlockCopy
                // needs.
                Buffer.BlockCopy(buffer, 0, tempBuffer, 0, count);
                return tempBuffer;
            }
            return buffer;
        }

        /// <summary>
        /// Reads an array of specified encoded unsigned 1-byte integers from the instrument session.
        /// </summary>
        /// <param name="count">The element count to read.</param>
        /// <returns>An array of type <see cref="System.Byte"/>.</returns>
        public byte[] ReadBytes(int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            byte[] buffer = new byte[count];
            _bufIo.Scan(_binaryEncoding.ByteScanString, ref count, buffer);
            if (count < buffer.Length)
            {
                byte[] tempBuffer = new byte[count];
                // Each element is one byte, so count already equals the byte count BlockCopy
                // needs.
                Buffer.BlockCopy(buffer, 0, tempBuffer, 0, count);
                return tempBuffer;
            }
            return buffer;
        }

        /// <summary>
        /// Reads an array of specified encoded signed 2-byte integers from the instrument session.
        /// </summary>
        /// <param name="count">The element count to read.</param>
        /// <returns>An array of type <see cref="System.Int16"/>.</returns>
        public short[] ReadInt16s(int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            short[] buffer = new short[count];
            _bufIo.Scan(_binaryEncoding.Int16ScanString, ref count, buffer);
            if (count < buffer.Length)
            {
                short[] tempBuffer = new short[count];
                // For example, 7 shorts read copies 14 bytes.
                int sizeInBytes = count * sizeof(Int16);
                Buffer.BlockCopy(buffer, 0, tempBuffer, 0, sizeInBytes);
                return tempBuffer;
            }
            return buffer;
        }

        /// <summary>
        /// Reads an array of specified encoded unsigned 2-byte integers from the instrument session.
        /// </summary>
        /// <param name="count">The element count to read.</param>
        /// <returns>An array of type <see cref="System.UInt16"/>.</returns>
        [CLSCompliant(false)]
        public ushort[] ReadUInt16s(int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            ushort[] buffer = new ushort[count];
            _bufIo.Scan(_binaryEncoding.UInt16ScanString, ref count, buffer);
            if (count < buffer.Length)
            {
                ushort[] tempBuffer = new ushort[count];
                int sizeInBytes = count * sizeof(UInt16);
                Buffer.BlockCopy(buffer, 0, tempBuffer, 0, sizeInBytes);
                return tempBuffer;
            }
            return buffer;
        }

        /// <summary>
        /// Reads an array of specified encoded unsigned 4-byte integers from the instrument session.
        /// </summary>
        /// <param name="count">The element count to read.</param>
        /// <returns>An array of type <see cref="System.UInt32"/>.</returns>
        [CLSCompliant(false)]
        public uint[] ReadUInt32s(int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            uint[] buffer = new uint[count];
            _bufIo.Scan(_binaryEncoding.UInt32ScanString, ref count, buffer);
            if (count < buffer.Length)
            {
                uint[] tempBuffer = new uint[count];
                int sizeInBytes = count * sizeof(UInt32);
                Buffer.BlockCopy(buffer, 0, tempBuffer, 0, sizeInBytes);
                return tempBuffer;
            }
            return buffer;
        }

        /// <summary>
        /// Reads an array of specified encoded single-precision floating-point numbers from
        /// the instrument session.
        /// </summary>
        /// <param name="count">The element count to read.</param>
        /// <returns>An array of type <see cref="System.Single"/>.</returns>
        public float[] ReadSingles(int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            float[] buffer = new float[count];
            _bufIo.Scan(_binaryEncoding.SingleScanString, ref count, buffer);
            if (count < buffer.Length)
            {
                float[] tempBuffer = new float[count];
                int sizeInBytes = count * sizeof(Single);
                Buffer.BlockCopy(buffer, 0, tempBuffer, 0, sizeInBytes);
                return tempBuffer;
            }
            return buffer;
        }
        #endregion

        /// <summary>
        /// Shared by every string reader. The scan string uses '#', so Scan takes its maximum
        /// length from count and writes back through the same ref argument the length it actually
        /// read.
        /// </summary>
        private string CommonReadString(string scanString, int count)
        {
            if (count <= 0)
                throw ExceptionBuilder.SizeOutOfRange("count");
            // Scan is given one slot beyond the requested count, so 1024 becomes 1025. Afterwards
            // count holds the number of characters actually read, and setting Length trims the
            // builder to exactly that many.
            count++;
            StringBuilder sbuffer = new StringBuilder(count);
            _bufIo.Scan(scanString, ref count, sbuffer);
            sbuffer.Length = count;
            return sbuffer.ToString();
        }
    }
}
