// Written for this build: the ToolKit's own PageVisibilityMap, which parameter values show a page, missing from the first commit.
namespace Obtanix.ToolKit.Tool
{
    public class PageVisibilityMap
    {
    }
}
