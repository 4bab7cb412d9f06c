/*
 * Defines constant string keys for extended properties; as const fields their values are copied
 * into calling assemblies at compile time.
 */
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ExtendedPropertyKeys
	{
		/// <summary>
		/// Changing any of these strings needs every dependent assembly rebuilt.
		/// </summary>
		public const string ChannelName = "NI_ChannelName";

		public const string SignalNames = "NI_LineNames";

		public const string UnitDescription = "NI_UnitDescription";
	}
}
