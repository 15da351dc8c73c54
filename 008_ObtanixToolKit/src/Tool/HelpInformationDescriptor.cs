/*
 * Holds a control's help description and link as a tool graph node, both starting empty. Each
 * setter builds an EditOperation with the old and new value, stores the new value, and then
 * signals the change with that operation.
 */
using System;
using Obtanix.Localize;
using Obtanix.ToolKit.Tool.UndoRedo;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// The help text and link of a control.
    /// </summary>
    [Serializable]
    public class HelpInformationDescriptor : Node
    {
        LocalizedString _description = new LocalizedString(string.Empty);
        string _helpLink = string.Empty;

        public LocalizedString Description
        {
            get { return _description; }
            set
            {
                // The operation is built before the field is assigned, so it captures the old
                // value; this applies to both setters.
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
    }
}
