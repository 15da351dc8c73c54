/*
 * Holds a set of datalog array items for a line chart and shows their series in two layouts: one
 * horizontally stacked series per item, or several vertically stacked series per item. Items
 * arrive through Add or through drag-and-drop of tree view models. The CollectionChanged handler
 * copies each change to the item collection into both series collections, so the chart binds only
 * to RenderableSeriesViewModels. A command picks which of the two collections that property
 * returns. Autoscale flags and visible ranges are pushed to the view through PropertyChanged and
 * can be saved to and restored from user settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Obtanix.Datalog.Interfaces;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;
using BelvoRo.Core.Interfaces;

namespace BelvoRo.Core.ViewModels
{
    public sealed class DatalogArrayItemLineChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        /// <summary>
        /// Palette cycled by Add: the item added when n items are present gets entry n modulo 20,
        /// so the first item is red, the second blue, and the 21st wraps back to red.
        /// </summary>
        private static SolidColorBrush[] BRUSHES = new SolidColorBrush[20] { Brushes.Red, Brushes.Blue, Brushes.Green, Brushes.Orange, Brushes.Violet, Brushes.Magenta, Brushes.Turquoise, 
            Brushes.DarkOrange, Brushes.Tan, Brushes.Brown, Brushes.Tomato, Brushes.DodgerBlue, Brushes.LimeGreen, Brushes.Yellow, Brushes.Purple, Brushes.DeepPink, 
            Brushes.DarkRed, Brushes.MidnightBlue, Brushes.DarkGray, Brushes.Pink };

        /// <summary>
        /// Source list of plotted items; its CollectionChanged handler keeps the two series
        /// collections below in step with it.
        /// </summary>
        private ObservableCollection<DatalogArrayItemDataSeriesViewModel> mDatalogItems;
        /// <summary>
        /// One series per item, returned when ChartViewSelect is Horizontal.
        /// </summary>
        private ObservableCollection<IRenderableSeriesViewModel> mHorizontalRenderableSeriesViewModels;
        /// <summary>
        /// Every vertically stacked series of every item in one flat list, returned for any
        /// ChartViewSelect value other than Horizontal.
        /// </summary>
        private ObservableCollection<IRenderableSeriesViewModel> mVerticalRenderableSeriesViewModels;
        private GenericChartOptionsViewModel mChartOptions;
        private string mTitle;
        private string mYLabel;
        private SynchronizationContext mUIContext;
        private bool mAutoScaleY;
        private bool mAutoScaleX;
        private bool mShowPropertiesPane;
        private DoubleRange mXVisibleRange;
        private DoubleRange mYVisibleRange;
        private DatalogArrayItemLineChartViewSelect mDatalogArrayItemLineChartViewSelect;
        private GridLength mPropertiesPaneHeight;
        private GridLength mChartPaneHeight;
        private GridLength mGridSplitterHeight;
        private ICommand mSelectChartViewCommand;
        private ICommand mDragEnterCommand;
        private ICommand mDropCommand;

        public ICommand SelectChartViewCommand
        {
            get { return mSelectChartViewCommand; }
        }

        public ICommand DragEnterCommand
        {
            get { return mDragEnterCommand; }
        }

        public ICommand DropCommand
        {
            get { return mDropCommand; }
        }

        /// <summary>
        /// Callers only enumerate here; changes go through Add, Remove and Clear, where Add applies
        /// the duplicate check and the colour.
        /// </summary>
        public IEnumerable<DatalogArrayItemDataSeriesViewModel> Items
        {
            get { return mDatalogItems; }
        }

        /// <summary>
        /// Returns one of two live collections rather than a copy; the ChartViewSelect setter
        /// raises a change for this property so a bound chart reads it again and picks up the other
        /// collection.
        /// </summary>
        public IEnumerable<IRenderableSeriesViewModel> RenderableSeriesViewModels
        {
            get
            {
                if (ChartViewSelect == DatalogArrayItemLineChartViewSelect.Horizontal)
                {
                    return mHorizontalRenderableSeriesViewModels;
                }
                else
                {
                    return mVerticalRenderableSeriesViewModels;
                }
            }
        }

        public string Title
        {
            get
            {
                return mTitle;
            }
            private set
            {
                mTitle = value;
                UpdateProperty("Title");
            }
        }

        public string YLabel
        {
            get
            {
                return mYLabel;
            }
            private set
            {
                mYLabel = value;
                UpdateProperty("YLabel");
            }
        }

        public GenericChartOptionsViewModel ChartOptions 
        {
            get
            {
                return mChartOptions;
            }
        }

        public bool AutoScaleY
        {
            get
            {
                return mAutoScaleY;
            }
            // Raises AutoRangeY as well, because that property has no setter of its own and is
            // derived from this flag.
            set
            {
                mAutoScaleY = value;
                UpdateProperty("AutoScaleY");
                UpdateProperty("AutoRangeY");
            }
        }

        /// <summary>
        /// Derived only from mAutoScaleY, so its change notification comes from the AutoScaleY
        /// setter.
        /// </summary>
        public AutoRange AutoRangeY
        {
            get
            {
                return mAutoScaleY ? AutoRange.Always : AutoRange.Never;
            }
        }

        public bool AutoScaleX
        {
            get
            {
                return mAutoScaleX;
            }
            // Raises AutoRangeX as well, for the same reason as AutoScaleY.
            set
            {
                mAutoScaleX = value;
                UpdateProperty("AutoScaleX");
                UpdateProperty("AutoRangeX");
            }
        }

        public AutoRange AutoRangeX
        {
            get
            {
                return mAutoScaleX ? AutoRange.Always : AutoRange.Never;
            }
        }

        public DoubleRange XVisibleRange
        {
            get
            {
                return mXVisibleRange;
            }
            // Replaces the range object; RestoreFromSettings instead changes the bounds of the
            // current object and raises the notification itself.
            set
            {
                mXVisibleRange = value;
                UpdateProperty("XVisibleRange");
            }
        }

        public DoubleRange YVisibleRange
        {
            get
            {
                return mYVisibleRange;
            }
            set
            {
                mYVisibleRange = value;
                UpdateProperty("YVisibleRange");
            }
        }

        public DatalogArrayItemLineChartViewSelect ChartViewSelect
        {
            get
            {
                return mDatalogArrayItemLineChartViewSelect;
            }
            // Private; it changes only through SelectChartViewCommand.
            private set
            {
                mDatalogArrayItemLineChartViewSelect = value;
                UpdateProperty("DatalogArrayItemLineChartViewSelect");
                UpdateProperty("RenderableSeriesViewModels");
            }
        }

        public bool ShowPropertiesPane
        {
            get
            {
                return mShowPropertiesPane;
            }
            // Recomputes three row heights. Shown gives a 0.2/0.8 star split with a 5-pixel
            // splitter, so the properties pane gets a fifth of the height left after the splitter.
            // Hidden collapses the pane and splitter to 0 and gives the chart the whole single
            // star.
            set
            {
                mShowPropertiesPane = value;
                if (ShowPropertiesPane)
                {
                    PropertiesPaneHeight = new GridLength(0.2, GridUnitType.Star);
                    GridSplitterHeight = new GridLength(5.0, GridUnitType.Pixel);
                    ChartPaneHeight = new GridLength(0.8, GridUnitType.Star);
                }
                else
                {
                    PropertiesPaneHeight = new GridLength(0.0);
                    GridSplitterHeight = new GridLength(0.0);
                    ChartPaneHeight = new GridLength(1.0, GridUnitType.Star);
                }
                UpdateProperty("ShowPropertiesPane");
            }
        }

        public GridLength PropertiesPaneHeight
        {
            get
            {
                return mPropertiesPaneHeight;
            }
            set
            {
                mPropertiesPaneHeight = value;
                UpdateProperty("PropertiesPaneHeight");
            }
        }

        public GridLength ChartPaneHeight
        {
            get
            {
                return mChartPaneHeight;
            }
            set
            {
                mChartPaneHeight = value;
                UpdateProperty("ChartPaneHeight");
            }
        }

        public GridLength GridSplitterHeight
        {
            get
            {
                return mGridSplitterHeight;
            }
            set
            {
                mGridSplitterHeight = value;
                UpdateProperty("GridSplitterHeight");
            }
        }

        /// <summary>
        /// Starts with both axes autoscaled and the properties pane hidden. The fields are set
        /// directly, so no PropertyChanged fires during construction. The CollectionChanged handler
        /// is attached before any item can be added, which keeps the series collections in step
        /// from the first Add.
        /// </summary>
        public DatalogArrayItemLineChartViewModel(GenericChartOptionsViewModel chartOptions)
        {
            mUIContext = SynchronizationContext.Current;
            mChartOptions = chartOptions;
            // From here on, chartOptions holds a reference to this view model through the handler.
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;
            mAutoScaleY = true;
            mAutoScaleX = true;
            mShowPropertiesPane = false;
            mPropertiesPaneHeight = new GridLength(0.0);
            mGridSplitterHeight = new GridLength(0.0);
            mChartPaneHeight = new GridLength(1.0, GridUnitType.Star);
            mXVisibleRange = new DoubleRange();
            mYVisibleRange = new DoubleRange();
            mDatalogItems = new ObservableCollection<DatalogArrayItemDataSeriesViewModel>();
            mDatalogItems.CollectionChanged += OnDatalogItemsCollectionChanged;
            mHorizontalRenderableSeriesViewModels = new ObservableCollection<IRenderableSeriesViewModel>();
            mVerticalRenderableSeriesViewModels = new ObservableCollection<IRenderableSeriesViewModel>();

            mSelectChartViewCommand = new MotoSim.Common.Commands.RelayCommand(ExecuteSelectChartViewCommand, CanExecuteSelectChartViewCommand);
            mDragEnterCommand = new MotoSim.Common.Commands.RelayCommand(ExecuteDragEnterCommand, CanExecuteDragEnterCommand);
            mDropCommand = new MotoSim.Common.Commands.RelayCommand(ExecuteDropCommand, CanExecuteDropCommand);
        }

        /// <summary>
        /// Refits only the Y range, through each item's horizontal series; the vertical series are
        /// not touched here.
        /// </summary>
        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            foreach (DatalogArrayItemDataSeriesViewModel datalogItem in mDatalogItems)
            {
                datalogItem.HorizontallyStackedRenderableSeriesViewModel.DataSeries.InvalidateParentSurface(RangeMode.ZoomToFitY, true);
            }
        }

        private void OnDatalogItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset supplies no OldItems, so both series collections are emptied wholesale; this
            // is the path taken by Clear.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                mHorizontalRenderableSeriesViewModels.Clear();
                mVerticalRenderableSeriesViewModels.Clear();
                return;
            }

            // Add supplies NewItems and Remove supplies OldItems; a Replace supplies both, so both
            // blocks can run for one event.
            if (e.NewItems != null)
            {
                foreach (DatalogArrayItemDataSeriesViewModel datalogItem in e.NewItems)
                {
                    // The horizontal list gets one entry per item and the vertical list gets all
                    // of the item's stacked series; an item with 4 vertical series adds 1 and 4
                    // entries.
                    mHorizontalRenderableSeriesViewModels.Add(datalogItem.HorizontallyStackedRenderableSeriesViewModel);
                    foreach (IRenderableSeriesViewModel renderableSeries in datalogItem.VerticallyStackedRenderableSeriesViewModels)
                    {
                        mVerticalRenderableSeriesViewModels.Add(renderableSeries);
                    }
                }
            }

            if (e.OldItems != null)
            {
                // Removes by reference the series objects each removed item exposes.
                foreach (DatalogArrayItemDataSeriesViewModel datalogItem in e.OldItems)
                {
                    mHorizontalRenderableSeriesViewModels.Remove(datalogItem.HorizontallyStackedRenderableSeriesViewModel);
                    foreach (IRenderableSeriesViewModel renderableSeries in datalogItem.VerticallyStackedRenderableSeriesViewModels)
                    {
                        mVerticalRenderableSeriesViewModels.Remove(renderableSeries);
                    }
                }
            }
        }

        /// <summary>
        /// Enables the command only for a DatalogArrayItemLineChartViewSelect parameter, the type
        /// that Execute casts to.
        /// </summary>
        private bool CanExecuteSelectChartViewCommand(object parameter)
        {
            return parameter is DatalogArrayItemLineChartViewSelect;
        }

        private void ExecuteSelectChartViewCommand(object parameter)
        {
            ChartViewSelect = (DatalogArrayItemLineChartViewSelect)parameter;
        }

        /// <summary>
        /// Enables dropping only for WPF drag event arguments, the type that Execute reads.
        /// </summary>
        private bool CanExecuteDropCommand(object parameter)
        {
            return parameter is DragEventArgs;
        }

        /// <summary>
        /// Takes two payload kinds. A single tree item is added only if it is an array, and only
        /// then is the event marked handled. A whole upload adds each item that is an array,
        /// checked and present in FilteredItems, and is marked handled even if none qualified. Add
        /// still skips duplicates.
        /// </summary>
        private void ExecuteDropCommand(object parameter)
        {
            DragEventArgs args = parameter as DragEventArgs;
            if (args.Data.GetDataPresent(typeof(DatalogUploadItemTreeViewModel)))
            {
                DatalogUploadItemTreeViewModel treeViewModel = (DatalogUploadItemTreeViewModel)args.Data.GetData(typeof(DatalogUploadItemTreeViewModel));
                if (treeViewModel.IsArray)
                {
                    // The data series is built from the item's parent upload and the item itself.
                    Add(new DatalogArrayItemDataSeriesViewModel(treeViewModel.Parent.DatalogUpload, treeViewModel.Item));
                    args.Handled = true;
                }
            }
            else if (args.Data.GetDataPresent(typeof(DatalogUploadTreeViewModel)))
            {
                DatalogUploadTreeViewModel treeViewModel = (DatalogUploadTreeViewModel)args.Data.GetData(typeof(DatalogUploadTreeViewModel));
                // Walks all items but keeps only those the filter still shows, so checked items
                // that are hidden by the filter are not plotted.
                foreach (DatalogUploadItemTreeViewModel item in treeViewModel.Items)
                {
                    if (item.IsArray && item.IsChecked && treeViewModel.FilteredItems.Contains(item))
                    {
                        Add(new DatalogArrayItemDataSeriesViewModel(item.Parent.DatalogUpload, item.Item));
                    }
                }
                args.Handled = true;
            }
        }

        private bool CanExecuteDragEnterCommand(object parameter)
        {
            return parameter is DragEventArgs;
        }

        /// <summary>
        /// Shows Copy under the same conditions Drop uses to add, apart from Drop's duplicate
        /// check. Payload types other than the two tree view models are left unhandled with their
        /// effects unchanged.
        /// </summary>
        private void ExecuteDragEnterCommand(object parameter)
        {
            DragEventArgs args = parameter as DragEventArgs;
            if (args.Data.GetDataPresent(typeof(DatalogUploadItemTreeViewModel)))
            {
                DatalogUploadItemTreeViewModel treeViewModel = (DatalogUploadItemTreeViewModel)args.Data.GetData(typeof(DatalogUploadItemTreeViewModel));
                args.Effects = treeViewModel.IsArray ? DragDropEffects.Copy : DragDropEffects.None;
                args.Handled = true;
            }
            else if (args.Data.GetDataPresent(typeof(DatalogUploadTreeViewModel)))
            {
                DatalogUploadTreeViewModel viewModel = (DatalogUploadTreeViewModel)args.Data.GetData(typeof(DatalogUploadTreeViewModel));
                // Any stops at the first qualifying item; a single one is enough to allow Copy.
                args.Effects = viewModel.Items.Any(x => x.IsArray && x.IsChecked && viewModel.FilteredItems.Contains(x)) ? DragDropEffects.Copy : DragDropEffects.None;
                args.Handled = true;
            }
        }
        
        /// <summary>
        /// Ignores null and any item whose Item equals, by ==, the Item of one already present. The
        /// colour is picked from the current count before adding: with 3 items present the new one
        /// gets BRUSHES[3], orange, and with 20 present it gets BRUSHES[0] again.
        /// </summary>
        public void Add(DatalogArrayItemDataSeriesViewModel item)
        {
            if (item != null && mDatalogItems.FirstOrDefault(x => x.Item == item.Item) == null)
            {
                item.SeriesColor = BRUSHES[mDatalogItems.Count % BRUSHES.Length].Color;
                // Adding raises CollectionChanged, which appends this item's series to both series
                // collections.
                mDatalogItems.Add(item);
            }
        }

        /// <summary>
        /// Removes every entry whose Item matches. ToArray takes the matches first, because
        /// removing while enumerating the live Where query would change the collection under its
        /// enumerator. Each removal raises a Remove event that drops that entry's series. Nothing
        /// happens if nothing matches.
        /// </summary>
        public void Remove(IDatalogItem datalogItem)
        {
            foreach (DatalogArrayItemDataSeriesViewModel datalogArrayItemDataSeriesViewModel in mDatalogItems.Where(x => x.Item == datalogItem).ToArray())
            {
                mDatalogItems.Remove(datalogArrayItemDataSeriesViewModel);
            }
        }

        /// <summary>
        /// Raises a Reset, which the handler answers by clearing both series collections.
        /// </summary>
        public void Clear()
        {
            mDatalogItems.Clear();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a subscriber exists, because invoking a null delegate
        /// would throw.
        /// </summary>
        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Stores the autoscale flags and the current visible range bounds under fixed keys that
        /// RestoreFromSettings reads back; the ranges are written whatever the autoscale state.
        /// </summary>
        public MotoSim.Common.Settings.UserSettings GetSettings(string name)
        {
            MotoSim.Common.Settings.UserSettings userSettings = new MotoSim.Common.Settings.UserSettings(); 
            userSettings.Name = name;
            userSettings.Write("AutoScaleX", AutoScaleX);
            userSettings.Write("AutoScaleY", AutoScaleY);
            userSettings.Write("XAxisMin", XVisibleRange.Min);
            userSettings.Write("XAxisMax", XVisibleRange.Max);
            userSettings.Write("YAxisMin", YVisibleRange.Min);
            userSettings.Write("YAxisMax", YVisibleRange.Max);
            return userSettings;
        }

        /// <summary>
        /// Each key is optional and is applied only when present. The flags are restored first
        /// because the range steps depend on them. A range is applied only when both of its bounds
        /// exist and that axis's autoscale is now off. For example, AutoScaleX false with XAxisMin
        /// 0 and XAxisMax 100 sets X to 0..100, while AutoScaleX true ignores both bounds.
        /// </summary>
        public void RestoreFromSettings(MotoSim.Common.Settings.UserSettings settings)
        {
            if (settings.Exists("AutoScaleX"))
            {
                AutoScaleX = settings.ReadBoolean("AutoScaleX");
            }

            if (settings.Exists("AutoScaleY"))
            {
                AutoScaleY = settings.ReadBoolean("AutoScaleY");
            }

            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax"))
            {
                if (!AutoScaleX)
                {
                    // SetMinMax changes the existing range object and bypasses the XVisibleRange
                    // setter, so the notification is raised explicitly on the next line.
                    XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                    UpdateProperty("XVisibleRange");
                }
            }

            if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax"))
            {
                if (!AutoScaleY)
                {
                    // Same in-place update as for X, followed by an explicit notification for the
                    // Y range.
                    YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
                    UpdateProperty("YVisibleRange");
                }
            }
        }

    }
}
