/*
 * Flattens a two-dimensional array into three buffers of equal length (row index, column index,
 * data) and rebuilds the array from them. Data is laid out row by row, and Compose infers the
 * shape from the row buffer alone. Array2DWrapper presents the array to the default pool as a
 * fixed-size read-only collection whose CopyTo writes in row-major order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Internal;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Primitives
{
    /// <summary>
    /// Descriptor for 2D Array.
    /// </summary>
    /// <typeparam name="TData">The array data type.</typeparam>
    public struct Array2DDescriptor<TData> : IOpMultiSample<TData[,]>
    {
        private static readonly ReadOnlyCollection<Type> DimensionTypes =
            new[] {typeof(int), typeof(int), typeof(TData)}.ToReadOnlyCollection();

        /// <inheritdoc />
        public TData[,] GetDefaultValue()
        {
            return new TData[0,0];
        }

        /// <inheritdoc />
        public ReadOnlyCollection<Type> GetDimensionDataTypes(TData[,] value, Trait decomposeOption)
        {
            Validation.NotNull(Validation.GuardParam(value, "value"));

            return DimensionTypes;
        }

        /// <inheritdoc />
        public IList<IBuffer> Decompose(TData[,] value, Trait decomposeOption)
        {
            Validation.NotNull(Validation.GuardParam(value, "value"));

            // All data in a 2D array is stored row by row in a single contiguous buffer.
            var twoDArray = new Array2DWrapper(value);

            // Each row index is repeated once per column; for a 2x3 array the row buffer is
            // 0,0,0,1,1,1. Math.Max keeps that repeat at least 1 when there are no columns.
            var rowBuffer = SequenceBufferPool.CreateIntervalBuffer(twoDArray.Count, Unit.None, 0, 1, Math.Max(twoDArray.Columns, 1));
            rowBuffer.Traits.Add(IndexBufferTrait.Instance);

            Buffer<int> columnBuffer;
            // The column sequence 0..Columns-1 is built once and joined Rows times, giving
            // 0,1,2,0,1,2 for a 2x3 array; the using disposes the template after the joined buffer
            // exists.
            using (var columnStartAndEndBuffer = SequenceBufferPool.CreateIntervalBuffer(twoDArray.Columns, Unit.None, 0, 1, 1))
            {
                columnBuffer = BufferPool.Join(Enumerable.Repeat(columnStartAndEndBuffer, twoDArray.Rows), Unit.None);
                columnBuffer.Traits.Add(IndexBufferTrait.Instance);
            }

            Buffer<TData> dataBuffer = BufferPool.Default.GetBuffer(twoDArray, Unit.None);

            return new IBuffer[] { rowBuffer, columnBuffer, dataBuffer };
        }

        /// <inheritdoc />
        public TData[,] Compose(IList<IBuffer> dimensionValues, Trait composeOption)
        {
            var guard = Validation.NoNullElements(Validation.NotNull(
                Validation.GuardParam(dimensionValues, "dimensionValues")));
            guard.BufferTypesAndSizesMatch(DimensionTypes);

            Buffer<int> rowBuffer = Validation.AssertType<Buffer<int>>(dimensionValues[0]);
            // Rows is the number of distinct row indexes: 0,0,0,1,1,1 gives 2 rows, and then 6 / 2
            // = 3 columns.
            int rows = rowBuffer.Distinct().Count();

            // Every row holds the same number of columns.
            int columns = rows == 0 ? 0 : rowBuffer.Size / rows;

            Buffer<TData> dataBuffer = Validation.AssertType<Buffer<TData>>(dimensionValues[2]);
            var array = new TData[rows, columns];
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    // Row-major position: in a 2x3 array, element [1,2] sits at 1*3+2 = 5.
                    int index = row * columns + column;
                    array[row, column] = dataBuffer[index];
                }
            }
            return array;
        }

        /// <summary>
        /// Returns a display name for this descriptor.
        /// </summary>
        /// <returns> A display name for the descriptor. </returns>
        public override string ToString() => GetType().GetDisplayName();

        /// <summary>
        /// Only Count, Rows, Columns, IsReadOnly and CopyTo work; every other member, enumeration
        /// included, throws NotSupportedException.
        /// </summary>
        private sealed class Array2DWrapper : ICollection<TData>
        {
            private readonly TData[,] _array;

            public Array2DWrapper(TData[,] array)
            {
                _array = array;
                Rows = array.GetLength(0);
                Columns = array.GetLength(1);
                Count = Rows * Columns;
            }

            public int Count { get; }

            public int Rows { get; }

            public int Columns { get; }

            public bool IsReadOnly
            {
                get { return true; }
            }

            public void CopyTo(TData[] array, int arrayIndex)
            {
                // For types with a primitive byte size, one BlockCopy moves the whole array, whose
                // bytes are already row-major; arrayIndex is scaled to a byte offset, so with a
                // size of 8, index 4 starts at byte 32.
                int primitiveByteSize = CommonDescriptorOperations.GetPrimitiveByteSize(typeof(TData));
                if (primitiveByteSize > 0)
                {
                    System.Buffer.BlockCopy(_array, 0, array, arrayIndex * primitiveByteSize, Count * primitiveByteSize);
                }
                else
                {
                    // Otherwise elements are copied one at a time, and secondIndex advances by
                    // Columns per row so row i starts at arrayIndex + i*Columns.
                    for (int i = 0, secondIndex = arrayIndex; i < Rows; i++, secondIndex += Columns)
                    {
                        for (int j = 0; j < Columns; j++)
                        {
                            int index = secondIndex + j;
                            array[index] = _array[i, j];
                        }
                    }
                }
            }

            public void Add(TData item)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(TData item)
            {
                throw new NotSupportedException();
            }

            public IEnumerator<TData> GetEnumerator()
            {
                throw new NotSupportedException();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public bool Remove(TData item)
            {
                throw new NotSupportedException();
            }
        }
    }
}
