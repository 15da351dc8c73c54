// Written for this build: the ToolKit's own LocalizedFunctionConfirmationMessage, the question asked before a function button runs, missing from the first commit.
namespace Obtanix.ToolKit.Tool
{
    public class LocalizedFunctionConfirmationMessage
    {
    }
}
