/*
 * Code-behind only calls InitializeComponent, so all content and bindings for this user control
 * come from its XAML.
 */
using System.Windows.Controls;

namespace BelvoRo.Core.Views
{
    /// <summary>
    /// Interaction logic for WaveformAndReferenceVsCrankAngleChartView.xaml
    /// </summary>
    public partial class WaveformAndReferenceVsCrankAngleChartView : UserControl
    {
        public WaveformAndReferenceVsCrankAngleChartView() { this.InitializeComponent(); }
    }
}
