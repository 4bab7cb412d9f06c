namespace NationalInstruments.DataInfrastructure.Descriptors
{
    using NationalInstruments.Restricted;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text;
    
    /// <summary>
    /// Represents how the type arguments of a base type are assigned to the given derived type. 
    /// </summary>
    public sealed class TypeArgumentAssignments
    {
        private readonly Type _baseType;
        
        private readonly Type _closedBaseType;
        
        private readonly Type _derivedType;
        
        private readonly ReadOnlyCollection<Type> _arguments;

        private readonly ReadOnlyCollection<Type> _assignments;
        
        private string _toString;

        internal TypeArgumentAssignments(Type baseType, Type closedBaseType, Type derivedType, IList<Type> arguments, IList<Type> assignments)
        {
            _baseType = baseType;
            _closedBaseType = closedBaseType;
            _derivedType = derivedType;
            _arguments = arguments.ToReadOnlyCollection();
            _assignments = assignments.ToReadOnlyCollection();
        }

        /// <summary>
        /// Gets the open base type.
        /// </summary>
        public Type BaseType
        {
            get
            {
                return _baseType;
            }
        }

        /// <summary>
        /// Gets the closed base type.
        /// </summary>
        public Type ClosedBaseType
        {
            get
            {
                return _closedBaseType;
            }
        }

        /// <summary>
        /// Gets the derived type.
        /// </summary>
        public Type DerivedType
        {
            get
            {
                return _derivedType;
            }
        }

        /// <summary>
        /// Gets the list of type arguments used by the base type.
        /// </summary>
        public ReadOnlyCollection<Type> Arguments
        {
            get
            {
                return _arguments;
            }
        }

        /// <summary>
        /// Gets the list of assignments the arguments use in the derived type.
        /// </summary>
        public ReadOnlyCollection<Type> Assignments
        {
            get
            {
                return _assignments;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="System.Object"/>.</returns>
        public override string ToString()
        {
            if (_toString == null)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendTypeName(DerivedType);
                builder.Append(" : ");
                builder.AppendTypeName(BaseType, Assignments);
                _toString = builder.ToString();
            }

            return _toString;
        }
    }
}
