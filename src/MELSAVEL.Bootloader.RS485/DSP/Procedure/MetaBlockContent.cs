namespace MELSAVEL.Bootloader.RS485.DSP.Procedure
{
    /// <summary>
    /// The meta block a DSP image carries behind its start pattern: versions and the address range of the image.
    /// </summary>
    public class MetaBlockContent
    {
        public string MetaBlockVersion { get; set; }
        public string SoftwareVersion { get; set; }
        public string StartAddressText { get; set; }
        public string StopAddressText { get; set; }
        public long StartAddress { get; set; }
    }
}
