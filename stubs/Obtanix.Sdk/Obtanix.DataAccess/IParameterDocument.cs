// Stands in for the Obtanix SDK (Obtanix.DataAccess): the parameters of one device application within a session.
using System;
using System.ComponentModel;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public interface IParameterDocument
    {
        ISession Session { get; }

        ParameterWriteScheduler ParameterWriteScheduler { get; }

        /// <summary>The SID the document's parameters are described by.</summary>
        ISidDocument SidDocument { get; }

        /// <summary>The parameter for the descriptor, or null when the document has none.</summary>
        IBasicParameter Parameter(ParameterDescriptor descriptor);

        /// <summary>The lookup table of that name, or null when the document has none.</summary>
        LookupTableParameter GetTableParameter(ParameterName name);

        /// <summary>
        /// Saves the device's values to its non-volatile memory; the outcome arrives on synchronizingObject through
        /// finished or failed. A device that does not permit the save now asks through prompt (a message, a
        /// confirmation and the action that enables it) or reports disabled.
        /// </summary>
        void SaveValues(Action finished, Action<string> failed, Action<string, string, Action> prompt,
            Action<string, Action> confirm, Action<string> disabled, ISynchronizeInvoke synchronizingObject);

        /// <summary>Stops a save that has not finished; it then reports nothing.</summary>
        void CancelSave();
    }
}
