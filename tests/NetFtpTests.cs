/*
 * Starts a local FTP server process serving a fresh temporary root for each test, then drives
 * FtpClientHandler through directory creation, upload, listing, size query, download, rename and
 * delete. Results are checked both through the client and directly on disk. The constructor picks
 * a free port, launches the server on it and waits until it accepts connections; Dispose kills the
 * process and deletes the root. Failures come back as false return values and ExceptionThrown
 * events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Net.Core.Communication.FTP;
using Xunit;

// Runs FtpClientHandler against Debian's pyftpdlib (package python3-pyftpdlib) on 127.0.0.1.
// FtpWebRequest sends SIZE before any TYPE command and pyftpdlib refuses SIZE in its default ASCII mode,
// so its sessions start in binary mode here, as on the FTP servers that answer SIZE at once.
public class NetFtpTests : IDisposable
{
    /// <summary>
    /// The script patches the handler constructor and then runs the module's main, which reads the
    /// -i, -p, -w and -d arguments that follow it.
    /// </summary>
    const string Server = "import pyftpdlib.handlers as h, pyftpdlib.__main__ as m\n" +
        "init = h.FTPHandler.__init__\n" +
        "def binary(self, *a, **k): init(self, *a, **k); self._current_type = 'i'\n" +
        "h.FTPHandler.__init__ = binary\n" +
        "m.main()";
    readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    readonly Process server;
    readonly int port;

    public NetFtpTests()
    {
        Directory.CreateDirectory(root);
        // Port 0 lets the system choose a free port; the listener is stopped at once so the server
        // can bind that port itself.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // The script is wrapped in double quotes on the command line, so it must contain none
        // itself; -w allows writes and -d sets the served directory.
        server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-c \"" + Server + "\" -i 127.0.0.1 -p " + port + " -w -d " + root)
        {
            UseShellExecute = false,
            RedirectStandardError = true
        });
        // Standard error is redirected and drained by an empty handler, so the server's logging
        // cannot fill the pipe and stall the process.
        server.ErrorDataReceived += (s, e) => { };
        server.BeginErrorReadLine();
        // Polls for up to 10 seconds until a TCP connect succeeds, so no test starts before the
        // server listens.
        Assert.True(SpinWait.SpinUntil(() =>
        {
            try
            {
                new TcpClient("127.0.0.1", port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }, 10000));
    }

    public void Dispose()
    {
        server.Kill();
        server.WaitForExit();
        Directory.Delete(root, true);
    }

    [Fact]
    public void MakesUploadsListsDownloadsRenamesDeletes()
    {
        FtpClientHandler ftp = new FtpClientHandler();
        ftp.SetHost("127.0.0.1:" + port, "anonymous", "test@localhost");
        List<string> errors = new List<string>();
        ftp.ExceptionThrown += errors.Add;
        byte[] content = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
        // The local file sits next to the served root, not inside it, so listings and disk checks
        // see only what was uploaded.
        string local = Path.Combine(root, "..", Guid.NewGuid() + ".bin");
        File.WriteAllBytes(local, content);

        // Later calls name the same directory by the relative form "dir/...".
        Assert.True(ftp.MakeDir("/dir/"));
        Assert.True(ftp.Upload("dir/a.bin", local));
        DirectoryContent dir = ftp.GetDirectoryList().Single();
        Assert.Equal("dir a.bin", dir.Name + " " + dir.Items.Single(i => !i.IsDirectory).Name);
        // Listing items carry the full ftp URI with host, port and path; the file is the only item
        // in dir.
        Assert.Equal(new Uri("ftp://127.0.0.1:" + port + "/dir/a.bin"), dir.Items[0].AbsolutePath);
        Assert.Equal(content.Length, ftp.GetFileSize("dir/a.bin"));
        Assert.True(ftp.Download("dir/a.bin", local));
        Assert.Equal(content, File.ReadAllBytes(local));
        Assert.True(ftp.Rename("dir/a.bin", "dir/b.bin"));
        Assert.Equal(new[] { "b.bin" }, Directory.GetFiles(Path.Combine(root, "dir")).Select(Path.GetFileName));
        Assert.True(ftp.Delete("dir/b.bin"));
        Assert.Empty(Directory.GetFiles(Path.Combine(root, "dir")));
        Assert.Empty(errors);

        // A missing remote file makes Download return false and report through ExceptionThrown.
        Assert.False(ftp.Download("dir/missing.bin", local));
        Assert.NotEmpty(errors);
        File.Delete(local);
    }

    [Fact]
    public void FailedDownloadKeepsTheLocalFile()
    {
        FtpClientHandler ftp = new FtpClientHandler();
        ftp.SetHost("127.0.0.1:" + port, "anonymous", "test@localhost");
        string local = Path.Combine(root, "..", Guid.NewGuid() + ".txt");
        File.WriteAllText(local, "kept");

        // A failed download must leave the existing local file with its old content.
        Assert.False(ftp.Download("missing.txt", local));
        Assert.Equal("kept", File.ReadAllText(local));
        File.Delete(local);
    }
}
