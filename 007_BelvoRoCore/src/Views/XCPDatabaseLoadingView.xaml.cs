using System.Windows;
using System.Windows.Controls;

namespace BelvoRo.Core.Views
{
	/// <summary>
	/// Interaction logic for XCPDatabaseLoadingView.xaml
	/// </summary>
	public partial class XCPDatabaseLoadingView : UserControl
	{
		public XCPDatabaseLoadingView ()
			: base ()
		{
			// Loads the XAML; the bindings to PercentComplete resolve only after this call.
			InitializeComponent ();
		}
	}
}
