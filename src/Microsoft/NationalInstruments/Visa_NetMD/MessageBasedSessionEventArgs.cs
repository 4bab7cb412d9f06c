using System;
using System.Globalization;

using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
    /// <summary>
    /// Contains contextual information about an event that occurred on a 
    /// <see cref="MessageBasedSession"/>.
    /// </summary>
    [Serializable()]
    public class MessageBasedSessionEventArgs : VisaEventArgs
    {
        #region Private Fields

        private static readonly string ToStringText = "{0}: EventType={1}"; //$NON-NLS-1$

        #endregion

        #region Construction

        internal MessageBasedSessionEventArgs(
            VisaHandle eventHandle, EventType eventType, bool closeEventContext)
            : base(eventHandle, eventType, closeEventContext)
        { }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the event type of the received event.
        /// </summary>
        public MessageBasedSessionEventType EventType
        {
            get { return (MessageBasedSessionEventType)GetEventType(typeof(MessageBasedSessionEventType)); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </summary>
        /// <returns>A <see cref="String"/> that represents the current <see cref="Object"/>.</returns>
        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                ToStringText,
                this.GetType().Name,
                this.EventType);
        }
        #endregion
    }
}
