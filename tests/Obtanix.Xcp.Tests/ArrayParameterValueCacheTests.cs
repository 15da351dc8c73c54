/*
 * Checks a cache over a six-element UInt16 array parameter read and written through a simulated
 * connection whose Memory is inspected directly. Commands are queued and only run on RunQueued, so
 * each test runs the queue after every cache call. Writes are checked at element byte addresses,
 * for failure reporting with a reread of the device, and for values too wide for the element type.
 * A last test exercises every HasFlag overload of BitMaskParametersHelper by reflection.
 */
using System;
using System.Linq;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Sid.Descriptors.Addresses;
using Obtanix.Xcp.Command;
using Xunit;

namespace Obtanix.Xcp.Tests
{
    public class ArrayParameterValueCacheTests
    {
        private readonly Connection mConnection = new Connection(32, false, 4, 0);

        /// <summary>
        /// The initial read completes only through RunQueued, so the returned cache already holds
        /// the device's values.
        /// </summary>
        private ArrayParameterValueCache Cache(uint address)
        {
            var descriptor = new ParameterDescriptor("Gains", new CommunicationProperties { XcpAddress = address }, new ArrayDescriptor(DeviceDataType.UInt16, 6), 0, 0);
            var cache = new ArrayParameterValueCache(new Session(mConnection, 0), descriptor);
            cache.UpdateValue();
            mConnection.RunQueued();
            return cache;
        }

        private static TextValue[] Values(params string[] texts)
        {
            return texts.Select(t => new TextValue(t)).ToArray();
        }

        [Fact]
        public void BlockWriteLandsAtElementAddressesAndReadsBack()
        {
            var cache = Cache(8);
            bool? finished = null;
            cache.WriteValues(2, Values("1", "258", "65535"), ok => finished = ok, 100);
            mConnection.RunQueued();

            Assert.True(finished);
            // Elements are 2 bytes from base 8, so index 2 starts at 12: 1 is 0,1; 258 (0x0102) is
            // 1,2; 65535 is 255,255 in bytes 12 to 17, while bytes 8 to 11 and 18 to 20 stay 0.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 1, 1, 2, 255, 255, 0, 0, 0 }, mConnection.Memory.Skip(8).Take(13));
            // A fresh cache over the same address reads the written elements back from memory.
            Assert.Equal(new[] { "0", "0", "1", "258", "65535", "0" }, Cache(8).TextValue.Elements.Select(v => v.AsString()));
        }

        [Fact]
        public void FailedWriteReportsFalseAndRereadsTheDevice()
        {
            var cache = Cache(20);
            bool? finished = null;
            // Element 5 of the array at 20 occupies bytes 30 and 31, so this byte makes it read as
            // 7, set behind the cache's back after its first read.
            mConnection.Memory[31] = 7;
            // Two values from index 5 reach past the last of the six elements.
            cache.WriteValues(5, Values("1", "2"), ok => finished = ok, 100);
            mConnection.RunQueued();

            Assert.False(finished);
            Assert.False(cache.IsWriting);
            // The cache could only see 7 by rereading the device after the failed write.
            Assert.Equal("7", cache.GetElementValue(5).AsString());
        }

        [Fact]
        public void AValueTooWideForTheElementTypeIsRefused()
        {
            var cache = Cache(20);
            bool? finished = null;
            // 65536 is one more than the UInt16 maximum, and the bytes at 20 and 21 must stay
            // zero.
            cache.WriteValues(0, Values("65536"), ok => finished = ok, 100);
            mConnection.RunQueued();

            Assert.False(finished);
            Assert.Equal(new byte[2], mConnection.Memory.Skip(20).Take(2));
        }

        [Fact]
        public void EachHasFlagHelperNeedsAllBitsOfItsQuery()
        {
            var helpers = typeof(BitMaskParametersHelper).GetMethods().Where(m => m.Name == "HasFlag").ToList();
            // Twenty distinct flag enum types must each have their own overload.
            Assert.Equal(20, helpers.Select(m => m.GetParameters()[0].ParameterType).Distinct().Count());
            foreach (var helper in helpers)
            {
                Type flags = helper.GetParameters()[0].ParameterType;
                Func<int, int, bool> hasFlag = (item, query) => (bool)helper.Invoke(null, new[] { Enum.ToObject(flags, item), Enum.ToObject(flags, query) });
                // With item 0x05 (bits 1 and 4), queries 0x04, 0x05 and 0 succeed, while 0x02 and
                // 0x03 ask for a bit the item lacks.
                Assert.True(hasFlag(0x05, 0x04) && hasFlag(0x05, 0x05) && hasFlag(0x05, 0));
                Assert.False(hasFlag(0x05, 0x02) || hasFlag(0x05, 0x03));
            }
        }
    }
}
