/*
 * Tests a trending data log against a simulated device with two read-only 16-bit parameters, Speed
 * and Load. It covers exporting samples as HTML, reading a file-backed log back when the same file
 * name is opened again, and logging again after the log is serialized and deserialized as part of
 * a document. StartLog builds a log for both parameters, and Start wires it to a simulated network
 * and a parameter registry before turning logging on. SetAndWait changes the device's values and
 * polls the log until both new values are among its samples or ten seconds pass. It does not fail
 * on timeout and leaves that to the tests' asserts.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Obtanix.DataAccess;
using Obtanix.DataAccess.Serialization;
using Obtanix.Localize;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.ToolKit;
using Obtanix.ToolKit.Tool.Trending.DataLogging;
using Xunit;

namespace Obtanix.ToolKit.Tests
{
    public class DataLogTests
    {
        static readonly ParameterDescriptor Speed = Descriptor("Speed"), Load = Descriptor("Load");
        /// <summary>
        /// The device's SID is built from the two descriptors, so it offers exactly Speed and Load.
        /// </summary>
        readonly SimulatedDevice _device = new SimulatedDevice(new SidDocument(new XElement("Sid", new XAttribute("Specification", "Test"),
            SidFileFormat.WriteDescriptor(Speed), SidFileFormat.WriteDescriptor(Load))));

        static ParameterDescriptor Descriptor(string name)
        {
            return new ParameterDescriptor(name, null, "u", Access.ReadOnly, false, new IntegerDescriptor(16, false), 0, 0, null, null, null, null, null, null);
        }

        /// <summary>A DataLog for both parameters, activated and joined to the device the way the tool host does it.</summary>
        DataLog StartLog(string fileName)
        {
            // IsFileNameChangeAllowed answers true for every name, so setting FileName in Start is
            // never vetoed.
            var dataLog = new DataLog { SampleRate = 20, IsFileNameChangeAllowed = (log, name) => true };
            foreach (var descriptor in new[] { Speed, Load })
                dataLog.AddParameterValueLog(new LocalizedString(descriptor.Name.EscapedName), new ToolParameterName(null, descriptor.Name), descriptor, null);
            return Start(dataLog, fileName);
        }

        DataLog Start(DataLog dataLog, string fileName)
        {
            var network = new SimulatedNetwork(null);
            var networkProvider = new NetworkProvider();
            var registry = new ParameterDocumentUserRegistry();
            // The steps run in this order: Activate, then an optional file name, then the network
            // and the device, then announcing the device's parameter document, and logging is
            // enabled last.
            dataLog.Activate(registry, networkProvider);
            // Null keeps the log's current file name.
            if (fileName != null)
                dataLog.FileName = fileName;
            networkProvider.SelectNetwork(network);
            network.AddDevice(new Device(_device));
            registry.ParameterDocumentAvailable(_device);
            dataLog.LoggingEnabled = true;
            return dataLog;
        }

        void SetAndWait(DataLog dataLog, string speed, string load)
        {
            _device.SetValue(Speed.Name, speed);
            _device.SetValue(Load.Name, load);
            var deadline = DateTime.Now.AddSeconds(10);
            // Polls every 10 ms and returns early only once both values have been logged.
            while (!(Logged(dataLog, Speed).Contains(speed) && Logged(dataLog, Load).Contains(load)) && DateTime.Now < deadline)
                Thread.Sleep(10);
        }

        static string[] Logged(DataLog dataLog, ParameterDescriptor descriptor)
        {
            return dataLog.GetAllSamples(new ToolParameterName(null, descriptor.Name)).Select(s => s.Value.AsString()).ToArray();
        }

        [Fact]
        public void HtmlExportHoldsTheLoggedSamplesInTimeOrder()
        {
            var dataLog = StartLog(null);
            SetAndWait(dataLog, "100", "1");
            SetAndWait(dataLog, "200", "2");
            SetAndWait(dataLog, "300", "3");
            dataLog.LoggingEnabled = false;

            var html = new MemoryStream();
            dataLog.WriteHTMLPlotData(html, dataLog.OriginalStartTime, dataLog.CurrentTimeSpan);
            string page = System.Text.Encoding.UTF8.GetString(html.ToArray());

            // Data rows: four cells each, seconds and value of Speed then of Load; a sample not yet due in a row leaves empty cells.
            var rows = Regex.Matches(page, @"<tr>((?:<td>[^<]*</td>\s*){4})</tr>").Cast<Match>()
                .Select(row => Regex.Matches(row.Groups[1].Value, "<td>([^<]*)</td>").Cast<Match>().Select(cell => cell.Groups[1].Value).ToArray())
                .Where(cells => cells.Any(cell => cell.Length > 0 && char.IsDigit(cell[0]))).ToList();
            // Samples of different times never share a row.
            Assert.All(rows, cells => Assert.True(cells[0].Length == 0 || cells[2].Length == 0 || cells[0] == cells[2]));
            // Columns 0 and 2 hold the seconds of Speed and Load, and columns 1 and 3 hold their
            // values. For each parameter the times must rise in order and the values must match
            // the log's samples in order.
            foreach (int column in new[] { 0, 2 })
            {
                var cells = rows.Where(cells => cells[column].Length > 0).ToList();
                var seconds = cells.Select(c => double.Parse(c[column], System.Globalization.CultureInfo.InvariantCulture)).ToList();
                Assert.Equal(seconds.OrderBy(s => s), seconds);
                Assert.Equal(Logged(dataLog, column == 0 ? Speed : Load), cells.Select(c => c[column + 1]));
            }
            // A value repeats in the rows while it holds, so Distinct reduces each column to the
            // three values set, in the order they were set.
            Assert.Equal(new[] { "100", "200", "300" }, rows.Select(c => c[1]).Where(v => v.Length > 0).Distinct());
            Assert.Equal(new[] { "1", "2", "3" }, rows.Select(c => c[3]).Where(v => v.Length > 0).Distinct());
            dataLog.Dispose();
        }

        [Fact]
        public void FileLogIsReadBackWhenTheFileIsOpenedAgain()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // This is a global setting: it puts the log file for the name "run" into this test's
            // own folder.
            ApplicationProperties.Singleton.DataLogFileDirectory = folder;
            var dataLog = StartLog("run");
            SetAndWait(dataLog, "100", "1");
            SetAndWait(dataLog, "200", "2");
            dataLog.LoggingEnabled = false;
            string[] speeds = Logged(dataLog, Speed);
            dataLog.Dispose();

            // Opening a log with the same name reads back the file written earlier, so its first
            // samples must equal the speeds logged then.
            dataLog = StartLog("run");
            dataLog.LoggingEnabled = false;
            Assert.Equal(speeds, Logged(dataLog, Speed).Take(speeds.Length));
            Assert.Contains("200", speeds);
            dataLog.Dispose();
        }

        [Fact]
        public void ALogReadBackFromADocumentLogsFromTheDeviceAgain()
        {
            var document = new MemoryStream();
            DataLog saved = StartLog(null);
            new BinaryFormatter().Serialize(document, saved);
            saved.Dispose();
            document.Position = 0;
            // The context travels in the StreamingContext and is signalled after Deserialize
            // returns, before the log is started again.
            var context = new DocumentSerializationContext(66);
            var dataLog = (DataLog)new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File, context)).Deserialize(document);
            context.SignalDeserializationFinished();

            // Start joins the deserialized log to a new network and registry, and the asserts
            // check that it logs new device values.
            SetAndWait(Start(dataLog, null), "700", "7");
            Assert.Contains("700", Logged(dataLog, Speed));
            Assert.Contains("7", Logged(dataLog, Load));
            dataLog.Dispose();
        }
    }
}
