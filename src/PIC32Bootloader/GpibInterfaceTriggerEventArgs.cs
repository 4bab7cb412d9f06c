using System;
using NationalInstruments.VisaNS.Internal;

namespace NationalInstruments.VisaNS
{
	/// <summary>
	/// <see cref="NationalInstruments.VisaNS.GpibInterface.TriggerReceived"/> event args.
	/// </summary>
	[Serializable]
	public class GpibInterfaceTriggerEventArgs : GpibInterfaceEventArgs
	{
		/// <exclude />
		internal GpibInterfaceTriggerEventArgs(VisaHandle eventHandle, bool closeEventContext)
			: base(eventHandle, Internal.EventType.Trigger, closeEventContext)
		{
		}

		/// <summary>
		/// Returns the trigger line that received the trigger.
		/// </summary>
		public TriggerLine TriggerLine
		{
			get
			{
				return base.TriggerLine;
			}
		}

		private static readonly string ToStringText = "{0}, TriggerLine={1}";

		/// <summary>
		/// Gets a string representing the state of this object.
		/// </summary>
		/// <returns>A string containing information about this object.</returns>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture,
				ToStringText, 
				base.ToString(),
				TriggerLine.ToString());
		}
	}
}
