// Stands in for the Obtanix SDK (Obtanix.Xcp.Tcp): XCP on a TCP/IP network. This build has no XCP-over-TCP/IP
// transport (the XCP stand-in works on a simulated device memory), so a session request fails, saying so.
using System;
using System.ComponentModel;
using Obtanix.DataAccess;
using Obtanix.Tcp;

namespace Obtanix.Xcp.Tcp
{
    public class ApplicationProtocolFactory : ITcpApplicationProtocolFactory
    {
        public void CreateSession(NetworkProperties.DeviceIdentifier deviceId, ISynchronizeInvoke synchronizingObject,
            CredentialsRequiredDelegate credentialsRequired, Action<ISession> sessionCreated, Action<Exception, string> failed)
        {
            synchronizingObject.BeginInvoke((Action)(() =>
                failed(new NotSupportedException("XCP over TCP/IP is not part of this build."), deviceId.ToString())), null);
        }
    }
}
