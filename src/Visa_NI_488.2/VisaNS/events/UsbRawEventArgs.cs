using System;
using System.Globalization;
using System.Security.Permissions;

using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
   /// <summary>
   /// Provides data for a VISA event notifying a USB RAW session that an event has occurred.
   /// </summary>
    [Serializable]
    public class UsbRawEventArgs : VisaEventArgs
    {
        #region Constructor

        internal UsbRawEventArgs(VisaHandle eventHandle, EventType eventType, bool closeEventContext)
            : base(eventHandle, eventType, closeEventContext)
        { }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the event type.
        /// </summary>
        /// <value>The event type.</value>
        /// <remarks>
        /// The return value of this property indicates the event that triggered the event handler to be called.
        /// </remarks>
        public UsbRawEventType EventType
        {
            get { return (UsbRawEventType)GetEventType(typeof(UsbRawEventType)); }
        }

        #endregion

        #region Methods
        /// <overloads>This method returns a string that represents the current object.</overloads>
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
