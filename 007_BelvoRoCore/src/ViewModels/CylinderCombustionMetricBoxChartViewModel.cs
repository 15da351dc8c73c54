/*
 * Drives a box-plot chart with one box per cylinder, for up to 20 cylinders, showing statistics of
 * one selectable combustion metric read from a statistics manager. The constructor creates 20
 * zeroed boxes. Update(cylinder) copies that cylinder's statistics into its box. If X auto-scale
 * is on, Update also widens the X range to the highest cylinder seen, posting that change to the
 * synchronization context captured at construction. Selecting a metric, through the command or
 * restored settings, changes the title and Y label and posts a Y zoom-to-fit, while the boxes keep
 * their values until Update runs again. Clear zeroes all boxes, and the settings methods save and
 * restore the metric, the auto-scale flags and the axis ranges.
 */
using SciChart.Charting.Model;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;
using System;
using System.Linq;
using System.Windows.Input;
using BelvoRo.Core.Models;
using System.ComponentModel;
using System.Threading;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;
using BelvoRo.Core.Interfaces;

namespace BelvoRo.Core.ViewModels
{
    public sealed class CylinderCombustionMetricBoxChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        /// <summary>
        /// Holds exactly 20 boxes with X values 1 to 20 at indices 0 to 19. UpdateData and Clear
        /// write into these slots by index instead of appending, so the count has to stay 20.
        /// </summary>
        BoxPlotDataSeries<int, double> mDataSeries;
        GenericChartOptionsViewModel mChartOptions;
        CylinderCombustionMetricStatisticsManager mStatisticsManager;

        String mTitle;
        public String Title
        {
            get { return mTitle; }
            private set { mTitle = value; UpdateProperty("Title"); }
        }

        String mYLabel;
        public String YLabel
        {
            get { return mYLabel; }
            private set { mYLabel = value; UpdateProperty("YLabel"); }
        }

        Boolean mAutoScaleX;
        Boolean mAutoScaleY;
        /// <summary>
        /// Highest cylinder number passed to Update since construction or the last Clear, and 0
        /// when there is none. Only the X auto-scale logic in Update reads it.
        /// </summary>
        Int32 mMaxCylinder;

        DoubleRange mXVisibleRange;
        DoubleRange mYVisibleRange;

        /// <summary>
        /// Taken from SynchronizationContext.Current in the constructor. The Metric setter and
        /// Update call Post on it, so the constructor must run on a thread that has a context, or
        /// those calls throw NullReferenceException.
        /// </summary>
        SynchronizationContext mUIContext;

        CylinderCombustionMetric mMetric;
        public CylinderCombustionMetric Metric
        {
            get { return mMetric; }
            // Updates the labels before raising the change, then posts the zoom-to-fit so that it
            // runs later through the UI context, using the same handler as the chart options event
            // with null arguments. It does not touch the data series.
            private set { mMetric = value; UpdateLabels(); UpdateProperty("Metric"); mUIContext.Post( x=> { OnChartOptionsZoomExtentsRequested(null, null); }, null); }
        }

        ICommand mSelectMetricCommand;
        public ICommand SelectMetricCommand { get { return mSelectMetricCommand; } }

        #region Accessors

        public BoxPlotDataSeries<int, double> DataSeries { get { return mDataSeries; } }
        public GenericChartOptionsViewModel ChartOptions { get { return mChartOptions; } }

        public Boolean AutoScaleX
        {
            get { return mAutoScaleX; }
            set 
            { 
                mAutoScaleX = value;
                UpdateProperty("AutoScaleX");
                UpdateProperty("AutoRangeX");
            }
        }
        public Boolean AutoScaleY
        {
            get { return mAutoScaleY; }
            set 
            { 
                mAutoScaleY = value;
                UpdateProperty("AutoScaleY");
                UpdateProperty("AutoRangeY");

            }
        }
        /// <summary>
        /// Turns the flag into the chart's AutoRange value. The AutoScaleY setter raises this
        /// property too, so a bound axis reads it again.
        /// </summary>
        public AutoRange AutoRangeY { get { return mAutoScaleY ? AutoRange.Always : AutoRange.Never; } }
        /// <summary>
        /// The X axis is never auto-ranged by the chart. AutoScaleX is handled in Update instead,
        /// which sets XVisibleRange directly.
        /// </summary>
        public AutoRange AutoRangeX { get { return AutoRange.Never; } }

        public DoubleRange XVisibleRange
        {
            get { return mXVisibleRange; }
            set { mXVisibleRange = value; UpdateProperty("XVisibleRange"); }
        }
        public DoubleRange YVisibleRange
        {
            get { return mYVisibleRange; }
            set { mYVisibleRange = value; UpdateProperty("YVisibleRange"); }
        }

        #endregion

        #region Constructors

        public CylinderCombustionMetricBoxChartViewModel(
            GenericChartOptionsViewModel chartOptions,
            CylinderCombustionMetricStatisticsManager statisticsManager)
        {
            mUIContext = SynchronizationContext.Current;

            // Chart options
            mChartOptions = chartOptions;
            // Lets the shared chart options request a Y zoom-to-fit on this chart.
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            // Data
            mDataSeries = new BoxPlotDataSeries<int, double>();
            // Makes one zeroed box for each cylinder 1 to 20. Later updates overwrite these in
            // place, so a cylinder number above 20 has no slot.
            for (Int32 i = 1; i <= 20; i++)
            {
                mDataSeries.Append(i, 0, 0, 0, 0, 0);
            }
            mStatisticsManager = statisticsManager;

            // Range
            mXVisibleRange = new DoubleRange(0.5, 20.5);
            mYVisibleRange = new DoubleRange();

            // These go through the properties so that notifications are raised. Metric is set
            // after the data series and the UI context exist, because its setter posts a zoom that
            // uses both.
            AutoScaleX = true;
            AutoScaleY = true;
            Metric = CylinderCombustionMetric.PeakPressure;

            // The command can run only when its parameter is a boxed CylinderCombustionMetric
            // value, so the cast in ExecuteSelectMetricCommand succeeds.
            mSelectMetricCommand = new RelayCommand(ExecuteSelectMetricCommand, CanExecuteSelectMetricCommand);
        }

        #endregion

        #region Handlers

        void OnChartOptionsZoomExtentsRequested(Object sender, EventArgs e)
        {
            mDataSeries.InvalidateParentSurface(RangeMode.ZoomToFitY, true);
        }

        #endregion

        #region Data

        private void UpdateData(Int32 cylinder, MetricStatistics statistics)
        {
            // Cylinder numbers start at 1 and series indices at 0, so cylinder 3 goes to index 2.
            Int32 index = cylinder - 1;
            // Suspending updates groups the five writes together, so the chart redraws once when
            // the using block ends instead of once per array.
            using (mDataSeries.SuspendUpdates())
            {
                mDataSeries.MedianValues[index] = statistics.Median;
                mDataSeries.MinimumValues[index] = statistics.Minimum;
                mDataSeries.MaximumValues[index] = statistics.Maximum;
                mDataSeries.LowerQuartileValues[index] = statistics.LowerQuartile;
                mDataSeries.UpperQuartileValues[index] = statistics.UpperQuartile;
            }
        }

        #endregion

        #region Commands

        Boolean CanExecuteSelectMetricCommand(Object parameter)
        {
            return parameter is CylinderCombustionMetric;
        }

        void ExecuteSelectMetricCommand(Object parameter)
        {
            Metric = (CylinderCombustionMetric)parameter;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Picks the statistics object for the current Metric from the manager's entry for this
        /// cylinder. An enum value not listed here returns null.
        /// </summary>
        MetricStatistics GetMetricStatistics(Int32 cylinder)
        {
            switch (Metric)
            {
                case CylinderCombustionMetric.SOC:                  return mStatisticsManager[cylinder].SOC;
                case CylinderCombustionMetric.CA10:                 return mStatisticsManager[cylinder].CA10;
                case CylinderCombustionMetric.CAx1:                 return mStatisticsManager[cylinder].CAx1;
                case CylinderCombustionMetric.CA50:                 return mStatisticsManager[cylinder].CA50;
                case CylinderCombustionMetric.CAx2:                 return mStatisticsManager[cylinder].CAx2;
                case CylinderCombustionMetric.CA90:                 return mStatisticsManager[cylinder].CA90;
                case CylinderCombustionMetric.COVOfIMEP:            return mStatisticsManager[cylinder].COVOfIMEP;
                case CylinderCombustionMetric.PeakLocation:         return mStatisticsManager[cylinder].PeakLocation;
                case CylinderCombustionMetric.PeakPressure:         return mStatisticsManager[cylinder].PeakPressure;
                case CylinderCombustionMetric.MisfirePercent:       return mStatisticsManager[cylinder].MisfirePercent;
                case CylinderCombustionMetric.LatefirePercent:      return mStatisticsManager[cylinder].LatefirePercent;
                case CylinderCombustionMetric.PMEP:                 return mStatisticsManager[cylinder].PMEP;
                case CylinderCombustionMetric.IMEPGross:            return mStatisticsManager[cylinder].IMEPGross;
                case CylinderCombustionMetric.IMEPNet:              return mStatisticsManager[cylinder].IMEPNet;
                case CylinderCombustionMetric.KnockIntensity:       return mStatisticsManager[cylinder].KnockIntensity;
                case CylinderCombustionMetric.CombustionIntensity:  return mStatisticsManager[cylinder].CombustionIntensity;
                case CylinderCombustionMetric.ROPRMax:              return mStatisticsManager[cylinder].ROPRMax;
                case CylinderCombustionMetric.MaxKnockPressure:     return mStatisticsManager[cylinder].MaxKnockPressure;
                case CylinderCombustionMetric.KnockRippleSum:       return mStatisticsManager[cylinder].KnockRippleSum;
                default: return null;
            }
        }

        /// <summary>
        /// Sets the chart title and a Y label whose unit fits the metric, such as °CA for
        /// crank-angle metrics and bar for pressures. An unlisted metric keeps the previous title
        /// and label.
        /// </summary>
        private void UpdateLabels()
        {
            switch (Metric)
            {
                case CylinderCombustionMetric.SOC:
                    Title = "SOC Statistics";
                    YLabel = "Statistics [°CA]";
                    break;
                case CylinderCombustionMetric.CA10:
                    Title = "CA10 Statistics";
                    YLabel = "Statistics [°CA]";
                    break;
                case CylinderCombustionMetric.CAx1:
                    Title = "CAx1 Statistics";
                    YLabel = "Statistics [°CA]";
                    break;
                case CylinderCombustionMetric.CA50:
                    Title = "CA50 Statistics";
                    YLabel = "Statistics [°CA]";
                    break;
                case CylinderCombustionMetric.CAx2:
                    Title = "CAx2 Statistics";
                    YLabel = "Statistics [°CA]";
                    break;
                case CylinderCombustionMetric.CA90:
                    Title = "CA90 Statistics";
                    YLabel = "Statistics [°CA]";
                    break;
                case CylinderCombustionMetric.COVOfIMEP:
                    Title = "COV (IMEP) Statistics";
                    YLabel = "Statistics [%]";
                    break;
                case CylinderCombustionMetric.PeakLocation:
                    Title = "Peak Location Statistics";
                    YLabel = "Statistics [°CA]";
                    break;
                case CylinderCombustionMetric.PeakPressure:
                    Title = "Peak Pressure Statistics";
                    YLabel = "Statistics [bar]";
                    break;
                case CylinderCombustionMetric.MisfirePercent:
                    Title = "Misfire Percent Statistics";
                    YLabel = "Statistics [%]";
                    break;
                case CylinderCombustionMetric.LatefirePercent:
                    Title = "Latefire Percent Statistics";
                    YLabel = "Statistics [%]";
                    break;
                case CylinderCombustionMetric.PMEP:
                    Title = "PMEP Statistics";
                    YLabel = "Statistics [bar]";
                    break;
                case CylinderCombustionMetric.IMEPGross:
                    Title = "IMEP (Gross) Statistics";
                    YLabel = "Statistics [bar]";
                    break;
                case CylinderCombustionMetric.IMEPNet:
                    Title = "IMEP (Net) Statistics";
                    YLabel = "Statistics [bar]";
                    break;
                case CylinderCombustionMetric.KnockIntensity:
                    Title = "Knock Intensity Statistics";
                    YLabel = "Statistics [%]";
                    break;
                case CylinderCombustionMetric.CombustionIntensity:
                    Title = "Combustion Intensity Statistics";
                    YLabel = "Statistics [%]";
                    break;
                case CylinderCombustionMetric.ROPRMax:
                    Title = "ROPR Max Statistics";
                    YLabel = "Statistics [bar/°CA]";
                    break;
                case CylinderCombustionMetric.MaxKnockPressure:
                    Title = "Max Knock Pressure Statistics";
                    YLabel = "Statistics [bar]";
                    break;
                case CylinderCombustionMetric.KnockRippleSum:
                    Title = "Knock Ripple Sum Statistics";
                    YLabel = "Statistics [bar]";
                    break;
            }
        }

        #endregion

        #region Methods

        public void Update(Int32 cylinder)
        {
            var cd = mStatisticsManager[cylinder];
            // Reads the statistics for whichever metric is selected at the time of this call and
            // writes them into the cylinder's box.
            var ms = GetMetricStatistics(cylinder);
            UpdateData(cylinder, ms);

            // The X range only grows. After Update(2), Update(4) sets it to 0.5 to 4.5, and a
            // later Update(3) leaves it unchanged. The new maximum is passed as the Post state, so
            // the callback uses the value from the moment it was posted.
            if (AutoScaleX)
            {
                if (mMaxCylinder < cylinder)
                {
                    mMaxCylinder = cylinder;
                    mUIContext.Post(x =>
                        {
                            // Changes the existing DoubleRange in place rather than assigning a
                            // new one, so the property change is raised by name afterwards.
                            XVisibleRange.SetMinMax(0.5, (Int32)x + 0.5);
                            UpdateProperty("XVisibleRange");
                        }, mMaxCylinder);
                }
                
            }
        }

        /// <summary>
        /// Resetting mMaxCylinder makes the next Update start growing the X range again, though the
        /// current range stays as it is. All 20 boxes remain in the series with zero values, and
        /// RangeMode.None redraws without changing either axis range.
        /// </summary>
        public void Clear()
        {
            mMaxCylinder = 0;
            for (Int32 i = 0; i < 20; i++)
            {
                mDataSeries.MedianValues[i] = 0;
                mDataSeries.MinimumValues[i] = 0;
                mDataSeries.MaximumValues[i] = 0;
                mDataSeries.LowerQuartileValues[i] = 0;
                mDataSeries.UpperQuartileValues[i] = 0;
            }
            mDataSeries.InvalidateParentSurface(RangeMode.None, true);
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        void UpdateProperty(String propertyName)
        {
            // The null-conditional call lets properties be set before any view has subscribed, as
            // happens in the constructor.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region ISupportsUserSettings

        /// <summary>
        /// Stores the metric, both auto-scale flags and both axis ranges. The ranges are written
        /// whatever the flags are.
        /// </summary>
        public UserSettings GetSettings(string name)
        {
            var result = new UserSettings { Name = name };

            result.Write("Metric", Metric);
            result.Write("AutoScaleX", AutoScaleX);
            result.Write("AutoScaleY", AutoScaleY);

            result.Write("XAxisMin", XVisibleRange.Min);
            result.Write("XAxisMax", XVisibleRange.Max);
            result.Write("YAxisMin", YVisibleRange.Min);
            result.Write("YAxisMax", YVisibleRange.Max);

            return result;
        }

        /// <summary>
        /// Missing keys leave the current values alone. The flags are restored before the ranges
        /// because a saved range is applied only when that axis's auto-scale flag, restored or
        /// current, is off.
        /// </summary>
        public void RestoreFromSettings(UserSettings settings)
        {
            if (settings.Exists("Metric"))
            {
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

            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !AutoScaleX)
            {
                // Changes the existing range in place and raises the notification by hand, because
                // the property setter is not used.
                XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty("XVisibleRange");
            }

            if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax") && !AutoScaleY)
            {
                YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
                UpdateProperty("YVisibleRange");
            }
        }

        #endregion

    }
}
