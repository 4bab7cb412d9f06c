using System;

namespace NationalInstruments.VisaNS
{    
	//These events only apply to VXI sessions.
	#region Vxi Events
	/// <summary>
	/// Represents the event arguments for <see cref="VxiSession.VxiVmeInterrupt"/> events.
	/// </summary>
	[Serializable]
	public class VxiSessionVxiVmeInterruptEventArgs : VxiSessionEventArgs
	{
		/// <summary>
		/// The event type is always VxiVmeInterrupt here. Callers supply only the handle and
		/// whether the event context is closed.
		/// </summary>
		internal VxiSessionVxiVmeInterruptEventArgs(Internal.VisaHandle eventHandle, bool closeEventContext)
			: base(eventHandle, Internal.EventType.VxiVmeInterrupt, closeEventContext)
		{
		}
        
		/// <summary>
		/// Gets the status/ID of the interrupt.
		/// </summary>
		new public int InterruptStatusID
		{
			get
			{
				// This forwards to the base member. The "new" modifier exposes it publicly on this
				// type without changing the stored value.
				return base.InterruptStatusID;
			}
		}
        
		/// <summary>
		/// Gets the interrupt level of the interrupt that was received.
		/// </summary>
		new public short InterruptLevel
		{
			get
			{
				// This can return UnknownInterruptLevel (-1) when the interrupt arrived on a level
				// that could not be identified.
				return base.InterruptLevel;
			}
		}
        
		/// <summary>
		/// Indicates that an interrupt on an unknown interrupt level was received.
		/// </summary>
		/// <include file='Includes/VxiEvents.xml' path='evnts/evnt[@name="VxiVmeInterruptUnknown"]/eventdocs/node()'/>
		public static readonly short UnknownInterruptLevel = -1;
        
		/// <summary>
		/// {0} is the base class text and {1} the interrupt level, e.g. "&lt;base text&gt;,
		/// InterruptLevel=3".
		/// </summary>
		private static readonly string ToStringText = "{0}, InterruptLevel={1}";
        
		/// <summary>
		/// Returns a text representation of the current instance.
		/// </summary>
		/// <returns>
		/// A text representation of the current instance.
		/// </returns>
		public override string ToString()
		{
			// Invariant culture makes an unknown level always print as "InterruptLevel=-1", with
			// an ASCII minus in every culture.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, ToStringText, 
				base.ToString(), InterruptLevel);
		}
	}
	#endregion
}
