using System;
using BelvoRo.Core.Models;
using BelvoRo.Core.ViewModels;

namespace LECMAuxKnockRTCDC.ViewModels
{
    /// <summary>
    /// The Monitor tab: each update of a monitored shared memory region (cylinder cyclic combustion metrics, cylinder
    /// knock intensities) goes to the monitor's recorder.
    /// </summary>
    public sealed class MonitorViewModel : UserViewChartsViewModel
    {
        #region Private Variables
        private LECMAuxCANConnectionViewModel mAux;
        private MonitorDataRecorderViewModel mRecorder;
        #endregion Private Variables

        #region Accessors
        public MonitorDataRecorderViewModel Recorder => mRecorder;
        #endregion Accessors

        #region Constructors
        public MonitorViewModel(LECMAuxCANConnectionViewModel aux, AppCacheManagerViewModel appCacheManager)
        {
            mAux = aux;
            mRecorder = new MonitorDataRecorderViewModel();

            // The region data interfaces are made once with the connection and never replaced.
            foreach (RTCDCCylinderCyclicRegionDataInterface dataInterface in mAux.RTCDCCylinderCyclicDataInterfaces)
            {
                dataInterface.NewDataAvailable += OnRTCDCCylinderCyclicNewDataAvailable;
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
            RTCDCCylinderCyclicRegionDataRecord record = new RTCDCCylinderCyclicRegionDataRecord();
            record.CopyDataFromInterface((RTCDCCylinderCyclicRegionDataInterface)sender);
            mRecorder.Append(record);
        }

        private void OnKnockCylinderIntensityNewDataAvailable(object sender, EventArgs e)
        {
            KnockCylinderIntensityRegionDataRecord record = new KnockCylinderIntensityRegionDataRecord();
            record.CopyDataFromInterface((KnockCylinderIntensityRegionDataInterface)sender);
            mRecorder.Append(record);
        }
        #endregion EventHandlers
    }
}
