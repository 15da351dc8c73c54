/*
 * Builds a window from its XAML in the parameterless constructor. The second constructor chains to
 * the first, then uses the given view model as its DataContext.
 */
using System.Windows;
using BelvoRo.Core.ViewModels;

namespace BelvoRo.Core.Views
{
    public partial class RecordManagerWindowView : Window
    {
        public RecordManagerWindowView()
        {
            this.InitializeComponent();
        }

        public RecordManagerWindowView(RecordManagerWindowViewModel viewModel)
            : this()
        {
            this.DataContext = viewModel;
        }
    }
}
