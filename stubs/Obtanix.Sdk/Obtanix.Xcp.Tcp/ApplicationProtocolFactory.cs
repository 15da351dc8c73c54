// Stands in for the Obtanix SDK (Obtanix.Xcp.Tcp): XCP on a TCP/IP network. A session is made with the simulated XCP
// device listening at the device identifier's host and port (Obtanix.Xcp.Simulation.SimulatedXcpDevice), on its
// simulated memory, unlocked at the open level (0); where no such device listens, the connection is refused.
using System;
using System.ComponentModel;
using System.Net.Sockets;
using Obtanix.DataAccess;
using Obtanix.Tcp;
using Obtanix.Xcp.Simulation;

namespace Obtanix.Xcp.Tcp
{
    public class ApplicationProtocolFactory : ITcpApplicationProtocolFactory
    {
        public void CreateSession(NetworkProperties.DeviceIdentifier deviceId, ISynchronizeInvoke synchronizingObject,
            CredentialsRequiredDelegate credentialsRequired, Action<ISession> sessionCreated, Action<Exception, string> failed)
        {
            synchronizingObject.BeginInvoke((Action)(() =>
            {
                SimulatedXcpDevice device = SimulatedXcpDevice.At(deviceId.Host, deviceId.Port);
                if (device != null)
                    sessionCreated(new Session(device.Connection, 0));
                else
                    failed(new SocketException((int)SocketError.ConnectionRefused), deviceId.ToString());
            }), null);
        }
    }
}
