/*
 * Starts a simulated device with five symbols on this machine and connects a session to it over
 * TCP. It then builds a SID document from the device's symbol table and prints its parameters,
 * sorted by Servlink handle. The session and SID results arrive through callbacks while the main
 * thread waits on a ManualResetEvent for up to 30 seconds. The success, error and connect-failure
 * callbacks each set that event. exitCode becomes 0 only in the SID-built callback.
 */
using System;
using System.Linq;
using System.Threading;
using Obtanix.Servlink;
using Obtanix.Servlink.Simulation;
using Obtanix.Servlink.Tcp;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Tcp;
using Obtanix.Utility;

namespace ServlinkExample
{
    /// <summary>
    /// 005: connects over TCP to a stood-in Servlink device on this machine and builds the SID
    /// document from the device's symbol table. Arguments: [host port] of another device (default:
    /// the stand-in on 127.0.0.1).
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            var device = new SimulatedServlinkDevice("GAC-T demo 1.0", new[]
            {
                new SimulatedServlinkDevice.Symbol("EngineSpeed", new IntegerDescriptor(16, false), false, "rpm", "1500"),
                new SimulatedServlinkDevice.Symbol("SpeedSetpoint", new IntegerDescriptor(16, false), true, "rpm", "1800"),
                new SimulatedServlinkDevice.Symbol("OilPressure", new IntegerDescriptor(16, true), false, "kPa", "420"),
                new SimulatedServlinkDevice.Symbol("AlarmActive", new BooleanDescriptor(), false, "", "False"),
                new SimulatedServlinkDevice.Symbol("UnitName", new StringDescriptor(), true, "", "Genset 1"),
            }) { MaxEntriesPerReply = 2 };
            var deviceId = new NetworkProperties.DeviceIdentifier(args.Length > 1 ? args[0] : "127.0.0.1", args.Length > 1 ? int.Parse(args[1]) : device.Port);
            var dispatcher = new DispatcherThread();
            var done = new ManualResetEvent(false);
            int exitCode = 1;

            Console.WriteLine("Connecting to " + deviceId);
            new ApplicationProtocolFactory().CreateSession(deviceId, dispatcher, null, session =>
            {
                Console.WriteLine("Connected; application " + session.ApplicationId);
                // The progress callback prints how many symbols have been read of the total and
                // returns false each time.
                ServlinkSidDocument.CreateSidFromSymbolTable(session,
                    (total, count) => { Console.WriteLine("  symbol table: {0} of {1}", count, total); return false; },
                    (sid, warnings) =>
                    {
                        Console.WriteLine("SID of {0}: {1} parameters", sid.Specification, sid.ParameterDescriptors.Count);
                        // Sorting by ServlinkHandle prints the parameters in handle order rather
                        // than in dictionary order.
                        foreach (ParameterDescriptor parameter in sid.ParameterDescriptors.Values.Cast<ParameterDescriptor>().OrderBy(p => p.CommunicationProperties.ServlinkHandle))
                            Console.WriteLine("  {0,-14} handle {1}  {2,-24} {3,-10} {4}", parameter.Name, parameter.CommunicationProperties.ServlinkHandle,
                                parameter.DataTypeDescriptor.GetType().Name, parameter.Access, parameter.Units);
                        warnings.ForEach(Console.WriteLine);
                        // exitCode is set before done.Set, so the main thread reads 0 once the
                        // wait succeeds.
                        exitCode = 0;
                        // Both the success and the error paths dispose the session before
                        // signalling the main thread.
                        session.Dispose();
                        done.Set();
                    },
                    error => { Console.WriteLine("Error: " + error); session.Dispose(); done.Set(); });
            }, (e, id) => { Console.WriteLine("Could not connect to {0}: {1}", id, e.Message); done.Set(); });

            // On a timeout exitCode stays 1, and the device and dispatcher are still disposed
            // below.
            if (!done.WaitOne(TimeSpan.FromSeconds(30)))
                Console.WriteLine("No answer from " + deviceId);
            device.Dispose();
            dispatcher.Dispose();
            return exitCode;
        }
    }
}
