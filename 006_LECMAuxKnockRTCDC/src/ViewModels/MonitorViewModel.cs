/*
 * Feeds the Monitor tab from the Aux module's shared memory regions. Each cylinder cyclic region
 * and each knock intensity region raises NewDataAvailable. On that event the region's values are
 * copied into a record for the recorder and passed to the matching statistics manager, and only
 * then do the charts and tables for the affected cylinders update. Cyclic regions also raise
 * DataReset, which clears only the table columns. Every chart and table is created lazily, so the
 * handlers update only the views that already exist.
 */
using System;
using BelvoRo.Core.Models;
using BelvoRo.Core.ViewModels;

namespace LECMAuxKnockRTCDC.ViewModels
{
    /// <summary>
    /// The Monitor tab: each update of a monitored shared memory region (cylinder cyclic combustion metrics, cylinder
    /// knock intensities) goes to the monitor's recorder, to the cylinder statistics and to their charts and tables.
    /// </summary>
    public sealed class MonitorViewModel : UserViewChartsViewModel
    {
        #region Private Variables
        /// <summary>
        /// The connection whose region data interfaces the constructor subscribes to; the class
        /// never reads it again.
        /// </summary>
        private LECMAuxCANConnectionViewModel mAux;
        private MonitorDataRecorderViewModel mRecorder;
        /// <summary>
        /// Each chart built with one of these managers gets the same instance, so one Update here
        /// is what those charts read on their own Update(cylinder).
        /// </summary>
        private CylinderCombustionMetricStatisticsManager mCombustionStatistics;
        private CylinderKnockMetricStatisticsManager mKnockStatistics;

        /// <summary>
        /// These fields are only ever set through GetChart's ref argument in the accessors below,
        /// so any view that has not been fetched is still null and every handler skips it with ?.
        /// </summary>
        private CylinderCombustionMetricBarChartViewModel mCombustionMetricBarChart;
        private CylinderCombustionMetricBoxChartViewModel mCombustionMetricBoxChart;
        private CylinderCombustionMetricDeviationChartViewModel mCombustionMetricDeviationChart;
        private CylinderCombustionMetricHistogramChartViewModel mCombustionMetricHistogramChart;
        private CylinderCombustionMetricLineChartViewModel mCombustionMetricLineChart;
        private CylinderCombustionMetricTrendChartViewModel mCombustionMetricTrendChart;
        private CylinderCombustionMetricTableViewModel mCombustionMetricTable;
        private CylinderHealthStatusTableViewModel mHealthStatusTable;
        private CylinderKnockMetricBarChartViewModel mKnockMetricBarChart;
        private CylinderKnockMetricHistogramChartViewModel mKnockMetricHistogramChart;
        private CylinderKnockMetricLineChartViewModel mKnockMetricLineChart;
        #endregion Private Variables

        #region Accessors
        public MonitorDataRecorderViewModel Recorder => mRecorder;

        public CylinderCombustionMetricStatisticsManager CombustionStatistics => mCombustionStatistics;

        public CylinderKnockMetricStatisticsManager KnockStatistics => mKnockStatistics;

        /// <summary>
        /// Every chart accessor goes through GetChart with its field and a factory; the bar, box,
        /// deviation, line and trend charts receive the statistics manager they later read.
        /// </summary>
        public CylinderCombustionMetricBarChartViewModel CombustionMetricBarChart => GetChart(ref mCombustionMetricBarChart, () => new CylinderCombustionMetricBarChartViewModel(new GenericChartOptionsViewModel(), mCombustionStatistics));

        public CylinderCombustionMetricBoxChartViewModel CombustionMetricBoxChart => GetChart(ref mCombustionMetricBoxChart, () => new CylinderCombustionMetricBoxChartViewModel(new GenericChartOptionsViewModel(), mCombustionStatistics));

        public CylinderCombustionMetricDeviationChartViewModel CombustionMetricDeviationChart => GetChart(ref mCombustionMetricDeviationChart, () => new CylinderCombustionMetricDeviationChartViewModel(new GenericChartOptionsViewModel(), mCombustionStatistics));

        /// <summary>
        /// The histogram charts are given no manager when they are built; the handlers pass one on
        /// every Update instead.
        /// </summary>
        public CylinderCombustionMetricHistogramChartViewModel CombustionMetricHistogramChart => GetChart(ref mCombustionMetricHistogramChart, () => new CylinderCombustionMetricHistogramChartViewModel(new GenericChartOptionsViewModel()));

        public CylinderCombustionMetricLineChartViewModel CombustionMetricLineChart => GetChart(ref mCombustionMetricLineChart, () => new CylinderCombustionMetricLineChartViewModel(new GenericChartOptionsViewModel(), mCombustionStatistics));

        public CylinderCombustionMetricTrendChartViewModel CombustionMetricTrendChart => GetChart(ref mCombustionMetricTrendChart, () => new CylinderCombustionMetricTrendChartViewModel(new GenericChartOptionsViewModel(), mCombustionStatistics));

        /// <summary>
        /// The tables take no manager; the handlers push each cylinder's values into them directly.
        /// </summary>
        public CylinderCombustionMetricTableViewModel CombustionMetricTable => GetChart(ref mCombustionMetricTable, () => new CylinderCombustionMetricTableViewModel());

        public CylinderHealthStatusTableViewModel HealthStatusTable => GetChart(ref mHealthStatusTable, () => new CylinderHealthStatusTableViewModel());

        public CylinderKnockMetricBarChartViewModel KnockMetricBarChart => GetChart(ref mKnockMetricBarChart, () => new CylinderKnockMetricBarChartViewModel(new GenericChartOptionsViewModel(), mKnockStatistics));

        public CylinderKnockMetricHistogramChartViewModel KnockMetricHistogramChart => GetChart(ref mKnockMetricHistogramChart, () => new CylinderKnockMetricHistogramChartViewModel(new GenericChartOptionsViewModel()));

        public CylinderKnockMetricLineChartViewModel KnockMetricLineChart => GetChart(ref mKnockMetricLineChart, () => new CylinderKnockMetricLineChartViewModel(new GenericChartOptionsViewModel(), mKnockStatistics));
        #endregion Accessors

        #region Constructors
        /// <summary>
        /// Subscribes once to every cyclic and knock region; there is no matching unsubscribe.
        /// </summary>
        public MonitorViewModel(LECMAuxCANConnectionViewModel aux, AppCacheManagerViewModel appCacheManager)
        {
            mAux = aux;
            mRecorder = new MonitorDataRecorderViewModel();
            mCombustionStatistics = new CylinderCombustionMetricStatisticsManager();
            mKnockStatistics = new CylinderKnockMetricStatisticsManager();

            // The region data interfaces are made once with the connection and never replaced.
            foreach (RTCDCCylinderCyclicRegionDataInterface dataInterface in mAux.RTCDCCylinderCyclicDataInterfaces)
            {
                dataInterface.NewDataAvailable += OnRTCDCCylinderCyclicNewDataAvailable;
                dataInterface.DataReset += OnRTCDCCylinderCyclicDataReset;
            }
            foreach (KnockCylinderIntensityRegionDataInterface dataInterface in mAux.KnockRatioDataInterfaces)
            {
                dataInterface.NewDataAvailable += OnKnockCylinderIntensityNewDataAvailable;
            }
        }
        #endregion Constructors

        #region EventHandlers
        private void OnRTCDCCylinderCyclicNewDataAvailable(object sender, EventArgs e)
        {
            // Only RTCDCCylinderCyclicRegionDataInterface instances are subscribed to this
            // handler, so the cast always matches the sender.
            RTCDCCylinderCyclicRegionDataInterface dataInterface = (RTCDCCylinderCyclicRegionDataInterface)sender;
            int cylinder = dataInterface.Cylinder;

            // The record takes the region's values at this event, so the recorder keeps this cycle
            // even after the region is updated again.
            RTCDCCylinderCyclicRegionDataRecord record = new RTCDCCylinderCyclicRegionDataRecord();
            record.CopyDataFromInterface(dataInterface);
            mRecorder.Append(record);

            // Statistics must be updated before any chart, because each chart's Update(cylinder)
            // reads this manager for that cylinder.
            mCombustionStatistics.Update(dataInterface);
            mCombustionMetricBarChart?.Update(cylinder);
            mCombustionMetricBoxChart?.Update(cylinder);
            mCombustionMetricDeviationChart?.Update(cylinder);
            // The histogram receives the manager here because it was built without one.
            mCombustionMetricHistogramChart?.Update(cylinder, mCombustionStatistics);
            mCombustionMetricLineChart?.Update(cylinder);
            mCombustionMetricTrendChart?.Update(cylinder);
            // The indexer returns the entry for one cylinder, keyed by the same cylinder number
            // the charts receive.
            mCombustionMetricTable?.UpdateCylinderMetrics(mCombustionStatistics[cylinder]);
            // The same sensor status goes to both tables, so the combustion table and the health
            // table stay in step.
            mCombustionMetricTable?.UpdateCylinderPressureSensorStatus(cylinder, dataInterface.PressureSensorStatus.Value);
            mHealthStatusTable?.UpdateSensorStatus(cylinder, dataInterface.PressureSensorStatus.Value);
        }

        /// <summary>
        /// A region error resets the cylinder's region data; its table columns go back to no data, while its
        /// statistics keep the cycles seen so far.
        /// </summary>
        private void OnRTCDCCylinderCyclicDataReset(object sender, EventArgs e)
        {
            // Only the table views are reset; the charts and statistics keep the values collected
            // so far.
            int cylinder = ((RTCDCCylinderCyclicRegionDataInterface)sender).Cylinder;

            mCombustionMetricTable?.ResetCylinderMetrics(cylinder);
            mCombustionMetricTable?.ResetPressureSensorStatus(cylinder);
            mHealthStatusTable?.ResetSensorStatus(cylinder);
        }

        /// <summary>
        /// A knock region can cover several cylinders, so this handler refreshes charts per
        /// contained cylinder instead of for a single one.
        /// </summary>
        private void OnKnockCylinderIntensityNewDataAvailable(object sender, EventArgs e)
        {
            KnockCylinderIntensityRegionDataInterface dataInterface = (KnockCylinderIntensityRegionDataInterface)sender;

            KnockCylinderIntensityRegionDataRecord record = new KnockCylinderIntensityRegionDataRecord();
            record.CopyDataFromInterface(dataInterface);
            mRecorder.Append(record);

            // As with combustion, statistics come first so the charts read this event's values.
            mKnockStatistics.Update(dataInterface);
            // Cylinders are numbered from 1 up to and including MAX_NUM_CYLINDERS. For example, if
            // ContainsCylinder is true only for 3 and 5, exactly those two cylinders' charts
            // update.
            for (int cylinder = 1; cylinder <= CylinderKnockMetricStatisticsManager.MAX_NUM_CYLINDERS; cylinder++)
            {
                if (dataInterface.ContainsCylinder(cylinder))
                {
                    mKnockMetricBarChart?.Update(cylinder);
                    mKnockMetricHistogramChart?.Update(cylinder, mKnockStatistics);
                    mKnockMetricLineChart?.Update(cylinder);
                }
            }
        }
        #endregion EventHandlers
    }
}
