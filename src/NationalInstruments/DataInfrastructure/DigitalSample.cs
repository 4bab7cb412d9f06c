using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using NationalInstruments.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// Encapsulates a multi-channel digital value. Supports hardware retrieved from DAQmx device and user-defined arrays of values.
    /// </summary>
    [DebuggerTypeProxy(typeof(CollectionDebugView))]
    public struct DigitalSample : IList<DigitalState>, IEquatable<DigitalSample>
    {
        /// <summary>
        /// Gets the number of digital signals in this digital sample.
        /// </summary>
        public int Count => SafeValues.Count;

        /// <summary>
        /// Gets the parent index (insertion location within a DigitalWaveform) of this digital sample.
        /// </summary>
        public int ParentIndex => GetParentIndexFromIndexData(IndexData);

        /// <summary>
        /// Gets the state index (insertion location within a DigitalStateSample) of this digital sample.
        /// </summary>
        public int StateIndex => GetParentIndexFromIndexData(IndexData, false);

        /// <summary>
        /// Gets the <see cref="DigitalState"/> which represents the value of this digital sample for a given signal.
        /// </summary>
        public DigitalState this[int index] => SafeValues[index];

        /// <summary>
        /// <para> Changes the values based on the specified new parent index.</para>
        /// </summary>
        /// <returns>A new DigitalSample, with updated <see cref="ParentIndex"/></returns>
        public DigitalSample ChangeParentIndex(int parentIndex)
        {
            // Checked before encoding because only 0 to 32767 survives the signed 16-bit round
            // trip through indexData.
            Validate(parentIndex);
            // Keeps the current state index and replaces only the low 16 bits.
            var indexData = GetIndexData(parentIndex, StateIndex);
            // Passes Values rather than SafeValues, so a sample with null values keeps null
            // values.
            return new DigitalSample(Values, indexData);
        }

        /// <summary>
        /// Gets the type of the values collection in this digital sample, or <see langword="null"/> if a
        /// built-in digital sample singleton is being used and doesn't have a values array.
        /// </summary>
        public Type GetValuesType()
        {
            return Values?.GetType();
        }

        /// <summary> Returns a <see cref="System.String"/> that represents this instance.</summary>
        /// <returns>A <see cref="System.String"/> containing a display-friendly string representation of this digital sample.</returns>
        public override string ToString()
        {
            var values = SafeValues;
            var count = values.Count;
            // Capacity is only a size hint for the builder. An empty sample is printed as
            // EmptyToken.
            int capacity = count > 0 ? count : EmptyToken.Length;

            var parentIndex = ParentIndex;
            if (parentIndex >= 0)
            {
                // parent index, plus ':', plus maybe room for '[' and ']'
                capacity += 2 + Math.Max(0, (int)Math.Log10(parentIndex));
            }

            var stateIndex = StateIndex;
            if (stateIndex >= 0)
            {
                // Room for the two brackets around the state-index character.
                capacity += 2;
            }

            var builder = new StringBuilder(capacity);
            if (parentIndex >= 0)
            {
                builder.Append(parentIndex).Append(ParentSeparator);
            }

            if (count == 0)
            {
                builder.Append(EmptyToken);
            }
            else
            {
                // Printed from the highest signal down, so signal 0 is the rightmost character.
                // TryParse reverses this order.
                for (var i = count - 1; i >= 0; i--)
                {
                    char c;
                    DigitalStateUtility.TryGetChar(values[i], out c);
                    if (i != stateIndex)
                    {
                        builder.Append(c);
                    }
                    else
                    {
                        // The character at the state index is wrapped in brackets, as in
                        // "3:1[0]1".
                        builder.Append(leftSquareBracket).Append(c).Append(rightSquareBracket);
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Synthesizes a new DigitalSample instance from its string representation.
        /// </summary>
        /// <param name="input">A string containing the string representation of the digital sample.</param>
        /// <param name="result">
        /// When this method returns, if the parse operation succeeded, contains a
        /// <see cref="DigitalSample"/> that represents the value contained by <paramref name="input"/>.
        /// </param>
        /// <returns><see langword="true"/> if the operation was successful; <see langword="false"/> otherwise.</returns>
        public static bool TryParse(string input, out DigitalSample result)
        {
            DigitalSample? parsed = TryParse(input);

            // On failure the caller gets default(DigitalSample), which has no values and both
            // indices reading -1.
            result = parsed.GetValueOrDefault();

            return parsed.HasValue;
        }

        /// <summary>
        /// Synthesizes a new DigitalSample instance from its string representation.
        /// </summary>
        /// <param name="input">A string containing the string representation of the digital sample.</param>
        /// <returns>A DigitalSample.</returns>
        public static DigitalSample Parse(string input)
        {
            DigitalSample? parsed = TryParse(input);

            // Throws here when parsing failed, so a null parsed value never reaches the return.
            Validation.ParseSuccessful(parsed.GuardParam(nameof(input)), input, typeof(DigitalSample));

            return parsed.GetValueOrDefault();
        }

        /// <summary>Gets a new singleton <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/> for a
        /// given <see cref="T:NationalInstruments.DataInfrastructure.DigitalState"/>.</summary>
        public static DigitalSample FromDigitalState(DigitalState state)
        {
            // The cache is filled in EnumUtility.GetValues order. Indexing by the numeric value
            // finds the matching sample only where that value equals its position in that order.
            int index = (byte)state;

            if (cachedDigitalStateSamples.TryGetItem(index, out DigitalSample sample))
            {
                return sample;
            }

            // This case is not expected to occur; all DigitalState values should be cached.
            // It is included for robustness in the event a new DigitalState is introduced in the future.
            return new DigitalSample(new[] { state });
        }

        /// <summary>Always returns <see langword="true"/>; <see cref="T:System.Collections.Generic.IList`1"/><c>&lt;</c>
        /// <see cref="T:NationalInstruments.DataInfrastructure.DigitalState"/><c>&gt;</c> members that mutate the
        /// list are not supported.</summary>
        bool ICollection<DigitalState>.IsReadOnly => true;

        /// <summary>Always throws <see cref="T:System.NotSupportedException"/> on set; <see cref="T:System.Collections.Generic.IList`1"/><c>&lt;</c>
        /// <see cref="T:NationalInstruments.DataInfrastructure.DigitalState"/><c>&gt;</c> members that mutate the
        /// list are not supported.</summary>
        DigitalState IList<DigitalState>.this[int index] { get => this[index]; set => throw ExceptionBuilderBase.NotSupported(); }

        /// <summary>Copies this sampling into the passed in array.</summary>
        public void CopyTo(DigitalState[] array, int arrayIndex) => SafeValues.CopyTo(array, arrayIndex);

        /// <summary>Returns the index of the item within the sampling.</summary>
        public int IndexOf(DigitalState item) => SafeValues.IndexOf(item);

        /// <summary>Determines whether the list contains the specified digital state.</summary>
        public bool Contains(DigitalState item) => SafeValues.Contains(item);

        /// <summary>Returns the enumerator for the sampling.</summary>
        public IEnumerator<DigitalState> GetEnumerator() => SafeValues.GetEnumerator();

        /// <summary>Returns the enumerator for the sampling.</summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        void ICollection<DigitalState>.Add(DigitalState item) => throw ExceptionBuilderBase.NotSupported();

        void ICollection<DigitalState>.Clear() => throw ExceptionBuilderBase.NotSupported();

        void IList<DigitalState>.Insert(int index, DigitalState item) => throw ExceptionBuilderBase.NotSupported();

        bool ICollection<DigitalState>.Remove(DigitalState item) => throw ExceptionBuilderBase.NotSupported();

        void IList<DigitalState>.RemoveAt(int index) => throw ExceptionBuilderBase.NotSupported();

        static DigitalSample[] CreateCachedDigitalStateSamples()
        {
            var digitalStates = EnumUtility.GetValues<DigitalState>();

            var cachedItems = new DigitalSample[digitalStates.Length];
            for (int i = 0; i < digitalStates.Length; i++)
            {
                // Cached samples use indexData 0, so both ParentIndex and StateIndex read -1.
                cachedItems[i] = new DigitalSample(new[] { digitalStates[i] });
            }

            return cachedItems;
        }

        static void Validate(int parentIndex)
        {
            // The upper bound is 32767 because a stored 32768 would read back as the short -32768
            // and then be clamped to -1.
            parentIndex.GuardParam(nameof(parentIndex)).IsInRange(parentIndex >= 0 && parentIndex <= 32767, "Value must be non-negative and less than 32768.");
        }

        static IList<DigitalState> FindValues(IList<DigitalState> values)
        {
            // A DigitalSample passed in as the list is unwrapped, so the new sample shares its
            // inner list instead of wrapping a boxed copy. A sample whose Values is null yields
            // null here, which the private constructor accepts.
            if (!(values is DigitalSample))
            {
                return values;
            }

            return ((DigitalSample)values).Values;
        }

        /// <summary>
        /// Layout: parent index in the low 16 bits, state index in the high 16 bits, and the whole
        /// word inverted. For parent 5 and state -1 the word is 0xFFFF0005, stored inverted as
        /// 0x0000FFFA. A zero-filled (default) value therefore decodes to -1 for both indices.
        /// </summary>
        static uint GetIndexData(int parentIndex, int stateIndex = -1)
        {
            ushort low = unchecked((ushort)parentIndex);
            ushort high = unchecked((ushort)stateIndex);
            uint indexData = ((uint)high << StateIndexBitCount) | low;

            // now invert it so that the parent index is read as zero when index data is zero-filled
            indexData = ~indexData;

            return indexData;
        }

        static int GetParentIndexFromIndexData(uint indexData, bool isParentIndex = true)
        {
            // indexData is assumed to be inverted
            // now uninvert it so that we can do our math properly
            indexData = ~indexData;

            // The selected half is reinterpreted as a signed short, so 0xFFFF reads as -1.
            ushort parentIndex16 = isParentIndex ? unchecked((ushort)indexData) : unchecked((ushort)(indexData >> StateIndexBitCount));

            int parentIndex = (short)parentIndex16;
            // Any other negative short is clamped to -1, so callers see either a valid index or
            // -1.
            return Math.Max(InvalidIndexValue, parentIndex);
        }

        static DigitalSample? TryParse(string input)
        {
            bool succeeded = true;
            int parentIndex;
            string stateSampleText;
            // Without a separator the whole input is taken as the state text and there is no
            // parent index.
            if (input.Separate(new string(ParentSeparator, 1), out string maybeParentIndex, out stateSampleText))
            {
                // Negative parent indices are rejected.
                if (!int.TryParse(maybeParentIndex, out parentIndex) || parentIndex < 0)
                {
                    succeeded = false;
                }
            }
            else
            {
                parentIndex = InvalidIndexValue;
                stateSampleText = maybeParentIndex;
            }

            int stateIndex = stateSampleText.IndexOf(leftSquareBracket);
            if (stateIndex >= 0)
            {
                int rightSquareBracketIndex = stateIndex + 2;
                // A bracketed state index needs a parent index. The brackets must enclose exactly
                // one character.
                if (parentIndex < 0 || rightSquareBracketIndex >= stateSampleText.Length || stateSampleText[rightSquareBracketIndex] != rightSquareBracket)
                {
                    succeeded = false;
                }
                else
                {
                    // Drops the two brackets and keeps the character between them.
                    stateSampleText = stateSampleText.Substring(0, stateIndex) + stateSampleText.Substring(1 + stateIndex, 1) + stateSampleText.Substring(1 + rightSquareBracketIndex);
                    // Converts the string position into a signal index, because characters are
                    // stored in reverse. In "1[0]1" the bracket is at position 1; after removal
                    // the text is "101" and the signal index is 3 - 1 - 1 = 1.
                    stateIndex = stateSampleText.Length - stateIndex - 1;
                }
            }

            // EmptyToken counts as zero signals only without brackets. An empty string also gives
            // zero signals.
            var count = stateIndex < 0 && stateSampleText.OrdinalEqual(EmptyToken) ? 0 : stateSampleText.Length;

            // Zero signals leave values null, matching default and cached instances, which go
            // through SafeValues.
            var values = count == 0 ? null : new DigitalState[stateSampleText.Length];
            for (var i = 0; succeeded && i < count; i++)
            {
                var chr = stateSampleText[i];
                // The first character maps to the highest signal. Parsing stops at the first
                // character with no known state.
                succeeded = DigitalStateUtility.TryGetState(chr, out values[count - i - 1]);
            }

            if (succeeded)
            {
                var indexData = GetIndexData(parentIndex, stateIndex);
                return new DigitalSample(values, indexData);
            }

            return null;
        }

        // for singletons, Values is null, so don't get a null ref exception here;
        // instead, just pass along using a singleton instance, emptyValues
        IList<DigitalState> SafeValues => Values ?? emptyValues;

        bool ValuesEqual(DigitalSample other)
        {
            // same data instance
            if (object.ReferenceEquals(Values, other.Values))
            {
                return true;
            }

            // same size
            var count = Count;
            // Count goes through SafeValues. Null and empty lists both count 0, so they compare
            // equal without indexing Values.
            var equal = count == other.Count;

            // same values
            for (var i = 0; equal && i < count; i++)
            {
                equal = Values[i] == other.Values[i];
            }

            return equal;
        }

        int GetBufferHashCode()
        {
            var count = Count;
            var hashCode = count;

            for (var i = 0; i < count; i++)
            {
                // Multiply-by-33 and XOR combine over the states in order. An empty or null list
                // hashes to 0, so null and empty values hash alike.
                hashCode = ((hashCode << 5) + hashCode) ^ Values[i].GetHashCode();
            }

            return hashCode;
        }

        const int defaultData = 0;
        const int StateIndexBitCount = 16;
        const int InvalidIndexValue = -1;
        const string EmptyToken = "Empty";
        const char ParentSeparator = ':';
        const char leftSquareBracket = '[';
        const char rightSquareBracket = ']';

        static readonly DigitalState[] emptyValues = EnumerableExtensions.EmptyArray<DigitalState>();
        static readonly DigitalSample[] cachedDigitalStateSamples = CreateCachedDigitalStateSamples();

        readonly IList<DigitalState> values;
        readonly uint indexData;
        DigitalSample(IList<DigitalState> values, uint indexData)
        {
            var valuesGuard = values.GuardParam(nameof(values));
            // At most 32767 signals, so any state index fits in the signed 16-bit half of
            // indexData. Null values are allowed here.
            valuesGuard.Satisfies(values == null || values.Count <= 32767, "Size of values collection must be less than or equal to 32767.");

            this.values = values;
            this.indexData = indexData;
        }

        /// <summary>Creates a new <see cref="DigitalSample"/> instance with values.</summary>
        public DigitalSample(IList<DigitalState> values)
            : this(FindValues(values), defaultData)
        {
        }

        /// <summary>Creates a new <see cref="DigitalSample"/> instance with parent index and values.</summary>
        public DigitalSample(IList<DigitalState> values, int parentIndex)
            : this(FindValues(values), GetIndexData(parentIndex))
        {
            // Runs after the base call has already encoded the index. An out-of-range index still
            // throws before the instance is returned.
            Validate(parentIndex);
        }

        /// <summary>Creates a new <see cref="DigitalSample"/> instance with state index, parent index and values.</summary>
        public DigitalSample(IList<DigitalState> values, int parentIndex, int stateIndex)
            : this(FindValues(values), GetIndexData(parentIndex, stateIndex))
        {
            Validate(parentIndex);
            // The state index must address one of this sample's signals.
            Validation.IndexInRange(stateIndex.GuardParam(nameof(stateIndex)), this.Count);
        }

        IList<DigitalState> Values => values;

        uint IndexData => indexData;

        /// <summary>
        /// Determines whether the specified <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/> is equal
        /// to the current <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/>.
        /// </summary>
        /// <param name="other">
        /// The <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/> to compare with the current
        /// <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/>.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/> is
        /// equal to the current <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/>; otherwise, <see langword="false"/>.
        /// </returns>
        public bool Equals(DigitalSample other)
        {
            // The index data must match too, so the same states with a different parent or state
            // index are unequal.
            return IndexData == other.IndexData && ValuesEqual(other);
        }

        /// <summary>
        /// Indicates whether the first <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/> is equal to the
        /// second <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/>.
        /// </summary>
        public static bool operator ==(DigitalSample left, DigitalSample right)
        {
            // EqualityComparer.Default uses the IEquatable Equals, so neither side is boxed.
            return EqualityComparer<DigitalSample>.Default.Equals(left, right);
        }

        /// <summary>
        /// Indicates whether the first <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/> is not equal
        /// to the second <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/>.
        /// </summary>
        public static bool operator !=(DigitalSample left, DigitalSample right)
        {
            return !EqualityComparer<DigitalSample>.Default.Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current
        /// <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current
        /// <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/>.</param>
        /// <returns>
        /// <see langword="true"/> if the specified <see cref="T:System.Object"/> is equal to the current
        /// <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/>; otherwise, <see langword="false"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj is DigitalSample)
            {
                return Equals((DigitalSample)obj);
            }

            return false;
        }

        /// <summary>Serves as a hash function for a <see cref="T:NationalInstruments.DataInfrastructure.DigitalSample"/>
        /// object.</summary>
        /// <returns>A hash code for this instance that is suitable for use in hashing algorithms
        /// and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // The index data and the states both feed the hash, matching what Equals compares.
            int hash = EqualityComparer<uint>.Default.GetHashCode(IndexData);
            hash = ((hash << 5) + hash) ^ GetBufferHashCode();
            return hash;
        }
    }
}
