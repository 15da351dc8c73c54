// Stands in for the Obtanix SDK (Obtanix.DataAccess): the base of a protocol's event list parameter: it keeps the list, reads it on request and tells listeners when it changed.
using System;
using Obtanix.DataAccess.ParameterInformation;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public abstract class EventStatusParameter : IEventStatusParameter
    {
        protected EventStatusParameter(ISession session, EventStatusDescriptor descriptor)
        {
            Session = session;
            Descriptor = descriptor;
            IsInitialRead = true;
        }

        /// <summary>Raised after a read; the flag tells whether the list was read anew.</summary>
        public event Action<IEventStatusParameter, bool> StatusChanged;

        public ISession Session { get; }

        public EventStatusDescriptor Descriptor { get; }

        public StructureCollection Values { get; } = new StructureCollection();

        protected bool HasStatusChangedListeners
        {
            get { return StatusChanged != null; }
        }

        /// <summary>True until the whole list has been read once.</summary>
        protected bool IsInitialRead { get; set; }

        protected abstract bool IsUpdating { get; }

        /// <summary>Starts a read of the list unless one is under way.</summary>
        public void UpdateValue()
        {
            if (!IsUpdating)
                BeginReadEventsState();
        }

        protected void SignalUpdated(bool listChanged)
        {
            StatusChanged?.Invoke(this, listChanged);
        }

        protected abstract void AbortReadRequest();

        protected abstract void Command(EventStatusDescriptor.CommandDescriptor command, int eventId);

        protected abstract void BeginCommand(EventStatusDescriptor.CommandDescriptor command);

        protected abstract void BeginReadEventsState();
    }
}
