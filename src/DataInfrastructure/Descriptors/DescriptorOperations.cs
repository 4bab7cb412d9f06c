using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NationalInstruments.DataInfrastructure.Descriptors
{
    // The operations a data type descriptor implements. The operations on one data type mark the
    // descriptor as an IDataTypeDescriptor of that type; conversions and arithmetic with a second
    // type do not.

    /// <summary>Compares values and tells defined and infinite values.</summary>
    public interface IOpComparison<TData> : IDataTypeDescriptor<TData>
    {
        int Compare(TData left, TData right);
        bool IsDefined(TData value);
        bool IsInfinite(TData value);
    }

    /// <summary>Formats and parses values.</summary>
    public interface IOpFormat<TData> : IDataTypeDescriptor<TData>
    {
        string RoundTripFormat { get; }
        string ToString(TData value, string format, IFormatProvider formatProvider);
        bool TryParse(string input, string format, IFormatProvider formatProvider, out TData result);
        TData Parse(string input, string format, IFormatProvider formatProvider);
    }

    /// <summary>Formats and parses values in a base.</summary>
    public interface IOpFormatInBase<TData> : IOpFormat<TData>
    {
        string ToString(TData value, int toBase, IFormatProvider formatProvider);
        bool TryParse(string input, int fromBase, IFormatProvider formatProvider, out TData result);
        TData Parse(string input, int fromBase, IFormatProvider formatProvider);
    }

    /// <summary>Gives the numeric constants of a type.</summary>
    public interface IOpNumeric<TData> : IDataTypeDescriptor<TData>
    {
        TData Zero { get; }
        TData One { get; }
        TData SmallestPositiveValue { get; }
    }

    /// <summary>Gives the bounds of a type.</summary>
    public interface IOpBounded<TData> : IDataTypeDescriptor<TData>
    {
        TData MaxValue { get; }
        TData MinValue { get; }
    }

    /// <summary>Gives the digit positions of a value.</summary>
    public interface IOpDigitPosition<TData> : IDataTypeDescriptor<TData>
    {
        int GetLargestIntegralDigitPosition(TData value);
        int GetLargestFractionalDigitPosition(TData value);
    }

    /// <summary>Operations on signed values.</summary>
    public interface IOpSigned<TData> : IDataTypeDescriptor<TData>
    {
        TData NegativeOne { get; }
        TData Negate(TData value);
        int Sign(TData value);
        TData AbsoluteValue(TData value);
    }

    /// <summary>Bitwise operations on integral values.</summary>
    public interface IOpBitwise<TData> : IDataTypeDescriptor<TData>
    {
        int BitCount { get; }
        TData AllBits { get; }
        TData ShiftLeft(TData value, int amount);
        TData ShiftRight(TData value, int amount);
        TData Not(TData value);
        TData And(TData left, TData right);
        TData Or(TData left, TData right);
        TData Xor(TData left, TData right);
    }

    /// <summary>Gives the infinite value of a type.</summary>
    public interface IOpInfinity<TData> : IDataTypeDescriptor<TData>
    {
        TData Infinity { get; }
    }

    /// <summary>Rounding operations on continuous values.</summary>
    public interface IOpContinuous<TData> : IDataTypeDescriptor<TData>
    {
        int MaximumRoundDigits { get; }
        TData Ceiling(TData value);
        TData Floor(TData value);
        TData Round(TData value);
        TData Round(TData value, int digits);
        TData Truncate(TData value);
    }

    /// <summary>Adds an offset to a value.</summary>
    public interface IOpAddition<TData, TOffset>
    {
        TData Add(TData value, TOffset offset);
    }

    /// <summary>Subtracts an offset from a value and takes the difference of two values.</summary>
    public interface IOpSubtraction<TData, TOffset>
    {
        TData Subtract(TData value, TOffset offset);
        TOffset Difference(TData left, TData right);
    }

    /// <summary>Multiplies a value by a factor.</summary>
    public interface IOpMultiplication<TData, TFactor>
    {
        TData Multiply(TData value, TFactor factor);
    }

    /// <summary>Multiplies a value by a scalar.</summary>
    public interface IOpScalarMultiplication<TData> : IDataTypeDescriptor<TData>
    {
        TData Multiply(TData value, double factor);
        ConversionResult TryMultiply(TData value, double factor, out TData product);
    }

    /// <summary>Divides a value by a factor.</summary>
    public interface IOpDivision<TData, TFactor>
    {
        TData Divide(TData value, TFactor factor);
        TFactor Remainder(TData value, TFactor factor);
    }

    /// <summary>Takes the ratio of two values.</summary>
    public interface IOpRatio<TData> : IDataTypeDescriptor<TData>
    {
        double Ratio(TData left, TData right);
    }

    /// <summary>Raises a base to a power and takes logarithms.</summary>
    public interface IOpPower<TData, TPower>
    {
        TPower Base2 { get; }
        TPower BaseE { get; }
        TPower Base10 { get; }
        TPower Logarithm(TPower logBase, TData value);
        TData Power(TPower logBase, TPower power);
    }

    /// <summary>Converts a value to another type, telling the loss.</summary>
    public interface IOpConversion<TData, TResult>
    {
        ConversionResult TryConvert(TData value, out TResult result);
    }

    /// <summary>Converts a value to another type without loss.</summary>
    public interface IOpLosslessConversion<TData, TResult> : IOpConversion<TData, TResult>
    {
        TResult Convert(TData value);
    }

    /// <summary>Decomposes values into buffers of their dimensions and composes them back.</summary>
    public interface IOpMultiDimensional<TData> : IDataTypeDescriptor<TData>
    {
        TData GetDefaultValue();
        ReadOnlyCollection<Type> GetDimensionDataTypes(TData value, Trait decomposeOption);
        IList<IBuffer> DecomposeValues(Buffer<TData> values, Trait decomposeOption);
        Buffer<TData> ComposeValues(IList<IBuffer> dimensionValues, Trait composeOption);
    }

    /// <summary>Decomposes a value of many samples into buffers and composes it back.</summary>
    public interface IOpMultiSample<TData> : IDataTypeDescriptor<TData>
    {
        TData GetDefaultValue();
        ReadOnlyCollection<Type> GetDimensionDataTypes(TData value, Trait decomposeOption);
        IList<IBuffer> Decompose(TData value, Trait decomposeOption);
        TData Compose(IList<IBuffer> dimensionValues, Trait composeOption);
    }

    /// <summary>Observes the changes of a value of many samples.</summary>
    public interface IOpObservable<TData> : IOpMultiSample<TData>
    {
        IValueObserver<TData> GetValueObserver(TData value, Trait decomposeOption);
    }
}
