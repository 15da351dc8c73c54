/*
 * The constructor only loads the XAML; this user control has no other code-behind.
 */
using System.Windows.Controls;

namespace BelvoRo.Core.Views
{
    /// <summary>
    /// Interaction logic for WaveformVsCrankAngleAllCylindersChartView.xaml
    /// </summary>
    public partial class WaveformVsCrankAngleAllCylindersChartView : UserControl
    {
        public WaveformVsCrankAngleAllCylindersChartView() { this.InitializeComponent(); }
    }
}
