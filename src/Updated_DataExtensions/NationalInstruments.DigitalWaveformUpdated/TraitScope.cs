using System;
using System.Collections.Generic;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// Immutable value trait scope type, indicating a single point, a contiguous range of points,
    /// or a stream of points in a waveform.
    /// </summary>
    [Serializable]
    public struct TraitScope : IEquatable<TraitScope>
    {
        /// <summary>
        /// Trait scope that indicates that the trait value applies to a series of streaming (not
        /// necessarily contiguous) samples with unknown starting index. Stream-scoped traits are
        /// either global (from the start of the stream to the end), or repeating (used
        /// with samples that have a *[list]*). The trait's value applies to the entire
        /// stream.
        /// </summary>
        public static readonly TraitScope StreamScope = new TraitScope(StreamIndex, StreamLength, null);

        /// <summary>
        /// Trait scope that indicates that the trait value applies to a buffer, not to any specific
        /// index in the buffer: a "scaling factor" trait could be applied to the y-data of fully analog
        /// buffer, perhaps to indicate a *[1V:0]* y-multiplier. Such traits are called "buffer-scoped".
        /// </summary>
        public static readonly TraitScope BufferScope = new TraitScope(BufferIndex, BufferLength, null);

        /// <summary>
        /// Special length indicating that the <see cref="TraitScope"/> is a stream scope.
        /// </summary>
        private const int StreamLength = -2;

        /// <summary>
        /// Special index used together with <see cref="StreamLength"/> to indicate that the
        /// <see cref="TraitScope"/> is a stream scope.
        /// </summary>
        private const int StreamIndex = -1;

        /// <summary>
        /// Special length used together with an index of <see cref="BufferIndex"/> to indicate
        /// that the <see cref="TraitScope"/> is a buffer scope.
        /// </summary>
        private const int BufferLength = -1;

        /// <summary>
        /// Special index used together with <see cref="BufferLength"/> to indicate that the
        /// <see cref="TraitScope"/> is a buffer scope.
        /// </summary>
        private const int BufferIndex = 0;

        /// <summary>
        /// Special length indicating that the <see cref="TraitScope"/> is an empty scope.
        /// </summary>
        private const int EmptyLength = 0;

        /// <summary>
        /// Internal index of the <see cref="TraitScope"/>. Negative for a stream scope,
        /// otherwise any value &gt;= 0.
        /// </summary>
        private readonly int _index;

        /// <summary>
        /// Internal length of the <see cref="TraitScope"/>. Negative for a stream or buffer scope,
        /// otherwise any value &gt;= 0.
        /// </summary>
        private readonly int _length;

        /// <summary>
        /// Gets whether this <see cref="TraitScope"/> is a "stream scope".
        /// </summary>
        public bool IsStreamScope => _length == StreamLength;

        /// <summary>
        /// Gets whether this <see cref="TraitScope"/> is a "buffer scope".
        /// </summary>
        public bool IsBufferScope => _length == BufferLength;

        /// <summary>
        /// Gets whether this <see cref="TraitScope"/> is an "empty scope".
        /// </summary>
        public bool IsEmptyScope => _length == EmptyLength;

        /// <summary>
        /// Gets the starting (inclusive) index of the scope sample
        /// </summary>
        public int? StartIndex
        {
            get { return _index >= 0 ? _index : (int?)null; }
        }

        /// <summary>
        /// Gets the length of the scope sample
        /// </summary>
        public int? Length
        {
            get { return _length >= 0 ? _length : (int?)null; }
        }

        /// <summary>
        /// Gets the last (inclusive) index of the scope sample
        /// </summary>
        public int? EndIndex
        {
            get { return _length > 0 ? (StartIndex + Length) - 1 : null; }
        }

        /// <summary>
        /// Initializes a trait scope with single point <c>index</c> and <c>length</c> equal to 1.
        /// </summary>
        /// <param name="sampleIndex">Index of sample</param>
        public TraitScope(int sampleIndex)
            : this(sampleIndex, length: 1, argumentName: "sampleIndex")
        {
        }

        /// <summary>
        /// Initializes a new instance of the TraitScope class.
        /// </summary>
        /// <param name="startIndex">The starting (inclusive) index of the scope</param>
        /// <param name="length">The length of the scope</param>
        public TraitScope(int startIndex, int length)
            : this(startIndex, length, "startIndex")
        {
        }

        /// <summary>
        /// Returns a human-readable string representation of the <see cref="TraitScope"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            string scopeFormatString;
            switch (_length)
            {
                case StreamLength:
                    scopeFormatString = "[Stream]";
                    break;
                case BufferLength:
                    scopeFormatString = "[Buffer]";
                    break;
                case EmptyLength:
                    scopeFormatString = "|{0}";
                    break;
                case 1:
                    scopeFormatString = "[{0}]";
                    break;
                default:
                    scopeFormatString = "[{0}–{1}]";
                    break;
            }

            return CommonExtensions.FormatWithCurrentCulture(scopeFormatString, StartIndex, EndIndex);
        }

        /// <summary>
        /// Intersects two scopes.
        /// </summary>
        /// <param name="left">The first <see cref="TraitScope" /></param>
        /// <param name="right">The second <see cref="TraitScope" /></param>
        /// <returns>
        /// The intersected <see cref="TraitScope" />
        /// </returns>
        public static TraitScope Intersect(TraitScope left, TraitScope right)
        {
            if (left.IsStreamScope)
            {
                return right;
            }

            if (right.IsStreamScope)
            {
                return left;
            }

            if (left.IsBufferScope)
            {
                return right;
            }

            if (right.IsBufferScope)
            {
                return left;
            }

            // normalize the scope so they both have the same start index
            return left._index >= right._index
                ? NormalizeAndIntersect(left, right)
                : NormalizeAndIntersect(right, left);
        }

        /// <summary>
        /// Creates a scope that covers both scopes specified.
        /// </summary>
        /// <param name="left">The first <see cref="TraitScope" /></param>
        /// <param name="right">The second <see cref="TraitScope" /></param>
        /// <returns> A <see cref="TraitScope"/></returns>
        public static TraitScope Cover(TraitScope left, TraitScope right)
        {
            if (left.IsStreamScope || right.IsStreamScope)
            {
                return TraitScope.StreamScope;
            }

            if (left.IsBufferScope || right.IsBufferScope)
            {
                return TraitScope.BufferScope;
            }

            // start of union so the left and right scopes are contained
            int startIndex = Math.Min(left._index, right._index);            

            // end of the union so the left and right scopes are contained
            int endIndex = Math.Max(left.EndIndex ?? left._index, right.EndIndex ?? right._index);

            // if left and right are both empty trait scopes then the union will have a length of zero
            int minLength = Math.Min(1, Math.Max(left._length, right._length));

            // if the length of the union is zero (i.e. both are empty scopes) or matches the start index,
            // then the trait scope length should be zero
            int length = (endIndex - startIndex) + minLength;

            return new TraitScope(startIndex, length);
        }

        /// <summary>
        /// True if this scope contains the sample at the specified index.
        /// </summary>
        /// <param name="sampleIndex">sample index to check</param>
        /// <returns>true if sample exists in the scope</returns>
        public bool Contains(int sampleIndex)
        {
            var contractScopeIndex = _index < 0 ? 0 : _index;
            var contractScopeEndIndex = IsGlobalScope ? int.MaxValue : _length;
            return sampleIndex >= contractScopeIndex && (sampleIndex - contractScopeIndex) < contractScopeEndIndex;
        }

        /// <summary>
        /// True if the containing scope covers the same or a greater range than the specified
        /// scope: i.e., true if the entire range of the specified scope falls within the range.
        /// For example, [0-5] contains [1-4] but does not contain [4-9].
        ///
        /// A range contains itself (i.e. [0-5] contains [0-5]).
        ///
        /// Global scope [x-?] contains itself and all scopes that start at or after x.
        /// </summary>
        /// <param name="scope">Scope to check for containment in this scope.</param>
        /// <returns>True if the scope is equal to or is contained within the range.</returns>
        public bool Contains(TraitScope scope)
        {
            var startDifference = scope._index - _index;
            var thisScopeEndIndex = IsGlobalScope ? int.MaxValue : (_length - startDifference);
            var scopeEndIndex = scope.IsGlobalScope ? int.MaxValue : scope._length;

            return startDifference >= 0 && scopeEndIndex <= thisScopeEndIndex;
        }

        /// <summary>
        /// True if this scope overlaps the specified scope.
        /// </summary>
        /// <param name="scope">Scope to check for containment in this scope.</param>
        /// <returns>True if the scope overlaps this scope.</returns>
        public bool Overlaps(TraitScope scope)
        {
            return IsGlobalScope || scope.IsGlobalScope || Contains(scope) || Contains(scope._index) || scope.Contains(_index);
        }

        /// <summary>
        /// Compares two scopes based on the specified method of comparison.
        /// </summary>
        /// <param name="left">Left hand scope to compare.</param>
        /// <param name="right">Right hand scope to compare.</param>
        /// <param name="scopeComparison">Type of comparison being performed.</param>
        /// <returns>True if the comparison succeeds, false otherwise.</returns>
        public static bool Compare(TraitScope left, TraitScope right, ScopeComparison scopeComparison)
        {
            scopeComparison.GuardParam("scopeComparison").EnumIsDefined();
            switch (scopeComparison)
            {
                case ScopeComparison.Equals:
                    return left.Equals(right);
                case ScopeComparison.Overlaps:
                    return left.Overlaps(right);
                case ScopeComparison.Contains:
                    return left.Contains(right);
                case ScopeComparison.ContainedBy:
                    return right.Contains(left);
            }
            return left.Equals(right);
        }

        /// <summary>
        /// Initializes a new instance of the TraitScope class.
        /// </summary>
        /// <param name="index">
        /// The starting (inclusive) index of the scope, <see cref="StreamIndex"/> or <see cref="BufferIndex"/>
        /// </param>
        /// <param name="length">
        /// The length of the scope, which may be <see cref="StreamLength"/>,
        /// <see cref="BufferLength"/>, or a value &gt;= 0.
        /// </param>
        /// <param name="argumentName">
        /// Name of the argument being validated.  Null to skip argument validation.
        /// </param>
        private TraitScope(int index, int length, string argumentName)
        {
            if (argumentName != null)
            {
                index.GuardParam(argumentName).NonNegative();
                length.GuardParam("length").NonNegative();
            }

            _index = index;
            _length = length;
        }

        /// <summary>
        /// Gets whether the <see cref="TraitScope"/> is a "global scope".
        /// </summary>
        internal bool IsGlobalScope
        {
            get { return _length < 0; }
        }

        /// <summary>
        /// Internal method to normalize scopes that may not have equal starting indexes
        /// </summary>
        /// <param name="left">The <see cref="TraitScope"/> with the larger (or equal) starting index</param>
        /// <param name="right">The <see cref="TraitScope"/> with the smaller (or equal) starting index</param>
        /// <returns>The normalized <see cref="TraitScope"/></returns>
        private static TraitScope NormalizeAndIntersect(TraitScope left, TraitScope right)
        {
            // Normalize the scope relative to the greater index
            var virtualIndex = left._index - right._index;
            var newIndex = left._index;
            var length = Math.Min(left._length, right._length - virtualIndex);

            return length >= 0 ? new TraitScope(newIndex, length) : new TraitScope();
        }

        /// <summary>
        /// Compares the current object with another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// A value that indicates the relative order of the objects being compared. The return value has the following meanings: Less than zero: This object is less than the <paramref name="other"/> parameter.Zero: This object is equal to <paramref name="other"/>. Greater than zero: This object is greater than <paramref name="other"/>.
        /// </returns>
        internal int CompareTo(TraitScope other)
        {
            int result = _index.CompareTo(other._index);            
            if (result == 0)
            {
                uint length = (uint)_length;
                result = ((uint)other._length).CompareTo(length);
            }

            return result;
        }

        /// <summary>
        /// Returns whether the specified <see cref="TraitScope"/> equals the current object.
        /// </summary>
        /// <param name="other">The object to compare to.</param>
        /// <returns>True if the objects are equal; false, otherwise.</returns>
        private bool IsEqualTo(TraitScope other)
        {
            return other._index == _index && other._length == _length;
        }

        /// <summary>
        /// Returns the hash code for this object.
        /// </summary>
        /// <returns>The hash code.</returns>
        private int GetStronglyTypedHashCode()
        {
            int hashCode = _index.GetHashCode();
            hashCode = ((hashCode << 5) + hashCode) ^ _length.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the other parameter; otherwise, false.
        /// </returns>
        public bool Equals(TraitScope other)
        {
            return IsEqualTo(other);
        }

        /// <summary>
        /// Equality operator
        /// </summary>
        /// <param name="left">Left side scope</param>
        /// <param name="right">Right side scope</param>
        /// <returns>True if left is equal to right.</returns>
        public static bool operator ==(TraitScope left, TraitScope right)
        {
            return EqualityComparer<TraitScope>.Default.Equals(left, right);
        }

        /// <summary>
        /// Inequality operator
        /// </summary>
        /// <param name="left">Left side scope</param>
        /// <param name="right">Right side scope</param>
        /// <returns>True if left is not equal to right.</returns>
        public static bool operator !=(TraitScope left, TraitScope right)
        {
            return !EqualityComparer<TraitScope>.Default.Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return obj is TraitScope && Equals((TraitScope)obj);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit integer that is the hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            return GetStronglyTypedHashCode();
        }
    }
}
