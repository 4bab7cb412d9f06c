/*
 * Provides one zero-length store for each TData through Instance; the private constructor makes
 * Instance the only object of this type. It has no pool, and its reference calls do nothing. Copy
 * returns the store itself, and Transform returns the empty store of the result type. TryJoin
 * returns the other store unchanged.
 */
using System;
using NationalInstruments.DataInfrastructure.Primitives;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Internal
{
    internal sealed class EmptyDataStore<TData> : RawDataStore<TData>
    {
        private EmptyDataStore() { }

        #region Overrides

        /// <summary>
        /// Size is 0, so every index is out of range.
        /// </summary>
        public override TData this[int index]
        {
            get => throw ExceptionBuilderBase.IndexOutOfRange();
            set => throw ExceptionBuilderBase.IndexOutOfRange();
        }

        public override int Size => 0;

        public override bool IsWritable => true;

        public override bool IsVolatile => false;

        /// <summary>
        /// Null, because no pool owns this store. That is also why AddReference and RemoveReference
        /// are empty.
        /// </summary>
        public override BufferPool BufferPool => null;

        public override void AddReference() { }

        public override void RemoveReference() { }

        /// <summary>
        /// There are no elements that could be written, so sharing the one instance instead of
        /// cloning changes nothing.
        /// </summary>
        public override RawDataStore<TData> Copy() => this;

        public override int IndexOf(TData item) => -1;

        public override RawDataStore<TResult> Transform<TResult>(Func<TData, TResult> transformer) => EmptyDataStore<TResult>.Instance;

        public override RawDataStore<TResult> Transform<TResult>(Func<TData, int, TResult> transformer) => EmptyDataStore<TResult>.Instance;

        public override RawDataStore<TData> TryJoin(RawDataStore<TData> other) => other;

        public override string ToString() => "Empty";

        #endregion

        public static readonly RawDataStore<TData> Instance = new EmptyDataStore<TData>();
    }
}
