/*
 * Builds a SID document from the symbol table of a simulated Servlink device over TCP, then reads
 * and writes a parameter through sessions' parameter documents. The device's table has four
 * entries with Speed twice and allows three entries per reply. Reading the table therefore takes
 * more than one reply and runs into the duplicate rule. Connect opens a session on the shared
 * dispatcher thread and waits until either of its callbacks runs. CreateSidFromSymbolTable reports
 * progress, then calls back with either a document and warnings or an error message. Two tests set
 * the device to fail or to stay silent and check which callback, if any, runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class ServlinkSidDocumentTests : IDisposable
    {
        readonly DispatcherThread _dispatcher = new DispatcherThread();
        /// <summary>
        /// Setpoint is the second entry, at index 1, and is read-write. The Boolean Speed entry
        /// repeats an earlier name.
        /// </summary>
        readonly SimulatedServlinkDevice _device = new SimulatedServlinkDevice("Test app 2.1", new[]
        {
            new SimulatedServlinkDevice.Symbol("Speed", new IntegerDescriptor(16, false), false, "rpm", "900"),
            new SimulatedServlinkDevice.Symbol("Setpoint", new IntegerDescriptor(32, true), true, "rpm", "-5"),
            new SimulatedServlinkDevice.Symbol("Speed", new BooleanDescriptor(), false, "", "True"),
            new SimulatedServlinkDevice.Symbol("Name", new StringDescriptor(), true, "", "unit"),
        }) { MaxEntriesPerReply = 3 };

        public void Dispose()
        {
            // The device is disposed before the dispatcher thread the sessions run on.
            _device.Dispose();
            _dispatcher.Dispose();
        }

        Session Connect()
        {
            Session session = null;
            var connected = new ManualResetEvent(false);
            new ApplicationProtocolFactory().CreateSession(new NetworkProperties.DeviceIdentifier("127.0.0.1", _device.Port), _dispatcher, null,
                s => { session = s; connected.Set(); }, (e, id) => connected.Set());
            Assert.True(connected.WaitOne(10000));
            return session;
        }

        [Fact]
        public void ReportsProgressAndFinishesWithTheDevicesParameters()
        {
            var progress = new List<string>();
            ISidDocument sid = null;
            List<string> warnings = null;
            var done = new ManualResetEvent(false);
            Session session = Connect();

            ServlinkSidDocument.CreateSidFromSymbolTable(session, (total, count) => { progress.Add(count + "/" + total); return false; },
                (document, w) => { sid = document; warnings = w; done.Set(); }, error => done.Set());

            Assert.True(done.WaitOne(10000));
            // Progress starts at 0 of 4 and goes up by one per entry, even though each reply holds
            // at most three entries.
            Assert.Equal(new[] { "0/4", "1/4", "2/4", "3/4", "4/4" }, progress);
            Assert.Equal("Test app 2.1", sid.Specification);
            var parameters = sid.ParameterDescriptors.Values.Cast<ParameterDescriptor>().ToDictionary(p => p.Name.EscapedName);
            // Only three names remain for four entries because the repeated Speed is dropped.
            Assert.Equal(new[] { "Name", "Setpoint", "Speed" }, parameters.Keys.OrderBy(k => k));
            Assert.Equal(Access.ReadWrite, parameters["Setpoint"].Access);
            // Setpoint's handle is 1, the same as its index in the table.
            Assert.Equal(1u, parameters["Setpoint"].CommunicationProperties.ServlinkHandle);
            // The first Speed entry, the 16-bit integer, is kept; the later Boolean one is ignored
            // and produces the warning.
            Assert.IsType<IntegerDescriptor>(parameters["Speed"].DataTypeDescriptor);
            Assert.Equal(new[] { "Duplicate symbol table entry ignored: Speed" }, warnings);
            session.Dispose();
        }

        /// <summary>The Setpoint parameter of the parameter document of the session, made by 005's ParameterBuilder.</summary>
        static IBasicParameter Setpoint(Session session)
        {
            ParameterDocument document = ParameterDocument.Of(session);
            return document.Parameter((ParameterDescriptor)document.SidDocument.ParameterDescriptors[new ParameterName("Setpoint")]);
        }

        static string Read(IBasicParameter parameter)
        {
            var read = new ManualResetEvent(false);
            // The handler is subscribed before the value is requested, so a quick update is not
            // missed.
            parameter.ValueUpdated += value => read.Set();
            parameter.UpdateValue();
            Assert.True(read.WaitOne(10000));
            return parameter.TextValue.AsString();
        }

        [Fact]
        public void TheSessionsParameterDocumentReadsAndWritesTheDevicesValues()
        {
            using (Session session = Connect())
            using (Session other = Connect())
            {
                IBasicParameter setpoint = Setpoint(session);
                Assert.Equal("-5", Read(setpoint));

                bool? written = null;
                var done = new ManualResetEvent(false);
                // The callback receives whether the device accepted the write.
                setpoint.WriteValue(new TextValue("1234"), ok => { written = ok; done.Set(); }, 250, null);
                Assert.True(done.WaitOne(10000));

                Assert.True(written);
                // Reading through a second session shows that the value was stored in the device,
                // not only in the first session's document.
                Assert.Equal("1234", Read(Setpoint(other)));
            }
        }

        [Fact]
        public void ReportsAnErrorWhenTheDeviceAnswersWithAFailureCode()
        {
            Session session = Connect();
            // With a failure code set, the device answers the first request, GetSymbolTableSize,
            // with a failure; only the error callback may run.
            _device.FailureCode = 4;
            string error = null;
            bool finished = false;
            var done = new ManualResetEvent(false);

            ServlinkSidDocument.CreateSidFromSymbolTable(session, (total, count) => false, (document, w) => { finished = true; done.Set(); },
                message => { error = message; done.Set(); });

            Assert.True(done.WaitOne(10000));
            Assert.False(finished);
            Assert.Equal("GetSymbolTableSize request failed.", error);
            session.Dispose();
        }

        [Fact]
        public void ARequestWithNoReplyTimesOutAndEndsTheSession()
        {
            Session session = Connect();
            // A silent device never answers, so the request times out and the session disposes
            // itself; neither result callback runs.
            _device.Silent = true;
            bool answered = false;
            var ended = new ManualResetEvent(false);
            session.Disposed += s => ended.Set();

            ServlinkSidDocument.CreateSidFromSymbolTable(session, (total, count) => false, (document, w) => answered = true, message => answered = true);

            Assert.True(ended.WaitOne(10000));
            Assert.False(session.IsConnected);
            Assert.False(answered);
        }
    }
}
