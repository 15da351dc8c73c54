// Stands in for the SciChart charting library (SciChart.Charting.Visuals.RenderableSeries and .PaletteProviders):
// what a chart hands to palette providers while it draws. Nothing draws here, so nothing calls them.
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    /// <summary>
    /// A series being drawn.
    /// </summary>
    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; }
    }

    /// <summary>
    /// How the space between columns is measured.
    /// </summary>
    public enum SpacingMode
    {
        Relative,
    }
}

namespace SciChart.Charting.Visuals.PaletteProviders
{
    using SciChart.Charting.Visuals.RenderableSeries;

    /// <summary>
    /// Colours single points of a series while it is drawn.
    /// </summary>
    public interface IPaletteProvider
    {
        void OnBeginSeriesDraw(IRenderableSeries rSeries);
    }

    public interface IStrokePaletteProvider : IPaletteProvider
    {
        /// <summary>Returns the stroke colour of the point at index, or null for the series' own.</summary>
        Color? OverrideStrokeColor(IRenderableSeries rSeries, int index, IPointMetadata metadata);
    }

    public interface IFillPaletteProvider : IPaletteProvider
    {
        /// <summary>Returns the fill of the point at index, or null for the series' own.</summary>
        Brush OverrideFillBrush(IRenderableSeries rSeries, int index, IPointMetadata metadata);
    }
}
