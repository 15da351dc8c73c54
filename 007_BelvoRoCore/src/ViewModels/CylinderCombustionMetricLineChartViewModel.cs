/*
 * Charts one combustion metric for one selected cylinder, one point per update cycle, next to the
 * average of that metric over all cylinders. Both curves are SciChart XY series that keep only the
 * newest points up to a FIFO limit. Callers push data through Update(cylinder). Only calls for the
 * selected cylinder append points, and the X value is the update count from the statistics
 * manager. Setting Metric clears both series, requests a zoom-to-fit and rewrites the title, Y
 * label and series name. Axis auto-scale flags and visible ranges are exposed for binding and are
 * saved to and restored from UserSettings, together with FIFO capacity, cylinder and metric.
 */
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;
using System;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace BelvoRo.Core.ViewModels
{
    public sealed class CylinderCombustionMetricLineChartViewModel : System.ComponentModel.INotifyPropertyChanged, ISupportsUserSettings
    {
        private const int MAX_NUM_CYLINDERS = 20;

        #region Private Fields

        /// <summary>
        /// DataSeries for storing CylinderMetric.
        /// </summary>
        private XyDataSeries<int, double> mCylinderMetricDataSeries;
        /// <summary>
        /// Holds one point per cycle, taken from the statistics manager's all-cylinder average for
        /// the current metric; the constructor names it "Relative Average".
        /// </summary>
        private XyDataSeries<int, double> mAverageMetricDataSeries;

        private GenericChartOptionsViewModel mChartOptions;
        private string mTitle;
        private string mYLabel;

        /// <summary>
        /// Raw point limit shared by both series, starting at 100; a value of zero or below is kept
        /// here as given but removes the FIFO limit on the series.
        /// </summary>
        private int mFifoCapacity;

        /// <summary>
        /// Supplies the per-cylinder statistics, the per-cylinder update counts used as X values,
        /// and the all-cylinder averages.
        /// </summary>
        private CylinderCombustionMetricStatisticsManager mStatisticsManager;

        private SynchronizationContext mUIContext;

        #endregion

        #region Public Properties

        /// <summary>
        /// Selects both which MetricStatistics GetMetricStatistics reads and which texts
        /// UpdateLabels writes.
        /// </summary>
        private CylinderCombustionMetric mMetric;

        /// <summary>
        /// Only Update calls carrying this cylinder number are charted; it starts at 1.
        /// </summary>
        private int mCylinder;
        private bool mAutoScaleY;
        private bool mAutoScaleX;

        /// <summary>
        /// Command to switch the Metric to be charted.
        /// </summary>
        private ICommand mSelectMetricCommand;
        /// <summary>
        /// Enabled only when the command parameter is a CylinderCombustionMetric; executing it sets
        /// Metric, which resets the chart.
        /// </summary>
        public ICommand SelectMetricCommand
        {
            get { return mSelectMetricCommand; }
        }

        /// <summary>
        /// The chart title.
        /// </summary>
        public string Title
        {
            get { return mTitle; }
            private set
            {
                mTitle = value;
                // The literal passed to UpdateProperty must match the property name, or bindings
                // on it will not refresh.
                this.UpdateProperty("Title");
            }
        }

        /// <summary>
        /// The label for the Y axis.
        /// </summary>
        public string YLabel
        {
            get { return mYLabel; }
            private set
            {
                mYLabel = value;
                this.UpdateProperty("YLabel");
            }
        }

        /// <summary>
        /// The options for displaying the chart.
        /// </summary>
        public GenericChartOptionsViewModel ChartOptions
        {
            get { return mChartOptions; }
        }

        /// <summary>
        /// The DataSeries storing the cylinder metric.
        /// </summary>
        public IDataSeries<int, double> CylinderDataSeries
        {
            get { return mCylinderMetricDataSeries; }
        }

        /// <summary>
        /// The DataSeries storing the average metric of all cylinders.
        /// </summary>
        public IDataSeries<int, double> AverageDataSeries
        {
            get { return mAverageMetricDataSeries; }
        }

        /// <summary>
        /// The metric being charted.
        /// </summary>
        public CylinderCombustionMetric Metric
        {
            get { return mMetric; }
            // Only the command, the constructor and RestoreFromSettings set this, and the order
            // matters: old points are cleared before the new metric is plotted on the same axes,
            // and UpdateLabels runs after mMetric holds the new value.
            private set
            {
                mMetric = value;
                ClearDataSeries();
                // The handler ignores its sender and arguments, so nulls are enough to reuse it as
                // a zoom-to-fit after the clear.
                OnChartOptionsZoomExtentsRequested(null, null);
                UpdateLabels();
                this.UpdateProperty("Metric");
            }
        }

        /// <summary>
        /// The area of data to show.
        /// </summary>
        public int FifoCapacity
        {
            get { return mFifoCapacity; }
            set
            {
                // Maps the stored value to the nullable series limit: 100 gives a 100-point FIFO,
                // while 0 or -5 gives null, meaning no limit.
                int? newValue = null;
                mFifoCapacity = value;
                if (mFifoCapacity > 0)
                    newValue = mFifoCapacity;
                mCylinderMetricDataSeries.FifoCapacity = newValue;
                mAverageMetricDataSeries.FifoCapacity = newValue;
                this.UpdateProperty("FifoCapacity");
            }
        }

        /// <summary>
        /// The selected cylinder to be viewed.
        /// </summary>
        public int Cylinder
        {
            get { return mCylinder; }
            set
            {
                // Only the labels change here; points already plotted stay, and later Update calls
                // are filtered by the new number.
                mCylinder = value;
                UpdateLabels();
                this.UpdateProperty("Cylinder");
            }
        }

        /// <summary>
        /// Indicates whether the Y axis should auto scale.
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
                this.UpdateProperty("AutoScaleY");
                // AutoRangeY is derived from mAutoScaleY and has no setter, so its change notice
                // is raised here.
                this.UpdateProperty("AutoRangeY");
            }
        }

        /// <summary>
        /// The AutoRange value for the Y axis.
        /// </summary>
        public AutoRange AutoRangeY
        {
            get
            {
                // true maps to AutoRange.Always and false to AutoRange.Never.
                return mAutoScaleY ? AutoRange.Always : AutoRange.Never;
            }

        }

        /// <summary>
        /// Indicates whether the X axis should auto scale.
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
                this.UpdateProperty("AutoScaleX");
                // AutoRangeX is derived from mAutoScaleX and has no setter, so its change notice
                // is raised here.
                this.UpdateProperty("AutoRangeX");
            }
        }

        /// <summary>
        /// The AutoRange value of the X axis.
        /// </summary>
        public AutoRange AutoRangeX
        {
            get
            {
                return mAutoScaleX ? AutoRange.Always : AutoRange.Never;
            }
        }

        /// <summary>
        /// The setters replace these objects, whereas RestoreFromSettings changes the existing
        /// objects in place with SetMinMax and then raises the notice itself.
        /// </summary>
        private DoubleRange mXVisibleRange;
        private DoubleRange mYVisibleRange;

        /// <summary>
        /// The user selected view range for the X-Axis.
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
                this.UpdateProperty("XVisibleRange");
            }
        }

        /// <summary>
        /// The user selected view range for the Y-Axis.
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
                this.UpdateProperty("YVisibleRange");
            }
        }

        #endregion




        #region Constructor
        public CylinderCombustionMetricLineChartViewModel(GenericChartOptionsViewModel chartOptions, 
            CylinderCombustionMetricStatisticsManager statisticsManager)
        {
            mUIContext = SynchronizationContext.Current;

            mChartOptions = chartOptions;
            // A zoom-extents request from the chart options fits the Y axis of both series.
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            mFifoCapacity = 100;

            mAutoScaleY = true;
            mAutoScaleX = true;

            mXVisibleRange = new DoubleRange();
            mYVisibleRange = new DoubleRange();

            // Both series must exist before Metric is set below, because its setter clears them
            // and UpdateLabels writes a SeriesName.
            mCylinderMetricDataSeries = new XyDataSeries<int, double>() { FifoCapacity = mFifoCapacity };
            mAverageMetricDataSeries = new XyDataSeries<int, double>() { FifoCapacity = mFifoCapacity, SeriesName = "Relative Average" };
            mStatisticsManager = statisticsManager;

            // Going through the property runs the clear, zoom and label steps. At that point
            // mCylinder is still 0, so the name reads "Cylinder #0 (Peak)" until the UpdateLabels
            // call after mCylinder = 1 turns it into "Cylinder #1 (Peak)".
            Metric = CylinderCombustionMetric.PeakPressure;
            mCylinder = 1;
            UpdateLabels();

            mSelectMetricCommand = new RelayCommand(ExecuteSelectMetricCommand, CanExecuteSelectMetricCommand);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Asks the surface of each series to redraw with RangeMode.ZoomToFitY, so the Y axis fits
        /// the data currently held.
        /// </summary>
        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            mCylinderMetricDataSeries.InvalidateParentSurface(RangeMode.ZoomToFitY, true);
            mAverageMetricDataSeries.InvalidateParentSurface(RangeMode.ZoomToFitY, true);
        }

        /// <summary>
        /// Updates the DataSeries with the newly recorded statistics.
        /// </summary>
        /// <param name="cylinder">Cylinder number.</param>
        /// <param name="statistics">Statistics for the cylinder.</param>
        private void UpdateData(int cylinder, MetricStatistics statistics)
        {
            // The cylinder's update count from the manager is the X value of the new point, so
            // both series are indexed by cycle rather than by time.
            var cycle = mStatisticsManager.GetUpdateCounts(cylinder);
            // With no samples, a NaN point is appended instead of a zero, so an empty statistic is
            // not drawn as a real value.
            var value = statistics.Count > 0 ? statistics.Average : double.NaN;
            // An X value that does not move past the last one means the count was reset or
            // repeated, so both series are emptied to keep X increasing. For example, with XMax 57
            // a cycle of 3, or of 57 again, clears everything and the series restart at that
            // cycle.
            if (mCylinderMetricDataSeries.Count > 0 && cycle <= (int)mCylinderMetricDataSeries.XMax)
            {
                mCylinderMetricDataSeries.Clear();
                mAverageMetricDataSeries.Clear();
            }

            // Suspending updates batches each append into one redraw when its using block ends;
            // the average series is nested so both points land in the same pass.
            using (mCylinderMetricDataSeries.SuspendUpdates())
            {
                mCylinderMetricDataSeries.Append(cycle, value);
                using (mAverageMetricDataSeries.SuspendUpdates())
                {
                    // Uses the same cycle as X, but takes its value from the manager's average
                    // over all cylinders for the current metric rather than from the statistics
                    // argument.
                    mAverageMetricDataSeries.Append(cycle, mStatisticsManager.GetAllCylinderMetricAverage(this.Metric));
                }
            }
        }

        private bool CanExecuteSelectMetricCommand(object parameter)
        {
            return parameter is CylinderCombustionMetric;
        }

        private void ExecuteSelectMetricCommand(object parameter)
        {
            this.Metric = (CylinderCombustionMetric)parameter;
        }

        /// <summary>
        /// Maps the current metric to the matching MetricStatistics property of the manager's entry
        /// for this cylinder; a metric value not listed yields null.
        /// </summary>
        private MetricStatistics GetMetricStatistics(int cylinder)
        {
            switch (this.Metric)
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
            }
            return null;
        }

        /// <summary>
        /// Update labels based on the metric and cylinder.
        /// </summary>
        private void UpdateLabels()
        {
            // Each case sets the title and Y label through their properties, so notices are
            // raised, and writes the cylinder series name directly. A metric not listed keeps the
            // previous texts.
            switch(this.Metric)
            {
                case CylinderCombustionMetric.SOC:
                    this.Title = "SOC Deviation";
                    this.YLabel = "Deviation [°CA]";
                    // The series name embeds the cylinder number, which is why the Cylinder setter
                    // also calls this method.
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (SOC)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.CA10:
                    this.Title = "CA10 Deviation";
                    this.YLabel = "Deviation [°CA]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (CA10)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.CAx1:
                    this.Title = "CAx1 Deviation";
                    this.YLabel = "Deviation [°CA]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (CAx1)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.CA50:
                    this.Title = "CA50 Deviation";
                    this.YLabel = "Deviation [°CA]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (CA50)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.CAx2:
                    this.Title = "CAx2 Deviation";
                    this.YLabel = "Deviation [°CA]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (CAx2)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.CA90:
                    this.Title = "CA90 Deviation";
                    this.YLabel = "Deviation [°CA]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (CA90)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.COVOfIMEP:
                    this.Title = "COV (IMEP) Deviation";
                    this.YLabel = "Deviation [%]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (COV-IMEP)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.PeakLocation:
                    this.Title = "Peak Location Deviation";
                    this.YLabel = "Deviation [°CA]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (Peak °CA)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.PeakPressure:
                    this.Title = "Peak Pressure Deviation";
                    this.YLabel = "Deviation [bar]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (Peak)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.MisfirePercent:
                    this.Title = "Misfire Percent Deviation";
                    this.YLabel = "Deviation [%]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (Misfire %)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.LatefirePercent:
                    this.Title = "Latefire Percent Deviation";
                    this.YLabel = "Deviation [%]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (Latefire %)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.PMEP:
                    this.Title = "PMEP Deviation";
                    this.YLabel = "Deviation [bar]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (PMEP)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.IMEPGross:
                    this.Title = "IMEP (Gross) Deviation";
                    this.YLabel = "Deviation [bar]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (IMEPGross)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.IMEPNet:
                    this.Title = "IMEP (Net) Deviation";
                    this.YLabel = "Deviation [bar]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (IMEPNet)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.KnockIntensity:
                    this.Title = "Knock Intensity Deviation";
                    this.YLabel = "Deviation [%]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (Knock Intensity)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.CombustionIntensity:
                    this.Title = "Combustion Intensity Deviation";
                    this.YLabel = "Deviation [%]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (Combustion Intensity)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.ROPRMax:
                    this.Title = "ROPR Max Deviation";
                    this.YLabel = "Deviation [bar/°CA]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (ROPR Max)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.MaxKnockPressure:
                    this.Title = "Max Knock Pressure Deviation";
                    this.YLabel = "Deviation [bar]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (Max Knock Pressure)", this.mCylinder);
                    break;
                case CylinderCombustionMetric.KnockRippleSum:
                    this.Title = "Knock Ripple Sum Deviation";
                    this.YLabel = "Deviation [bar]";
                    this.mCylinderMetricDataSeries.SeriesName = string.Format("Cylinder #{0} (Knock Ripple Sum)", this.mCylinder);
                    break;
            }
        }

        /// <summary>
        /// Clears the metric DataSeries.
        /// </summary>
        private void ClearDataSeries()
        {
            // Clears only the charted points, then redraws with RangeMode.None so the axes are not
            // rescaled by the clear itself.
            mCylinderMetricDataSeries.Clear();
            mAverageMetricDataSeries.Clear();
            mCylinderMetricDataSeries.InvalidateParentSurface(RangeMode.None, true); 
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Updates this ViewModel with the cylinder's statistics.
        /// </summary>
        /// <param name="cylinder">Cylinder number.</param>
        public void Update(int cylinder)
        {
            // Callers may report every cylinder; calls for cylinders other than the selected one
            // are ignored here.
            if (cylinder != mCylinder)
                return;
            // The statistics object is chosen by the current metric at the time of the call, so a
            // metric change takes effect from the next update.
            UpdateData(cylinder, GetMetricStatistics(cylinder));
        }

        /// <summary>
        /// Clears the DataSeries. This will clear the charting, but not internally
        /// recorded statistics.
        /// </summary>
        public void Clear()
        {
            // The manager's update counts keep running, so the next Update appends at the current
            // cycle; the reset check is skipped because the series is then empty.
            ClearDataSeries();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            // The null-conditional call skips raising the event when no handler is attached.
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region ISupportsUserSettings
        /// <summary>
        /// Writes the raw fields under fixed keys that RestoreFromSettings reads back. The visible
        /// ranges are stored even when auto-scaling is on, and FifoCapacity is stored even when it
        /// is zero or below.
        /// </summary>
        public UserSettings GetSettings(string name)
        {
            UserSettings settings = new UserSettings() { Name = name };
            settings.Write("FifoCapacity", this.mFifoCapacity);
            settings.Write("Cylinder", this.mCylinder);
            settings.Write("Metric", this.mMetric);

            settings.Write("AutoScaleX", this.mAutoScaleX);
            settings.Write("AutoScaleY", this.mAutoScaleY);
            settings.Write("XAxisMin", this.mXVisibleRange.Min);
            settings.Write("XAxisMax", this.mXVisibleRange.Max);
            settings.Write("YAxisMin", this.mYVisibleRange.Min);
            settings.Write("YAxisMax", this.mYVisibleRange.Max);

            return settings;
        }

        /// <summary>
        /// Keys that are missing leave the current values untouched. Cylinder is restored before
        /// Metric, so the Metric setter's clear and label update already use the restored cylinder.
        /// </summary>
        public void RestoreFromSettings(UserSettings settings)
        {
            if (settings.Exists("FifoCapacity"))
                FifoCapacity = settings.ReadInt("FifoCapacity");
            if (settings.Exists("Cylinder"))
                Cylinder = settings.ReadInt("Cylinder");
            if (settings.Exists("Metric"))
                Metric = settings.ReadEnum<Models.CylinderCombustionMetric>("Metric");

            // The auto-scale flags are restored before the ranges, because the ranges below apply
            // only when the matching flag is off.
            if (settings.Exists("AutoScaleX"))
                this.AutoScaleX = settings.ReadBoolean("AutoScaleX");
            if (settings.Exists("AutoScaleY"))
                this.AutoScaleY = settings.ReadBoolean("AutoScaleY");

            // A range is applied only when both of its ends are stored and auto-scaling is off for
            // that axis. For example, with AutoScaleX false and stored values 10 and 90, the X
            // range becomes 10 to 90; with AutoScaleX true, the stored range is ignored.
            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax")
                && !this.AutoScaleX)
            {
                this.mXVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                // SetMinMax changes the existing range object, so the property notice is raised by
                // hand for the binding to read the new bounds.
                UpdateProperty("XVisibleRange");
            }
            if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax")
                && !this.AutoScaleY)
            {
                this.mYVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
                // Same reason as for the X axis: the Y range changed in place and needs an
                // explicit notice.
                UpdateProperty("YVisibleRange");
            }
        }
        #endregion
    }
}
