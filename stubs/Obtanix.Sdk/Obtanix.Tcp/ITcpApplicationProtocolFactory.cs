// Stands in for the Obtanix SDK (Obtanix.Tcp): a protocol that makes sessions with devices on a TCP/IP network.
using System;
using System.ComponentModel;
using Obtanix.DataAccess;

namespace Obtanix.Tcp
{
    public interface ITcpApplicationProtocolFactory
    {
        /// <summary>
        /// Connects to the device and hands the session to sessionCreated on the synchronizing object, or tells
        /// failed why it could not (with the device's name).
        /// </summary>
        void CreateSession(NetworkProperties.DeviceIdentifier deviceId, ISynchronizeInvoke synchronizingObject,
            CredentialsRequiredDelegate credentialsRequired, Action<ISession> sessionCreated, Action<Exception, string> failed);
    }
}
