using System;
using System.ComponentModel;
using System.IO;
using Obtanix.DataAccess;
using Obtanix.Sid;
using Obtanix.Tcp;

namespace Obtanix.Servlink.Tcp
{
    public class ApplicationProtocolFactory : ITcpApplicationProtocolFactory
    {
        /// <summary>
        /// Connects to the device (through SSH when its port 22 answers and credentialsRequired
        /// supplies an account) and hands the session, with its SID and parameter document, to
        /// sessionCreated on the synchronizing object. The builder keeps retrying until it connects;
        /// failed is told when the user refuses credentials or the device's SID cannot be read.
        /// </summary>
        public void CreateSession(NetworkProperties.DeviceIdentifier deviceId, ISynchronizeInvoke synchronizingObject,
            CredentialsRequiredDelegate credentialsRequired, Action<Session> sessionCreated, Action<Exception, string> failed)
        {
            var builder = new ConnectionBuilder(deviceId, failed, synchronizingObject);
            builder.CreateConnection(connection => synchronizingObject.BeginInvoke((Action)(() =>
                ReadSid(new Session(connection, ((Connection)connection).ApplicationIdentifier, builder), deviceId.ToString(), sessionCreated, failed)), new object[0]),
                credentialsRequired, status => { });
        }

        void ITcpApplicationProtocolFactory.CreateSession(NetworkProperties.DeviceIdentifier deviceId, ISynchronizeInvoke synchronizingObject,
            CredentialsRequiredDelegate credentialsRequired, Action<DataAccess.ISession> sessionCreated, Action<Exception, string> failed)
        {
            CreateSession(deviceId, synchronizingObject, credentialsRequired, sessionCreated, failed);
        }

        /// <summary>
        /// The session's SID is the one the device's symbol table describes; the session's parameter
        /// document is made of it. A table that cannot be read ends the session and fails.
        /// </summary>
        internal static void ReadSid(Session session, string device, Action<Session> sessionCreated, Action<Exception, string> failed)
        {
            Action<DataAccess.ISession> lost = ended => failed(new IOException("The connection to the device was lost."), device);
            session.Disposed += lost;
            ServlinkSidDocument.CreateSidFromSymbolTable(session, null, (sid, warnings) =>
            {
                session.Disposed -= lost;
                session.SidDocument = new SidDocument(sid);
                ParameterDocument.Create(session, sid);
                sessionCreated(session);
            }, error =>
            {
                session.Disposed -= lost;
                session.Dispose();
                failed(new InvalidDataException(error), device);
            });
        }
    }
}
