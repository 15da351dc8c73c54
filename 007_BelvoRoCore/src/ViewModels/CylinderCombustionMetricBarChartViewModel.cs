/*
 * Drives a bar chart of per-cylinder combustion metric averages. Each metric has its own
 * stacked-column series held in a fixed field, and only the group chosen by YAxisSelect is placed
 * in RenderableSeriesViewModels for display. Update(cylinder) pulls that cylinder's statistics
 * from the statistics manager and writes each metric's average into slot cylinder - 1 of its
 * 20-point series. When AutoScaleX is on, Update also widens the X range on the captured UI
 * context as higher cylinders report. Changing YAxisSelect, directly or through
 * SetYAxisSelectCommand, rebuilds the displayed collection, sets Title and refits Y. GetSettings
 * saves axis ranges, auto-scale flags, the axis group and per-series visibility, and
 * RestoreFromSettings applies them back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;

using SciChart.Charting.Model;
using SciChart.Charting.Model.ChartSeries;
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
    /// Holds all 19 metric series for its whole lifetime; switching axis groups only changes which
    /// of them sit in the display collection, so no data is rebuilt on a switch.
    /// </summary>
    public sealed class CylinderCombustionMetricBarChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        /// <summary>
        /// Fill colour keyed by series name. Initialize looks up each series name here, so every
        /// name passed to Initialize must be a key or the constructor throws KeyNotFoundException.
        /// Colours repeat across groups, e.g. SOC, Peak, ROPR and COV (IMEP) are all red, and those
        /// groups are never displayed together.
        /// </summary>
        private static Dictionary<string, SolidColorBrush> METRIC_BRUSHES = new Dictionary<string, SolidColorBrush>();

        /// <summary>
        /// Currently displayed subset of the series fields below; UpdateSelectableSeries clears and
        /// refills it, so it holds series from one axis group at a time.
        /// </summary>
        private ObservableCollection<StackedColumnRenderableSeriesViewModel> mRenderableSeriesViewModels = null;
        /// <summary>
        /// One series per metric, created once in the constructor. Update writes into every one of
        /// them whether or not it is displayed, so switching groups shows values that are already
        /// current.
        /// </summary>
        private StackedColumnRenderableSeriesViewModel mSOCRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mCA10RenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mCAx1RenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mCA50RenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mCAx2RenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mCA90RenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mCOVOfIMEPRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mPeakLocationRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mPeakPressureRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mMisfirePercentRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mLatefirePercentRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mPMEPRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mIMEPGrossRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mIMEPNetRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mKnockIntensityRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mCombustionIntensityRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mROPRMaxRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mMaxKnockPressureRenderableSeriesViewModel = null;
        private StackedColumnRenderableSeriesViewModel mKnockRippleSumRenderableSeriesViewModel = null;
        /// <summary>
        /// Source of ZoomExtentsRequested, subscribed in the constructor.
        /// </summary>
        private GenericChartOptionsViewModel mChartOptions = null;
        /// <summary>
        /// Selects the displayed metric group; UpdateSelectableSeries treats CrankAngle and any
        /// value it does not match as the crank angle group.
        /// </summary>
        private CylinderCombustionMetricBarChartYAxis mYAxisSelect = CylinderCombustionMetricBarChartYAxis.CrankAngle;
        private string mTitle = null;
        private bool mAutoScaleX = false;
        private bool mAutoScaleY = false;
        /// <summary>
        /// Highest cylinder number seen by Update since construction or the last Clear; drives the
        /// auto-scaled X range.
        /// </summary>
        private int mMaxCylinder = 0;
        /// <summary>
        /// Cylinders are plotted at integer X from 1 to 20, so 0.5 to 20.5 leaves half a unit of
        /// margin around the first and last bar.
        /// </summary>
        private DoubleRange mXVisibleRange = new DoubleRange(0.5, 20.5);
        /// <summary>
        /// One visible range per Y axis id. RestoreFromSettings mutates these instances in place
        /// with SetMinMax rather than replacing them.
        /// </summary>
        private DoubleRange mCrankAngleYVisibleRange = new DoubleRange(-50.0, 50.0);
        private DoubleRange mPressureYVisibleRange = new DoubleRange(0.0, 160.0);
        private DoubleRange mPressureRateYVisibleRange = new DoubleRange(0.0, 12.0);
        private DoubleRange mPercentYVisibleRange = new DoubleRange(0.0, 100.0);

        /// <summary>
        /// Context captured on the constructing thread; Update posts its X range change here, so
        /// the change runs on this context rather than on the caller's thread.
        /// </summary>
        private SynchronizationContext mUIContext = null;

        /// <summary>
        /// Indexed by cylinder number in Update to fetch that cylinder's statistics.
        /// </summary>
        private CylinderCombustionMetricStatisticsManager mStatisticsManager = null;

        private ICommand mSetYAxisSelectCommand = null;

        /// <summary>
        /// Bound command that switches the axis group; its parameter must be a
        /// CylinderCombustionMetricBarChartYAxis value.
        /// </summary>
        public ICommand SetYAxisSelectCommand => mSetYAxisSelectCommand;
        
        /// <summary>
        /// Set only by UpdateSelectableSeries, which names the current metric group.
        /// </summary>
        public string Title
        {
            get { return mTitle; }
            private set
            {
                mTitle = value;
                UpdateProperty("Title");
            }
        }

        public ObservableCollection<StackedColumnRenderableSeriesViewModel> RenderableSeriesViewModels
        {
            get { return mRenderableSeriesViewModels; }
        }

        public GenericChartOptionsViewModel ChartOptions
        {
            get { return mChartOptions; }
        }

        /// <summary>
        /// The setter rebuilds the displayed series, refits Y for the new group, then notifies. It
        /// does not compare against the old value, so assigning the same group again still rebuilds
        /// and refits.
        /// </summary>
        public CylinderCombustionMetricBarChartYAxis YAxisSelect
        {
            get { return mYAxisSelect; }
            set
            {
                mYAxisSelect = value;
                UpdateSelectableSeries();
                OnChartOptionsZoomExtentsRequested(null, null);
                UpdateProperty("YAxisSelect");
            }
        }

        /// <summary>
        /// Also raises AutoRangeX so bindings on it refresh, although AutoRangeX does not read this
        /// flag; the flag instead decides whether Update widens XVisibleRange.
        /// </summary>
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

        /// <summary>
        /// Also raises AutoRangeY, whose value is derived from this flag.
        /// </summary>
        public bool AutoScaleY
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
        /// Maps the flag onto the chart's mode: Always when AutoScaleY is on, otherwise Never so
        /// the stored Y ranges stay in force.
        /// </summary>
        public AutoRange AutoRangeY
        {
            get
            {
                if (mAutoScaleY)
                {
                    return AutoRange.Always;
                }

                return AutoRange.Never;
            }
        }

        /// <summary>
        /// Always Never, so the chart never ranges X on its own; X follows XVisibleRange, which
        /// Update widens when AutoScaleX is on.
        /// </summary>
        public AutoRange AutoRangeX
        {
            get
            {
                return AutoRange.Never;
            }
        }

        /// <summary>
        /// Assigning a new instance notifies here; the in-place SetMinMax calls in Update and
        /// RestoreFromSettings raise the notification by hand.
        /// </summary>
        public DoubleRange XVisibleRange
        {
            get { return mXVisibleRange; }
            set
            {
                mXVisibleRange = value;
                UpdateProperty("XVisibleRange");
            }
        }

        /// <summary>
        /// Range for the CrankAngleAxisId axis, shared by SOC, CA10, CAx1, CA50, CAx2, CA90 and
        /// Peak °CA.
        /// </summary>
        public DoubleRange CrankAngleYVisibleRange   
        {
            get { return mCrankAngleYVisibleRange; }
            set
            {
                mCrankAngleYVisibleRange = value;
                UpdateProperty("CrankAngleYVisibleRange");
            }
        }

        /// <summary>
        /// Range for PressureAxisId, shared by Peak, PMEP, both IMEP series, Max Knock Pressure and
        /// Knock Ripple Sum.
        /// </summary>
        public DoubleRange PressureYVisibleRange
        {
            get { return mPressureYVisibleRange; }
            set
            {
                mPressureYVisibleRange = value;
                UpdateProperty("PressureYVisibleRange");
            }
        }

        /// <summary>
        /// Range for PressureRateAxisId, used only by the ROPR series.
        /// </summary>
        public DoubleRange PressureRateYVisibleRange
        {
            get { return mPressureRateYVisibleRange; }
            set
            {
                mPressureRateYVisibleRange = value;
                UpdateProperty("PressureRateYVisibleRange");
            }
        }

        /// <summary>
        /// Range for PercentAxisId, shared by COV (IMEP), Misfire %, Latefire %, Knock Intensity
        /// and Combustion Intensity.
        /// </summary>
        public DoubleRange PercentYVisibleRange
        {
            get { return mPercentYVisibleRange; }
            set
            {
                mPercentYVisibleRange = value;
                UpdateProperty("PercentYVisibleRange");
            }
        }

        /// <summary>
        /// Update posts to whatever SynchronizationContext is current here. The steps run in order:
        /// subscribe to zoom requests, create the empty display collection, build all 19 series,
        /// then set YAxisSelect. That last step fills the collection and refits it, so both the
        /// collection and the series must already exist.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public CylinderCombustionMetricBarChartViewModel(GenericChartOptionsViewModel chartOptions, CylinderCombustionMetricStatisticsManager statisticsManager)
        {
            mUIContext = SynchronizationContext.Current;
            mStatisticsManager = statisticsManager;
            mChartOptions = chartOptions;
            // A zoom-to-extents request from the options also refits Y on the displayed series.
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;
            // Created before YAxisSelect is assigned, because UpdateSelectableSeries and the zoom
            // handler both iterate it.
            mRenderableSeriesViewModels = new ObservableCollection<StackedColumnRenderableSeriesViewModel>();
            // Each call assigns its field through ref and uses the same name for the brush lookup
            // and stack group. The order of these calls does not affect display order, which
            // UpdateSelectableSeries decides.
            Initialize(ref mSOCRenderableSeriesViewModel, "SOC", "CrankAngleAxisId");
            Initialize(ref mCA10RenderableSeriesViewModel, "CA10", "CrankAngleAxisId");
            Initialize(ref mCAx1RenderableSeriesViewModel, "CAx1", "CrankAngleAxisId");
            Initialize(ref mCA50RenderableSeriesViewModel, "CA50", "CrankAngleAxisId");
            Initialize(ref mCAx2RenderableSeriesViewModel, "CAx2", "CrankAngleAxisId");
            Initialize(ref mCA90RenderableSeriesViewModel, "CA90", "CrankAngleAxisId");
            Initialize(ref mCOVOfIMEPRenderableSeriesViewModel, "COV (IMEP)", "PercentAxisId");
            Initialize(ref mPeakLocationRenderableSeriesViewModel, "Peak °CA", "CrankAngleAxisId");
            Initialize(ref mPeakPressureRenderableSeriesViewModel, "Peak", "PressureAxisId");
            Initialize(ref mROPRMaxRenderableSeriesViewModel, "ROPR", "PressureRateAxisId");
            Initialize(ref mMisfirePercentRenderableSeriesViewModel, "Misfire %", "PercentAxisId");
            Initialize(ref mLatefirePercentRenderableSeriesViewModel, "Latefire %", "PercentAxisId");
            Initialize(ref mPMEPRenderableSeriesViewModel, "PMEP", "PressureAxisId");
            Initialize(ref mIMEPGrossRenderableSeriesViewModel, "IMEP (Gross)", "PressureAxisId");
            Initialize(ref mIMEPNetRenderableSeriesViewModel, "IMEP (Net)", "PressureAxisId");
            Initialize(ref mKnockIntensityRenderableSeriesViewModel, "Knock Intensity", "PercentAxisId");
            Initialize(ref mMaxKnockPressureRenderableSeriesViewModel, "Max Knock Pressure", "PressureAxisId");
            Initialize(ref mKnockRippleSumRenderableSeriesViewModel, "Knock Ripple Sum", "PressureAxisId");
            Initialize(ref mCombustionIntensityRenderableSeriesViewModel, "Combustion Intensity", "PercentAxisId");
            // Builds the initial crank angle group and title; PropertyChanged has no subscribers
            // yet, so the notifications go nowhere.
            YAxisSelect = CylinderCombustionMetricBarChartYAxis.CrankAngle;
            mSetYAxisSelectCommand = new RelayCommand(ExecuteSetYAxisSelectCommand, CanExecuteSetYAxisSelectCommand);
            // Resets the ranges to the same defaults as the field initializers.
            mXVisibleRange = new DoubleRange(0.5, 20.5);
            mCrankAngleYVisibleRange = new DoubleRange(-50.0, 50.0);
            mPressureYVisibleRange = new DoubleRange(0.0, 160.0);
            mPressureRateYVisibleRange = new DoubleRange(0.0, 12.0);
            mPercentYVisibleRange = new DoubleRange(0.0, 100.0);
            // X auto-scale starts on, so the X axis grows with the highest cylinder reported; Y
            // auto-range starts off, so the fixed Y ranges above apply.
            AutoScaleX = true;
            AutoScaleY = false;
        }

        /// <summary>
        /// Runs once before the first instance is built, so the table is filled before any
        /// Initialize lookup. Keys must match series names exactly, including the degree sign in
        /// Peak °CA.
        /// </summary>
        static CylinderCombustionMetricBarChartViewModel()
        {
            METRIC_BRUSHES = new Dictionary<string, SolidColorBrush>();
            METRIC_BRUSHES = new Dictionary<string, SolidColorBrush>();
            METRIC_BRUSHES.Add("SOC", Brushes.Red);
            METRIC_BRUSHES.Add("CA10", Brushes.Blue);
            METRIC_BRUSHES.Add("CAx1", Brushes.YellowGreen);
            METRIC_BRUSHES.Add("CA50", Brushes.Green);
            METRIC_BRUSHES.Add("CAx2", Brushes.Turquoise);
            METRIC_BRUSHES.Add("CA90", Brushes.Orange);
            METRIC_BRUSHES.Add("Peak °CA", Brushes.Magenta);
            METRIC_BRUSHES.Add("ROPR", Brushes.Red);
            METRIC_BRUSHES.Add("Misfire Count", Brushes.Red);
            METRIC_BRUSHES.Add("Latefire Count", Brushes.Blue);
            METRIC_BRUSHES.Add("Peak", Brushes.Red);
            METRIC_BRUSHES.Add("PMEP", Brushes.Blue);
            METRIC_BRUSHES.Add("IMEP (Gross)", Brushes.YellowGreen);
            METRIC_BRUSHES.Add("IMEP (Net)", Brushes.Green);
            METRIC_BRUSHES.Add("Max Knock Pressure", Brushes.Turquoise);
            METRIC_BRUSHES.Add("Knock Ripple Sum", Brushes.Orange);
            METRIC_BRUSHES.Add("COV (IMEP)", Brushes.Red);
            METRIC_BRUSHES.Add("Misfire %", Brushes.Blue);
            METRIC_BRUSHES.Add("Latefire %", Brushes.YellowGreen);
            METRIC_BRUSHES.Add("Knock Intensity", Brushes.Green);
            METRIC_BRUSHES.Add("Combustion Intensity", Brushes.Turquoise);
        }

        /// <summary>
        /// Asks the parent surface of each displayed series to fit Y to its data. The YAxisSelect
        /// setter also calls this directly with null arguments; series outside the display
        /// collection are not touched.
        /// </summary>
        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            foreach (var rVM in mRenderableSeriesViewModels)
            {
                // ZoomToFitY refits only the Y direction; X stays on XVisibleRange.
                rVM.DataSeries.InvalidateParentSurface(RangeMode.ZoomToFitY, true);
            }
        }

        /// <summary>
        /// Builds one series whose 20-point data series sits at X = 1..20 with every Y set to NaN,
        /// so later writes go by index without appending. A distinct StackedGroupId per series puts
        /// each metric in its own stack, so a cylinder's metrics appear as side-by-side columns
        /// rather than piled up. The series is not added to the display collection here.
        /// </summary>
        private void Initialize(ref StackedColumnRenderableSeriesViewModel renderableSeries, string name, string yAxisId)
        {
            renderableSeries = new StackedColumnRenderableSeriesViewModel()
            {
                DataSeries = new XyDataSeries<int, double>(20) { SeriesName = name },
                Fill = METRIC_BRUSHES[name],
                SpacingMode = SciChart.Charting.Visuals.RenderableSeries.SpacingMode.Relative,
                Spacing = 0.1,
                UseUniformWidth = true,
                StackedGroupId = name,
                IsVisible = true,
                YAxisId = yAxisId,
                ShowLabel = true,
                LabelColor = Colors.White,
                LabelTextFormatting = "0.0#",
                LabelFontSize = 14.0f
                
            };

            // X is the 1-based cylinder number and NaN marks a cylinder with no data yet; cylinder
            // 3, for example, sits at index 2.
            for (var i = 1; i <= 20; ++i)
            {
                (renderableSeries.DataSeries as XyDataSeries<int, double>).Append(i, double.NaN);
            }
        }
        
        /// <summary>
        /// Clears, then refills the display collection with the chosen group in the order added,
        /// and sets the matching title. Any value other than Pressure, PressureRate or Percent
        /// falls through to the crank angle group of seven series.
        /// </summary>
        private void UpdateSelectableSeries()
        {
            mRenderableSeriesViewModels.Clear();

            switch (YAxisSelect)
            {
                case CylinderCombustionMetricBarChartYAxis.Pressure:
                    mRenderableSeriesViewModels.Add(mPeakPressureRenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mPMEPRenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mIMEPGrossRenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mIMEPNetRenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mMaxKnockPressureRenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mKnockRippleSumRenderableSeriesViewModel);
                    Title = "Cylinder Cyclic Pressure Metrics";
                    break;
                case CylinderCombustionMetricBarChartYAxis.PressureRate:
                    mRenderableSeriesViewModels.Add(mROPRMaxRenderableSeriesViewModel);
                    Title = "Cylinder Cyclic Pressure Rate Metrics";
                    break;
                case CylinderCombustionMetricBarChartYAxis.Percent:
                    mRenderableSeriesViewModels.Add(mCOVOfIMEPRenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mMisfirePercentRenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mLatefirePercentRenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mKnockIntensityRenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mCombustionIntensityRenderableSeriesViewModel);
                    Title = "Cylinder Cyclic Percent Metrics";
                    break;
                default:
                    mRenderableSeriesViewModels.Add(mSOCRenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mCA10RenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mCAx1RenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mCA50RenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mCAx2RenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mCA90RenderableSeriesViewModel);
                    mRenderableSeriesViewModels.Add(mPeakLocationRenderableSeriesViewModel);
                    Title = "Cylinder Cyclic Crank Angle Metrics";
                    break;
            }

            // Raised even though the collection instance is unchanged; the Clear and Add calls
            // above already raise collection change events.
            UpdateProperty("RenderableSeriesViewModels");
        }

        /// <summary>
        /// Writes only the average of the statistics into the bar at index cylinder - 1, so
        /// cylinder must be between 1 and 20, the fixed size of each series. For example, Update(5)
        /// sets YValues[4]. Updates are suspended around the write, so the surface is refreshed
        /// once the using block disposes.
        /// </summary>
        private void UpdateData(int cylinder, MetricStatistics statistics, StackedColumnRenderableSeriesViewModel renderableSeries)
        {
            var average = statistics.Average;

            using (renderableSeries.DataSeries.SuspendUpdates())
            {
                var dataSeries = renderableSeries.DataSeries as XyDataSeries<int, double>;
                dataSeries.YValues[cylinder - 1] = average;
            }
        }

        /// <summary>
        /// Enabled only when the parameter is a boxed CylinderCombustionMetricBarChartYAxis; null
        /// or a parameter of any other type disables the command.
        /// </summary>
        private bool CanExecuteSetYAxisSelectCommand(object parameter)
        {
            return parameter is CylinderCombustionMetricBarChartYAxis;
        }

        /// <summary>
        /// Relies on CanExecute having checked the parameter type; the unboxing cast throws for any
        /// other type.
        /// </summary>
        private void ExecuteSetYAxisSelectCommand(object parameter)
        {
            YAxisSelect = (CylinderCombustionMetricBarChartYAxis)parameter;
        }

        /// <summary>
        /// Reads one cylinder's statistics and writes all 19 metric averages, including those of
        /// groups not currently displayed.
        /// </summary>
        public void Update(int cylinder)
        {
            var stats = mStatisticsManager[cylinder];

            UpdateData(cylinder, stats.SOC, mSOCRenderableSeriesViewModel);
            UpdateData(cylinder, stats.CA10, mCA10RenderableSeriesViewModel);
            UpdateData(cylinder, stats.CAx1, mCAx1RenderableSeriesViewModel);
            UpdateData(cylinder, stats.CA50, mCA50RenderableSeriesViewModel);
            UpdateData(cylinder, stats.CAx2, mCAx2RenderableSeriesViewModel);
            UpdateData(cylinder, stats.CA90, mCA90RenderableSeriesViewModel);
            UpdateData(cylinder, stats.COVOfIMEP, mCOVOfIMEPRenderableSeriesViewModel);
            UpdateData(cylinder, stats.PeakLocation, mPeakLocationRenderableSeriesViewModel);
            UpdateData(cylinder, stats.PeakPressure, mPeakPressureRenderableSeriesViewModel);
            UpdateData(cylinder, stats.ROPRMax, mROPRMaxRenderableSeriesViewModel);
            UpdateData(cylinder, stats.MisfirePercent, mMisfirePercentRenderableSeriesViewModel);
            UpdateData(cylinder, stats.LatefirePercent, mLatefirePercentRenderableSeriesViewModel);
            UpdateData(cylinder, stats.PMEP, mPMEPRenderableSeriesViewModel);
            UpdateData(cylinder, stats.IMEPGross, mIMEPGrossRenderableSeriesViewModel);
            UpdateData(cylinder, stats.IMEPNet, mIMEPNetRenderableSeriesViewModel);
            UpdateData(cylinder, stats.KnockIntensity, mKnockIntensityRenderableSeriesViewModel);
            UpdateData(cylinder, stats.MaxKnockPressure, mMaxKnockPressureRenderableSeriesViewModel);
            UpdateData(cylinder, stats.KnockRippleSum, mKnockRippleSumRenderableSeriesViewModel);
            UpdateData(cylinder, stats.CombustionIntensity, mCombustionIntensityRenderableSeriesViewModel);

            // The X range grows only when auto-scale is on and this cylinder exceeds every
            // cylinder seen since the last Clear; repeated or lower cylinders leave it alone.
            if (AutoScaleX && mMaxCylinder < cylinder)
            {
                mMaxCylinder = cylinder;

                // Posted with the new maximum as state, so the callback uses the value at the
                // moment of posting. For example, after cylinders 1 to 4 report, the range becomes
                // 0.5 to 4.5. SetMinMax changes the existing range object, so the notification is
                // raised explicitly.
                mUIContext.Post(x =>
                {
                    mXVisibleRange.SetMinMax(0.5, (int) x + 0.5);
                    UpdateProperty("XVisibleRange");
                }, mMaxCylinder);
            }
        }

        /// <summary>
        /// Resets the maximum so auto-scale starts again; the X range itself stays until the next
        /// Update sets it from that cylinder, e.g. Update(2) after Clear gives 0.5 to 2.5. Only
        /// series in the display collection are reset to NaN; series in other groups keep their
        /// values.
        /// </summary>
        public void Clear()
        {
            mMaxCylinder = 0;

            foreach (var rVM in mRenderableSeriesViewModels)
            {
                // The bound 20 matches the fixed point count created by Initialize.
                for (var i = 0; i < 20; ++i)
                {
                    (rVM.DataSeries as XyDataSeries<int, double>).YValues[i] = double.NaN;
                }

                // RangeMode.None redraws without changing axis ranges.
                rVM.DataSeries.InvalidateParentSurface(RangeMode.None, true);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged on the calling thread; the null check avoids an exception when
        /// nothing is subscribed. Names are plain strings and must match the property names
        /// exactly.
        /// </summary>
        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Snapshots the flags, the X range, every Y range, the axis group and each series'
        /// visibility under the given name. Each Y range is written under two key sets, the
        /// ...YAxisMin/Max keys and the ...YMin/Max keys, and RestoreFromSettings reads both.
        /// </summary>
        public UserSettings GetSettings(string name)
        {
            var settings = new UserSettings()
            {
                Name = name
            };

            // These keys are the ones RestoreFromSettings looks up; a key renamed on only one side
            // is skipped on restore.
            settings.Write("AutoScaleX", AutoScaleX);
            settings.Write("AutoScaleY", AutoScaleY);
            settings.Write("XAxisMin", XVisibleRange.Min);
            settings.Write("XAxisMax", XVisibleRange.Max);
            settings.Write("CrankAngleYAxisMin", CrankAngleYVisibleRange.Min);
            settings.Write("CrankAngleYAxisMax", CrankAngleYVisibleRange.Max);
            settings.Write("PressureYAxisMin", PressureYVisibleRange.Min);
            settings.Write("PressureYAxisMax", PressureYVisibleRange.Max);
            settings.Write("PressureRateYAxisMin", PressureRateYVisibleRange.Min);
            settings.Write("PressureRateYAxisMax", PressureRateYVisibleRange.Max);
            settings.Write("PercentYAxisMin", PercentYVisibleRange.Min);
            settings.Write("PercentYAxisMax", PercentYVisibleRange.Max);
            settings.Write("YAxisSelect", YAxisSelect);
            settings.Write<bool>("IsSOCVisible", mSOCRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsCA10Visible", mCA10RenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsCAx1Visible", mCAx1RenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsCA50Visible", mCA50RenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsCAx2Visible", mCAx2RenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsCA90Visible", mCA90RenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsPeakLocationVisible", mPeakLocationRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsPeakPressureVisible", mPeakPressureRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsCOVOfIMEPVisible", mCOVOfIMEPRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsMisfirePercentVisible", mMisfirePercentRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsLatefirePercentVisible", mLatefirePercentRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsPMEPVisible", mPMEPRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsIMEPGrossVisible", mIMEPGrossRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsIMEPNetVisible", mIMEPNetRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsKnockIntensityVisible", mKnockIntensityRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsCombustionIntensityVisible", mCombustionIntensityRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsROPRMaxVisible", mROPRMaxRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsMaxKnockPressureVisible", mMaxKnockPressureRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsKnockRippleSumVisible", mKnockRippleSumRenderableSeriesViewModel.IsVisible);
            settings.Write<double>("CrankAngleYMin", CrankAngleYVisibleRange.Min);
            settings.Write<double>("CrankAngleYMax", CrankAngleYVisibleRange.Max);
            settings.Write<double>("PressureYMin", PressureYVisibleRange.Min);
            settings.Write<double>("PressureYMax", PressureYVisibleRange.Max);
            settings.Write<double>("PressureRateYMin", PressureRateYVisibleRange.Min);
            settings.Write<double>("PressureRateYMax", PressureRateYVisibleRange.Max);
            settings.Write<double>("PercentYMin", PercentYVisibleRange.Min);
            settings.Write<double>("PercentYMax", PercentYVisibleRange.Max);

            return settings;
        }

        /// <summary>
        /// Applies only keys that exist, so partial settings leave the rest of the state untouched.
        /// The flags are restored first because the range blocks below test them: X and the first
        /// set of Y ranges apply only while the matching auto-scale flag is off.
        /// </summary>
        public void RestoreFromSettings(UserSettings settings)
        {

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
                // Mutates the existing range in place, so the change is announced by hand.
                XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty("XVisibleRange");
            }
            if (settings.Exists("CrankAngleYAxisMin") && settings.Exists("CrankAngleYAxisMax") && !AutoScaleY)
            {
                CrankAngleYVisibleRange.SetMinMax(settings.ReadDouble("CrankAngleYAxisMin"), settings.ReadDouble("CrankAngleYAxisMax"));
                UpdateProperty("CrankAngleYVisibleRange");
            }
            if (settings.Exists("PressureYAxisMin") && settings.Exists("PressureYAxisMax") && !AutoScaleY)
            {
                PressureYVisibleRange.SetMinMax(settings.ReadDouble("PressureYAxisMin"), settings.ReadDouble("PressureYAxisMax"));
                UpdateProperty("PressureYVisibleRange");
            }
            if (settings.Exists("PressureRateYAxisMin") && settings.Exists("PressureRateYAxisMax") && !AutoScaleY)
            {
                PressureRateYVisibleRange.SetMinMax(settings.ReadDouble("PressureRateYAxisMin"), settings.ReadDouble("PressureRateYAxisMax"));
                UpdateProperty("PressureRateYVisibleRange");
            }
            if (settings.Exists("PercentYAxisMin") && settings.Exists("PercentYAxisMax") && !AutoScaleY)
            {
                PercentYVisibleRange.SetMinMax(settings.ReadDouble("PercentYAxisMin"), settings.ReadDouble("PercentYAxisMax"));
                UpdateProperty("PercentYVisibleRange");
            }

            // Setting the group rebuilds the displayed series and refits Y before the Y range
            // blocks at the end of this method run.
            if (settings.Exists("YAxisSelect"))
            {
                YAxisSelect = settings.ReadEnum<CylinderCombustionMetricBarChartYAxis>("YAxisSelect");
            }
            // Visibility belongs to each series instance and is kept across group switches, since
            // the same instances are reused.
            if (settings.Exists("IsSOCVisible"))
            {
                mSOCRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsSOCVisible");
            }
            if (settings.Exists("IsCA10Visible"))
            {
                mCA10RenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsCA10Visible");
            }
            if (settings.Exists("IsCAx1Visible"))
            {
                mCAx1RenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsCAx1Visible");
            }
            if (settings.Exists("IsCA50Visible"))
            {
                mCA50RenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsCA50Visible");
            }
            if (settings.Exists("IsCAx2Visible"))
            {
                mCAx2RenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsCAx2Visible");
            }
            if (settings.Exists("IsCA90Visible"))
            {
                mCA90RenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsCA90Visible");
            }
            if (settings.Exists("IsPeakLocationVisible"))
            {
                mPeakLocationRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsPeakLocationVisible");
            }
            if (settings.Exists("IsPeakPressureVisible"))
            {
                mPeakPressureRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsPeakPressureVisible");
            }
            if (settings.Exists("IsCOVOfIMEPVisible"))
            {
                mCOVOfIMEPRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsCOVOfIMEPVisible");
            }
            if (settings.Exists("IsMisfirePercentVisible"))
            {
                mMisfirePercentRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsMisfirePercentVisible");
            }
            if (settings.Exists("IsLatefirePercentVisible"))
            {
                mLatefirePercentRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsLatefirePercentVisible");
            }
            if (settings.Exists("IsPMEPVisible"))
            {
                mPMEPRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsPMEPVisible");
            }
            if (settings.Exists("IsIMEPGrossVisible"))
            {
                mIMEPGrossRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsIMEPGrossVisible");
            }
            if (settings.Exists("IsIMEPNetVisible"))
            {
                mIMEPNetRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsIMEPNetVisible");
            }
            if (settings.Exists("IsKnockIntensityVisible"))
            {
                mKnockIntensityRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsKnockIntensityVisible");
            }
            if (settings.Exists("IsCombustionIntensityVisible"))
            {
                mCombustionIntensityRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsCombustionIntensityVisible");
            }
            if (settings.Exists("IsROPRMaxVisible"))
            {
                mROPRMaxRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsROPRMaxVisible");
            }
            if (settings.Exists("IsMaxKnockPressureVisible"))
            {
                mMaxKnockPressureRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsMaxKnockPressureVisible");
            }
            if (settings.Exists("IsKnockRippleSumVisible"))
            {
                mKnockRippleSumRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsKnockRippleSumVisible");
            }
            // This second set of Y keys is applied regardless of AutoScaleY and after the first
            // set, so when both sets exist these values are the ones left in place.
            if (settings.Exists("CrankAngleYMin") && settings.Exists("CrankAngleYMax"))
            {
                CrankAngleYVisibleRange.SetMinMax(settings.ReadDouble("CrankAngleYMin"), settings.ReadDouble("CrankAngleYMax"));
                UpdateProperty("CrankAngleYVisibleRange");
            }
            if (settings.Exists("PressureYMin") && settings.Exists("PressureYMax"))
            {
                PressureYVisibleRange.SetMinMax(settings.ReadDouble("PressureYMin"), settings.ReadDouble("PressureYMax"));
                UpdateProperty("PressureYVisibleRange");
            }
            if (settings.Exists("PressureRateYMin") && settings.Exists("PressureRateYMax"))
            {
                PressureRateYVisibleRange.SetMinMax(settings.ReadDouble("PressureRateYMin"), settings.ReadDouble("PressureRateYMax"));
                UpdateProperty("PressureRateYVisibleRange");
            }
            if (settings.Exists("PercentYMin") && settings.Exists("PercentYMax"))
            {
                PercentYVisibleRange.SetMinMax(settings.ReadDouble("PercentYMin"), settings.ReadDouble("PercentYMax"));
                UpdateProperty("PercentYVisibleRange");
            }
        }
    }
}
