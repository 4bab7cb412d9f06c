using System;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
	/// <summary>
	/// Specifies the coordinate system of the underlying buffer.
	/// </summary>
	[Serializable]
	public sealed class CoordinateSystemTrait : Trait
	{
		private readonly string _coordinateSystem;

		/// <summary>
		/// Initializes a new instance of the <see cref="CoordinateSystemTrait"/> class.
		/// </summary>
		/// <param name="coordinateSystem">The coordinate system of the data.</param>
		public CoordinateSystemTrait(string coordinateSystem)
			: base(TraitScope.BufferScope)
		{
			// Null and empty names are rejected here, so CoordinateSystem is never null or empty
			// and ToString, equality and hashing need no null handling.
			Validation.NotEmpty(Validation.NotNull(Validation.GuardParam(coordinateSystem, "coordinateSystem")));
			_coordinateSystem = coordinateSystem;
		}

		/// <summary>
		/// Gets the coordinate system of the underlying buffer.
		/// </summary>
		public string CoordinateSystem
		{
			get { return _coordinateSystem; }
		}

		/// <summary>
		/// Defines a CoordinateSystemTrait for the Cartesian Coordinate system because it is a common case.
		/// </summary>
		public static readonly CoordinateSystemTrait Cartesian = new CoordinateSystemTrait("Cartesian");

		/// <summary>
		/// Defines a CoordinateSystemTrait for the Polar Coordinate system because it is a common case.
		/// </summary>
		public static readonly CoordinateSystemTrait Polar = new CoordinateSystemTrait("Polar");

		#region Object

		/// <inheritdoc/>
		public override string ToString()
		{
			return CoordinateSystem + " Coordinate System";
		}
		#endregion

		#region Trait

		/// <inheritdoc/>
		protected override Trait SliceCore(TraitScope newScope, int offset)
		{
			// Slicing never carries this trait into the new scope.
			return null;
		}

		/// <inheritdoc/>
		protected override bool LocalEquals(Trait other)
		{
			CoordinateSystemTrait cds = Validation.AssertType<CoordinateSystemTrait>(other);
			// Case is ignored, so a trait built with "polar" equals the Polar instance.
			return StringComparer.OrdinalIgnoreCase.Equals(CoordinateSystem, cds.CoordinateSystem);
		}

		/// <inheritdoc/>
		protected override Int32 GetLocalHashCode()
		{
			// This must use the same comparer as LocalEquals so that traits equal ignoring case
			// also hash alike.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(CoordinateSystem);
		}
		#endregion
	}
}
