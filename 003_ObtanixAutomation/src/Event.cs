// Written for this build: Automation's own Event, missing from the first commit: one event held by a device (EventValue).
using System;

namespace Obtanix.Automation
{
    public class Event
    {
        public Event(string name, bool isActive, bool isLatched)
        {
            Name = name;
            IsActive = isActive;
            IsLatched = isLatched;
        }

        public string Name { get; }

        public bool IsActive { get; }

        public bool IsLatched { get; }

        public override string ToString()
        {
            return Name + (IsActive ? " active" : " inactive") + (IsLatched ? ", latched" : string.Empty);
        }
    }
}
