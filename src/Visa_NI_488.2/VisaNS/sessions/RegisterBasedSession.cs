using System;
using System.Security.Permissions;

using NationalInstruments.Restricted;
using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Provides methods for accessing 888x devices.
    /// </summary>
    public class RegisterBasedSession : Session, IRegisterBasedSession
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterBasedSession"/> class.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        public RegisterBasedSession(string resourceName)
            : this(resourceName, DefaultAccessMode, DefaultOpenTimeout)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegisterBasedSession"/> class.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="accessMode">Specifies how to open the resource.</param>
        /// <param name="openTimeout">Specifies in milliseconds how long to wait for a session to open to the resource. Also
        /// see <see cref="InfiniteTimeout" />.</param>
        public RegisterBasedSession(string resourceName, AccessModes accessMode, int openTimeout)
            : this(resourceName, accessMode, openTimeout,  null)
        { }

        internal RegisterBasedSession(string resourceName, AccessModes accessMode, int openTimeout, string expectedResourceName)
            : base(resourceName, accessMode, openTimeout, expectedResourceName)
        {
            _rbsImpl = new RegisterBasedSessionImpl(this);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the destination offset increment for moving data.
        /// </summary>
        /// <value>
        /// The destination offset increment.
        /// <para>When using block moves this value indicates how to increment the destination offset for each data unit after the data is transferred.</para>
        /// <para>This value is the number of data units to increment after each move of a single data unit.</para>
        /// <para>If you pass a non-zero value, the destination offset will be treated as <b>unlocked</b>; increment after each move of a single data unit. For example, if the value of the <b>MoveOut32</b> <i>offset</i> parameter is 2, each data unit transferred is 32 bits, and the value of this property is -4, the data written will increment after each write by 4, and decrement after each write by 8.</para>
        /// <para>If you pass 0, the destination offset will be <b>locked</b>, and will remain the same after each move of a single data unit. For example, if the value of the <b>MoveOut32</b> <i>offset</i> parameter is 4, each data unit transferred is 32 bits, and the value of this property is 0, the data will be written to the same spot each time, starting at 4.</para>
        /// </value>
        public int DestinationIncrement
        {
            get
            {
                CheckDisposedAndThrow();
                return _rbsImpl.DestinationIncrement;
            }
            set
            {
                CheckDisposedAndThrow();
                _rbsImpl.DestinationIncrement = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the source offset increment for moving data.
        /// </summary>
        /// <value>
        /// <para>The source offset increment.</para>
        /// <para>When using block moves this value indicates how to increment the source offset for each data unit after the data is transferred.</para>
        /// <para>This value is the number of data units to increment after each move of a single data unit.</para>
        /// <para>If you pass a non-zero value, the source offset will be treated as <b>unlocked</b>; increment after each move of a single data unit. For example, if the value of the <b>MoveIn32</b> <i>offset</i> parameter is 2, each data unit transferred is 32 bits, and the value of this property is -4, the data read will be from increment positions after each move of a single data unit.</para>
        /// <para>If you pass 0, the source offset will be <b>locked</b>, and will remain the same after each move of a single data unit. For example, if the value of the <b>MoveIn32</b> <i>offset</i> parameter is 4, each data unit transferred is 32 bits, and the value of this property is 0, the data will be read from the same spot each time, starting at 4.</para>
        /// </value>
        public int SourceIncrement
        {
            get
            {
                CheckDisposedAndThrow();
                return _rbsImpl.SourceIncrement;
            }
            set
            {
                CheckDisposedAndThrow();
                _rbsImpl.SourceIncrement = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether or not DMA (direct memory access) operations are allowed.
        /// </summary>
        /// <value>
        /// A value that specifies whether DMA operations are allowed.
        /// <para>When an instrument that supports DMA access is mapped to host memory, it is possible to perform high speed transfers directly to the instrument bypassing the host processors. This type of transfer will not generate events in the host however the instrument will retain a 'pointer' in the host memory and will update that location as the transfer occurs.</para>
        /// <para><B>True</B> if DMA operations are allowed; otherwise, <B>false</B>.</para>
        /// </value>
        public bool AllowDma
        {
            get
            {
                CheckDisposedAndThrow();
                return _rbsImpl.AllowDma;
            }
            set
            {
                CheckDisposedAndThrow();
                _rbsImpl.AllowDma = value;
            }
        }

        #endregion

        #region register reads

        /// <overloads>
        /// <summary>
        /// Reads an 8-bit value from the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/overload[@name="In8"]/*' />
        /// </overloads>
        /// <summary>
        /// Reads an 8-bit value from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to read from.</param>
        /// <param name="offset">The offset (in bytes) of the location to read from.</param>
        /// <returns>A byte containing the value read from the resource at the given address space.</returns>
        [Obsolete("Use the other overload of In8 to achieve the same functionality.")]
        public byte In8(AddressSpace addressSpace, int offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In8(addressSpace, offset);
        }

        /// <summary>
        /// Reads an 8-bit value from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to read from.</param>
        /// <param name="offset">The offset (in bytes) of the location to read from.</param>
        /// <returns>A byte containing the value read from the resource at the given address space.</returns>
        public byte In8(AddressSpace addressSpace, long offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In8Ex(addressSpace, offset);
        }

        /// <summary>
        /// Reads a 16-bit value from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/In16/parameters/addressSpace/*' />
        /// <param name="offset">The offset (in bytes) of the location to read from.</param>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/In16/returns/*' />
        [Obsolete("Use the other overload of In16 to achieve the same functionality.")]
        public short In16(AddressSpace addressSpace, int offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In16(addressSpace, offset);
        }

        /// <summary>
        /// Reads a 16-bit value from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/In16/parameters/addressSpace/*' />
        /// <param name="offset">The offset (in bytes) of the location to read from.</param>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/In16/returns/*' />
        public short In16(AddressSpace addressSpace, long offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In16Ex(addressSpace, offset);
        }

        /// <summary>
        /// Reads a 32-bit value from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/In32/parameters/addressSpace/*' />
        /// <param name="offset">The offset (in bytes) of the location to read from.</param>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/In32/returns/*' />
        [Obsolete("Use the other overload of In32 to achieve the same functionality.")]
        public int In32(AddressSpace addressSpace, int offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In32(addressSpace, offset);
        }

        /// <summary>
        /// Reads a 32-bit value from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/In32/parameters/addressSpace/*' />
        /// <param name="offset">The offset (in bytes) of the location to read from.</param>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/In32/returns/*' />
        public int In32(AddressSpace addressSpace, long offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In32Ex(addressSpace, offset);
        }

        /// <summary>
        /// Reads a 64-bit value from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/In64/parameters/addressSpace/*' />
        /// <param name="offset">The offset (in bytes) of the location to read from.</param>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/In64/returns/*' />
        [Obsolete("Use the other overload of In64 to achieve the same functionality.")]
        public long In64(AddressSpace addressSpace, int offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In64(addressSpace, offset);
        }

        /// <summary>
        /// Reads a 64-bit value from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/In64/parameters/addressSpace/*' />
        /// <param name="offset">The offset (in bytes) of the location to read from.</param>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/In64/returns/*' />
        public long In64(AddressSpace addressSpace, long offset)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.In64Ex(addressSpace, offset);
        }
        #endregion

        #region array register reads

        /// <overloads>
        /// <summary>
        /// Reads an array of 8-bit values from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/overload[@name="MoveIn8"]/*' />
        /// </overloads>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn8/parameters/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn8/returns/*' />
        [Obsolete("Use the other overload of MoveIn8 to achieve the same functionality.")]
        public byte[] MoveIn8(AddressSpace addressSpace, int offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn8(addressSpace, offset, length);
        }

        /// <summary>
        /// Reads an array of 8-bit values from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn8/parameters/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn8/returns/*' />
        public byte[] MoveIn8(AddressSpace addressSpace, long offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn8Ex(addressSpace, offset, length);
        }

        /// <summary>
        /// Reads an array of 16-bit values from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to read from.</param>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn8/parameters/offset/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn8/parameters/length/*' />
        /// <returns>An array of bytes containing the values read from the resource at the given address space.</returns>
        [Obsolete("Use the other overload of MoveIn16 to achieve the same functionality.")]
        public short[] MoveIn16(AddressSpace addressSpace, int offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn16(addressSpace, offset, length);
        }

        /// <summary>
        /// Reads an array of 16-bit values from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to read from.</param>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn16/parameters/offset/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn16/parameters/length/*' />
        /// <returns>An array of bytes containing the values read from the resource at the given address space.</returns>
        public short[] MoveIn16(AddressSpace addressSpace, long offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn16Ex(addressSpace, offset, length);
        }

        /// <summary>
        /// Reads an array of 32-bit values from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn32/parameters/addressSpace/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn16/parameters/offset/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn16/parameters/length/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn32/returns/*' />
        [Obsolete("Use the other overload of MoveIn32 to achieve the same functionality.")]
        public int[] MoveIn32(AddressSpace addressSpace, int offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn32(addressSpace, offset, length);
        }

        /// <summary>
        /// Reads an array of 32-bit values from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn32/parameters/addressSpace/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn16/parameters/offset/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn16/parameters/length/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn32/returns/*' />
        public int[] MoveIn32(AddressSpace addressSpace, long offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn32Ex(addressSpace, offset, length);
        }

        /// <summary>
        /// Reads an array of 64-bit values from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn64/parameters/addressSpace/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn16/parameters/offset/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn16/parameters/length/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn64/returns/*' />
        [Obsolete("Use the other overload of MoveIn64 to achieve the same functionality.")]
        public long[] MoveIn64(AddressSpace addressSpace, int offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn64(addressSpace, offset, length);
        }

        /// <summary>
        /// Reads an array of 64-bit values from the specified offset of the specified memory space on the device.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn64/parameters/addressSpace/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn16/parameters/offset/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn16/parameters/length/*' />
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsOut/MoveIn64/returns/*' />
        public long[] MoveIn64(AddressSpace addressSpace, long offset, int length)
        {
            CheckDisposedAndThrow();
            return _rbsImpl.MoveIn64Ex(addressSpace, offset, length);
        }
        #endregion


        #region register writes
        /// <summary>
        /// Outputs an 8-bit value to the specified memory space and offset.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="data">The 8-bit value to write to the device.</param>
        [Obsolete("Use the other overload of Out8 to achieve the same functionality.")]
        public void Out8(AddressSpace addressSpace, int offset, byte data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out8(addressSpace, offset, data);
        }

        /// <summary>
        /// Outputs an 8-bit value to the specified memory space and offset.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsIn/Out8/parameters/addressSpace/*' />
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="data">The 8-bit value to write to the device.</param>
        public void Out8(AddressSpace addressSpace, long offset, byte data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out8Ex(addressSpace, offset, data);
        }

        /// <summary>
        /// Outputs a 16-bit value to the specified memory space and offset.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="data">The 16-bit value to write to the device.</param>
        [Obsolete("Use the other overload of Out16 to achieve the same functionality.")]
        public void Out16(AddressSpace addressSpace, int offset, short data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out16(addressSpace, offset, data);
        }

        /// <summary>
        /// Outputs a 16-bit value to the specified memory space and offset.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="data">The 16-bit value to write to the device.</param>
        public void Out16(AddressSpace addressSpace, long offset, short data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out16Ex(addressSpace, offset, data);
        }

        /// <summary>
        /// Outputs a 32-bit value to the specified memory space and offset.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="data">The 32-bit value to write to the device.</param>
        [Obsolete("Use the other overload of Out32 to achieve the same functionality.")]
        public void Out32(AddressSpace addressSpace, int offset, int data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out32(addressSpace, offset, data);
        }

        /// <summary>
        /// Outputs a 32-bit value to the specified memory space and offset.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="data">The 32-bit value to write to the device.</param>
        public void Out32(AddressSpace addressSpace, long offset, int data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out32Ex(addressSpace, offset, data);
        }

        /// <summary>
        /// Outputs a 64-bit value to the specified memory space and offset.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="data">The 64-bit value to write to the device.</param>
        [Obsolete("Use the other overload of Out64 to achieve the same functionality.")]
        public void Out64(AddressSpace addressSpace, int offset, long data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out64(addressSpace, offset, data);
        }

        /// <summary>
        /// Outputs a 64-bit value to the specified memory space and offset.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="data">The 64-bit value to write to the device.</param>
        public void Out64(AddressSpace addressSpace, long offset, long data)
        {
            CheckDisposedAndThrow();
            _rbsImpl.Out64Ex(addressSpace, offset, data);
        }
        #endregion

        #region register array writes
        /// <overloads>
        /// <summary>
        /// Outputs an array of 8-bit values to the specified offset of the specified memory space.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsIn/overload[@name="MoveOut8"]/*' />
        /// </overloads>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsIn/MoveOut8/parameters/*' />
        [Obsolete("Use the other overload of MoveOut8 to achieve the same functionality.")]
        public void MoveOut8(AddressSpace addressSpace, int offset, int length, byte[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut8(addressSpace, offset, length, dataToMove);
        }

        /// <summary>
        /// Outputs an array of 8-bit values to the specified offset of the specified memory space.
        /// </summary>
        /// <include file='VisaNSDocumentation.xml' path='VisaNS/RegisterBasedSession/MethodsIn/MoveOut8/parameters/*' />
        public void MoveOut8(AddressSpace addressSpace, long offset, int length, byte[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut8Ex(addressSpace, offset, length, dataToMove);
        }

        /// <summary>
        /// Outputs an array of 16-bit values to the specified offset of the specified memory space.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="length">The length of the data to be moved.</param>
        /// <param name="dataToMove">The buffer to store the data to be moved.</param>
        [Obsolete("Use the other overload of MoveOut16 to achieve the same functionality.")]
        public void MoveOut16(AddressSpace addressSpace, int offset, int length, short[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut16(addressSpace, offset, length, dataToMove);
        }

        /// <summary>
        /// Outputs an array of 16-bit values to the specified offset of the specified memory space.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="length">The length of the data to be moved.</param>
        /// <param name="dataToMove">The buffer to store the data to be moved.</param>
        public void MoveOut16(AddressSpace addressSpace, long offset, int length, short[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut16Ex(addressSpace, offset, length, dataToMove);
        }

        /// <summary>
        /// Outputs an array of 32-bit values to the specified offset of the specified memory space.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="length">The length of the data to be moved.</param>
        /// <param name="dataToMove">The buffer to store the data to be moved.</param>
        [Obsolete("Use the other overload of MoveOut32 to achieve the same functionality.")]
        public void MoveOut32(AddressSpace addressSpace, int offset, int length, int[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut32(addressSpace, offset, length, dataToMove);
        }

        /// <summary>
        /// Outputs an array of 32-bit values to the specified offset of the specified memory space.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="length">The length of the data to be moved.</param>
        /// <param name="dataToMove">The buffer to store the data to be moved.</param>
        public void MoveOut32(AddressSpace addressSpace, long offset, int length, int[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut32Ex(addressSpace, offset, length, dataToMove);
        }

        /// <summary>
        /// Outputs an array of 64-bit values to the specified offset of the specified memory space.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="length">The length of the data to be moved.</param>
        /// <param name="dataToMove">The buffer to store the data to be moved.</param>
        [Obsolete("Use the other overload of MoveOut64 to achieve the same functionality.")]
        public void MoveOut64(AddressSpace addressSpace, int offset, int length, long[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut64(addressSpace, offset, length, dataToMove);
        }

        /// <summary>
        /// Outputs an array of 64-bit values to the specified offset of the specified memory space.
        /// </summary>
        /// <param name="addressSpace">The memory space on the device to write to.</param>
        /// <param name="offset">The offset (in bytes) of the location to write to.</param>
        /// <param name="length">The length of the data to be moved.</param>
        /// <param name="dataToMove">The buffer to store the data to be moved.</param>
        public void MoveOut64(AddressSpace addressSpace, long offset, int length, long[] dataToMove)
        {
            CheckDisposedAndThrow();
            _rbsImpl.MoveOut64Ex(addressSpace, offset, length, dataToMove);
        }
        #endregion

        #region register memory

        internal RegisterBasedSessionImpl RbsImpl
        {
            get { return _rbsImpl; }
        }

        private RegisterBasedSessionImpl _rbsImpl;

        #endregion
    }
}
