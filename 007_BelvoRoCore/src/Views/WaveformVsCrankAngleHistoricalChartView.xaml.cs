/*
 * Creates the user control by calling InitializeComponent; it adds no other state or behaviour.
 */
using System.Windows.Controls;

namespace BelvoRo.Core.Views
{
    /// <summary>
    /// Interaction logic for WaveformVsCrankAngleHistoricalChartView.xaml
    /// </summary>
    public partial class WaveformVsCrankAngleHistoricalChartView : UserControl
    {
        public WaveformVsCrankAngleHistoricalChartView() { this.InitializeComponent(); }
    }
}
