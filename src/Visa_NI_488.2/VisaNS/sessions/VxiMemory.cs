using System;
using System.Security.Permissions;

using NationalInstruments.Restricted;
using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Provides methods for accessing VXI/GPIB-VXI devices.
    /// </summary>
    public class VxiMemory : RegisterBasedSession
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="VxiMemory"/> class.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        public VxiMemory(string resourceName)
            : this(resourceName, DefaultAccessMode, DefaultOpenTimeout, true)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="VxiMemory"/> class.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="accessMode">Specifies how to open the resource.</param>
        /// <param name="openTimeout">Specifies in milliseconds how long to wait for a session to open to the resource. Also
        /// see <see cref="InfiniteTimeout" />.</param>
        /// <param name="checkResourceType">if set to <b>true</b>, verifies if the resource type is correct.</param>
        public VxiMemory(string resourceName, AccessModes accessMode, int openTimeout, bool checkResourceType)
            : base(resourceName, accessMode, openTimeout, 
				checkResourceType ? ResourceIdentifierName : null)
			{ }

        #region Properties

        /// <summary>
        /// Gets or sets the destination byte order.
        /// </summary>
        /// <value>The destination byte order.</value>
        public ByteOrder DestinationByteOrder
        {
            get
            {
                CheckDisposedAndThrow();
                return Common.DestinationByteOrder;
            }
            set
            {
                CheckDisposedAndThrow();
                Common.DestinationByteOrder = value;
            }
        }

        /// <summary>
        /// Gets or sets the destination access privilege levels for the session.
        /// </summary>
        /// <value>The destination access privilege levels.</value>
        public AccessPrivilege DestinationPrivilege
        {
            get
            {
                CheckDisposedAndThrow();
                return Common.DestinationPrivilege;
            }
            set
            {
                CheckDisposedAndThrow();
                Common.DestinationPrivilege = value;
            }
        }

        /// <summary>
        /// Gets the logical address for the VXI device.
        /// </summary>
        /// <value>The logical address of the VXI device.</value>
        public short LogicalAddress
        {
            get
            {
                CheckDisposedAndThrow();
                return Common.LogicalAddress;
            }
        }

        /// <summary>
        /// Gets or sets the source access privilege levels for the session.
        /// </summary>
        /// <value>The source access privilege levels.</value>
        public AccessPrivilege SourcePrivilege
        {
            get
            {
                CheckDisposedAndThrow();
                return Common.SourcePrivilege;
            }
            set
            {
                CheckDisposedAndThrow();
                Common.SourcePrivilege = value;
            }
        }

        /// <summary>
        /// Gets or sets the source byte order.
        /// </summary>
        /// <value>The source byte order.</value>
        public ByteOrder SourceByteOrder
        {
            get
            {
                CheckDisposedAndThrow();
                return Common.SourceByteOrder;
            }
            set
            {
                CheckDisposedAndThrow();
                Common.SourceByteOrder = value;
            }
        }

        #endregion



        /// <summary>
        /// Move information (register or block) from one memory space to another.
        /// </summary>
        /// <param name="srcSpace">The source space index.</param>
        /// <param name="srcOffset">The source offset within the memory space.</param>
        ///<param name="srcWidth">The width of the source memory space.</param>
        /// <param name="destSpace">The destination space index.</param>
        /// <param name="destOffset">The destination offset within the memory space.</param>
        ///<param name="destWidth">The width of the destination memory space.</param>
        /// <param name="length">The length, in bytes, of the block to move of the source space. To move registers, set this parameter to the width of the source memory space (for example, 1 for byte width, 2 for word width, or 4 for long word width). To move a block, set the length to the size of the data chunk to move. This must fall on the natural width boundary of the memory space being moved.</param>
        [Obsolete("Use the other overload of Move to achieve similar functionality.")]
        public void Move(AddressSpace srcSpace, int srcOffset, DataWidth srcWidth, AddressSpace destSpace, int destOffset, DataWidth destWidth, int length)
        {
            CheckDisposedAndThrow();
            Common.Move(srcSpace, srcOffset, srcWidth, destSpace, destOffset, destWidth, length);
        }

        /// <summary>
        /// Move information (register or block) from one memory space to another.
        /// </summary>
        /// <param name="srcSpace">The source space index.</param>
        /// <param name="srcOffset">The source offset within the memory space.</param>
        ///<param name="srcWidth">The width of the source memory space.</param>
        /// <param name="destSpace">The destination space index.</param>
        /// <param name="destOffset">The destination offset within the memory space.</param>
        ///<param name="destWidth">The width of the destination memory space.</param>
        /// <param name="length">The length, in bytes, of the block to move of the source space. To move registers, set this parameter to the width of the source memory space (for example, 1 for byte width, 2 for word width, or 4 for long word width). To move a block, set the length to the size of the data chunk to move. This must fall on the natural width boundary of the memory space being moved.</param>
        public void Move(AddressSpace srcSpace, long srcOffset, DataWidth srcWidth, AddressSpace destSpace, long destOffset, DataWidth destWidth, int length)
        {
            CheckDisposedAndThrow();
            Common.MoveEx(srcSpace, srcOffset, srcWidth, destSpace, destOffset, destWidth, length);
        }

        private const string ResourceIdentifierName = "VXI MEMACC or GPIB-VXI MEMACC";
    }
}
