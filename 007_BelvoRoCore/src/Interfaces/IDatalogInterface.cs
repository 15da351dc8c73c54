/*
 * Exposes a named Datalog, with events for an update that completes or fails with an exception.
 */
using System;
using Obtanix.Datalog;
using Obtanix.Datalog.Common;

namespace BelvoRo.Core.Interfaces
{
    public interface IDatalogInterface
    {
        event EventHandler UpdateComplete;
        event UnhandledExceptionEventHandler UpdateFailed;

        string Name { get; }
        Datalog Datalog { get; }
    }
}
