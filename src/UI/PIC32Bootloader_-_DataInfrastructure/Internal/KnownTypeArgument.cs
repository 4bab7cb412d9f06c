/*
 * Records which type arguments of a generic definition are already fixed, as position and type
 * pairs, and turns them back into a positional array. GetArguments compacts a sparse array into
 * pairs and skips null slots. InitializeAssignedTypes expands pairs into an array sized for the
 * open argument count, leaving unfixed slots null. Pairs compare by value on both fields, so they
 * can serve as keys or be deduplicated.
 */
namespace NationalInstruments.DataInfrastructure.Internal
{
    using System;
    using System.Collections.Generic;
    using NationalInstruments.Restricted;

    internal sealed class KnownTypeArgument : IEquatable<KnownTypeArgument>
    {
        #region Data

        /// <summary>
        /// Zero-based index of the argument in the original type-argument array, kept even when
        /// earlier slots were null.
        /// </summary>
        public readonly int Position;
        public readonly Type Type;

        #endregion
        #region Construction

        public KnownTypeArgument(int position, Type type)
        {
            Position = position;
            Type = type;
        }

        #endregion
        #region IEquatable<KnownTypeArgument> Members
        
        public bool Equals(KnownTypeArgument other)
        {
            return (other != null) &&
                (other.Position == Position) &&
                (other.Type == Type);
        }

        #endregion
        #region Object Overrides

        public override bool Equals(object obj)
        {
            return Equals(obj as KnownTypeArgument);
        }

        public override int GetHashCode()
        {
            return NationalInstruments.Internal.ConversionUtility.CombineHashCodes(
                Position,
                Type.GetHashCode());
        }

        public override string ToString()
        {
            return "{0}: {1}".FormatWithCurrentCulture(Position, Type.Name);
        }

        #endregion
        #region Class Methods

        /// <summary>
        /// Example: {int, null, string} yields pairs (0, int) and (2, string). The array is sized
        /// for the worst case and then trimmed to the count filled, so an all-null input gives an
        /// empty array.
        /// </summary>
        public static KnownTypeArgument[] GetArguments(Type[] knownTypeArguments)
        {
            var arguments = new KnownTypeArgument[knownTypeArguments.Length];
            int count = 0;
            for (int position = 0; position < knownTypeArguments.Length; position++)
            {
                var type = knownTypeArguments[position];
                if (type != null)
                {
                    arguments[count] = new KnownTypeArgument(position, type);
                    count++;
                }
            }
            Array.Resize(ref arguments, count);
            return arguments;
        }
        
        public static Type[] InitializeAssignedTypes(
            int openTypeArgumentCount,
            IEnumerable<KnownTypeArgument> knownTypeArguments)
        {
            var assignedTypes = new Type[openTypeArgumentCount];
            foreach (var argument in knownTypeArguments)
            {
                // Stopping at the first out-of-range position assumes pairs come in ascending
                // position order, as GetArguments builds them; any later pairs are ignored.
                if (argument.Position >= openTypeArgumentCount)
                {
                    break;
                }

                assignedTypes[argument.Position] = argument.Type;
            }
            return assignedTypes;
        }
        
        #endregion
    }
}
