/*
 * Marks a data store that has been disposed. Each of its overridden data operations throws an
 * ObjectDisposedException built from the name and message given to the constructor. IsWritable,
 * IsVolatile and DebugInfo still return values, so the store can be inspected without throwing.
 */
using System;
using NationalInstruments.DataInfrastructure.Primitives;

namespace NationalInstruments.DataInfrastructure.Internal
{
    internal sealed class DisposedRawDataStore<TData> : RawDataStore<TData>
    {
        private readonly string _objectName;
        private readonly string _message;

        public DisposedRawDataStore(string objectName, string message)
        {
            _objectName = objectName;
            _message = message;
        }

        #region Overrides

        /// <summary>
        /// Size throws instead of returning zero, so code that checks the length first still fails
        /// at once.
        /// </summary>
        public override int Size => throw GetException();

        public override bool IsWritable => true;

        public override bool IsVolatile => false;

        public override string DebugInfo => "Disposed";

        public override BufferPool BufferPool => throw GetException();

        public override TData this[int index]
        {
            get => throw GetException();
            set => throw GetException();
        }

        public override void AddReference() => throw GetException();

        public override void RemoveReference() => throw GetException();

        public override void Touch() => throw GetException();

        public override int IndexOf(TData item) => throw GetException();

        public override RawDataStore<TData> Copy() => throw GetException();

        protected override RawDataStore<TData> SliceCore(int startIndex, int length) => throw GetException();

        public override RawDataStore<TResult> Transform<TResult>(Func<TData, TResult> transformer) => throw GetException();

        #endregion

        /// <summary>
        /// Returns the exception rather than throwing it, so each member can write "throw
        /// GetException()". Each call builds a new exception.
        /// </summary>
        public Exception GetException() => new ObjectDisposedException(_objectName, _message);
    }
}
