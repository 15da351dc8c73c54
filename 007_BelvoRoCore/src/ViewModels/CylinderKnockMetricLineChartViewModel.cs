/*
 * Maintains a live line chart of knock statistics for up to twenty cylinders, with one
 * FIFO-limited data series and one coloured line view model per cylinder, kept in parallel arrays.
 * Callers push new values through Update(cylinder), which picks the statistic for the selected
 * metric from the statistics manager. It then appends that statistic's average at an x position
 * equal to the manager's update count for the cylinder. Choosing a metric, through the command or
 * restored settings, clears every series, requests a zoom to fit and relabels the chart. View
 * state is saved to user settings and restored from them, and the restore order matters because
 * the Metric setter clears data and the autohide setter recomputes visibility.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;

using MotoSim.Common.Commands;
using MotoSim.Common.Settings;

using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class CylinderKnockMetricLineChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        /// <summary>
        /// Keyed by 1-based cylinder number; the constructor reads key i + 1 for array index i, so
        /// every key from 1 to MAX_NUM_CYLINDERS must be present or construction throws.
        /// </summary>
        private static Dictionary<int, SolidColorBrush> METRIC_BRUSHES;
        /// <summary>
        /// Fixes the length of both per-cylinder arrays; Update ignores cylinder numbers outside 1
        /// to 20.
        /// </summary>
        private const int MAX_NUM_CYLINDERS = 20;

        /// <summary>
        /// Index i holds cylinder i + 1; x is the manager's update count and y is the average of
        /// the selected statistic.
        /// </summary>
        private XyDataSeries<int, double>[] mCylinderMetricDataSeries;
        /// <summary>
        /// Parallel to mCylinderMetricDataSeries; entry i draws series i, so both arrays must stay
        /// the same length and order.
        /// </summary>
        private LineRenderableSeriesViewModel[] mRenderableSeriesViewModels;
        private GenericChartOptionsViewModel mChartOptions;

        private string mTitle;
        private string mYLabel;

        private int mFifoCapacity;
        private CylinderKnockMetricStatisticsManager mStatisticsManager;
        private SynchronizationContext mUIContext;
        private CylinderKnockMetric mMetric;

        private bool mAutoScaleY;
        private bool mAutoScaleX;
        private bool mAutoHideUnavailableCylinders;

        private DoubleRange mXVisibleRange;
        private DoubleRange mYVisibleRange;

        private ICommand mSelectMetricCommand;
        public ICommand SelectMetricCommand
        {
            get { return mSelectMetricCommand; }
        }

        public IEnumerable<LineRenderableSeriesViewModel> RenderableSeriesViewModels
        {
            get { return mRenderableSeriesViewModels; }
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
            get { return mChartOptions; }
        }
        /// <summary>
        /// The setter clears the series before relabelling, so points from the previous metric
        /// never share a line with the new one.
        /// </summary>
        public CylinderKnockMetric Metric
        {
            get 
            { 
                return mMetric; 
            }
            private set
            {
                mMetric = value;
                ClearDataSeries();
                OnChartOptionsZoomExtentsRequested(null, null);
                UpdateLabels();
                UpdateProperty("Metric");
            }
        }
        public int FifoCapacity
        {
            get { return mFifoCapacity; }
            set 
            { 
                // Zero or a negative capacity becomes null, which leaves the series without a FIFO
                // limit; for example, 100 keeps only the latest 100 points per cylinder.
                int? fifoSize = null;
                mFifoCapacity = value;
                if(mFifoCapacity > 0)
                {
                    fifoSize = mFifoCapacity;
                }
                // The new capacity is pushed into every existing series, not just future ones.
                foreach (XyDataSeries<int, double> xy in mCylinderMetricDataSeries)
                {
                    xy.FifoCapacity = fifoSize; 
                }
                
                UpdateProperty("FifoCapacity"); 
            }
        }
        public bool AutoScaleY
        {
            get { return mAutoScaleY; }
            set
            { 
                mAutoScaleY = value;
                UpdateProperty("AutoScaleY");
                // AutoRangeY is derived from AutoScaleY, so both names are raised to refresh
                // bindings to either.
                UpdateProperty("AutoRangeY");
            }
        }
        /// <summary>
        /// Maps the flag to SciChart's AutoRange: true gives Always, false gives Never, so the axis
        /// keeps the bound YVisibleRange.
        /// </summary>
        public AutoRange AutoRangeY
        {
            get
            {
                if (!mAutoScaleY)
                {
                    return AutoRange.Never;
                }
                return AutoRange.Always;
            }
        }
        public bool AutoScaleX
        {
            get { return mAutoScaleX; }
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
                if (!mAutoScaleX)
                {
                    return AutoRange.Never;
                }
                return AutoRange.Always;
            }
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
        public bool AutoHideUnavailableCylinders
        {
            get 
            { 
                return mAutoHideUnavailableCylinders; 
            }
            set 
            { 
                mAutoHideUnavailableCylinders = value;
                // Turning autohide on hides empty series at once; turning it off leaves the
                // current visibility as it is rather than showing every cylinder.
                if(value)
                {
                    foreach (LineRenderableSeriesViewModel lrs in mRenderableSeriesViewModels)
                    {
                        lrs.IsVisible = lrs.DataSeries.Count > 0;
                    }
                }
                UpdateProperty("AutoHideUnavailableCylinders");
            }
        }

        public CylinderKnockMetricLineChartViewModel(GenericChartOptionsViewModel chartOptions, CylinderKnockMetricStatisticsManager statisticsManager)
        {
            mUIContext = SynchronizationContext.Current; 

            mChartOptions = chartOptions;
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            mFifoCapacity = 100;

            mAutoScaleY = true;
            mAutoScaleX = true;

            mXVisibleRange = new DoubleRange();
            mYVisibleRange = new DoubleRange();

            mCylinderMetricDataSeries = new XyDataSeries<int, double>[MAX_NUM_CYLINDERS];
            mRenderableSeriesViewModels = new LineRenderableSeriesViewModel[MAX_NUM_CYLINDERS];

            // Builds all twenty series up front, so later code can index any cylinder without null
            // checks.
            for (int i = 0; i < MAX_NUM_CYLINDERS; ++i)
            {
                mCylinderMetricDataSeries[i] = new XyDataSeries<int, double>()
                {
                    FifoCapacity = mFifoCapacity
                };

                mRenderableSeriesViewModels[i] = new LineRenderableSeriesViewModel()
                {
                    DataSeries = mCylinderMetricDataSeries[i],
                    Stroke = METRIC_BRUSHES[i + 1].Color,
                    StrokeThickness = 2
                };
            }

            mStatisticsManager = statisticsManager;
            // Goes through the property rather than the field, so the setter clears the new
            // series, fits the zoom and sets the labels; the arrays must already exist because the
            // setter iterates them.
            Metric = CylinderKnockMetric.KnockRatio;

            // All series are empty at this point, so every cylinder starts hidden until its first
            // point arrives.
            AutoHideUnavailableCylinders = true;

            UpdateLabels();

            mSelectMetricCommand = new RelayCommand(ExecuteSelectMetricCommand, CanExecuteSelectMetricCommand);
        }

        static CylinderKnockMetricLineChartViewModel()
        {
            METRIC_BRUSHES = new Dictionary<int, SolidColorBrush>();

            // Set up eye catching colours
            METRIC_BRUSHES.Add(1, System.Windows.Media.Brushes.Red);
            METRIC_BRUSHES.Add(2, System.Windows.Media.Brushes.Blue);
            METRIC_BRUSHES.Add(3, System.Windows.Media.Brushes.Green);
            METRIC_BRUSHES.Add(4, System.Windows.Media.Brushes.Orange);
            METRIC_BRUSHES.Add(5, System.Windows.Media.Brushes.Violet);
            METRIC_BRUSHES.Add(6, System.Windows.Media.Brushes.Magenta);
            METRIC_BRUSHES.Add(7, System.Windows.Media.Brushes.Turquoise);
            METRIC_BRUSHES.Add(8, System.Windows.Media.Brushes.DarkOrange);
            METRIC_BRUSHES.Add(9, System.Windows.Media.Brushes.Tan);
            METRIC_BRUSHES.Add(10, System.Windows.Media.Brushes.Brown);
            METRIC_BRUSHES.Add(11, System.Windows.Media.Brushes.Tomato);
            METRIC_BRUSHES.Add(12, System.Windows.Media.Brushes.DodgerBlue);
            METRIC_BRUSHES.Add(13, System.Windows.Media.Brushes.LimeGreen);
            METRIC_BRUSHES.Add(14, System.Windows.Media.Brushes.Yellow);
            METRIC_BRUSHES.Add(15, System.Windows.Media.Brushes.Purple);
            METRIC_BRUSHES.Add(16, System.Windows.Media.Brushes.DeepPink);
            METRIC_BRUSHES.Add(17, System.Windows.Media.Brushes.DarkRed);
            METRIC_BRUSHES.Add(18, System.Windows.Media.Brushes.MidnightBlue);
            METRIC_BRUSHES.Add(19, System.Windows.Media.Brushes.DarkGray);
            METRIC_BRUSHES.Add(MAX_NUM_CYLINDERS, System.Windows.Media.Brushes.Pink);
        }

        /// <summary>
        /// Also called with null arguments from the Metric setter; each series asks its parent
        /// surface to refit the Y range to the data.
        /// </summary>
        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            foreach(XyDataSeries<int, double> xy in mCylinderMetricDataSeries)
            {
                xy.InvalidateParentSurface(RangeMode.ZoomToFitY, true);
            }
        }

        /// <summary>
        /// Appends at most one point per call, and only when the update count is positive and
        /// differs from the series' last x. For example, if XMax is 5 and the count is 6, (6,
        /// average) is appended. If the count is 6 again, nothing is added. If the count drops to
        /// 2, the series is cleared and restarts at (2, average).
        /// </summary>
        private void UpdateData(int cylinder, MetricStatistics statistics)
        {
            int cylIdx = cylinder - 1;
            int updateCount = mStatisticsManager.GetUpdateCounts(cylinder);

            // Comparing against XMax stops repeated Update calls for the same count from adding
            // duplicate points.
            if (updateCount > 0 && (int)mCylinderMetricDataSeries[cylIdx].XMax != updateCount)
            {
                double metric = statistics.Average;

                // Data set is cleared by reference manager
                if (mCylinderMetricDataSeries[cylIdx].Count > 0 && updateCount <= (int)mCylinderMetricDataSeries[cylIdx].XMax)
                {
                    mCylinderMetricDataSeries[cylIdx].Clear();
                }

                // The append runs inside SuspendUpdates, so the series raises its change
                // notification only when the block is disposed.
                using (mCylinderMetricDataSeries[cylIdx].SuspendUpdates())
                {
                    mCylinderMetricDataSeries[cylIdx].Append(updateCount, metric);
                }

                // Under autohide, a cylinder is revealed when data arrives; this path only ever
                // shows a series and never hides one.
                if(mAutoHideUnavailableCylinders && !mRenderableSeriesViewModels[cylIdx].IsVisible)
                {
                    mRenderableSeriesViewModels[cylIdx].IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Enables the command only for a CylinderKnockMetric parameter, which is the only type the
        /// cast in ExecuteSelectMetricCommand accepts.
        /// </summary>
        private bool CanExecuteSelectMetricCommand(object parameter)
        {
            return parameter is CylinderKnockMetric;
        }

        private void ExecuteSelectMetricCommand(object parameter)
        {
            this.Metric = (CylinderKnockMetric)parameter;
        }

        /// <summary>
        /// Selects the per-cylinder statistic for the current metric from the manager; any enum
        /// value not listed returns null.
        /// </summary>
        private MetricStatistics GetMetricStatistics(int cylinder)
        {
            switch (Metric)
            {
                case CylinderKnockMetric.KnockRatio:
                    return mStatisticsManager[cylinder].KnockRatio;
                case CylinderKnockMetric.KnockSaturation:
                    return mStatisticsManager[cylinder].KnockSaturation;
                case CylinderKnockMetric.ReferenceSaturation:
                    return mStatisticsManager[cylinder].ReferenceSaturation;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A metric that is not listed leaves the previous title and label unchanged; series names
        /// use two digits, so cylinder 3 becomes "Cylinder #03".
        /// </summary>
        private void UpdateLabels()
        {
            switch (Metric)
            {
                case CylinderKnockMetric.KnockRatio:
                    Title = "Knock Ratio";
                    YLabel = "Ratio [%]";
                    break;
                case CylinderKnockMetric.KnockSaturation:
                    Title = "Knock Saturation";
                    YLabel = "Saturation [%]";
                    break;
                case CylinderKnockMetric.ReferenceSaturation:
                    Title = "Reference Saturation";
                    YLabel = "Saturation [%]";
                    break;
            }

            for (int i = 0; i < MAX_NUM_CYLINDERS; ++i)
            {
                mCylinderMetricDataSeries[i].SeriesName = String.Format("Cylinder #{0:00}", i + 1);
            }
        }

        /// <summary>
        /// RangeMode.None redraws the surfaces without changing their axis ranges.
        /// </summary>
        private void ClearDataSeries()
        {
            foreach(XyDataSeries<int, double> xy in mCylinderMetricDataSeries)
            {
                xy.Clear();
                xy.InvalidateParentSurface(RangeMode.None, true);
            }

            // Every series is empty after clearing, so with autohide on, all cylinders are hidden
            // until new points arrive.
            if (this.AutoHideUnavailableCylinders)
            {
                foreach (LineRenderableSeriesViewModel lrs in mRenderableSeriesViewModels)
                {
                    lrs.IsVisible = lrs.DataSeries.Count > 0;
                }
            }
        }

        /// <summary>
        /// Public entry point for new data; cylinder 0, negative numbers and numbers above 20 are
        /// ignored without error.
        /// </summary>
        public void Update(int cylinder)
        {
            if (cylinder > 0 && cylinder <= MAX_NUM_CYLINDERS)
            {
                UpdateData(cylinder, GetMetricStatistics(cylinder));
            }
        }

        public void Clear()
        {
            ClearDataSeries();
        }

        // Property changed
        public event PropertyChangedEventHandler PropertyChanged;
        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Cylinder visibility keys are 1-based, for example "Cylinder1IsVisible". Axis ranges are
        /// written whatever the autoscale flags are, and RestoreFromSettings decides whether to use
        /// them.
        /// </summary>
        public UserSettings GetSettings(string name)
        {
            UserSettings settings = new UserSettings()
            {
                Name = name
            };

            settings.Write("FifoCapacity", this.FifoCapacity);
            settings.Write("Metric", this.Metric);

            settings.Write("AutoScaleX", this.AutoScaleX);
            settings.Write("AutoScaleY", this.AutoScaleY);

            for(int i = 0; i < mRenderableSeriesViewModels.Length; ++i)
            {
                settings.Write(String.Format("Cylinder{0}IsVisible", i + 1), mRenderableSeriesViewModels[i].IsVisible);
            }

            settings.Write("AutoHideUnavailableCylinders", this.AutoHideUnavailableCylinders);

            settings.Write("XAxisMin", XVisibleRange.Min);
            settings.Write("XAxisMax", XVisibleRange.Max);

            settings.Write("YAxisMin", YVisibleRange.Min);
            settings.Write("YAxisMax", YVisibleRange.Max);

            return settings;
        }

        /// <summary>
        /// Keys that are absent leave the current values in place. Restoring Metric clears all
        /// plotted data.
        /// </summary>
        public void RestoreFromSettings(UserSettings settings)
        {
            if (settings.Exists("FifoCapacity"))
            {
                this.FifoCapacity = settings.ReadInt("FifoCapacity");
            }

            if (settings.Exists("Metric"))
            {
                this.Metric = settings.ReadEnum<CylinderKnockMetric>("Metric");
            }

            if (settings.Exists("AutoScaleX"))
            {
                this.AutoScaleX = settings.ReadBoolean("AutoScaleX");
            }

            if (settings.Exists("AutoScaleY"))
            {
                this.AutoScaleY = settings.ReadBoolean("AutoScaleY");
            }

            // If AutoHideUnavailableCylinders is restored as true below, its setter recomputes
            // visibility from the data counts and overrides these per-cylinder flags.
            for (int i = 0; i < mRenderableSeriesViewModels.Length; ++i)
            {
                String key = String.Format("Cylinder{0}IsVisible", i + 1);
                if (settings.Exists(key))
                {
                    mRenderableSeriesViewModels[i].IsVisible = settings.ReadBoolean(key);
                }
            }

            if (settings.Exists("AutoHideUnavailableCylinders"))
            {
                this.AutoHideUnavailableCylinders = settings.ReadBoolean("AutoHideUnavailableCylinders");
            }

            // Saved X limits are applied only when X autoscaling is off after the restore, because
            // with AutoRange.Always the axis would replace them; this is why the autoscale flags
            // are read first.
            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !this.AutoScaleX)
            {
                // SetMinMax changes the existing range object in place, so the XVisibleRange
                // setter never runs and the property change is raised here instead.
                XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty("XVisibleRange");
            }

            if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax") && !this.AutoScaleY)
            {
                // Same as for X: the range is changed in place, so YVisibleRange is announced here
                // for bindings to pick up the restored limits.
                YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
                UpdateProperty("YVisibleRange");
            }
        }
    }
}
