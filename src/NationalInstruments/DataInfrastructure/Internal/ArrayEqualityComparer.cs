using System;
using System.Collections.Generic;
using NationalInstruments.DataInfrastructure.Primitives;
using NationalInstruments.Internal;

namespace NationalInstruments.DataInfrastructure.Internal
{
    /// <summary>Compares arrays for hash code equality.</summary>
    /// <typeparam name="T">The element type of the arrays.</typeparam>
    internal sealed class ArrayEqualityComparer<T> : IEqualityComparer<T[]>
    {
        /// <summary>
        /// Private so that all callers share Instance.
        /// </summary>
        private ArrayEqualityComparer() { }

        #region IEqualityComparer<T[]> Members

        /// <summary>Compares two objects for item-wise equality.</summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns><c>true</c> if <paramref name="x"/> and <paramref name="y"/> have the same size and all corresponding elements are equal; <c>false</c>
        /// otherwise.</returns>
        public bool Equals(T[] x, T[] y)
        {
            // Covers both arguments being null as well as the same instance.
            if (x == y) return true;

            if (x == null || y == null || x.Length != y.Length) return false;

            for (var i = 0; i < x.Length; ++i)
                if (!Equals(x[i], y[i]))
                    return false;

            return true;
        }

        /// <summary>
        /// Null matches only null. Otherwise the first element's own Equals decides.
        /// </summary>
        private static bool Equals(T a, T b) => a == null ? b == null : a.Equals(b);

        /// <summary>Returns a hash code for the entire array.</summary>
        /// <remarks>If you use this for serialization or other external purposes, note that .NET does not specify that hash codes are stable across
        ///          versions or machines.</remarks>
        /// <param name="array">The array to hash.</param>
        /// <returns>The hash code for the array.</returns>
        public int GetHashCode(T[] array) => (array == null || array.Length == 0) ? 0 : GetHashCode(array, 0, array.Length);

        private static int GetHashCode(T[] array, int index, int length)
        {
            if (length == 1) return ConversionUtility.GetHashCode(array[index]);

            // We want to balance left and right recursion to avoid pathological behavior when the array is near full or empty.
            var split = length / 2;
            var leftHash = GetHashCode(array, index, split);
            var rightHash = GetHashCode(array, index + split, length - split);

            return ConversionUtility.CombineHashCodes(leftHash, rightHash);
        }

        /// <summary>The singleton instance of this comparer.</summary>
        /// <value>This value must only be used for invocations whose type parameter <typeparamref name="T"/> exactly matches the actual element type of the
        /// array(s) being
        ///          compared. In particular, when comparing arrays declared as arrays of <see cref="Object"/>, this method will only work if all elements have the
        ///          same dynamic type.</value>
        public static readonly ArrayEqualityComparer<T> Instance = new ArrayEqualityComparer<T>();

        #endregion IEqualityComparer<T[]> Members
    }
}
