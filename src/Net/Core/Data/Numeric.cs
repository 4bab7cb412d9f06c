/*
 * Enumerates decimal point settings Zero through Three, each equal to its number.
 */
namespace Net.Core.Data
{
    using NationalInstruments.VisaNS;

    public enum DecimalPointType { Zero = 0, One = 1, Two = 2, Three = 3 }
}
