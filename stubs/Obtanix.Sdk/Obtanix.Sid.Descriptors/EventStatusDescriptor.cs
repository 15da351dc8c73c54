// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of an event list parameter: where its list, state, selector and command live, its attributes and commands.
using System.Collections.Generic;
using Obtanix.Sid.Descriptors.Addresses;

namespace Obtanix.Sid.Descriptors
{
    public class EventStatusDescriptor
    {
        /// <summary>A command on the events: the value written to the command parameter.</summary>
        public class CommandDescriptor
        {
            public IDataTypeDescriptor DataTypeDescriptor { get; }

            public TextValue InvokeValue { get; }

            /// <summary>True for a command on all events at once.</summary>
            public bool IsCommandAll { get; }
        }

        public ParameterName Name { get; }

        /// <summary>The event list itself.</summary>
        public CommunicationProperties CommunicationProperties { get; }

        /// <summary>A number that changes whenever the list changes.</summary>
        public CommunicationProperties StateCommunicationProperties { get; }

        /// <summary>Where the event a command is for is written; null without selection.</summary>
        public CommunicationProperties SelectorCommunicationProperties { get; }

        public CommunicationProperties CommandCommunicationProperties { get; }

        public bool IsSelectionSupported
        {
            get { return SelectorCommunicationProperties != null; }
        }

        public IList<IEventAttributeDescriptor> Attributes { get; }
    }
}
