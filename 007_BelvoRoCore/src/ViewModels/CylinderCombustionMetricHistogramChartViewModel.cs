/*
 * Keeps a histogram of one combustion metric for each of up to twenty cylinders and exposes the
 * histograms as line series for a chart. Three parallel collections share one index. A histogram
 * model collects the values, an XY data series mirrors that model's bins and percentages, and a
 * renderable series view model draws that data series in a fixed colour. Callers feed data through
 * Update with a one-based cylinder number and a statistics manager, and each call adds the latest
 * value of the selected metric to that cylinder's model and rebuilds its series. Bin count and
 * boundaries are shared by all cylinders, and changing any of them, or the metric, rebuilds every
 * series. Axis options, bin settings, the metric and per-cylinder visibility are saved to and
 * restored from user settings.
 */
using BelvoRo.Core.Models;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Framework;
using SciChart.Data.Model;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;

namespace BelvoRo.Core.ViewModels
{
   /// <summary>
   /// Implements INotifyPropertyChanged for bindings and ISupportsUserSettings, whose two methods,
   /// GetSettings and RestoreFromSettings, use matching keys.
   /// </summary>
   public sealed class CylinderCombustionMetricHistogramChartViewModel
      : INotifyPropertyChanged, Interfaces.ISupportsUserSettings
   {
      /// <summary>
      /// Sets how many models, data series and renderable series the constructor builds, and bounds
      /// every cylinder loop and the range check in Update. CYLINDER_BRUSHES must hold at least
      /// this many entries, or the constructor fails when it indexes the array.
      /// </summary>
      const int MAX_NUM_CYLINDERS = 20;
      /// <summary>
      /// One stroke colour per cylinder, picked by zero-based index, so cylinder 1 is red and
      /// cylinder 20 is midnight blue.
      /// </summary>
      readonly static SolidColorBrush[] CYLINDER_BRUSHES = { Brushes.Red, Brushes.Blue, Brushes.Green, Brushes.Orange, Brushes.Violet,
                                                             Brushes.Magenta, Brushes.Turquoise, Brushes.Black, Brushes.Brown, Brushes.Tomato,
                                                             Brushes.DodgerBlue, Brushes.LimeGreen, Brushes.Yellow, Brushes.Purple, Brushes.DeepPink,
                                                             Brushes.DarkSlateGray, Brushes.Lavender, Brushes.Beige, Brushes.DarkRed, Brushes.MidnightBlue };

      /// <summary>
      /// Chart-facing series. Entry i draws mDataSeries[i], so cylinder n sits at index n - 1 in
      /// all three collections.
      /// </summary>
      ObservableCollection<IRenderableSeriesViewModel> mRenderableSeriesViewModels;
      /// <summary>
      /// Each entry is cleared and refilled from the matching histogram model whenever that model
      /// changes, rather than appended to point by point.
      /// </summary>
      ObservableCollection<SciChart.Charting.Model.DataSeries.IDataSeries<double, double>> mDataSeries;
      /// <summary>
      /// Holds the bins, percentages and counts. Bin settings are read from the first entry because
      /// the setters keep all entries equal.
      /// </summary>
      ObservableCollection<HistogramChartModel> mHistograms;
      GenericChartOptionsViewModel mChartOptions;
      CylinderCombustionMetric mCylinderCombustionMetric;
      string mTitle;
      string mXAxisTitle;
      bool mAutoScaleX;
      bool mAutoScaleY;
      bool mAutoHideUnavailableCylinders;
      DoubleRange mXVisibleRange;
      DoubleRange mYVisibleRange;
      SynchronizationContext mUIContext;
      ICommand mCylinderCombustionMetricSelectCommand;
      ICommand mResetCommand;
      ICommand mShowHideAllCommand;

      #region Properties

      public ICommand CylinderCombustionMetricSelectCommand { get { return mCylinderCombustionMetricSelectCommand; } }

      public ICommand ResetCommand { get { return mResetCommand; } }

      public ICommand ShowHideAllCommand { get { return mShowHideAllCommand; } }

      public string Title
      {
         get { return mTitle; }
         private set
         {
            mTitle = value;
            UpdateProperty("Title");
         }
      }

      public string XAxisTitle
      {
         get { return mXAxisTitle; }
         private set
         {
            mXAxisTitle = value;
            UpdateProperty("XAxisTitle");
         }
      }

      public ObservableCollection<IRenderableSeriesViewModel> RenderableSeriesViewModels
      {
         get { return mRenderableSeriesViewModels; }
      }

      public GenericChartOptionsViewModel ChartOptions
      {
         get { return mChartOptions; }
      }

      public CylinderCombustionMetric CylinderCombustionMetric
      {
         get { return mCylinderCombustionMetric; }
         set
         {
            // The metric is stored before the title is chosen because UpdateYAxisTitle switches on
            // this property. The histograms are then reset through Clear, and a zoom-to-fit is
            // requested for the new value range.
            mCylinderCombustionMetric = value;
            UpdateYAxisTitle();
            Clear();
            OnChartOptionsZoomExtentsRequested(null, null);
            UpdateProperty("CylinderCombustionMetric");
         }
      }

      public bool AutoScaleX
      {
         get { return mAutoScaleX; }
         set
         {
            // AutoRangeX is derived from this flag, so its change notice is raised too, or
            // bindings to the axis auto-range would go stale.
            mAutoScaleX = value;
            UpdateProperty("AutoScaleX");
            UpdateProperty("AutoRangeX");
         }
      }

      public bool AutoScaleY
      {
         get { return mAutoScaleY; }
         set
         {
            // AutoRangeY is derived from this flag, so it is renotified as well.
            mAutoScaleY = value;
            UpdateProperty("AutoScaleY");
            UpdateProperty("AutoRangeY");
         }
      }

      public bool AutoHideUnavailableCylinders
      {
         get { return mAutoHideUnavailableCylinders; }
         set
         {
            mAutoHideUnavailableCylinders = value;
            // Turning the option on hides every series that has no points. Turning it off leaves
            // visibility as it is, so hidden series stay hidden until the user or new data in
            // Update shows them.
            if (value)
            {
               foreach (var renderableSeriesViewModel in mRenderableSeriesViewModels)
               {
                  renderableSeriesViewModel.IsVisible = (renderableSeriesViewModel.DataSeries.Count > 0);
               }
            }

            UpdateProperty("AutoHideUnavailableCylinders");
         }
      }

      public AutoRange AutoRangeY
      {
         // True maps to AutoRange.Always and false to AutoRange.Never. AutoScaleY raises this
         // property's change notice.
         get { return mAutoScaleY ? AutoRange.Always : AutoRange.Never; }
      }

      public AutoRange AutoRangeX
      {
         get { return mAutoScaleX ? AutoRange.Always : AutoRange.Never; }
      }

      public DoubleRange XVisibleRange
      {
         get { return mXVisibleRange; }
         set
         {
            mXVisibleRange = value;
            UpdateProperty("XVisibleRange");
         }
      }

      public DoubleRange YVisibleRange
      {
         get { return mYVisibleRange; }
         set
         {
            mYVisibleRange = value;
            UpdateProperty("YVisibleRange");
         }
      }

      public int NumberOfBins
      {
         // Reads the first model only. The setter writes the same value to all twenty models, so
         // any entry would give the same answer.
         get { return mHistograms.First().NumberOfBins; }
         set
         {
            //
            // Apply to all cylinders (set new settings)
            //
            for (int i = 0; i < MAX_NUM_CYLINDERS; ++i)
            {
               // Each model takes the new count before its series is rebuilt, so the series shows
               // bins built with the new setting.
               mHistograms[i].NumberOfBins = value;

               //
               // Clear histogram and re-populate with new info
               //
               mDataSeries[i].Clear();
               // Clear followed by Append replaces every point. Appending alone would leave the
               // old bins in the series beside the new ones.
               mDataSeries[i].Append(mHistograms[i].Bins, new[] { mHistograms[i].Percentage });
            }

            // A rebuild can leave a series empty, so visibility is re-evaluated here. With
            // auto-hide off, visibility is left untouched.
            if (AutoHideUnavailableCylinders)
            {
               foreach (var renderableSeriesViewModel in mRenderableSeriesViewModels)
               {
                  renderableSeriesViewModel.IsVisible = (renderableSeriesViewModel.DataSeries.Count > 0);
               }
            }

            UpdateProperty("NumberOfBins");
            // PopulationSize is derived from the models, so it is renotified after they change.
            UpdateProperty("PopulationSize");
         }
      }

      public double LeftBoundary
      {
         get { return mHistograms.First().LeftBoundary; }
         set
         {
            //
            // Apply to all cylinders (set new settings)
            //
            for (int i = 0; i < MAX_NUM_CYLINDERS; ++i)
            {
               // The boundary is shared by every cylinder, as in NumberOfBins, and each series is
               // rebuilt after its model changes.
               mHistograms[i].LeftBoundary = value;

               //
               // Clear histogram and re-populate with new info
               //
               mDataSeries[i].Clear();
               mDataSeries[i].Append(mHistograms[i].Bins, new[] { mHistograms[i].Percentage });
            }

            if (AutoHideUnavailableCylinders)
            {
               foreach (var renderableSeriesViewModel in mRenderableSeriesViewModels)
               {
                  renderableSeriesViewModel.IsVisible = (renderableSeriesViewModel.DataSeries.Count > 0);
               }
            }

            UpdateProperty("LeftBoundary");
            UpdateProperty("PopulationSize");
         }
      }

      public double RightBoundary
      {
         get { return mHistograms.First().RightBoundary; }
         set
         {
            //
            // Apply to all cylinders (set new settings)
            //
            for (int i = 0; i < MAX_NUM_CYLINDERS; ++i)
            {
               // Same pattern for the right boundary: all twenty models take the value, and each
               // series is refilled from its model.
               mHistograms[i].RightBoundary = value;

               //
               // Clear histogram and re-populate with new info
               //
               mDataSeries[i].Clear();
               mDataSeries[i].Append(mHistograms[i].Bins, new[] { mHistograms[i].Percentage });
            }

            if (AutoHideUnavailableCylinders)
            {
               foreach (var renderableSeriesViewModel in mRenderableSeriesViewModels)
               {
                  renderableSeriesViewModel.IsVisible = (renderableSeriesViewModel.DataSeries.Count > 0);
               }
            }

            UpdateProperty("RightBoundary");
            UpdateProperty("PopulationSize");
         }
      }

      public uint PopulationSize
      {
         // Returns the largest sample count over all cylinders, not the sum. For example, counts
         // of 120, 80 and 0 give 120. The collection holds twenty entries after construction, so
         // Max never sees an empty sequence.
         get { return mHistograms.Max(x => x.Count); }
      }

      #endregion Properties

      #region Constructor

      public CylinderCombustionMetricHistogramChartViewModel(GenericChartOptionsViewModel chartOptions)
      {
         mUIContext = SynchronizationContext.Current;
         mChartOptions = chartOptions;
         // Zoom-extents requests from the shared chart options are forwarded to every series
         // through this handler.
         mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;
         mRenderableSeriesViewModels = new ObservableCollection<IRenderableSeriesViewModel>();
         mHistograms = new ObservableCollection<HistogramChartModel>();
         mDataSeries = new ObservableCollection<SciChart.Charting.Model.DataSeries.IDataSeries<double, double>>();

         //
         // Initialize Histogram Charts
         //
         for (int i = 0; i < MAX_NUM_CYLINDERS; ++i)
         {
            // Each pass adds one model, one series and one renderable series, so Last() in the
            // next lines refers to the entries just added for cylinder i + 1.
            mHistograms.Add(new HistogramChartModel());
            // AcceptsUnsortedData lets the series take the bin x-values in the order the model
            // gives them.
            mDataSeries.Add(new SciChart.Charting.Model.DataSeries.XyDataSeries<double, double>()
            {
               SeriesName = String.Format("Cylinder #{0}", i + 1),
               AcceptsUnsortedData = true
            });
            // Seeds the series from the new model, so the series mirrors the model from the start.
            mDataSeries.Last().Append(mHistograms.Last().Bins, new[] { mHistograms.Last().Percentage });

            // IsDigitalLine draws each bin as a step, which gives a histogram outline. The series
            // starts visible, but the auto-hide setting at the end of the constructor may hide
            // empty series.
            mRenderableSeriesViewModels.Add(new LineRenderableSeriesViewModel()
            {
               IsVisible = true,
               DataSeries = mDataSeries.Last(),
               Stroke = CYLINDER_BRUSHES[i].Color,
               StrokeThickness = 2,
               IsDigitalLine = true
            });
         }

         // Must follow the loop. The setter calls Clear, which reads NumberOfBins from
         // mHistograms.First() and rebuilds all twenty series, and then walks every renderable
         // series for zoom-to-fit. Setting the metric through the property also fills in
         // XAxisTitle.
         CylinderCombustionMetric = CylinderCombustionMetric.PeakPressure;

         // The select command's parameter must be a CylinderCombustionMetric value for the command
         // to run.
         mCylinderCombustionMetricSelectCommand = new RelayCommand(ExecuteCylinderCombustionMetricSelectCommand, CanExecuteCylinderCombustionMetricSelectCommand);
         mResetCommand = new RelayCommand(ExecuteResetCommand, CanExecuteResetCommand);
         mShowHideAllCommand = new RelayCommand(ExecuteShowHideAllCommand, CanExecuteShowHideAllCommand);
         // Default manual ranges, kept unless RestoreFromSettings loads saved ones.
         mXVisibleRange = new DoubleRange(0, 100);
         mYVisibleRange = new DoubleRange(0, 120);

         // Assigning through the properties raises their notices. AutoHideUnavailableCylinders =
         // true then hides any series that seeding left without points.
         AutoScaleX = true;
         AutoScaleY = true;
         AutoHideUnavailableCylinders = true;

         Title = "Cylinder Combustion Metric Histogram";
      }

      #endregion Constructor

      #region Event Handlers

      /// <summary>
      /// Runs on the chart options event and is also called directly, with null arguments, from the
      /// metric setter; the arguments are not used. Each series asks its parent surface to redraw
      /// with the Y axis fitted to its data.
      /// </summary>
      void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
      {
         foreach (var renderableSeriesViewModel in mRenderableSeriesViewModels)
         {
            renderableSeriesViewModel.DataSeries.InvalidateParentSurface(SciChart.Charting.Model.DataSeries.RangeMode.ZoomToFitY, true);
         }
      }

      #endregion Event Handlers

      #region Methods

      /// <summary>
      /// Picks XAxisTitle, a label plus unit, for the selected metric, because metric values run
      /// along the X axis of the histogram. A metric with no case leaves the previous title in
      /// place.
      /// </summary>
      void UpdateYAxisTitle()
      {
         switch (CylinderCombustionMetric)
         {
            case CylinderCombustionMetric.SOC:
               XAxisTitle = "SOC [°CA]";
               break;
            case CylinderCombustionMetric.CA10:
               XAxisTitle = "CA10 [°CA]";
               break;
            case CylinderCombustionMetric.CAx1:
               XAxisTitle = "CAx1 [°CA]";
               break;
            case CylinderCombustionMetric.CA50:
               XAxisTitle = "CA50 [°CA]";
               break;
            case CylinderCombustionMetric.CAx2:
               XAxisTitle = "CAx2 [°CA]";
               break;
            case CylinderCombustionMetric.CA90:
               XAxisTitle = "CA90 [°CA]";
               break;
            case CylinderCombustionMetric.COVOfIMEP:
               XAxisTitle = "COV of IMEP [%]";
               break;
            case CylinderCombustionMetric.PeakLocation:
               XAxisTitle = "Peak Location [°CA]";
               break;
            case CylinderCombustionMetric.PeakPressure:
               XAxisTitle = "Peak Pressure [bar]";
               break;
            case CylinderCombustionMetric.MisfirePercent:
               XAxisTitle = "Misfire [%]";
               break;
            case CylinderCombustionMetric.LatefirePercent:
               XAxisTitle = "Latefire [%]";
               break;
            case CylinderCombustionMetric.PMEP:
               XAxisTitle = "PMEP [bar]";
               break;
            case CylinderCombustionMetric.IMEPGross:
               XAxisTitle = "IMEP Gross [bar]";
               break;
            case CylinderCombustionMetric.IMEPNet:
               XAxisTitle = "IMEP Net [bar]";
               break;
            case CylinderCombustionMetric.KnockIntensity:
               XAxisTitle = "Knock Intensity [%]";
               break;
            case CylinderCombustionMetric.CombustionIntensity:
               XAxisTitle = "Combustion Intensity [%]";
               break;
            case CylinderCombustionMetric.ROPRMax:
               XAxisTitle = "ROPR Max [bar/°CA]";
               break;
            case CylinderCombustionMetric.MaxKnockPressure:
               XAxisTitle = "Max Knock Pressure [bar]";
               break;
            case CylinderCombustionMetric.KnockRippleSum:
               XAxisTitle = "Knock Ripple Sum [bar]";
               break;
         }
      }

      #endregion Methods

      #region Action Handlers

      bool CanExecuteCylinderCombustionMetricSelectCommand(object parameter)
      {
         // Guards the cast in the execute method. A null or non-metric parameter makes the command
         // unavailable.
         return parameter is CylinderCombustionMetric;
      }

      void ExecuteCylinderCombustionMetricSelectCommand(object parameter)
      {
         CylinderCombustionMetric = (CylinderCombustionMetric)parameter;
      }

      bool CanExecuteShowHideAllCommand(object parameter)
      {
         return true;
      }

      void ExecuteShowHideAllCommand(object parameter)
      {
         // Toggles all series as a group. If at least one series is hidden, all become visible;
         // otherwise all are hidden. With cylinders 1 and 2 hidden, one press shows all twenty and
         // the next press hides all twenty.
         bool show = mRenderableSeriesViewModels.Any(x => !x.IsVisible);

         foreach (var renderableSeriesViewModel in mRenderableSeriesViewModels)
         {
            renderableSeriesViewModel.IsVisible = show;
         }
      }

      bool CanExecuteResetCommand(object parameter)
      {
         return true;
      }

      void ExecuteResetCommand(object parameter)
      {
         // Goes through Clear and leaves the metric, boundaries, bin count and axis options
         // unchanged.
         Clear();
      }

      #endregion Action Handlers

      #region Public Methods

      public void Update(int cylinder, CylinderCombustionMetricStatisticsManager statisticsManager)
      {
         // The cylinder number is one-based. Zero, negatives and values above twenty are ignored
         // without an error, and cylinder 3 maps to index 2.
         if (cylinder > 0 && cylinder <= MAX_NUM_CYLINDERS)
         {
            int index = cylinder - 1;
            double value = 0;
            // Takes only the latest value of the selected metric. A metric without a case leaves
            // value at 0, and that 0 is still added to the histogram.
            switch (CylinderCombustionMetric)
            {
               case CylinderCombustionMetric.SOC:
                  value = statisticsManager.GetMetricsStatistics(cylinder).SOC.LastValue;
                  break;
               case CylinderCombustionMetric.CA10:
                  value = statisticsManager.GetMetricsStatistics(cylinder).CA10.LastValue;
                  break;
               case CylinderCombustionMetric.CAx1:
                  value = statisticsManager.GetMetricsStatistics(cylinder).CAx1.LastValue;
                  break;
               case CylinderCombustionMetric.CA50:
                  value = statisticsManager.GetMetricsStatistics(cylinder).CA50.LastValue;
                  break;
               case CylinderCombustionMetric.CAx2:
                  value = statisticsManager.GetMetricsStatistics(cylinder).CAx2.LastValue;
                  break;
               case CylinderCombustionMetric.CA90:
                  value = statisticsManager.GetMetricsStatistics(cylinder).CA90.LastValue;
                  break;
               case CylinderCombustionMetric.COVOfIMEP:
                  value = statisticsManager.GetMetricsStatistics(cylinder).COVOfIMEP.LastValue;
                  break;
               case CylinderCombustionMetric.PeakLocation:
                  value = statisticsManager.GetMetricsStatistics(cylinder).PeakLocation.LastValue;
                  break;
               case CylinderCombustionMetric.PeakPressure:
                  value = statisticsManager.GetMetricsStatistics(cylinder).PeakPressure.LastValue;
                  break;
               case CylinderCombustionMetric.MisfirePercent:
                  value = statisticsManager.GetMetricsStatistics(cylinder).MisfirePercent.LastValue;
                  break;
               case CylinderCombustionMetric.LatefirePercent:
                  value = statisticsManager.GetMetricsStatistics(cylinder).LatefirePercent.LastValue;
                  break;
               case CylinderCombustionMetric.PMEP:
                  value = statisticsManager.GetMetricsStatistics(cylinder).PMEP.LastValue;
                  break;
               case CylinderCombustionMetric.IMEPGross:
                  value = statisticsManager.GetMetricsStatistics(cylinder).IMEPGross.LastValue;
                  break;
               case CylinderCombustionMetric.IMEPNet:
                  value = statisticsManager.GetMetricsStatistics(cylinder).IMEPNet.LastValue;
                  break;
               case CylinderCombustionMetric.KnockIntensity:
                  value = statisticsManager.GetMetricsStatistics(cylinder).KnockIntensity.LastValue;
                  break;
               case CylinderCombustionMetric.CombustionIntensity:
                  value = statisticsManager.GetMetricsStatistics(cylinder).CombustionIntensity.LastValue;
                  break;
               case CylinderCombustionMetric.ROPRMax:
                  value = statisticsManager.GetMetricsStatistics(cylinder).ROPRMax.LastValue;
                  break;
               case CylinderCombustionMetric.MaxKnockPressure:
                  value = statisticsManager.GetMetricsStatistics(cylinder).MaxKnockPressure.LastValue;
                  break;
               case CylinderCombustionMetric.KnockRippleSum:
                  value = statisticsManager.GetMetricsStatistics(cylinder).KnockRippleSum.LastValue;
                  break;
               default:
                  break;
            }

            // The model is updated first so that the rebuild below reads the new bins and
            // percentages.
            mHistograms[index].Update(value);
            // SuspendUpdates groups the clear and the append into one change, so the chart does
            // not draw the empty series in between.
            using (mDataSeries[index].SuspendUpdates())
            {
               mDataSeries[index].Clear();
               mDataSeries[index].Append(mHistograms[index].Bins, new[] { mHistograms[index].Percentage });
            }

            // New data reveals a series that auto-hide had hidden. This step only ever shows
            // series, so while auto-hide is on, a series the user hid by hand also reappears on
            // its next value.
            if (mAutoHideUnavailableCylinders && !mRenderableSeriesViewModels[index].IsVisible)
            {
               mRenderableSeriesViewModels[index].IsVisible = true;
            }

            // Each value changes this cylinder's count, so the derived PopulationSize is
            // renotified.
            UpdateProperty("PopulationSize");
         }
      }

      public void Clear()
      {
         // The self-assignment runs the NumberOfBins setter. The setter pushes the current count,
         // read from the first model, to every model, clears and rebuilds every series, and
         // re-applies auto-hide.
         NumberOfBins = NumberOfBins;
      }

      #endregion Public Methods

      #region INotifyPropertyChanged Implementation

      public event PropertyChangedEventHandler PropertyChanged;
      /// <summary>
      /// Raises PropertyChanged for bindings. The string must match the property name exactly,
      /// because nothing checks it.
      /// </summary>
      private void UpdateProperty(string propertyName)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }

      #endregion INotifyPropertyChanged Implementation
      #region ISupportsUserSettings Implementation

      /// <summary>
      /// Writes every restorable option under a fixed key that RestoreFromSettings reads back. Bin
      /// settings come from the first model, which is valid because all models share them.
      /// </summary>
      public UserSettings GetSettings(string name)
      {
         var settings = new UserSettings()
         {
            Name = name
         };
         //
         // Settings
         //
         settings.Write("AutoScaleX", AutoScaleX);
         settings.Write("AutoScaleY", AutoScaleY);
         settings.Write("AutoHideUnavailableCylinders", AutoHideUnavailableCylinders);
         settings.Write("XAxisMin", XVisibleRange.Min);
         settings.Write("XAxisMax", XVisibleRange.Max);
         settings.Write("YAxisMin", YVisibleRange.Min);
         settings.Write("YAxisMax", YVisibleRange.Max);
         settings.Write("CylinderCombustionMetric", CylinderCombustionMetric);

         settings.Write("LeftBoundary", LeftBoundary);
         settings.Write("RightBoundary", RightBoundary);
         settings.Write("NumberOfBins", NumberOfBins);

         // Visibility keys are one-based, so index 0 is stored as Cylinder1Visibility.
         for (int i = 1; i <= MAX_NUM_CYLINDERS; ++i)
         {
            settings.Write(String.Format("Cylinder{0}Visibility", i), mRenderableSeriesViewModels[i - 1].IsVisible);
         }

         return settings;
      }

      /// <summary>
      /// Each key is optional and is applied only if present. The auto-scale flags are restored
      /// before the ranges because a saved range is applied only when auto-scaling for that axis is
      /// off. The metric comes before the bin settings because its setter calls Clear. Visibility
      /// comes last so that the auto-hide passes run by the earlier setters do not override the
      /// saved state.
      /// </summary>
      public void RestoreFromSettings(UserSettings settings)
      {
         if (settings.Exists("AutoScaleX"))
            AutoScaleX = settings.ReadBoolean("AutoScaleX");

         if (settings.Exists("AutoScaleY"))
            AutoScaleY = settings.ReadBoolean("AutoScaleY");

         if (settings.Exists("AutoHideUnavailableCylinders"))
            AutoHideUnavailableCylinders = settings.ReadBoolean("AutoHideUnavailableCylinders");

         if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !AutoScaleX)
         {
            // Changes the existing DoubleRange in place and bypasses the XVisibleRange setter, so
            // the change notice is raised by hand on the next line.
            XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
            UpdateProperty("XVisibleRange");
         }

         if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax") && !AutoScaleY)
         {
            // Same in-place update for the Y range, followed by a manual notice.
            YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
            UpdateProperty("YVisibleRange");
         }

         if (settings.Exists("CylinderCombustionMetric"))
            CylinderCombustionMetric = settings.ReadEnum<CylinderCombustionMetric>("CylinderCombustionMetric");

         // Each of the boundaries and the bin count rebuilds all twenty series, so up to three
         // full rebuilds run here, with the left boundary set before the right.
         if (settings.Exists("LeftBoundary"))
            LeftBoundary = settings.ReadDouble("LeftBoundary");

         if (settings.Exists("RightBoundary"))
            RightBoundary = settings.ReadDouble("RightBoundary");

         if (settings.Exists("NumberOfBins"))
            NumberOfBins = settings.ReadInt("NumberOfBins");

         for (int i = 1; i <= MAX_NUM_CYLINDERS; ++i)
         {
            if (settings.Exists(String.Format("Cylinder{0}Visibility", i)))
               mRenderableSeriesViewModels[i - 1].IsVisible = settings.ReadBoolean(String.Format("Cylinder{0}Visibility", i));
         }
      }

      #endregion ISupportsUserSettings Implementation
   }
}
