// Stands in for the Obtanix SDK (Obtanix.Xcp): an XCP session with one device, over a Connection, unlocked up to
// one security level.
using System;
using Obtanix.DataAccess;

namespace Obtanix.Xcp
{
    public class Session : ISession
    {
        private readonly int mSecurityLevel;

        public Session(Connection connection, int securityLevel)
        {
            Connection = connection;
            mSecurityLevel = securityLevel;
        }

        public Connection Connection { get; }

        public bool IsConnected
        {
            get { return Connection != null; }
        }

        /// <summary>True when the session is unlocked at the given security level or a higher one.</summary>
        public bool AuthorizedAt(int securityLevel)
        {
            return securityLevel <= mSecurityLevel;
        }

        public event Action<ISession> Disposed;

        public event Action<ISession> Reconnecting;
    }
}
