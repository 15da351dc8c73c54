// Written for this build: the ToolKit's own HelpInformationDescriptor, the help text and link of a control, missing from the first commit.
using System;
using System.Runtime.Serialization;
using Obtanix.Localize;
using Obtanix.ToolKit.Tool.UndoRedo;
using Obtanix.ToolKit.ToolGraph;
using Obtanix.Utility;

namespace Obtanix.ToolKit.Tool
{
    [Serializable]
    public class HelpInformationDescriptor : Node
    {
        LocalizedString _description = new LocalizedString(string.Empty);
        string _helpLink = string.Empty;

        public HelpInformationDescriptor()
        {
        }

        protected HelpInformationDescriptor(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _description = info.Get<LocalizedString>("_description");
            _helpLink = info.GetString("_helpLink");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("_description", _description);
            info.AddValue("_helpLink", _helpLink);
        }

        public LocalizedString Description
        {
            get { return _description; }
            set
            {
                var operation = new EditOperation<LocalizedString>(this, "Description", _description, value);
                _description = value;
                SignalPropertyChanged(operation);
            }
        }

        public string HelpLink
        {
            get { return _helpLink; }
            set
            {
                var operation = new EditOperation<string>(this, "HelpLink", _helpLink, value);
                _helpLink = value;
                SignalPropertyChanged(operation);
            }
        }

        public override void Specify(IGraphRenderer renderer)
        {
            renderer.RenderHelpInformationDescriptor(this);
        }
    }
}
