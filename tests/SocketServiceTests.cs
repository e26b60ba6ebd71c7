/*
 * Drives ServerService and ClientService over loopback: opening, connecting, sending one string
 * and closing, plus calling Send before Open and a peer that closes or resets. Each step is
 * awaited through a ManualResetEvent that the services' events or callbacks set, with a
 * five-second limit on each wait.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using SYTAREX;
using Xunit;

public class SocketServiceTests
{
    [Fact]
    public void ServerAndClientConnectExchangeAStringAndDisconnect()
    {
        int port = StandIns.FreePort();
        ServerService server = new ServerService("127.0.0.1", port);
        ClientService client = new ClientService("127.0.0.1", port);
        ManualResetEvent serverConnected = new ManualResetEvent(false);
        ManualResetEvent clientConnected = new ManualResetEvent(false);
        ManualResetEvent sent = new ManualResetEvent(false);
        ManualResetEvent received = new ManualResetEvent(false);
        ManualResetEvent serverDisconnected = new ManualResetEvent(false);
        ManualResetEvent clientDisconnected = new ManualResetEvent(false);
        server.Connected += delegate { serverConnected.Set(); };
        client.Connected += delegate { clientConnected.Set(); };
        server.Disconnected += delegate { serverDisconnected.Set(); };
        client.Disconnected += delegate { clientDisconnected.Set(); };

        // The server opens first, so the client's Open finds a listener on the port.
        server.Open(false);
        client.Open();
        Assert.True(serverConnected.WaitOne(5000));
        Assert.True(clientConnected.WaitOne(5000));
        Assert.True(server.IsConnected && client.IsConnected);

        // The receive is posted before the send, so the server is already reading when the string
        // arrives.
        server.Receive(delegate { received.Set(); });
        client.Send(delegate { sent.Set(); }, "hello server");
        Assert.True(sent.WaitOne(5000));
        Assert.True(received.WaitOne(5000));

        client.Close();
        server.Close();
        Assert.True(clientDisconnected.WaitOne(5000));
        Assert.True(serverDisconnected.WaitOne(5000));
        Assert.False(server.IsConnected || client.IsConnected);
    }

    [Fact]
    public void SendBeforeOpenNeitherThrowsNorCallsBack()
    {
        ClientService client = new ClientService("127.0.0.1", StandIns.FreePort());
        bool called = false;

        // On a client that was never opened, neither Send nor Receive throws and neither callback
        // runs.
        client.Send(delegate { called = true; }, "nobody listens");
        client.Receive(delegate { called = true; });

        Assert.False(called);
        Assert.False(client.IsConnected);
    }

    [Fact]
    public void APeerThatClosesOrResetsDisconnectsTheServer()
    {
        // Runs the same scenario twice: first with a normal close, then with a reset.
        foreach (bool reset in new[] { false, true })
        {
            int port = StandIns.FreePort();
            ServerService server = new ServerService("127.0.0.1", port);
            ManualResetEvent connected = new ManualResetEvent(false);
            ManualResetEvent disconnected = new ManualResetEvent(false);
            server.Connected += delegate { connected.Set(); };
            server.Disconnected += delegate { disconnected.Set(); };
            server.Open(false);
            TcpClient peer = new TcpClient("127.0.0.1", port);
            Assert.True(connected.WaitOne(5000));

            // A receive with a null callback is pending before the peer goes away, and
            // Disconnected is expected in both cases.
            server.Receive(null);
            if (reset)
                peer.LingerState = new LingerOption(true, 0);
            peer.Close();

            Assert.True(disconnected.WaitOne(5000));
            Assert.False(server.IsConnected);
            server.Close();
        }
    }
}
