using System;
using System.Globalization;

using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Provides data for a VISA event notifying a VXI session about a signal processor event.
    /// </summary>
    [Serializable]
    public class VxiSessionSignalProcessorEventArgs : VxiSessionEventArgs
    {
        #region Constructors
        internal VxiSessionSignalProcessorEventArgs(VisaHandle eventHandle, bool closeEventContext)
            : base(eventHandle, Internal.EventType.VxiSignalProcessor, closeEventContext)
        { }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the status/ID value of the signal that was received.
        /// </summary>
        /// <value>The 16-bit status/ID value retrieved during the signal.</value>
        public new int StatusID
        {
            get { return base.StatusID; }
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
            return String.Format(CultureInfo.InvariantCulture, ToStringText, base.ToString(), StatusID);
        }

        #endregion

        #region Fields

        private static readonly string ToStringText = "{0}, StatusID={1}";

        #endregion
    }
}
