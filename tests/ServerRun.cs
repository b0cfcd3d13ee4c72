// Test helper: the game's server stand-in (stubs/Server) in-process on a free 127.0.0.1 port.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

public sealed class ServerRun : IDisposable
{
    private readonly ServerStandIn m_server;

    public string Url => m_server.Url;

    public ServerRun(params string[] args)
    {
        // Port 0 asks the system for a free loopback port. The probe then stops, so the port is
        // released before the server is given it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // The caller's arguments come first, followed by "--port" and the chosen number.
        m_server = new ServerStandIn(args.Concat(new[] { "--port", port.ToString() }).ToArray());
    }

    public void Dispose() => m_server.Dispose();
}
