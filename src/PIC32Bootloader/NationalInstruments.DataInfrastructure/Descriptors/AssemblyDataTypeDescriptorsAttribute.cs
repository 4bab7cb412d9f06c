/*
 * Records, at assembly level, which descriptor types an assembly implements; the constructor
 * copies its arguments into a read-only list that DescriptorTypes returns on every read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Descriptors
{
    /// <summary>
    /// Lists the data type descriptor types implemented by an assembly.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public sealed class AssemblyDataTypeDescriptorsAttribute : Attribute
    {
        private readonly ReadOnlyCollection<Type> _descriptorTypes;

        public AssemblyDataTypeDescriptorsAttribute(params Type[] implementedDescriptorTypes)
        {
            // A null params array, such as an explicit (Type[])null argument, becomes an empty
            // list rather than an error.
            IEnumerable<Type> descriptorTypes = (implementedDescriptorTypes == null) ? Enumerable.Empty<Type>() : implementedDescriptorTypes;
            // ToArray copies the input, so later edits to the caller's array do not reach the
            // stored list.
            _descriptorTypes = EnumerableExtensions.ToReadOnlyCollection<Type>(descriptorTypes.ToArray());
        }

        /// <summary>
        /// Wraps its single argument in a one-element array, so a null type yields a list holding
        /// one null entry, not an empty list.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AssemblyDataTypeDescriptorsAttribute(Type implementedDescriptorType)
            : this(new Type[] { implementedDescriptorType })
        {
        }

        /// <summary>
        /// Gets the implemented descriptor types.
        /// </summary>
        public ReadOnlyCollection<Type> DescriptorTypes
        {
            get { return _descriptorTypes; }
        }
    }
}
