// Stands in for the SciChart charting library: namespaces that BelvoRo.Core imports but uses nothing from.
// Each holds one internal placeholder type so that its using line compiles.
namespace SciChart.Charting.ChartModifiers { internal static class Placeholder { } }
namespace SciChart.Charting.Gestures { internal static class Placeholder { } }
namespace SciChart.Charting.ViewportManagers { internal static class Placeholder { } }
namespace SciChart.Charting.Visuals.Axes.CursorExtentions { internal static class Placeholder { } }
namespace SciChart.Charting.Visuals.Evo { internal static class Placeholder { } }
namespace SciChart.Charting.Visuals.PointMarkers { internal static class Placeholder { } }
namespace SciChart.Charting.Visuals.TradeChart { internal static class Placeholder { } }
namespace SciChart.Charting3D { internal static class Placeholder { } }
namespace SciChart.Drawing.Common { internal static class Placeholder { } }
namespace SciChart.Machine { internal static class Placeholder { } }
