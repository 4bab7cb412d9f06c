/*
 * Converts values between .NET primitive types, strings, DateTime and TimeSpan, their precision
 * counterparts, Color, complex numbers and waveform types through one static lookup table. The
 * static constructor creates the handler delegates and then fills ConversionMap with entries that
 * map a source type and a target type to a handler, grouped by source family. Convert and
 * CanConvert follow the same order: identical type, the source's own IConvertibleType conversion,
 * a map entry, and last a structural fallback that wraps scalars into length-1 or 1×1 arrays or
 * converts arrays element by element by calling Convert again. Handlers shared by several pairs
 * pick a branch from the source's runtime type or the requested target type, and any handler that
 * branches throws an invalid-cast exception for a combination outside its branches. Time values
 * map to doubles as seconds, at 10,000,000 ticks per second.
 */
namespace NationalInstruments
{
    using NationalInstruments.Internal;
    using NationalInstruments.Restricted;
    using System;
    using System.Drawing;
    using System.Globalization;

    /// <summary>
    /// All state lives in static read-only fields that are set once in the static constructor;
    /// callers use only the static CanConvert and Convert overloads.
    /// </summary>
    public sealed class DataConverter
    {
        /// <summary>
        /// DateTime ticks per second, one tick being 100 ns. The DateTime to double conversions use
        /// this constant, while the TimeSpan conversions write the same value as the double literal
        /// 10000000.0.
        /// </summary>
        private const int TimeConversionFactor = 10000000;
        /// <summary>
        /// Table keyed by the exact pair of source type and target type. It is filled only in the
        /// static constructor and read by CanConvert, Convert and the array CanConvert helpers.
        /// </summary>
        private static readonly TypeConversionMap ConversionMap;
        /// <summary>
        /// These fields cache one delegate per static Convert...Handler method, so the same
        /// instance can be registered for many type pairs. Each handler receives the requested
        /// target type and either branches on it or on the source's runtime type.
        /// </summary>
        private static readonly TypeConversionMap.ConversionHandler FromColorHandler;
        private static readonly TypeConversionMap.ConversionHandler FromDateTimeArrayHandler;
        private static readonly TypeConversionMap.ConversionHandler FromDateTimeHandler;
        private static readonly TypeConversionMap.ConversionHandler FromTimeSpanArrayHandler;
        private static readonly TypeConversionMap.ConversionHandler FromTimeSpanHandler;
        /// <summary>
        /// Largest double, in seconds since DateTime.MinValue, that ConvertToDateTimeHandler
        /// accepts; the value is set in the static constructor.
        /// </summary>
        internal static readonly double MaxDoubleDateTimeValue;
        private static readonly TypeConversionMap.ConversionHandler ToColorHandler;
        private static readonly TypeConversionMap.ConversionHandler ToComplexDoubleHandler;
        private static readonly TypeConversionMap.ConversionHandler ToComplexInt16Handler;
        private static readonly TypeConversionMap.ConversionHandler ToComplexSingleHandler;
        private static readonly TypeConversionMap.ConversionHandler ToDateTimeHandler;
        private static readonly TypeConversionMap.ConversionHandler ToDigitalWaveformArrayHandler;
        private static readonly TypeConversionMap.ConversionHandler ToDigitalWaveformHandler;
        private static readonly TypeConversionMap.ConversionHandler ToDoubleArrayHandler;
        private static readonly TypeConversionMap.ConversionHandler ToGenericAnalogWaveformArrayHandler;
        private static readonly TypeConversionMap.ConversionHandler ToGenericAnalogWaveformHandler;
        private static readonly TypeConversionMap.ConversionHandler ToGenericComplexWaveformArrayHandler;
        private static readonly TypeConversionMap.ConversionHandler ToGenericComplexWaveformHandler;
        private static readonly TypeConversionMap.ConversionHandler ToTimeSpanHandler;

        /// <summary>
        /// Every cached handler field is assigned before any Add...Entries call, because those
        /// methods read the fields; called earlier, they would find them still null.
        /// MaxDoubleDateTimeValue is also set before the map is filled, and the map itself is
        /// created just before the Add calls that write into it.
        /// </summary>
        static DataConverter()
        {
            ToComplexDoubleHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToComplexDoubleHandler);
            ToComplexInt16Handler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToComplexInt16Handler);
            ToComplexSingleHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToComplexSingleHandler);
            FromDateTimeHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromDateTimeHandler);
            FromDateTimeArrayHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromDateTimeArrayHandler);
            ToDateTimeHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToDateTimeHandler);
            FromTimeSpanHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromTimeSpanHandler);
            FromTimeSpanArrayHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromTimeSpanArrayHandler);
            ToTimeSpanHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToTimeSpanHandler);
            FromColorHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromColorHandler);
            ToColorHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToColorHandler);
            ToDoubleArrayHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToDoubleArrayHandler);
            ToDigitalWaveformHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToDigitalWaveformHandler);
            ToDigitalWaveformArrayHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToDigitalWaveformArrayHandler);
            ToGenericAnalogWaveformHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToGenericAnalogWaveformHandler);
            ToGenericAnalogWaveformArrayHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToGenericAnalogWaveformArrayHandler);
            ToGenericComplexWaveformHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToGenericComplexWaveformHandler);
            ToGenericComplexWaveformArrayHandler = new TypeConversionMap.ConversionHandler(DataConverter.ConvertToGenericComplexWaveformArrayHandler);
            DateTime time = DateTime.MaxValue;
            // Worked through in double: DateTime.MaxValue.Ticks is 3,155,378,975,999,999,999, and
            // dividing by 10,000,000.0 rounds to exactly 315,537,897,600.0, because .9999999 is
            // below half a unit in the last place at that size. Subtracting 1.0 gives
            // 315,537,897,599.0, and multiplying that by 10,000,000 stays inside the DateTime tick
            // range, which the unrounded quotient would not.
            MaxDoubleDateTimeValue = (((double)time.Ticks) / 10000000.0) - 1.0;
            // Must exist before the Add...Entries calls below, since each of them writes into it.
            ConversionMap = new TypeConversionMap();
            AddBooleanEntries();
            AddByteEntries();
            AddCharEntries();
            AddDateTimeEntries();
            AddDecimalEntries();
            AddDoubleEntries();
            AddInt16Entries();
            AddInt32Entries();
            AddInt64Entries();
            AddSByteEntries();
            AddSingleEntries();
            AddStringEntries();
            AddTimeSpanEntries();
            AddUInt16Entries();
            AddUInt32Entries();
            AddUInt64Entries();
            AddColorEntries();
            AddIntrinsicArrayEntries();
            AddDigitalWaveformEntries();
            AddGenericAnalogWaveformEntries();
            AddPrecisionDateTimeEntries();
            AddPrecisionTimeSpanEntries();
            AddGenericComplexWaveformEntries();
        }

        /// <summary>
        /// Private, so no instance can be created; every member of the class is static.
        /// </summary>
        private DataConverter()
        {
        }

        /// <summary>
        /// Registers bool to itself, to string and to every numeric type except char, all through
        /// the map's DefaultHandler. There is no bool to char entry, so for that pair CanConvert
        /// returns false and Convert throws an invalid-cast exception.
        /// </summary>
        private static void AddBooleanEntries()
        {
            Type c = typeof(bool);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(decimal), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(float), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
        }

        /// <summary>
        /// Maps byte to itself, bool, char, string, decimal and every integer and floating-point
        /// type through DefaultHandler. Conversions for byte arrays are registered separately, in
        /// the digital waveform, analog waveform and intrinsic array groups.
        /// </summary>
        private static void AddByteEntries()
        {
            Type c = typeof(byte);
            ConversionMap.AddEntry(c, typeof(bool), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(char), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(decimal), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(float), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
        }

        /// <summary>
        /// char only gets integer and string targets. char to bool, decimal, double or float has no
        /// entry and no array fallback applies to a scalar target, so those pairs fail.
        /// </summary>
        private static void AddCharEntries()
        {
            Type c = typeof(char);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
        }

        /// <summary>
        /// Both Color entries share FromColorHandler, which branches on the target type. The
        /// reverse direction, int to Color, is registered in AddInt32Entries.
        /// </summary>
        private static void AddColorEntries()
        {
            Type c = typeof(Color);
            ConversionMap.AddEntry(c, c, FromColorHandler);
            ConversionMap.AddEntry(c, typeof(int), FromColorHandler);
        }

        /// <summary>
        /// DateTime to itself and to string go through DefaultHandler. DateTime to double uses the
        /// tick-based seconds formula, and DateTime to PrecisionDateTime uses a dedicated handler.
        /// The DateTime[] rows are found by the map lookup before Convert's element-by-element
        /// array fallback is reached.
        /// </summary>
        private static void AddDateTimeEntries()
        {
            Type c = typeof(DateTime);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), FromDateTimeHandler);
            ConversionMap.AddEntry(c, typeof(PrecisionDateTime), new TypeConversionMap.ConversionHandler(DataConverter.ConvertToPrecisionDateTimeHandler));
            ConversionMap.AddEntry(typeof(DateTime[]), typeof(PrecisionDateTime[]), new TypeConversionMap.ConversionHandler(DataConverter.ConvertToPrecisionDateTimeArrayHandler));
            ConversionMap.AddEntry(typeof(DateTime[]), typeof(double[]), FromDateTimeArrayHandler);
        }

        /// <summary>
        /// Same target set as bool: every numeric type except char, plus bool and string, all
        /// through DefaultHandler.
        /// </summary>
        private static void AddDecimalEntries()
        {
            Type c = typeof(decimal);
            ConversionMap.AddEntry(c, typeof(bool), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(float), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
        }

        /// <summary>
        /// Each of the five integer port array types maps to one DigitalWaveform from its 1D form
        /// and to DigitalWaveform[] from its 2D form. The same byte[] or int[] source also has
        /// analog waveform and double[] entries elsewhere, so only the requested target type
        /// decides which handler runs.
        /// </summary>
        private static void AddDigitalWaveformEntries()
        {
            Type c = typeof(DigitalWaveform);
            ConversionMap.AddEntry(typeof(byte[]), c, ToDigitalWaveformHandler);
            ConversionMap.AddEntry(typeof(short[]), c, ToDigitalWaveformHandler);
            ConversionMap.AddEntry(typeof(ushort[]), c, ToDigitalWaveformHandler);
            ConversionMap.AddEntry(typeof(int[]), c, ToDigitalWaveformHandler);
            ConversionMap.AddEntry(typeof(uint[]), c, ToDigitalWaveformHandler);
            c = typeof(DigitalWaveform[]);
            ConversionMap.AddEntry(typeof(byte[,]), c, ToDigitalWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(short[,]), c, ToDigitalWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(ushort[,]), c, ToDigitalWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(int[,]), c, ToDigitalWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(uint[,]), c, ToDigitalWaveformArrayHandler);
        }

        /// <summary>
        /// double has the widest set of targets: every primitive except char, plus complex,
        /// DateTime, TimeSpan and both precision types. Wherever the target is a time type, the
        /// double is read as seconds.
        /// </summary>
        private static void AddDoubleEntries()
        {
            Type c = typeof(double);
            ConversionMap.AddEntry(c, typeof(bool), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(decimal), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(float), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ComplexDouble), ToComplexDoubleHandler);
            // A ComplexDouble source with a ComplexDouble target is answered by the identity check
            // at the top of Convert and CanConvert before this entry is looked up.
            ConversionMap.AddEntry(typeof(ComplexDouble), typeof(ComplexDouble), ToComplexDoubleHandler);
            ConversionMap.AddEntry(c, typeof(DateTime), ToDateTimeHandler);
            ConversionMap.AddEntry(c, typeof(TimeSpan), ToTimeSpanHandler);
            ConversionMap.AddEntry(c, typeof(PrecisionDateTime), new TypeConversionMap.ConversionHandler(DataConverter.ConvertToPrecisionDateTimeHandler));
            ConversionMap.AddEntry(c, typeof(PrecisionTimeSpan), new TypeConversionMap.ConversionHandler(DataConverter.ConvertToPrecisionTimeSpanHandler));
            // double[] to the precision array types uses whole-array handlers. double[] to
            // DateTime[] or TimeSpan[] has no direct entry; Convert reaches it through the
            // per-element fallback, using the scalar double entries above for each element.
            ConversionMap.AddEntry(typeof(double[]), typeof(PrecisionDateTime[]), new TypeConversionMap.ConversionHandler(DataConverter.ConvertToPrecisionDateTimeArrayHandler));
            ConversionMap.AddEntry(typeof(double[]), typeof(PrecisionTimeSpan[]), new TypeConversionMap.ConversionHandler(DataConverter.ConvertToPrecisionTimeSpanArrayHandler));
        }

        /// <summary>
        /// Registers the 1D array of each of eleven numeric element types to
        /// AnalogWaveform&lt;T&gt; and the 2D array to AnalogWaveform&lt;T&gt;[]; bool and char
        /// arrays are not included. The two shared handlers later pick the generic instantiation
        /// from the source's runtime type.
        /// </summary>
        private static void AddGenericAnalogWaveformEntries()
        {
            ConversionMap.AddEntry(typeof(sbyte[]), typeof(AnalogWaveform<sbyte>), ToGenericAnalogWaveformHandler);
            ConversionMap.AddEntry(typeof(short[]), typeof(AnalogWaveform<short>), ToGenericAnalogWaveformHandler);
            ConversionMap.AddEntry(typeof(int[]), typeof(AnalogWaveform<int>), ToGenericAnalogWaveformHandler);
            ConversionMap.AddEntry(typeof(long[]), typeof(AnalogWaveform<long>), ToGenericAnalogWaveformHandler);
            ConversionMap.AddEntry(typeof(byte[]), typeof(AnalogWaveform<byte>), ToGenericAnalogWaveformHandler);
            ConversionMap.AddEntry(typeof(ushort[]), typeof(AnalogWaveform<ushort>), ToGenericAnalogWaveformHandler);
            ConversionMap.AddEntry(typeof(uint[]), typeof(AnalogWaveform<uint>), ToGenericAnalogWaveformHandler);
            ConversionMap.AddEntry(typeof(ulong[]), typeof(AnalogWaveform<ulong>), ToGenericAnalogWaveformHandler);
            ConversionMap.AddEntry(typeof(float[]), typeof(AnalogWaveform<float>), ToGenericAnalogWaveformHandler);
            ConversionMap.AddEntry(typeof(double[]), typeof(AnalogWaveform<double>), ToGenericAnalogWaveformHandler);
            ConversionMap.AddEntry(typeof(decimal[]), typeof(AnalogWaveform<decimal>), ToGenericAnalogWaveformHandler);
            ConversionMap.AddEntry(typeof(sbyte[,]), typeof(AnalogWaveform<sbyte>[]), ToGenericAnalogWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(short[,]), typeof(AnalogWaveform<short>[]), ToGenericAnalogWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(int[,]), typeof(AnalogWaveform<int>[]), ToGenericAnalogWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(long[,]), typeof(AnalogWaveform<long>[]), ToGenericAnalogWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(byte[,]), typeof(AnalogWaveform<byte>[]), ToGenericAnalogWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(ushort[,]), typeof(AnalogWaveform<ushort>[]), ToGenericAnalogWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(uint[,]), typeof(AnalogWaveform<uint>[]), ToGenericAnalogWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(ulong[,]), typeof(AnalogWaveform<ulong>[]), ToGenericAnalogWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(float[,]), typeof(AnalogWaveform<float>[]), ToGenericAnalogWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(double[,]), typeof(AnalogWaveform<double>[]), ToGenericAnalogWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(decimal[,]), typeof(AnalogWaveform<decimal>[]), ToGenericAnalogWaveformArrayHandler);
        }

        /// <summary>
        /// For each of the three complex element types, a 1D array becomes one
        /// ComplexWaveform&lt;T&gt; and a 2D array becomes an array of them, through the two shared
        /// handlers.
        /// </summary>
        private static void AddGenericComplexWaveformEntries()
        {
            ConversionMap.AddEntry(typeof(ComplexDouble[]), typeof(ComplexWaveform<ComplexDouble>), ToGenericComplexWaveformHandler);
            ConversionMap.AddEntry(typeof(ComplexDouble[,]), typeof(ComplexWaveform<ComplexDouble>[]), ToGenericComplexWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(ComplexInt16[]), typeof(ComplexWaveform<ComplexInt16>), ToGenericComplexWaveformHandler);
            ConversionMap.AddEntry(typeof(ComplexInt16[,]), typeof(ComplexWaveform<ComplexInt16>[]), ToGenericComplexWaveformArrayHandler);
            ConversionMap.AddEntry(typeof(ComplexSingle[]), typeof(ComplexWaveform<ComplexSingle>), ToGenericComplexWaveformHandler);
            ConversionMap.AddEntry(typeof(ComplexSingle[,]), typeof(ComplexWaveform<ComplexSingle>[]), ToGenericComplexWaveformArrayHandler);
        }

        /// <summary>
        /// Besides the primitive pairs, short converts to ComplexInt16, and the ComplexInt16 rows
        /// are registered here too: to ComplexDouble, to ComplexSingle and to itself.
        /// </summary>
        private static void AddInt16Entries()
        {
            Type c = typeof(short);
            ConversionMap.AddEntry(c, typeof(bool), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(char), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(decimal), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(float), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ComplexInt16), ToComplexInt16Handler);
            ConversionMap.AddEntry(typeof(ComplexInt16), typeof(ComplexDouble), ToComplexDoubleHandler);
            ConversionMap.AddEntry(typeof(ComplexInt16), typeof(ComplexSingle), ToComplexSingleHandler);
            // The ComplexInt16 to ComplexInt16 pair is answered by Convert's identity check before
            // the map is read.
            ConversionMap.AddEntry(typeof(ComplexInt16), typeof(ComplexInt16), ToComplexInt16Handler);
        }

        /// <summary>
        /// int gets the same primitive targets as the other integer types, all through
        /// DefaultHandler.
        /// </summary>
        private static void AddInt32Entries()
        {
            Type c = typeof(int);
            ConversionMap.AddEntry(c, typeof(bool), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(char), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(decimal), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(float), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
            // int to Color reads the int as a Win32 COLORREF through ToColorHandler.
            ConversionMap.AddEntry(c, typeof(Color), ToColorHandler);
        }

        /// <summary>
        /// long covers every primitive target, including bool, char and string, through
        /// DefaultHandler; it has no complex, color or time entries.
        /// </summary>
        private static void AddInt64Entries()
        {
            Type c = typeof(long);
            ConversionMap.AddEntry(c, typeof(bool), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(char), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(decimal), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(float), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
        }

        /// <summary>
        /// Each of these nine numeric 1D arrays converts to double[] through one handler that
        /// relies on the widening done by Array.Copy. decimal[] and char[] have no entry here.
        /// </summary>
        private static void AddIntrinsicArrayEntries()
        {
            Type targetType = typeof(double[]);
            ConversionMap.AddEntry(typeof(byte[]), targetType, ToDoubleArrayHandler);
            ConversionMap.AddEntry(typeof(sbyte[]), targetType, ToDoubleArrayHandler);
            ConversionMap.AddEntry(typeof(short[]), targetType, ToDoubleArrayHandler);
            ConversionMap.AddEntry(typeof(ushort[]), targetType, ToDoubleArrayHandler);
            ConversionMap.AddEntry(typeof(int[]), targetType, ToDoubleArrayHandler);
            ConversionMap.AddEntry(typeof(uint[]), targetType, ToDoubleArrayHandler);
            ConversionMap.AddEntry(typeof(float[]), targetType, ToDoubleArrayHandler);
            ConversionMap.AddEntry(typeof(long[]), targetType, ToDoubleArrayHandler);
            ConversionMap.AddEntry(typeof(ulong[]), targetType, ToDoubleArrayHandler);
        }

        /// <summary>
        /// A PrecisionDateTime goes to itself, to string and to double through one handler that
        /// branches on the target type, and to DateTime through ConvertToDateTimeHandler, which
        /// also serves double sources. The array rows mirror the scalar ones and share one array
        /// handler.
        /// </summary>
        private static void AddPrecisionDateTimeEntries()
        {
            Type c = typeof(PrecisionDateTime);
            ConversionMap.AddEntry(c, c, new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromPrecisionDateTimeHandler));
            ConversionMap.AddEntry(c, typeof(DateTime), new TypeConversionMap.ConversionHandler(DataConverter.ConvertToDateTimeHandler));
            ConversionMap.AddEntry(c, typeof(string), new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromPrecisionDateTimeHandler));
            ConversionMap.AddEntry(c, typeof(double), new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromPrecisionDateTimeHandler));
            c = typeof(PrecisionDateTime[]);
            ConversionMap.AddEntry(c, c, new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromPrecisionDateTimeArrayHandler));
            ConversionMap.AddEntry(c, typeof(DateTime[]), new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromPrecisionDateTimeArrayHandler));
            ConversionMap.AddEntry(c, typeof(string[]), new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromPrecisionDateTimeArrayHandler));
            ConversionMap.AddEntry(c, typeof(double[]), new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromPrecisionDateTimeArrayHandler));
        }

        /// <summary>
        /// Same layout as the PrecisionDateTime group without a string target: the scalar goes to
        /// itself and to double through one handler and to TimeSpan through
        /// ConvertToTimeSpanHandler, and the matching array rows share one array handler.
        /// </summary>
        private static void AddPrecisionTimeSpanEntries()
        {
            Type c = typeof(PrecisionTimeSpan);
            ConversionMap.AddEntry(c, c, new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromPrecisionTimeSpanHandler));
            ConversionMap.AddEntry(c, typeof(TimeSpan), new TypeConversionMap.ConversionHandler(DataConverter.ConvertToTimeSpanHandler));
            ConversionMap.AddEntry(c, typeof(double), new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromPrecisionTimeSpanHandler));
            c = typeof(PrecisionTimeSpan[]);
            ConversionMap.AddEntry(c, c, new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromPrecisionTimeSpanArrayHandler));
            ConversionMap.AddEntry(c, typeof(TimeSpan[]), new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromPrecisionTimeSpanArrayHandler));
            ConversionMap.AddEntry(c, typeof(double[]), new TypeConversionMap.ConversionHandler(DataConverter.ConvertFromPrecisionTimeSpanArrayHandler));
        }

        /// <summary>
        /// Same target list as byte: every primitive, including char, plus string, all through
        /// DefaultHandler.
        /// </summary>
        private static void AddSByteEntries()
        {
            Type c = typeof(sbyte);
            ConversionMap.AddEntry(c, typeof(bool), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(char), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(decimal), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(float), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
        }

        /// <summary>
        /// float targets every primitive except char. float also converts to ComplexSingle, and
        /// ComplexSingle gets rows to ComplexDouble and to itself.
        /// </summary>
        private static void AddSingleEntries()
        {
            Type c = typeof(float);
            ConversionMap.AddEntry(c, typeof(bool), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(decimal), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ComplexSingle), ToComplexSingleHandler);
            ConversionMap.AddEntry(typeof(ComplexSingle), typeof(ComplexDouble), ToComplexDoubleHandler);
            ConversionMap.AddEntry(typeof(ComplexSingle), typeof(ComplexSingle), ToComplexSingleHandler);
        }

        /// <summary>
        /// string converts to every primitive and to DateTime through DefaultHandler, and to
        /// PrecisionDateTime by parsing with the current culture. string[] to PrecisionDateTime[]
        /// parses element by element inside one handler.
        /// </summary>
        private static void AddStringEntries()
        {
            Type c = typeof(string);
            ConversionMap.AddEntry(c, typeof(bool), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(char), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(DateTime), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(decimal), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(float), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(PrecisionDateTime), new TypeConversionMap.ConversionHandler(DataConverter.ConvertToPrecisionDateTimeHandler));
            ConversionMap.AddEntry(typeof(string[]), typeof(PrecisionDateTime[]), new TypeConversionMap.ConversionHandler(DataConverter.ConvertToPrecisionDateTimeArrayHandler));
        }

        /// <summary>
        /// TimeSpan has no DefaultHandler rows and no string target. TimeSpan to itself and to
        /// double go through FromTimeSpanHandler, and the precision and array forms go through
        /// their own handlers.
        /// </summary>
        private static void AddTimeSpanEntries()
        {
            Type c = typeof(TimeSpan);
            // The TimeSpan to TimeSpan pair is answered by Convert's identity check before this
            // entry is read.
            ConversionMap.AddEntry(c, c, FromTimeSpanHandler);
            ConversionMap.AddEntry(c, typeof(double), FromTimeSpanHandler);
            ConversionMap.AddEntry(c, typeof(PrecisionTimeSpan), new TypeConversionMap.ConversionHandler(DataConverter.ConvertToPrecisionTimeSpanHandler));
            ConversionMap.AddEntry(typeof(TimeSpan[]), typeof(PrecisionTimeSpan[]), new TypeConversionMap.ConversionHandler(DataConverter.ConvertToPrecisionTimeSpanArrayHandler));
            ConversionMap.AddEntry(typeof(TimeSpan[]), typeof(double[]), FromTimeSpanArrayHandler);
        }

        /// <summary>
        /// Same target list as the other integer types: every primitive plus string, through
        /// DefaultHandler.
        /// </summary>
        private static void AddUInt16Entries()
        {
            Type c = typeof(ushort);
            ConversionMap.AddEntry(c, typeof(bool), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(char), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(decimal), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(float), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
        }

        /// <summary>
        /// Same target list as ushort, with uint itself in place of ushort.
        /// </summary>
        private static void AddUInt32Entries()
        {
            Type c = typeof(uint);
            ConversionMap.AddEntry(c, typeof(bool), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(char), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(decimal), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(float), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ulong), TypeConversionMap.DefaultHandler);
        }

        /// <summary>
        /// Same target list as uint; ulong has no complex, color or time entries.
        /// </summary>
        private static void AddUInt64Entries()
        {
            Type c = typeof(ulong);
            ConversionMap.AddEntry(c, typeof(bool), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(byte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(char), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(decimal), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(double), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(short), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(int), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(long), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(sbyte), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(string), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(float), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(ushort), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, typeof(uint), TypeConversionMap.DefaultHandler);
            ConversionMap.AddEntry(c, c, TypeConversionMap.DefaultHandler);
        }

        /// <summary>
        /// Follows the same decision order as Convert without converting anything, so a true result
        /// means Convert has a route to try. A null source or target gives false rather than an
        /// exception. Only rank-1 and rank-2 targets have array fallbacks; a target of higher rank
        /// with no direct route gives false.
        /// </summary>
        public static bool CanConvert(object source, Type targetType)
        {
            if ((source == null) || (targetType == null))
            {
                return false;
            }
            bool canConvert = false;
            Type sourceType = source.GetType();
            // The same three direct tests as Convert: exact type match, the source's own
            // IConvertibleType support, then a map entry for the exact pair of runtime source type
            // and target type.
            if (((sourceType == targetType) || ((source is IConvertibleType) && ((IConvertibleType)source).CanConvertTo(targetType))) || ConversionMap.HasEntry(sourceType, targetType))
            {
                canConvert = true;
            }
            else if (targetType.IsArray)
            {
                int rank = targetType.GetArrayRank();
                if (rank == 1)
                {
                    // Rank-1 target: a non-array scalar may become a one-element array, and a
                    // rank-1 source array may be converted element by element. For example, int 5
                    // to double[] holds because int to double has a map entry. A rank-2 source has
                    // no route to a rank-1 target.
                    canConvert = (!sourceType.IsArray && CanConvertScalarTo1DArray(source, targetType)) || ((sourceType.IsArray && (sourceType.GetArrayRank() == 1)) && CanConvert1DArrayTo1DArray(source, targetType));
                }
                else if (rank == 2)
                {
                    // Rank-2 target: a scalar becomes 1×1, a rank-1 array becomes a single row and
                    // a rank-2 array keeps its shape. Each route is tested against the target's
                    // element type.
                    canConvert = (!sourceType.IsArray && CanConvertScalarTo2DArray(source, targetType)) || ((sourceType.IsArray && (sourceType.GetArrayRank() == 1)) && CanConvert1DArrayTo2DArray(source, targetType)) || ((sourceType.IsArray && (sourceType.GetArrayRank() == 2)) && CanConvert2DArrayTo2DArray(source, targetType));
                }
            }
            return canConvert;
        }

        /// <summary>
        /// Same rules as CanConvert(object, Type), with TData as the target type.
        /// </summary>
        public static bool CanConvert<TData>(object source)
        {
            return CanConvert(source, typeof(TData));
        }

        /// <summary>
        /// Decides from a single sample element. An empty array is accepted only when the map has a
        /// direct entry between the two element types, since there is no value to test. An empty
        /// array without such an entry, or one holding only nulls, gives false. Otherwise only the
        /// first non-null element is checked: object[] {null, 3, "x"} to double[] tests 3 alone.
        /// Convert1DArrayTo1DArray later passes every element, nulls included, to Convert.
        /// </summary>
        private static bool CanConvert1DArrayTo1DArray(object source, Type targetArrayType)
        {
            Array array = (Array)source;
            if ((array.Length == 0) && ConversionMap.HasEntry(source.GetType().GetElementType(), targetArrayType.GetElementType()))
            {
                return true;
            }
            object firstNonNullElement = null;
            int index = 0;
            while (index < array.Length)
            {
                object from = array.GetValue(index);
                if (from != null)
                {
                    firstNonNullElement = from;
                    break;
                }
                index++;
            }
            return ((firstNonNullElement != null) && CanConvert(firstNonNullElement, targetArrayType.GetElementType()));
        }

        /// <summary>
        /// Same sampling rule as CanConvert1DArrayTo1DArray. Convert1DArrayTo2DArray then places
        /// every element into a single row.
        /// </summary>
        private static bool CanConvert1DArrayTo2DArray(object source, Type targetArrayType)
        {
            Array array = (Array)source;
            if ((array.Length == 0) && ConversionMap.HasEntry(source.GetType().GetElementType(), targetArrayType.GetElementType()))
            {
                return true;
            }
            object firstNonNullElement = null;
            int index = 0;
            while (index < array.Length)
            {
                object from = array.GetValue(index);
                if (from != null)
                {
                    firstNonNullElement = from;
                    break;
                }
                index++;
            }
            return ((firstNonNullElement != null) && CanConvert(firstNonNullElement, targetArrayType.GetElementType()));
        }

        /// <summary>
        /// An array with zero rows or zero columns has Length 0 and uses the element-type map
        /// check. Otherwise the array is scanned row by row for the first non-null element, and
        /// only that element is tested.
        /// </summary>
        private static bool CanConvert2DArrayTo2DArray(object source, Type targetArrayType)
        {
            Array array = (Array)source;
            if ((array.Length == 0) && ConversionMap.HasEntry(source.GetType().GetElementType(), targetArrayType.GetElementType()))
            {
                return true;
            }
            object firstNonNullElement = null;
            int rows = array.GetLength(0);
            int columns = array.GetLength(1);
            // The inner break leaves only the column loop; the check after it is what stops the
            // row loop once an element has been found.
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    object element = array.GetValue(i, j);
                    if (element != null)
                    {
                        firstNonNullElement = element;
                        break;
                    }
                }
                if (firstNonNullElement != null)
                {
                    break;
                }
            }
            return ((firstNonNullElement != null) && CanConvert(firstNonNullElement, targetArrayType.GetElementType()));
        }

        /// <summary>
        /// A scalar can be converted to an array exactly when it converts to the element type;
        /// ConvertScalarTo1DArray then wraps it in a length-1 array.
        /// </summary>
        private static bool CanConvertScalarTo1DArray(object source, Type targetArrayType)
        {
            return CanConvert(source, targetArrayType.GetElementType());
        }

        /// <summary>
        /// Same test as the 1D case; ConvertScalarTo2DArray wraps the value in a 1×1 array.
        /// </summary>
        private static bool CanConvertScalarTo2DArray(object source, Type targetArrayType)
        {
            return CanConvert(source, targetArrayType.GetElementType());
        }

        /// <summary>
        /// Null arguments throw argument-null exceptions, unlike CanConvert, which returns false. A
        /// source already of the target type is returned as the same object. The tests then run in
        /// a fixed order: the source's IConvertibleType conversion wins over any map entry for the
        /// same pair, and the array fallbacks are tried only when neither applies. Each array
        /// fallback calls Convert again for every element.
        /// </summary>
        public static object Convert(object source, Type targetType)
        {
            if (source == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("source");
            }
            if (targetType == null)
            {
                throw ExceptionBuilderBase.ArgumentNull("targetType");
            }
            Type sourceType = source.GetType();
            if (sourceType == targetType)
            {
                return source;
            }
            IConvertibleType convertible = source as IConvertibleType;
            if ((convertible != null) && convertible.CanConvertTo(targetType))
            {
                return convertible.ConvertTo(targetType);
            }
            if (ConversionMap.HasEntry(sourceType, targetType))
            {
                // The stored handler is called with the requested target type, which shared
                // handlers use to choose their branch. For example, Convert(2.5, typeof(DateTime))
                // finds the double to DateTime entry, and ConvertToDateTimeHandler returns a
                // DateTime of 25,000,000 ticks.
                return ConversionMap[sourceType, targetType](source, targetType);
            }
            // Array targets only. Each branch repeats its CanConvert test first, so a source shape
            // that has no route falls through to the invalid-cast exception at the end.
            if (targetType.IsArray)
            {
                int rank = targetType.GetArrayRank();
                if (rank == 1)
                {
                    if (!sourceType.IsArray && CanConvertScalarTo1DArray(source, targetType))
                    {
                        return ConvertScalarTo1DArray(source, targetType);
                    }
                    if ((sourceType.IsArray && (sourceType.GetArrayRank() == 1)) && CanConvert1DArrayTo1DArray(source, targetType))
                    {
                        return Convert1DArrayTo1DArray(source, targetType);
                    }
                }
                else if (rank == 2)
                {
                    if (!sourceType.IsArray && CanConvertScalarTo2DArray(source, targetType))
                    {
                        return ConvertScalarTo2DArray(source, targetType);
                    }
                    if ((sourceType.IsArray && (sourceType.GetArrayRank() == 1)) && CanConvert1DArrayTo2DArray(source, targetType))
                    {
                        return Convert1DArrayTo2DArray(source, targetType);
                    }
                    if ((sourceType.IsArray && (sourceType.GetArrayRank() == 2)) && CanConvert2DArrayTo2DArray(source, targetType))
                    {
                        return Convert2DArrayTo2DArray(source, targetType);
                    }
                }
            }
            // Reached by any pair with no route, such as a scalar target with no map entry or a
            // target of rank 3 or more.
            throw ExceptionBuilder.InvalidCast(sourceType, targetType);
        }

        /// <summary>
        /// Casts or unboxes the object that Convert returns to TData.
        /// </summary>
        public static TData Convert<TData>(object source)
        {
            return (TData)Convert(source, typeof(TData));
        }

        /// <summary>
        /// The two common targets, double and PrecisionDateTime, call the helper conversions
        /// directly rather than going through the map lookup; any other TData boxes the DateTime
        /// and uses Convert(object, Type). For example, a DateTime of 15,000,000 ticks with TData
        /// double gives 1.5.
        /// </summary>
        public static TData Convert<TData>(DateTime sourceDateTime)
        {
            object result;
            if (typeof(TData) == typeof(double))
            {
                result = ConvertFromDateTimeToDouble(sourceDateTime);
            }
            else if (typeof(TData) == typeof(PrecisionDateTime))
            {
                result = ConvertFromDateTimeToPrecisionDateTime(sourceDateTime);
            }
            else
            {
                result = Convert(sourceDateTime, typeof(TData));
            }
            return (TData)result;
        }

        /// <summary>
        /// Same pattern for PrecisionDateTime: double is the sum of WholeSeconds and
        /// FractionalSeconds, DateTime comes from ToDateTime, and any other TData goes through the
        /// general Convert path.
        /// </summary>
        public static TData Convert<TData>(PrecisionDateTime sourcePrecisionDateTime)
        {
            object result;
            if (typeof(TData) == typeof(double))
            {
                result = ConvertFromPrecisionDateTimeToDouble(sourcePrecisionDateTime);
            }
            else if (typeof(TData) == typeof(DateTime))
            {
                result = ConvertFromPrecisionDateTimeToDateTime(sourcePrecisionDateTime);
            }
            else
            {
                result = Convert(sourcePrecisionDateTime, typeof(TData));
            }
            return (TData)result;
        }

        /// <summary>
        /// For TimeSpan, double is ticks divided by 10,000,000 and PrecisionTimeSpan is built by
        /// its TimeSpan constructor; other targets go through the general Convert path.
        /// </summary>
        public static TData Convert<TData>(TimeSpan sourceTimeSpan)
        {
            object result;
            if (typeof(TData) == typeof(double))
            {
                result = ConvertFromTimeSpanToDouble(sourceTimeSpan);
            }
            else if (typeof(TData) == typeof(PrecisionTimeSpan))
            {
                result = ConvertFromTimeSpanToPrecisionTimeSpan(sourceTimeSpan);
            }
            else
            {
                result = Convert(sourceTimeSpan, typeof(TData));
            }
            return (TData)result;
        }

        /// <summary>
        /// For PrecisionTimeSpan, double is TotalSeconds and TimeSpan comes from ToTimeSpan; other
        /// targets go through the general Convert path.
        /// </summary>
        public static TData Convert<TData>(PrecisionTimeSpan sourcePrecisionTimeSpan)
        {
            object result;
            if (typeof(TData) == typeof(double))
            {
                result = ConvertFromPrecisionTimeSpanToDouble(sourcePrecisionTimeSpan);
            }
            else if (typeof(TData) == typeof(TimeSpan))
            {
                result = ConvertFromPrecisionTimeSpanToTimeSpan(sourcePrecisionTimeSpan);
            }
            else
            {
                result = Convert(sourcePrecisionTimeSpan, typeof(TData));
            }
            return (TData)result;
        }

        /// <summary>
        /// Wraps the converted scalar in a new length-1 array of the target element type. For
        /// example, int 7 to double[] yields {7.0} through the int to double map entry.
        /// </summary>
        private static object ConvertScalarTo1DArray(object source, Type targetArrayType)
        {
            Type elementType = targetArrayType.GetElementType();
            Array array = Array.CreateInstance(elementType, 1);
            array.SetValue(Convert(source, elementType), 0);
            return array;
        }

        /// <summary>
        /// Same as ConvertScalarTo1DArray, except that the value is stored at [0, 0] of a new 1×1
        /// array.
        /// </summary>
        private static object ConvertScalarTo2DArray(object source, Type targetArrayType)
        {
            Type elementType = targetArrayType.GetElementType();
            Array array = Array.CreateInstance(elementType, 1, 1);
            array.SetValue(Convert(source, elementType), 0, 0);
            return array;
        }

        /// <summary>
        /// Creates a new target array of the same length and converts each element through the full
        /// Convert path, so elements may take different routes. A null element makes Convert throw
        /// its argument-null exception, and no partial array is returned.
        /// </summary>
        private static object Convert1DArrayTo1DArray(object source, Type targetArrayType)
        {
            Array array = (Array)source;
            Type elementType = targetArrayType.GetElementType();
            Array converted = Array.CreateInstance(elementType, array.Length);
            for (int i = 0; i < array.Length; i++)
            {
                converted.SetValue(Convert(array.GetValue(i), elementType), i);
            }
            return converted;
        }

        /// <summary>
        /// The result has exactly one row: a 3-element source gives a 1×3 array, with element i
        /// stored at [0, i].
        /// </summary>
        private static object Convert1DArrayTo2DArray(object source, Type targetArrayType)
        {
            Array array = (Array)source;
            Type elementType = targetArrayType.GetElementType();
            Array converted = Array.CreateInstance(elementType, 1, array.Length);
            for (int i = 0; i < array.Length; i++)
            {
                converted.SetValue(Convert(array.GetValue(i), elementType), new int[] { 0, i });
            }
            return converted;
        }

        /// <summary>
        /// Keeps the source's row and column counts, and each cell is converted on its own through
        /// Convert.
        /// </summary>
        private static object Convert2DArrayTo2DArray(object source, Type targetArrayType)
        {
            Array array = (Array)source;
            Type elementType = targetArrayType.GetElementType();
            int length = array.GetLength(0);
            int columns = array.GetLength(1);
            Array converted = Array.CreateInstance(elementType, new int[] { length, columns });
            for (int i = 0; i < length; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    converted.SetValue(Convert(array.GetValue(i, j), elementType), new int[] { i, j });
                }
            }
            return converted;
        }

        /// <summary>
        /// Color to Color returns the boxed source unchanged. Color to int returns
        /// ColorTranslator.ToWin32, a COLORREF laid out as 0x00BBGGRR, so pure red (255, 0, 0)
        /// becomes 255.
        /// </summary>
        private static object ConvertFromColorHandler(object source, Type targetType)
        {
            Color color = (Color)source;
            if (targetType == typeof(Color))
            {
                return source;
            }
            if (targetType != typeof(int))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            return ColorTranslator.ToWin32(color);
        }

        /// <summary>
        /// Rejects any target other than double[] before casting, then converts each DateTime with
        /// the same decimal-based seconds formula as the scalar case; an empty source gives an
        /// empty double[].
        /// </summary>
        private static object ConvertFromDateTimeArrayHandler(object source, Type targetType)
        {
            if (targetType != typeof(double[]))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            DateTime[] timeArray = (DateTime[])source;
            double[] numArray = new double[timeArray.Length];
            for (int i = 0; i < timeArray.Length; i++)
            {
                numArray[i] = ConvertFromDateTimeToDouble(timeArray[i]);
            }
            return numArray;
        }

        /// <summary>
        /// Accepts only a double target; any other target throws before the source is unboxed.
        /// </summary>
        private static object ConvertFromDateTimeHandler(object source, Type targetType)
        {
            if (targetType != typeof(double))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            DateTime sourceDateTime = (DateTime)source;
            return ConvertFromDateTimeToDouble(sourceDateTime);
        }

        /// <summary>
        /// The tick count is divided by 10,000,000 in decimal, so large tick counts, which exceed
        /// the 53-bit range that a double holds exactly, are divided exactly before the single
        /// rounding to double. For example, 15,000,000 ticks gives 1.5 seconds since
        /// DateTime.MinValue.
        /// </summary>
        private static double ConvertFromDateTimeToDouble(DateTime sourceDateTime)
        {
            return (double)(((decimal)sourceDateTime.Ticks) / TimeConversionFactor);
        }

        private static PrecisionDateTime ConvertFromDateTimeToPrecisionDateTime(DateTime sourceDateTime)
        {
            return new PrecisionDateTime(sourceDateTime);
        }

        /// <summary>
        /// Branches on the requested target: the same array comes back for PrecisionDateTime[],
        /// otherwise a new array of DateTime values, current-culture strings or double seconds is
        /// built. Any other target throws an invalid-cast exception.
        /// </summary>
        private static object ConvertFromPrecisionDateTimeArrayHandler(object source, Type targetType)
        {
            PrecisionDateTime[] timeArray = (PrecisionDateTime[])source;
            if (targetType == typeof(PrecisionDateTime[]))
            {
                return source;
            }
            if (targetType == typeof(DateTime[]))
            {
                DateTime[] timeArray2 = new DateTime[timeArray.Length];
                for (int i = 0; i < timeArray.Length; i++)
                {
                    timeArray2[i] = ConvertFromPrecisionDateTimeToDateTime(timeArray[i]);
                }
                return timeArray2;
            }
            if (targetType == typeof(string[]))
            {
                string[] textArray = new string[timeArray.Length];
                for (int j = 0; j < timeArray.Length; j++)
                {
                    // Formats with the current culture, as the string to PrecisionDateTime parsers
                    // do, so text round-trips only while the same culture is current.
                    textArray[j] = timeArray[j].ToString(CultureInfo.CurrentCulture);
                }
                return textArray;
            }
            if (targetType != typeof(double[]))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            double[] numArray = new double[timeArray.Length];
            for (int k = 0; k < timeArray.Length; k++)
            {
                numArray[k] = ConvertFromPrecisionDateTimeToDouble(timeArray[k]);
            }
            return numArray;
        }

        /// <summary>
        /// Scalar counterpart of the array handler: the source itself for PrecisionDateTime, a
        /// current-culture string, or double seconds; any other target throws.
        /// </summary>
        private static object ConvertFromPrecisionDateTimeHandler(object source, Type targetType)
        {
            PrecisionDateTime sourcePrecisionDateTime = (PrecisionDateTime)source;
            if (targetType == typeof(PrecisionDateTime))
            {
                return source;
            }
            if (targetType == typeof(string))
            {
                return sourcePrecisionDateTime.ToString(CultureInfo.CurrentCulture);
            }
            if (targetType != typeof(double))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            return ConvertFromPrecisionDateTimeToDouble(sourcePrecisionDateTime);
        }

        /// <summary>
        /// Adds the two properties as doubles; for example, WholeSeconds 10 and FractionalSeconds
        /// 0.25 give 10.25. With large whole-second counts, the sum keeps fewer fractional digits,
        /// because a double holds about 15 to 16 significant digits.
        /// </summary>
        private static double ConvertFromPrecisionDateTimeToDouble(PrecisionDateTime sourcePrecisionDateTime)
        {
            return (((double)sourcePrecisionDateTime.WholeSeconds) + sourcePrecisionDateTime.FractionalSeconds);
        }

        private static DateTime ConvertFromPrecisionDateTimeToDateTime(PrecisionDateTime sourcePrecisionDateTime)
        {
            return sourcePrecisionDateTime.ToDateTime();
        }

        /// <summary>
        /// Mirrors the PrecisionDateTime array handler without a string branch: the same array
        /// back, a TimeSpan[] through ToTimeSpan, or a double[] through TotalSeconds; other targets
        /// throw.
        /// </summary>
        private static object ConvertFromPrecisionTimeSpanArrayHandler(object source, Type targetType)
        {
            PrecisionTimeSpan[] timeArray = (PrecisionTimeSpan[])source;
            if (targetType == typeof(PrecisionTimeSpan[]))
            {
                return source;
            }
            if (targetType == typeof(TimeSpan[]))
            {
                TimeSpan[] spanArray = new TimeSpan[timeArray.Length];
                for (int i = 0; i < timeArray.Length; i++)
                {
                    spanArray[i] = ConvertFromPrecisionTimeSpanToTimeSpan(timeArray[i]);
                }
                return spanArray;
            }
            if (targetType != typeof(double[]))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            double[] numArray = new double[timeArray.Length];
            for (int j = 0; j < timeArray.Length; j++)
            {
                numArray[j] = ConvertFromPrecisionTimeSpanToDouble(timeArray[j]);
            }
            return numArray;
        }

        /// <summary>
        /// Returns the source for a PrecisionTimeSpan target and TotalSeconds for a double target;
        /// any other target throws.
        /// </summary>
        private static object ConvertFromPrecisionTimeSpanHandler(object source, Type targetType)
        {
            PrecisionTimeSpan sourcePrecisionTimeSpan = (PrecisionTimeSpan)source;
            if (targetType == typeof(PrecisionTimeSpan))
            {
                return source;
            }
            if (targetType != typeof(double))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            return ConvertFromPrecisionTimeSpanToDouble(sourcePrecisionTimeSpan);
        }

        private static double ConvertFromPrecisionTimeSpanToDouble(PrecisionTimeSpan sourcePrecisionTimeSpan)
        {
            return sourcePrecisionTimeSpan.TotalSeconds;
        }

        private static TimeSpan ConvertFromPrecisionTimeSpanToTimeSpan(PrecisionTimeSpan sourcePrecisionTimeSpan)
        {
            return sourcePrecisionTimeSpan.ToTimeSpan();
        }

        /// <summary>
        /// Checks the target before casting, then converts each TimeSpan to seconds with the scalar
        /// formula; an empty source gives an empty double[].
        /// </summary>
        private static object ConvertFromTimeSpanArrayHandler(object source, Type targetType)
        {
            if (targetType != typeof(double[]))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            TimeSpan[] spanArray = (TimeSpan[])source;
            double[] numArray = new double[spanArray.Length];
            for (int i = 0; i < spanArray.Length; i++)
            {
                numArray[i] = ConvertFromTimeSpanToDouble(spanArray[i]);
            }
            return numArray;
        }

        /// <summary>
        /// Accepts only a double target; any other target throws before the source is unboxed.
        /// </summary>
        private static object ConvertFromTimeSpanHandler(object source, Type targetType)
        {
            if (targetType != typeof(double))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            TimeSpan sourceTimeSpan = (TimeSpan)source;
            return ConvertFromTimeSpanToDouble(sourceTimeSpan);
        }

        /// <summary>
        /// Divides in double, unlike the DateTime conversion, which divides in decimal. For
        /// example, 15,000,000 ticks gives 1.5, and a negative span of -5,000,000 ticks gives -0.5.
        /// </summary>
        private static double ConvertFromTimeSpanToDouble(TimeSpan sourceTimeSpan)
        {
            return (((double)sourceTimeSpan.Ticks) / 10000000.0);
        }

        private static PrecisionTimeSpan ConvertFromTimeSpanToPrecisionTimeSpan(TimeSpan sourceTimeSpan)
        {
            return new PrecisionTimeSpan(sourceTimeSpan);
        }

        /// <summary>
        /// Registered for int to Color, where the int is read as a COLORREF: 255, that is
        /// 0x000000FF, yields red. A Color source is returned unchanged, and any other source type
        /// throws.
        /// </summary>
        private static object ConvertToColorHandler(object source, Type targetType)
        {
            Type type = source.GetType();
            if (type == typeof(Color))
            {
                return source;
            }
            if (type != typeof(int))
            {
                throw ExceptionBuilder.InvalidCast(type, targetType);
            }
            return ColorTranslator.FromWin32((int)source);
        }

        /// <summary>
        /// Widens a ComplexInt16 or a ComplexSingle to ComplexDouble by copying the real and
        /// imaginary parts, and turns a plain double into a complex value through
        /// ComplexDouble.FromDouble. Any other source throws an invalid-cast exception.
        /// </summary>
        private static object ConvertToComplexDoubleHandler(object source, Type targetType)
        {
            if (source is double)
            {
                return ComplexDouble.FromDouble((double)source);
            }
            if (source is ComplexInt16)
            {
                ComplexInt16 complex = (ComplexInt16)source;
                return new ComplexDouble((double)complex.Real, (double)complex.Imaginary);
            }
            if (!(source is ComplexSingle))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            ComplexSingle complex2 = (ComplexSingle)source;
            return new ComplexDouble((double)complex2.Real, (double)complex2.Imaginary);
        }

        /// <summary>
        /// Only a short is accepted, and it is turned into a ComplexInt16 by FromInt16; any other
        /// source throws.
        /// </summary>
        private static object ConvertToComplexInt16Handler(object source, Type targetType)
        {
            if (!(source is short))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            return ComplexInt16.FromInt16((short)source);
        }

        /// <summary>
        /// Accepts a float through FromSingle, or a ComplexInt16 by casting each part to float, so
        /// ComplexInt16 (3, -4) becomes ComplexSingle (3f, -4f). Any other source throws.
        /// </summary>
        private static object ConvertToComplexSingleHandler(object source, Type targetType)
        {
            if (source is float)
            {
                return ComplexSingle.FromSingle((float)source);
            }
            if (!(source is ComplexInt16))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            ComplexInt16 complex = (ComplexInt16)source;
            return new ComplexSingle((float)complex.Real, (float)complex.Imaginary);
        }

        /// <summary>
        /// A double is read as seconds since DateTime.MinValue. The range check runs before any
        /// tick arithmetic, so the decimal product below stays inside the DateTime tick range.
        /// </summary>
        private static object ConvertToDateTimeHandler(object source, Type targetType)
        {
            if (source is double)
            {
                double num = (double)source;
                if ((num < 0.0) || (num > MaxDoubleDateTimeValue))
                {
                    throw ExceptionBuilder.CannotConvertDoubleToDateTime("source");
                }
                // The multiply is done in decimal so that fractional seconds map to exact ticks:
                // 2.5 becomes 25,000,000 ticks. Any part finer than one tick is dropped by the
                // cast to long.
                return new DateTime((long)(((decimal)num) * TimeConversionFactor));
            }
            if (!(source is PrecisionDateTime))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            // A PrecisionDateTime source converts through its own ToDateTime.
            return ((PrecisionDateTime)source).ToDateTime();
        }

        /// <summary>
        /// Chooses the FromPorts overload that matches the exact runtime type of the 2D source; a
        /// type other than the five listed throws an invalid-cast exception.
        /// </summary>
        private static object ConvertToDigitalWaveformArrayHandler(object source, Type targetType)
        {
            Type type = source.GetType();
            if (type == typeof(byte[,]))
            {
                return DigitalWaveform.FromPorts((byte[,])source);
            }
            if (type == typeof(short[,]))
            {
                return DigitalWaveform.FromPorts((short[,])source);
            }
            if (type == typeof(ushort[,]))
            {
                return DigitalWaveform.FromPorts((ushort[,])source);
            }
            if (type == typeof(int[,]))
            {
                return DigitalWaveform.FromPorts((int[,])source);
            }
            if (type != typeof(uint[,]))
            {
                throw ExceptionBuilder.InvalidCast(type, targetType);
            }
            return DigitalWaveform.FromPorts((uint[,])source);
        }

        /// <summary>
        /// 1D counterpart: chooses the FromPort overload by exact runtime type, and any type other
        /// than the five listed throws.
        /// </summary>
        private static object ConvertToDigitalWaveformHandler(object source, Type targetType)
        {
            Type type = source.GetType();
            if (type == typeof(byte[]))
            {
                return DigitalWaveform.FromPort((byte[])source);
            }
            if (type == typeof(short[]))
            {
                return DigitalWaveform.FromPort((short[])source);
            }
            if (type == typeof(ushort[]))
            {
                return DigitalWaveform.FromPort((ushort[])source);
            }
            if (type == typeof(int[]))
            {
                return DigitalWaveform.FromPort((int[])source);
            }
            if (type != typeof(uint[]))
            {
                throw ExceptionBuilder.InvalidCast(type, targetType);
            }
            return DigitalWaveform.FromPort((uint[])source);
        }

        /// <summary>
        /// Copies any registered 1D numeric array into a new double[] of the same length.
        /// Array.Copy widens each primitive element, so int[] {1, 2} gives {1.0, 2.0}. The
        /// targetType argument is not read.
        /// </summary>
        private static object ConvertToDoubleArrayHandler(object source, Type targetType)
        {
            Array array = (Array)source;
            long length = array.GetLongLength(0);
            double[] numArray = new double[length];
            Array.Copy(array, numArray, length);
            return numArray;
        }

        /// <summary>
        /// Picks the AnalogWaveform&lt;T&gt;.FromArray2D instantiation from the exact runtime type.
        /// The eleven branches match the eleven 2D registrations in
        /// AddGenericAnalogWaveformEntries, and any other type throws.
        /// </summary>
        private static object ConvertToGenericAnalogWaveformArrayHandler(object source, Type targetType)
        {
            Type type = source.GetType();
            if (type == typeof(sbyte[,]))
            {
                return AnalogWaveform<sbyte>.FromArray2D((sbyte[,])source);
            }
            if (type == typeof(short[,]))
            {
                return AnalogWaveform<short>.FromArray2D((short[,])source);
            }
            if (type == typeof(int[,]))
            {
                return AnalogWaveform<int>.FromArray2D((int[,])source);
            }
            if (type == typeof(long[,]))
            {
                return AnalogWaveform<long>.FromArray2D((long[,])source);
            }
            if (type == typeof(byte[,]))
            {
                return AnalogWaveform<byte>.FromArray2D((byte[,])source);
            }
            if (type == typeof(ushort[,]))
            {
                return AnalogWaveform<ushort>.FromArray2D((ushort[,])source);
            }
            if (type == typeof(uint[,]))
            {
                return AnalogWaveform<uint>.FromArray2D((uint[,])source);
            }
            if (type == typeof(ulong[,]))
            {
                return AnalogWaveform<ulong>.FromArray2D((ulong[,])source);
            }
            if (type == typeof(float[,]))
            {
                return AnalogWaveform<float>.FromArray2D((float[,])source);
            }
            if (type == typeof(double[,]))
            {
                return AnalogWaveform<double>.FromArray2D((double[,])source);
            }
            if (type != typeof(decimal[,]))
            {
                throw ExceptionBuilder.InvalidCast(type, targetType);
            }
            return AnalogWaveform<decimal>.FromArray2D((decimal[,])source);
        }

        /// <summary>
        /// 1D counterpart: picks the AnalogWaveform&lt;T&gt;.FromArray1D instantiation for the
        /// eleven registered element types, and any other type throws.
        /// </summary>
        private static object ConvertToGenericAnalogWaveformHandler(object source, Type targetType)
        {
            Type type = source.GetType();
            if (type == typeof(sbyte[]))
            {
                return AnalogWaveform<sbyte>.FromArray1D((sbyte[])source);
            }
            if (type == typeof(short[]))
            {
                return AnalogWaveform<short>.FromArray1D((short[])source);
            }
            if (type == typeof(int[]))
            {
                return AnalogWaveform<int>.FromArray1D((int[])source);
            }
            if (type == typeof(long[]))
            {
                return AnalogWaveform<long>.FromArray1D((long[])source);
            }
            if (type == typeof(byte[]))
            {
                return AnalogWaveform<byte>.FromArray1D((byte[])source);
            }
            if (type == typeof(ushort[]))
            {
                return AnalogWaveform<ushort>.FromArray1D((ushort[])source);
            }
            if (type == typeof(uint[]))
            {
                return AnalogWaveform<uint>.FromArray1D((uint[])source);
            }
            if (type == typeof(ulong[]))
            {
                return AnalogWaveform<ulong>.FromArray1D((ulong[])source);
            }
            if (type == typeof(float[]))
            {
                return AnalogWaveform<float>.FromArray1D((float[])source);
            }
            if (type == typeof(double[]))
            {
                return AnalogWaveform<double>.FromArray1D((double[])source);
            }
            if (type != typeof(decimal[]))
            {
                throw ExceptionBuilder.InvalidCast(type, targetType);
            }
            return AnalogWaveform<decimal>.FromArray1D((decimal[])source);
        }

        /// <summary>
        /// Picks the ComplexWaveform&lt;T&gt;.FromArray2D instantiation for ComplexDouble,
        /// ComplexInt16 or ComplexSingle 2D arrays; any other type throws.
        /// </summary>
        private static object ConvertToGenericComplexWaveformArrayHandler(object source, Type targetType)
        {
            Type type = source.GetType();
            if (type == typeof(ComplexDouble[,]))
            {
                return ComplexWaveform<ComplexDouble>.FromArray2D((ComplexDouble[,])source);
            }
            if (type == typeof(ComplexInt16[,]))
            {
                return ComplexWaveform<ComplexInt16>.FromArray2D((ComplexInt16[,])source);
            }
            if (type != typeof(ComplexSingle[,]))
            {
                throw ExceptionBuilder.InvalidCast(type, targetType);
            }
            return ComplexWaveform<ComplexSingle>.FromArray2D((ComplexSingle[,])source);
        }

        /// <summary>
        /// 1D counterpart: picks ComplexWaveform&lt;T&gt;.FromArray1D for the three complex element
        /// types, and any other type throws.
        /// </summary>
        private static object ConvertToGenericComplexWaveformHandler(object source, Type targetType)
        {
            Type type = source.GetType();
            if (type == typeof(ComplexDouble[]))
            {
                return ComplexWaveform<ComplexDouble>.FromArray1D((ComplexDouble[])source);
            }
            if (type == typeof(ComplexInt16[]))
            {
                return ComplexWaveform<ComplexInt16>.FromArray1D((ComplexInt16[])source);
            }
            if (type != typeof(ComplexSingle[]))
            {
                throw ExceptionBuilder.InvalidCast(type, targetType);
            }
            return ComplexWaveform<ComplexSingle>.FromArray1D((ComplexSingle[])source);
        }

        /// <summary>
        /// Accepts double[], string[] or DateTime[], tested in that order with as-casts, and builds
        /// a new PrecisionDateTime[] of the same length. Doubles go through the double constructor,
        /// strings are parsed with the current culture, and DateTimes go through the DateTime
        /// constructor. An empty source yields an empty result, and any other array type throws an
        /// invalid-cast exception.
        /// </summary>
        private static object ConvertToPrecisionDateTimeArrayHandler(object source, Type targetType)
        {
            string[] textArray = source as string[];
            double[] numArray = source as double[];
            DateTime[] timeArray = source as DateTime[];
            PrecisionDateTime[] timeArray2 = null;
            if (numArray != null)
            {
                timeArray2 = new PrecisionDateTime[numArray.Length];
                for (int j = 0; j < numArray.Length; j++)
                {
                    timeArray2[j] = new PrecisionDateTime(numArray[j]);
                }
            }
            else if (textArray != null)
            {
                timeArray2 = new PrecisionDateTime[textArray.Length];
                for (int k = 0; k < textArray.Length; k++)
                {
                    timeArray2[k] = PrecisionDateTime.Parse(textArray[k], CultureInfo.CurrentCulture);
                }
            }
            else
            {
                if (timeArray == null)
                {
                    throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
                }
                timeArray2 = new PrecisionDateTime[timeArray.Length];
                for (int i = 0; i < timeArray.Length; i++)
                {
                    timeArray2[i] = new PrecisionDateTime(timeArray[i]);
                }
            }
            return timeArray2;
        }

        /// <summary>
        /// Scalar counterpart shared by the double, string and DateTime map rows: a double goes
        /// through the PrecisionDateTime(double) constructor, a string is parsed with the current
        /// culture, and a DateTime goes through its constructor. Any other source throws.
        /// </summary>
        private static object ConvertToPrecisionDateTimeHandler(object source, Type targetType)
        {
            string text = source as string;
            if (source is double)
            {
                double num = (double)source;
                return new PrecisionDateTime(num);
            }
            if (text != null)
            {
                return PrecisionDateTime.Parse(text, CultureInfo.CurrentCulture);
            }
            if (!(source is DateTime))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            DateTime time = (DateTime)source;
            return new PrecisionDateTime(time);
        }

        /// <summary>
        /// Builds a PrecisionTimeSpan[] of the same length from a double[] or a TimeSpan[], element
        /// by element, through the matching constructor; any other source throws an invalid-cast
        /// exception.
        /// </summary>
        private static object ConvertToPrecisionTimeSpanArrayHandler(object source, Type targetType)
        {
            TimeSpan[] spanArray = source as TimeSpan[];
            double[] numArray = source as double[];
            PrecisionTimeSpan[] spanArray2 = null;
            if (numArray != null)
            {
                spanArray2 = new PrecisionTimeSpan[numArray.Length];
                for (int j = 0; j < numArray.Length; j++)
                {
                    spanArray2[j] = new PrecisionTimeSpan(numArray[j]);
                }
            }
            else
            {
                if (spanArray == null)
                {
                    throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
                }
                spanArray2 = new PrecisionTimeSpan[spanArray.Length];
                for (int i = 0; i < spanArray.Length; i++)
                {
                    spanArray2[i] = new PrecisionTimeSpan(spanArray[i]);
                }
            }
            return spanArray2;
        }

        /// <summary>
        /// Scalar counterpart used by the double and TimeSpan map rows: each value goes through the
        /// matching PrecisionTimeSpan constructor, and any other source throws.
        /// </summary>
        private static object ConvertToPrecisionTimeSpanHandler(object source, Type targetType)
        {
            if (source is double)
            {
                double num = (double)source;
                return new PrecisionTimeSpan(num);
            }
            if (!(source is TimeSpan))
            {
                throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
            }
            TimeSpan duration = (TimeSpan)source;
            return new PrecisionTimeSpan(duration);
        }

        /// <summary>
        /// A PrecisionTimeSpan converts through ToTimeSpan; any other non-double source throws.
        /// </summary>
        private static object ConvertToTimeSpanHandler(object source, Type targetType)
        {
            if (!(source is double))
            {
                if (!(source is PrecisionTimeSpan))
                {
                    throw ExceptionBuilder.InvalidCast(source.GetType(), targetType);
                }
                return ((PrecisionTimeSpan)source).ToTimeSpan();
            }
            double num = (double)source;
            // The double is read as seconds and multiplied by 10,000,000 in double, so 1.5 becomes
            // 15,000,000 ticks and -0.5 becomes -5,000,000. The cast to long truncates toward
            // zero.
            return new TimeSpan((long)(num * 10000000.0));
        }
    }
}
