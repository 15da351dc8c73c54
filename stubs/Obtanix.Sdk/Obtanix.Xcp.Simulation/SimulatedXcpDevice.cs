// Stands in for an XCP device on a TCP/IP network: it listens on a loopback port, which gives it its address, and its
// memory is the XCP stand-in's simulated device memory (Obtanix.Xcp.Connection). Sessions made at its address
// (Obtanix.Xcp.Tcp.ApplicationProtocolFactory) work on that memory in process; no XCP packet crosses the socket.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Obtanix.Xcp.Simulation
{
    public class SimulatedXcpDevice : IDisposable
    {
        static readonly List<SimulatedXcpDevice> Listening = new List<SimulatedXcpDevice>();

        readonly TcpListener _listener;

        /// <summary>Listens on the loopback port (0: any free one).</summary>
        public SimulatedXcpDevice(Connection memory, int port)
        {
            Connection = memory;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            lock (Listening)
                Listening.Add(this);
        }

        /// <summary>The device's memory and, once programmed, its application.</summary>
        public Connection Connection { get; }

        /// <summary>The loopback port the device listens on.</summary>
        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        /// <summary>The device listening at the host (a name or address of this machine) and port; null when none is.</summary>
        internal static SimulatedXcpDevice At(string host, int port)
        {
            IPAddress[] addresses = Dns.GetHostAddresses(host);
            lock (Listening)
                return Listening.Find(device => device.Port == port && addresses.Contains(((IPEndPoint)device._listener.LocalEndpoint).Address));
        }

        public void Dispose()
        {
            lock (Listening)
                Listening.Remove(this);
            _listener.Stop();
        }
    }
}
