using System;

namespace MELSAVEL.Bootloader.RS485.DSP.Procedure
{
    /// <summary>
    /// One block of the image to write, at a (word) address of the DSP flash.
    /// </summary>
    public class MemoryBlockContent
    {
        public long Address { get; set; }
        public byte[] DataArray { get; private set; }

        public MemoryBlockContent(int length)
        {
            DataArray = new byte[length];
        }

        /// <summary>
        /// The data of a DataLoading request: address (4 bytes, low byte first), then the block.
        /// </summary>
        public byte[] Merge()
        {
            byte[] mergedArray = new byte[4 + DataArray.Length];
            mergedArray[0] = (byte)(Address);
            mergedArray[1] = (byte)(Address >> 8);
            mergedArray[2] = (byte)(Address >> 16);
            mergedArray[3] = (byte)(Address >> 24);
            Array.Copy(DataArray, 0, mergedArray, 4, DataArray.Length);

            return mergedArray;
        }
    }
}
