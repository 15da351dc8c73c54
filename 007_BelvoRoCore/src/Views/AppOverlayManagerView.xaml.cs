using System.Windows.Controls;

namespace BelvoRo.Core.Views
{
    /// <summary>
    /// Interaction logic for AppOverlayManagerView.xaml
    /// </summary>
    public partial class AppOverlayManagerView : UserControl
    {
        /// <summary>
        /// Builds the layout defined in XAML; this code-behind adds no behaviour.
        /// </summary>
        public AppOverlayManagerView() { this.InitializeComponent(); }
    }
}
