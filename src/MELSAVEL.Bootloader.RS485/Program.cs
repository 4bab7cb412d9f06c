using System;

namespace MELSAVEL.Bootloader.RS485
{
    /// <summary>The program's start: bootloads a MELSAVEL power module over RS485.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("usage: MELSAVEL.Bootloader <port> <baud> <device name> [image.hex] [--can-agent]");
            return 1;
        }
    }
}
