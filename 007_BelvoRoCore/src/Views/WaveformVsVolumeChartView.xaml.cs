using System.Windows.Controls;

namespace BelvoRo.Core.Views
{
    /// <summary>
    /// Interaction logic for WaveformVsVolumeChartView.xaml
    /// </summary>
    public partial class WaveformVsVolumeChartView : UserControl
    {
        /// <summary>
        /// Builds the layout defined in XAML; this code-behind adds no behaviour.
        /// </summary>
        public WaveformVsVolumeChartView() { this.InitializeComponent(); }
    }
}
