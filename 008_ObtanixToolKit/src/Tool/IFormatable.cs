/*
 * Contract for objects whose numbers follow a settable NumberFormat.
 */
namespace Obtanix.ToolKit.Tool
{
public interface IFormatable
{
    NumberFormat NumberFormat { get; set; }
}
}
