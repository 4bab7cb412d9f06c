using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
	/// <summary>
	/// A trait that associates arbitrary name value pairs with data.
	/// </summary>
	[SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible", Justification = NICommon.CoreContract)]
	[Serializable]
	[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Not possible")]
	public sealed class NamedValueTrait : Trait
	{
		#region Named Values

		/// <summary>
		/// Logs the sample rate interval.
		/// </summary>
		public const string Interval = "Interval";

		/// <summary>
		/// Logs the stride of a signal.
		/// </summary>
		public const string Stride = "Stride";

		/// <summary>
		/// Logs the index of a piece of data.
		/// </summary>
		public const string Index = "Index";

		/// <summary>
		/// Logs the number of new samples added.
		/// </summary>
		public const string NewSamplesCount = "New Samples Count";

		/// <summary>
		/// Logs the largest sample size returned for streaming operations, used to tune performance.
		/// </summary>
		public const string LargestSampleSize = "Largest Sample Size";

		/// <summary>
		/// Logs the xml metadata.
		/// </summary>
		public const string Metadata = "Metadata";

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedValueTrait"/> class,
		/// with a buffer scope.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		public NamedValueTrait(string name, object value)
			: this(TraitScope.BufferScope, name, value)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedValueTrait"/> class.
		/// </summary>
		/// <param name="scope">The scope for this trait.</param>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		public NamedValueTrait(TraitScope scope, string name, object value)
			: base(scope)
		{
			name.GuardParam("name").NotNull().NotEmpty();
			value.GuardParam("value").NotNull();

			if (!scope.IsBufferScope)
			{
				scope.GuardParam("scope").NotEmpty().IsRangeScope();
			}

			_name = name;
			_value = value;

			// set after being validated
			_nominalStructure = base.NominalStructure + ':' + name;
		}

		#endregion

		/// <summary>
		/// Gets the name instance associated with this value.
		/// </summary>
		/// <value>Name instance.</value>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Gets the value associated with this name instance.
		/// </summary>
		/// <value>Value instance.</value>
		public object Value
		{
			get { return _value; }
		}

		/// <summary>
		/// Gets an object that is unique to this type of trait and the set of data that is
		/// contained within the trait.
		/// </summary>
		/// <value>Structure identifier.</value>
		internal override string NominalStructure
		{
			get { return _nominalStructure; }
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			return @"{0} {1} = {2}".FormatWithCurrentCulture(Scope, _name, _value ?? "<null>");
		}

		#region Traits Helper Methods

        /// <summary>
        /// Gets the named pair entry with the specified name, if it exists.
        /// </summary>
        /// <param name="traits">The traits.</param>
        /// <param name="scope">The scope of the search.</param>
        /// <param name="name">The name.</param>
        /// <returns>Named pair of the named trait, or <see langword="null"/>.</returns>
		public static NamedValueTrait GetNamedTrait(TraitSet traits, TraitScope scope, string name)
		{
			traits.GuardParam("traits").NotNull();
			name.GuardParam("name").NotNull().NotEmpty();

			foreach (var trait in traits.GetTraits<NamedValueTrait>(scope))
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(name, trait._name))
                {
                    return trait;
                }
            }

		    return null;
		}

        /// <summary>
        /// Gets the value for the trait with the specified name, if it exists.
        /// </summary>
        /// <param name="traits">The traits.</param>
        /// <param name="scope">The scope of the search.</param>
        /// <param name="name">The name.</param>
        /// <returns>Value for the named trait.</returns>
        public static object GetNamedValue(TraitSet traits, TraitScope scope, string name)
		{
			var trait = GetNamedTrait(traits, scope, name);
			return (trait != null) ? trait.Value : null;
		}

        /// <summary>
        /// Gets the named pair entries with the specified name, if they exist.
        /// </summary>
        /// <param name="traits">The traits.</param>
        /// <param name="name">The name.</param>
        /// <returns>Named entries of the named set, or an empty asset if it does not exist.</returns>
		public static IEnumerable<NamedValueTrait> GetNamedTraits(TraitSet traits, string name)
		{
			traits.GuardParam("traits").NotNull();
			name.GuardParam("name").NotNull().NotEmpty();
            return traits.GetTraits<NamedValueTrait>().Where(t => StringComparer.OrdinalIgnoreCase.Equals(name, t._name));
		}

		#endregion

		#region Standard Trait Implementations

		/// <inheritdoc />
		protected override bool LocalEquals(Trait other)
		{
			var otherTrait = other.AssertType<NamedValueTrait>();
			return StringComparer.OrdinalIgnoreCase.Equals(_name, otherTrait._name) && _value.Equals(otherTrait._value);
		}

		/// <inheritdoc />
		protected override int GetLocalHashCode()
		{
			int hash = StringComparer.OrdinalIgnoreCase.GetHashCode(_name);
			hash = ((hash << 5) + hash) ^ _value.GetHashCode();
			return hash;
		}

		/// <inheritdoc />
		protected override bool HasSameLocalStructure(Trait other)
		{
			var otherTrait = other.AssertType<NamedValueTrait>();
			return base.HasSameLocalStructure(other) && StringComparer.OrdinalIgnoreCase.Equals(_name, otherTrait._name);
		}

		/// <inheritdoc />
		protected override Trait SliceCore(TraitScope newScope, int offset)
		{
			return (!newScope.IsEmptyScope) ? new NamedValueTrait(newScope, _name, _value) : null;
		}

		readonly string _name;
		readonly object _value;
		readonly string _nominalStructure;

		#endregion
	}
}
