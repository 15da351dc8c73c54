/*
 * Declares three bool dependency properties, each registered with a default of true, so every flag
 * is on until something sets it to false. Each CLR wrapper reads and writes its property through
 * GetValue and SetValue, which lets the flags be bound, styled or animated from XAML. Apart from
 * these properties, the constructor only loads the control's markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelvoRo.Core.Views
{
    public partial class WaveformMetricsChartAnnotationView : UserControl
    {
        public static readonly DependencyProperty ShowSensorProperty = DependencyProperty.Register("ShowSensor", typeof(bool), typeof(WaveformMetricsChartAnnotationView), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowSensorStatusProperty = DependencyProperty.Register("ShowSensorStatus", typeof(bool), typeof(WaveformMetricsChartAnnotationView), new PropertyMetadata(true));
        /// <summary>
        /// Bindings and the ShowWaveformNumber wrapper refer to the property by its registered
        /// name, ShowWaveformNumber; the field is only the static handle used to reach it.
        /// </summary>
        public static readonly DependencyProperty ShowwWaveformNumberProperty = DependencyProperty.Register("ShowWaveformNumber", typeof(bool), typeof(WaveformMetricsChartAnnotationView), new PropertyMetadata(true));

        public bool ShowSensor
        {
            get { return (bool)GetValue(ShowSensorProperty); }
            set { SetValue(ShowSensorProperty, value); }
        }

        public bool ShowSensorStatus
        {
            get { return (bool)GetValue(ShowSensorStatusProperty); }
            set { SetValue(ShowSensorStatusProperty, value); }
        }

        public bool ShowWaveformNumber
        {
            get { return (bool)GetValue(ShowwWaveformNumberProperty); }
            set { SetValue(ShowwWaveformNumberProperty, value); }
        }

        public WaveformMetricsChartAnnotationView() { this.InitializeComponent(); }
    }
}
