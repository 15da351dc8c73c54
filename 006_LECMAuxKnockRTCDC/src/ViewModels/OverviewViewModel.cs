/*
 * Builds the Overview tab's records and views from two counters on the Aux module: the RTCDC cycle
 * number and the knock window event number. When a counter's valid read differs from the last
 * value seen, and the interfaces involved are all Available, the module's current data are copied
 * into a record. That record goes to its recorder, then to the shared metrics view models, and
 * then to whichever charts exist. DataInterfaceChanged moves the counter subscriptions to the
 * newly created data items. A command writes the chosen combustion metric conditional to the
 * module.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using BelvoRo.Core.ViewModels;
using MotoSim.Common.Commands;

namespace LECMAuxKnockRTCDC.ViewModels
{
    /// <summary>
    /// The Overview tab: each new RTCDC cycle and knock window event that the Aux module reports is copied into a
    /// record, which goes to the overview's recorder and charts.
    /// </summary>
    public sealed class OverviewViewModel : UserViewChartsViewModel
    {
        #region Private Variables
        /// <summary>
        /// The connection that supplies the data interfaces, the model that records copy from, and
        /// the XCP download.
        /// </summary>
        private LECMAuxCANConnectionViewModel mAux;
        /// <summary>
        /// The two recorders store every accepted record, whether or not any chart exists.
        /// </summary>
        private RTCDCDataRecorderViewModel mRTCDCRecorder;
        private KnockDataRecorderViewModel mKnockRecorder;

        // The data items whose change marks a new cycle and a new knock window event, and their last values.
        private UInt32DataItemModel mCycleNumber;
        /// <summary>
        /// Counters are compared against the last accepted value. A null last value never equals a
        /// read, so the first valid read after start always makes a record.
        /// </summary>
        private UInt32DataItemModel mKnockWindowEventNumber;
        private uint? mLastCycleNumber;
        private uint? mLastKnockWindowEventNumber;

        /// <summary>
        /// These three view models are created in the constructor and shared with the charts that
        /// take them, so the charts show the same metrics that the handlers write here.
        /// </summary>
        private CombustionMetricsViewModel mCombustionMetrics;
        private KnockWindowMetricsViewModel mKnockWindowMetrics;
        private TheoreticalKnockSpectrumBandsFormulaViewModel mTheoreticalKnockSpectrumBands;
        /// <summary>
        /// The charts stay null until their accessor is read; the update methods skip every chart
        /// that is null.
        /// </summary>
        private PressureTraceChartViewModel mPressureTraceChart;
        private MotoredPressureVsCrankAngleChartViewModel mMotoredPressureChart;
        private PVDiagramChartViewModel mPVDiagramChart;
        private ThermodynamicsVsCrankAngleChartViewModel mThermodynamicsChart;
        private CombustionPressureHistoricalChartViewModel mCombustionPressureHistoricalChart;
        private CombustionMetricsTrendChartViewModel mCombustionMetricsTrendChart;
        private VolumeVsCrankAngleChartViewModel mVolumeChart;
        private KnockSignalVsSampleChartViewModel mKnockSignalChart;
        private KnockFFTVsFrequencyChartViewModel mKnockFFTChart;

        /// <summary>
        /// Built once in the constructor together with its can-execute check.
        /// </summary>
        private ICommand mSetCombustionMetricConditionalCommand;
        #endregion Private Variables

        #region Commands
        /// <summary>
        /// Sets the module's RTCDC combustion metric conditional (parameter RTCDCCombustionMetricConditional).
        /// </summary>
        public ICommand SetCombustionMetricConditionalCommand => mSetCombustionMetricConditionalCommand;
        #endregion Commands

        #region Accessors
        public RTCDCDataRecorderViewModel RTCDCRecorder => mRTCDCRecorder;

        public KnockDataRecorderViewModel KnockRecorder => mKnockRecorder;

        /// <summary>
        /// Lists every value of the enum so the view can offer them for the command parameter.
        /// </summary>
        public IEnumerable<RTCDCCombustionMetricConditional> CombustionMetricConditionals => Enum.GetValues(typeof(RTCDCCombustionMetricConditional)).Cast<RTCDCCombustionMetricConditional>();

        public CombustionMetricsViewModel CombustionMetrics => mCombustionMetrics;

        public KnockWindowMetricsViewModel KnockWindowMetrics => mKnockWindowMetrics;

        public TheoreticalKnockSpectrumBandsFormulaViewModel TheoreticalKnockSpectrumBands => mTheoreticalKnockSpectrumBands;

        /// <summary>
        /// The factory reads the MotoredPressureChart property, so creating the pressure trace
        /// chart also creates the motored chart if it does not exist yet.
        /// </summary>
        public PressureTraceChartViewModel PressureTraceChart => GetChart(ref mPressureTraceChart, () => new PressureTraceChartViewModel(new GenericChartOptionsViewModel(), MotoredPressureChart, mCombustionMetrics));

        public MotoredPressureVsCrankAngleChartViewModel MotoredPressureChart => GetChart(ref mMotoredPressureChart, () => new MotoredPressureVsCrankAngleChartViewModel(new GenericChartOptionsViewModel()));

        public PVDiagramChartViewModel PVDiagramChart => GetChart(ref mPVDiagramChart, () => new PVDiagramChartViewModel(new GenericChartOptionsViewModel(), mCombustionMetrics));

        public ThermodynamicsVsCrankAngleChartViewModel ThermodynamicsChart => GetChart(ref mThermodynamicsChart, () => new ThermodynamicsVsCrankAngleChartViewModel(new GenericChartOptionsViewModel(), mCombustionMetrics));

        public CombustionPressureHistoricalChartViewModel CombustionPressureHistoricalChart => GetChart(ref mCombustionPressureHistoricalChart, () => new CombustionPressureHistoricalChartViewModel(new GenericChartOptionsViewModel()));

        public CombustionMetricsTrendChartViewModel CombustionMetricsTrendChart => GetChart(ref mCombustionMetricsTrendChart, () => new CombustionMetricsTrendChartViewModel(new GenericChartOptionsViewModel()));

        public VolumeVsCrankAngleChartViewModel VolumeChart => GetChart(ref mVolumeChart, () => new VolumeVsCrankAngleChartViewModel(new GenericChartOptionsViewModel()));

        /// <summary>
        /// The knock charts share mKnockWindowMetrics, and the FFT chart also shares the
        /// theoretical spectrum bands.
        /// </summary>
        public KnockSignalVsSampleChartViewModel KnockSignalChart => GetChart(ref mKnockSignalChart, () => new KnockSignalVsSampleChartViewModel(new GenericChartOptionsViewModel(), mKnockWindowMetrics));

        public KnockFFTVsFrequencyChartViewModel KnockFFTChart => GetChart(ref mKnockFFTChart, () => new KnockFFTVsFrequencyChartViewModel(new GenericChartOptionsViewModel(), mKnockWindowMetrics, mTheoreticalKnockSpectrumBands));
        #endregion Accessors

        #region Constructors
        /// <summary>
        /// The appCacheManager parameter is not used in this constructor.
        /// </summary>
        public OverviewViewModel(LECMAuxCANConnectionViewModel aux, AppCacheManagerViewModel appCacheManager)
        {
            mAux = aux;
            mRTCDCRecorder = new RTCDCDataRecorderViewModel();
            mKnockRecorder = new KnockDataRecorderViewModel();
            mCombustionMetrics = new CombustionMetricsViewModel();
            mKnockWindowMetrics = new KnockWindowMetricsViewModel();
            mTheoreticalKnockSpectrumBands = new TheoreticalKnockSpectrumBandsFormulaViewModel();
            mSetCombustionMetricConditionalCommand = new RelayCommand(ExecuteSetCombustionMetricConditional, CanExecuteSetCombustionMetricConditional);

            // The constructor subscribes first and then runs the handler once by hand, so it binds
            // to the data items that exist now rather than waiting for the next change.
            mAux.DataInterfaceChanged += OnAuxDataInterfaceChanged;
            OnAuxDataInterfaceChanged(this, EventArgs.Empty);
        }
        #endregion Constructors

        #region EventHandlers
        /// <summary>
        /// Initializing a data interface (a device was selected) replaces its data items, so the handlers move to the
        /// new ones.
        /// </summary>
        private void OnAuxDataInterfaceChanged(object sender, EventArgs e)
        {
            // The old item is detached before the field is replaced; otherwise a replaced item
            // could still raise records.
            if (mCycleNumber != null)
            {
                mCycleNumber.PropertyChanged -= OnCycleNumberPropertyChanged;
            }
            // The item can be null. In that case nothing is subscribed, and no cycle records
            // arrive until a later interface change supplies one.
            mCycleNumber = mAux.RTCDCDataInterface.Model.CycleNumber;
            if (mCycleNumber != null)
            {
                mCycleNumber.PropertyChanged += OnCycleNumberPropertyChanged;
            }

            if (mKnockWindowEventNumber != null)
            {
                mKnockWindowEventNumber.PropertyChanged -= OnKnockWindowEventNumberPropertyChanged;
            }
            mKnockWindowEventNumber = mAux.KnockDataInterface.Model.KnockWindowEventNumber;
            if (mKnockWindowEventNumber != null)
            {
                mKnockWindowEventNumber.PropertyChanged += OnKnockWindowEventNumberPropertyChanged;
            }
        }

        /// <summary>
        /// A data item announces IsDataValid after its Value on every read from the module (BackgroundViewModel), so a
        /// read cycle number that differs from the last one marks a new cycle; the data it reads were read before it.
        /// Reads made while an interface is being validated (before its vectors are derived) are not records.
        /// </summary>
        private void OnCycleNumberPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only CycleNumber items are subscribed to this handler, so the cast holds.
            UInt32DataItemModel cycleNumber = (UInt32DataItemModel)sender;
            // Only IsDataValid notifications count, and only when the data are valid and the value
            // is new. For example, if the last value is 41, a valid read of 42 makes a record and
            // sets the last value to 42, while the next read of 42 is skipped. Both the RTCDC and
            // encoder interfaces must be Available, since the charts read their vectors.
            if (e.PropertyName != nameof(IDataItem.IsDataValid) || !cycleNumber.IsDataValid || (uint)cycleNumber.Value == mLastCycleNumber ||
                mAux.RTCDCDataInterface.DataInterfaceStatus != DataInterfaceStatus.Available ||
                mAux.EncoderDataInterface.DataInterfaceStatus != DataInterfaceStatus.Available)
            {
                return;
            }
            // The last value is stored before the copy, so a cycle whose copy fails is not retried
            // on the next read of the same number.
            mLastCycleNumber = (uint)cycleNumber.Value;

            // The record's cylinder is taken from the module's current CylinderSelect value.
            RTCDCDataRecord record = new RTCDCDataRecord((int)mAux.RTCDCDataInterface.Model.CylinderSelect.Value);
            // When the copy returns false, the record is dropped: nothing is recorded and no chart
            // changes.
            if (record.CopyDataFromInterface(mAux.Model))
            {
                mRTCDCRecorder.Append(record);
                UpdateRTCDCCharts(record);
            }
        }

        /// <summary>
        /// As for the cycle number: a new knock window event number marks a new knock record.
        /// </summary>
        private void OnKnockWindowEventNumberPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only KnockWindowEventNumber items are subscribed to this handler, so the cast holds.
            UInt32DataItemModel eventNumber = (UInt32DataItemModel)sender;
            // Besides the knock and encoder interfaces, the reference and configuration interfaces
            // must be Available, because the record reads the reference window and
            // UpdateKnockCharts reads the configuration model.
            if (e.PropertyName != nameof(IDataItem.IsDataValid) || !eventNumber.IsDataValid || (uint)eventNumber.Value == mLastKnockWindowEventNumber ||
                mAux.KnockDataInterface.DataInterfaceStatus != DataInterfaceStatus.Available ||
                mAux.EncoderDataInterface.DataInterfaceStatus != DataInterfaceStatus.Available ||
                mAux.KnockReferenceDataInterface.DataInterfaceStatus != DataInterfaceStatus.Available ||
                mAux.KnockConfigurationDataInterface.DataInterfaceStatus != DataInterfaceStatus.Available)
            {
                return;
            }
            // The value is stored before the copy, for the same reason as in the cycle handler.
            mLastKnockWindowEventNumber = (uint)eventNumber.Value;

            // Both window selects are read as raw values, turned into int, and cast to
            // KnockWindowSelect.
            KnockDataRecord record = new KnockDataRecord((KnockWindowSelect)(int)mAux.KnockDataInterface.Model.KnockWindowSelect.Value,
                (KnockWindowSelect)(int)mAux.KnockReferenceDataInterface.Model.KnockReferenceWindowSelect.Value);
            // When the copy returns false, the record is dropped and nothing downstream changes.
            if (record.CopyDataFromInterfaces(mAux.Model))
            {
                mKnockRecorder.Append(record);
                UpdateKnockCharts(record);
            }
        }
        #endregion EventHandlers

        #region Private Methods
        /// <summary>
        /// The metrics view model is always updated; each chart is updated only if it has been
        /// created.
        /// </summary>
        private void UpdateRTCDCCharts(RTCDCDataRecord record)
        {
            LECMAuxRTCDCDataInterfaceModel model = mAux.RTCDCDataInterface.Model;
            float[] crankAngle = mAux.RTCDCDataInterface.FullCycleCrankAngleVector;
            // Burn duration and the two gammas are read from the interface model at this moment,
            // not from the record.
            float burnDuration = (float)model.BurnDuration.Value;
            float compressionGamma = (float)model.CompressionGamma.Value;
            float expansionGamma = (float)model.ExpansionGamma.Value;

            // These updates come before the charts because the pressure trace, PV, thermodynamics
            // and historical charts share this view model.
            mCombustionMetrics.UpdateCylinder((uint)record.Cylinder);
            mCombustionMetrics.UpdateCycleNumber(record.EventNumber);
            mCombustionMetrics.UpdateAverageSpeed(record.AverageSpeed);
            mCombustionMetrics.UpdateSOC(record.SOC);
            mCombustionMetrics.UpdateCA10(record.CA10);
            mCombustionMetrics.UpdateCAx1(record.CAx1);
            mCombustionMetrics.UpdateCA50(record.CA50);
            mCombustionMetrics.UpdateCAx2(record.CAx2);
            mCombustionMetrics.UpdateCA90(record.CA90);
            mCombustionMetrics.UpdateBurnDuration(burnDuration);
            mCombustionMetrics.UpdatePeakPressureCrankAngle(record.PeakPressureCrankAngle);
            mCombustionMetrics.UpdatePeakPressure(record.PeakPressure);
            mCombustionMetrics.UpdateRateOfPressureRise(record.RateOfPressureRise);
            mCombustionMetrics.UpdatePMEP(record.PMEP);
            mCombustionMetrics.UpdateIMEPNet(record.IMEPNet);
            mCombustionMetrics.UpdateIMEPGross(record.IMEPGross);
            mCombustionMetrics.UpdateHRRMax(record.HRRMax);
            mCombustionMetrics.UpdateHRRMaxCrankAngle(record.HRRMaxCrankAngle);
            mCombustionMetrics.UpdateCompressionGamma(compressionGamma);
            mCombustionMetrics.UpdateExpansionGamma(expansionGamma);
            mCombustionMetrics.UpdateKnockIntensity(record.KnockIntensity);
            mCombustionMetrics.UpdateKnockMaxPressure(record.MaxKnockPressure);
            mCombustionMetrics.UpdateKnockMaxRipple(record.MaxKnockRipple);
            mCombustionMetrics.UpdateKnockRippleSum(record.KnockRippleSum);
            mCombustionMetrics.UpdateCombustionIntensity(record.CombustionIntensity);
            mCombustionMetrics.UpdateHRSlopeChange(record.HRSlopeChange);

            // The trace is updated before SOC, whose marker sits on the trace.
            mPressureTraceChart?.Update(crankAngle, record.CylinderPressure);
            mPressureTraceChart?.UpdateMAP(record.MAP);
            mPressureTraceChart?.UpdateSOC(record.SOC);
            // The motored chart uses the interface's own motored crank angle vector, not the full
            // cycle vector.
            mMotoredPressureChart?.Update(mAux.RTCDCDataInterface.MotoredPressureCrankAngleVector, record.MotoredPressure);
            mMotoredPressureChart?.UpdateMotoredPegAngle((float)model.MotoredPegAngle.Value);
            // When no volume vector exists for the record's cylinder, the PV and volume charts
            // keep their previous data.
            if (mAux.RTCDCDataInterface.GetVolumeVectorByCylinder(record.Cylinder, out float[] volume))
            {
                mPVDiagramChart?.Update(volume, record.CylinderPressure);
                // The four pin indices are read from the model as ints and passed in the order
                // compression pin 1, compression pin 2, combustion pin 1, combustion pin 2.
                mPVDiagramChart?.UpdateGamma((int)model.CompressionGammaPin1Index.Value, (int)model.CompressionGammaPin2Index.Value,
                    (int)model.CombustionGammaPin1Index.Value, (int)model.CombustionGammaPin2Index.Value);
                mVolumeChart?.Update(crankAngle, volume);
            }
            // The heat release curves are plotted against the heat release crank angle vector.
            mThermodynamicsChart?.UpdateCrankAngle(mAux.RTCDCDataInterface.HeatReleaseCrankAngleVector);
            mThermodynamicsChart?.UpdateIHR(record.IntegratedHeatRelease);
            mThermodynamicsChart?.UpdateNHR(record.NormalizedHeatRelease);
            mThermodynamicsChart?.UpdateHR(record.RawHeatRelease);
            // The historical chart receives mCombustionMetrics, which already holds this record's
            // values from the updates above.
            mCombustionPressureHistoricalChart?.Update(crankAngle, record.CylinderPressure, mCombustionMetrics);

            // The field is read once into a local, so a single check covers every trend update
            // below.
            CombustionMetricsTrendChartViewModel trend = mCombustionMetricsTrendChart;
            if (trend != null)
            {
                // The record's event number is the x value for every trend series.
                double eventNumber = record.EventNumber;
                trend.UpdateAverageSpeed(eventNumber, record.AverageSpeed);
                trend.UpdateSOC(eventNumber, record.SOC);
                trend.UpdateCA10(eventNumber, record.CA10);
                trend.UpdateCAx1(eventNumber, record.CAx1);
                trend.UpdateCA50(eventNumber, record.CA50);
                trend.UpdateCAx2(eventNumber, record.CAx2);
                trend.UpdateCA90(eventNumber, record.CA90);
                trend.UpdateBurnDuration(eventNumber, burnDuration);
                trend.UpdatePeakPressureCrankAngle(eventNumber, record.PeakPressureCrankAngle);
                trend.UpdatePeakPressure(eventNumber, record.PeakPressure);
                trend.UpdateRateOfPressureRise(eventNumber, record.RateOfPressureRise);
                trend.UpdatePMEP(eventNumber, record.PMEP);
                trend.UpdateIMEPNet(eventNumber, record.IMEPNet);
                trend.UpdateIMEPGross(eventNumber, record.IMEPGross);
                trend.UpdateHRRMax(eventNumber, record.HRRMax);
                trend.UpdateHRRMaxCrankAngle(eventNumber, record.HRRMaxCrankAngle);
                // Cumulative heat release and the misfire and latefire statuses appear only on the
                // trend chart, not in mCombustionMetrics.
                trend.UpdateCumlativeHR(eventNumber, record.CumulativeHR);
                trend.UpdateMisfireStatus(eventNumber, record.MisfireStatus);
                trend.UpdateLatefireStatus(eventNumber, record.LatefireStatus);
                trend.UpdateCompressionGamma(eventNumber, compressionGamma);
                trend.UpdateExpansionGamma(eventNumber, expansionGamma);
                trend.UpdateKnockIntensity(eventNumber, record.KnockIntensity);
                trend.UpdateKnockMaxPressure(eventNumber, record.MaxKnockPressure);
                trend.UpdateKnockMaxRipple(eventNumber, record.MaxKnockRipple);
                trend.UpdateKnockRippleSum(eventNumber, record.KnockRippleSum);
                trend.UpdateCombustionIntensity(eventNumber, record.CombustionIntensity);
            }
        }

        /// <summary>
        /// Updates the knock window metrics every time, then the signal and FFT charts only if they
        /// exist.
        /// </summary>
        private void UpdateKnockCharts(KnockDataRecord record)
        {
            LECMAuxKnockConfigurationDataInterfaceModel configuration = mAux.KnockConfigurationDataInterface.Model;
            // A window between Cylinder01 and Cylinder20 inclusive counts as a cylinder window;
            // any other value counts as not tied to a cylinder.
            bool isCylinderWindow = record.KnockWindow >= KnockWindowSelect.Cylinder01 && record.KnockWindow <= KnockWindowSelect.Cylinder20;

            mKnockWindowMetrics.UpdateEventNumber(record.KnockEventNumber);
            mKnockWindowMetrics.UpdateSensor(record.KnockSensor);
            // For a cylinder window, the cylinder shown is the window's enum value as int; for
            // other windows it is null.
            mKnockWindowMetrics.UpdateCylinder(isCylinderWindow ? (int?)record.KnockWindow : null);
            mKnockWindowMetrics.UpdateNumberOfSamples(record.KnockNumberOfSamples);
            mKnockWindowMetrics.UpdateStartAngle(record.KnockStartAngle);
            mKnockWindowMetrics.UpdateStopAngle(record.KnockStopAngle);
            mKnockWindowMetrics.UpdateSamplingFrequency(record.SamplingFrequency);
            mKnockWindowMetrics.UpdateIntegral(record.KnockFFTIntegral);
            mKnockWindowMetrics.UpdateMean(record.KnockFFTMean);
            mKnockWindowMetrics.UpdatePeak(record.KnockFFTPeak);
            mKnockWindowMetrics.UpdateKnockRatio(record.KnockRatio);
            mKnockWindowMetrics.UpdateKnockSaturation(record.KnockSaturation);

            mKnockSignalChart?.Update(record.KnockSignal);
            mKnockSignalChart?.UpdateReference(record.ReferenceSignal);

            // The field is read once into a local, as with the trend chart.
            KnockFFTVsFrequencyChartViewModel fft = mKnockFFTChart;
            if (fft != null)
            {
                fft.UpdateKnockFFT(record.KnockFFTFrequencies, record.KnockFFT);
                fft.UpdateReferenceFFT(record.ReferenceFFTFrequencies, record.ReferenceFFT);
                // The band count is sent as a byte, and all five bands are passed regardless of
                // that count.
                fft.UpdateNumberKnockSpectrumBands((byte)configuration.KnockSpectrumNumberOfBands.Value);
                fft.UpdateSpectrumBand(1, configuration.KnockSpectrumBand1);
                fft.UpdateSpectrumBand(2, configuration.KnockSpectrumBand2);
                fft.UpdateSpectrumBand(3, configuration.KnockSpectrumBand3);
                fft.UpdateSpectrumBand(4, configuration.KnockSpectrumBand4);
                fft.UpdateSpectrumBand(5, configuration.KnockSpectrumBand5);
            }
        }
        #endregion Private Methods

        #region Command Methods
        /// <summary>
        /// The parameter must be an RTCDCCombustionMetricConditional and the RTCDC interface must
        /// be Available.
        /// </summary>
        private bool CanExecuteSetCombustionMetricConditional(object parameter)
        {
            return (parameter is RTCDCCombustionMetricConditional) && mAux.RTCDCDataInterface.DataInterfaceStatus == DataInterfaceStatus.Available;
        }

        private void ExecuteSetCombustionMetricConditional(object parameter)
        {
            // Writes the enum's underlying value as a single byte; for example, a member whose
            // value is 2 is written as byte 2. The download task is not awaited here.
            mAux.Connection.Download(new[] { mAux.RTCDCDataInterface.Model.CombustionMetricConditonal.Variable },
                new IConvertible[] { (byte)(RTCDCCombustionMetricConditional)parameter });
        }
        #endregion Command Methods
    }
}
