/*
 * Where a value comes from: a constant or a parameter.
 */
namespace Obtanix.ToolKit.Tool
{
public enum ValueSource
{
    Constant,
    Parameter
}
}
