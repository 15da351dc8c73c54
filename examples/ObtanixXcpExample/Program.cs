using System;
using System.Linq;
using Obtanix.DataAccess;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Sid.Descriptors.Addresses;
using Obtanix.Xcp;

namespace ObtanixXcpExample
{
    /// <summary>
    /// Caches an array parameter of eight 16-bit elements at address 0x40 of a (simulated) device over an XCP
    /// session, writes three elements, reads the array back and prints it.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var connection = new Connection(256, true, 4, 1);
            var descriptor = new ParameterDescriptor("Calibration.Gains", new CommunicationProperties { XcpAddress = 0x40 },
                                                     new ArrayDescriptor(DeviceDataType.Int16, 8), 0, 0);
            var cache = new ArrayParameterValueCache(new Session(connection, 0), descriptor);
            cache.ValueUpdated += value => Console.WriteLine("Cached: " + string.Join(" ", Enumerable.Range(0, 8).Select(i => cache.GetElementValue((uint)i).AsString())));

            cache.UpdateValue();
            connection.RunQueued();

            TextValue[] values = { new TextValue("100"), new TextValue("-200"), new TextValue("300") };
            cache.WriteValues(2, values, succeeded => Console.WriteLine("Wrote elements 2-4: " + succeeded), 100);
            connection.RunQueued();
            Console.WriteLine("Device memory 0x40-0x4F: " + BitConverter.ToString(connection.Memory, 0x40, 16));

            cache.UpdateValue();
            connection.RunQueued();
        }
    }
}
