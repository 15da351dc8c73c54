// Written for this build: the ToolKit's own EventHelpInformationDescriptor, help for an event status control, missing from the first commit.
using System;
using System.Runtime.Serialization;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    [Serializable]
    public class EventHelpInformationDescriptor : HelpInformationDescriptor
    {
        public EventHelpInformationDescriptor()
        {
        }

        protected EventHelpInformationDescriptor(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override void Specify(IGraphRenderer renderer)
        {
            renderer.RenderEventHelpInformationDescriptor(this);
        }
    }
}
