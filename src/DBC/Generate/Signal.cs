/*
 * One SG_ line: bit position and size, linear scale, Min/Max range, unit, CM_ comment, and
 * signedness taken from ValueType.
 */
namespace CANTools.Generate
{
    public class Signal
    {
        public string Name { get; set; }

        public string Unit { get; set; }

        public string Comment { get; set; }

        public long StartBit { get; set; }

        public int SignalSize { get; set; }

        public double Factor { get; set; }

        public double Offset { get; set; }

        public decimal Min { get; set; }

        public decimal Max { get; set; }

        public DBCSignalType ValueType { get; set; }

        public bool IsSigned
        {
            get { return ValueType == DBCSignalType.Signed; }
        }
    }
}
