// Written for this build: the ToolKit's own DoubleValueSourceDescriptor, a chart bound given as a constant or a parameter, missing from the first commit.
namespace Obtanix.ToolKit.Tool
{
    public class DoubleValueSourceDescriptor
    {
    }
}
