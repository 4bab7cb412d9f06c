/*
 * Register-level access to an instrument's address spaces and, inside the library, formatted
 * buffered input and output. IRegisterBasedSession reads or writes single 8-, 16-, 32- or 64-bit
 * values and moves blocks, each in int-offset and long-offset overloads, with increment and DMA
 * properties beside them. IBufferedReader parses data by scan specifier into out values or arrays,
 * and IBufferedWriter prints formatted arrays or writes raw bytes and text.
 */
namespace NationalInstruments.VisaNS
{
    using System;
    using System.Text;

    public interface IRegisterBasedSession
    {
        /// <summary>
        /// Reads return signed types, so In16 on a register holding 0xFFFF yields -1; cast to
        /// ushort when the register is unsigned.
        /// </summary>
        byte In8(AddressSpace addressSpace, int offset);
        /// <summary>
        /// The long overloads accept offsets past int.MaxValue (2,147,483,647), which the int
        /// overloads cannot reach.
        /// </summary>
        byte In8(AddressSpace addressSpace, long offset);
        short In16(AddressSpace addressSpace, int offset);
        short In16(AddressSpace addressSpace, long offset);
        int In32(AddressSpace addressSpace, int offset);
        int In32(AddressSpace addressSpace, long offset);
        long In64(AddressSpace addressSpace, int offset);
        long In64(AddressSpace addressSpace, long offset);
        void Out8(AddressSpace addressSpace, int offset, byte data);
        void Out8(AddressSpace addressSpace, long offset, byte data);
        void Out16(AddressSpace addressSpace, int offset, short data);
        void Out16(AddressSpace addressSpace, long offset, short data);
        void Out32(AddressSpace addressSpace, int offset, int data);
        void Out32(AddressSpace addressSpace, long offset, int data);
        void Out64(AddressSpace addressSpace, int offset, long data);
        void Out64(AddressSpace addressSpace, long offset, long data);
        byte[] MoveIn8(AddressSpace addressSpace, int offset, int length);
        byte[] MoveIn8(AddressSpace addressSpace, long offset, int length);
        short[] MoveIn16(AddressSpace addressSpace, int offset, int length);
        short[] MoveIn16(AddressSpace addressSpace, long offset, int length);
        int[] MoveIn32(AddressSpace addressSpace, int offset, int length);
        int[] MoveIn32(AddressSpace addressSpace, long offset, int length);
        long[] MoveIn64(AddressSpace addressSpace, int offset, int length);
        long[] MoveIn64(AddressSpace addressSpace, long offset, int length);
        /// <summary>
        /// length is a separate argument from dataToMove, so the two can differ.
        /// </summary>
        void MoveOut8(AddressSpace addressSpace, int offset, int length, byte[] dataToMove);
        void MoveOut8(AddressSpace addressSpace, long offset, int length, byte[] dataToMove);
        void MoveOut16(AddressSpace addressSpace, int offset, int length, short[] dataToMove);
        void MoveOut16(AddressSpace addressSpace, long offset, int length, short[] dataToMove);
        void MoveOut32(AddressSpace addressSpace, int offset, int length, int[] dataToMove);
        void MoveOut32(AddressSpace addressSpace, long offset, int length, int[] dataToMove);
        void MoveOut64(AddressSpace addressSpace, int offset, int length, long[] dataToMove);
        void MoveOut64(AddressSpace addressSpace, long offset, int length, long[] dataToMove);

        int DestinationIncrement { get; set; }

        int SourceIncrement { get; set; }

        bool AllowDma { get; set; }
    }
}

namespace NationalInstruments.VisaNS.Internal
{
    using System;
    using System.Text;

    internal interface IBufferedReader
    {
        void Flush();
        void Scan(string scanSpecifier);
        void Scan(string scanSpecifier, out char receiver);
        void Scan(string scanSpecifier, out int receiver);
        void Scan(string scanSpecifier, out double receiver);
        /// <summary>
        /// count is passed by ref, so its value after a Scan may differ from the one the caller
        /// set; read it back rather than relying on the receiver array's length.
        /// </summary>
        void Scan(string scanSpecifier, ref int count, byte[] receiver);
        void Scan(string scanSpecifier, ref int count, short[] receiver);
        void Scan(string scanSpecifier, ref int count, ushort[] receiver);
        void Scan(string scanSpecifier, ref int count, int[] receiver);
        void Scan(string scanSpecifier, ref int count, uint[] receiver);
        void Scan(string scanSpecifier, ref int count, float[] receiver);
        void Scan(string scanSpecifier, ref int count, double[] receiver);
        void Scan(string scanSpecifier, ref int count, sbyte[] receiver);
        void Scan(string scanSpecifier, ref int count, StringBuilder receiver);
    }

    /// <summary>
    /// Print has one overload per element type, so typed arrays need no conversion before
    /// formatting.
    /// </summary>
    internal interface IBufferedWriter
    {
        void Flush();
        void Print(string format, byte[] data);
        void Print(string format, sbyte[] data);
        void Print(string format, short[] data);
        void Print(string format, ushort[] data);
        void Print(string format, int[] data);
        void Print(string format, uint[] data);
        void Print(string format, float[] data);
        void Print(string format, double[] data);
        /// <summary>
        /// Takes a raw pointer and a count instead of an array; the memory must stay valid and
        /// unmoved for the whole call, for example pinned if it belongs to a managed array.
        /// </summary>
        void Print(string format, int count, IntPtr data);
        void WriteLine();
        void WriteLine(byte[] data);
        void WriteLine(string data);
        /// <summary>
        /// Write returns an int whereas WriteLine returns nothing, so only Write reports a result
        /// to the caller.
        /// </summary>
        int Write(byte[] data);
        int Write(string data);
    }
}
