/*
 * Exercises NationalInstruments.VisaNS sessions end to end, with two local helpers standing in for
 * instruments. TcpInstrument listens on a free loopback port, serves each connection on its own
 * thread, and replies to whatever each read delivers. PseudoTerminal opens a pseudo-terminal pair;
 * the serial session is handed the slave path, and the test reads and writes the master side
 * directly. Each test builds its helper first and its session inside the helper's using block, so
 * sessions are disposed before the helper goes away.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using NationalInstruments.VisaNS;
using Xunit;

// NationalInstruments.VisaNS sessions over the VISA stand-in (stubs/visa/): real I/O against a TCP
// instrument on 127.0.0.1 and a pseudo-terminal; memory-backed GPIB, USB and VXI devices.
public class VisaTests
{
    /// <summary>
    /// Reply to an exact *IDN? read; the trailing newline lets a plain ReadString return the whole
    /// answer in the TCP tests.
    /// </summary>
    const string Idn = "STAND-IN,VISA,0,1.0\n";

    // A TCP instrument on 127.0.0.1: answers *IDN? and echoes anything else.
    sealed class TcpInstrument : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port, which is only known after Start and is read back
        /// from LocalEndpoint.
        /// </summary>
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        public string Resource;

        public TcpInstrument()
        {
            _listener.Start();
            Resource = "TCPIP0::127.0.0.1::" + ((IPEndPoint)_listener.LocalEndpoint).Port + "::SOCKET";
            // The accept loop ends when Dispose stops the listener: the blocked AcceptTcpClient
            // then throws SocketException, which is swallowed, and the background thread exits.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = _listener.AcceptTcpClient();
                        // One thread per client lets several sessions talk at once, as the locking
                        // test needs. Each loop pass declares its own client, so every lambda
                        // captures a separate connection.
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        static void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[65536];
                int n;
                // Read returns 0 once the session closes its side, which ends the loop and
                // disposes the client.
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // The match is made against one whole read chunk. "*IDN?\n" alone gets the
                    // identity reply, and anything else, including *IDN? arriving with other bytes
                    // in the same read, is echoed as is. For example, the formatted-I/O test's
                    // flushed "-42\n2.5\nhello\n..." comes back unchanged.
                    byte[] reply = Encoding.ASCII.GetString(buffer, 0, n) == "*IDN?\n" ? Encoding.ASCII.GetBytes(Idn) : buffer.Take(n).ToArray();
                    stream.Write(reply, 0, reply.Length);
                }
            }
        }

        public void Dispose() => _listener.Stop();
    }

    // A pseudo-terminal: the session opens its slave side; the test is the instrument on the master side.
    sealed class PseudoTerminal : IDisposable
    {
        /// <summary>
        /// The libc imports tie these tests to POSIX hosts; read and write return ssize_t, so they
        /// are declared as IntPtr.
        /// </summary>
        [DllImport("libc")] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] static extern int close(int fd);

        /// <summary>
        /// The master side is opened in the field initializer, so it exists before the constructor
        /// grants and unlocks it.
        /// </summary>
        readonly int _master = posix_openpt(0x102);
        public string Resource;

        public PseudoTerminal()
        {
            // grantpt and unlockpt must run before the slave side can be opened, which happens
            // when SerialSession is constructed with Resource.
            grantpt(_master);
            unlockpt(_master);
            // ptsname yields a slave path such as /dev/pts/3, giving a resource of
            // "ASRL/dev/pts/3::INSTR".
            Resource = "ASRL" + Marshal.PtrToStringAnsi(ptsname(_master)) + "::INSTR";
        }

        /// <summary>
        /// text.Length is used as the byte count, which matches because ASCII encodes one byte per
        /// character.
        /// </summary>
        public void Send(string text) => write(_master, Encoding.ASCII.GetBytes(text), (IntPtr)text.Length);

        public string ReceiveLine()
        {
            StringBuilder line = new StringBuilder();
            byte[] one = new byte[1];
            // Reads a single byte at a time so nothing past the newline is consumed. It stops at
            // '\n' (not kept) or when read returns anything but 1, and it blocks until data
            // arrives.
            while (read(_master, one, (IntPtr)1) == (IntPtr)1 && one[0] != '\n')
                line.Append((char)one[0]);
            return line.ToString();
        }

        public void Dispose() => close(_master);
    }

    [Fact]
    public void TcpipSocketQueriesTheInstrument()
    {
        using (TcpInstrument instrument = new TcpInstrument())
        using (TcpipSocket socket = new TcpipSocket(instrument.Resource))
        {
            socket.Write("*IDN?\n");
            Assert.Equal(Idn, socket.ReadString());
            // The session is expected to report exactly the resource string it was opened with.
            Assert.Equal(instrument.Resource, socket.ResourceName);
        }
    }

    [Fact]
    public void OpeningChecksTheResourceTypeAndReportsARefusedConnection()
    {
        // A TCPIP socket resource given to SerialSession is expected to be rejected as the wrong
        // resource type.
        using (TcpInstrument instrument = new TcpInstrument())
            Assert.Throws<ArgumentException>(() => new SerialSession(instrument.Resource));

        // Starting and then stopping a listener yields a port that nothing is listening on, so the
        // connect is refused.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        string resource = "TCPIP0::127.0.0.1::" + ((IPEndPoint)closed.LocalEndpoint).Port + "::SOCKET";
        closed.Stop();
        ArgumentException e = Assert.Throws<ArgumentException>(() => new TcpipSocket(resource));
        // A refused connection is expected as an ArgumentException wrapping a VisaException with
        // ErrorResourceNotFound.
        Assert.Equal(VisaStatusCode.ErrorResourceNotFound, ((VisaException)e.InnerException).ErrorCode);
    }

    [Fact]
    public void SerialSessionSetsTheLineQueriesAndFlushes()
    {
        using (PseudoTerminal terminal = new PseudoTerminal())
        using (SerialSession serial = new SerialSession(terminal.Resource))
        {
            serial.BaudRate = 115200;
            serial.DataBits = 7;
            serial.Parity = Parity.Even;
            serial.StopBits = StopBitType.Two;
            serial.FlowControl = FlowControlTypes.RtsCts;
            serial.TerminationCharacter = (byte)'\r';
            serial.ReadTermination = SerialTerminationMethod.TerminationCharacter;
            // Assert.Equal on object arrays compares boxed values, so each expected value needs
            // the property's exact type. A plain int 7 would not equal a boxed short 7, hence
            // (short)7 and (byte)'\r'.
            Assert.Equal(new object[] { 115200, (short)7, Parity.Even, StopBitType.Two, FlowControlTypes.RtsCts, (byte)'\r' },
                new object[] { serial.BaudRate, serial.DataBits, serial.Parity, serial.StopBits, serial.FlowControl, serial.TerminationCharacter });

            // The stale line is sent and given time to reach the session's input before the flush.
            // The later ReadString then sees only the reply, not "stale\r".
            terminal.Send("stale\r");
            Thread.Sleep(200);
            serial.Flush(BufferTypes.InBuffer, true);
            serial.Write("*IDN?\n");
            // ReceiveLine drops the newline, so "*IDN?\n" arrives as "*IDN?".
            Assert.Equal("*IDN?", terminal.ReceiveLine());
            terminal.Send("STAND-IN,ASRL\r");
            // With ReadTermination set to the termination character, the read stops at '\r' and
            // keeps it in the result.
            Assert.Equal("STAND-IN,ASRL\r", serial.ReadString());
        }
    }

    [Fact]
    public void SerialQueryEndsItsWriteWithTheTerminationCharacter()
    {
        using (PseudoTerminal terminal = new PseudoTerminal())
        using (SerialSession serial = new SerialSession(terminal.Resource))
        {
            serial.WriteTermination = SerialTerminationMethod.TerminationCharacter;
            // The responder echoes the received line plus an answer. ReceiveLine only returns on
            // '\n', so the expected "TEMP? 9 = 21.5\n" means Query appended a newline to "TEMP? 9"
            // as its termination.
            new Thread(() => terminal.Send(terminal.ReceiveLine() + " = 21.5\n")) { IsBackground = true }.Start();
            Assert.Equal("TEMP? 9 = 21.5\n", serial.Query("TEMP? 9"));
        }
    }

    [Fact]
    public void FormattedIOWritesAndReadsNumbersStringsAndBinaryBlocks()
    {
        using (TcpInstrument instrument = new TcpInstrument())
        using (TcpipSocket socket = new TcpipSocket(instrument.Resource))
        {
            // The writer buffers until Flush, so all items leave in one write and return in one
            // echoed chunk. The reader then parses them in order: -42, 2.5, "hello", then a binary
            // block of three shorts.
            MessageBasedSessionWriter writer = new MessageBasedSessionWriter(socket);
            MessageBasedSessionReader reader = new MessageBasedSessionReader(socket);
            writer.WriteLine(-42);
            writer.WriteLine(2.5);
            writer.WriteLine("hello");
            writer.WriteBinary(new short[] { 1, -2, 300 });
            // The empty WriteLine terminates the binary block's message.
            writer.WriteLine();
            writer.Flush();
            Assert.Equal(-42, reader.ReadInt32());
            Assert.Equal(2.5, reader.ReadDouble());
            Assert.Equal("hello", reader.ReadString());
            Assert.Equal(new short[] { 1, -2, 300 }, reader.ReadInt16s(3));
        }
    }

    [Fact]
    public void FormattedQueriesReadEachAnswerComingInItsOwnRead()
    {
        using (TcpInstrument instrument = new TcpInstrument())
        using (TcpipSocket socket = new TcpipSocket(instrument.Resource))
        {
            MessageBasedSessionWriter writer = new MessageBasedSessionWriter(socket);
            MessageBasedSessionReader reader = new MessageBasedSessionReader(socket);
            // Each pass flushes and reads before writing the next value, so 101, 102 and 103 each
            // arrive in a separate read. The reader must not carry data over between reads or
            // consume past the current answer.
            for (int i = 1; i <= 3; i++)
            {
                writer.WriteLine(100 + i);
                writer.Flush();
                Assert.Equal(100 + i, reader.ReadInt32());
            }
        }
    }

    [Fact]
    public void FormattedWriteFormatsAPlainIntegerItem()
    {
        using (TcpInstrument instrument = new TcpInstrument())
        using (TcpipSocket socket = new TcpipSocket(instrument.Resource))
        {
            MessageBasedSessionWriter writer = new MessageBasedSessionWriter(socket);
            // "{0}" with 77 gives "NEG 77\n"; the echo is read raw through the socket to check the
            // exact bytes.
            writer.WriteLine("NEG {0}", 77);
            writer.Flush();
            Assert.Equal("NEG 77\n", socket.ReadString());
        }
    }

    [Fact]
    public void FormattedWriteSendsUnsignedAndSignedBytesUnchanged()
    {
        using (TcpInstrument instrument = new TcpInstrument())
        using (TcpipSocket socket = new TcpipSocket(instrument.Resource))
        {
            MessageBasedSessionWriter writer = new MessageBasedSessionWriter(socket);
            // ushort 65535 must stay 65535 rather than wrap to -1, and sbyte -1 must stay -1
            // rather than become 255.
            writer.WriteLine("SET {0},{1}", (ushort)65535, (sbyte)-1);
            writer.Flush();
            Assert.Equal("SET 65535,-1\n", socket.ReadString());
        }
    }

    [Fact]
    public void AsynchronousReadAndWriteCompleteAndTerminate()
    {
        using (TcpInstrument instrument = new TcpInstrument())
        using (TcpipSocket socket = new TcpipSocket(instrument.Resource))
        {
            // Ending the write right after beginning it makes the request go out before the read
            // starts.
            socket.EndWrite(socket.BeginWrite("*IDN?\n"));
            ManualResetEvent called = new ManualResetEvent(false);
            // Reads up to 100 bytes. The callback signals completion, and "state" is expected back
            // through AsyncState.
            IAsyncResult read = socket.BeginRead(100, r => called.Set(), "state");
            Assert.True(called.WaitOne(5000));
            Assert.Equal("state", read.AsyncState);
            Assert.Equal(Idn, socket.EndReadString(read));

            // With an infinite timeout and nothing sent, this read stays pending until Terminate
            // aborts it.
            socket.Timeout = Session.InfiniteTimeout;
            IAsyncResult pending = socket.BeginRead(100);
            socket.Terminate(pending);
            Assert.Equal(VisaStatusCode.ErrorAbort, Assert.Throws<VisaException>(() => socket.EndReadString(pending)).ErrorCode);
            // A second End call on an already ended result is expected to be refused.
            Assert.Throws<ArgumentException>(() => socket.EndReadString(pending));
        }
    }

    [Fact]
    public void SerialEventsAreQueuedAndHandled()
    {
        using (PseudoTerminal terminal = new PseudoTerminal())
        using (SerialSession serial = new SerialSession(terminal.Resource))
        {
            // In Queue mode events are held until WaitOnEvent takes them; the test expects the
            // '\n' in "x\n" to raise TerminationCharacterReceived.
            serial.EnableEvent(SerialSessionEventType.TerminationCharacterReceived, EventMechanism.Queue);
            terminal.Send("x\n");
            Assert.Equal(SerialSessionEventType.TerminationCharacterReceived,
                serial.WaitOnEvent(SerialSessionEventType.TerminationCharacterReceived, 2000).EventType);

            ManualResetEvent handled = new ManualResetEvent(false);
            // The handler is subscribed before handler delivery is enabled, so the first character
            // is not missed.
            serial.AnyCharacterReceived += (sender, e) => handled.Set();
            serial.EnableEvent(SerialSessionEventType.AnyCharacterReceived, EventMechanism.Handler);
            terminal.Send("y");
            Assert.True(handled.WaitOne(2000));

            serial.DisableEvent(SerialSessionEventType.TerminationCharacterReceived, EventMechanism.Queue);
            serial.DiscardEvent(SerialSessionEventType.TerminationCharacterReceived);
            // Once queuing is disabled and pending events are discarded, waiting on that event is
            // expected to throw even with a zero timeout.
            Assert.Throws<InvalidOperationException>(() => serial.WaitOnEvent(SerialSessionEventType.TerminationCharacterReceived, 0));
        }
    }

    [Fact]
    public void CustomHandlerInstalledTwiceIsGoneAfterItsUninstall()
    {
        using (PseudoTerminal terminal = new PseudoTerminal())
        using (SerialSession serial = new SerialSession(terminal.Resource))
        {
            int anyCharacter = (int)SerialSessionEventType.AnyCharacterReceived, calls = 0;
            VisaEventHandler handler = (sender, e) => calls++;
            // The same delegate is installed twice and uninstalled once. calls staying 0 shows
            // that a single uninstall removes both registrations.
            serial.InstallCustomEventHandler(anyCharacter, handler);
            serial.InstallCustomEventHandler(anyCharacter, handler);
            serial.UninstallCustomEventHandler(anyCharacter, handler);
            ManualResetEvent handled = new ManualResetEvent(false);
            // A second handler signals that the event really fired, so calls == 0 cannot come from
            // the event never arriving.
            serial.InstallCustomEventHandler(anyCharacter, (sender, e) => handled.Set());
            serial.EnableEvent(SerialSessionEventType.AnyCharacterReceived, EventMechanism.Handler);
            terminal.Send("y");
            Assert.True(handled.WaitOne(2000));
            Assert.Equal(0, calls);
        }
    }

    [Fact]
    public void LockingKeepsOtherSessionsOut()
    {
        using (TcpInstrument instrument = new TcpInstrument())
        using (TcpipSocket first = new TcpipSocket(instrument.Resource))
        using (TcpipSocket second = new TcpipSocket(instrument.Resource))
        {
            // After the first session takes an exclusive lock, the second sees it, cannot lock
            // within 100 ms, and cannot write. Once the lock is released, the second can lock.
            first.LockResource();
            Assert.Equal(AccessModes.ExclusiveLock, second.ResourceLockState);
            Assert.Equal(VisaStatusCode.ErrorResourceLocked, Assert.Throws<VisaException>(() => second.LockResource(100)).ErrorCode);
            Assert.Equal(VisaStatusCode.ErrorResourceLocked, Assert.Throws<VisaException>(() => second.Write("*IDN?\n")).ErrorCode);
            first.UnlockResource();
            second.LockResource(100);
            second.UnlockResource();
        }
    }

    [Fact]
    public void RegisterBasedSessionsReadWriteAndMoveMemory()
    {
        using (VxiMemory memory = new VxiMemory("VXI0::MEMACC"))
        {
            memory.Out32(AddressSpace.VxiA16, 0x100, 0x12345678);
            Assert.Equal(0x12345678, memory.In32(AddressSpace.VxiA16, 0x100));
            // Three shorts go to A24 offset 0x10, then Move copies three D16 elements to A16
            // offset 0x200 for reading back.
            memory.MoveOut16(AddressSpace.VxiA24, 0x10L, 3, new short[] { 7, -8, 9 });
            memory.Move(AddressSpace.VxiA24, 0x10, DataWidth.D16, AddressSpace.VxiA16, 0x200, DataWidth.D16, 3);
            Assert.Equal(new short[] { 7, -8, 9 }, memory.MoveIn16(AddressSpace.VxiA16, 0x200, 3));
            // 0x10000 (65536) lies just past the 64 KiB A16 address space, so the access is
            // expected to be rejected.
            Assert.Throws<ArgumentException>(() => memory.In8(AddressSpace.VxiA16, 0x10000));
        }
    }

    [Fact]
    public void GpibAndUsbSessionsOpenWithTheirAttributesAndControls()
    {
        using (GpibSession gpib = new GpibSession("GPIB0::5::INSTR"))
        {
            // The primary address is taken from the resource string: "GPIB0::5::INSTR" gives 5.
            Assert.Equal(5, gpib.PrimaryAddress);
            gpib.ControlRen(RenMode.AssertAndAddress);
            Assert.Equal(LineState.Asserted, gpib.RenState);
            gpib.AssertTrigger();
        }
        using (UsbSession usb = new UsbSession("USB0::0x1234::0x5678::SN42::INSTR"))
        {
            // Manufacturer and model codes come from the hex fields of the resource string and are
            // compared as shorts.
            Assert.Equal(new object[] { (short)0x1234, (short)0x5678, "SN42" }, new object[] { usb.ManufacturerID, usb.ModelCode, usb.UsbSerialNumber });
            usb.ControlOut(0x40, 1, 0, 0, new byte[] { 1, 2, 3 });
            // ControlIn asks for up to 8 bytes but is expected to return only the 3 bytes stored
            // by ControlOut.
            Assert.Equal(new byte[] { 1, 2, 3 }, usb.ControlIn(0xC0, 1, 0, 0, 8));
        }
    }

    [Fact]
    public void DriverCallsActOnTheirResources()
    {
        using (GpibSession gpib = new GpibSession("GPIB0::7::INSTR"))
        {
            // The status byte starts clear; sending a query is expected to set MessageAvailable.
            Assert.Equal((StatusByteFlags)0, gpib.ReadStatusByte());
            gpib.Write("*IDN?\n");
            Assert.Equal(StatusByteFlags.MessageAvailable, gpib.ReadStatusByte());
        }
        using (GpibInterface board = new GpibInterface("GPIB0::INTFC"))
        {
            // Interface clear makes the board controller in charge, which the later PassControl(7)
            // gives away.
            board.SendInterfaceClear();
            Assert.True(board.IsControllerInCharge);
            board.ControlAtn(AtnMode.Assert);
            Assert.Equal(LineState.Asserted, board.AtnState);
            board.SendCommand(new byte[] { 0x3F, 0x40, 0x27 });   // UNL, its own talk address, listen address 7
            Assert.Equal(AddressState.Talker, board.AddressState);
            board.PassControl(7);
            Assert.False(board.IsControllerInCharge);
        }
        using (VxiBackplane backplane = new VxiBackplane("VXI0::0::BACKPLANE"))
        {
            // Mapping Ttl0 to Ttl3 shows both lines in the status. Unmapping the source clears
            // both, and unmapping the never-mapped Ttl1 is expected to fail with
            // ErrorTriggerNotMapped.
            backplane.MapTrigger(TriggerLine.Ttl0, TriggerLine.Ttl3);
            Assert.Equal(TriggerLineFlags.Ttl0 | TriggerLineFlags.Ttl3, backplane.TriggerStatus);
            backplane.UnmapTrigger(TriggerLine.Ttl0);
            Assert.Equal((TriggerLineFlags)0, backplane.TriggerStatus);
            Assert.Equal(VisaStatusCode.ErrorTriggerNotMapped, Assert.Throws<VisaException>(() => backplane.UnmapTrigger(TriggerLine.Ttl1)).ErrorCode);
            backplane.AssertUtilitySignal(VxiUtilitySignal.AssertSystemFailure);
            Assert.Equal(LineState.Asserted, backplane.VmeSystemFailureState);
            backplane.AssertInterrupt(VxiInterrupt.Irq3, 0x42);
        }
        using (VxiSession vxi = new VxiSession("VXI0::3::INSTR"))
        {
            // A 16-bit command followed by a 16-bit response query is expected to return the
            // commanded value 0x1234.
            vxi.CommandQuery(VxiCommandMode.Command16Bit, 0x1234);
            Assert.Equal(0x1234, vxi.CommandQuery(VxiCommandMode.Response16Bit, 0));
            // Two allocations must get distinct addresses; freeing the second one twice is
            // expected to throw.
            int first = vxi.MemoryAllocate(16);
            long second = vxi.MemoryAllocate64BitBusAddress(16);
            Assert.NotEqual(first, second);
            vxi.MemoryFree(first);
            vxi.MemoryFree(second);
            Assert.Throws<ArgumentException>(() => vxi.MemoryFree(second));
        }
        // One temp file serves as both the command source and the reply sink: ReadToFile
        // overwrites "*IDN?\n" with the instrument's answer.
        string file = Path.GetTempFileName();
        using (TcpInstrument instrument = new TcpInstrument())
        using (TcpipSocket socket = new TcpipSocket(instrument.Resource))
        {
            socket.SetBufferSize(BufferTypes.InBuffer | BufferTypes.OutBuffer, 4096);
            File.WriteAllText(file, "*IDN?\n");
            socket.WriteFromFile(file);
            socket.ReadToFile(file);
            Assert.Equal(Idn, File.ReadAllText(file));
        }
        File.Delete(file);
    }
}
