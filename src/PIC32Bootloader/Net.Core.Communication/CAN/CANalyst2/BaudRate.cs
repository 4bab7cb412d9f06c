/*
 * Holds a fixed catalogue of CAN baud rates, each pairing an index, an enum symbol, two BTR bytes
 * and display text. List and TextList yield the seventeen static entries in one shared order, and
 * both Parse overloads find an entry by a linear scan of List. List reads the assignable static
 * fields each time it is enumerated, so replacing a field changes what List, TextList and Parse
 * return.
 */
using System;
using System.Collections.Generic;

using NationalInstruments.DataInfrastructure.Descriptors;

namespace Net.Core.Communication.CAN.CANalyst2
{
    #region Standband

    /// <summary>
    /// Baud rate define class
    /// </summary>
    public class BaudRate
    {
        #region Construct

        /// <summary>
        /// Construct a new instance of the BaudRate class.
        /// </summary>
        /// <param name="index">Baud rate index defined in combobox List.</param>
        /// <param name="type">Symbolic name of the baud rate.</param>
        /// <param name="btr0">BTR0 byte</param>
        /// <param name="btr1">BTR1 byte</param>
        /// <param name="text">Name of the baud rate.</param>
        public BaudRate(
            Int32 index,
            BaudRateType type,
            Byte btr0,
            Byte btr1,
            String text)
        {
            // Values are stored unchecked. Nothing ties index to the entry's position in List, so
            // a new entry needs the next free index set by hand to keep Parse(Int32) and TextList
            // positions in step.
            this.Index = index;
            this.Type = type;
            this.BTR0 = btr0;
            this.BTR1 = btr1;
            this.Text = text;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the Index of the BaudRate.
        /// </summary>
        public Int32 Index { get; set; }

        /// <summary>
        /// Gets or sets the Type of the BaudRate.
        /// </summary>
        public BaudRateType Type { get; set; }

        /// <summary>
        /// Gets the value of the BTR0 byte of the BaudRate.
        /// </summary>
        public Byte BTR0 { get; set; }

        /// <summary>
        /// Gets the value of the BTR1 byte of the BaudRate.
        /// </summary>
        public Byte BTR1 { get; set; }

        /// <summary>
        /// Get or set the printable BaudRate text.
        /// </summary>
        public String Text { get; set; }
        #endregion

        #region Enumeration

        /// <summary>
        /// This is an iterator, so each enumeration reads the static fields afresh, in Index order
        /// 0 to 16. The three fractional rates come last, so the order is not by speed.
        /// </summary>
        public static IEnumerable<BaudRate> List
        {
            get
            {
                yield return BaudRate._10K;
                yield return BaudRate._20K;
                yield return BaudRate._40K;
                yield return BaudRate._50K;
                yield return BaudRate._80K;
                yield return BaudRate._100K;
                yield return BaudRate._125K;
                yield return BaudRate._200K;
                yield return BaudRate._250K;
                yield return BaudRate._400K;
                yield return BaudRate._500K;
                yield return BaudRate._666K;
                yield return BaudRate._800K;
                yield return BaudRate._1000K;
                yield return BaudRate._33P33K;
                yield return BaudRate._66P66K;
                yield return BaudRate._83P33K;
            }
        }

        /// <summary>
        /// Texts come in the same order as List, so the n-th text belongs to the entry whose Index
        /// is n. An entry added to List must be added here at the same position.
        /// </summary>
        public static IEnumerable<String> TextList
        {
            get 
            {
                yield return BaudRate._10K.Text;
                yield return BaudRate._20K.Text;
                yield return BaudRate._40K.Text;
                yield return BaudRate._50K.Text;
                yield return BaudRate._80K.Text;
                yield return BaudRate._100K.Text;
                yield return BaudRate._125K.Text;
                yield return BaudRate._200K.Text;
                yield return BaudRate._250K.Text;
                yield return BaudRate._400K.Text;
                yield return BaudRate._500K.Text;
                yield return BaudRate._666K.Text;
                yield return BaudRate._800K.Text;
                yield return BaudRate._1000K.Text;
                yield return BaudRate._33P33K.Text;
                yield return BaudRate._66P66K.Text;
                yield return BaudRate._83P33K.Text;                
            }
        }

        /// <summary>
        /// Static fields are initialized in textual order before the class is first used. List
        /// reads them only when enumerated, so all seventeen are set by then. The BTR0 and BTR1
        /// pairs are passed through exactly as written.
        /// </summary>
        public static BaudRate _10K = new BaudRate(0, BaudRateType._10K, 0x9F, 0xFF, "10Kbps");
        public static BaudRate _20K = new BaudRate(1, BaudRateType._20K, 0x18, 0x1C, "20Kbps");
        public static BaudRate _40K = new BaudRate(2, BaudRateType._40K, 0x87, 0xFF, "40Kbps");
        public static BaudRate _50K = new BaudRate(3, BaudRateType._50K, 0x09, 0x1C, "50Kbps");
        public static BaudRate _80K = new BaudRate(4, BaudRateType._80K, 0x83, 0xFF, "80Kbps");
        public static BaudRate _100K = new BaudRate(5, BaudRateType._100K, 0x04, 0x1C, "100Kbps");
        public static BaudRate _125K = new BaudRate(6, BaudRateType._125K, 0x03, 0x1C, "125Kbps");
        public static BaudRate _200K = new BaudRate(7, BaudRateType._200K, 0x81, 0xFA, "200Kbps");
        public static BaudRate _250K = new BaudRate(8, BaudRateType._250K, 0x01, 0x1C, "250Kbps");
        public static BaudRate _400K = new BaudRate(9, BaudRateType._400K, 0x80, 0xFA, "400Kbps");
        public static BaudRate _500K = new BaudRate(10, BaudRateType._500K, 0x00, 0x1C, "500Kbps");
        public static BaudRate _666K = new BaudRate(11, BaudRateType._666K, 0x80, 0xB6, "666Kbps");
        public static BaudRate _800K = new BaudRate(12, BaudRateType._800K, 0x00, 0x16, "800Kbps");
        public static BaudRate _1000K = new BaudRate(13, BaudRateType._1000K, 0x00, 0x14, "1000Kbps");
        public static BaudRate _33P33K = new BaudRate(14, BaudRateType._33P33K, 0x09, 0x6F, "33.33Kbps");        
        public static BaudRate _66P66K = new BaudRate(15, BaudRateType._66P66K, 0x04, 0x6F, "66.66Kbps");
        public static BaudRate _83P33K = new BaudRate(16, BaudRateType._83P33K, 0x03, 0x6F, "83.33Kbps");        
        #endregion

        #region Method

        /// <summary>
        /// Returns the first entry in List whose Type matches. An enum value with no entry gives
        /// null, so callers must check the result. For example, Parse(BaudRateType._125K) returns
        /// _125K after seven comparisons.
        /// </summary>
        public static BaudRate Parse(BaudRateType type)
        {
            foreach (BaudRate item in List)
            {
                if (item.Type == type)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan, keyed on Index. Parse(6) returns _125K, while any value outside 0 to 16, such
        /// as -1 or 17, gives null. If two entries ever shared an index, the one earlier in List
        /// would win.
        /// </summary>
        public static BaudRate Parse(Int32 index)
        {
            foreach (BaudRate item in List)
            {
                if(item.Index == index)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion
    }
    #endregion
}
