/*
 * Holds property category names as public string constants, so callers read each name through the
 * class without creating an instance.
 */
using System.ComponentModel;

namespace NationalInstruments.Restricted
{
	/// <summary>
	/// Provides the names of the property categories.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Categories
	{
		public const string Action = "Action";
		public const string Accessibility = "Accessibility";
		public const string Appearance = "Appearance";
		public const string Behavior = "Behavior";
		public const string Configurations = "Configurations";
		public const string Data = "Data";
		public const string Design = "Design";
		public const string DragDrop = "DragDrop";
		public const string Focus = "Focus";
		public const string Format = "Format";
		public const string Key = "Key";
		public const string Layout = "Layout";
		public const string Mouse = "Mouse";
		public const string Misc = "Misc";
		/// <summary>
		/// The value has a space between its words, so it differs from the member name, as does
		/// WindowStyle below.
		/// </summary>
		public const string PropertyChanged = "Property Changed";
		public const string WindowStyle = "Window Style";
		public const string Arrow = "Arrow";
		public const string Caption = "Caption";
		public const string Shape = "Shape";
		public const string Range = "Range";

		/// <summary>
		/// This private constructor is the only one, and the class is sealed, so no code outside
		/// the class can create an instance.
		/// </summary>
		private Categories()
		{
		}
	}
}
