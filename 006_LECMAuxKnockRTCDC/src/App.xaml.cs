using System.Windows;

namespace LECMAuxKnockRTCDC
{
    /// <summary>
    /// Interaction logic for App.xaml: starts MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
