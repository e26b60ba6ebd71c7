using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the programs the tests talk to (the stand-ins in stubs/, and servers from Debian's
/// packages) and stops them when the tests are done.
/// </summary>
public static class StandIns
{
    public static readonly string Root = Path.GetFullPath(Path.Combine(
        Path.GetDirectoryName(new Uri(typeof(StandIns).Assembly.CodeBase).LocalPath), "..", "..", "..", ".."));

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Starts a program and waits until it accepts connections on the port.
    /// </summary>
    public static Process Start(string program, string arguments, int port)
    {
        Process process = Process.Start(new ProcessStartInfo(program, arguments)
        {
            UseShellExecute = false,
            WorkingDirectory = Root,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        });
        for (int i = 0; i < 100; i++)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                    return process;
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
        throw new Exception(program + " " + arguments + " did not start: " + process.StandardError.ReadToEnd());
    }

    public static void Stop(Process process)
    {
        if (!process.HasExited)
            process.Kill();
        process.WaitForExit();
    }
}

/// <summary>
/// The IW host stand-in (stubs/iwhost) on 127.0.0.1:750, where the IW clients look for it.
/// </summary>
public class IWHostFixture : IDisposable
{
    readonly Process _host = StandIns.Start("python3", "stubs/iwhost/iwhost.py stubs/iwhost/tables", 750);

    public void Dispose()
    {
        StandIns.Stop(_host);
    }
}

[CollectionDefinition("IW host")]
public class IWHostCollection : ICollectionFixture<IWHostFixture>
{
}
