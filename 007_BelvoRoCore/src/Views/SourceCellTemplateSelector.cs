/*
 * Picks the source-cell template for a list row: shared-memory region rows get their own template,
 * and every other item gets the XCP template, both looked up in the enclosing ListView's
 * resources.
 */
using System.Windows;
using System.Windows.Controls;
using BelvoRo.Core.ViewModels;
using MotoSim.Common.Extensions;

namespace BelvoRo.Core.Views
{
    internal class SourceCellTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var lv = container.GetVisualParentOrDefault<ListView>();

            return item is SharedMemoryRegionDataInterfaceListViewModel
                ? (DataTemplate)lv.Resources["SharedMemoryRegionDataInterfaceSourceCellTemplate"]
                : (DataTemplate)lv.Resources["XCPDataInterfaceSourceCellTemplate"];
        }
    }
}
