/*
 * Defines the CAN protocol factory. It builds sessions on a channel and reports each new session
 * or a connection failure through callbacks. It can also abort the build and set a channel's
 * message filter.
 */
using System;
using Obtanix.DataAccess;

namespace Obtanix.Can
{
    public interface ICanApplicationProtocolFactory : IApplicationProtocolFactory, IDisposable
    {
        void BuildSessions(ICanChannel channel, IProtocolProperties protocolProperties, Boolean interfaceDescriptoinRequired, Action<Exception> connectFailed, Action<ISession> sessionCreated, ContainsSessionDelegate containsSession);
        void AbortBuildingSessions();
        void ConfigureMessageFilter(ICanChannel canChannel);
    }
}
