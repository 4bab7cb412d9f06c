using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Provides a non-generic base class for <see cref="RawDataStore{TData}"/>.
    /// </summary>
    public abstract partial class RawDataStore
    {
        private int _verifier;

        #region Abstract API

        /// <summary>
        /// The <see cref="Type"/> of the data elements that the
        /// <see cref="RawDataStore{TData}"/> represents.
        /// </summary>
        public abstract Type DataType { get; }

        /// <summary>
        /// The number of data elements that the <see cref="RawDataStore{TData}"/>
        /// can contain.
        /// </summary>
        public abstract int Size { get; }

        internal abstract bool GetIsVolatile();

        #endregion

        #region Virtual API

        /// <summary>
        /// Determines if the data stored in the <see cref="RawDataStore{TData}"/> can be written to.
        /// <para>
        /// If the actual data is writable, but it should not be, then <see cref="Invalidate"/> should be called
        /// when the data changes. If the data may change, the <see cref="RawDataStore{TData}"/> constructor
        /// should be called with a <see langword="true"/> value passed to parameter <c>isWritable</c>.
        /// Derived classes are also free to re-implement the <see cref="IsWritable"/> property, but doing so is
        /// discouraged since the underlying implementation assumes that the base property will always return
        /// the correct value.
        /// </para>
        /// </summary>
        public virtual bool IsWritable => false;

        #endregion

        #region Implementation
        private ParentCollection _parents = ParentCollection.Empty;

        internal RawDataStore(IEnumerable<RawDataStore> dependencies)
        {
            if (dependencies != null)
            {
                foreach (var dependency in dependencies)
                {
                    AddParent(dependency);
                }
            }
        }

        internal int GetInvalidationListenerCount() => Enumerable.Count(_parents);

        /// <summary>
        /// Checks if <see cref="GetIsVolatile"/> returns <see langword="true"/>.
        /// <see cref="GetIsVolatile"/> is called every time the value is retrieved.
        /// </summary>
        private bool IsVolatile => GetIsVolatile();

        /// <summary>
        /// A string that contains information used when debugging.
        /// </summary>
        /// <value>
        /// Defaults to <see langword="null"/>.
        /// </value>
        public virtual string DebugInfo => null;

        /// <summary>
        /// Gets the verifier. This is a version of the <see cref="RawDataStore{TData}"/>
        /// which is incremented whenever <see cref="Invalidate"/> is called. 
        /// </summary>
        /// <returns>The verifier as an integer.</returns>
        public int GetVerifier() => Interlocked.CompareExchange(ref _verifier, 0, 0);

        /// <summary>
        /// Replaces the <paramref name="dataStore"/> with a disposed data store that reports
        /// the buffer as disposed. This is typically used by <see cref="IDisposable.Dispose"/>.
        /// </summary>
        /// <typeparam name="TData">The data element type of <paramref name="dataStore"/>.</typeparam>
        /// <param name="dataStore">The data store to dispose as an l-value.</param>
        /// <param name="expectedVerifier">The verifier that is expected to be returned by <see cref="GetVerifier"/>.</param>
        /// <remarks>
        /// This also calls <see cref="RawDataStore{TData}.RemoveReference"/>.
        /// </remarks>
        public static void Dispose<TData>(ref RawDataStore<TData> dataStore, int expectedVerifier) =>
            Dispose(ref dataStore, "The buffer has been disposed.", expectedVerifier);

        /// <summary>
        /// Checks the verifier of the <paramref name="dataStore"/>. If it does not match, the
        /// <paramref name="dataStore"/> is replaced with a disposed data store that reports the modification.
        /// </summary>
        /// <typeparam name="TData">The data element type of <paramref name="dataStore"/>.</typeparam>
        /// <param name="dataStore">The data store to verify as an l-value.</param>
        /// <param name="expectedVerifier">The verifier that is expected to be returned by <see cref="GetVerifier"/>.</param>
        /// <returns>
        /// <see langword="true"/> if the verifiers match; otherwise it returns
        /// <see langword="false"/>.
        /// </returns>
        /// <remarks>
        /// On a mismatch this also calls <see cref="RawDataStore{TData}.RemoveReference"/>.
        /// </remarks>
        public static bool Verify<TData>(ref RawDataStore<TData> dataStore, int expectedVerifier)
        {
            if (dataStore.GetVerifier() != expectedVerifier)
            {
                return Dispose(ref dataStore, "The data store was modified.", expectedVerifier);
            }

            return true;
        }

        private static bool Dispose<TData>(ref RawDataStore<TData> dataStore, string message, int expectedVerifier)
        {
            dataStore.RemoveReference();
            dataStore = new DisposedRawDataStore<TData>(
                typeof(Buffer<TData>).GetDisplayName(),
                message) { _verifier = expectedVerifier };

            return false;
        }

        /// <summary>
        /// Called when the data has been invalidated, so that any dependent <see cref="RawDataStore{TData}"/> can
        /// react if necessary. This invalidates the store, so that any derived <see cref="RawDataStore{TData}"/> can
        /// safely assume that when writing to its target array, that the source will
        /// already either be guaranteed not to change or will have already been updated. Note that the developer is
        /// still considered responsible for specialized forms of product usage, such as modifying the source during
        /// a read operation on the target to the <see cref="RawDataStore{TData}"/>.
        /// </summary>
        protected void Invalidate()
        {
            Interlocked.Increment(ref _verifier);

            OnInvalidate(default(InvalidatedArgs));
        }

        /// <summary>
        /// This wraps <see cref="Object.ReferenceEquals"/>.
        /// </summary>
        /// <seealso cref="object.ReferenceEquals"/>
        /// <param name="obj">The object to compare against the current object.</param>
        /// <returns>
        /// <see langword="true"/> if the <paramref name="obj"/> to equal to the current
        /// object and <see langword="false"/> otherwise.
        /// </returns>
        public sealed override bool Equals(object obj) => object.ReferenceEquals(this, obj);

        /// <summary>
        /// Returns the reference-based hash code of <see cref="object.GetHashCode"/>.
        /// </summary>
        /// <returns>
        /// A hash code that is suitable for use with hash tables.
        /// </returns>
        public sealed override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString() => "{0}: Size={1}".FormatWithCurrentCulture(GetType().GetDisplayName(), Size);

        [Conditional("DEBUG")]
        internal void AddDebugOwner(bool isWritable)
        {
        }

        [Conditional("DEBUG")]
        internal void ChangingOwner(bool isWritable)
        {
        }

        [Conditional("DEBUG")]
        internal void DebugReadOnly()
        {
        }

        [Conditional("DEBUG")]
        internal void DebugWritable()
        {
        }

        private sealed class ParentCollection : IEnumerable<RawDataStore>
        {
            private readonly WeakReference[] _parents;
            public readonly int Count;

            private ParentCollection(WeakReference[] parents, int count)
            {
                _parents = parents;
                Count = count;
            }

            public static ParentCollection Add(ParentCollection parents, RawDataStore parent)
            {
                if (parents.Count > 0 && object.ReferenceEquals(parents._parents[0].Target, parent))
                {
                    return null;
                }

                var references = new WeakReference[parents.Count + 1];
                references[0] = new WeakReference(parent);
                var count = 1;
                for (int i = 0; i < parents.Count; i++)
                {
                    var reference = parents._parents[i];
                    if (reference.IsAlive &&
                        !object.ReferenceEquals(reference.Target, parent))
                    {
                        references[count++] = reference;
                    }
                }

                return new ParentCollection(references, count);
            }

            public static ParentCollection TryClean(ParentCollection parents, int living)
            {
                if (living == 0)
                    return Empty;

                var cleaned = new List<WeakReference>(living);
                foreach (var reference in parents._parents)
                {
                    if (reference != null && reference.IsAlive)
                        cleaned.Add(reference);
                }

                if (cleaned.Count != living)
                    return null;

                return new ParentCollection(cleaned.ToArray(), living);
            }

            public IEnumerator<RawDataStore> GetEnumerator()
            {
                for (int i = 0; i < Count; ++i)
                {
                    var reference = _parents[i];
                    var value = (RawDataStore)reference.Target;
                    if (value != null)
                        yield return value;
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            public static readonly ParentCollection Empty = new ParentCollection(null, 0);
        }

        private void AddParent(RawDataStore parent)
        {
            if (parent == null || !parent.IsVolatile)
            {
                return;
            }

            CommonExtensions.AtomicUpdate<ParentCollection, RawDataStore>(ref parent._parents, this, ParentCollection.Add);
        }

        private void OnInvalidate(RawDataStore.InvalidatedArgs source)
        {
            var parents = Interlocked.CompareExchange(ref _parents, null, null);
            var living = 0;
            foreach (var parent in parents)
            {
                living++;
                parent.OnInvalidate(this, source);
            }

            if (living != parents.Count)
                CommonExtensions.AtomicUpdate<ParentCollection, int>(ref _parents, living, ParentCollection.TryClean);
        }

        private void OnInvalidate(RawDataStore parent, RawDataStore.InvalidatedArgs args) => Invalidate();
        #endregion
    }
}
