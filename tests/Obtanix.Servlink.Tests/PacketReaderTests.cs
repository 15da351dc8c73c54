/*
 * Checks that a Servlink TCP packet reader on one end of a loopback connection passes each packet
 * written at the other end to its listener. A stray byte must be reported as a transport error,
 * after which reading carries on. The Listener records each callback as a kind plus the payload in
 * hex and releases a semaphore. The test waits for four releases before it compares the list.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Obtanix.Servlink.Tcp;
using Obtanix.Utility;
using Xunit;

namespace Obtanix.Servlink.Tests
{
    public class PacketReaderTests
    {
        class Listener : Reader.IListener
        {
            public readonly List<string> Received = new List<string>();
            public readonly SemaphoreSlim Arrived = new SemaphoreSlim(0);

            void Add(string kind, DataStream data)
            {
                // Callbacks come from the reader's thread while the test reads the list, so
                // additions are locked.
                lock (Received)
                    Received.Add(kind + ":" + System.BitConverter.ToString(data.ReadBytes((int)data.Length)));
                Arrived.Release();
            }

            public void AcceptConnect(DataStream serviceData) => Add("connect", serviceData);
            public void AcceptMessage(DataStream serviceData) => Add("message", serviceData);
            public void AcceptTransportError() { lock (Received) Received.Add("error"); Arrived.Release(); }
        }

        [Fact]
        public void PacketsWrittenAreReadBackAndAStrayByteIsSkipped()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            var client = new TcpClient();
            client.Connect(IPAddress.Loopback, ((IPEndPoint)server.LocalEndpoint).Port);
            var listener = new Listener();
            var reader = new Reader(server.AcceptTcpClient().GetStream(), listener);
            var output = client.GetStream();

            // 4096 and 512 come back as 10-00 and 02-00: two 16-bit values, high byte first.
            Packet.CreateConnect(4096, 512).WriteTo(output);
            // This byte belongs to no packet. It must show up as a single error entry, and the
            // packets after it must still be read.
            output.WriteByte(7);
            Packet.CreateMessage(new byte[0]).WriteTo(output);
            Packet.CreateMessage(new byte[] { 1, 2, 3, 0xFF }).WriteTo(output);
            // One wait per expected callback, each of up to five seconds.
            for (int i = 0; i < 4; i++)
                Assert.True(listener.Arrived.Wait(5000));

            Assert.Equal(new[] { "connect:10-00-02-00", "error", "message:", "message:01-02-03-FF" }, listener.Received);
            reader.Dispose();
            client.Close();
            server.Stop();
        }
    }
}
