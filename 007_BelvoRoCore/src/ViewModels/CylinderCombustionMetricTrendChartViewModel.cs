/*
 * Drives a live trend chart of one selectable combustion metric for up to twenty cylinders, with
 * one SciChart line series for each cylinder. Callers report new data through Update(cylinder). It
 * pulls the chosen metric's statistics for that cylinder from the shared statistics manager and
 * plots the average against that cylinder's update count, so the x axis counts statistic updates.
 * Switching the metric, through SelectMetricCommand or restored settings, empties every series,
 * re-zooms the chart and relabels it. Scaling, FIFO length, cylinder visibility and the metric are
 * saved and restored through GetSettings and RestoreFromSettings, and PropertyChanged announces
 * changes to bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;
using System.Threading;

namespace BelvoRo.Core.ViewModels
{
    public sealed class CylinderCombustionMetricTrendChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        #region Local Data Members

        /// <summary>
        /// Maps 1-based cylinder numbers to line colours. It has exactly twenty entries, so
        /// MAX_NUM_CYLINDERS must stay at or below twenty, or the constructor's lookup of key i + 1
        /// throws.
        /// </summary>
        private static Dictionary<Int32, SolidColorBrush> METRIC_BRUSHES;
        /// <summary>
        /// Sizes both series arrays. Cylinder n lives at index n - 1, so valid cylinder numbers run
        /// from 1 to 20.
        /// </summary>
        private const Int32 MAX_NUM_CYLINDERS = 20;

        /// <summary>
        /// One series per cylinder, with the statistics update count as x and the metric average as
        /// y. Each one is also the DataSeries of the renderable series at the same index.
        /// </summary>
        private readonly XyDataSeries<Int32, Double>[] mCylinderMetricDataSeries;

        private readonly LineRenderableSeriesViewModel[] mRenderableSeriesViewModels;
        
        private GenericChartOptionsViewModel mChartOptions;

        private String mTitle;
        private String mYLabel;

        private Int32 mFifoCapacity;

        private CylinderCombustionMetricStatisticsManager mStatisticsManager;

        private readonly SynchronizationContext mUIContext;

        private CylinderCombustionMetric mMetric;

        private Boolean mAutoScaleY;
        private Boolean mAutoScaleX;
        private Boolean mAutoHideUnavailableCylinders;

        private DoubleRange mXVisibleRange;
        private DoubleRange mYVisibleRange;

        private readonly ICommand mSelectMetricCommand;

        #endregion

        #region Public Bindable Properties

        public ICommand SelectMetricCommand
        {
            get
            {
                return mSelectMetricCommand;
            }
        }
        
        /// <summary>
        /// Returns the array itself. Its twenty items, in cylinder order, are created once in the
        /// constructor and never replaced.
        /// </summary>
        public IEnumerable<LineRenderableSeriesViewModel> RenderableSeriesViewModels
        {
            get
            {
                return mRenderableSeriesViewModels;
            }
        }

        public String Title
        {
            get
            {
                return mTitle;
            }
            private set
            {
                mTitle = value;
                UpdateProperty ("Title");
            }
        }

        public String YLabel
        {
            get
            {
                return mYLabel;
            }
            private set
            {
                mYLabel = value;
                UpdateProperty ("YLabel");
            }
        }

        public GenericChartOptionsViewModel ChartOptions
        {
            get
            {
                return mChartOptions;
            }
        }

        public CylinderCombustionMetric Metric
        {
            get
            {
                return mMetric;
            }
            private set
            {
                mMetric = value;
                ClearDataSeries ();
                // The previous metric's points are discarded so two different quantities never
                // share one axis. The zoom-to-fit handler is reused here with null arguments,
                // which it never reads.
                OnChartOptionsZoomExtentsRequested (null, null);
                UpdateLabels ();
                UpdateProperty ("Metric");
            }
        }

        public Int32 FifoCapacity
        {
            get
            {
                return mFifoCapacity;
            }
            set
            {
                Nullable<Int32> maxSize = null;

                mFifoCapacity = value;
                // Zero or a negative value becomes null on every series, so FifoCapacity = 0
                // removes the FIFO limit, while 100 keeps only the latest 100 points.
                if (mFifoCapacity > 0)
                {
                    maxSize = mFifoCapacity;
                }
                foreach (XyDataSeries<Int32, Double> dataSeries in mCylinderMetricDataSeries)
                {
                    dataSeries.FifoCapacity = maxSize;
                }

                UpdateProperty ("FifoCapacity");
            }
        }

        public Boolean AutoScaleY
        {
            get
            {
                return mAutoScaleY;
            }
            set
            {
                mAutoScaleY = value;
                UpdateProperty ("AutoScaleY");
                // AutoRangeY is derived from this flag, so its change is raised too; otherwise a
                // binding on AutoRangeY would keep the old mode.
                UpdateProperty ("AutoRangeY");
            }
        }

        public AutoRange AutoRangeY
        {
            get
            {
                return mAutoScaleY ? AutoRange.Always : AutoRange.Never;
            }
        }

        public Boolean AutoScaleX
        {
            get
            {
                return mAutoScaleX;
            }
            set
            {
                mAutoScaleX = value;
                UpdateProperty ("AutoScaleX");
                UpdateProperty ("AutoRangeX");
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
                UpdateProperty ("XVisibleRange");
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
                UpdateProperty ("YVisibleRange");
            }
        }

        public Boolean AutoHideUnavailableCylinders
        {
            get
            {
                return mAutoHideUnavailableCylinders;
            }
            set
            {
                mAutoHideUnavailableCylinders = value;
                // Turning the flag on hides every series that has no points, at once. Turning it
                // off leaves visibility as it is, and since UpdateData only reveals series while
                // the flag is on, hidden lines stay hidden.
                if (value == true)
                {
                    foreach (LineRenderableSeriesViewModel rsvm in mRenderableSeriesViewModels)
                    {
                        rsvm.IsVisible = rsvm.DataSeries.Count > 0;
                    }
                }
                UpdateProperty ("AutoHideUnavailableCylinders");
            }
        }

        #endregion

        #region Constructor(s)

        static CylinderCombustionMetricTrendChartViewModel ()
        {
            METRIC_BRUSHES = new Dictionary<Int32, SolidColorBrush>
            {
                { 1, Brushes.Red },
                { 2, Brushes.Blue },
                { 3, Brushes.Green },
                { 4, Brushes.Orange },
                { 5, Brushes.Violet },
                { 6, Brushes.Magenta },
                { 7, Brushes.Turquoise },
                { 8, Brushes.DarkOrange },
                { 9, Brushes.Tan },
                { 10, Brushes.Brown },
                { 11, Brushes.Tomato },
                { 12, Brushes.DodgerBlue },
                { 13, Brushes.LimeGreen },
                { 14, Brushes.Yellow },
                { 15, Brushes.Purple },
                { 16, Brushes.DeepPink },
                { 17, Brushes.DarkRed },
                { 18, Brushes.MidnightBlue },
                { 19, Brushes.DarkGray },
                { 20, Brushes.Pink }
            };
        }

        public CylinderCombustionMetricTrendChartViewModel (GenericChartOptionsViewModel chartOptions, CylinderCombustionMetricStatisticsManager statisticsManager) : base ()
        {
            mUIContext = SynchronizationContext.Current;
            mChartOptions = chartOptions;
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;
            // This default of 100 is written straight into each new series below and does not go
            // through the FifoCapacity setter.
            mFifoCapacity = 100;
            mAutoScaleY = true;
            mAutoScaleX = true;
            mXVisibleRange = new DoubleRange ();
            mYVisibleRange = new DoubleRange ();

            mCylinderMetricDataSeries = new XyDataSeries<Int32, Double>[MAX_NUM_CYLINDERS];
            mRenderableSeriesViewModels = new LineRenderableSeriesViewModel[MAX_NUM_CYLINDERS];
            for (Int32 i = 0; i < MAX_NUM_CYLINDERS; i++)
            {
                mCylinderMetricDataSeries [i] = new XyDataSeries<Int32, Double> { FifoCapacity = mFifoCapacity };
                // The colour for index i comes from key i + 1, e.g. index 0 (cylinder 1) gets red
                // and index 19 (cylinder 20) gets pink.
                mRenderableSeriesViewModels [i] = new LineRenderableSeriesViewModel { DataSeries = mCylinderMetricDataSeries [i], Stroke = METRIC_BRUSHES [i + 1].Color, StrokeThickness = 2 };
            }

            mStatisticsManager = statisticsManager;

            // The metric is set while the auto-hide field is still false, so the clear inside the
            // Metric setter leaves visibility alone. The next line then hides all twenty series,
            // since none of them has data yet.
            Metric = CylinderCombustionMetric.PeakPressure;
            AutoHideUnavailableCylinders = true;

            UpdateLabels ();

            // Created last. It accepts only a CylinderCombustionMetric value as its parameter.
            mSelectMetricCommand = new RelayCommand (ExecuteSelectMetricCommand, CanExecuteSelectMetricCommand);
        }

        #endregion

        #region Event Handlers

        private void OnChartOptionsZoomExtentsRequested (Object sender, EventArgs e)
        {
            foreach (XyDataSeries<Int32, Double> dataSeries in mCylinderMetricDataSeries)
            {
                // Asks the chart of each series to refit its Y range to the data.
                dataSeries.InvalidateParentSurface (RangeMode.ZoomToFitY, true);
            }
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Adds at most one point per call for a 1-based cylinder. A point is added only when the
        /// manager's update count is positive and differs from the series' last x value, so
        /// repeated calls between statistics updates add nothing.
        /// </summary>
        private void UpdateData (Int32 cylinder, MetricStatistics statistics)
        {
            Int32 index = cylinder - 1;
            Int32 updateCount = mStatisticsManager.GetUpdateCounts (cylinder);
            if (updateCount > 0 && updateCount != (Int32)mCylinderMetricDataSeries [index].XMax)
            {
                Double metric = statistics.Average;

                // A count at or below the last x means counting started over, so the old points
                // are dropped to keep x increasing. Example: with last x 57, a count of 58 appends
                // (58, avg), 57 adds nothing, and 3 clears the series and then appends (3, avg).
                if (mCylinderMetricDataSeries [index].Count > 0 && updateCount <= (Int32)mCylinderMetricDataSeries [index].XMax)
                {
                    mCylinderMetricDataSeries [index].Clear ();
                }

                // SuspendUpdates batches the append so the chart redraws once, when the using
                // block ends.
                using (mCylinderMetricDataSeries [index].SuspendUpdates ()) 
                {
                    mCylinderMetricDataSeries [index].Append (updateCount, metric);
                }

                // With auto-hide on, a cylinder's line reappears as soon as its first point
                // arrives. Lines are never hidden here.
                if (mAutoHideUnavailableCylinders && mRenderableSeriesViewModels [index].IsVisible == false)
                {
                    mRenderableSeriesViewModels [index].IsVisible = true;
                }
            }
        }

        private Boolean CanExecuteSelectMetricCommand (Object parameter)
        {
            // Because of the type test, a string or null parameter leaves the command disabled, so
            // the cast in ExecuteSelectMetricCommand only sees enum values.
            return parameter is CylinderCombustionMetric;
        }

        private void ExecuteSelectMetricCommand (Object parameter)
        {
            Metric = (CylinderCombustionMetric)parameter;
        }

        /// <summary>
        /// Picks the statistics object for the current metric from the manager's entry for the
        /// given cylinder. A metric with no case yields null.
        /// </summary>
        private MetricStatistics GetMetricStatistics (Int32 cylinder)
        {
            switch (Metric)
            {
                case (CylinderCombustionMetric.CA10):
                    return mStatisticsManager [cylinder].CA10;

                case (CylinderCombustionMetric.CA50):
                    return mStatisticsManager [cylinder].CA50;

                case (CylinderCombustionMetric.CA90):
                    return mStatisticsManager [cylinder].CA90;

                case (CylinderCombustionMetric.CAx1):
                    return mStatisticsManager [cylinder].CAx1;

                case (CylinderCombustionMetric.CAx2):
                    return mStatisticsManager [cylinder].CAx2;

                case (CylinderCombustionMetric.CombustionIntensity):
                    return mStatisticsManager [cylinder].CombustionIntensity;

                case (CylinderCombustionMetric.COVOfIMEP):
                    return mStatisticsManager [cylinder].COVOfIMEP;

                case (CylinderCombustionMetric.IMEPGross):
                    return mStatisticsManager [cylinder].IMEPGross;

                case (CylinderCombustionMetric.IMEPNet):
                    return mStatisticsManager [cylinder].IMEPNet;

                case (CylinderCombustionMetric.KnockIntensity):
                    return mStatisticsManager [cylinder].KnockIntensity;

                case (CylinderCombustionMetric.KnockRippleSum):
                    return mStatisticsManager [cylinder].KnockRippleSum;

                case (CylinderCombustionMetric.LatefirePercent):
                    return mStatisticsManager [cylinder].LatefirePercent;

                case CylinderCombustionMetric.MaxKnockPressure:
                    return mStatisticsManager [cylinder].MaxKnockPressure;

                case (CylinderCombustionMetric.MisfirePercent):
                    return mStatisticsManager [cylinder].MisfirePercent;

                case (CylinderCombustionMetric.PeakLocation):
                    return mStatisticsManager [cylinder].PeakLocation;

                case (CylinderCombustionMetric.PeakPressure):
                    return mStatisticsManager [cylinder].PeakPressure;

                case (CylinderCombustionMetric.PMEP):
                    return mStatisticsManager [cylinder].PMEP;

                case (CylinderCombustionMetric.ROPRMax):
                    return mStatisticsManager [cylinder].ROPRMax;

                case (CylinderCombustionMetric.SOC):
                    return mStatisticsManager [cylinder].SOC;
            }

            return null;
        }

        /// <summary>
        /// Sets the title and the y-axis label, with units in brackets, for the current metric. A
        /// metric with no case keeps the previous text.
        /// </summary>
        private void UpdateLabels ()
        {
            switch (Metric)
            {
                case (CylinderCombustionMetric.CA10):
                    Title = "CA10";
                    YLabel = "CA10 [degATDC]";
                    break;

                case (CylinderCombustionMetric.CA50):
                    Title = "CA50";
                    YLabel = "CA50 [degATDC]";
                    break;

                case (CylinderCombustionMetric.CA90):
                    Title = "CA90";
                    YLabel = "CA90 [degATDC]";
                    break;

                case (CylinderCombustionMetric.CAx1):
                    Title = "CAx1";
                    YLabel = "CAx1 [degATDC]";
                    break;

                case (CylinderCombustionMetric.CAx2):
                    Title = "CAx2";
                    YLabel = "CAx2 [degATDC]";
                    break;

                case (CylinderCombustionMetric.CombustionIntensity):
                    Title = "Combustion Intensity";
                    YLabel = "Combustion Intensity [%]";
                    break;

                case (CylinderCombustionMetric.COVOfIMEP):
                    Title = "COV IMEP";
                    YLabel = "COV IMEP [%]";
                    break;

                case (CylinderCombustionMetric.IMEPGross):
                    Title = "IMEP Gross";
                    YLabel = "IMEP Gross [bar]";
                    break;

                case (CylinderCombustionMetric.IMEPNet):
                    Title = "IMEP Net";
                    YLabel = "IMEP Net [bar]";
                    break;

                case (CylinderCombustionMetric.KnockIntensity):
                    Title = "Knock Intensity";
                    YLabel = "Knock Intensity [%]";
                    break;

                case (CylinderCombustionMetric.KnockRippleSum):
                    Title = "Knock Ripple Sum";
                    YLabel = "Knock Ripple Sum [bar]";
                    break;

                case (CylinderCombustionMetric.LatefirePercent):
                    Title = "Latefire";
                    YLabel = "Latefire [%]";
                    break;

                case (CylinderCombustionMetric.MaxKnockPressure):
                    Title = "Max Knock Pressure";
                    YLabel = "Max Knock Pressure [bar]";
                    break;

                case (CylinderCombustionMetric.MisfirePercent):
                    Title = "Misfire";
                    YLabel = "Misfire [%]";
                    break;

                case (CylinderCombustionMetric.PeakLocation):
                    Title = "Peak Location";
                    YLabel = "Peak Location [degATDC]";
                    break;

                case (CylinderCombustionMetric.PeakPressure):
                    Title = "Peak Pressure";
                    YLabel = "Peak Pressure [bar]";
                    break;

                case (CylinderCombustionMetric.PMEP):
                    Title = "PMEP";
                    YLabel = "PMEP [bar]";
                    break;

                case (CylinderCombustionMetric.ROPRMax):
                    Title = "Max Rate of Pressure Rise";
                    YLabel = "Max ROPR [bar/degCA]";
                    break;

                case (CylinderCombustionMetric.SOC):
                    Title = "Start of Combustion";
                    YLabel = "SOC [degATDC]";
                    break;
            }

            for (Int32 i = 0; i < MAX_NUM_CYLINDERS; i++)
            {
                // Series names are rewritten on every call and zero-padded, giving "Cylinder #01"
                // through "Cylinder #20".
                mCylinderMetricDataSeries [i].SeriesName = String.Format ("Cylinder #{0:00}", i + 1);
            }
        }

        private void ClearDataSeries ()
        {
            foreach (XyDataSeries<Int32, Double> dataSeries in mCylinderMetricDataSeries)
            {
                dataSeries.Clear ();
                // Each series is emptied and its chart invalidated with RangeMode.None, so the
                // visible range is not changed here.
                dataSeries.InvalidateParentSurface (RangeMode.None, true);
            }

            // After the clear every count is zero, so with auto-hide on this hides all twenty
            // lines until UpdateData shows them again.
            if (AutoHideUnavailableCylinders == true)
            {
                foreach (LineRenderableSeriesViewModel rsvm in mRenderableSeriesViewModels)
                {
                    rsvm.IsVisible = rsvm.DataSeries.Count > 0;
                }
            }
        }

        #endregion

        #region Public Helper Methods

        public void Update (Int32 cylinder)
        {
            // Cylinder numbers outside 1 to 20 are ignored rather than indexing past the arrays,
            // e.g. Update(0) and Update(21) do nothing.
            if (cylinder > 0 && cylinder <= MAX_NUM_CYLINDERS)
            {
                UpdateData (cylinder, GetMetricStatistics (cylinder));
            }
        }

        public void Clear ()
        {
            ClearDataSeries ();
        }

        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private Helper Methods

        private void UpdateProperty (String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged (this, new PropertyChangedEventArgs (propertyName));
            }
        }

        #endregion

        #region ISupportsUserSettings Implementation

        /// <summary>
        /// Stores the view state under the given name. Visibility is stored per cylinder as
        /// Cylinder1IsVisible to Cylinder20IsVisible, and axis limits are written even while
        /// auto-scaling is on.
        /// </summary>
        public UserSettings GetSettings (String name)
        {
            UserSettings settings = new UserSettings { Name = name };
            settings.Write ("FifoCapacity", FifoCapacity);
            settings.Write ("Metric", Metric);
            settings.Write ("AutoScaleX", AutoScaleX);
            settings.Write ("AutoScaleY", AutoScaleY);
            for (Int32 i = 0; i < mRenderableSeriesViewModels.Length; i++)
            {
                settings.Write (String.Format ("Cylinder{0}IsVisible", i + 1), mRenderableSeriesViewModels [i].IsVisible);
            }
            settings.Write ("AutoHideUnavailableCylinders", AutoHideUnavailableCylinders);
            settings.Write ("XAxisMin", XVisibleRange.Min);
            settings.Write ("XAxisMax", XVisibleRange.Max);
            settings.Write ("YAxisMin", YVisibleRange.Min);
            settings.Write ("YAxisMax", YVisibleRange.Max);

            return settings;
        }

        /// <summary>
        /// Each key is applied only if it is present; for a missing key the current value stays.
        /// </summary>
        public void RestoreFromSettings (UserSettings settings)
        {
            if (settings.Exists ("FifoCapacity") == true)
            {
                FifoCapacity = settings.ReadInt ("FifoCapacity");
            }
            if (settings.Exists ("Metric"))
            {
                // Restoring the metric runs the Metric setter, which clears all series, so points
                // plotted before the restore are lost.
                Metric = settings.ReadEnum<CylinderCombustionMetric> ("Metric");
            }
            if (settings.Exists ("AutoScaleX") == true)
            {
                AutoScaleX = settings.ReadBoolean ("AutoScaleX");
            }
            if (settings.Exists ("AutoScaleY") == true)
            {
                AutoScaleY = settings.ReadBoolean ("AutoScaleY");
            }
            // Visibility is restored before auto-hide. If the stored auto-hide flag is true, its
            // setter then hides every empty series, overriding a stored true value for those
            // cylinders.
            for (Int32 i = 0; i < mRenderableSeriesViewModels.Length; i++)
            {
                if (settings.Exists (String.Format ("Cylinder{0}IsVisible", i + 1)) == true)
                {
                    mRenderableSeriesViewModels [i].IsVisible = settings.ReadBoolean (String.Format ("Cylinder{0}IsVisible", i + 1));
                }
            }
            if (settings.Exists ("AutoHideUnavailableCylinders") == true)
            {
                AutoHideUnavailableCylinders = settings.ReadBoolean ("AutoHideUnavailableCylinders");
            }
            // Saved limits apply only when auto-scaling on that axis is off. The AutoScaleX value
            // restored above is the one checked here.
            if (settings.Exists ("XAxisMin") == true && 
                settings.Exists ("XAxisMax") == true &&
                AutoScaleX == false)
            {
                // SetMinMax changes the existing range object rather than assigning a new one, so
                // the XVisibleRange setter never runs and the change has to be announced
                // explicitly.
                XVisibleRange.SetMinMax (settings.ReadDouble ("XAxisMin"), settings.ReadDouble ("XAxisMax"));
                UpdateProperty ("XVisibleRange");
            }
            if (settings.Exists ("YAxisMin") == true &&
                settings.Exists ("YAxisMax") == true &&
                AutoScaleY == false)
            {
                YVisibleRange.SetMinMax (settings.ReadDouble ("YAxisMin"), settings.ReadDouble ("YAxisMax"));
                UpdateProperty ("YVisibleRange");
            }
        }

        #endregion
    }
}
