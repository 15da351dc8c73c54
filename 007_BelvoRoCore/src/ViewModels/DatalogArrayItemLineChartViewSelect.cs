/*
 * Chart orientation choice, Horizontal or Vertical; Horizontal is 0.
 */
namespace BelvoRo.Core.ViewModels
{
    public enum DatalogArrayItemLineChartViewSelect
    {
        Horizontal,
        Vertical
    }
}
