// Stands in for a Servlink device on a TCP/IP network: it listens on a loopback port and answers the connect
// packet and the requests a Servlink client sends (symbol table size and entries, value reads and writes, its
// application identifier) from the symbols the run or test gives it. Packets are a type byte (0 connect, 1 request), a
// two-byte length and the data; requests and replies are laid out as Obtanix.Servlink.Request describes; numbers are
// big-endian. Put on the shared serial host's line (AttachToSerialLine) it answers the requests of serial Servlink
// networks too, in process in place of a port. It takes an application as the stood-in programming service
// (Obtanix.DataAccess.ApplicationLoader) sends it, in blocks, and keeps its bytes; it has no security levels.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Obtanix.Servlink.Serial;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;

namespace Obtanix.Servlink.Simulation
{
    public class SimulatedServlinkDevice : IDisposable
    {
        /// <summary>One entry of the device's symbol table and the value it holds.</summary>
        public class Symbol
        {
            public Symbol(string name, IDataTypeDescriptor dataType, bool writable, string units, string value)
            {
                Name = name;
                DataType = dataType;
                Writable = writable;
                Units = units;
                Value = new TextValue(value);
            }

            public string Name { get; }
            public IDataTypeDescriptor DataType { get; }
            public bool Writable { get; }
            public string Units { get; }
            public TextValue Value { get; set; }
        }

        const byte ConnectPacket = 0;
        const ushort BufferSize = 4096;

        readonly string _applicationId;
        readonly List<Symbol> _symbols;
        readonly TcpListener _listener;
        readonly List<TcpClient> _clients = new List<TcpClient>();
        readonly MemoryStream _application = new MemoryStream();

        public SimulatedServlinkDevice(string applicationId, IEnumerable<Symbol> symbols) : this(applicationId, symbols, 0)
        {
        }

        /// <summary>Listens on the loopback port (0: any free one).</summary>
        public SimulatedServlinkDevice(string applicationId, IEnumerable<Symbol> symbols, int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _applicationId = applicationId;
            _symbols = new List<Symbol>(symbols);
            _listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "SimulatedServlinkDevice" }.Start();
        }

        /// <summary>The loopback port the device listens on.</summary>
        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        /// <summary>When not 0, every request is answered with this result code and nothing else.</summary>
        public byte FailureCode { get; set; }

        /// <summary>When true, requests are read but never answered.</summary>
        public bool Silent { get; set; }

        /// <summary>The most symbol table entries sent in one reply.</summary>
        public int MaxEntriesPerReply { get; set; } = int.MaxValue;

        /// <summary>The application programmed into the device; empty until then.</summary>
        public byte[] Application
        {
            get
            {
                lock (_symbols)
                    return _application.ToArray();
            }
        }

        /// <summary>Puts the device on the shared serial host's line until it is disposed.</summary>
        public void AttachToSerialLine()
        {
            SharedSerialHostActivation.Line = Answer;
        }

        public void Dispose()
        {
            if (SharedSerialHostActivation.Line == Answer)
                SharedSerialHostActivation.Line = null;
            _listener.Stop();
            lock (_clients)
                _clients.ForEach(client => client.Close());
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    lock (_clients)
                        _clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // stopped
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                Stream stream = client.GetStream();
                var header = new byte[3];
                while (ReadFully(stream, header))
                {
                    var data = new byte[(header[1] << 8) | header[2]];
                    if (!ReadFully(stream, data))
                        return;
                    byte[] reply = header[0] == ConnectPacket ? ConnectReply() : Answer(data);
                    if (reply == null)
                        continue;
                    var packet = new byte[3 + reply.Length];
                    packet[0] = header[0];
                    packet[1] = (byte)(reply.Length >> 8);
                    packet[2] = (byte)reply.Length;
                    reply.CopyTo(packet, 3);
                    stream.Write(packet, 0, packet.Length);
                }
            }
            catch (IOException)
            {
                // client gone
            }
            catch (ObjectDisposedException)
            {
                // device stopped
            }
        }

        static bool ReadFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        byte[] ConnectReply()
        {
            var reply = new MemoryDataStream(false, true);
            reply.WriteUInt16(BufferSize);
            reply.WriteUInt16(BufferSize);
            reply.WriteString(_applicationId);
            return reply.EncodedData;
        }

        byte[] Answer(byte[] data)
        {
            if (Silent)
                return null;
            var request = new DataStream(new MemoryStream(data), false, true);
            var reply = new MemoryDataStream(false, true);
            if (FailureCode != 0)
            {
                reply.WriteUInt8(FailureCode);
                return reply.EncodedData;
            }
            reply.WriteUInt8(0);
            try
            {
                lock (_symbols)
                    Serve(request.ReadUInt8(), request, reply);
            }
            catch (Exception e) when (e is ArgumentOutOfRangeException || e is FormatException || e is EndOfStreamException || e is NotSupportedException)
            {
                reply = new MemoryDataStream(false, true);
                reply.WriteUInt8(1);
            }
            return reply.EncodedData;
        }

        void Serve(byte service, DataStream request, MemoryDataStream reply)
        {
            switch (service)
            {
                case 1: // symbol table size
                    reply.WriteUInt32((uint)_symbols.Count);
                    break;
                case 2: // symbol table entries
                    WriteEntries((int)request.ReadUInt32(), request.ReadUInt32(), reply);
                    break;
                case 3: // read value
                    Symbol symbol = _symbols[(int)request.ReadUInt32()];
                    symbol.DataType.WriteValueToStream(symbol.Value, reply);
                    break;
                case 4: // write value
                    symbol = _symbols[(int)request.ReadUInt32()];
                    var value = new DataStream(new MemoryStream(request.ReadBytes(request.ReadUInt16())), false, true);
                    if (!symbol.Writable)
                        throw new NotSupportedException("read-only");
                    symbol.Value = symbol.DataType.ReadValueFromStream(value);
                    break;
                case 6: // application identifier
                    reply.WriteString(_applicationId);
                    break;
                case 7: // application block: offset, length, bytes
                    uint offset = request.ReadUInt32();
                    byte[] block = request.ReadBytes(request.ReadUInt16());
                    if (offset == 0)
                        _application.SetLength(0);
                    _application.Position = offset;
                    _application.Write(block, 0, block.Length);
                    break;
                default:
                    throw new NotSupportedException("service " + service);
            }
        }

        /// <summary>As many entries from beginIndex as asked for, fit in one reply and MaxEntriesPerReply allows.</summary>
        void WriteEntries(int beginIndex, uint count, MemoryDataStream reply)
        {
            var entries = new MemoryDataStream(false, true);
            int written = 0;
            for (int i = beginIndex; i < _symbols.Count && written < count && written < MaxEntriesPerReply; i++)
            {
                var entry = new MemoryDataStream(false, true);
                entry.WriteString(_symbols[i].Name);
                entry.WriteUInt32((uint)i);
                entry.WriteUInt8(TypeCode(_symbols[i].DataType));
                if (_symbols[i].DataType is ArrayDescriptor)
                    entry.WriteUInt16((ushort)((ArrayDescriptor)_symbols[i].DataType).Size);
                entry.WriteUInt8(_symbols[i].Writable ? (byte)1 : (byte)0);
                entry.WriteString(_symbols[i].Units ?? string.Empty);
                if (reply.Length + 2 + entries.Length + entry.Length > BufferSize)
                    break;
                entries.WriteBytes(entry.EncodedData);
                written++;
            }
            reply.WriteUInt16((ushort)written);
            reply.WriteBytes(entries.EncodedData);
        }

        static byte TypeCode(IDataTypeDescriptor dataType)
        {
            if (dataType is BooleanDescriptor)
                return 0x00;
            if (dataType is StringDescriptor)
                return 0x01;
            var array = dataType as ArrayDescriptor;
            if (array != null)
                return (byte)(0x80 | (array.DeviceDataType.IsSigned ? 0x20 : 0x10) | array.DeviceDataType.ByteCount);
            var integer = (IntegerDescriptor)dataType;
            return (byte)((integer.IsSigned ? 0x20 : 0x10) | integer.BitCount / 8);
        }
    }
}
