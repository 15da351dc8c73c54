/*
 * Code-behind holds only the constructor, which loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace BelvoRo.Core.Views
{
    public partial class CylinderKnockMetricHistogramChartView : UserControl
    {
        public CylinderKnockMetricHistogramChartView() { this.InitializeComponent(); }
    }
}
