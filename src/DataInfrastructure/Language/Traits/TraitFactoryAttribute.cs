using System;

using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Denotes the type of the factory that creates the decorated <see cref="Trait"/> type.
    /// </summary>
    [Serializable, AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class TraitFactoryAttribute : Attribute
    {
        private readonly Type _traitFactoryType;

        /// <summary>
        /// Initializes a new instance of the <see cref="TraitFactoryAttribute"/> class.
        /// </summary>
        /// <param name="traitFactoryType">The Type of the factory for the decorated trait.</param>
        public TraitFactoryAttribute(Type traitFactoryType)
        {
            _traitFactoryType = traitFactoryType;
        }

        /// <summary>
        /// The Type of the trait factory for the decorated type.
        /// </summary>
        public Type TraitFactoryType
        {
            get { return _traitFactoryType; }
        }

        /// <summary>
        /// Returns a string containing the factory type, mostly for debugging purposes.
        /// </summary>
        /// <returns>A string containing the factory type.</returns>
        public override string ToString()
        {
            return "{0}: TraitFactoryType={1}".FormatWithCurrentCulture(this.GetType().GetDisplayName(), TraitFactoryType.GetDisplayName());
        }
    }
}
