using System;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
	/// <summary>
	/// Represents an implementation of IUnitConverter that does not support any unit conversations.
	/// </summary>
	[Serializable]
	public sealed class NoOpUnitConverter<TData> : IUnitConverter<TData>
	{
		#region private fields

		readonly Unit _from;
		readonly Unit _to;

		#endregion

		/// <summary>
		/// Initializes a new instance of NoOpUnitConverter and assigns it values
		/// for read-only properties.
		/// </summary>
		/// <param name="from">The Unit from which the conversion is made.</param>
		/// <param name="to">The Unit to which the conversion is made.</param>
		/// <exception cref="ArgumentNullException">Value is null</exception>
		public NoOpUnitConverter(Unit from, Unit to)
		{
			from.GuardParam("from").NotNull();
			to.GuardParam("to").NotNull();

			_from = from;
			_to = to;
		}

		/// <summary>
		/// Gets the from.
		/// </summary>
		/// <value>Returns the unit that represents the from.</value>
		public Unit From => _from;

		/// <summary>
		/// Gets the to.
		/// </summary>
		/// <value>Returns the unit that represents the conversion to unit.</value>
		public Unit To => _to;

		/// <summary>
		/// Gets a value indicating whether data on this channel can be converted.
		/// </summary>
		/// <value><c>true</c> if this instance can convert; otherwise, <c>false</c>.</value>
		public bool CanConvert => false;

		/// <summary>
		/// Gets a value indicating whether converted or filtered data on this signal
		/// can be converted back to its original form.
		/// </summary>
		/// <value><c>true</c> if this instance can convert back; otherwise, <c>false</c>.</value>
		public bool CanConvertBack => false;

		/// <summary>
		/// Tries to convert the specified value to destination units.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="result">The result of the conversion.</param>
		/// <returns>Returns a bool indicating whether the conversion succeeded.</returns>
		public bool TryConvert(TData value, out TData result)
		{
			result = default;
			return false;
		}

		/// <summary>
		/// Tries to convert the specified value back to the source unit.
		/// </summary>
		/// <param name="value">The value to convert back.</param>
		/// <param name="result">The result of the conversion.</param>
		/// <returns>Returns true if the value can be converted back to the source unit; otherwise, false.</returns>
		public bool TryConvertBack(TData value, out TData result)
		{
			result = default;
			return false;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			const string format = "NoOpUnitConverter<{0}>: From={1}, To={2}";
			return format.FormatWithCurrentCulture(typeof(TData).Name, From, To);
		}
	}
}
