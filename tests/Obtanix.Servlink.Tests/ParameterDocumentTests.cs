using System;
using System.Collections.Generic;
using System.Threading;
using Obtanix.DataAccess;
using Obtanix.Servlink.Simulation;
using Obtanix.Servlink.Tcp;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Tcp;
using Obtanix.Utility;
using Xunit;

namespace Obtanix.Servlink.Tests
{
    public class ParameterDocumentTests : IDisposable
    {
        readonly DispatcherThread _dispatcher = new DispatcherThread();
        readonly SimulatedServlinkDevice _device = new SimulatedServlinkDevice("Test app 2.1", new[]
        {
            new SimulatedServlinkDevice.Symbol("Speed", new IntegerDescriptor(16, false), false, "rpm", "900"),
            new SimulatedServlinkDevice.Symbol("Setpoint", new IntegerDescriptor(32, true), true, "rpm", "-5"),
        });
        readonly List<Session> _sessions = new List<Session>();

        public void Dispose()
        {
            _sessions.ForEach(session => session.Dispose());
            _device.Dispose();
            _dispatcher.Dispose();
        }

        /// <summary>The Setpoint parameter of the parameter document of a new session with the device.</summary>
        IBasicParameter Setpoint()
        {
            Session session = null;
            var connected = new ManualResetEvent(false);
            new ApplicationProtocolFactory().CreateSession(new NetworkProperties.DeviceIdentifier("127.0.0.1", _device.Port), _dispatcher, null,
                s => { session = s; connected.Set(); }, (e, id) => connected.Set());
            Assert.True(connected.WaitOne(10000));
            _sessions.Add(session);
            ParameterDocument document = ParameterDocument.Of(session);
            return document.Parameter((ParameterDescriptor)document.SidDocument.ParameterDescriptors[new ParameterName("Setpoint")]);
        }

        static string Read(IBasicParameter parameter)
        {
            var read = new ManualResetEvent(false);
            parameter.ValueUpdated += value => read.Set();
            parameter.UpdateValue();
            Assert.True(read.WaitOne(10000));
            return parameter.TextValue.AsString();
        }

        [Fact]
        public void TheSessionsParameterDocumentReadsAndWritesTheDevicesValues()
        {
            IBasicParameter setpoint = Setpoint();
            Assert.Equal("-5", Read(setpoint));

            bool? written = null;
            var done = new ManualResetEvent(false);
            setpoint.WriteValue(new TextValue("1234"), ok => { written = ok; done.Set(); }, 250, null);
            Assert.True(done.WaitOne(10000));

            Assert.True(written);
            Assert.Equal("1234", Read(Setpoint()));
        }
    }
}
