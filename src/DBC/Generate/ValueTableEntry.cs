/*
 * One raw value and the text a VAL_ or VAL_TABLE_ statement gives it.
 */
namespace CANTools.Generate
{
    public class ValueTableEntry
    {
        public long Value { get; set; }

        public string Description { get; set; }
    }
}
