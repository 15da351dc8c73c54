/*
 * Holds the display state of a trend chart that plots one point per combustion event for 27
 * metrics, each in its own SciChart data series held by a CombustionMetricsTrendChartModel.
 * Callers push values through the per-metric Update methods, and all of them go through
 * UpdateDataSeries. A bound view reads the series, 27 visibility flags, two auto-scale switches
 * and ten visible ranges, and learns of changes through PropertyChanged. Capacity copies one
 * number into every series' FifoCapacity, so the model must exist before Capacity is first set.
 * GetSettings and RestoreFromSettings write and read the same keys, and the restore reads the
 * auto-scale flags before any range, so saved ranges apply only to axes that are not auto-scaled.
 */
using System.Linq;
using System.Windows.Input;
using SciChart.Charting;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// View model for the trend chart. It implements INotifyPropertyChanged so a view can bind to
    /// it, and ISupportsUserSettings so its state can be saved and reloaded by key. Every change
    /// notification in the class goes through UpdateProperty.
    /// </summary>
    public sealed class CombustionMetricsTrendChartViewModel : System.ComponentModel.INotifyPropertyChanged, ISupportsUserSettings
    {
        /// <summary>
        /// One flag per series, 27 in all, matching the 27 series exposed further down. All start
        /// false except peak pressure, which the constructor turns on. The check-all and
        /// uncheck-all commands and RestoreFromSettings set these through their properties, so each
        /// change is announced.
        /// </summary>
        private bool mIsSOCVisible;
        private bool mIsCA10Visible;
        private bool mIsCAx1Visible;
        private bool mIsCA50Visible;
        private bool mIsCAx2Visible;
        private bool mIsCA90Visible;
        private bool mIsBurnDurationVisible;
        private bool mIsPeakPressureCrankAngleVisible;
        private bool mIsPeakPressureVisible;
        private bool mIsPeggedPressureVisible;
        private bool mIsRateOfPressureRiseVisible;
        private bool mIsPMEPVisible;
        private bool mIsIMEPNetVisible;
        private bool mIsIMEPGrossVisible;
        private bool mIsHRRMaxVisible;
        private bool mIsHRRMaxCrankAngleVisible;
        private bool mIsCumulativeHRVisible;
        private bool mIsCompressionGammaVisible;
        private bool mIsExpansionGammaVisible;
        private bool mIsKnockIntensityVisible;
        private bool mIsKnockMaxPressureVisible;
        private bool mIsKnockMaxRippleVisible;
        private bool mIsKnockRippleSumVisible;
        private bool mIsCombustionIntensityVisible;
        private bool mIsAverageSpeedVisible;
        private bool mIsMisfireStatusVisible;
        private bool mIsLatefireStatusVisible;

        /// <summary>
        /// Backing fields for AutoScaleY and AutoScaleX. The constructor sets both to true
        /// directly, without raising any notification.
        /// </summary>
        private bool mAutoScaleY;
        private bool mAutoScaleX;

        /// <summary>
        /// Source of every data series. The series properties below read straight through to it. It
        /// is created first in the constructor because the Capacity setter dereferences its series.
        /// </summary>
        private CombustionMetricsTrendChartModel mModel;
        /// <summary>
        /// Supplied by the constructor and only exposed again through ChartOptions. Nothing else in
        /// this class reads it.
        /// </summary>
        private GenericChartOptionsViewModel mChartOptions;
        /// <summary>
        /// Last value given to Capacity, stored as is even when zero or negative. Its sign decides
        /// whether the series get a FIFO limit or none.
        /// </summary>
        private int mCapacity;

        /// <summary>
        /// Visible ranges for the X axis and nine Y axis groups. Their setters swap in a new
        /// instance. RestoreFromSettings instead edits the existing instance in place with
        /// SetMinMax and then raises the change notification itself.
        /// </summary>
        private DoubleRange mXVisibleRange;
        private DoubleRange mCrankAngleYVisibleRange;
        private DoubleRange mCrankAngleDurationYVisibleRange;
        private DoubleRange mROPRYVisibleRange;
        private DoubleRange mHRRMaxYVisibleRange;
        private DoubleRange mGammaYVisibleRange;
        private DoubleRange mPercentYVisibleRange;
        private DoubleRange mSpeedYVisibleRange;
        private DoubleRange mStatusYVisibleRange;
        private DoubleRange mDefaultYVisibleRange;

        /// <summary>
        /// Built once in the constructor as RelayCommand instances. Each can-execute predicate
        /// always returns true.
        /// </summary>
        private ICommand mCheckAllVisiblitiesCommand;
        private ICommand mUncheckAllVisibilitiesCommand;
        private ICommand mClearAllCommand;

        /// <summary>
        /// Chart options handed in at construction, exposed read-only.
        /// </summary>
        public GenericChartOptionsViewModel ChartOptions => mChartOptions;

        /// <summary>
        /// Changing Y auto-scale also announces YAxesAutoRange, because that property is derived
        /// from the same field. Without the second notification, bindings to YAxesAutoRange would
        /// keep the old mode.
        /// </summary>
        public bool AutoScaleY
        {
            get => mAutoScaleY;
            set { mAutoScaleY = value; UpdateProperty(nameof(AutoScaleY)); UpdateProperty(nameof(YAxesAutoRange)); }
        }

        /// <summary>
        /// Maps the switch to SciChart's AutoRange: true gives Always and false gives Never. No
        /// other AutoRange value is produced here.
        /// </summary>
        public AutoRange YAxesAutoRange => mAutoScaleY ? AutoRange.Always : AutoRange.Never;

        /// <summary>
        /// Same pattern as AutoScaleY, paired with XAxisAutoRange.
        /// </summary>
        public bool AutoScaleX
        {
            get => mAutoScaleX;
            set { mAutoScaleX = value; UpdateProperty(nameof(AutoScaleX)); UpdateProperty(nameof(XAxisAutoRange)); }
        }

        /// <summary>
        /// Derived from mAutoScaleX, and refreshed by the AutoScaleX setter's second notification.
        /// </summary>
        public AutoRange XAxisAutoRange => mAutoScaleX ? AutoRange.Always : AutoRange.Never;

        /// <summary>
        /// Each visible-range setter replaces the reference and raises its own name. The value is
        /// not checked, and the notification fires even when the same instance is assigned again.
        /// </summary>
        public DoubleRange XVisibleRange
        {
            get => mXVisibleRange;
            set { mXVisibleRange = value; UpdateProperty(nameof(XVisibleRange)); }
        }

        public DoubleRange CrankAngleYVisibleRange
        {
            get => mCrankAngleYVisibleRange;
            set { mCrankAngleYVisibleRange = value; UpdateProperty(nameof(CrankAngleYVisibleRange)); }
        }

        public DoubleRange CrankAngleDurationYVisibleRange
        {
            get => mCrankAngleDurationYVisibleRange;
            set { mCrankAngleDurationYVisibleRange = value; UpdateProperty(nameof(CrankAngleDurationYVisibleRange)); }
        }

        public DoubleRange ROPRYVisibleRange
        {
            get => mROPRYVisibleRange;
            set { mROPRYVisibleRange = value; UpdateProperty(nameof(ROPRYVisibleRange)); }
        }

        public DoubleRange HRRMaxYVisibleRange
        {
            get => mHRRMaxYVisibleRange;
            set { mHRRMaxYVisibleRange = value; UpdateProperty(nameof(HRRMaxYVisibleRange)); }
        }

        public DoubleRange GammaYVisibleRange
        {
            get => mGammaYVisibleRange;
            set { mGammaYVisibleRange = value; UpdateProperty(nameof(GammaYVisibleRange)); }
        }

        public DoubleRange PercentYVisibleRange
        {
            get => mPercentYVisibleRange;
            set { mPercentYVisibleRange = value; UpdateProperty(nameof(PercentYVisibleRange)); }
        }

        public DoubleRange SpeedYVisibleRange
        {
            get => mSpeedYVisibleRange;
            set { mSpeedYVisibleRange = value; UpdateProperty(nameof(SpeedYVisibleRange)); }
        }

        public DoubleRange StatusYVisibleRange
        {
            get => mStatusYVisibleRange;
            set { mStatusYVisibleRange = value; UpdateProperty(nameof(StatusYVisibleRange)); }
        }

        public DoubleRange DefaultYVisibleRange
        {
            get => mDefaultYVisibleRange;
            set { mDefaultYVisibleRange = value; UpdateProperty(nameof(DefaultYVisibleRange)); }
        }

        /// <summary>
        /// Applies one point limit to every series at once. Example: Capacity = 100 sets
        /// FifoCapacity 100 on all 27 series, so once a series holds 100 points, each new append
        /// pushes out its oldest point. Capacity = 0 or −5 sets FifoCapacity to null, which
        /// SciChart treats as no limit. The getter returns the raw stored value, so −5 reads back
        /// as −5.
        /// </summary>
        public int Capacity
        {
            get => mCapacity;
            set
            {
                mCapacity = value;
                // Zero and negative values both mean unlimited. Only a positive value becomes a
                // real FIFO size.
                if (value <= 0)
                {
                    SOC.FifoCapacity = null;
                    CA10.FifoCapacity = null;
                    CAx1.FifoCapacity = null;
                    CA50.FifoCapacity = null;
                    CAx2.FifoCapacity = null;
                    CA90.FifoCapacity = null;
                    BurnDuration.FifoCapacity = null;
                    PeakPressureCrankAngle.FifoCapacity = null;
                    PeakPressure.FifoCapacity = null;
                    PeggedPressure.FifoCapacity = null;
                    RateOfPressureRise.FifoCapacity = null;
                    PMEP.FifoCapacity = null;
                    IMEPNet.FifoCapacity = null;
                    IMEPGross.FifoCapacity = null;
                    HRRMax.FifoCapacity = null;
                    HRRMaxCrankAngle.FifoCapacity = null;
                    CumulativeHR.FifoCapacity = null;
                    MisfireStatus.FifoCapacity = null;
                    LatefireStatus.FifoCapacity = null;
                    CompressionGamma.FifoCapacity = null;
                    ExpansionGamma.FifoCapacity = null;
                    KnockIntensity.FifoCapacity = null;
                    KnockMaxPressure.FifoCapacity = null;
                    KnockMaxRipple.FifoCapacity = null;
                    KnockRippleSum.FifoCapacity = null;
                    CombustionIntensity.FifoCapacity = null;
                    AverageSpeed.FifoCapacity = null;
                }
                else
                {
                    // Same 27 series as the branch above. Any series added to the model needs a
                    // line in both branches, or it keeps whatever capacity it had.
                    SOC.FifoCapacity = mCapacity;
                    CA10.FifoCapacity = mCapacity;
                    CAx1.FifoCapacity = mCapacity;
                    CA50.FifoCapacity = mCapacity;
                    CAx2.FifoCapacity = mCapacity;
                    CA90.FifoCapacity = mCapacity;
                    BurnDuration.FifoCapacity = mCapacity;
                    PeakPressureCrankAngle.FifoCapacity = mCapacity;
                    PeakPressure.FifoCapacity = mCapacity;
                    PeggedPressure.FifoCapacity = mCapacity;
                    RateOfPressureRise.FifoCapacity = mCapacity;
                    PMEP.FifoCapacity = mCapacity;
                    IMEPNet.FifoCapacity = mCapacity;
                    IMEPGross.FifoCapacity = mCapacity;
                    HRRMax.FifoCapacity = mCapacity;
                    HRRMaxCrankAngle.FifoCapacity = mCapacity;
                    CumulativeHR.FifoCapacity = mCapacity;
                    MisfireStatus.FifoCapacity = mCapacity;
                    LatefireStatus.FifoCapacity = mCapacity;
                    CompressionGamma.FifoCapacity = mCapacity;
                    ExpansionGamma.FifoCapacity = mCapacity;
                    KnockIntensity.FifoCapacity = mCapacity;
                    KnockMaxPressure.FifoCapacity = mCapacity;
                    KnockMaxRipple.FifoCapacity = mCapacity;
                    KnockRippleSum.FifoCapacity = mCapacity;
                    CombustionIntensity.FifoCapacity = mCapacity;
                    AverageSpeed.FifoCapacity = mCapacity;
                }
                // Raised after all series have been updated, so a listener reacting to Capacity
                // sees every series already carrying the new limit.
                UpdateProperty(nameof(Capacity));
            }
        }

        /// <summary>
        /// Plain notifying flag for binding. Each Is...Visible property below follows this pattern:
        /// store the value, then raise PropertyChanged with its own name, with no equality check
        /// first.
        /// </summary>
        public bool IsSOCVisible
        {
            get => mIsSOCVisible;
            set { mIsSOCVisible = value; UpdateProperty(nameof(IsSOCVisible)); }
        }
        public bool IsCA10Visible
        {
            get => mIsCA10Visible;
            set { mIsCA10Visible = value; UpdateProperty(nameof(IsCA10Visible)); }
        }
        public bool IsCAx1Visible
        {
            get => mIsCAx1Visible;
            set { mIsCAx1Visible = value; UpdateProperty(nameof(IsCAx1Visible)); }
        }
        public bool IsCA50Visible
        {
            get => mIsCA50Visible;
            set { mIsCA50Visible = value; UpdateProperty(nameof(IsCA50Visible)); }
        }
        public bool IsCAx2Visible
        {
            get => mIsCAx2Visible;
            set { mIsCAx2Visible = value; UpdateProperty(nameof(IsCAx2Visible)); }
        }
        public bool IsCA90Visible
        {
            get => mIsCA90Visible;
            set { mIsCA90Visible = value; UpdateProperty(nameof(IsCA90Visible)); }
        }
        public bool IsBurnDurationVisible
        {
            get => mIsBurnDurationVisible;
            set { mIsBurnDurationVisible = value; UpdateProperty(nameof(IsBurnDurationVisible)); }
        }
        public bool IsPeakPressureCrankAngleVisible
        {
            get => mIsPeakPressureCrankAngleVisible;
            set { mIsPeakPressureCrankAngleVisible = value; UpdateProperty(nameof(IsPeakPressureCrankAngleVisible)); }
        }
        public bool IsPeakPressureVisible
        {
            get => mIsPeakPressureVisible;
            set { mIsPeakPressureVisible = value; UpdateProperty(nameof(IsPeakPressureVisible)); }
        }
        public bool IsPeggedPressureVisible
        {
            get => mIsPeggedPressureVisible;
            set { mIsPeggedPressureVisible = value; UpdateProperty(nameof(IsPeggedPressureVisible)); }
        }
        public bool IsRateOfPressureRiseVisible
        {
            get => mIsRateOfPressureRiseVisible;
            set { mIsRateOfPressureRiseVisible = value; UpdateProperty(nameof(IsRateOfPressureRiseVisible)); }
        }
        public bool IsPMEPVisible
        {
            get => mIsPMEPVisible;
            set { mIsPMEPVisible = value; UpdateProperty(nameof(IsPMEPVisible)); }
        }
        public bool IsIMEPNetVisible
        {
            get => mIsIMEPNetVisible;
            set { mIsIMEPNetVisible = value; UpdateProperty(nameof(IsIMEPNetVisible)); }
        }
        public bool IsIMEPGrossVisible
        {
            get => mIsIMEPGrossVisible;
            set { mIsIMEPGrossVisible = value; UpdateProperty(nameof(IsIMEPGrossVisible)); }
        }
        public bool IsHRRMaxVisible
        {
            get => mIsHRRMaxVisible;
            set { mIsHRRMaxVisible = value; UpdateProperty(nameof(IsHRRMaxVisible)); }
        }
        public bool IsHRRMaxCrankAngleVisible
        {
            get => mIsHRRMaxCrankAngleVisible;
            set { mIsHRRMaxCrankAngleVisible = value; UpdateProperty(nameof(IsHRRMaxCrankAngleVisible)); }
        }
        public bool IsCumulativeHRVisible
        {
            get => mIsCumulativeHRVisible;
            set { mIsCumulativeHRVisible = value; UpdateProperty(nameof(IsCumulativeHRVisible)); }
        }
        public bool IsMisfireStatusVisible
        {
            get => mIsMisfireStatusVisible;
            set { mIsMisfireStatusVisible = value; UpdateProperty(nameof(IsMisfireStatusVisible)); }
        }
        public bool IsLatefireStatusVisible
        {
            get => mIsLatefireStatusVisible;
            set { mIsLatefireStatusVisible = value; UpdateProperty(nameof(IsLatefireStatusVisible)); }
        }
        public bool IsCompressionGammaVisible
        {
            get => mIsCompressionGammaVisible;
            set { mIsCompressionGammaVisible = value; UpdateProperty(nameof(IsCompressionGammaVisible)); }
        }
        public bool IsExpansionGammaVisible
        {
            get => mIsExpansionGammaVisible;
            set { mIsExpansionGammaVisible = value; UpdateProperty(nameof(IsExpansionGammaVisible)); }
        }
        public bool IsKnockIntensityVisible
        {
            get => mIsKnockIntensityVisible;
            set { mIsKnockIntensityVisible = value; UpdateProperty(nameof(IsKnockIntensityVisible)); }
        }
        public bool IsKnockMaxPressureVisible
        {
            get => mIsKnockMaxPressureVisible;
            set { mIsKnockMaxPressureVisible = value; UpdateProperty(nameof(IsKnockMaxPressureVisible)); }
        }
        public bool IsKnockMaxRippleVisible
        {
            get => mIsKnockMaxRippleVisible;
            set { mIsKnockMaxRippleVisible = value; UpdateProperty(nameof(IsKnockMaxRippleVisible)); }
        }
        public bool IsKnockRippleSumVisible
        {
            get => mIsKnockRippleSumVisible;
            set { mIsKnockRippleSumVisible = value; UpdateProperty(nameof(IsKnockRippleSumVisible)); }
        }
        public bool IsCombustionIntensityVisible
        {
            get => mIsCombustionIntensityVisible;
            set { mIsCombustionIntensityVisible = value; UpdateProperty(nameof(IsCombustionIntensityVisible)); }
        }
        public bool IsAverageSpeedVisible
        {
            get => mIsAverageSpeedVisible;
            set { mIsAverageSpeedVisible = value; UpdateProperty(nameof(IsAverageSpeedVisible)); }
        }

        /// <summary>
        /// Read-only pass-throughs to the model's series, with the event number as the X value and
        /// the metric as the Y value. They have no setters and raise no notifications, so a chart
        /// sees new points through the series objects themselves.
        /// </summary>
        public IDataSeries<double, double> SOC => mModel.SOC;
        public IDataSeries<double, double> CA10 => mModel.CA10;
        public IDataSeries<double, double> CAx1 => mModel.CAx1;
        public IDataSeries<double, double> CA50 => mModel.CA50;
        public IDataSeries<double, double> CAx2 => mModel.CAx2;
        public IDataSeries<double, double> CA90 => mModel.CA90;
        public IDataSeries<double, double> BurnDuration => mModel.BurnDuration;
        public IDataSeries<double, double> PeakPressureCrankAngle => mModel.PeakPressureCrankAngle;
        public IDataSeries<double, double> PeakPressure => mModel.PeakPressure;
        public IDataSeries<double, double> PeggedPressure => mModel.PeggedPressure;
        public IDataSeries<double, double> RateOfPressureRise => mModel.RateOfPressureRise;
        public IDataSeries<double, double> PMEP => mModel.PMEP;
        public IDataSeries<double, double> IMEPNet => mModel.IMEPNet;
        public IDataSeries<double, double> IMEPGross => mModel.IMEPGross;
        public IDataSeries<double, double> HRRMax => mModel.HRRMax;
        public IDataSeries<double, double> HRRMaxCrankAngle => mModel.HRRMaxCrankAngle;
        public IDataSeries<double, double> CumulativeHR => mModel.CumulativeHR;
        public IDataSeries<double, double> MisfireStatus => mModel.MisfireStatus;
        public IDataSeries<double, double> LatefireStatus => mModel.LatefireStatus;
        public IDataSeries<double, double> CompressionGamma => mModel.CompressionGamma;
        public IDataSeries<double, double> ExpansionGamma => mModel.ExpansionGamma;
        public IDataSeries<double, double> KnockIntensity => mModel.KnockIntensity;
        public IDataSeries<double, double> KnockMaxPressure => mModel.KnockMaxPressure;
        public IDataSeries<double, double> KnockMaxRipple => mModel.KnockMaxRipple;
        public IDataSeries<double, double> KnockRippleSum => mModel.KnockRippleSum;
        public IDataSeries<double, double> CombustionIntensity => mModel.CombustionIntensity;
        public IDataSeries<double, double> AverageSpeed => mModel.AverageSpeed;

        /// <summary>
        /// Exposes the three commands created in the constructor.
        /// </summary>
        public ICommand CheckAllVisibilitiesCommand => mCheckAllVisiblitiesCommand;
        public ICommand UncheckAllVisibilitiesCommand => mUncheckAllVisibilitiesCommand;
        public ICommand ClearAllCommand => mClearAllCommand;

        /// <summary>
        /// Order matters here. The model is created before Capacity is set, because the Capacity
        /// setter reaches every series through it; swapping the two lines would throw a
        /// NullReferenceException. The PropertyChanged raised during construction reaches no one,
        /// because nothing can subscribe before the constructor returns.
        /// </summary>
        public CombustionMetricsTrendChartViewModel(GenericChartOptionsViewModel chartOptions)
        {
            mModel = new CombustionMetricsTrendChartModel();
            // Starting FIFO limit of 100 points per series, applied through the property so every
            // series receives it.
            Capacity = 100;
            mChartOptions = chartOptions;
            mCheckAllVisiblitiesCommand = new RelayCommand(ExecuteCheckAllVisibilitiesCommand, CanExecuteCheckAllVisibilitiesCommand);
            mUncheckAllVisibilitiesCommand = new RelayCommand(ExecuteUncheckAllVisibilitiesCommand, CanExecuteUncheckAllVisibilitiesCommand);
            mClearAllCommand = new RelayCommand(ExecuteClearAllCommand, CanExecuteClearAllCommand);
            // Set through the fields, so no PropertyChanged fires. A view that binds later still
            // reads true from the getters.
            mAutoScaleY = true;
            mAutoScaleX = true;
            // Fresh default ranges, so GetSettings can read Min and Max and RestoreFromSettings
            // can call SetMinMax without meeting a null range.
            mXVisibleRange = new DoubleRange();
            mCrankAngleYVisibleRange = new DoubleRange();
            mCrankAngleDurationYVisibleRange = new DoubleRange();
            mROPRYVisibleRange = new DoubleRange();
            mHRRMaxYVisibleRange = new DoubleRange();
            mGammaYVisibleRange = new DoubleRange();
            mPercentYVisibleRange = new DoubleRange();
            mSpeedYVisibleRange = new DoubleRange();
            mStatusYVisibleRange = new DoubleRange();
            mDefaultYVisibleRange = new DoubleRange();

            // Only peak pressure is visible on a new chart. The other 26 flags keep their default
            // of false.
            IsPeakPressureVisible = true;
        }

        /// <summary>
        /// Each Update method is a one-line route to UpdateDataSeries with its own series, passing
        /// the event number as X and the metric as Y. The series are independent, so a repeated
        /// event number clears only the series that received it.
        /// </summary>
        public void UpdateSOC(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, SOC);
        public void UpdateCA10(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, CA10);
        public void UpdateCAx1(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, CAx1);
        public void UpdateCA50(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, CA50);
        public void UpdateCAx2(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, CAx2);
        public void UpdateCA90(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, CA90);
        public void UpdateBurnDuration(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, BurnDuration);
        public void UpdatePeakPressureCrankAngle(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, PeakPressureCrankAngle);
        public void UpdatePeakPressure(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, PeakPressure);
        public void UpdatePeggedPressure(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, PeggedPressure);
        public void UpdateRateOfPressureRise(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, RateOfPressureRise);
        public void UpdatePMEP(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, PMEP);
        public void UpdateIMEPNet(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, IMEPNet);
        public void UpdateIMEPGross(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, IMEPGross);
        public void UpdateHRRMax(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, HRRMax);
        public void UpdateHRRMaxCrankAngle(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, HRRMaxCrankAngle);
        public void UpdateCumlativeHR(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, CumulativeHR);
        public void UpdateMisfireStatus(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, MisfireStatus);
        public void UpdateLatefireStatus(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, LatefireStatus);
        public void UpdateCompressionGamma(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, CompressionGamma);
        public void UpdateExpansionGamma(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, ExpansionGamma);
        public void UpdateKnockIntensity(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, KnockIntensity);
        public void UpdateKnockMaxPressure(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, KnockMaxPressure);
        public void UpdateKnockMaxRipple(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, KnockMaxRipple);
        public void UpdateKnockRippleSum(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, KnockRippleSum);
        public void UpdateCombustionIntensity(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, CombustionIntensity);
        public void UpdateAverageSpeed(double eventNumber, double value) => UpdateDataSeries(eventNumber, value, AverageSpeed);

        /// <summary>
        /// Shared by all 27 Update methods. When a positive Capacity is in place, Append also drops
        /// the oldest point once the series is full. A long run of rising event numbers therefore
        /// never clears the series, but its length stays at Capacity.
        /// </summary>
        private void UpdateDataSeries(double eventNumber, double value, IDataSeries<double, double> dataSeries)
        {
            // X values in a series have to keep rising. When the incoming event number is equal to
            // or below the last one stored, for example a repeated or restarted event number, the
            // series is cleared before the append. Example: the last X is 57 and event 12
            // arrives, so the clear runs and then 12 is appended. A second 57 after 57 triggers it
            // too. The Count check keeps Last() from running on an empty series, where it would
            // throw.
            if (dataSeries.Count > 0 && dataSeries.XValues.Last() >= eventNumber) dataSeries.Clear();
            // After a clear, this point becomes the only one in the series.
            dataSeries.Append(eventNumber, value);
        }

        /// <summary>
        /// Always executable, so a control bound to this command is never disabled.
        /// </summary>
        private bool CanExecuteCheckAllVisibilitiesCommand(object parameter) => true;
        /// <summary>
        /// Sets all 27 flags through their properties. That raises 27 PropertyChanged events, one
        /// per flag, including for flags that were already true.
        /// </summary>
        private void ExecuteCheckAllVisibilitiesCommand(object parameter)
        {
            IsSOCVisible = true;
            IsCA10Visible = true;
            IsCAx1Visible = true;
            IsCA50Visible = true;
            IsCAx2Visible = true;
            IsCA90Visible = true;
            IsBurnDurationVisible = true;
            IsPeakPressureVisible = true;
            IsPeggedPressureVisible = true;
            IsPeakPressureCrankAngleVisible = true;
            IsRateOfPressureRiseVisible = true;
            IsPMEPVisible = true;
            IsIMEPNetVisible = true;
            IsIMEPGrossVisible = true;
            IsHRRMaxVisible = true;
            IsHRRMaxCrankAngleVisible = true;
            IsCumulativeHRVisible = true;
            IsMisfireStatusVisible = true;
            IsLatefireStatusVisible = true;
            IsCompressionGammaVisible = true;
            IsExpansionGammaVisible = true;
            IsKnockIntensityVisible = true;
            IsKnockMaxPressureVisible = true;
            IsKnockMaxRippleVisible = true;
            IsKnockRippleSumVisible = true;
            IsCombustionIntensityVisible = true;
            IsAverageSpeedVisible = true;
        }

        /// <summary>
        /// Always executable, like the check-all command.
        /// </summary>
        private bool CanExecuteUncheckAllVisibilitiesCommand(object parameter) => true;
        /// <summary>
        /// Mirror of the check-all command, listed in a different order. All 27 flags become false,
        /// including peak pressure, which the constructor turned on.
        /// </summary>
        private void ExecuteUncheckAllVisibilitiesCommand(object parameter)
        {
            IsSOCVisible = false;
            IsCA10Visible = false;
            IsCAx1Visible = false;
            IsCA50Visible = false;
            IsCAx2Visible = false;
            IsCA90Visible = false;
            IsBurnDurationVisible = false;
            IsPeakPressureVisible = false;
            IsPeggedPressureVisible = false;
            IsPeakPressureCrankAngleVisible = false;
            IsRateOfPressureRiseVisible = false;
            IsPMEPVisible = false;
            IsIMEPNetVisible = false;
            IsIMEPGrossVisible = false;
            IsHRRMaxVisible = false;
            IsCumulativeHRVisible = false;
            IsMisfireStatusVisible = false;
            IsLatefireStatusVisible = false;
            IsCompressionGammaVisible = false;
            IsExpansionGammaVisible = false;
            IsHRRMaxCrankAngleVisible = false;
            IsKnockIntensityVisible = false;
            IsKnockMaxPressureVisible = false;
            IsKnockMaxRippleVisible = false;
            IsKnockRippleSumVisible = false;
            IsCombustionIntensityVisible = false;
            IsAverageSpeedVisible = false;
        }

        /// <summary>
        /// Always executable, so the series can be cleared even when they are already empty.
        /// </summary>
        private bool CanExecuteClearAllCommand(object parameter) => true;
        /// <summary>
        /// Clearing is left to the model. This class's visibility flags, ranges, auto-scale
        /// switches and Capacity are not changed, and no PropertyChanged is raised here.
        /// </summary>
        private void ExecuteClearAllCommand(object parameter) => mModel.ClearAll();

        /// <summary>
        /// Writes a flat set of keys under the given name: the two auto-scale flags, the min and
        /// max of each of the ten ranges, Capacity, and the 27 visibility flags. Ranges are saved
        /// even while auto-scale is on, although RestoreFromSettings only applies them when it is
        /// off. The key strings must match those read in RestoreFromSettings exactly, or the value
        /// silently stops restoring.
        /// </summary>
        public UserSettings GetSettings(string name)
        {
            UserSettings settings = new UserSettings { Name = name };
            settings.Write("AutoScaleY", AutoScaleY);
            settings.Write("AutoScaleX", AutoScaleX);
            // X range bounds are stored as two separate doubles and read back as a pair.
            settings.Write("XAxisMin", XVisibleRange.Min);
            settings.Write("XAxisMax", XVisibleRange.Max);
            settings.Write("CrankAngleYAxisMin", CrankAngleYVisibleRange.Min);
            settings.Write("CrankAngleYAxisMax", CrankAngleYVisibleRange.Max);
            settings.Write("CrankAngleDurationYAxisMin", CrankAngleDurationYVisibleRange.Min);
            settings.Write("CrankAngleDurationYAxisMax", CrankAngleDurationYVisibleRange.Max);
            settings.Write("ROPRYAxisMin", ROPRYVisibleRange.Min);
            settings.Write("ROPRYAxisMax", ROPRYVisibleRange.Max);
            settings.Write("HRRMaxYAxisMin", HRRMaxYVisibleRange.Min);
            settings.Write("HRRMaxYAxisMax", HRRMaxYVisibleRange.Max);
            settings.Write("GammaYAxisMin", GammaYVisibleRange.Min);
            settings.Write("GammaYAxisMax", GammaYVisibleRange.Max);
            settings.Write("PercentYAxisMin", PercentYVisibleRange.Min);
            settings.Write("PercentYAxisMax", PercentYVisibleRange.Max);
            settings.Write("SpeedYAxisMin", SpeedYVisibleRange.Min);
            settings.Write("SpeedYAxisMax", SpeedYVisibleRange.Max);
            settings.Write("StatusYAxisMin", StatusYVisibleRange.Min);
            settings.Write("StatusYAxisMax", StatusYVisibleRange.Max);
            settings.Write("DefaultYAxisMin", DefaultYVisibleRange.Min);
            settings.Write("DefaultYAxisMax", DefaultYVisibleRange.Max);
            // A zero or negative capacity is saved as it is and, once restored, again leaves the
            // series unlimited.
            settings.Write("Capacity", Capacity);

            settings.Write("IsSOCVisible", IsSOCVisible);
            settings.Write("IsCA10Visible", IsCA10Visible);
            settings.Write("IsCAx1Visible", IsCAx1Visible);
            settings.Write("IsCA50Visible", IsCA50Visible);
            settings.Write("IsCAx2Visible", IsCAx2Visible);
            settings.Write("IsCA90Visible", IsCA90Visible);
            settings.Write("IsPeakPressureCrankAngleVisible", IsPeakPressureCrankAngleVisible);
            settings.Write("IsBurnDurationVisible", IsBurnDurationVisible);
            settings.Write("IsPeakPressureVisible", IsPeakPressureVisible);
            settings.Write("IsPeggedPressureVisible", IsPeggedPressureVisible);
            settings.Write("IsRateOfPressureRiseVisible", IsRateOfPressureRiseVisible);
            settings.Write("IsPMEPVisible", IsPMEPVisible);
            settings.Write("IsIMEPNetVisible", IsIMEPNetVisible);
            settings.Write("IsIMEPGrossVisible", IsIMEPGrossVisible);
            settings.Write("IsHRRMaxVisible", IsHRRMaxVisible);
            settings.Write("IsHRRMaxCrankAngleVisible", IsHRRMaxCrankAngleVisible);
            settings.Write("IsCumulativeHRVisible", IsCumulativeHRVisible);
            settings.Write("IsMisfireStatusVisible", IsMisfireStatusVisible);
            settings.Write("IsLatefireStatusVisible", IsLatefireStatusVisible);
            settings.Write("IsCompressionGammaVisible", IsCompressionGammaVisible);
            settings.Write("IsExpansionGammaVisible", IsExpansionGammaVisible);
            settings.Write("IsKnockIntensityVisible", IsKnockIntensityVisible);
            settings.Write("IsKnockMaxPressureVisible", IsKnockMaxPressureVisible);
            settings.Write("IsKnockMaxRippleVisible", IsKnockMaxRippleVisible);
            settings.Write("IsKnockRippleSumVisible", IsKnockRippleSumVisible);
            settings.Write("IsCombustionIntensityVisible", IsCombustionIntensityVisible);
            settings.Write("IsAverageSpeedVisible", IsAverageSpeedVisible);

            return settings;
        }

        /// <summary>
        /// Each value is applied only if its key exists, so a settings object without some keys
        /// leaves those members at their current values. Auto-scale is restored first, then ranges,
        /// then Capacity, then visibility.
        /// </summary>
        public void RestoreFromSettings(UserSettings settings)
        {
            // These two lines must run before the range blocks, which test the just-restored
            // AutoScaleX and AutoScaleY. If a key is absent, the current value decides instead; on
            // a fresh instance that value is true, and the matching ranges are skipped.
            if (settings.Exists("AutoScaleY")) AutoScaleY = settings.ReadBoolean("AutoScaleY");
            if (settings.Exists("AutoScaleX")) AutoScaleX = settings.ReadBoolean("AutoScaleX");
            // Both ends must exist and X auto-scale must be off. SetMinMax edits the current
            // DoubleRange instance, so the setter never runs and PropertyChanged is raised by hand
            // on the next line. Without that call, a binding would keep showing the old range.
            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !AutoScaleX)
            {
                XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty(nameof(XVisibleRange));
            }
            // All nine Y ranges below depend on the single AutoScaleY switch. When it is on, every
            // one of them is skipped; when it is off, each is restored only if both of its keys
            // exist.
            if (settings.Exists("CrankAngleYAxisMin") && settings.Exists("CrankAngleYAxisMax") && !AutoScaleY)
            {
                CrankAngleYVisibleRange.SetMinMax(settings.ReadDouble("CrankAngleYAxisMin"), settings.ReadDouble("CrankAngleYAxisMax"));
                UpdateProperty(nameof(CrankAngleYVisibleRange));
            }
            if (settings.Exists("CrankAngleDurationYAxisMin") && settings.Exists("CrankAngleDurationYAxisMax") && !AutoScaleY)
            {
                CrankAngleDurationYVisibleRange.SetMinMax(settings.ReadDouble("CrankAngleDurationYAxisMin"), settings.ReadDouble("CrankAngleDurationYAxisMax"));
                UpdateProperty(nameof(CrankAngleDurationYVisibleRange));
            }
            if (settings.Exists("ROPRYAxisMin") && settings.Exists("ROPRYAxisMax") && !AutoScaleY)
            {
                ROPRYVisibleRange.SetMinMax(settings.ReadDouble("ROPRYAxisMin"), settings.ReadDouble("ROPRYAxisMax"));
                UpdateProperty(nameof(ROPRYVisibleRange));
            }
            if (settings.Exists("HRRMaxYAxisMin") && settings.Exists("HRRMaxYAxisMax") && !AutoScaleY)
            {
                HRRMaxYVisibleRange.SetMinMax(settings.ReadDouble("HRRMaxYAxisMin"), settings.ReadDouble("HRRMaxYAxisMax"));
                UpdateProperty(nameof(HRRMaxYVisibleRange));
            }
            if (settings.Exists("GammaYAxisMin") && settings.Exists("GammaYAxisMax") && !AutoScaleY)
            {
                GammaYVisibleRange.SetMinMax(settings.ReadDouble("GammaYAxisMin"), settings.ReadDouble("GammaYAxisMax"));
                UpdateProperty(nameof(GammaYVisibleRange));
            }
            if (settings.Exists("PercentYAxisMin") && settings.Exists("PercentYAxisMax") && !AutoScaleY)
            {
                PercentYVisibleRange.SetMinMax(settings.ReadDouble("PercentYAxisMin"), settings.ReadDouble("PercentYAxisMax"));
                UpdateProperty(nameof(PercentYVisibleRange));
            }
            if (settings.Exists("SpeedYAxisMin") && settings.Exists("SpeedYAxisMax") && !AutoScaleY)
            {
                SpeedYVisibleRange.SetMinMax(settings.ReadDouble("SpeedYAxisMin"), settings.ReadDouble("SpeedYAxisMax"));
                UpdateProperty(nameof(SpeedYVisibleRange));
            }
            if (settings.Exists("StatusYAxisMin") && settings.Exists("StatusYAxisMax") && !AutoScaleY)
            {
                StatusYVisibleRange.SetMinMax(settings.ReadDouble("StatusYAxisMin"), settings.ReadDouble("StatusYAxisMax"));
                UpdateProperty(nameof(StatusYVisibleRange));
            }
            if (settings.Exists("DefaultYAxisMin") && settings.Exists("DefaultYAxisMax") && !AutoScaleY)
            {
                DefaultYVisibleRange.SetMinMax(settings.ReadDouble("DefaultYAxisMin"), settings.ReadDouble("DefaultYAxisMax"));
                UpdateProperty(nameof(DefaultYVisibleRange));
            }
            // Goes through the property, so the FIFO limit is applied again to every series, not
            // just stored. Example: a saved 0 removes the limit from all 27 series.
            if (settings.Exists("Capacity")) Capacity = settings.ReadInt("Capacity");

            // Each flag goes through its property and raises its own PropertyChanged. A flag whose
            // key is absent keeps its current value; for example, peak pressure stays visible on a
            // fresh instance.
            if (settings.Exists("IsSOCVisible")) IsSOCVisible = settings.ReadBoolean("IsSOCVisible");
            if (settings.Exists("IsCA10Visible")) IsCA10Visible = settings.ReadBoolean("IsCA10Visible");
            if (settings.Exists("IsCAx1Visible")) IsCAx1Visible = settings.ReadBoolean("IsCAx1Visible");
            if (settings.Exists("IsCA50Visible")) IsCA50Visible = settings.ReadBoolean("IsCA50Visible");
            if (settings.Exists("IsCAx2Visible")) IsCAx2Visible = settings.ReadBoolean("IsCAx2Visible");
            if (settings.Exists("IsCA90Visible")) IsCA90Visible = settings.ReadBoolean("IsCA90Visible");
            if (settings.Exists("IsPeakPressureCrankAngleVisible")) IsPeakPressureCrankAngleVisible = settings.ReadBoolean("IsPeakPressureCrankAngleVisible");
            if (settings.Exists("IsBurnDurationVisible")) IsBurnDurationVisible = settings.ReadBoolean("IsBurnDurationVisible");
            if (settings.Exists("IsPeakPressureVisible")) IsPeakPressureVisible = settings.ReadBoolean("IsPeakPressureVisible");
            if (settings.Exists("IsPeggedPressureVisible")) IsPeggedPressureVisible = settings.ReadBoolean("IsPeggedPressureVisible");
            if (settings.Exists("IsRateOfPressureRiseVisible")) IsRateOfPressureRiseVisible = settings.ReadBoolean("IsRateOfPressureRiseVisible");
            if (settings.Exists("IsPMEPVisible")) IsPMEPVisible = settings.ReadBoolean("IsPMEPVisible");
            if (settings.Exists("IsIMEPNetVisible")) IsIMEPNetVisible = settings.ReadBoolean("IsIMEPNetVisible");
            if (settings.Exists("IsIMEPGrossVisible")) IsIMEPGrossVisible = settings.ReadBoolean("IsIMEPGrossVisible");
            if (settings.Exists("IsHRRMaxVisible")) IsHRRMaxVisible = settings.ReadBoolean("IsHRRMaxVisible");
            if (settings.Exists("IsHRRMaxCrankAngleVisible")) IsHRRMaxCrankAngleVisible = settings.ReadBoolean("IsHRRMaxCrankAngleVisible");
            if (settings.Exists("IsCumulativeHRVisible")) IsCumulativeHRVisible = settings.ReadBoolean("IsCumulativeHRVisible");
            if (settings.Exists("IsMisfireStatusVisible")) IsMisfireStatusVisible = settings.ReadBoolean("IsMisfireStatusVisible");
            if (settings.Exists("IsLatefireStatusVisible")) IsLatefireStatusVisible = settings.ReadBoolean("IsLatefireStatusVisible");
            if (settings.Exists("IsCompressionGammaVisible")) IsCompressionGammaVisible = settings.ReadBoolean("IsCompressionGammaVisible");
            if (settings.Exists("IsExpansionGammaVisible")) IsExpansionGammaVisible = settings.ReadBoolean("IsExpansionGammaVisible");
            if (settings.Exists("IsKnockIntensityVisible")) IsKnockIntensityVisible = settings.ReadBoolean("IsKnockIntensityVisible");
            if (settings.Exists("IsKnockMaxPressureVisible")) IsKnockMaxPressureVisible = settings.ReadBoolean("IsKnockMaxPressureVisible");
            if (settings.Exists("IsKnockMaxRippleVisible")) IsKnockMaxRippleVisible = settings.ReadBoolean("IsKnockMaxRippleVisible");
            if (settings.Exists("IsKnockRippleSumVisible")) IsKnockRippleSumVisible = settings.ReadBoolean("IsKnockRippleSumVisible");
            if (settings.Exists("IsCombustionIntensityVisible")) IsCombustionIntensityVisible = settings.ReadBoolean("IsCombustionIntensityVisible");
            if (settings.Exists("IsAverageSpeedVisible")) IsAverageSpeedVisible = settings.ReadBoolean("IsAverageSpeedVisible");
        }

        /// <summary>
        /// Raised only by UpdateProperty, carrying the name of the property that changed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call makes raising with no subscribers, as during construction, do
        /// nothing. Every setter calls this unconditionally; the old value is never compared first.
        /// </summary>
        private void UpdateProperty(string propertyName) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}
