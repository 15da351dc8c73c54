/*
 * Describes a string view control: the device parameter it shows, where it sits and how large it
 * is, its identifier text and layout options, and its help as a child node. Unlike the help
 * descriptor, its setters signal the change by property name with no EditOperation. DeepCopy gives
 * an independent descriptor built around a new ToolParameterName.
 */
using System.Drawing;
using System.Linq;
using Obtanix.DataAccess;
using Obtanix.Localize;
using Obtanix.Sid.Descriptors;
using Obtanix.ToolKit.Search;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    public class StringViewDescriptor : Node, IControlDescriptor, IParameterAssociate, IDeviceAssociate
    {
        readonly ToolParameterName _toolParameterName;
        /// <summary>
        /// A new control starts at the origin, 120 wide and 20 high.
        /// </summary>
        Rectangle _bounds = new Rectangle(0, 0, 120, 20);
        LocalizedString _identifier = new LocalizedString(string.Empty);
        SearchableProperty _highlightedProperty;

        public StringViewDescriptor(ToolParameterName toolParameterName)
        {
            _toolParameterName = toolParameterName;
            // Every descriptor starts with a SidHelpInformationDescriptor child for the same
            // ToolParameterName; HelpInformation finds that child among Children.
            AddChild(new SidHelpInformationDescriptor(_toolParameterName));
        }

        public string DefaultPropertyName
        {
            get { return "ParameterName"; }
        }

        public ParameterName ParameterName
        {
            get { return _toolParameterName.ParameterName; }
            set
            {
                // The ToolParameterName is changed in place rather than replaced.
                _toolParameterName.ParameterName = value;
                SignalPropertyChanged("ParameterName");
            }
        }

        public DeviceName DeviceName
        {
            get { return _toolParameterName.DeviceName; }
            set
            {
                _toolParameterName.DeviceName = value;
                SignalPropertyChanged("DeviceName");
            }
        }

        public LocalizedString Identifier
        {
            get { return _identifier; }
            set
            {
                _identifier = value;
                SignalPropertyChanged("Identifier");
            }
        }

        public ToolControlViewModelBase.IdentifierPosition IdentifierPosition { get; set; }

        /// <summary>
        /// At most 32 characters by default.
        /// </summary>
        public int MaxCharacterCount { get; set; } = 32;

        public bool AutoSizeValue { get; set; }

        public Point Location
        {
            get { return _bounds.Location; }
            // Rectangle is a struct, so this changes the field in place; Location and Size share
            // _bounds, and setting one leaves the other unchanged.
            set { _bounds.Location = value; SignalPropertyChanged("Location"); }
        }

        public Size Size
        {
            get { return _bounds.Size; }
            set { _bounds.Size = value; SignalPropertyChanged("Size"); }
        }

        public SidHelpInformationDescriptor HelpInformation
        {
            // Returns the first help child, or null when the node has none.
            get { return (SidHelpInformationDescriptor)Children.FirstOrDefault(child => child is SidHelpInformationDescriptor); }
        }

        /// <summary>
        /// The property a search has matched, so the view can highlight the matching text.
        /// </summary>
        public SearchableProperty HighlightedProperty
        {
            get { return _highlightedProperty; }
            set
            {
                _highlightedProperty = value;
                SignalPropertyChanged("HighlightedProperty");
            }
        }

        public IControlDescriptor DeepCopy()
        {
            // The copy gets its own ToolParameterName built from this one; _bounds is copied by
            // value, but the LocalizedString reference is shared. The copy's help is the fresh
            // default child its constructor adds, and its HighlightedProperty starts null.
            var copy = new StringViewDescriptor(new ToolParameterName(_toolParameterName))
            {
                _bounds = _bounds, _identifier = _identifier, IdentifierPosition = IdentifierPosition,
                MaxCharacterCount = MaxCharacterCount, AutoSizeValue = AutoSizeValue
            };
            return copy;
        }
    }
}
