namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// The question asked before a function button runs.
    /// </summary>
    public class LocalizedFunctionConfirmationMessage
    {
    }
}
