/*
 * A named list of value/description entries from one VAL_TABLE_ or VAL_ statement.
 */
using System.Collections.Generic;

namespace CANTools.Generate
{
    public class ValueTable
    {
        public string Name { get; set; }

        public List<ValueTableEntry> ValueTableEntries { get; } = new List<ValueTableEntry>();
    }
}
