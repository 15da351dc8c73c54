/*
 * Runs two separate demos. The first attaches two simulated parameters to a DataLog and sets the
 * device to three value pairs about 450 ms apart. It then writes the HTML plot data for the whole
 * logged span to a memory stream and prints it as UTF-8 text. The second stores two
 * pixel-identical 4x4 green bitmaps under different names in one SerializationInfo. It
 * deserializes both through one LegacyUIDeserializer and context and prints whether the two
 * results are the same object.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using Obtanix.DataAccess;
using Obtanix.Localize;
using Obtanix.Sid.Descriptors;
using Obtanix.ToolKit.LegacyUISerialization;
using Obtanix.ToolKit.Tool.Serialization;
using Obtanix.ToolKit.Tool.Trending.DataLogging;

namespace ToolKitExample
{
    /// <summary>
    /// 008: a DataLog logs two parameters of a stood-in device and writes the HTML table.
    /// 004: LegacyUIDeserializer reads two equal images and gets one shared instance.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            // The temperature descriptor differs from the speed descriptor only in the second
            // IntegerDescriptor argument, and it is later given the negative value -5.
            var speed = Descriptor("EngineSpeed", "rpm", new IntegerDescriptor(16, false));
            var temperature = Descriptor("CoolantTemperature", "degC", new IntegerDescriptor(16, true));
            var device = new SimulatedDevice();
            var network = new SimulatedNetwork(null);
            var networkProvider = new NetworkProvider();
            var registry = new ParameterDocumentUserRegistry();

            var dataLog = new DataLog { SampleRate = 200 };
            dataLog.AddParameterValueLog(new LocalizedString("Engine speed"), new ToolParameterName(null, speed.Name), speed, null);
            dataLog.AddParameterValueLog(new LocalizedString("Coolant temperature"), new ToolParameterName(null, temperature.Name), temperature, null);
            // The value logs are added before Activate. The network, the device and the registry
            // announcement follow in this order.
            dataLog.Activate(registry, networkProvider);
            networkProvider.SelectNetwork(network);
            network.AddDevice(new Device(device));
            registry.ParameterDocumentAvailable(device);

            // Logging is enabled only around the three value changes and disabled before the data
            // is written out.
            dataLog.LoggingEnabled = true;
            foreach (var values in new[] { new[] { "800", "-5" }, new[] { "1500", "20" }, new[] { "2200", "65" } })
            {
                device.SetValue(speed.Name, values[0]);
                device.SetValue(temperature.Name, values[1]);
                // Each pair is held for 450 ms, about 1.35 s in all.
                Thread.Sleep(450);
            }
            dataLog.LoggingEnabled = false;

            using (var html = new MemoryStream())
            {
                // The table covers the log from OriginalStartTime over CurrentTimeSpan, so all
                // logged samples are included.
                dataLog.WriteHTMLPlotData(html, dataLog.OriginalStartTime, dataLog.CurrentTimeSpan);
                Console.WriteLine(System.Text.Encoding.UTF8.GetString(html.ToArray()));
            }
            dataLog.Dispose();

            var deserializer = new LegacyUIDeserializer();
            var context = new ToolKitDocumentSerializationContext(40, deserializer);
            var info = new SerializationInfo(typeof(object), new FormatterConverter());
            AddImage(info, "Image0", "green.png");
            AddImage(info, "Image1", "green-copy.png");
            var first = deserializer.DeserializeImage("Image0", info, context);
            var second = deserializer.DeserializeImage("Image1", info, context);
            // ReferenceEquals tests object identity, not equal pixels, so "True" means the
            // deserializer returned one shared instance for both fields.
            Console.WriteLine("Image0 '{0}' {1}x{2}, Image1 is the same instance: {3}", first.Name, first.Width, first.Height, ReferenceEquals(first, second));
        }

        /// <summary>
        /// Builds a read-only parameter descriptor with the given name, units and data type; the
        /// other constructor arguments are null, false or 0.
        /// </summary>
        static ParameterDescriptor Descriptor(string name, string units, IDataTypeDescriptor dataType)
        {
            return new ParameterDescriptor(name, null, units, Access.ReadOnly, false, dataType, 0, 0, null, null, null, null, null, null);
        }

        /// <summary>
        /// A picture as a version 25-60 tool document stores it: the image and its name beside it.
        /// </summary>
        static void AddImage(SerializationInfo info, string field, string name)
        {
            // Every call makes an identical 4x4 bitmap filled with green, so the two stored images
            // differ only in their names.
            var bitmap = new Bitmap(4, 4);
            using (var graphics = Graphics.FromImage(bitmap))
                graphics.Clear(Color.Green);
            // Keys are the field name plus a suffix, e.g. "Image0.Image" and "Image0.ImageName";
            // the image is stored with the declared type Image.
            info.AddValue(field + ".Image", bitmap, typeof(Image));
            info.AddValue(field + ".ImageName", name);
        }
    }
}
