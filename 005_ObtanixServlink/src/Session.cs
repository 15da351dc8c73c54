using System;
using Obtanix.DataAccess;
using Obtanix.Sid;

namespace Obtanix.Servlink
{
    /// <summary>
    /// A session over a connection to a device; it ends (Disposed) when the connection fails or it
    /// is disposed. The session does not log in at a security level: it is authorized only at the
    /// open level, 0.
    /// </summary>
    public class Session : ISession, IDisposable
    {
        readonly IConnection _connection;
        readonly IDisposable _connectionBuilder;
        bool _isConnected = true;

        public Session(IConnection connection, ApplicationIdentifier applicationId, IDisposable connectionBuilder)
        {
            _connection = connection;
            ApplicationId = applicationId;
            _connectionBuilder = connectionBuilder;
            _connection.CommunicationFailed += Dispose;
            _connection.ReconnectionStarted += () => Reconnecting?.Invoke(this);
        }

        public event Action<DataAccess.ISession> Disposed;
        public event Action<DataAccess.ISession> Reconnecting;

        public ApplicationIdentifier ApplicationId { get; }

        public IConnection Connection
        {
            get { return _connection; }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
        }

        public SidDocument SidDocument { get; set; }

        public bool AuthorizedAt(int securityLevel)
        {
            return securityLevel <= 0;
        }

        public void Dispose()
        {
            if (!_isConnected)
                return;
            _isConnected = false;
            _connection.Dispose();
            _connectionBuilder?.Dispose();
            Disposed?.Invoke(this);
        }
    }
}
