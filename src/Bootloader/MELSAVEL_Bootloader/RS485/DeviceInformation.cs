/*
 * Defines a fixed registry of the devices the bootloader can address over RS-485: an SBOX, four
 * CSUs, a VCU, thirty-two PSU modules, eight PFC units, and broadcast entries for CSU, PSU and
 * PFC. Each entry is a static instance built from an index, a type, a packed 16-bit ID and a
 * display name. The constructor splits that ID into RS-485 and CAN bus bytes and derives a DSP ID
 * for PSU and PFC entries. The List iterator yields every entry in index order 0 to 48, and the
 * type filters and Parse lookups all scan it linearly. Adding a device therefore means adding a
 * field plus a yield line in both List and ListDeviceName.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELSAVEL.Bootloader.RS485
{
    /// <summary>
    /// <para>Bank numbering:</para>
    /// <para>  "1" for PSU BankA (CSU-1)</para>
    /// <para>  "2" for PSU BankB (CSU-2)</para>
    /// <para>  "3" for PSU BankC (CSU-3)</para>
    /// <para>  "4" for PSU BankD (CSU-4)</para>
    /// <para>- Module Numbering:</para>
    /// <para> Bank A:  C1P1 (PSU 0), C1P2 (PSU 1), C1P3 (PSU 2), C1P4 (PSU 3), C1P5 (PSU 4), C1P6 (PSU 5), C1P7 (PSU 6), C1P8 (PSU 7)</para>
    /// <para> Bank B:  C2P1 (PSU 8), C2P2 (PSU 9), C2P3 (PSU A), C2P4 (PSU B), C2P5 (PSU C), C2P6 (PSU D), C2P7 (PSU E), C2P8 (PSU F)</para>
    /// <para> PFC-Broadcast ID = 254</para>
    /// </summary>
    public class DeviceInformation
    {
        #region ========== String Resources ==========

        /// <summary>
        /// The packed ID holds the RS-485 address in the high byte and the CAN bus ID in the low
        /// byte. Every entry here repeats the same byte in both halves, so 0x5656 sets both RS485ID
        /// and CanBusID to 0x56.
        /// </summary>
        public static DeviceInformation SBOX = new DeviceInformation(0, DeviceType.PIC_SBox, (0x56 << 8) + 0x56, "SBOX");

        public static DeviceInformation CSU1 = new DeviceInformation(1, DeviceType.PIC_CSU, (0x20 << 8) + 0x20, "CSU-1 (CSU-A)");
        public static DeviceInformation CSU2 = new DeviceInformation(2, DeviceType.PIC_CSU, (0x21 << 8) + 0x21, "CSU-2 (CSU-B)");
        public static DeviceInformation CSU3 = new DeviceInformation(3, DeviceType.PIC_CSU, (0x22 << 8) + 0x22, "CSU-3 (CSU-C)");
        public static DeviceInformation CSU4 = new DeviceInformation(4, DeviceType.PIC_CSU, (0x23 << 8) + 0x23, "CSU-4 (CSU-D)");
        /// <summary>
        /// As a PIC_CSU entry, this broadcast is returned by GetList(DeviceType.PIC_CSU) alongside
        /// CSU1 to CSU4, so callers iterating that result will include it.
        /// </summary>
        public static DeviceInformation CSU_Broadcast = new DeviceInformation(5, DeviceType.PIC_CSU, (0x2F << 8) + 0x2F, "CSU-Broadcast");

        public static DeviceInformation VCU = new DeviceInformation(6, DeviceType.PIC_VCU, (0x50 << 8) + 0x50, "VCU");

        /// <summary>
        /// Bank 1 PSUs use 0xE0 to 0xE7 and bank 2 continues at 0xE8, so the low nibble matches the
        /// hex PSU number in the name. CorrespondDspID is the address minus 16, which gives 0xD0
        /// for C1P1.
        /// </summary>
        public static DeviceInformation C1P1 = new DeviceInformation(7, DeviceType.PIC_PSU, (0xE0 << 8) + 0xE0, "C1-P1 (PSU 0)");
        public static DeviceInformation C1P2 = new DeviceInformation(8, DeviceType.PIC_PSU, (0xE1 << 8) + 0xE1, "C1-P2 (PSU 1)");
        public static DeviceInformation C1P3 = new DeviceInformation(9, DeviceType.PIC_PSU, (0xE2 << 8) + 0xE2, "C1-P3 (PSU 2)");
        public static DeviceInformation C1P4 = new DeviceInformation(10, DeviceType.PIC_PSU, (0xE3 << 8) + 0xE3, "C1-P4 (PSU 3)");
        public static DeviceInformation C1P5 = new DeviceInformation(11, DeviceType.PIC_PSU, (0xE4 << 8) + 0xE4, "C1-P5 (PSU 4)");
        public static DeviceInformation C1P6 = new DeviceInformation(12, DeviceType.PIC_PSU, (0xE5 << 8) + 0xE5, "C1-P6 (PSU 5)");
        public static DeviceInformation C1P7 = new DeviceInformation(13, DeviceType.PIC_PSU, (0xE6 << 8) + 0xE6, "C1-P7 (PSU 6)");
        public static DeviceInformation C1P8 = new DeviceInformation(14, DeviceType.PIC_PSU, (0xE7 << 8) + 0xE7, "C1-P8 (PSU 7)");

        public static DeviceInformation C2P1 = new DeviceInformation(15, DeviceType.PIC_PSU, (0xE8 << 8) + 0xE8, "C2-P1 (PSU 8)");
        public static DeviceInformation C2P2 = new DeviceInformation(16, DeviceType.PIC_PSU, (0xE9 << 8) + 0xE9, "C2-P2 (PSU 9)");
        public static DeviceInformation C2P3 = new DeviceInformation(17, DeviceType.PIC_PSU, (0xEA << 8) + 0xEA, "C2-P3 (PSU A)");
        public static DeviceInformation C2P4 = new DeviceInformation(18, DeviceType.PIC_PSU, (0xEB << 8) + 0xEB, "C2-P4 (PSU B)");
        public static DeviceInformation C2P5 = new DeviceInformation(19, DeviceType.PIC_PSU, (0xEC << 8) + 0xEC, "C2-P5 (PSU C)");
        public static DeviceInformation C2P6 = new DeviceInformation(20, DeviceType.PIC_PSU, (0xED << 8) + 0xED, "C2-P6 (PSU D)");
        public static DeviceInformation C2P7 = new DeviceInformation(21, DeviceType.PIC_PSU, (0xEE << 8) + 0xEE, "C2-P7 (PSU E)");
        public static DeviceInformation C2P8 = new DeviceInformation(22, DeviceType.PIC_PSU, (0xEF << 8) + 0xEF, "C2-P8 (PSU F)");

        /// <summary>
        /// Banks 3 and 4 use the 0xC0 to 0xCF range, below banks 1 and 2, so their derived DSP IDs
        /// fall in 0xB0 to 0xBF.
        /// </summary>
        public static DeviceInformation C3P1 = new DeviceInformation(23, DeviceType.PIC_PSU, (0xC0 << 8) + 0xC0, "C3-P1");
        public static DeviceInformation C3P2 = new DeviceInformation(24, DeviceType.PIC_PSU, (0xC1 << 8) + 0xC1, "C3-P2");
        public static DeviceInformation C3P3 = new DeviceInformation(25, DeviceType.PIC_PSU, (0xC2 << 8) + 0xC2, "C3-P3");
        public static DeviceInformation C3P4 = new DeviceInformation(26, DeviceType.PIC_PSU, (0xC3 << 8) + 0xC3, "C3-P4");
        public static DeviceInformation C3P5 = new DeviceInformation(27, DeviceType.PIC_PSU, (0xC4 << 8) + 0xC4, "C3-P5");
        public static DeviceInformation C3P6 = new DeviceInformation(28, DeviceType.PIC_PSU, (0xC5 << 8) + 0xC5, "C3-P6");
        public static DeviceInformation C3P7 = new DeviceInformation(29, DeviceType.PIC_PSU, (0xC6 << 8) + 0xC6, "C3-P7");
        public static DeviceInformation C3P8 = new DeviceInformation(30, DeviceType.PIC_PSU, (0xC7 << 8) + 0xC7, "C3-P8");

        public static DeviceInformation C4P1 = new DeviceInformation(31, DeviceType.PIC_PSU, (0xC8 << 8) + 0xC8, "C4-P1");
        public static DeviceInformation C4P2 = new DeviceInformation(32, DeviceType.PIC_PSU, (0xC9 << 8) + 0xC9, "C4-P2");
        public static DeviceInformation C4P3 = new DeviceInformation(33, DeviceType.PIC_PSU, (0xCA << 8) + 0xCA, "C4-P3");
        public static DeviceInformation C4P4 = new DeviceInformation(34, DeviceType.PIC_PSU, (0xCB << 8) + 0xCB, "C4-P4");
        public static DeviceInformation C4P5 = new DeviceInformation(35, DeviceType.PIC_PSU, (0xCC << 8) + 0xCC, "C4-P5");
        public static DeviceInformation C4P6 = new DeviceInformation(36, DeviceType.PIC_PSU, (0xCD << 8) + 0xCD, "C4-P6");
        public static DeviceInformation C4P7 = new DeviceInformation(37, DeviceType.PIC_PSU, (0xCE << 8) + 0xCE, "C4-P7");
        public static DeviceInformation C4P8 = new DeviceInformation(38, DeviceType.PIC_PSU, (0xCF << 8) + 0xCF, "C4-P8");

        /// <summary>
        /// PSU_Broadcast and PFC_Broadcast share 0xFEFE. The constructor maps that exact value to
        /// DSP ID 0xFD instead of subtracting 16.
        /// </summary>
        public static DeviceInformation PSU_Broadcast = new DeviceInformation(39, DeviceType.PIC_PSU, (0xFE << 8) + 0xFE, "PSU-Broadcast");

        /// <summary>
        /// PFC units take 0xA0 to 0xA7, so their derived DSP IDs are 0x90 to 0x97.
        /// </summary>
        public static DeviceInformation PFC1 = new DeviceInformation(40, DeviceType.PIC_PFC, (0xA0 << 8) + 0xA0, "PFC-1");
        public static DeviceInformation PFC2 = new DeviceInformation(41, DeviceType.PIC_PFC, (0xA1 << 8) + 0xA1, "PFC-2");
        public static DeviceInformation PFC3 = new DeviceInformation(42, DeviceType.PIC_PFC, (0xA2 << 8) + 0xA2, "PFC-3");
        public static DeviceInformation PFC4 = new DeviceInformation(43, DeviceType.PIC_PFC, (0xA3 << 8) + 0xA3, "PFC-4");
        public static DeviceInformation PFC5 = new DeviceInformation(44, DeviceType.PIC_PFC, (0xA4 << 8) + 0xA4, "PFC-5");
        public static DeviceInformation PFC6 = new DeviceInformation(45, DeviceType.PIC_PFC, (0xA5 << 8) + 0xA5, "PFC-6");
        public static DeviceInformation PFC7 = new DeviceInformation(46, DeviceType.PIC_PFC, (0xA6 << 8) + 0xA6, "PFC-7");
        public static DeviceInformation PFC8 = new DeviceInformation(47, DeviceType.PIC_PFC, (0xA7 << 8) + 0xA7, "PFC-8");

        /// <summary>
        /// ParseBy485ID returns the first match in List, so a lookup of 0xFE yields PSU_Broadcast
        /// and never this entry. ParseByIndex(48) or ParseByName reaches it.
        /// </summary>
        public static DeviceInformation PFC_Broadcast = new DeviceInformation(48, DeviceType.PIC_PFC, (0xFE << 8) + 0xFE, "PFC-Broadcast");

        #endregion

        /// <summary>
        /// This iterator runs afresh on each enumeration and yields the static fields in Index
        /// order. That order decides which entry the Parse methods return when keys repeat, and the
        /// order of GetList results.
        /// </summary>
        public static IEnumerable<DeviceInformation> List
        {
            get
            {
                yield return SBOX;

                yield return CSU1;
                yield return CSU2;
                yield return CSU3;
                yield return CSU4;
                yield return CSU_Broadcast;

                yield return VCU;

                yield return C1P1;
                yield return C1P2;
                yield return C1P3;
                yield return C1P4;
                yield return C1P5;
                yield return C1P6;
                yield return C1P7;
                yield return C1P8;

                yield return C2P1;
                yield return C2P2;
                yield return C2P3;
                yield return C2P4;
                yield return C2P5;
                yield return C2P6;
                yield return C2P7;
                yield return C2P8;

                yield return C3P1;
                yield return C3P2;
                yield return C3P3;
                yield return C3P4;
                yield return C3P5;
                yield return C3P6;
                yield return C3P7;
                yield return C3P8;

                yield return C4P1;
                yield return C4P2;
                yield return C4P3;
                yield return C4P4;
                yield return C4P5;
                yield return C4P6;
                yield return C4P7;
                yield return C4P8;

                yield return PSU_Broadcast;

                yield return PFC1;
                yield return PFC2;
                yield return PFC3;
                yield return PFC4;
                yield return PFC5;
                yield return PFC6;
                yield return PFC7;
                yield return PFC8;

                yield return PFC_Broadcast;
            }
        }
        /// <summary>
        /// This yields the same sequence as List but is written out separately. A device added to
        /// one must be added here too, or the two will differ in length and order.
        /// </summary>
        public static IEnumerable<String> ListDeviceName
        {
            get
            {
                yield return SBOX.Name;

                yield return CSU1.Name;
                yield return CSU2.Name;
                yield return CSU3.Name;
                yield return CSU4.Name;
                yield return CSU_Broadcast.Name;

                yield return VCU.Name;

                yield return C1P1.Name;
                yield return C1P2.Name;
                yield return C1P3.Name;
                yield return C1P4.Name;
                yield return C1P5.Name;
                yield return C1P6.Name;
                yield return C1P7.Name;
                yield return C1P8.Name;

                yield return C2P1.Name;
                yield return C2P2.Name;
                yield return C2P3.Name;
                yield return C2P4.Name;
                yield return C2P5.Name;
                yield return C2P6.Name;
                yield return C2P7.Name;
                yield return C2P8.Name;

                yield return C3P1.Name;
                yield return C3P2.Name;
                yield return C3P3.Name;
                yield return C3P4.Name;
                yield return C3P5.Name;
                yield return C3P6.Name;
                yield return C3P7.Name;
                yield return C3P8.Name;

                yield return C4P1.Name;
                yield return C4P2.Name;
                yield return C4P3.Name;
                yield return C4P4.Name;
                yield return C4P5.Name;
                yield return C4P6.Name;
                yield return C4P7.Name;
                yield return C4P8.Name;

                yield return PSU_Broadcast.Name;

                yield return PFC1.Name;
                yield return PFC2.Name;
                yield return PFC3.Name;
                yield return PFC4.Name;
                yield return PFC5.Name;
                yield return PFC6.Name;
                yield return PFC7.Name;
                yield return PFC8.Name;

                yield return PFC_Broadcast.Name;
            }
        }

        /// <summary>
        /// Returns a new array holding every entry of the given type, in List order. A type that no
        /// field uses gives an empty array rather than null.
        /// </summary>
        public static DeviceInformation[] GetList(DeviceType deviceType)
        {
            // Every field is declared with a PIC type, so DSP PSU and PFC requests are answered
            // with the PIC entries. The DSP address of each entry is then read from
            // CorrespondDspID.
            if (deviceType.Equals(DeviceType.DSP_PSU)) { deviceType = DeviceType.PIC_PSU; }
            else if (deviceType.Equals(DeviceType.DSP_PFC)) { deviceType = DeviceType.PIC_PFC; }

            List<DeviceInformation> deviceList = new List<DeviceInformation>();

            foreach (DeviceInformation d in DeviceInformation.List)
                if (d.Type == deviceType) { deviceList.Add(d); }

            return deviceList.ToArray();
        }
        /// <summary>
        /// Applies the same DSP-to-PIC mapping and filter as GetList but collects names, so for the
        /// same type the two results line up element by element.
        /// </summary>
        public static string[] GetNameList(DeviceType deviceType)
        {
            if (deviceType.Equals(DeviceType.DSP_PSU)) { deviceType = DeviceType.PIC_PSU; }
            else if (deviceType.Equals(DeviceType.DSP_PFC)) { deviceType = DeviceType.PIC_PFC; }

            List<string> deviceList = new List<string>();

            foreach (DeviceInformation d in DeviceInformation.List)
                if (d.Type == deviceType) { deviceList.Add(d.Name); }

            return deviceList.ToArray();
        }

        /// <summary>
        /// Scans List comparing only the RS-485 byte and returns null when nothing matches, so
        /// callers must check the result. When addresses repeat, the entry earlier in List is
        /// returned.
        /// </summary>
        public static DeviceInformation ParseBy485ID(byte rs485ID)
        {
            foreach (DeviceInformation info in List)
                if (info.RS485ID == rs485ID) { return info; }

            return null;
        }
        /// <summary>
        /// Index values run from 0 to 48 with no gaps, so any value outside that range returns
        /// null.
        /// </summary>
        public static DeviceInformation ParseByIndex(int index)
        {
            foreach (DeviceInformation info in List)
                if (info.Index == index) { return info; }

            return null;
        }
        /// <summary>
        /// Matches the full display name with case-sensitive ordinal equality, so "CSU-1 (CSU-A)"
        /// matches but "CSU-1" does not. A null or unknown name returns null.
        /// </summary>
        public static DeviceInformation ParseByName(string name)
        {
            foreach (DeviceInformation info in List)
                if (info.Name == name) { return info; }

            return null;
        }

        /// <summary>
        /// Position in List; it is unique across all entries and is the key ParseByIndex searches.
        /// </summary>
        public int Index { get; private set; }
        public byte CanBusID { get; private set; }
        /// <summary>
        /// Nonzero only for PIC_PSU and PIC_PFC entries; every other type gets 0x00.
        /// </summary>
        public byte CorrespondDspID { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// Upper byte of the packed ID; the key ParseBy485ID compares against.
        /// </summary>
        public byte RS485ID { get; private set; }
        public DeviceType Type { get; private set; }

        /// <summary>
        /// deviceID is a 16-bit value: bits 8 to 15 become RS485ID and bits 0 to 7 become CanBusID.
        /// The byte casts discard any bits above 15.
        /// </summary>
        public DeviceInformation(int index, DeviceType deviceType, int deviceID, string name)
        {
            Index = index;
            Type = deviceType;

            CanBusID = (byte)(deviceID & 0xFF);
            Name = name;
            RS485ID = (byte)(deviceID >> 8);

            if (deviceType == DeviceType.PIC_PSU || deviceType == DeviceType.PIC_PFC)
            {
                // For example, C2P4 has deviceID 0xEBEB, so its high byte 0xEB minus 16 gives
                // 0xDB, while 0xFEFE yields 0xFD. The subtraction is done in int before the cast,
                // so the result is taken modulo 256. No listed PSU or PFC has a high byte below
                // 16.
                CorrespondDspID = (deviceID != 0xFEFE) ? (byte)((deviceID >> 8) - 16) : (byte)(0xFD); // for PSU & PFC only
            }
            else { CorrespondDspID = 0x00; }
        }
    }
}
