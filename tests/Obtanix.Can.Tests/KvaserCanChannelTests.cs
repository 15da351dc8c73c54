/*
 * Drives two Kvaser CAN channels, from builders 0 and 1, which the tests expect to share one bus.
 * A frame sent on one must be seen on the other. A channel in auto-detection mode must settle on
 * the rate of a channel that answers it. A builder for a channel that does not exist must throw
 * when asked for a channel. The nested Factory does nothing, so channels can be created without
 * filters or sessions. SendUntilReceived repeats the send to cover the time the receiver needs to
 * go on bus.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Obtanix.Can;
using Obtanix.Can.Kvaser;
using Obtanix.DataAccess;
using Xunit;

namespace Obtanix.Can.Tests
{
    public class KvaserCanChannelTests
    {
        private readonly Factory mFactory = new Factory();
        /// <summary>
        /// The tests index builders 0 and 1, so at least two channels must be found.
        /// </summary>
        private readonly ICanChannelBuilder[] mBuilders = KvaserCanChannelBuilder.CreateChannelBuilders(null);

        /// <summary>Sends on one channel until the other's handler has seen a frame (its reader goes on bus on its own thread).</summary>
        private static void SendUntilReceived(ICanChannel sender, ManualResetEvent received, byte[] data)
        {
            // Makes up to 20 sends, each followed by a wait of up to 100 ms, so about two seconds
            // at most; the loop stops as soon as the event is set.
            for (int i = 0; i < 20 && !received.WaitOne(100); i++)
            {
                sender.Send(new CanIdentifier(true, 0x18DA00F1), data);
            }
            // WaitOne(0) checks the event without blocking, so the test fails if no frame arrived
            // during the tries.
            Assert.True(received.WaitOne(0));
        }

        [Fact]
        public void FrameSentOnOneChannelIsReceivedOnTheOther()
        {
            using (ICanChannel a = mBuilders[0].CreateChannel(mFactory, BaudRateMode.Baud_250KBit))
            using (ICanChannel b = mBuilders[1].CreateChannel(mFactory, BaudRateMode.Baud_250KBit))
            {
                ReceivedFrameInfo frame = null;
                var received = new ManualResetEvent(false);
                // The handler runs on the channel's reader thread, so the test waits on the event
                // before it reads frame.
                b.MessageReceived += (channel, info) => { frame = info; received.Set(); };
                SendUntilReceived(a, received, new byte[] { 1, 2, 3 });

                Assert.Equal(CanIdentifierFormat.Extended29Bit, frame.Identifier.Size);
                Assert.Equal(0x18DA00F1u, frame.Identifier.Value);
                Assert.Equal(new byte[] { 1, 2, 3 }, frame.Data);
            }
        }

        [Fact]
        public void AutoDetectionSettlesOnTheRateTheBusAnswersAt()
        {
            using (ICanChannel bus = mBuilders[1].CreateChannel(mFactory, BaudRateMode.Baud_500KBit))
            using (ICanChannel auto = mBuilders[0].CreateChannel(mFactory, BaudRateMode.AutoDetection))
            {
                var answered = new ManualResetEvent(false);
                // The 500 kbit/s channel answers every frame it gets with a non-extended frame, so
                // the auto-detecting channel sees traffic at that rate.
                bus.MessageReceived += (channel, info) => { channel.Send(new CanIdentifier(false, 0x7E8), new byte[] { 0 }); answered.Set(); };
                // Before any traffic the identifier names auto-baud mode; after the answer it must
                // report the detected 500000.
                Assert.Contains("AutoBaud", auto.Identifier);

                SendUntilReceived(auto, answered, new byte[] { 0 });

                Assert.Equal("Ch 0 : Baud 500000 : - Kvaser", auto.Identifier);
            }
        }

        [Fact]
        public void MissingChannelRefusesToWork()
        {
            // Channel index 9 is expected not to exist, and the failure must be exactly
            // System.Exception.
            Assert.Throws<Exception>(() => new KvaserCanChannelBuilder(9, "none", null).CreateChannel(mFactory, BaudRateMode.Baud_500KBit));
        }

        private class Factory : ICanApplicationProtocolFactory
        {
            public void ConfigureMessageFilter(ICanChannel canChannel) { }
            public void BuildSessions(ICanChannel channel, IProtocolProperties protocolProperties, bool interfaceDescriptoinRequired,
                Action<Exception> connectFailed, Action<ISession> sessionCreated, ContainsSessionDelegate containsSession) { }
            public void AbortBuildingSessions() { }
            public void Dispose() { }
        }
    }
}
