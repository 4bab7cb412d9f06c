/*
 * Adds reusable checks to the Guard fluent validation type for trait scopes, buffer lists, copy
 * ranges and scientific units. Each check inspects guard.Value and reports a failure through
 * guard.Satisfies with a fixed message. Each then returns the guard so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DataInfrastructure.Primitives;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Internal
{
    internal static class ValidationExtensions
    {
        public static Guard<TraitScope> NotEmpty(this Guard<TraitScope> guard)
        {
            if (guard.Value.IsEmptyScope)
            {
                guard.Satisfies(false, "Scope cannot be empty.");
            }
            return guard;
        }

        public static Guard<TraitScope> IsRangeScope(this Guard<TraitScope> guard)
        {
            if (guard.Value.IsGlobalScope)
            {
                guard.Satisfies(false, "Scope must be a sample or range scope.");
            }
            return guard;
        }

        /// <summary>
        /// Each IList&lt;Type&gt; in dataTypes is one accepted layout, but the count is checked
        /// against the first layout only. The list passes if any layout matches every buffer's type
        /// in order while all buffers share the first buffer's Size.
        /// </summary>
        public static Guard<IList<IBuffer>> BufferTypesAndSizesMatch(this Guard<IList<IBuffer>> guard, params IList<Type>[] dataTypes)
        {
            var buffers = guard.Value;
            int expectedBufferCount = dataTypes[0].Count;

            bool typesAndSizesPass = (buffers.Count == expectedBufferCount);
            guard.Satisfies(typesAndSizesPass, "Value did not contain the required number of buffers.");

            typesAndSizesPass = false;
            int expectedBufferSize = buffers[0].Size;
            // Example: with layouts {double, double} and {float, float} and two float buffers of
            // size 10, the first layout fails at j = 0 and the second passes.
            for (int i = 0; !typesAndSizesPass && (i < dataTypes.Length); i++)
            {
                var expectedTypes = dataTypes[i];

                typesAndSizesPass = true;
                for (int j = 0; typesAndSizesPass && (j < expectedTypes.Count); j++)
                {
                    typesAndSizesPass = (expectedBufferSize == buffers[j].Size) &&
                        (expectedTypes[j] == buffers[j].DataType);
                }
            }
            return guard.Satisfies(typesAndSizesPass, "Buffers did not match the expected component data types.");
        }

        public static void CopyToValid(int sourceIndex, int sourceSize, int destinationIndex, int destinationSize, int length)
        {
            // Discarding the returned guards keeps only the effect of the checks. The source index
            // must lie within the source, while the destination index only has to be non-negative.
            // Both must then leave room for length elements.
            _ = sourceIndex.GuardParam("sourceIndex")
                           .IndexInRange(sourceSize)
                           .CopyToSufficientSize(sourceSize, length, "Source size and index did not contain enough elements.");

            _ = destinationIndex.GuardParam("destinationIndex")
                                .NonNegative()
                                .CopyToSufficientSize(destinationSize, length, "Destination size and index must be large enough to hold all copied elements.");
        }

        public static Guard<ScientificUnit> IsModifiableNamedUnit(this Guard<ScientificUnit> guard, bool modifyPrefix)
        {
            // kind only selects the message text; for example, modifyPrefix true yields "Prefix on
            // Degree Celsius cannot be modified."
            string kind = modifyPrefix ? "Prefix" : "Power";
            return Satisfies(guard, kind + " on Degree Celsius cannot be modified.");
        }

        public static Guard<ScientificUnit> IsCombinableNamedUnit(this Guard<ScientificUnit> guard)
        {
            return Satisfies(guard, "Degree Celsius cannot be combined with other units.");
        }

        private static Guard<ScientificUnit> Satisfies(this Guard<ScientificUnit> guard, string condition)
        {
            // Compared by reference, so only the shared DegreeCelsius instance fails; any other
            // unit passes unchanged.
            if (ReferenceEquals(guard.Value, ScientificUnit.DegreeCelsius))
            {
                guard.Satisfies(false, condition);
            }
            return guard;
        }
    }
}
