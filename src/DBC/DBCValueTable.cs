/*
 * Copies a parsed value table into two parallel public arrays, where Values[i] is the raw value
 * whose text is Descriptions[i], both kept in the entry order of the source table.
 */
using System.Collections.Generic;
using CANTools.Generate;

namespace CANTools.DBC
{
    public class DBCValueTable
    {
        public readonly string Name;
        public readonly long[] Values;
        public readonly string[] Descriptions;

        private Signal _signal;
        private string[] _descriptions;
        private long[] _values;

        internal DBCValueTable(Signal signal, ValueTable valueTable)
        {
            _signal = signal;
        }

        internal DBCValueTable(ValueTable valueTable)
        {
            Name = valueTable.Name;

            List<ValueTableEntry> entries = valueTable.ValueTableEntries;

            // Both arrays are sized from the entry count before the loop, so the index i matches
            // the enumeration position; an empty table gives two zero-length arrays.
            _descriptions = new string[entries.Count];
            _values = new long[entries.Count];

            int i = 0;
            foreach (ValueTableEntry entry in valueTable.ValueTableEntries)
            {
                _descriptions[i] = entry.Description;
                _values[i] = entry.Value;

                i++;
            }

            Descriptions = _descriptions;
            Values = _values;
        }
    }
}
