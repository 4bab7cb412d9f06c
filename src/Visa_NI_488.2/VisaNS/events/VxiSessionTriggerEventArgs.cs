using System;
using System.Globalization;
using System.Security.Permissions;

using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Provides data for a VISA event notifying a VXI session about a trigger event.
    /// </summary>
    [Serializable]
    public class VxiSessionTriggerEventArgs : VxiSessionEventArgs
    {
        #region Constructors
        internal VxiSessionTriggerEventArgs(VisaHandle eventHandle, bool closeEventContext)
            : base(eventHandle, Internal.EventType.Trigger, closeEventContext)
        { }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the trigger line on which the trigger event was delivered on.
        /// </summary>
        /// <value>The trigger line on which the event was received.</value>
        public new TriggerLine TriggerLine
        {
            get { return base.TriggerLine; }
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
            return String.Format(CultureInfo.InvariantCulture, ToStringText, base.ToString(), TriggerLine.ToString());
        }

        #endregion

        #region Fields

        private static readonly string ToStringText = "{0}, TriggerLine={1}";

        #endregion
    }
}
