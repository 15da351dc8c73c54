// Stands in for the Obtanix SDK (Obtanix.Servlink.Serial): starts the shared serial host program, which owns the
// serial ports, and connects to it. No such host program runs on this machine: the host's line is the stood-in Servlink
// device put on it (SimulatedServlinkDevice.AttachToSerialLine), in process in place of a port; with none there is no
// client (null), and no serial network is offered.
using System;
using System.ComponentModel;
using Obtanix.DataAccess;

namespace Obtanix.Servlink.Serial
{
    public static class SharedSerialHostActivation
    {
        /// <summary>The device on the line: it answers each request (null: no answer).</summary>
        internal static Func<byte[], byte[]> Line;

        public static SharedSerialClient ActivateHostSync(ISynchronizeInvoke synchronizingObject)
        {
            Func<byte[], byte[]> line = Line;
            return line == null ? null : new SharedSerialClient(line, synchronizingObject);
        }
    }
}
