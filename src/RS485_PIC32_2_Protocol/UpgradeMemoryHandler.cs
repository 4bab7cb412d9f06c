/*
 * Holds a 1 MiB image buffer that maps flash addresses to buffer indexes, tracks the filled index
 * range and byte count, and checks an embedded signature and checksum. Clear comes first, because
 * the constructor leaves the buffer zeroed and only Clear fills it with 0xFF and resets the backup
 * flag. FillMemory is then called once per image byte. After that the Verify methods run, and
 * GetMemory reads 128-byte blocks starting from MemIndexMin. ConvertMemoryIndexToAddress turns
 * each block index back into a flash address.
 */
using System;
using System.Text;

namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol
{
    internal class UpgradeMemoryHandler
    {
        private const int UPGRADE_MEMORY_BYTE_MAX = 1024 * 1024;
        /// <summary>
        /// Boot zone 2 is stored from index 0x80000, so it cannot overlap boot zone 1 at indexes 0
        /// to 0x5FFF.
        /// </summary>
        private const int BOOTCODE2_MEMORY_BYTE_OFFSET = 512 * 1024;

        private const int BOOTLOADER1_FLASH_MIN = 0x1D000000;
        private const int BOOTLOADER1_FLASH_MAX = 0x1D005FFF;

        private const int BOOTLOADER2_FLASH_MIN = 0x1FC00000;
        private const int BOOTLOADER2_FLASH_MAX = 0x1FC02FFF;

        private const int BOOTLOADER3_FLASH_MIN = 0x1FC03000;
        /// <summary>
        /// Minimum and maximum are equal, so boot zone 3 is a single address.
        /// </summary>
        private const int BOOTLOADER3_FLASH_MAX = 0x1FC03000;

        private const int APP_FLASH_MIN = 0x1D006000;
        /// <summary>
        /// App range is 0x3D000 bytes, mapped to indexes 0 to 0x3CFFF.
        /// </summary>
        private const int APP_FLASH_MAX = 0x1D042FFF;

        private const int BACKUP_FLASH_MIN = 0x1D043000;
        /// <summary>
        /// Backup follows app directly, so with the same base it maps to indexes 0x3D000 to
        /// 0x79FFF.
        /// </summary>
        private const int BACKUP_FLASH_MAX = 0x1D07FFFF;

        private const int UPGRADE_BLOCK_SIZE = 128;
        
        private ASCIIEncoding asciiEncoding;
        /// <summary>
        /// One byte per flash address; unfilled bytes read as 0xFF after Clear.
        /// </summary>
        private byte[] memoryArray;
        private byte[] signArray;
        /// <summary>
        /// Set once any backup address is filled, and decides where the app signature and checksum
        /// are read.
        /// </summary>
        private bool isUseAppBackupZone;
        
        /// <summary>
        /// Scratch index shared by FillMemory calls; it is only meaningful within one call.
        /// </summary>
        private int memIndex;

        public int MemIndexMin { get; internal set; }

        public int MemIndexMax { get; internal set; }

        public int TotalMemByte { get; internal set; }

        public int MemBlockSize { get; internal set; }

        public bool IsMemReady { get { return TotalMemByte > 0; } }

        public UpgradeMemoryHandler()
        {
            asciiEncoding = new ASCIIEncoding();
            MemIndexMin = int.MaxValue;
            MemIndexMax = int.MinValue;
            memoryArray = new byte[UPGRADE_MEMORY_BYTE_MAX];
            signArray = new byte[4];
            MemBlockSize = UPGRADE_BLOCK_SIZE;
        }

        public void Clear()
        {
            MemIndexMin = int.MaxValue;
            MemIndexMax = int.MinValue;
            TotalMemByte = 0;

            for (int i = 0; i < UPGRADE_MEMORY_BYTE_MAX; i++)
            {
                memoryArray[i] = 0xFF;
            }
            isUseAppBackupZone = false;
        }

        /// <summary>
        /// Stores one byte at its mapped index and returns true, or accepts a boot zone 2 or 3 byte
        /// in app mode without storing it. Any other address clears the whole buffer and returns
        /// false, so a single stray address discards everything filled so far.
        /// </summary>
        public bool FillMemory(int address, byte value, UpgradeImageType upgradeType)
        {
            try
            {
                if (upgradeType == UpgradeImageType.AppCode)
                {
                    /* App Code */
                    if (ValidAppCodeAddress(address))
                    {
                        memIndex = address - APP_FLASH_MIN;
                        memoryArray[memIndex] = value;
                        CalculateMemoryRange(upgradeType, memIndex);
                        return true;
                    }
                    /* App Backup */
                    if (ValidBackupAddress(address))
                    {
                        // Backup bytes use the app base too. For example, 0x1D043000 goes to index
                        // 0x3D000, right after the last app index.
                        memIndex = address - APP_FLASH_MIN;
                        memoryArray[memIndex] = value;
                        CalculateMemoryRange(upgradeType, memIndex);
                        isUseAppBackupZone = true;
                        return true;
                    }

                    /* Boot Code 2 or 3 */
                    if (ValidBootCodeAddress2(address) || ValidBootCodeAddress3(address))
                    {
                        return true;
                    }

                    /* Invalid */
                    Clear();
                }
                else if (upgradeType == UpgradeImageType.BootCode)
                {
                    /* Boot Code 1 */
                    if (ValidBootCodeAddress1(address))
                    {
                        memIndex = address - BOOTLOADER1_FLASH_MIN;
                        memoryArray[memIndex] = value;
                        CalculateMemoryRange(upgradeType, memIndex);
                        return true;
                    }

                    /* Boot Code 2 or 3 */
                    if (ValidBootCodeAddress2(address))
                    {
                        // Example: 0x1FC00010 maps to 0x10 plus 0x80000, giving index 0x80010.
                        memIndex = address - BOOTLOADER2_FLASH_MIN + BOOTCODE2_MEMORY_BYTE_OFFSET;
                        memoryArray[memIndex] = value;
                        CalculateMemoryRange(upgradeType, memIndex);
                        return true;
                    }

                    if (ValidBootCodeAddress3(address))
                    {
                        return true;
                    }

                    /* Invalid */
                    Clear();
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Widens the min and max index and counts each write. A repeated address is counted again,
        /// so TotalMemByte counts writes, not distinct bytes.
        /// </summary>
        private void CalculateMemoryRange(UpgradeImageType upgradeType, int memIndex)
        {
            if (memIndex <= MemIndexMin)
                MemIndexMin = memIndex;

            if (memIndex >= MemIndexMax)
                MemIndexMax = memIndex;

            TotalMemByte++;
        }

        /// <summary>
        /// Inverse of FillMemory's mapping: in boot mode, indexes below 0x80000 are zone 1 and the
        /// rest are zone 2, so 0x80010 gives 0x1FC00010. An unknown type returns -1.
        /// </summary>
        public int ConvertMemoryIndexToAddress(UpgradeImageType upgradeType, int indexMem)
        {
            if (upgradeType == UpgradeImageType.AppCode)
                return indexMem + APP_FLASH_MIN;

            if (upgradeType == UpgradeImageType.BootCode)
            {
                if(indexMem < BOOTCODE2_MEMORY_BYTE_OFFSET)
                    return indexMem + BOOTLOADER1_FLASH_MIN;
                else
                    return indexMem - BOOTCODE2_MEMORY_BYTE_OFFSET + + BOOTLOADER2_FLASH_MIN;
            }
            return -1;
        }

        /// <summary>
        /// Returns 1 for boot zone 2 addresses and 0 for every other address.
        /// </summary>
        public byte GetZoneIndex(int address)
        {
            if (ValidBootCodeAddress2(address))
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Copies 128 bytes from indexMem into blockArray, which must hold at least that many. A
        /// block that would run past the buffer end makes Array.Copy throw, and this also returns
        /// false.
        /// </summary>
        public bool GetMemory(int indexMem, ref byte[] blockArray)
        {
            try
            {
                if ((indexMem + UPGRADE_BLOCK_SIZE - 1) <= UPGRADE_MEMORY_BYTE_MAX)
                {
                    Array.Copy(memoryArray, indexMem, blockArray, 0, UPGRADE_BLOCK_SIZE);
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool VerifyAppCodeSign(DeviceType devType)
        {
            // 0x3CFF0 is flash 0x1D042FF0 and 0x79FF0 is 0x1D07FFF0, so the signature sits 16
            // bytes before the end of the app or backup zone.
            int signAddress = isUseAppBackupZone ? 0x79FF0 : 0x3CFF0; // index base 
            
            signArray[0] = memoryArray[signAddress];
            signArray[1] = memoryArray[signAddress + 1];
            signArray[2] = memoryArray[signAddress + 2];
            signArray[3] = memoryArray[signAddress + 3];

            // TrimEnd drops trailing whitespace before an exact comparison with the device type's
            // HexKey.
            string sign = asciiEncoding.GetString(signArray).TrimEnd();
            
            return string.Equals(sign, devType.HexKey);
        }

        public bool VerifyAppCodeCheckSum()
        {
            // The checksum is the last word of the zone in use: 0x3CFFC, or 0x79FFC when backup is
            // filled.
            int checkSumAddress = isUseAppBackupZone ? 0x79FFC : 0x3CFFC; // index base 

            UInt32 checkSumValue = BitConverter.ToUInt32(memoryArray, checkSumAddress);
            byte[] checkKey = new byte[4];
            UInt32 calculatedCheckSum = 0x00000000;
            // Sums every 32-bit word in BitConverter's byte order from index 0 up to the checksum
            // word, wrapping modulo 2^32. With backup in use, the sum spans both app and backup;
            // unfilled words add 0xFFFFFFFF each.
            for (int i = 0; i < checkSumAddress; i += 4)
            {
                Array.Copy(memoryArray, i, checkKey, 0, 4);
                calculatedCheckSum += BitConverter.ToUInt32(checkKey, 0);
            }
            return (checkSumValue == calculatedCheckSum) ? true : false;
        }

        public bool VerifyBootCodeSign(DeviceType devType)
        {
            // 0x5FF0 is flash 0x1D005FF0, 16 bytes before the end of boot zone 1.
            int signAddress = 0x5FF0; // index base 
            signArray[0] = memoryArray[signAddress];
            signArray[1] = memoryArray[signAddress + 1];
            signArray[2] = memoryArray[signAddress + 2];
            signArray[3] = memoryArray[signAddress + 3];

            string sign = asciiEncoding.GetString(signArray).TrimEnd();
            return string.Equals(sign, devType.HexKey);
        }

        public bool VerifyBootCodeCheckSum()
        {
            int checkSumAddress = 0x5FFC; // index base 
            UInt32 checkSumValue = BitConverter.ToUInt32(memoryArray, checkSumAddress);
            byte[] checkKey = new byte[4];
            UInt32 calculatedCheckSum = 0x00000000;
            // Covers only boot zone 1, indexes 0 to 0x5FFB; boot zone 2 data at 0x80000 is not
            // included.
            for (int i = 0; i < checkSumAddress; i += 4)
            {
                Array.Copy(memoryArray, i, checkKey, 0, 4);
                calculatedCheckSum += BitConverter.ToUInt32(checkKey, 0);
            }
            return (checkSumValue == calculatedCheckSum) ? true : false;
        }

        private bool ValidAppCodeAddress(int address)
        {
            return address >= APP_FLASH_MIN && address <= APP_FLASH_MAX;
        }

        private bool ValidBackupAddress(int address)
        {
            return address >= BACKUP_FLASH_MIN && address <= BACKUP_FLASH_MAX;
        }

        private bool ValidBootCodeAddress1(int address)
        {
            return address >= BOOTLOADER1_FLASH_MIN && address <= BOOTLOADER1_FLASH_MAX;
        }

        private bool ValidBootCodeAddress2(int address)
        {
            return address >= BOOTLOADER2_FLASH_MIN && address <= BOOTLOADER2_FLASH_MAX;
        }

        private bool ValidBootCodeAddress3(int address)
        {
            return address >= BOOTLOADER3_FLASH_MIN && address <= BOOTLOADER3_FLASH_MAX;
        }

    }
}
