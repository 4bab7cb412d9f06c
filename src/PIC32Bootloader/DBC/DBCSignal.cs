/*
 * Wraps a Signal from CANTools.Generate and copies its name, unit, comment, scaling, limits, start
 * bit and length into its own fields. RawToPhys and PhysToRaw convert values with Factor and
 * Offset, and sign-extend raw values of signed signals. The name-and-length constructors build a
 * new Signal through Init, which leaves Factor at 1 and Offset at 0.
 */
using System;
using CANTools.Generate;

namespace CANTools.DBC
{
    public class DBCSignal
    {
        private Signal _signal;

        public readonly string Name;
        public readonly string Unit;
        public readonly string Comment;
        public readonly double Offset;
        /// <summary>
        /// The name-based constructors keep this identity scale, so PhysToRaw does not divide by
        /// zero for them.
        /// </summary>
        public readonly double Factor = 1;

        public readonly decimal Min;
        public readonly decimal Max;

        private long _startBit;
        private int _length;

        internal DBCSignal(Signal signal)
        {
            _signal = signal;

            Name = signal.Name;
            Unit = signal.Unit;
            Comment = signal.Comment;
            Offset = signal.Offset;
            Factor = signal.Factor;

            Min = signal.Min;
            Max = signal.Max;

            _startBit = signal.StartBit;
            _length = _signal.SignalSize;
        }

        public DBCSignal(DBCSignal signal)
        {
            Init(signal.Name, signal.Length);

            _signal = signal._signal;

            Name = signal.Name;
            Unit = signal.Unit;
            Comment = signal.Comment;
            Offset = signal.Offset;
            Factor = signal.Factor;

            Min = signal.Min;
            Max = signal.Max;

            _startBit = signal._startBit;
            _length = signal._length;
        }

        public DBCSignal(string name, int length)
        {
            Init(name, length);
            Name = name;
        }

        public DBCSignal(string name, int length, int rawInitial)
        {
            Init(name, length);
            Name = name;
        }

        public DBCSignal(string name, int length, DBCSignalType type)
        {
            Init(name, length);
            Name = name;

            _signal.ValueType = type;
        }

        private void Init(string name, int length)
        {
            _signal = new Signal();
            _signal.Name = name;
            _signal.SignalSize = length;
            _length = length;
        }

        public long RawToPhys(long raw)
        {
            // Two's-complement applies only to signed signals: with length 4, raw 15 becomes -1
            // and raw 7 stays 7.
            double unscaledPhys = _signal.IsSigned ? (double)signExtend(raw, _length) : raw;
            // The cast truncates toward zero: with factor 0.5 and offset 10, raw 5 gives 12.5,
            // which is returned as 12.
            return (long)(unscaledPhys * Factor + Offset);
        }

        public long PhysToRaw(long phys)
        {
            // This truncates too, so round trips can drift: phys 12 with that scale gives 4, not
            // 5.
            return (long)((phys - Offset) / Factor);
        }

        static long signExtend(long sgn, int length)
        {
            if (sgn < 0 || length >= 64)
                return sgn;

            // The top bit is shifted down to 0 or 1, negated to 0 or all ones, then shifted back
            // up to fill every bit above it.
            return sgn | (-(sgn >> (length - 1)) << (length - 1));
        }

        public bool IsSigned
        {
            get { return _signal.IsSigned; }
        }

        public long StartBit
        {
            get { return _startBit; }
        }

        public int Length
        {
            get { return _length; }
        }

        public int LengthToMaskByteCount
        {
            // Partial bytes round up, so 12 bits need 2 bytes.
            get { return (int)Math.Ceiling((double)_length / (double)8); }
        }

        public DBCSignalType Type
        {
            get { return _signal.ValueType; }
        }

        public long RawMask
        {
            // C# masks a long shift count to six bits, so 1L << 64 would give a mask of 0; this
            // branch gives 64-bit signals all ones instead. Length 8 gives 0xFF.
            get { return _length >= 64 ? -1L : (1L << _length) - 1; }
        }
    }
}
