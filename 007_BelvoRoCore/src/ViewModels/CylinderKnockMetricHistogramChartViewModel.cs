/*
 * Keeps one histogram for each of up to twenty cylinders and exposes them as step-line chart
 * series for a bound chart view. Three collections run in parallel: histogram models, XY data
 * series and renderable series view models. They share the same zero-based index, so cylinder n
 * sits at position n-1 in each. Update feeds the latest value of the selected knock metric into
 * one cylinder's histogram and rebuilds that cylinder's series. Changes to bin count or boundaries
 * apply to all twenty histograms and rebuild every series. Switching the metric runs Clear and
 * zooms to fit, and axis, metric, histogram and visibility settings can be saved to and restored
 * from user settings.
 */
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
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
    public sealed class CylinderKnockMetricHistogramChartViewModel : INotifyPropertyChanged,
        ISupportsUserSettings
    {
        #region ICommands Definitions

        public ICommand CylinderKnockMetricSelectCommand => mCylinderKnockMetricSelectCommand;

        public ICommand ResetCommand => mResetCommand;

        public ICommand ShowHideAllCommand => mShowHideAllCommand;

        #endregion ICommands Definitions

        #region Members

        /// <summary>
        /// Fixed size of every per-cylinder collection. The valid cylinder numbers for Update are 1
        /// through this value, and CYLINDER_BRUSHES needs at least this many entries.
        /// </summary>
        private const int MAX_NUM_CYLINDERS = 20;

        /// <summary>
        /// Index i in these three collections belongs to cylinder i+1. The constructor fills all
        /// three in lockstep and nothing adds or removes items afterwards, so the mapping stays
        /// fixed.
        /// </summary>
        private ObservableCollection<IRenderableSeriesViewModel> mRenderableSeriesViewModels;
        private ObservableCollection<IDataSeries<double, double>> mDataSeries;
        private ObservableCollection<HistogramChartModel> mHistograms;

        private GenericChartOptionsViewModel mChartOptions;

        private CylinderKnockMetric mCylinderKnockMetric;

        private string mTitle;
        private string mXAxisTitle;

        private bool mAutoScaleX;
        private bool mAutoScaleY;
        private bool mAutoHideUnavailableCylinders;

        /// <summary>
        /// Replaced through the setters, or changed in place by RestoreFromSettings. The
        /// constructor starts them at 0–100 and 0–120.
        /// </summary>
        private DoubleRange mXVisibleRange;
        private DoubleRange mYVisibleRange;

        private readonly SynchronizationContext mUIContext;

        private ICommand mCylinderKnockMetricSelectCommand;
        private ICommand mResetCommand;
        private ICommand mShowHideAllCommand;

        #endregion Members

        #region Properties

        public string Title
        {
            get { return mTitle; }
            private set
            {
                mTitle = value;
                UpdateProperty(nameof(Title));
            }
        }

        public string XAxisTitle
        {
            get { return mXAxisTitle; }
            private set
            {
                mXAxisTitle = value;
                UpdateProperty(nameof(XAxisTitle));
            }
        }

        public ObservableCollection<IRenderableSeriesViewModel> RenderableSeriesViewModels => mRenderableSeriesViewModels;

        public GenericChartOptionsViewModel ChartOptions => mChartOptions;

        public CylinderKnockMetric CylinderKnockMetric
        {
            get { return mCylinderKnockMetric; }
            // Order matters. The axis title follows the new metric first. Then Clear runs the
            // NumberOfBins path over all twenty histograms and series. Last, the chart is zoomed
            // to fit before the change is announced.
            set
            {
                mCylinderKnockMetric = value;
                UpdateYAxisTitle();

                Clear();
                OnChartOptionsZoomExtentsRequested(null, null);
                UpdateProperty(nameof(CylinderKnockMetric));
            }
        }

        public bool AutoScaleX
        {
            get { return mAutoScaleX; }
            set
            {
                mAutoScaleX = value;
                UpdateProperty(nameof(AutoScaleX));
                UpdateProperty(nameof(AutoRangeX));
            }
        }

        public bool AutoScaleY
        {
            get { return mAutoScaleY; }
            set
            {
                mAutoScaleY = value;
                UpdateProperty(nameof(AutoScaleY));
                UpdateProperty(nameof(AutoRangeY));
            }
        }

        /// <summary>
        /// Maps the flag to SciChart's AutoRange: true gives Always and false gives Never. The
        /// AutoScale setters raise notifications for these derived values as well.
        /// </summary>
        public AutoRange AutoRangeY => mAutoScaleY ? AutoRange.Always : AutoRange.Never;

        public AutoRange AutoRangeX => mAutoScaleX ? AutoRange.Always : AutoRange.Never;

        public bool AutoHideUnavailableCylinders
        {
            get { return mAutoHideUnavailableCylinders; }
            set
            {
                mAutoHideUnavailableCylinders = value;

                // Only switching the option on touches visibility: each series is shown when its
                // data series holds points and hidden when it is empty. Switching it off leaves
                // the current visibility as it is.
                if (value)
                {
                    foreach (var irsvm in mRenderableSeriesViewModels)
                    {
                        irsvm.IsVisible = irsvm.DataSeries.Count > 0;
                    }
                }

                UpdateProperty(nameof(AutoHideUnavailableCylinders));
            }
        }

        public DoubleRange XVisibleRange
        {
            get { return mXVisibleRange; }
            set
            {
                mXVisibleRange = value;
                UpdateProperty(nameof(XVisibleRange));
            }
        }

        public DoubleRange YVisibleRange
        {
            get { return mYVisibleRange; }
            set
            {
                mYVisibleRange = value;
                UpdateProperty(nameof(YVisibleRange));
            }
        }

        public int NumberOfBins
        {
            // Reads the first histogram only, which works because the setter below writes the same
            // value to all twenty.
            get { return mHistograms.First().NumberOfBins; }
            set
            {
                // Each histogram takes the new bin count, and its series is refilled from scratch
                // with Bins as x and Percentage as y. Without the Clear, the new points would be
                // added after the old ones.
                for (var cyl = 0; cyl < MAX_NUM_CYLINDERS; cyl++)
                {
                    mHistograms[cyl].NumberOfBins = value;

                    mDataSeries[cyl].Clear();
                    mDataSeries[cyl].Append(mHistograms[cyl].Bins, mHistograms[cyl].Percentage);
                }

                if (AutoHideUnavailableCylinders)
                {
                    foreach (var irsvm in mRenderableSeriesViewModels)
                    {
                        irsvm.IsVisible = irsvm.DataSeries.Count > 0;
                    }
                }

                UpdateProperty(nameof(NumberOfBins));
                // PopulationSize is computed from the histograms just changed, so it is
                // re-announced too.
                UpdateProperty(nameof(PopulationSize));
            }
        }

        public double LeftBoundary
        {
            get { return mHistograms.First().LeftBoundary; }
            set
            {
                // Same rebuild pattern as NumberOfBins: all twenty histograms take the new left
                // edge, every series is refilled, and auto-hide is checked again.
                for (var cyl = 0; cyl < MAX_NUM_CYLINDERS; cyl++)
                {
                    mHistograms[cyl].LeftBoundary = value;

                    mDataSeries[cyl].Clear();
                    mDataSeries[cyl].Append(mHistograms[cyl].Bins, mHistograms[cyl].Percentage);
                }

                if (AutoHideUnavailableCylinders)
                {
                    foreach (var irsvm in mRenderableSeriesViewModels)
                    {
                        irsvm.IsVisible = irsvm.DataSeries.Count > 0;
                    }
                }

                UpdateProperty(nameof(LeftBoundary));
                UpdateProperty(nameof(PopulationSize));
            }
        }

        public double RightBoundary
        {
            get { return mHistograms.First().RightBoundary; }
            set
            {
                // Same rebuild pattern as NumberOfBins, applied to the right edge.
                for (var cyl = 0; cyl < MAX_NUM_CYLINDERS; cyl++)
                {
                    mHistograms[cyl].RightBoundary = value;

                    mDataSeries[cyl].Clear();
                    mDataSeries[cyl].Append(mHistograms[cyl].Bins, mHistograms[cyl].Percentage);
                }

                if (AutoHideUnavailableCylinders)
                {
                    foreach (var irsvm in mRenderableSeriesViewModels)
                    {
                        irsvm.IsVisible = irsvm.DataSeries.Count > 0;
                    }
                }

                UpdateProperty(nameof(RightBoundary));
                UpdateProperty(nameof(PopulationSize));
            }
        }

        /// <summary>
        /// Largest sample count across cylinders, not the sum. With counts 5, 12 and 0 on three
        /// cylinders and the rest at 0, it reports 12.
        /// </summary>
        public uint PopulationSize => mHistograms.Max(x => x.Count);

        #endregion Properties

        #region Constructors

        public CylinderKnockMetricHistogramChartViewModel(GenericChartOptionsViewModel chartOptions)
        {
            mUIContext = SynchronizationContext.Current;

            mChartOptions = chartOptions;
            // Zoom requests from the shared chart options reach the same handler that the metric
            // setter calls directly.
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            mRenderableSeriesViewModels = new ObservableCollection<IRenderableSeriesViewModel>();

            mHistograms = new ObservableCollection<HistogramChartModel>();
            mDataSeries = new ObservableCollection<IDataSeries<double, double>>();

            for (var cyl = 0; cyl < MAX_NUM_CYLINDERS; cyl++)
            {
                mHistograms.Add(new HistogramChartModel());

                // AcceptsUnsortedData lets Append take the bin values in whatever order the
                // histogram supplies them.
                mDataSeries.Add(new XyDataSeries<double, double>()
                {
                    SeriesName = string.Format("Cylinder #{0}", cyl + 1),
                    AcceptsUnsortedData = true
                });

                mDataSeries.Last().Append(mHistograms.Last().Bins, mHistograms.Last().Percentage);

                // IsDigitalLine draws each line as a step line, so values hold flat between points
                // and give a stepped outline. The colour comes from CYLINDER_BRUSHES at the same
                // zero-based index.
                mRenderableSeriesViewModels.Add(new LineRenderableSeriesViewModel
                {
                    IsVisible = true,
                    DataSeries = mDataSeries.Last(),
                    Stroke = CYLINDER_BRUSHES[cyl].Color,
                    StrokeThickness = 2,
                    IsDigitalLine = true
                });
            }

            // Must run after the loop. The setter calls Clear, which reads mHistograms.First() and
            // indexes all twenty histograms and series, so it would throw on empty collections.
            // AutoHideUnavailableCylinders is still false here, so this first Clear changes no
            // visibility.
            CylinderKnockMetric = CylinderKnockMetric.KnockRatio;

            mCylinderKnockMetricSelectCommand = new RelayCommand(ExecuteCylinderKnockMetricSelectCommand, CanExecuteCylinderKnockMetricSelectCommand);
            mResetCommand = new RelayCommand(ExecuteResetCommand, CanExecuteResetCommand);
            mShowHideAllCommand = new RelayCommand(ExecuteShowHideAllCommand, CanExecuteShowHideAllCommand);

            // Written to the fields directly, so no change notification is raised for these
            // starting ranges.
            mXVisibleRange = new DoubleRange(0.0, 100.0);
            mYVisibleRange = new DoubleRange(0.0, 120.0);

            AutoScaleX = true;
            AutoScaleY = true;
            // Switching auto-hide on at this point hides every cylinder whose series is still
            // empty.
            AutoHideUnavailableCylinders = true;

            Title = "Cylinder Knock Metric Histogram";
        }

        #endregion Constructors

        #region Methods

        #region Event Handlers

        /// <summary>
        /// Asks each series' parent surface to redraw and fit the Y axis to the data. Sender and
        /// args are ignored, which lets the metric setter call it with nulls.
        /// </summary>
        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            foreach (var irsvm in mRenderableSeriesViewModels)
                irsvm.DataSeries.InvalidateParentSurface(RangeMode.ZoomToFitY, true);
        }

        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// Sets XAxisTitle to match the selected metric, since the histogram plots metric values
        /// along X. A metric with no case here leaves the previous title in place.
        /// </summary>
        private void UpdateYAxisTitle()
        {
            switch (CylinderKnockMetric)
            {
                case CylinderKnockMetric.KnockRatio:
                    XAxisTitle = "Knock Ratio [%]";
                    break;

                case CylinderKnockMetric.KnockSaturation:
                    XAxisTitle = "Knock Saturation [%]";
                    break;

                case CylinderKnockMetric.ReferenceSaturation:
                    XAxisTitle = "Reference Saturation [%]";
                    break;
            }
        }

        #endregion Private Methods

        #region ICommands Methods

        private bool CanExecuteCylinderKnockMetricSelectCommand(object parameter)
        {
            // Enabled only when the parameter is a boxed CylinderKnockMetric, which keeps the cast
            // in the execute method from failing.
            return parameter is CylinderKnockMetric;
        }

        private void ExecuteCylinderKnockMetricSelectCommand(object parameter)
        {
            CylinderKnockMetric = (CylinderKnockMetric)parameter;
        }

        private bool CanExecuteShowHideAllCommand(object parameter)
        {
            return true;
        }

        private void ExecuteShowHideAllCommand(object parameter)
        {
            // Toggle rule: if any cylinder is hidden, all are shown; only when every one is
            // visible are they all hidden. With 3 of 20 hidden, one click shows all 20 and a
            // second click hides all 20.
            var isVisible = mRenderableSeriesViewModels.Any(x => x.IsVisible == false);

            foreach (var irsvm in mRenderableSeriesViewModels)
                irsvm.IsVisible = isVisible;
        }

        private bool CanExecuteResetCommand(object parameter)
        {
            return true;
        }

        private void ExecuteResetCommand(object parameter)
        {
            Clear();
        }

        #endregion ICommands Methods

        #region Public Methods

        public void Update(int cylinder, CylinderKnockMetricStatisticsManager statisticsManager)
        {
            // Cylinder numbers are one-based. A value of 0, a negative number or anything above
            // twenty is ignored: no histogram changes and no notification is raised.
            if (cylinder > 0 && cylinder <= MAX_NUM_CYLINDERS)
            {
                var histId = cylinder - 1;
                // Stays 0.0 if the metric matches no case below, and that zero is then passed to
                // the histogram.
                var y = 0.0;

                // Only the LastValue of the selected metric for this cylinder is read, so each
                // call passes one value to the histogram.
                switch (CylinderKnockMetric)
                {
                    case CylinderKnockMetric.KnockRatio:
                        y = statisticsManager.GetMetricsStatistics(cylinder).KnockRatio.LastValue;
                        break;

                    case CylinderKnockMetric.KnockSaturation:
                        y = statisticsManager.GetMetricsStatistics(cylinder).KnockSaturation.LastValue;
                        break;

                    case CylinderKnockMetric.ReferenceSaturation:
                        y = statisticsManager.GetMetricsStatistics(cylinder).ReferenceSaturation.LastValue;
                        break;
                }

                mHistograms[histId].Update(y);

                // SuspendUpdates batches Clear and Append, so the chart does not redraw the
                // briefly empty series between them.
                using (mDataSeries[histId].SuspendUpdates())
                {
                    mDataSeries[histId].Clear();
                    mDataSeries[histId].Append(mHistograms[histId].Bins, mHistograms[histId].Percentage);
                }

                // With auto-hide on, new data shows a hidden cylinder again, even one the user hid
                // by hand. With auto-hide off, visibility is left alone.
                if (mAutoHideUnavailableCylinders && mRenderableSeriesViewModels[histId].IsVisible == false)
                {
                    mRenderableSeriesViewModels[histId].IsVisible = true;
                }

                UpdateProperty(nameof(PopulationSize));
            }
        }

        public void Clear()
        {
            // Writes back the current bin count so the NumberOfBins setter runs on all twenty
            // histograms. Each series is refilled and, with auto-hide on, empty cylinders are
            // hidden.
            NumberOfBins = NumberOfBins;
        }

        #endregion Public Methods

        #endregion Methods

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised synchronously on the calling thread, so a call to Update from another thread
        /// notifies bound views on that thread.
        /// </summary>
        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Implementation

        #region ISupportsUserSettings Methods

        public UserSettings GetSettings(string name)
        {
            // Keys match those read in RestoreFromSettings. Visibility uses one-based names,
            // Cylinder1Visibility through Cylinder20Visibility.
            var settings = new UserSettings
            {
                Name = name
            };

            settings.Write("AutoScaleX", AutoScaleX);
            settings.Write("AutoScaleY", AutoScaleY);
            settings.Write("AutoHideUnavailableCylinders", AutoHideUnavailableCylinders);

            // Ranges are saved even while autoscaling is on, but restore applies them only when
            // the matching autoscale flag is off.
            settings.Write("XAxisMin", XVisibleRange.Min);
            settings.Write("XAxisMax", XVisibleRange.Max);

            settings.Write("YAxisMin", YVisibleRange.Min);
            settings.Write("YAxisMax", YVisibleRange.Max);

            settings.Write("CylinderKnockMetric", CylinderKnockMetric);

            settings.Write("LeftBoundary", LeftBoundary);
            settings.Write("RightBoundary", RightBoundary);
            settings.Write("NumberOfBins", NumberOfBins);

            for (var cyl = 1; cyl <= MAX_NUM_CYLINDERS; cyl++)
                settings.Write(string.Format("Cylinder{0}Visibility", cyl), mRenderableSeriesViewModels[cyl - 1].IsVisible);

            return settings;
        }

        public void RestoreFromSettings(UserSettings settings)
        {
            // Every key is optional, and a missing key keeps the current value.
            if (settings.Exists("AutoScaleX"))
                AutoScaleX = settings.ReadBoolean("AutoScaleX");

            if (settings.Exists("AutoScaleY"))
                AutoScaleY = settings.ReadBoolean("AutoScaleY");

            if (settings.Exists("AutoHideUnavailableCylinders"))
                AutoHideUnavailableCylinders = settings.ReadBoolean("AutoHideUnavailableCylinders");

            // The autoscale flags are restored first because a saved range applies only when
            // autoscaling is off. SetMinMax changes the existing DoubleRange in place rather than
            // going through the setter, so the notification is raised here by hand.
            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && AutoScaleX == false)
            {
                XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty(nameof(XVisibleRange));
            }

            if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax") && AutoScaleY == false)
            {
                YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
                UpdateProperty(nameof(YVisibleRange));
            }

            // The metric is restored before the histogram settings because its setter runs Clear.
            // Each of the three setters that follow then rebuilds every series.
            if (settings.Exists("CylinderKnockMetric"))
                CylinderKnockMetric = settings.ReadEnum<CylinderKnockMetric>("CylinderKnockMetric");

            if (settings.Exists("LeftBoundary"))
                LeftBoundary = settings.ReadDouble("LeftBoundary");

            if (settings.Exists("RightBoundary"))
                RightBoundary = settings.ReadDouble("RightBoundary");

            if (settings.Exists("NumberOfBins"))
                NumberOfBins = settings.ReadInt("NumberOfBins");

            // Visibility comes last, so the saved per-cylinder state overrides whatever auto-hide
            // applied during the metric, boundary and bin rebuilds above.
            for (var cyl = 1; cyl <= MAX_NUM_CYLINDERS; cyl++)
            {
                if (settings.Exists(string.Format("Cylinder{0}Visibility", cyl)))
                    mRenderableSeriesViewModels[cyl - 1].IsVisible = settings.ReadBoolean(string.Format("Cylinder{0}Visibility", cyl));
            }
        }

        #endregion ISupportsUserSettings Methods

        /// <summary>
        /// Static, so it is set up before any constructor runs even though it is declared at the
        /// end. The constructor indexes it by zero-based cylinder, so it needs at least
        /// MAX_NUM_CYLINDERS entries; it has twenty.
        /// </summary>
        private static SolidColorBrush[] CYLINDER_BRUSHES =
        {
            Brushes.Red,
            Brushes.Blue,
            Brushes.Green,
            Brushes.Orange,
            Brushes.Violet,
            Brushes.Magenta,
            Brushes.Turquoise,
            Brushes.DarkOrange,
            Brushes.Tan,
            Brushes.Brown,
            Brushes.Tomato,
            Brushes.DodgerBlue,
            Brushes.LimeGreen,
            Brushes.Yellow,
            Brushes.Purple,
            Brushes.DeepPink,
            Brushes.DarkRed,
            Brushes.MidnightBlue,
            Brushes.DarkGray,
            Brushes.Pink
        };
    }
}
