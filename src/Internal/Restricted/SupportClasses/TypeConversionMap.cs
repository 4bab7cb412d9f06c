/*
 * Keeps a two-level table of conversion handlers, keyed first by source type and then by target
 * type, so callers can register, drop, test for and fetch a handler for each type pair. AddEntry
 * creates the inner table for a source type on first use, and the indexer relies on HasEntry
 * having confirmed the pair. DefaultHandler offers a shared fallback built on Convert.ChangeType.
 */
using System;
namespace NationalInstruments.Restricted {
    using System.Globalization;
    using NationalInstruments.Internal;
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class TypeConversionMap {
        public TypeConversionMap() {
            m_conversionTable = new System.Collections.Hashtable();
        }
        /// <summary>
        /// Maps each source Type to an inner Hashtable, which maps each target Type to its
        /// ConversionHandler.
        /// </summary>
        private System.Collections.Hashtable m_conversionTable;
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public delegate object ConversionHandler(object source, System.Type targetType);
        private static readonly ConversionHandler s_defaultHandler = new ConversionHandler(DefaultConvert);
        public static ConversionHandler DefaultHandler {
            get {
                return TypeConversionMap.s_defaultHandler;
            }
        }
        public void AddEntry(Type sourceType, Type targetType, ConversionHandler handler) {
            if (!m_conversionTable.ContainsKey(sourceType)) {
                m_conversionTable.Add(sourceType, new System.Collections.Hashtable());
            }
            System.Collections.Hashtable sourceTable = (System.Collections.Hashtable)m_conversionTable[sourceType];
            // Adding a pair that already exists replaces its handler instead of throwing, so the
            // last registration wins.
            if (!sourceTable.ContainsKey(targetType)) {
                sourceTable.Add(targetType, handler);
            }
            else {
                sourceTable[targetType] = handler;
            }
        }
        public void RemoveEntry(Type sourceType, Type targetType) {
            if (m_conversionTable.ContainsKey(sourceType)) {
                System.Collections.Hashtable sourceTable = (System.Collections.Hashtable)m_conversionTable[sourceType];
                // Removing a pair that is not registered does nothing. The inner table for the
                // source type stays even when it becomes empty, so HasEntry still answers through
                // the target lookup.
                if (sourceTable.ContainsKey(targetType)) {
                    sourceTable.Remove(targetType);
                }
            }
        }
        public bool HasEntry(Type sourceType, Type targetType) {
            if (!m_conversionTable.ContainsKey(sourceType)) {
                return false;
            }
            System.Collections.Hashtable sourceTable = (System.Collections.Hashtable)m_conversionTable[sourceType];
            return sourceTable.ContainsKey(targetType);
        }
        public ConversionHandler this[Type sourceType, Type targetType] {
            get {
                // An unknown source type makes the outer lookup return null, and indexing that
                // null throws NullReferenceException. A known source with an unknown target
                // returns null.
                return (ConversionHandler)((System.Collections.Hashtable)m_conversionTable[sourceType])[targetType];
            }
        }
        private static object DefaultConvert(object source, Type targetType) {
            // Uses the invariant culture so that string conversions, such as "1.5" to double, do
            // not depend on the current thread's culture.
            return Convert.ChangeType(source, targetType, CultureInfo.InvariantCulture);
        }
    }
}
