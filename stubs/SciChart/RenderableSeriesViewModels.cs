// Stands in for the SciChart charting library (SciChart.Charting.Model.ChartSeries): view models of the series
// a chart draws. They hold their settings and raise PropertyChanged when a series is selected.
using System.ComponentModel;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.PaletteProviders;
using SciChart.Charting.Visuals.RenderableSeries;

namespace SciChart.Charting.Model.ChartSeries
{
    /// <summary>
    /// A chart element view model that tells when its properties change.
    /// </summary>
    public abstract class BaseSciChartElementViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The view model of one series drawn on a chart.
    /// </summary>
    public interface IRenderableSeriesViewModel
    {
        IDataSeries DataSeries { get; set; }

        bool IsVisible { get; set; }

        /// <summary>
        /// The line colour (a Color). Typed object here: a WPF type in an interface member would keep every
        /// series class from loading where PresentationCore is missing.
        /// </summary>
        object Stroke { set; }
    }

    /// <summary>
    /// Settings shared by every series view model. Values of WPF types are held as object, so the class
    /// loads where PresentationCore is missing (models and view models run without it).
    /// </summary>
    public abstract class BaseRenderableSeriesViewModel : BaseSciChartElementViewModel, IRenderableSeriesViewModel
    {
        private bool mIsSelected;
        private object mStroke;

        public IDataSeries DataSeries { get; set; }

        public bool IsVisible { get; set; } = true;

        public bool IsSelected
        {
            get { return mIsSelected; }
            set
            {
                if (mIsSelected == value)
                    return;
                mIsSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public Color? Stroke
        {
            get { return (Color?)mStroke; }
            set { mStroke = value; }
        }

        object IRenderableSeriesViewModel.Stroke
        {
            set { mStroke = value; }
        }

        public int StrokeThickness { get; set; }

        public string YAxisId { get; set; }

        public IPaletteProvider PaletteProvider { get; set; }
    }

    /// <summary>
    /// A series drawn as a line.
    /// </summary>
    public class LineRenderableSeriesViewModel : BaseRenderableSeriesViewModel
    {
        public bool IsDigitalLine { get; set; }
    }

    /// <summary>
    /// A series drawn as stacked columns.
    /// </summary>
    public class StackedColumnRenderableSeriesViewModel : BaseRenderableSeriesViewModel
    {
        private object mFill;
        private object mLabelColor;

        public Brush Fill
        {
            get { return (Brush)mFill; }
            set { mFill = value; }
        }

        public SpacingMode SpacingMode { get; set; }

        public double Spacing { get; set; }

        public bool UseUniformWidth { get; set; }

        public string StackedGroupId { get; set; }

        public bool ShowLabel { get; set; }

        public Color LabelColor
        {
            get { return mLabelColor == null ? default(Color) : (Color)mLabelColor; }
            set { mLabelColor = value; }
        }

        public string LabelTextFormatting { get; set; }

        public float LabelFontSize { get; set; }
    }
}
