using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Obtanix.Can;
using Obtanix.Can.Kvaser;
using Obtanix.DataAccess;

namespace ObtanixCanExample
{
    /// <summary>
    /// Lists the Kvaser channels (the two virtual channels of the CANlib stand-in), opens two at 500 kbit/s, sends a
    /// frame on the first and prints what the second receives.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var host = new Host();
            ICanChannelBuilder[] builders = KvaserCanChannelBuilder.CreateChannelBuilders(host);
            foreach (ICanChannelBuilder builder in builders)
            {
                Console.WriteLine("Channel: " + builder.CanChannelIdentifier);
            }

            using (ICanChannel sender = builders[0].CreateChannel(host, BaudRateMode.Baud_500KBit))
            using (ICanChannel receiver = builders[1].CreateChannel(host, BaudRateMode.Baud_500KBit))
            {
                Console.WriteLine("Opened " + sender.Identifier + " and " + receiver.Identifier);
                var received = new ManualResetEvent(false);
                receiver.MessageReceived += (channel, frame) =>
                {
                    Console.WriteLine("{0} received {1}: {2}", channel.Identifier, frame.Identifier, BitConverter.ToString(frame.Data));
                    received.Set();
                };
                // The receiving channel's reader goes on bus on its own thread, so the frame is sent again until it arrives.
                for (int i = 0; i < 20 && !received.WaitOne(100); i++)
                {
                    sender.Send(new CanIdentifier(false, 0x7E0), new byte[] { 0x02, 0x10, 0x03 });
                }
            }
        }

        /// <summary>
        /// The owner's part: runs marshalled calls on the thread pool (a console program has no UI thread) and
        /// stands for a protocol layer that builds no sessions and leaves the channel unfiltered.
        /// </summary>
        private class Host : ISynchronizeInvoke, ICanApplicationProtocolFactory
        {
            public bool InvokeRequired
            {
                get { return true; }
            }

            public IAsyncResult BeginInvoke(Delegate method, object[] args)
            {
                return Task.Run(() => method.DynamicInvoke(args));
            }

            public object EndInvoke(IAsyncResult result)
            {
                return ((Task<object>)result).Result;
            }

            public object Invoke(Delegate method, object[] args)
            {
                return EndInvoke(BeginInvoke(method, args));
            }

            public void ConfigureMessageFilter(ICanChannel canChannel)
            {
            }

            public void BuildSessions(ICanChannel channel, IProtocolProperties protocolProperties, bool interfaceDescriptoinRequired,
                                      Action<Exception> connectFailed, Action<ISession> sessionCreated, ContainsSessionDelegate containsSession)
            {
                connectFailed(new NotSupportedException("This example builds no sessions."));
            }

            public void AbortBuildingSessions()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
