using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// This class contains constants used to build the obsolete messages for the Measurement Studio namespace.
	/// </summary>
	/// <remarks>
	/// This class is used internally in conjunction with <see cref="System.ObsoleteAttribute"/> to easily specify the obsolete message when <see cref="System.ObsoleteAttribute"/> is constructed.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ObsoleteMessage
	{
		/// <summary><seealso cref="System.ObsoleteAttribute"/> message to use with <see cref="System.ComponentModel.ISynchronizeInvoke"/> members.</summary>
		public const string SynchronizingObject = "Use SynchronizeCallbacks to specify that the object marshals callbacks across threads appropriately.";
	}
}
