// Written for this build: the ToolKit's own OrientableLabel, the label control that draws a ToolLabelDescriptor (only its text format type here), missing from the first commit.
namespace Obtanix.ToolKit.Tool
{
    public class OrientableLabel
    {
        public enum StringFormats
        {
        }
    }
}
