namespace CANTools.Generate
{
    /// <summary>
    /// Byte order of a CAN signal, as the digit after '@' in a DBC signal line
    /// </summary>
    public enum CNDataByteOrder
    {
        Motorola = 0,
        Intel = 1
    }
}
