// Stand-in launcher: starts the bootloader program on a device stand-in instead of a real RS485 port.
namespace MELSAVEL.Bootloader.RS485.StandIn
{
    public static class Launcher
    {
        public static int Main(string[] args)
        {
            return Program.Main(args);
        }
    }
}
