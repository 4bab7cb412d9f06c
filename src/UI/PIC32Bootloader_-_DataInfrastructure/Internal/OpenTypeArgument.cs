/*
 * Captures the constraints of each open generic parameter of a type or method definition and
 * checks whether a set of candidate types, one per parameter, meets them. GetOpenTypeArguments
 * builds one entry per generic argument in declaration order, which is also the index order
 * SatisfiesConstraints uses for assignedTypes. Checking covers the special constraints (struct,
 * class, new()) and each derivation constraint. A derivation constraint's own type arguments must
 * line up with the candidates assigned to the parameters they reference.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Internal
{
    internal sealed class OpenTypeArgument
    {
        #region Data

        public readonly Type TypeArgument;
        public readonly GenericParameterAttributes AttributeConstraints;
        public readonly ReadOnlyCollection<Type> DerivationConstraints;
        public readonly ReadOnlyCollection<Type> DescriptorTypeAssignments;
        
        #endregion
        #region Construction

        public OpenTypeArgument(Type argument)
        {
            TypeArgument = argument;

            var typeInfo = argument.GetTypeInfo();
            // Masking keeps only the struct, class and new() flags and drops the variance bits, so
            // later checks see nothing else.
            AttributeConstraints = (typeInfo.GenericParameterAttributes &
                GenericParameterAttributes.SpecialConstraintMask);
            DerivationConstraints = typeInfo.GetGenericParameterConstraints().ToReadOnlyCollection();

            // Safely get the descriptor interface(s) in which our argument participates.  This is a sequence, though it will be
            // limited to one element since a class can only implement a specific IDataTypeDescriptor<T> once.
            DescriptorTypeAssignments = DerivationConstraints.SelectMany(
                t => GenericMemberUtility.GetAssignedTypeArguments(typeof(IDataTypeDescriptor<>), t)).Select(ta => ta.Assignments.Single()).ToArray().ToReadOnlyCollection();
        }

        #endregion
        #region Properties

        public int Position
        {
            get { return TypeArgument.GenericParameterPosition; }
        }

        #endregion
        #region Class Methods

        /// <summary>
        /// Stops at the first parameter that fails. A null assignment fails, and an empty parameter
        /// list passes. assignedTypes must have at least as many slots as openTypeArguments because
        /// it is indexed in step with them.
        /// </summary>
        public static bool SatisfiesConstraints(
            ReadOnlyCollection<OpenTypeArgument> openTypeArguments,
            Type[] assignedTypes)
        {
            bool satisfied = true;
            for (int i = 0; satisfied && (i < openTypeArguments.Count); i++)
            {
                var openTypeArgument = openTypeArguments[i];
                var assignment = assignedTypes[i];
                // Derivation constraints are checked against all candidates at once, so a
                // constraint such as IComparable<T> on T passes for int only if T's own slot is
                // int.
                bool assignedTypeSatisfies = (assignment != null) &&
                    SatisfiesAttributeConstraints(assignment, openTypeArgument.AttributeConstraints) &&
                    openTypeArgument.DerivationConstraints.All(constraint => Satisfies(openTypeArguments, assignedTypes, constraint, assignment));

                satisfied = assignedTypeSatisfies;
            }
            return satisfied;
        }

        public static bool SatisfiesAttributeConstraints(Type type, GenericParameterAttributes attributeConstraints)
        {
            if ((attributeConstraints & GenericParameterAttributes.SpecialConstraintMask) == 0)
            {
                return true;
            }

            var typeInfo = type.GetTypeInfo();
            bool satisfied;
            // A struct constraint also implies new(), so this branch alone decides. Nullable<T> is
            // a value type but is excluded, matching the C# rule that int? cannot satisfy where T
            // : struct.
            if (attributeConstraints.HasFlag(GenericParameterAttributes.NotNullableValueTypeConstraint))
            {
                // ValueType and not nullable
                satisfied = typeInfo.IsValueType && Nullable.GetUnderlyingType(type) == null;
            }
            else
            {
                // Example: int under a class constraint fails here, while a class type under a
                // class-only constraint passes.
                bool assignmentViolatesReferenceType = attributeConstraints.HasFlag(GenericParameterAttributes.ReferenceTypeConstraint) &&
                    typeInfo.IsValueType;

                satisfied = !assignmentViolatesReferenceType;

                // Value types always pass new() because they have an implicit parameterless
                // constructor; other types need a public constructor found by the lookup below.
                if (satisfied && attributeConstraints.HasFlag(GenericParameterAttributes.DefaultConstructorConstraint))
                {
                    // The open type (or "new() constraint") also requires a public, parameterless constructor.
                    satisfied = typeInfo.IsValueType ||
                        (type.GetConstructor(null, Accessibility.Public) != null);
                }
            }
            return satisfied;
        }

        private static bool Satisfies(ReadOnlyCollection<OpenTypeArgument> openTypeArguments, Type[] assignedTypes,
            Type constraint, Type assignment)
        {
            // Each result pairs the constraint's type arguments with the types the assignment
            // supplies for them, and one passing pairing is enough. An empty result fails because
            // Any over nothing is false.
            var assignedTypeArguments = GenericMemberUtility.GetAssignedTypeArguments(constraint, assignment);
            return assignedTypeArguments.Any(a => Satisfies(openTypeArguments, assignedTypes, a));
        }

        private static bool Satisfies(ReadOnlyCollection<OpenTypeArgument> openTypeArguments, Type[] assignedTypes,
            TypeArgumentAssignments assignments)
        {
            // Example: constraint IComparable<T> with assignment int gives argument T and
            // assignment int. T is found among the open arguments and passes only if its slot in
            // assignedTypes is also int.
            bool pass = true;
            for (int i = 0; pass && (i < assignments.Arguments.Count); i++)
            {
                var argument = assignments.Arguments[i];
                var assignment = assignments.Assignments[i];

                if (argument.IsGenericParameter)
                {
                    // The argument is an open type parameter, so check to see if it has
                    // been assigned a actual/concrete type in this context.
                    int index = openTypeArguments.IndexOf(o => o.TypeArgument == argument);
                    // A parameter that is not among this definition's open arguments gives index
                    // -1 and fails.
                    pass = (index >= 0) && (assignment == assignedTypes[index]);
                }
                else if (!argument.GetTypeInfo().ContainsGenericParameters)
                {
                    // The argument is an actual/concrete type.
                    // It must be exactly equal to the assignment.
                    pass = (assignment == argument);
                }
                else
                {
                    // The argument contains its own type parameters, so visit it now.
                    pass = Satisfies(openTypeArguments, assignedTypes, argument, assignment);
                }
            }
            return pass;
        }

        public static ReadOnlyCollection<OpenTypeArgument> GetOpenTypeArguments(Type type)
        {
            // Non-definitions, including closed generic types, share one empty collection.
            return type.IsGenericTypeDefinition ? GetOpenTypeArguments(type.GetGenericArguments())
                                                : EmptyTypeArguments;
        }

        public static ReadOnlyCollection<OpenTypeArgument> GetOpenTypeArguments(MethodInfo method)
        {
            return method.IsGenericMethodDefinition ? GetOpenTypeArguments(method.GetGenericArguments())
                                                    : EmptyTypeArguments;
        }

        private static ReadOnlyCollection<OpenTypeArgument> GetOpenTypeArguments(Type[] arguments)
        {
            var openTypeArguments = new OpenTypeArgument[arguments.Length];
            for (int i = 0; i < openTypeArguments.Length; i++)
            {
                openTypeArguments[i] = new OpenTypeArgument(arguments[i]);
            }
            return openTypeArguments.ToReadOnlyCollection();
        }

        #endregion

        private static readonly ReadOnlyCollection<OpenTypeArgument> EmptyTypeArguments = new OpenTypeArgument[0].ToReadOnlyCollection();
    }
}
