/*
 * Runs five separate demos in a row, each calling one library and printing what it returns. The
 * socket and instrument demos each listen on an OS-chosen loopback port and talk to it from the
 * same process. The DBC demo reads a file beside the executable, and the waveform and unit demos
 * work in memory. An exception in one demo ends Main before the later ones run.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CANTools.DBC;
using Net.Core.Communication.Scoket;
using NationalInstruments;
using NationalInstruments.DataInfrastructure;
using NationalInstruments.VisaNS;

// An example caller of the libraries in src/: each part calls one library and prints what came back.
static class Program
{
    static void Main()
    {
        SocketExchange();
        Dbc();
        Waveform();
        VisaQuery();
        Units();
    }

    /// <summary>
    /// Binding to port 0 lets the OS choose an unused port. The listener stops at once so the
    /// caller can bind that number itself.
    /// </summary>
    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // Net.Core: a SocketServer and a SocketClient on 127.0.0.1 exchange a line each way.
    static void SocketExchange()
    {
        int port = FreePort();
        SocketServer server = new SocketServer("example");
        // The sender is cast to SocketAgent to print its AgentID, so this handler expects an agent
        // as sender; trailing zero bytes are trimmed before printing.
        server.DataReceived += (s, d) => Console.WriteLine("Socket: server got \"{0}\" from agent {1}", Encoding.ASCII.GetString(d).TrimEnd('\0'), ((SocketAgent)s).AgentID);
        server.Listen(new SocketServerEntry("127.0.0.1", port));

        SocketClient client = new SocketClient();
        // Stays null until the client's DataReceived handler sets it, which is what the wait below
        // polls.
        string reply = null;
        client.DataReceived += (s, d) => reply = Encoding.ASCII.GetString(d).TrimEnd('\0');
        client.Set(new SocketServerEntry("127.0.0.1", port));
        Console.WriteLine("Socket: client connected to 127.0.0.1:{0}: {1}", port, client.Connect());
        client.SendData("hello server");
        // the server sends only to agents its watchdog has seen connected
        SpinWait.SpinUntil(() => { server.Send(0, "hello client"); Thread.Sleep(100); return reply != null; }, 5000);
        Console.WriteLine("Socket: client got \"{0}\"", reply);
        client.Disconnect();
        server.Close();
    }

    // CANTools.DBC: the DBC file beside the program, and its signals' raw/physical conversion.
    static void Dbc()
    {
        // The path is built from the base directory, not the working directory.
        DBCDocument doc = DBCDocument.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Engine.dbc"));
        DBCMessage engine = doc["Engine"];
        Console.WriteLine("DBC: version {0}, message Engine at 0x{1:X}, {2} bytes, {3}", doc.Name, engine.Address, engine.MaxLength, engine.ByteOrder);
        Console.WriteLine("DBC: signals {0}", string.Join(", ", engine.Signals.Select(g => g.Name + " [" + g.Unit + "] \"" + g.Comment + "\"")));
        // Signals are taken by position, so the message needs at least two signals, speed first.
        DBCSignal speed = engine.Signals[0], temp = engine.Signals[1];
        Console.WriteLine("DBC: Speed raw 4000 -> {0} {1}; 1000 {1} -> raw {2}", speed.RawToPhys(4000), speed.Unit, speed.PhysToRaw(1000));
        Console.WriteLine("DBC: Temp (signed: {0}) raw 0xFF -> {1} {2}; 25 {2} -> raw {3}", temp.IsSigned, temp.RawToPhys(0xFF), temp.Unit, temp.PhysToRaw(25));
    }

    // NationalInstruments: an analog waveform with a linear scale.
    static void Waveform()
    {
        AnalogWaveform<double> wf = AnalogWaveform<double>.FromArray1D(new[] { 0.0, 1.0, 2.0, 3.0 });
        // With the 2x+0.5 scale the printout names, raw 0 1 2 3 become 0.5 2.5 4.5 6.5.
        wf.ScaleMode = WaveformScaleMode.CreateLinearMode(2.0, 0.5);
        wf.UnitDescription = "V";
        Console.WriteLine("Waveform: raw {0} scaled by 2x+0.5 -> {1} {2}", string.Join(" ", wf.GetRawData()), string.Join(" ", wf.GetScaledData()), wf.UnitDescription);
    }

    // NationalInstruments.VisaNS over the VISA stand-in: *IDN? to a TCP instrument this example serves on 127.0.0.1.
    static void VisaQuery()
    {
        TcpListener instrument = new TcpListener(IPAddress.Loopback, 0);
        instrument.Start();
        // The thread is a background thread, so one still blocked in Accept or Read does not keep
        // the process alive.
        new Thread(() =>
        {
            // Only one connection is accepted; the read loop ends when Read returns 0, that is,
            // when the peer closes.
            using (TcpClient client = instrument.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[256];
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Each read is compared whole against "*IDN?\n", so a query split over two
                    // reads, or joined with another, gets "?\n".
                    byte[] answer = Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(buffer, 0, n) == "*IDN?\n" ? "EXAMPLE,INSTRUMENT,0,1.0\n" : "?\n");
                    stream.Write(answer, 0, answer.Length);
                }
            }
        }) { IsBackground = true }.Start();

        string resource = "TCPIP0::127.0.0.1::" + ((IPEndPoint)instrument.LocalEndpoint).Port + "::SOCKET";
        using (TcpipSocket socket = new TcpipSocket(resource))
        {
            socket.Write("*IDN?\n");
            Console.WriteLine("VISA: {0} answered *IDN? with \"{1}\"", socket.ResourceName, socket.ReadString().TrimEnd('\n'));
        }
        instrument.Stop();
    }

    // NationalInstruments.DataInfrastructure: units parsed and converted.
    static void Units()
    {
        ScientificUnit kmPerS = ScientificUnit.Parse("km/s"), ms = ScientificUnit.Parse("ms");
        Console.WriteLine("Unit: \"km/s\" parsed -> {0} (components {1})", kmPerS, string.Join(", ", kmPerS.GetComponents().Select(u => u.ToString())));
        double seconds;
        // "ms" carries the Milli prefix (-3), so 1500 ms is 1500 × 10^-3 = 1.5 s.
        ms.TryConvert(ScientificUnit.Second, 1500.0, out seconds);
        Console.WriteLine("Unit: \"ms\" parsed -> prefix {0}; 1500 ms = {1} s", ms.Prefix, seconds);
    }
}
