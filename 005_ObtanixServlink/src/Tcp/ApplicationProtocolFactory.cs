using System;
using System.ComponentModel;
using Obtanix.DataAccess;
using Obtanix.Tcp;

namespace Obtanix.Servlink.Tcp
{
    public class ApplicationProtocolFactory : ITcpApplicationProtocolFactory
    {
        /// <summary>
        /// Connects to the device (through SSH when its port 22 answers and credentialsRequired
        /// supplies an account) and hands the session to sessionCreated on the synchronizing
        /// object. The builder keeps retrying until it connects; failed is told when the user
        /// refuses credentials.
        /// </summary>
        public void CreateSession(NetworkProperties.DeviceIdentifier deviceId, ISynchronizeInvoke synchronizingObject,
            CredentialsRequiredDelegate credentialsRequired, Action<Session> sessionCreated, Action<Exception, string> failed)
        {
            var builder = new ConnectionBuilder(deviceId, failed, synchronizingObject);
            builder.CreateConnection(connection => synchronizingObject.BeginInvoke((Action)(() =>
                sessionCreated(new Session(connection, ((Connection)connection).ApplicationIdentifier, builder))), new object[0]),
                credentialsRequired, status => { });
        }

        void ITcpApplicationProtocolFactory.CreateSession(NetworkProperties.DeviceIdentifier deviceId, ISynchronizeInvoke synchronizingObject,
            CredentialsRequiredDelegate credentialsRequired, Action<DataAccess.ISession> sessionCreated, Action<Exception, string> failed)
        {
            CreateSession(deviceId, synchronizingObject, credentialsRequired, sessionCreated, failed);
        }
    }
}
