/*
 * Backs a line chart that plots scalar datalog items dragged onto it from the upload tree. Dropped
 * items are wrapped as data-series view models and kept in a private collection. That collection's
 * change handler mirrors each addition or removal into the renderable series collection the chart
 * binds to, and gives each new series a colour from a fixed palette. Each axis is either
 * auto-ranged or held at a stored visible range. GetSettings and RestoreFromSettings save and
 * reapply both. Zoom-extents requests from the shared chart options are passed on to every plotted
 * series.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BelvoRo.Core.Interfaces;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;
using Obtanix.Datalog.Interfaces;

namespace BelvoRo.Core.ViewModels
{
  public sealed class DatalogScalarItemLineChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
  {
    /// <summary>
    /// Palette of 20 line colours filled by the static constructor; series colours cycle through it
    /// by modulo.
    /// </summary>
    private static SolidColorBrush[] BRUSHES = new SolidColorBrush[20];

    /// <summary>
    /// This is the record of what is plotted. Its CollectionChanged handler keeps
    /// mRenderableSeriesViewModels in step, so changes should go through Add, Remove and Clear.
    /// </summary>
    private ObservableCollection<DatalogScalarItemDataSeriesViewModel> mDatalogItems;
    private ObservableCollection<LineRenderableSeriesViewModel> mRenderableSeriesViewModels;
    private GenericChartOptionsViewModel mChartOptions;

    private string mTitle;
    private string mYLabel;
    private SynchronizationContext mUIContext;
    private bool mAutoScaleY;
    private bool mAutoScaleX;
    private DoubleRange mXVisibleRange;
    private DoubleRange mYVisibleRange;

    private ICommand mDragEnterCommand;
    private ICommand mDropCommand;

    public ICommand DragEnterCommand
    {
      get
      {
        return mDragEnterCommand;
      }
    }

    public ICommand DropCommand
    {
      get
      {
        return mDropCommand;
      }
    }

    public IEnumerable<LineRenderableSeriesViewModel> RenderableSeriesViewModels
    {
      get
      {
        return mRenderableSeriesViewModels;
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
      set
      {
        mAutoScaleY = value;
        UpdateProperty("AutoScaleY");
        // AutoRangeY is derived from this flag, so both names are raised to refresh bindings on
        // either one.
        UpdateProperty("AutoRangeY");
      }
    }

    public AutoRange AutoRangeY
    {
      get
      {
        // Maps the flag onto the axis mode. On means always refit to the data; off means never
        // refit, so YVisibleRange stays in force.
        return mAutoScaleY ? AutoRange.Always : AutoRange.Never;
      }
    }

    public bool AutoScaleX
    {
      get
      {
        return mAutoScaleX;
      }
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

    public DatalogScalarItemLineChartViewModel(GenericChartOptionsViewModel chartOptions)
    {
      mUIContext = SynchronizationContext.Current;

      mChartOptions = chartOptions;
      // Lets the shared options object ask this chart to zoom to fit its data.
      mChartOptions.ZoomExtentsRequested += new EventHandler<EventArgs>(OnChartOptionsZoomExtentsRequested);

      // Both axes start in automatic mode, so the empty ranges below take effect only once auto
      // scaling is turned off.
      mAutoScaleY = true;
      mAutoScaleX = true;
      mXVisibleRange = new DoubleRange();
      mYVisibleRange = new DoubleRange();

      mDatalogItems = new ObservableCollection<DatalogScalarItemDataSeriesViewModel>();
      // Hooked before any item can be added, so every addition produces a renderable series.
      mDatalogItems.CollectionChanged += new NotifyCollectionChangedEventHandler(OnDatalogItemsCollectionChanged);

      mRenderableSeriesViewModels = new ObservableCollection<LineRenderableSeriesViewModel>();

      mDragEnterCommand = new RelayCommand(ExecuteDragEnterCommand, CanExecuteDragEnterCommand);
      mDropCommand = new RelayCommand(ExecuteDropCommand, CanExecuteDropCommand);
    }

    static DatalogScalarItemLineChartViewModel()
    {
      BRUSHES[0] = Brushes.Red;
      BRUSHES[1] = Brushes.Blue;
      BRUSHES[2] = Brushes.Green;
      BRUSHES[3] = Brushes.Orange;
      BRUSHES[4] = Brushes.Violet;
      BRUSHES[5] = Brushes.Magenta;
      BRUSHES[6] = Brushes.Turquoise;
      BRUSHES[7] = Brushes.DarkOrange;
      BRUSHES[8] = Brushes.Tan;
      BRUSHES[9] = Brushes.Brown;
      BRUSHES[10] = Brushes.Tomato;
      BRUSHES[11] = Brushes.DodgerBlue;
      BRUSHES[12] = Brushes.LimeGreen;
      BRUSHES[13] = Brushes.Yellow;
      BRUSHES[14] = Brushes.Purple;
      BRUSHES[15] = Brushes.DeepPink;
      BRUSHES[16] = Brushes.DarkRed;
      BRUSHES[17] = Brushes.MidnightBlue;
      BRUSHES[18] = Brushes.DarkGray;
      BRUSHES[19] = Brushes.Pink;
    }

    private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
    {
      foreach (var item in mDatalogItems)
      {
        // Each series asks the surface it is attached to to redraw zoomed to fit the data.
        item.DataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
      }
    }

    private void OnDatalogItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Clear raises Reset without listing the old items, so the renderable series are cleared all
      // at once instead of matched one by one.
      if (e.Action == NotifyCollectionChangedAction.Reset)
      {
        mRenderableSeriesViewModels.Clear();
        return;
      }

      if (e.NewItems != null)
      {
        foreach (DatalogScalarItemDataSeriesViewModel item in e.NewItems)
        {
          // The colour comes from the item count after the addition. The first series therefore
          // gets index 1 (Blue), not 0, and the 20th wraps to index 0 (Red). Each series draws
          // with a thickness of 2.
          mRenderableSeriesViewModels
            .Add
            (
              new LineRenderableSeriesViewModel
              {
                DataSeries = item.DataSeries,
                Stroke = BRUSHES[mDatalogItems.Count % BRUSHES.Length].Color,
                StrokeThickness = 2
              }
            );
        }
      }

      if (e.OldItems != null)
      {
        foreach (DatalogScalarItemDataSeriesViewModel item in e.OldItems)
        {
          // Series are matched by data-series reference. ToArray takes a snapshot of the matches,
          // because removing from the live collection while enumerating it would throw.
          foreach (var renderableSeriesViewModel in mRenderableSeriesViewModels
            .Where(x => x.DataSeries == item.DataSeries)
            .ToArray()
          )
          {
            mRenderableSeriesViewModels.Remove(renderableSeriesViewModel);
          }
        }
      }
    }

    private bool CanExecuteDropCommand(object parameter)
    {
      // Only drag event arguments enable the command; any other parameter leaves it disabled.
      return parameter is DragEventArgs;
    }

    private void ExecuteDropCommand(object parameter)
    {
      DragEventArgs eventArgs = parameter as DragEventArgs;

      // Check if the drag event contains relevant data.
      if (eventArgs.Data.GetDataPresent(typeof(DatalogUploadItemTreeViewModel)))
      {
        var item = (DatalogUploadItemTreeViewModel)eventArgs.Data
          .GetData(typeof(DatalogUploadItemTreeViewModel));
        // Array items are skipped and the event is left unhandled, which matches the None effect
        // shown on drag enter.
        if (!item.IsArray)
        {
          Add(new DatalogScalarItemDataSeriesViewModel(item.Parent.DatalogUpload, item.Item));
          eventArgs.Handled = true;
        }
      }
      else if (eventArgs.Data.GetDataPresent(typeof(DatalogUploadTreeViewModel)))
      {
        var items = (DatalogUploadTreeViewModel)eventArgs.Data
          .GetData(typeof(DatalogUploadTreeViewModel));
        foreach (var item in items.Items)
        {
          // Only checked scalar items that also pass the tree's current filter are added, and Add
          // drops any that are already plotted.
          if (!item.IsArray && item.IsChecked && items.FilteredItems.Contains(item))
          {
            Add(new DatalogScalarItemDataSeriesViewModel(item.Parent.DatalogUpload, item.Item));
          }
        }
        // Marked handled for a whole-upload drop even when no item qualified.
        eventArgs.Handled = true;
      }
    }

    /// <summary>
    /// Determines if the Drag command is valid.
    /// </summary>
    private bool CanExecuteDragEnterCommand(object parameter)
    {
      return parameter is DragEventArgs;
    }

    /// <summary>
    /// Accepts dragged scalar items on the chart and rejects arrays.
    /// </summary>
    /// <remarks>
    /// This method changes the appearance of the cursor.
    /// </remarks>
    private void ExecuteDragEnterCommand(object parameter)
    {
      DragEventArgs eventArgs = parameter as DragEventArgs;

      if (eventArgs.Data.GetDataPresent(typeof(DatalogUploadItemTreeViewModel)))
      {
        var item = (DatalogUploadItemTreeViewModel)eventArgs.Data
          .GetData(typeof(DatalogUploadItemTreeViewModel));
        eventArgs.Effects = (item.IsArray) ? DragDropEffects.None : DragDropEffects.Copy;
        eventArgs.Handled = true;
      }
      else if (eventArgs.Data.GetDataPresent(typeof(DatalogUploadTreeViewModel)))
      {
        var viewModel = (DatalogUploadTreeViewModel)eventArgs.Data
          .GetData(typeof(DatalogUploadTreeViewModel));
        // Shows Copy only if the drop would add at least one item, using the same test as the drop
        // handler.
        eventArgs.Effects = (viewModel.Items.Any(x => ((!x.IsArray && x.IsChecked) && viewModel.FilteredItems.Contains(x))))
          ? DragDropEffects.Copy : DragDropEffects.None;
        eventArgs.Handled = true;
      }
    }

    public void Add(DatalogScalarItemDataSeriesViewModel item)
    {
      // Duplicates are detected by the underlying datalog item reference, so dropping the same
      // item twice plots it once; a null item is ignored.
      if (item != null && mDatalogItems.FirstOrDefault(x => x.Item == item.Item) == null)
      {
        mDatalogItems.Add(item);
      }
    }

    public void Remove(IDatalogItem datalogItem)
    {
      // ToArray takes a snapshot because removing from mDatalogItems while enumerating it would
      // throw. Each removal raises the handler, which also removes the matching renderable series.
      foreach (var item in mDatalogItems.Where(x => x.Item == datalogItem).ToArray())
      {
        mDatalogItems.Remove(item);
      }
    }

    public void Clear()
    {
      // Raises Reset, which makes the handler clear every renderable series.
      mDatalogItems.Clear();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void UpdateProperty(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    /// <summary>
    /// Writes both auto-scale flags and both visible ranges, even when auto scaling means the
    /// ranges are not in use.
    /// </summary>
    public UserSettings GetSettings(string name)
    {
      UserSettings settings = new UserSettings()
      {
        Name = name
      };

      settings.Write("AutoScaleX", AutoScaleX);
      settings.Write("AutoScaleY", AutoScaleY);
      settings.Write("XAxisMin", XVisibleRange.Min);
      settings.Write("XAxisMax", XVisibleRange.Max);
      settings.Write("YAxisMin", YVisibleRange.Min);
      settings.Write("YAxisMax", YVisibleRange.Max);

      return settings;
    }

    public void RestoreFromSettings(UserSettings settings)
    {
      if (settings.Exists("AutoScaleX"))
      {
        // The flags are restored first because the range steps below check them.
        this.AutoScaleX = settings.ReadBoolean("AutoScaleX");
      }
      if (settings.Exists("AutoScaleY"))
      {
        this.AutoScaleY = settings.ReadBoolean("AutoScaleY");
      }

      if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !this.AutoScaleX)
      {
        // A range is applied only while its axis is manual, since auto ranging would override it.
        // SetMinMax changes the existing range object in place and bypasses the property setter,
        // so the change notification is raised by hand.
        this.XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
        UpdateProperty("XVisibleRange");
      }

      if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax") && !this.AutoScaleY)
      {
        this.YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
        UpdateProperty("YVisibleRange");
      }
    }
  }
}
