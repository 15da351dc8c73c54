/*
 * The scopes an options set can belong to: developer, user or tool.
 */
namespace Obtanix.ToolKit.ToolOptions
{
public enum OptionsType
{
    Developer,
    User,
    Tool
}
}
