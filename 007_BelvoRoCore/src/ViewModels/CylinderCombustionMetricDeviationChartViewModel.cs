/*
 * Keeps a 20-point chart series showing, for each cylinder, how far one selected combustion metric
 * sits from the average of that metric over all cylinders, and exposes titles, axis ranges and
 * autoscale flags for binding. Construction fills all 20 points with NaN and captures the current
 * SynchronizationContext. Each Update(cylinder) reads that cylinder's statistics for the current
 * Metric from the statistics manager, refreshes AverageOfAllMetrics, and overwrites that
 * cylinder's Y value in place. Changing Metric, either through SelectMetricCommand or
 * RestoreFromSettings, relabels the chart and posts a zoom-to-fit onto the captured context.
 * GetSettings and RestoreFromSettings save and reload the metric, the autoscale flags and the axis
 * ranges.
 */
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Framework;
using SciChart.Data.Model;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Provides support for the user interface display of Deviation charts
    /// </summary>
    public sealed class CylinderCombustionMetricDeviationChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        #region Private Members

        /// <summary>
        /// Holds exactly 20 points, with X equal to cylinder numbers 1 to 20 and Y equal to the
        /// deviation. Cylinder n lives at index n - 1. Later code only overwrites YValues and never
        /// appends or removes points, so the point count stays fixed after construction.
        /// </summary>
        private IXyDataSeries<int, double> mDataSeries;

        private GenericChartOptionsViewModel mChartOptions;
        private CylinderCombustionMetricStatisticsManager mStatisticsManager;

        private string mTitle;
        private string mYLabel;
        private bool mAutoScaleX;
        private bool mAutoScaleY;
        /// <summary>
        /// Highest cylinder number passed to Update since construction or the last Clear. The X
        /// range only grows while this value rises, and Clear sets it back to 0.
        /// </summary>
        private int mMaxCylinder;
        /// <summary>
        /// The same DoubleRange instance is changed in place through SetMinMax in Update and
        /// RestoreFromSettings. Because the reference does not change there, those places raise the
        /// XVisibleRange notification themselves.
        /// </summary>
        private DoubleRange mXVisibleRange;
        private DoubleRange mYVisibleRange;
        /// <summary>
        /// Captured in the constructor so that chart work triggered from Update or the Metric
        /// setter is posted back to the thread that created this object.
        /// </summary>
        private SynchronizationContext mUIContext;

        /// <summary>
        /// Cached average of the current metric over all cylinders, as reported by the statistics
        /// manager. UpdateData subtracts it from one cylinder's average to get that cylinder's
        /// deviation.
        /// </summary>
        private double mAverageOfAllMetrics;
        private CylinderCombustionMetric mMetric;

        private ICommand mSelectMetricCommand;

        #endregion

        #region Public Members

        /// <summary>
        /// Gets the command that selects a metric to display
        /// </summary>
        public ICommand SelectMetricCommand
        {
            get
            {
                return mSelectMetricCommand;
            }
        }

        /// <summary>
        /// Gets the chart title
        /// </summary>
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

        /// <summary>
        /// Gets the chart Y axis title
        /// </summary>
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

        /// <summary>
        /// Gets or sets the metric displayed on the chart
        /// </summary>
        public CylinderCombustionMetric Metric
        {
            get
            {
                return mMetric;
            }
            private set
            {
                mMetric = value;
                // Title and YLabel change first, so their notifications fire before the Metric
                // notification. Existing Y values are not recalculated here; each cylinder keeps
                // its previous deviation until its next Update call.
                UpdateLabels();
                UpdateProperty("Metric");
                // Force the chart to resize since the labels might have changed
                mUIContext.Post(x => this.OnChartOptionsZoomExtentsRequested(null, null), null);
            }
        }

        /// <summary>
        /// Gets the chart's IDataSeries. This exposes access to the underlying data
        /// </summary>
        public IXyDataSeries<int, double> DataSeries

        {
            get
            {
                return mDataSeries;
            }
        }

        /// <summary>
        /// Gets the chart options for the chart
        /// </summary>
        public GenericChartOptionsViewModel ChartOptions
        {
            get
            {
                return mChartOptions;
            }
        }

        /// <summary>
        /// Gets or sets whether the x axis should automatically scale as data is appended
        /// </summary>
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

        /// <summary>
        /// Gets or sets whether the Y axis should automatically scale as data is appended
        /// </summary>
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
                // AutoRangeY is computed from AutoScaleY, so it is notified as well to keep an
                // axis bound to it in step with the flag.
                UpdateProperty("AutoRangeY");
            }
        }

        /// <summary>
        /// Gets whether the Y axis should automatically scale as data is appended
        /// </summary>
        public AutoRange AutoRangeY
        {
            get
            {
                // Maps the flag onto SciChart's AutoRange: Always when AutoScaleY is true,
                // otherwise Never.
                return AutoScaleY ? AutoRange.Always : AutoRange.Never;
            }
        }

        /// <summary>
        /// Gets whether the X (category) axes should automatically scale as data is appended
        /// </summary>
        public AutoRange AutoRangeX
        {
            get
            {
                // The X axis never auto-ranges. When AutoScaleX is set, Update widens
                // XVisibleRange instead.
                return AutoRange.Never;
            }
        }

        /// <summary>
        /// Gets or sets the X visible range. Used to determine where the value axis should
        /// restrict itself in the case VisibleRangeLimitMode is set to AutoRange.Never
        /// </summary>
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

        /// <summary>
        /// Gets or sets the Y visible range. Used to determine where the value axis should
        /// restrict itself in the case VisibleRangeLimitMode is set to AutoRange.Never
        /// </summary>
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

        /// <summary>
        /// Gets the average of all metrics
        /// </summary>
        public double AverageOfAllMetrics
        {
            get
            {
                return mAverageOfAllMetrics;
            }
            private set
            {
                mAverageOfAllMetrics = value;
                UpdateProperty("AverageOfAllMetrics");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new <see cref="CylinderCombustionMetricDeviationChartViewModel"/>
        /// </summary>
        /// <param name="chartOptions">The chart options for the deviation chart</param>
        /// <param name="statisticsManager">The cylinder statistics manager</param>
        public CylinderCombustionMetricDeviationChartViewModel(GenericChartOptionsViewModel chartOptions, CylinderCombustionMetricStatisticsManager statisticsManager)
        {
            // Must be captured before Metric is assigned further down, because the Metric setter
            // posts to this context.
            mUIContext = SynchronizationContext.Current;

            mChartOptions = chartOptions;
            // Lets a zoom-extents request raised by the chart options refit the Y axis of this
            // series.
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            // The capacity of 20 matches the 20 placeholder points appended below.
            mDataSeries = new XyDataSeries<int, double>(20);
            mDataSeries.SeriesName = "Deviation";

            // Populate placeholder data to fill chart
            for (int cylinder = 1; cylinder <= 20; cylinder++)
            {
                // NaN placeholders reserve all 20 cylinder positions. UpdateData and Clear can
                // then write YValues[0..19] directly, and cylinders with no data yet stay
                // unplotted.
                mDataSeries.Append(cylinder, double.NaN);
            }
            mStatisticsManager = statisticsManager;

            // Adds a half-unit margin around cylinders 1 to 20 so the first and last points are
            // not at the axis edge. Update later narrows this; for example, if cylinder 6 is the
            // highest seen, the range becomes 0.5 to 6.5.
            mXVisibleRange = new DoubleRange(0.5, 20.5);
            mYVisibleRange = new DoubleRange();

            // Goes through the property setters so that the AutoScale and AutoRange notifications
            // are raised.
            AutoScaleX = true;
            AutoScaleY = true;

            // Sets the default metric through the setter, which fills Title and YLabel and posts
            // the first zoom-to-fit. This line needs mUIContext and mDataSeries to be assigned
            // already.
            Metric = CylinderCombustionMetric.PeakPressure;

            // The command accepts only a CylinderCombustionMetric parameter, and
            // CanExecuteSelectMetricCommand enforces this.
            mSelectMetricCommand = new RelayCommand(ExecuteSelectMetricCommand, CanExecuteSelectMetricCommand);
        }

        #endregion

        #region Private Methods

        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            // Rescales only the Y axis to the current data, so a new metric with different units
            // is brought into view.
            DataSeries.InvalidateParentSurface(RangeMode.ZoomToFitY, true);
        }

        /// <summary>
        /// Writes one cylinder's deviation. For example, if the cylinder 3 average is 52.0 and
        /// mAverageOfAllMetrics is 50.0, YValues[2] becomes 2.0.
        /// </summary>
        private void UpdateData(int cylinder, MetricStatistics statistics)
        {
            // Determine the deviation to average
            double value = statistics.Average;

            // Update the data
            using (mDataSeries.SuspendUpdates())
            {
                // The cast to the concrete type gives access to the writable YValues list, which
                // the interface field does not expose for in-place edits. A different
                // IXyDataSeries implementation would raise InvalidCastException here.
                XyDataSeries<int, double> temp = (XyDataSeries<int, double>)mDataSeries;
                // Cylinder numbers 1 to 20 map to indexes 0 to 19. Any other number throws from
                // the list indexer.
                temp.YValues[cylinder - 1] = value - mAverageOfAllMetrics;
            }
        }

        private bool CanExecuteSelectMetricCommand(object parameter)
        {
            // Blocks the command unless the parameter is a CylinderCombustionMetric value, which
            // guarantees the cast in ExecuteSelectMetricCommand succeeds.
            return parameter is CylinderCombustionMetric;
        }

        private void ExecuteSelectMetricCommand(object parameter)
        {
            Metric = (CylinderCombustionMetric)parameter;
        }

        private MetricStatistics GetMetricStatistics(int cylinder)
        {
            // Picks the MetricStatistics property of this cylinder's statistics that matches the
            // current Metric. An enum value not listed here returns null.
            switch (Metric)
            {
                case CylinderCombustionMetric.SOC:
                    return mStatisticsManager[cylinder].SOC;
                case CylinderCombustionMetric.CA10:
                    return mStatisticsManager[cylinder].CA10;
                case CylinderCombustionMetric.CAx1:
                    return mStatisticsManager[cylinder].CAx1;
                case CylinderCombustionMetric.CA50:
                    return mStatisticsManager[cylinder].CA50;
                case CylinderCombustionMetric.CAx2:
                    return mStatisticsManager[cylinder].CAx2;
                case CylinderCombustionMetric.CA90:
                    return mStatisticsManager[cylinder].CA90;
                case CylinderCombustionMetric.COVOfIMEP:
                    return mStatisticsManager[cylinder].COVOfIMEP;
                case CylinderCombustionMetric.PeakLocation:
                    return mStatisticsManager[cylinder].PeakLocation;
                case CylinderCombustionMetric.PeakPressure:
                    return mStatisticsManager[cylinder].PeakPressure;
                case CylinderCombustionMetric.MisfirePercent:
                    return mStatisticsManager[cylinder].MisfirePercent;
                case CylinderCombustionMetric.LatefirePercent:
                    return mStatisticsManager[cylinder].LatefirePercent;
                case CylinderCombustionMetric.PMEP:
                    return mStatisticsManager[cylinder].PMEP;
                case CylinderCombustionMetric.IMEPGross:
                    return mStatisticsManager[cylinder].IMEPGross;
                case CylinderCombustionMetric.IMEPNet:
                    return mStatisticsManager[cylinder].IMEPNet;
                case CylinderCombustionMetric.KnockIntensity:
                    return mStatisticsManager[cylinder].KnockIntensity;
                case CylinderCombustionMetric.CombustionIntensity:
                    return mStatisticsManager[cylinder].CombustionIntensity;
                case CylinderCombustionMetric.ROPRMax:
                    return mStatisticsManager[cylinder].ROPRMax;
                case CylinderCombustionMetric.MaxKnockPressure:
                    return mStatisticsManager[cylinder].MaxKnockPressure;
                case CylinderCombustionMetric.KnockRippleSum:
                    return mStatisticsManager[cylinder].KnockRippleSum;
                default:
                    return null;
            }
        }

        private void UpdateLabels()
        {
            // Each listed metric gets a title and a unit label: °CA for crank-angle metrics, bar
            // for pressures, % for ratios, and bar/°CA for ROPRMax. An enum value not listed
            // leaves the previous labels in place.
            switch (Metric)
            {
                case CylinderCombustionMetric.SOC:
                    {
                        Title = "SOC Deviation";
                        YLabel = "Deviation [°CA]";
                        break;
                    }
                case CylinderCombustionMetric.CA10:
                    {
                        Title = "CA10 Deviation";
                        YLabel = "Deviation [°CA]";
                        break;
                    }
                case CylinderCombustionMetric.CAx1:
                    {
                        Title = "CAx1 Deviation";
                        YLabel = "Deviation [°CA]";
                        break;
                    }
                case CylinderCombustionMetric.CA50:
                    {
                        Title = "CA50 Deviation";
                        YLabel = "Deviation [°CA]";
                        break;
                    }
                case CylinderCombustionMetric.CAx2:
                    {
                        Title = "CAx2 Deviation";
                        YLabel = "Deviation [°CA]";
                        break;
                    }
                case CylinderCombustionMetric.CA90:
                    {
                        Title = "CA90 Deviation";
                        YLabel = "Deviation [°CA]";
                        break;
                    }
                case CylinderCombustionMetric.COVOfIMEP:
                    {
                        Title = "COV (IMEP) Deviation";
                        YLabel = "Deviation [%]";
                        break;
                    }
                case CylinderCombustionMetric.PeakLocation:
                    {
                        Title = "Peak Location Deviation";
                        YLabel = "Deviation [°CA]";
                        break;
                    }
                case CylinderCombustionMetric.PeakPressure:
                    {
                        Title = "Peak Pressure Deviation";
                        YLabel = "Deviation [bar]";
                        break;
                    }
                case CylinderCombustionMetric.MisfirePercent:
                    {
                        Title = "Misfire Percent Deviation";
                        YLabel = "Deviation [%]";
                        break;
                    }
                case CylinderCombustionMetric.LatefirePercent:
                    {
                        Title = "Latefire Percent Deviation";
                        YLabel = "Deviation [%]";
                        break;
                    }
                case CylinderCombustionMetric.PMEP:
                    {
                        Title = "PMEP Deviation";
                        YLabel = "Deviation [bar]";
                        break;
                    }
                case CylinderCombustionMetric.IMEPGross:
                    {
                        Title = "IMEP (Gross) Deviation";
                        YLabel = "Deviation [bar]";
                        break;
                    }
                case CylinderCombustionMetric.IMEPNet:
                    {
                        Title = "IMEP (Net) Deviation";
                        YLabel = "Deviation [bar]";
                        break;
                    }
                case CylinderCombustionMetric.KnockIntensity:
                    {
                        Title = "Knock Intensity Deviation";
                        YLabel = "Deviation [%]";
                        break;
                    }
                case CylinderCombustionMetric.CombustionIntensity:
                    {
                        Title = "Combustion Intensity Deviation";
                        YLabel = "Deviation [%]";
                        break;
                    }
                case CylinderCombustionMetric.ROPRMax:
                    {
                        Title = "ROPR Max Deviation";
                        YLabel = "Deviation [bar/°CA]";
                        break;
                    }
                case CylinderCombustionMetric.MaxKnockPressure:
                    {
                        Title = "Max Knock Pressure Deviation";
                        YLabel = "Deviation [bar]";
                        break;
                    }
                case CylinderCombustionMetric.KnockRippleSum:
                    {
                        Title = "Knock Ripple Sum Deviation";
                        YLabel = "Deviation [bar]";
                        break;
                    }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the displayed metric for a cylinder
        /// </summary>
        /// <param name="cylinder">The cylinder whose metrics have been updated</param>
        public void Update(int cylinder)
        {
            CylinderCombustionMetricStatistics cylinderStatistics = mStatisticsManager[cylinder];
            // Statistics are chosen by the Metric value at the moment of the call, so a metric
            // change applies to each cylinder on its next Update.
            MetricStatistics metricStatistics = GetMetricStatistics(cylinder);

            // The average is refreshed before UpdateData so this cylinder's deviation uses the
            // latest all-cylinder mean. Deviations already stored for other cylinders keep the
            // mean that was current at their own last update.
            AverageOfAllMetrics = mStatisticsManager.GetAllCylinderMetricAverage(Metric);

            // Update the chart data
            UpdateData(cylinder, metricStatistics);

            // Rescale visible range if necessary
            if (AutoScaleX && mMaxCylinder < cylinder)
            {
                // Records the new maximum right away, so repeated updates for lower or equal
                // cylinders skip the repost.
                mMaxCylinder = cylinder;

                // mMaxCylinder is passed as the state object so the callback uses the value from
                // the time of posting, even if the field rises again before the callback runs. For
                // example, if cylinder 8 is first seen, the callback sets the range to 0.5 to 8.5.
                mUIContext.Post(x =>
                {
                    mXVisibleRange.SetMinMax(0.5, (int)x + 0.5);
                    // SetMinMax changes the existing range object rather than replacing it, so the
                    // change is announced by hand.
                    UpdateProperty("XVisibleRange");
                }, mMaxCylinder);
            }
        }

        /// <summary>
        /// Clears the current data off the chart
        /// </summary>
        public void Clear()
        {
            // Resets the maximum so the X range starts growing again on the next updates.
            // XVisibleRange itself is not reset here.
            mMaxCylinder = 0;

            XyDataSeries<int, double> temp = (XyDataSeries<int, double>)mDataSeries;
            for (int i = 0; i < 20; ++i)
            {
                // Puts every point back to the NaN placeholder and keeps all 20 X positions.
                temp.YValues[i] = double.NaN;
            }

            // RangeMode.None redraws the cleared points without rescaling either axis.
            temp.InvalidateParentSurface(RangeMode.None, true);
        }

        #endregion

        #region Events

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets the user settings at the time of the request
        /// </summary>
        /// <returns>Current user settings</returns>
        public UserSettings GetSettings(string name)
        {
            UserSettings settings = new UserSettings()
            {
                Name = name
            };

            // Saves the metric and both autoscale flags, plus the current X and Y ranges, whether
            // or not autoscaling is on.
            settings.Write("Metric", Metric);
            settings.Write("AutoScaleX", AutoScaleX);
            settings.Write("AutoScaleY", AutoScaleY);
            settings.Write("XAxisMin", XVisibleRange.Min);
            settings.Write("XAxisMax", XVisibleRange.Max);
            settings.Write("YAxisMin", YVisibleRange.Min);
            settings.Write("YAxisMax", YVisibleRange.Max);

            return settings;
        }

        /// <summary>
        /// Applys the user settings to the settings object
        /// </summary>
        /// <param name="settings">The settings to apply</param>
        public void RestoreFromSettings(UserSettings settings)
        {
            // The order matters: the autoscale flags are restored before the ranges, because a
            // saved range is applied only when the restored flag for that axis is off.
            if (settings.Exists("Metric"))
            {
                // Goes through the Metric setter, so the labels update and a zoom-to-fit is posted
                // as if the user had picked the metric.
                Metric = settings.ReadEnum<CylinderCombustionMetric>("Metric");
            }

            if (settings.Exists("AutoScaleX"))
            {
                AutoScaleX = settings.ReadBoolean("AutoScaleX");
            }

            if (settings.Exists("AutoScaleY"))
            {
                AutoScaleY = settings.ReadBoolean("AutoScaleY");
            }

            // A saved X range is applied only when both bounds exist and AutoScaleX is off after
            // restoring the flags.
            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !AutoScaleX)
            {
                // Changes the existing range instance in place, so the notification below is
                // needed for the axis to see the new bounds.
                XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty("XVisibleRange");
            }

            // Same rule as the X axis: both bounds must exist and AutoScaleY must be off.
            if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax") && !AutoScaleY)
            {
                YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
                UpdateProperty("YVisibleRange");
            }
        }

        #endregion
    }
}
