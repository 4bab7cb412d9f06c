using System;
using System.Globalization;

using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Provides data for a VISA event notifying a VXI backplane session about backplane events.
    /// </summary>
    [Serializable]
    public class VxiBackplaneEventArgs : VisaEventArgs
    {
        #region Constructors

        internal VxiBackplaneEventArgs(VisaHandle eventHandle, EventType eventType, bool closeEventContext)
            : base(eventHandle, eventType, closeEventContext)
        { }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the event type.
        /// </summary>
        /// <value>The type of VXI backplane event that occurred.</value>
        public VxiBackplaneEventType EventType
        {
            get { return (VxiBackplaneEventType)GetEventType(typeof(VxiBackplaneEventType)); }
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
