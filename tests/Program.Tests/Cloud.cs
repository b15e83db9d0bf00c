using System;
using System.IO;

namespace Program.Tests
{
    /// <summary>
    /// Starts the cloud stand-in on a free port with its sample data and points the proxy at it.
    /// </summary>
    sealed class Cloud : IDisposable
    {
        public const string Domain = "www.example.com";
        readonly CloudServer.CloudServer server;

        public Cloud()
        {
            int port = Proxy.FreePort();
            server = new CloudServer.CloudServer(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            server.Start();
            Proxy.PointAt(port);
        }

        public void Dispose()
        {
            server.Stop();
        }
    }
}
