namespace CANTools.Generate
{
    /// <summary>
    /// Value type of a CAN signal, as the '+' or '-' after the byte order in a DBC signal line
    /// </summary>
    public enum DBCSignalType
    {
        Unsigned = 0,
        Signed = 1
    }
}
