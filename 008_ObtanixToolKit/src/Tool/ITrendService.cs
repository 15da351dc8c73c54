/*
 * Trending contract: check whether a parameter can join a trend while running, and add it with its
 * descriptor, label, units, format and enumeration. It also shows a trend chart in a tear-off
 * window at a given position.
 */
using Obtanix.DataAccess;
using Obtanix.Localize;
using Obtanix.Sid.Descriptors;
using Obtanix.ToolKit.Tool;

namespace Obtanix.ToolKit.Tool
{
public interface ITrendService
{
    bool CanAddToTrendOnTheFly(ToolParameterName toolParameterName);
    void AddToTrendOnTheFly(ToolParameterName toolParameterName, ParameterDescriptor descriptor, LocalizedString label, LocalizedString units, NumberFormat numberFormat, LocalizedEnumeration localizedEnumeration);
    void ShowInTearoffWindow(double leftPosition, double topPosition, TrendChartDescriptor trendChartDescriptor, bool disposeDataLog = false);
}
}
