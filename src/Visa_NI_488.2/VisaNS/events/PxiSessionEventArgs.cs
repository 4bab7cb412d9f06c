using System;
using System.Globalization;
using System.Security.Permissions;

using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Provides data for a VISA event notifying a PXI session about device events.
    /// </summary>
    [Serializable]
    public class PxiSessionEventArgs : VisaEventArgs
    {
        #region Constructors
        internal PxiSessionEventArgs(VisaHandle eventHandle, EventType eventType, bool closeEventContext)
            : base(eventHandle, eventType, closeEventContext)
        { }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the received interrupt sequence.
        /// </summary>
        /// <value>The received interrupt sequence.</value>
        public short ReceiveInterruptSequence
        {
            get { return PxiReceiveInterruptSequence; }
        }
        /// <summary>
        /// Gets the received interrupt data.
        /// </summary>
        /// <value>The received interrupt data.</value>
        [CLSCompliant(false)]
        public uint ReceiveInterruptData
        {
            get { return PxiReceiveInterruptData; }
        }

        /// <summary>
        ///  Gets the type of event that has occurred in the PxiSession.
        /// </summary>
        /// <value>The type of event that has occurred.</value>
        public PxiSessionEventType EventType
        {
            get { return (PxiSessionEventType)GetEventType(typeof(PxiSessionEventType)); }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, ToStringText, GetType().Name, EventType);
        }

        #endregion

        #region Fields

        private static readonly string ToStringText = "{0}: EventType={1}";

        #endregion

    }
}
