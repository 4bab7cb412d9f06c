namespace MELSAVEL.Bootloader.RS485
{
    /// <summary>
    /// Product type of a device on the RS485 bus.
    /// <para>HexKey: the signature a PIC32 image carries for the type; its first 3 characters begin the file name of an image for it.</para>
    /// </summary>
    public class DeviceType
    {
        public static readonly DeviceType PIC_SBox = new DeviceType("SBOX");
        public static readonly DeviceType PIC_CSU = new DeviceType("CSU");
        public static readonly DeviceType PIC_VCU = new DeviceType("VCU");
        public static readonly DeviceType PIC_PSU = new DeviceType("PSU");
        public static readonly DeviceType PIC_PFC = new DeviceType("PFC");
        public static readonly DeviceType DSP_PSU = new DeviceType("DPSU");
        public static readonly DeviceType DSP_PFC = new DeviceType("DPFC");

        public string HexKey { get; private set; }

        private DeviceType(string hexKey)
        {
            HexKey = hexKey;
        }
    }
}
