using Obtanix.DataAccess;
using Obtanix.Sid;

namespace Obtanix.Servlink
{
    public interface ISession : DataAccess.ISession
    {
        ApplicationIdentifier ApplicationId { get; }

        IConnection Connection { get; }

        /// <summary>The SID the session's parameters are described by; null until one is chosen.</summary>
        SidDocument SidDocument { get; }

        /// <summary>True when the session may read or write at the given security level.</summary>
        bool AuthorizedAt(int securityLevel);
    }
}
