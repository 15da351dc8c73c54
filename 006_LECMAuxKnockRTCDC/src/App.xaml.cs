using System.Windows;
using System.Windows.Media;
using BelvoRo.Core.Enumerations;

namespace LECMAuxKnockRTCDC
{
    /// <summary>
    /// Interaction logic for App.xaml: starts MainWindow.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Switches the application's colours between the light and the dark theme by replacing the
        /// system brushes that the windows and controls draw with.
        /// </summary>
        public void ChangeTheme(AppTheme theme)
        {
            bool dark = theme == AppTheme.Dark;
            Resources[SystemColors.WindowBrushKey] = dark ? new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x26)) : SystemColors.WindowBrush;
            Resources[SystemColors.ControlBrushKey] = dark ? new SolidColorBrush(Color.FromRgb(0x2D, 0x2D, 0x30)) : SystemColors.ControlBrush;
            Resources[SystemColors.WindowTextBrushKey] = dark ? Brushes.WhiteSmoke : SystemColors.WindowTextBrush;
            Resources[SystemColors.ControlTextBrushKey] = dark ? Brushes.WhiteSmoke : SystemColors.ControlTextBrush;
        }
    }
}
