using System;
using System.ComponentModel;
using System.Collections.Generic;

using NationalInstruments;
using BP = NationalInstruments.DataInfrastructure.BufferPool;
using NationalInstruments.DataInfrastructure.Primitives;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;
using System.Linq.Expressions;
using System.Linq;

namespace NationalInstruments.DataInfrastructure
{
    /// <summary>
    /// A memory allocation pool for buffers of various data types
    /// whose intended effect is to allow for particular data contents
    /// (e.g. a simple sequence of [0,1,2...]).
    /// </summary>
    public sealed class SequenceBufferPool : BufferPool
    {
        /// <summary>
        /// The only instance, since the constructor is private. Every store in this file reports it
        /// as its BufferPool.
        /// </summary>
        private static readonly SequenceBufferPool s_pool = new SequenceBufferPool();
        private static readonly IGenericMaker<Func<int, Unit, object, object, int, IBuffer>> s_intervalMaker = CreateSequenceBuilder();

        private SequenceBufferPool()
        {
        }

        #region Constant Buffer Helpers

        /// <summary>
        /// Creates a buffer of specified size that contains the specified value
        /// repeated the specified number of times.
        /// </summary>
        /// <returns>The new buffer.</returns>
        /// <remarks>
        /// This is a very efficient way to create an all-zero buffer
        /// under any conditions.  However, this method will not be faster
        /// if repeated for the same thing again and again on the same buffer
        /// in-place.  That would create the overhead of a copying transform
        /// for no benefit.
        /// </remarks>
        public static Buffer<TData> CreateConstantBuffer<TData>(int size, Unit unit, TData value)
        {
            var store = new ConstantDataStore<TData>(size, value);
            var buffer = s_pool.CreateBuffer<TData>(store, unit);
            // A repeated value never decreases, so constant buffers get StreamIncreasing rather
            // than the Sequence variant that interval buffers get.
            buffer.Traits.Add(MonotonicityTrait.StreamIncreasing);
            return buffer;
        }

        #endregion

        #region Interval Buffer Helpers

        /// <summary>
        /// Creates a buffer of specified size that contains a data sequence generated
        /// by "stepping" by the increment applied to the "value" argument.
        /// </summary>
        /// <returns>The new buffer.</returns>
        public static Buffer<int> CreateIntervalBuffer(int size, Unit unit, int value, int increment)
        {
            return TryCreateIntervalBuffer<int, int>(size, unit, value, increment);
        }

        /// <summary>
        /// Creates a buffer of specified size that contains a data sequence generated
        /// by "stepping" by the increment applied to the "value" argument, with the given "stride"
        /// number of samples with the same value per step.
        /// </summary>
        /// <returns>The new buffer.</returns>
        public static Buffer<int> CreateIntervalBuffer(int size, Unit unit, int value, int increment, int stride)
        {
            return TryCreateIntervalBuffer<int, int>(size, unit, value, increment, stride);
        }

        /// <summary>
        /// Creates a buffer of specified size that contains a data sequence generated
        /// by "stepping" by the increment applied to the "value" argument.
        /// </summary>
        /// <returns>The new buffer.</returns>
        public static Buffer<double> CreateIntervalBuffer(int size, Unit unit, double value, double increment)
        {
            return TryCreateIntervalBuffer<double, double>(size, unit, value, increment);
        }

        /// <summary>
        /// Creates a buffer of specified size that contains a data sequence generated
        /// by "stepping" by the increment applied to the "value" argument, with the given "stride"
        /// number of samples with the same value per step.
        /// </summary>
        /// <returns>The new buffer.</returns>
        public static Buffer<double> CreateIntervalBuffer(int size, Unit unit, double value, double increment, int stride)
        {
            return TryCreateIntervalBuffer<double, double>(size, unit, value, increment, stride);
        }

        /// <summary>
        /// Creates a buffer of specified size that contains a data sequence generated
        /// by "stepping" by the increment applied to the "value" argument.
        /// </summary>
        /// <returns>The new buffer.</returns>
        public static Buffer<DateTime> CreateIntervalBuffer(int size, Unit unit, DateTime value, TimeSpan increment)
        {
            return TryCreateIntervalBuffer<DateTime, TimeSpan>(size, unit, value, increment);
        }

        /// <summary>
        /// Creates a buffer of specified size that contains a data sequence generated
        /// by "stepping" by the increment applied to the "value" argument, with the given "stride"
        /// number of samples with the same value per step.
        /// </summary>
        /// <returns>The new buffer.</returns>
        public static Buffer<DateTime> CreateIntervalBuffer(int size, Unit unit, DateTime value, TimeSpan increment, int stride)
        {
            return TryCreateIntervalBuffer<DateTime, TimeSpan>(size, unit, value, increment, stride);
        }


        /// <summary>
        /// Creates a buffer of specified size that contains a data sequence generated
        /// by "stepping" by the increment applied to the "value" argument.
        /// </summary>
        /// <returns>The new buffer.</returns>
        public static Buffer<PrecisionDateTime> CreateIntervalBuffer(int size, Unit unit, PrecisionDateTime value, PrecisionTimeSpan increment)
        {
            return TryCreateIntervalBuffer<PrecisionDateTime, PrecisionTimeSpan>(size, unit, value, increment);
        }

        /// <summary>
        /// Creates a buffer of specified size that contains a data sequence generated
        /// by "stepping" by the increment applied to the "value" argument, with the given "stride"
        /// number of samples with the same value per step.
        /// </summary>
        /// <returns>The new buffer.</returns>
        public static Buffer<PrecisionDateTime> CreateIntervalBuffer(int size, Unit unit, PrecisionDateTime value, PrecisionTimeSpan increment, int stride)
        {
            return TryCreateIntervalBuffer<PrecisionDateTime, PrecisionTimeSpan>(size, unit, value, increment, stride);
        }

        /// <summary>
        /// Checks to ensure that the specified data representation is supported
        /// and returns the results as a strongly typed buffer, or null if
        /// the representation is not supported.
        /// </summary>
        /// <remarks>
        /// This method is to be preferred over the CreateIntervalBuffer methods when
        /// either the data type or arguments are not known at design-time,
        /// including particular uses in reactive computation.
        /// This method intentionally does not have a default argument
        /// for stride because that would possibly cause the prior method
        /// to become ambiguous for the Dynamic caller.
        /// </remarks>
        public static Buffer<TData> TryCreateIntervalBuffer<TData, TIncrement>(int size, Unit unit, TData value, TIncrement increment)
        {
            // Stride 1 means each value appears once.
            return TryCreateIntervalBuffer<TData, TIncrement>(size, unit, value, increment, 1);
        }

        /// <summary>
        /// Checks to ensure that the specified data representation is supported
        /// and returns the results as a strongly typed buffer, or null if
        /// the representation is not supported, with stride specified.
        /// </summary>
        public static Buffer<TData> TryCreateIntervalBuffer<TData, TIncrement>(int size, Unit unit, TData value, TIncrement increment, int stride)
        {
            // Make yields null for a TData and TIncrement pair it has no delegate for. Unsupported
            // types then return null instead of throwing.
            var maker = s_intervalMaker.Make(typeof(TData), typeof(TIncrement));
            if (maker == null)
            {
                return null;
            }

            // value and increment are passed as object, so value types are boxed on this path.
            var constructedResult = maker(size, unit, value, increment, stride);
            return constructedResult.AssertTypeOrNull<Buffer<TData>>();
        }

        /// <summary>
        /// Creates a buffer of specified size that contains a data sequence generated
        /// by "stepping" by the increment applied to the "value" argument.
        /// </summary>
        /// <typeparam name="TIncrement">
        /// A type of increment parameter that cannot be inferred, because it may be different
        /// from the data type <typeparamref name="TData"/> (for instance, a linear
        /// increment formula between values of type <typeparamref name="TData"/>.)
        /// </typeparam>
        /// <typeparam name="TOperations">
        /// A functor type that provides the arithmetic operations between values of type
        /// <typeparamref name="TData"/> and <typeparamref name="TIncrement"/>.
        /// </typeparam>
        /// <returns>The new buffer.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static
            Buffer<TData>
            CreateIntervalBuffer<TData, TIncrement, TOperations>(int size, Unit unit, TData value, TIncrement increment, int stride)
            where TOperations : struct,
                IOpAddition<TData, TIncrement>,
                IOpAddition<TIncrement, TIncrement>,
                IOpScalarMultiplication<TIncrement>
        {            
            // Size 0 is allowed. A negative size or a stride below 1 throws before any store is
            // built.
            size.GuardParam("size").NonNegative();
            stride.GuardParam("stride").IsInRange(stride > 0, "Value must be greater than zero.");

            // Size 0 takes the shared empty store and never reaches the IntervalDataStore
            // constructor, whose range check would compute a step for last index -1.
            var store = (size == 0) ?
                EmptyDataStore<TData>.Instance :
                new IntervalDataStore<TData, TIncrement, TOperations>(size, value, increment, stride);

            var buffer = s_pool.CreateBuffer<TData>(store, unit);

            var ops = default(TOperations);
            // Increments whose TOperations lack IOpSigned, and zero increments, are tagged
            // increasing.
            var signedIncrement = ops as IOpSigned<TIncrement>;
            Trait monotonicity =
                   (signedIncrement == null ||
                    signedIncrement.Sign(increment) >= 0) ?
                        MonotonicityTrait.StreamIncreasingSequence :
                        MonotonicityTrait.StreamDecreasingSequence;
            // The Interval and Stride traits carry the raw increment and stride passed to this
            // call, not derived values.
            var   intervalTrait  = new NamedValueTrait("Interval", increment);
            buffer.Traits.Add(monotonicity);
            buffer.Traits.Add(intervalTrait);
            buffer.Traits.Add(new NamedValueTrait("Stride", stride));

            return buffer;

        }

        #endregion

        static IGenericMaker<Func<int,Unit,object,object,int,IBuffer>>
        CreateSequenceBuilder()
        {
            // The expression tree is handed to CreateMethodMaker and is not invoked here. It names
            // the generic CreateIntervalBuffer with DoubleDescriptor as TOperations.
            Expression<Func<IBuffer>>[] expressions =
                { () =>
                  SequenceBufferPool.CreateIntervalBuffer<double, double, DoubleDescriptor>(
                      0/*size*/, null/*unit*/, 0/*value*/, 0/*increment*/, 0/*stride*/
                      ) };

            return GenericMemberUtility.CreateMethodMaker<int,Unit,object,object,int,IBuffer>(expressions);
        }

        /// <summary>
        /// Holds one value and a count instead of m_size copies, so every operation costs the same
        /// for any size.
        /// </summary>
        private sealed class ConstantDataStore<TData> : RawDataStore<TData>
        {
            private readonly int   m_size;
            private readonly TData m_value;

            public ConstantDataStore(int size, TData value)
            {
                // No negative check necessary we're guaranteed only wrapping already validated
                // data, so this type is private to avoid unnecessarily duplicate validation.
                m_size  = size;
                m_value = value;
            }

            public override TData this[int index]
            {
                get
                {
                    // Indices must still satisfy 0 <= index < m_size, even though every index
                    // returns the same value.
                    index.GuardParam("index").IndexInRange(m_size);
                    return m_value;
                }
                set
                {
                    throw ExceptionBuilderBase.NotSupported(
                        "Constant data store cannot be modified.");
                }
            }

            public override int Size
            {
                get
                {
                    return m_size;
                }
            }

            public override bool IsVolatile
            {
                get
                {
                    return false;
                }
            }

            public override string DebugInfo
            {
                get
                {
                    return "Constant=" + m_value;
                }
            }

            public override BufferPool BufferPool
            {
                get
                {
                    return s_pool;
                }
            }

            public override void AddReference()
            {
                // this type owns no unmanaged resources
            }

            public override void RemoveReference()
            {
                // this type owns no unmanaged resources
            }

            public override RawDataStore<TData> Copy()
            {
                // Sharing the instance works because the store cannot change: its fields are
                // readonly and the setter always throws.
                return this;
            }

            /// <summary>
            /// Returns the index of a matching value.
            /// </summary>
            public override int IndexOf(TData item)
            {
                // Every element equals m_value, so the first match is index 0.
                return EqualityComparer<TData>.Default.Equals(item, m_value) ? 0 : -1;
            }

            /// <summary>
            /// Creates a new constant data store with the given size. 
            /// </summary>
            protected override RawDataStore<TData> SliceCore(int startIndex,
                                                             int length)
            {
                // startIndex is not needed because every position holds the same value.
                return new ConstantDataStore<TData>(length, m_value);
            }

            /// <summary>
            /// Transforms the store with the given predicate.
            /// If the operation cannot succeed, throws an exception.
            /// Returns a raw data store of type TResult.
            /// </summary>
            /// <remarks>As a special case, the transformation may generate
            /// a store that itself is constant, in which case,
            /// no further processing is done.</remarks>
            public override RawDataStore<TResult> Transform<TResult>(Func<TData, TResult> transformer)
            {
                // The transformer runs once, and its result fills all m_size positions. Exceptions
                // it throws propagate.
                var result = transformer(m_value);
                return new ConstantDataStore<TResult>(m_size, result);
            }

            /// <summary>
            /// Transforms the store with the given predicate.
            /// If the point cannot succeed, returns a raw data store
            /// of type TResult with as much of the operation as could be 
            /// performed done, and adds the points that could not be transformed
            /// to the list of samples whose transformation fell outside the 
            /// domain of the required function or was otherwise illegal.
            /// </summary>
            /// <remarks>As a special case, the transformation may generate
            /// a store that itself is constant, in which case
            /// no work is done.</remarks>
            public override RawDataStore<TResult> TryTransform<TResult>(
                TryTransform<TData, TResult> transformer, 
                TResult fallbackResult,
                IList<int> invalidSamples)
            {
                TResult result;

                // A list at least m_size long is taken to already cover every index, and the
                // transformer is not called.
                if (invalidSamples.Count >= m_size)
                {
                    // All samples have already been marked bad
                    result = fallbackResult;
                }
                else if (!transformer(m_value, out result))
                {
                    // Mark all points as bad
                    result = fallbackResult;
                    // Keeps invalidSamples ascending by inserting i at position i unless it is
                    // already there. Example: size 4 with [1, 3] becomes [0, 1, 2, 3].
                    for (int i = 0; i < m_size; i++)
                    {
                        if (invalidSamples.Count <= i ||
                            invalidSamples[i] != i)
                        invalidSamples.Insert(i, i);                        
                    }
                }

                return new ConstantDataStore<TResult>(m_size, result);
            }

            /// <summary>
            /// Transforms the store with the given predicate. 
            /// If the operation cannot succeed, throws an exception.
            /// </summary>
            /// <remarks>As a special case, the transformation may generate
            /// a store that itself is constant, in which case,
            /// no further processing is done.</remarks>
            public override RawDataStore<TData> TryTransformInPlace(Func<TData, TData> transformer)
            {
                // Returns a new store; this one is never modified.
                return Transform(transformer);
            }

            public override RawDataStore<TData> TryTransformInPlace(Func<TData, int, TData> transformer)
            {
                return Transform(transformer);
            }
        }

        /// <summary>
        /// Data store that represents a linearly-incrementing sequence.
        /// It is capable of storring a stride, which indicates how many times
        /// a value should be repeated.
        /// </summary>
        /// <typeparam name="TData">
        /// A type of data element in the store.
        /// </typeparam>
        /// <typeparam name="TIncrement">
        /// A type of increment parameter that cannot be inferred, because it may be different
        /// from the data type <typeparamref name="TData"/> (for instance, a linear
        /// increment formula between values of type <typeparamref name="TData"/>.)
        /// </typeparam>
        /// <typeparam name="TOperations">
        /// A functor type that provides the arithmetic operations between values of type
        /// <typeparamref name="TData"/> and <typeparamref name="TIncrement"/>.
        /// </typeparam>
        /// <remarks>
        /// The linearly-divided storage apply the "Metadata Interpreter" pattern
        /// by subclassing RawDataStore<> to create a store that is not a list 
        /// of numeric data in RAM, but rather interprets on the fly.
        /// </remarks>
        private sealed class IntervalDataStore<TData, TIncrement, TOperations> : RawDataStore<TData>
             where TOperations : struct,
                IOpAddition<TData, TIncrement>,
                IOpAddition<TIncrement, TIncrement>,
                IOpScalarMultiplication<TIncrement>
        {
            /// <summary>
            /// The number of raw data samples in this buffer.
            /// </summary>
            private readonly int    m_size;
            /// <summary>
            /// The value of the first raw data sample in this buffer.
            /// </summary>
            private readonly TData  m_value;
            /// <summary>
            /// The spread between successive raw data values in this buffer.
            /// Can be negative if there is a downward trend.
            /// </summary>
            private readonly TIncrement  m_increment;
            /// <summary>
            /// The number of times each raw data value is repeated in this buffer.
            /// </summary>
            private readonly int    m_stride;
            /// <summary>
            /// Used to update m_value on a pseudo-circular basis, negative or positive,
            /// for keeping track of new data inserted at the beginning or end of a shared buffer.
            /// </summary>
            private readonly int    m_startOffset;
            /// <summary>
            /// A functor struct that permits all of the arithemtic operations needs to
            /// transform the m_value objects.
            /// </summary>
            private static readonly TOperations   s_ops       = default(TOperations);


            /// <summary>
            /// Constructs a linearly-incrementing buffer.
            /// </summary>
            /// <param name="size">
            /// number of raw data samples in this buffer.
            /// </param>
            /// <param name="value">
            /// The value of the first raw data sample in this buffer.
            /// </param>
            /// <param name="increment">
            /// The spread between successive raw data values in this buffer.
            /// Can be negative if there is a downward trend.
            /// </param>
            /// <param name="stride">
            /// The number of times each raw data value is repeated in this buffer.
            /// </param>
            public IntervalDataStore(int size, TData value, TIncrement increment, int stride)
                : this(size, value, increment, stride, 0)
            {
            }

            /// <summary>
            /// Constructs a linearly-incrementing buffer.
            /// </summary>
            /// <param name="size">
            /// number of raw data samples in this buffer.
            /// </param>
            /// <param name="value">
            /// The value of the first raw data sample in this buffer.
            /// </param>
            /// <param name="increment">
            /// The spread between successive raw data values in this buffer.
            /// Can be negative if there is a downward trend.
            /// </param>
            /// <param name="stride">
            /// The number of times each raw data value is repeated in this buffer.
            /// </param>
            /// <param name="startOffset">
            /// Used to update m_value on a pseudo-circular basis, negative or positive,
            /// for keeping track of new data inserted at the beginning or end of a shared buffer.
            /// </param>
            private IntervalDataStore(int size, TData value, TIncrement increment, int stride, int startOffset)
            {
                m_size          = size;
                m_value         = value;
                m_increment     = increment;
                m_stride        = stride;
                m_startOffset   = startOffset;

                // Only the step of the last sample is checked. Values in the sequence are linear,
                // so if both ends fit in TData, every step between them fits too. Example: size
                // 10, stride 3 and offset 0 give step (9 + 0) / 3 = 3.
                int lastIndex   = m_size - 1;
                int endStride   = (lastIndex + m_startOffset) / m_stride;
                TData temp      = default(TData);

                ConversionResult guardResult =
                    TryGetValueAtAdjustedIndex(endStride, true, out temp);
                // Throws when the last value cannot be represented, so the getter's fallback path
                // never has to report a range failure.
                size.GuardParam("size").IsInRange(guardResult != ConversionResult.LossOfRange,
                      "Cannot generate the specified number of interval values " +
                      "within the bounds of the {0} data type.",
                      typeof(TData).GetDisplayName());
            }

            #region RawDataBuffer<TData> Members

            public override TData this[int index]
            {
                get
                {
                    if (index < 0 || index >= m_size)
                    {
                        throw ExceptionBuilderBase.ArgumentOutOfRange("index");
                    }

                    int adjustedIndex = GetAdjustedIndex(index);

                    ConversionResult guardResult;
                    TIncrement incrementTimesIdx = default(TIncrement);

                    // The direct product is tried first. Only when it leaves the range of
                    // TIncrement does the getter use the halved sum, without the sign check,
                    // relying on the range check the constructor did for the last step.
                    guardResult = s_ops.TryMultiply(m_increment, adjustedIndex, out incrementTimesIdx);
                    if (guardResult != ConversionResult.LossOfRange)
                    {
                        return s_ops.Add(m_value, incrementTimesIdx);
                    }                      
                    else
                    {
                        var result = default(TData);

                        guardResult = TryGetValueAtAdjustedIndex(adjustedIndex,
                                                                 false,          // No significance check
                                                                 out result);
                        return result;
                    }
                }
                set
                {
                    throw ExceptionBuilderBase.NotSupported(
                        "Sequence data store cannot be modified.");
                }
            }

            public override int Size
            {
                get
                {
                    return m_size;
                }
            }

            public override bool IsVolatile
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Maps a sample index to the number of steps from the start value,
            /// taking the start offset and the stride into account.
            /// </summary>
            private int GetAdjustedIndex(int index)
            {
                // Adds the offset, then divides by the stride with integer truncation. With offset
                // 3 and stride 2, index 0 maps to step 1 and index 1 to step 2.
                return (index + m_startOffset) / m_stride;
            }

            /// <summary>
            /// Computes the value at the given number of steps from the start value,
            /// optionally checking whether the computation left the range of the data type.
            /// </summary>
            private ConversionResult TryGetValueAtAdjustedIndex(int adjustedIndex,
                                                                bool significanceCheck,
                                                                out TData result)
            {
                // Splits the step count n into 2 * (n / 2) + n % 2, so the increment is only ever
                // multiplied by half of n at most. For int with value -2,000,000,000, increment
                // 1,000,000,000 and n = 3, the product 3,000,000,000 overflows. The three
                // additions -2e9 + 1e9 + 1e9 + 1e9 still reach 1,000,000,000, which fits.
                int    halfAdjustedIndex = adjustedIndex / 2;

                int    modAdjustedIndex  = adjustedIndex % 2;
                TIncrement leftoverIncrement = s_ops.Multiply(m_increment, modAdjustedIndex);

                ConversionResult guardResult            = ConversionResult.OK;
                TIncrement incrementTimesHalfAdjustedIndex    = default(TIncrement);

                guardResult = s_ops.TryMultiply(m_increment,
                                                halfAdjustedIndex,
                                                out incrementTimesHalfAdjustedIndex);

                TData combined = s_ops.Add(m_value, incrementTimesHalfAdjustedIndex);

                TData result2 = s_ops.Add(combined, incrementTimesHalfAdjustedIndex);

                result = s_ops.Add(result2, leftoverIncrement);

                // Each of the three additions must move the value in the same direction as the
                // sign of what it added, and a zero addend must leave it unchanged. A sign
                // mismatch means the sum wrapped outside TData, which is reported as LossOfRange.
                // This branch requires s_ops to also implement IOpComparison for both TData and
                // TIncrement.
                if (significanceCheck)
                {
                    IOpComparison<TData> dataComparison =
                        s_ops.AssertType<IOpComparison<TData>>();

                    IOpComparison<TIncrement> incrementComparison =
                        s_ops.AssertType<IOpComparison<TIncrement>>();

                    // Multiplying by zero gives the zero of TIncrement, the reference point for
                    // the sign comparisons below.
                    TIncrement zeroIncrement = s_ops.Multiply(m_increment, 0);

                    int incrementSign  = Math.Sign(incrementComparison.Compare(incrementTimesHalfAdjustedIndex,
                                                                zeroIncrement));

                    int incrementSign2 = Math.Sign(incrementComparison.Compare(leftoverIncrement,
                                                                zeroIncrement));

                    int firstSign      = Math.Sign(dataComparison.Compare(combined, m_value));
                    int secondSign     = Math.Sign(dataComparison.Compare(result2, combined));
                    int thirdSign      = Math.Sign(dataComparison.Compare(result, result2));

                    if (firstSign  != incrementSign  ||
                        secondSign != incrementSign  ||
                        thirdSign  != incrementSign2)
                    {
                        guardResult = ConversionResult.LossOfRange;
                    }
                }
                return guardResult; 
            }
                
            public override void AddReference()
            {
                // do nothing, not getting disposed anyway
            }

            public override void RemoveReference()
            {
                // do nothing, not getting disposed anyway
            }

            public override RawDataStore<TData> Copy()
            {
                // Shared for the same reason as the constant store: readonly fields and a setter
                // that always throws.
                return this;
            }

            /// <summary>
            /// Creates a new Interval data store which is a slice of the
            /// current data store.  
            /// </summary>
            protected override RawDataStore<TData> SliceCore(int startIndex,
                                                             int length)
            {
                // The slice keeps the start value, increment and stride and moves the offset, so
                // slice index k reads the same step as original index startIndex + k. The
                // constructor rechecks the range for the slice's last sample.
                return new IntervalDataStore<TData, TIncrement, TOperations>(length,
                                                                             m_value,
                                                                             m_increment,
                                                                             m_stride,
                                                                             m_startOffset + startIndex);
            }

            public override RawDataStore<TResult> Transform<TResult>(Func<TData, TResult> transformer)
            {
                RawDataStore<TResult> data = BP.Default.GetRawDataStore<TResult>(m_size);

                // Walks whole strides starting where step 0 lies (index -m_startOffset), so
                // strides in a slice stay aligned with the getter. The cost grows with
                // m_startOffset / m_stride as well as with m_size. Example: offset 3, stride 2 and
                // size 3 visit i = -3 (skipped), -1 and 1, writing step 1 to index 0 and step 2 to
                // indices 1 and 2.
                int i = -m_startOffset;
                TIncrement incrementSum = m_increment;
                while (i < m_size)
                {
                    // Strides ending at or before index 0 write nothing; they only advance
                    // incrementSum.
                    if (i + m_stride > 0)
                    {
                        // Step 0 is m_value itself. Step k adds incrementSum, which holds k
                        // increments there because the sum is not advanced after step 0.
                        TData value =
                            i == -m_startOffset ? m_value : s_ops.Add(m_value, incrementSum);
                        TResult transformedValue = transformer(value);

                        // inclusive start
                        int start = Math.Max(0, i);
                        // exclusive end index
                        int end = Math.Min(m_size, i + m_stride);
    
                        for (int j = start; j < end; j++)
                        {
                            data[j] = transformedValue;
                        }
                    }

                    // incrementSum already starts at one increment, so advancing it after step 0
                    // would shift every later value by one increment.
                    if (i != -m_startOffset)
                    {
                        incrementSum = s_ops.Add(incrementSum, m_increment);
                    }
                    i += m_stride;
                }

                return data;
            }

            /// <summary>
            /// Same stride walk as the other overload, but the transformer runs once per index with
            /// that index, not once per step.
            /// </summary>
            public override RawDataStore<TResult> Transform<TResult>(Func<TData, int, TResult> transformer)
            {
                RawDataStore<TResult> data = BP.Default.GetRawDataStore<TResult>(m_size);

                int i = -m_startOffset;
                TIncrement incrementSum = m_increment;
                while (i < m_size)
                {
                    if (i + m_stride > 0)
                    {
                        TData value = i == -m_startOffset ? m_value : s_ops.Add(m_value, incrementSum);
                        // inclusive start
                        int start = Math.Max(0, i);
                        // exclusive end index
                        int end = Math.Min(m_size, i + m_stride);

                        for (int j = start; j < end; j++)
                        {
                            data[j] = transformer(value, j);
                        }
                    }

                    if (i != -m_startOffset)
                    {
                        incrementSum = s_ops.Add(incrementSum, m_increment);
                    }
                    i += m_stride;
                }

                return data;
            }

            public override RawDataStore<TResult> TryTransform<TResult>(
                TryTransform<TData, TResult> transformer, TResult fallbackResult,
                IList<int> invalidSamples)
            {
                RawDataStore<TResult> data = BP.Default.GetRawDataStore<TResult>(m_size);

                // invalidSamples is read as an ascending list of distinct indices through the
                // cursor invalidSampleIndex. A negative next index ends the scan.
                int invalidSampleIndex = -1/*start reading from array the front*/;
                List<int> idxsWithinCurrStride = new List<int>(m_stride);
                // Pre-load next "bad" index
                int nextIdxToTransform = invalidSamples.GetNextIndexValue(
                    ref invalidSampleIndex,
                    -1);
                int i = -m_startOffset;
                TIncrement incrementSum = m_increment;
                while (i < m_size)
                {
                    int end = Math.Min(m_size, i + m_stride);
                    // Already-invalid indices below this stride's end get fallbackResult and are
                    // not transformed again.
                    while (nextIdxToTransform >= 0 && nextIdxToTransform < end)
                    {
                        idxsWithinCurrStride.Add(nextIdxToTransform);
                        // Set transform output to a default value goal
                        // so later operations are never comparing an 
                        // overloaded operator to a null point.
                        data[nextIdxToTransform] = fallbackResult;
                        nextIdxToTransform = invalidSamples.GetNextIndexValue(
                            ref invalidSampleIndex,
                          -1);
                    }

                    // The transformer is skipped for strides wholly before index 0 and for strides
                    // whose every index was already invalid.
                    if (end > 0 &&
                        idxsWithinCurrStride.Count != m_stride)
                    {
                        TData value = i == -m_startOffset ? m_value : s_ops.Add(m_value, incrementSum);
                        TResult transformedValue;
                        bool transformSucceeded = transformer(value, out transformedValue);
                        // inclusive start
                        int start = Math.Max(0, i);
                        for (int j = start; j < end; j++)
                        {
                            if (transformSucceeded &&
                                !idxsWithinCurrStride.Contains(j))
                            {
                                data[j] = transformedValue;
                            }
                            else if (!transformSucceeded)
                            {
                                // On failure every index of the stride gets fallbackResult and is
                                // recorded. Indices already in the list are caught by the
                                // duplicate check below.
                                data[j] = fallbackResult;
                                // If transform() failed then add all indices to be re-calculated later
                                while (invalidSampleIndex > 0 && invalidSamples[invalidSampleIndex - 1] > j)
                                {
                                    --invalidSampleIndex;
                                }
                                if (invalidSampleIndex == invalidSamples.Count ||
                                    invalidSamples[invalidSampleIndex] != j)
                                {
                                    invalidSamples.Insert(invalidSampleIndex, j);
                                }
                                // Steps past j so the next index of this stride is placed after
                                // it.
                                ++invalidSampleIndex;
                            }
                        }
                    }
                    // Must be cleared per stride, because the count test above compares it with
                    // one stride's length.
                    idxsWithinCurrStride.Clear();
                    if (i != -m_startOffset)
                    {
                        incrementSum = s_ops.Add(incrementSum, m_increment);
                    }
                    i += m_stride;
                }

                return data;
            }

            public override RawDataStore<TData> TryTransformInPlace(Func<TData, TData> transformer)
            {
                return Transform(transformer);
            }

            public override RawDataStore<TData> TryTransformInPlace(Func<TData, int, TData> transformer)
            {
                return Transform(transformer);
            }

            #endregion

            /// <summary>
            /// Generates a debug info string that is useful for understanding the data store.
            /// </summary>
            public override string DebugInfo
            {
                get
                {
                    return "Start={0}, Interval={1}, Stride={2}"
                        .FormatWithCurrentCulture(m_value,
                                                  m_increment,
                                                  m_stride);
                }
            }

            public override BufferPool BufferPool
            {
                get { return s_pool; }
            }
        }

    }
}
