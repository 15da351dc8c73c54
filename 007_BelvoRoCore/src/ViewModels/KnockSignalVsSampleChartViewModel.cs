/*
 * Keeps a knock signal and a reference signal in a model, each paired with sample-number,
 * crank-angle and time x series, and turns them into two SciChart data series for a WPF chart. Any
 * DataChanged from the model's series triggers a full rebuild of the matching chart series, using
 * the x series chosen by XAxisType, so a signal is drawn only when its length equals that x
 * series' length. Callers push samples through Update and UpdateReference, and the view binds to
 * the axis, visibility and range properties announced through PropertyChanged. Vertical
 * event-angle markers are built from the EventAngleValue text by the add, remove and clear
 * commands. Axis settings and the marker list round-trip through GetSettings and
 * RestoreFromSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using MotoSim.Common.Commands;
using MotoSim.Common.Extensions;
using MotoSim.Common.Settings;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Data.Model;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand through UpdateProperty, so every setter must pass
    /// its property name exactly as the view binds to it. Computed properties such as AutoRangeX,
    /// XLabel and Title are raised alongside the values they depend on.
    /// </summary>
    public sealed class KnockSignalVsSampleChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        // Private Fields
        private KnockSignalVsSampleChartModel mModel;
        /// <summary>
        /// Chart series handed to the view. Their contents are owned by this class and are cleared
        /// and re-appended from the model on every relevant DataChanged, never edited point by
        /// point.
        /// </summary>
        private IDataSeries<double, double> mKnockSignalDataSeries;
        private IDataSeries<double, double> mReferenceSignalDataSeries;
        /// <summary>
        /// Chooses which model x series is paired with each signal. It changes only through the
        /// XAxisType setter, which also rebuilds both series.
        /// </summary>
        private KnockSignalVsSampleChartXAxisType mXAxisType;
        private SynchronizationContext mUIContext;
        private GenericChartOptionsViewModel mChartOptions;
        private KnockWindowMetricsViewModel mKnockWindowMetricsViewModel;
        private bool mShowKnockSignal;
        private bool mShowReferenceSignal;
        private bool mAutoScaleY;
        private bool mAutoScaleX;
        /// <summary>
        /// Bound views replace these ranges through their setters, but RestoreFromSettings mutates
        /// the existing instances in place and raises the change itself.
        /// </summary>
        private DoubleRange mXVisibleRange;
        private DoubleRange mKnockSignalYVisibleRange;
        /// <summary>
        /// Raw user text for event angles. TryParseEventAngles parses it anew on every command
        /// query, and it is not cleared after adding.
        /// </summary>
        private string mEventAngleValue;
        /// <summary>
        /// Markers currently drawn, each holding its angle in X1; ExecuteAddEventCommand keeps the
        /// X1 values distinct.
        /// </summary>
        private VerticalLineAnnotationCollection mEventAngles;

        // Public Commands
        public ICommand ChangeXAxisTypeCommand { get; private set; }

        /// <summary>
        /// Add and remove both read EventAngleValue rather than the command parameter.
        /// </summary>
        public ICommand AddEventCommand { get; private set; }

        public ICommand RemoveEventCommand { get; private set; }

        public ICommand ClearEventsCommand { get; private set; }

        // Public Properties
        public string Title
        {
            get
            {
                // Sample number is the default case, so any XAxisType value other than Time or
                // CrankAngle is titled by sample.
                switch (XAxisType)
                {
                    case KnockSignalVsSampleChartXAxisType.Time:
                        return "Knock Signal vs. Time";
                    case KnockSignalVsSampleChartXAxisType.CrankAngle:
                        return "Knock Signal vs. °CA";
                    default:
                        return "Knock Signal vs. Sample #";
                }
            }
        }

        public string XLabel
        {
            get
            {
                switch (XAxisType)
                {
                    case KnockSignalVsSampleChartXAxisType.Time:
                        return mModel.KnockSignalTime.Name + " [" + mModel.KnockSignalTime.Units + "]";
                    case KnockSignalVsSampleChartXAxisType.CrankAngle:
                        return mModel.KnockSignalCrankAngle.Name + " [" + mModel.KnockSignalCrankAngle.Units + "]";
                    default:
                        // Sample number is shown without units, and a null name yields an empty
                        // label rather than null.
                        return mModel.KnockSignalSampleNumber.Name ?? "";
                }
            }
        }

        /// <summary>
        /// Concatenation turns a null name or null units into empty text inside the label.
        /// </summary>
        public string KnockSignalYLabel { get { return mModel.KnockSignal.Name + " [" + mModel.KnockSignal.Units + "]"; } }

        public string ReferenceSignalYLabel { get { return mModel.ReferenceSignal.Name + " [" + mModel.ReferenceSignal.Units + "]"; } }

        public KnockSignalVsSampleChartXAxisType XAxisType
        {
            get { return mXAxisType; }
            private set
            {
                // Order matters here: the field is set first so both rebuilds read the new axis
                // type, and the zoom comes after the series hold the new x values.
                mXAxisType = value;
                // Force Update of Chart
                Update((IEnumerable<double>)mModel.KnockSignal);
                // The knock series is refreshed by writing the model's own knock data back through
                // the double overload, which the cast selects. The reference series has no such
                // path here, so its handler is called directly. With no knock samples, that write
                // clears the model's knock signal instead.
                OnReferenceSignalOrXAxisDataChanged(this, EventArgs.Empty);

                // Reset ranges
                mKnockSignalDataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);

                // Notify of Changes
                UpdateProperty("XAxisType");
                // XLabel and Title are derived from XAxisType, so their changes are raised too.
                UpdateProperty("XLabel");
                UpdateProperty("Title");
            }
        }

        public bool ShowReferenceSignal
        {
            get { return mShowReferenceSignal; }
            set
            {
                mShowReferenceSignal = value;
                UpdateProperty("ShowReferenceSignal");
            }
        }

        public bool ShowKnockSignal
        {
            get { return mShowKnockSignal; }
            set
            {
                mShowKnockSignal = value;
                UpdateProperty("ShowKnockSignal");
            }
        }

        public bool AutoScaleY
        {
            get { return mAutoScaleY; }
            set
            {
                mAutoScaleY = value;
                UpdateProperty("AutoScaleY");
                // AutoRangeY is computed from this flag, so its change is announced as well.
                UpdateProperty("AutoRangeY");
            }
        }

        /// <summary>
        /// Maps the flag to SciChart's AutoRange. Always keeps the axis fitted to the data on each
        /// redraw, and Never leaves the range as set.
        /// </summary>
        public SciChart.Charting.Visuals.Axes.AutoRange AutoRangeY { get { return (mAutoScaleY) ? SciChart.Charting.Visuals.Axes.AutoRange.Always : SciChart.Charting.Visuals.Axes.AutoRange.Never; } }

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

        public SciChart.Charting.Visuals.Axes.AutoRange AutoRangeX { get { return (mAutoScaleX) ? SciChart.Charting.Visuals.Axes.AutoRange.Always : SciChart.Charting.Visuals.Axes.AutoRange.Never; } }

        public DoubleRange XVisibleRange
        {
            get { return mXVisibleRange; }
            set
            {
                mXVisibleRange = value;
                UpdateProperty("XVisibleRange");
            }
        }

        public DoubleRange KnockSignalYVisibleRange
        {
            get { return mKnockSignalYVisibleRange; }
            set
            {
                mKnockSignalYVisibleRange = value;
                UpdateProperty("KnockSignalYVisibleRange");
            }
        }

        public IDataSeries<double, double> KnockSignalDataSeries { get { return mKnockSignalDataSeries; } }

        public IDataSeries<double, double> ReferenceSignalDataSeries { get { return mReferenceSignalDataSeries; } }

        public GenericChartOptionsViewModel ChartOptions { get { return mChartOptions; } }

        /// <summary>
        /// The crank angle of the first knock sample, if available.
        /// </summary>
        public double? StartAngle
        {
            // The value is stored on the model rather than in this class, and the setter adds only
            // the change notification.
            get { return mModel.StartAngle; }
            set
            {
                mModel.StartAngle = value;
                UpdateProperty("StartAngle");
            }
        }

        public double? ReferenceStartAngle
        {
            get { return mModel.ReferenceStartAngle; }
            set
            {
                mModel.ReferenceStartAngle = value;
                UpdateProperty("ReferenceStartAngle");
            }
        }

        public double? SamplingFrequencyHz
        {
            get { return mModel.SamplingFrequencyHz; }
            set
            {
                mModel.SamplingFrequencyHz = value;
                UpdateProperty("SamplingFrequencyHz");
            }
        }

        public double? SpeedRPM
        {
            get { return mModel.SpeedRPM; }
            set
            {
                mModel.SpeedRPM = value;
                UpdateProperty("SpeedRPM");
            }
        }

        public KnockWindowMetricsViewModel KnockWindowMetrics { get { return mKnockWindowMetricsViewModel; } }

        public string EventAngleValue
        {
            get { return mEventAngleValue; }
            set
            {
                mEventAngleValue = value;
                UpdateProperty("EventAngleValue");
            }
        }

        public VerticalLineAnnotationCollection EventAngles { get { return mEventAngles; } }

        // Constructor
        public KnockSignalVsSampleChartViewModel(GenericChartOptionsViewModel chartOptions, KnockWindowMetricsViewModel knockMetrics)
        {
            // Create model
            mModel = new KnockSignalVsSampleChartModel(1024);

            // Save reference to knock metrics view model
            mKnockWindowMetricsViewModel = knockMetrics;

            // Create Commands
            ChangeXAxisTypeCommand = new RelayCommand(ExecuteChangeXAxisTypeCommand, CanExecuteChangeXAxisTypeCommand);
            // Add and remove query the parser in CanExecute, so their enabled state follows the
            // EventAngleValue text. Clear depends only on whether markers exist.
            AddEventCommand = new RelayCommand(ExecuteAddEventCommand, CanExecuteAddEventCommand);
            RemoveEventCommand = new RelayCommand(ExecuteRemoveEventCommand, CanExecuteRemoveEventCommand);
            ClearEventsCommand = new RelayCommand(ExecuteClearEventsCommand, CanExecuteClearEventsCommand);

            // Save reference to chart options and subscribe to changes
            mChartOptions = chartOptions;
            // Zoom-extents requests from the shared options refit whichever surface the knock
            // series is attached to.
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            // Store reference to calling thread's synchronization context if this is being
            // constructed from the main thread so that we can correctly update the chart
            // from background threads using the Synchronization context
            mUIContext = SynchronizationContext.Current;

            // Wire data changed events
            mModel.KnockSignalSampleNumber.DataChanged += OnKnockSignalOrXAxisDataChanged;
            // All four knock-related series share one handler, because each rebuild reads the
            // knock signal together with whichever x series XAxisType picks.
            mModel.KnockSignal.DataChanged += OnKnockSignalOrXAxisDataChanged;
            mModel.KnockSignalCrankAngle.DataChanged += OnKnockSignalOrXAxisDataChanged;
            mModel.KnockSignalTime.DataChanged += OnKnockSignalOrXAxisDataChanged;

            mModel.ReferenceSignalSampleNumber.DataChanged += OnReferenceSignalOrXAxisDataChanged;
            mModel.ReferenceSignal.DataChanged += OnReferenceSignalOrXAxisDataChanged;
            mModel.ReferenceSignalCrankAngle.DataChanged += OnReferenceSignalOrXAxisDataChanged;
            mModel.ReferenceSignalTime.DataChanged += OnReferenceSignalOrXAxisDataChanged;

            // Create the chart series
            mKnockSignalDataSeries = new XyDataSeries<double, double> { AcceptsUnsortedData = true };
            // Unsorted data is accepted, since x values are appended in the order the model holds
            // them and are not sorted here.
            mReferenceSignalDataSeries = new XyDataSeries<double, double> { AcceptsUnsortedData = true };

            // Default axis scaling settings
            mAutoScaleY = true;
            mAutoScaleX = true;
            mXVisibleRange = new DoubleRange(0, 1024);
            mKnockSignalYVisibleRange = new DoubleRange(-1, 1);
            // This goes through the property, but nothing can have subscribed yet, so the
            // notification has no listeners.
            ShowReferenceSignal = true;
            mShowKnockSignal = true;

            // Default event angles
            mEventAngleValue = null;
            mEventAngles = new VerticalLineAnnotationCollection();
        }

        // Event Handlers
        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            mKnockSignalDataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
        }

        private void OnKnockSignalOrXAxisDataChanged(object sender, EventArgs e)
        {
            // SuspendUpdates batches the clear and the append, so the chart redraws once instead
            // of showing an empty series in between.
            using (mKnockSignalDataSeries.SuspendUpdates())
            {
                mKnockSignalDataSeries.Clear();
                // The x source is chosen at rebuild time, so a new axis type takes effect only
                // after a rebuild, which the XAxisType setter forces.
                switch (XAxisType)
                {
                    case KnockSignalVsSampleChartXAxisType.Time:
                        // Points are appended only when the signal and the x series have equal,
                        // non-zero length. For example, with 1000 knock samples against 1024 time
                        // values, the series stays empty until a later DataChanged makes the
                        // lengths agree.
                        if (mModel.KnockSignal.Count == mModel.KnockSignalTime.Count && mModel.KnockSignal.Count > 0)
                            mKnockSignalDataSeries.Append(mModel.KnockSignalTime, new IEnumerable<double>[] { mModel.KnockSignal });
                        break;
                    case KnockSignalVsSampleChartXAxisType.CrankAngle:
                        if (mModel.KnockSignal.Count == mModel.KnockSignalCrankAngle.Count && mModel.KnockSignal.Count > 0)
                            mKnockSignalDataSeries.Append(mModel.KnockSignalCrankAngle, new IEnumerable<double>[] { mModel.KnockSignal });
                        break;
                    default:
                        if (mModel.KnockSignal.Count == mModel.KnockSignalSampleNumber.Count && mModel.KnockSignal.Count > 0)
                            mKnockSignalDataSeries.Append(mModel.KnockSignalSampleNumber, new IEnumerable<double>[] { mModel.KnockSignal });
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors the knock handler for the reference signal and its own three x series. Both
        /// curves share XAxisType, so they always use the same kind of x axis.
        /// </summary>
        private void OnReferenceSignalOrXAxisDataChanged(object sender, EventArgs e)
        {
            using (mReferenceSignalDataSeries.SuspendUpdates())
            {
                mReferenceSignalDataSeries.Clear();
                switch (XAxisType)
                {
                    case KnockSignalVsSampleChartXAxisType.Time:
                        if (mModel.ReferenceSignal.Count == mModel.ReferenceSignalTime.Count && mModel.ReferenceSignal.Count > 0)
                            mReferenceSignalDataSeries.Append(mModel.ReferenceSignalTime, new IEnumerable<double>[] { mModel.ReferenceSignal });
                        break;
                    case KnockSignalVsSampleChartXAxisType.CrankAngle:
                        if (mModel.ReferenceSignal.Count == mModel.ReferenceSignalCrankAngle.Count && mModel.ReferenceSignal.Count > 0)
                            mReferenceSignalDataSeries.Append(mModel.ReferenceSignalCrankAngle, new IEnumerable<double>[] { mModel.ReferenceSignal });
                        break;
                    default:
                        if (mModel.ReferenceSignal.Count == mModel.ReferenceSignalSampleNumber.Count && mModel.ReferenceSignal.Count > 0)
                            mReferenceSignalDataSeries.Append(mModel.ReferenceSignalSampleNumber, new IEnumerable<double>[] { mModel.ReferenceSignal });
                        break;
                }
            }
        }

        // Command Handlers
        private bool CanExecuteChangeXAxisTypeCommand(object parameter) { return true; }

        /// <summary>
        /// The command parameter must be a KnockSignalVsSampleChartXAxisType value; any other
        /// parameter throws on the cast.
        /// </summary>
        private void ExecuteChangeXAxisTypeCommand(object parameter) { XAxisType = (KnockSignalVsSampleChartXAxisType)parameter; }

        private bool CanExecuteAddEventCommand(object parameter)
        {
            List<double> eventAngles;
            // Parsing runs on every CanExecute query, and the parsed list is discarded.
            return TryParseEventAngles(out eventAngles);
        }

        private void ExecuteAddEventCommand(object parameter)
        {
            List<double> eventAngles;
            if (TryParseEventAngles(out eventAngles))
            {
                foreach (var angle in eventAngles)
                {
                    // Comparison is exact, so an angle already present is skipped, while 90 and
                    // 90.0000001 become two separate markers.
                    if (!mEventAngles.Any(x => ((double)x.X1) == angle))
                    {
                        // Relative Y from 0 to 1 makes each marker span the full plot height.
                        // Markers are drawn below the data and are disabled for editing.
                        mEventAngles.Add(new VerticalLineAnnotation
                        {
                            X1 = angle,
                            Stroke = new SolidColorBrush(Colors.Black),
                            StrokeThickness = 3,
                            StrokeDashArray = new DoubleCollection(new[] { 5.0 }),
                            CanEditText = false,
                            ShowLabel = false,
                            IsEditable = false,
                            CoordinateMode = SciChart.Charting.Visuals.Annotations.AnnotationCoordinateMode.RelativeY,
                            Y1 = 0d,
                            Y2 = 1d,
                            IsEnabled = false,
                            AnnotationCanvas = SciChart.Charting.Visuals.Annotations.AnnotationCanvas.BelowChart
                        });
                    }
                }
            }
            // Raised even when nothing was added, because the collection instance itself never
            // changes.
            UpdateProperty("EventAngles");
        }

        private bool CanExecuteRemoveEventCommand(object parameter)
        {
            List<double> eventAngles;
            // Requires a parsable entry and at least one marker, but not that any entered angle
            // matches an existing marker.
            return TryParseEventAngles(out eventAngles) && mEventAngles.Count > 0;
        }

        private void ExecuteRemoveEventCommand(object parameter)
        {
            List<double> eventAngles;
            if (TryParseEventAngles(out eventAngles))
            {
                // Iterates a snapshot, so removing markers cannot disturb the enumeration.
                foreach (var annotation in mEventAngles.ToArray())
                {
                    // Matching is exact, as in the add path: entering 90 removes only a marker at
                    // exactly 90.
                    if (eventAngles.Contains((double)annotation.X1))
                    {
                        mEventAngles.Remove(annotation);
                    }
                }
            }
            UpdateProperty("EventAngles");
        }

        private bool CanExecuteClearEventsCommand(object parameter) { return mEventAngles.Count > 0; }

        private void ExecuteClearEventsCommand(object parameter) { mEventAngles.Clear(); }

        // Helpers
        private bool TryParseEventAngles(out List<double> eventAngles)
        {
            // Reads EventAngleValue in one of two forms: start:increment:end, expanded into an
            // inclusive sequence, or a comma-separated list. It returns true only when at least
            // one angle results. Any parse failure is caught, leaving eventAngles null and the
            // result false.
            bool result = false;
            try
            {
                eventAngles = new List<double>();

                if (!string.IsNullOrEmpty(EventAngleValue))
                {
                    // Empty parts are dropped, so a doubled colon such as 0::90:360 still counts
                    // as three parts.
                    var values = EventAngleValue.Split(':').Where(x => !string.IsNullOrEmpty(x));

                    // A range of values was provided
                    if (values.Count() == 3)
                    {
                        // The range form parses with the current culture, unlike the list form
                        // below, which uses the invariant culture.
                        var start = double.Parse(values.ElementAt(0));
                        var increment = double.Parse(values.ElementAt(1));
                        var end = double.Parse(values.ElementAt(2));

                        // Ascending example: 0:90:360 yields 0, 90, 180, 270, 360, with the end
                        // included when it is reached exactly.
                        if (start < end && increment > 0)
                        {
                            while (start <= end)
                            {
                                eventAngles.Add(start);
                                start = start + increment;
                            }

                        }
                        else if (start > end && increment < 0)
                        {
                            // Descending example: 360:-120:0 yields 360, 240, 120, 0. Equal start
                            // and end, a zero step, or a step whose sign points away from the end
                            // yields nothing, so the method returns false.
                            while (start >= end)
                            {
                                eventAngles.Add(start);
                                start = start + increment;
                            }
                        }
                    }
                    // Otherwise comma-separated values were provided
                    else
                    {
                        // Any other part count falls back to the list form. For example, 0:90 has
                        // two parts and becomes the single item 0:90, which fails to parse and
                        // makes the result false.
                        values = EventAngleValue.Split(',').Where(x => !string.IsNullOrEmpty(x));
                        if (values.Count() > 0)
                        {
                            foreach (var value in values)
                            {
                                // Example: 10,20.5,30 gives 10, 20.5 and 30; double.Parse accepts
                                // whitespace around each item.
                                double angle = double.Parse(value, CultureInfo.InvariantCulture);
                                eventAngles.Add(angle);
                            }
                        }
                    }
                }
                // Null or empty text, or text that yields no angles, gives false with an empty
                // list.
                result = eventAngles.Count > 0;
            }
            catch (Exception)
            {
                eventAngles = null;
            }
            return result;
        }

        private string GetEventAnglesString()
        {
            // Joins marker angles with commas in the invariant culture, matching the list form
            // TryParseEventAngles reads back. Markers at 90 and 180.5 give 90,180.5, and no
            // markers give an empty string.
            var sb = new StringBuilder();
            foreach (var annotation in mEventAngles)
            {
                sb.Append(((double)annotation.X1).ToString(CultureInfo.InvariantCulture));
                sb.Append(',');
            }
            return sb.ToString().TrimEnd(',');
        }

        // Public Methods
        public void Update(IEnumerable<float> knockSignal)
        {
            // Null or empty input clears the model's knock signal instead of writing an empty
            // sequence. Otherwise the samples are converted and handed to the double overload,
            // which checks again. Count() enumerates the input before the write, so a lazy
            // sequence is evaluated more than once.
            if (knockSignal == null || knockSignal.Count() == 0)
            {
                mModel.KnockSignal.Clear();
                return;
            }
            Update(knockSignal.Convert<double, float>());
        }

        public void Update(IEnumerable<double> knockSignal)
        {
            if (knockSignal == null || knockSignal.Count() == 0)
            {
                mModel.KnockSignal.Clear();
                return;
            }
            // The chart series are not touched here; this class changes them only when the model
            // raises DataChanged.
            mModel.KnockSignal.Write(knockSignal);
        }

        public void UpdateReference(IEnumerable<float> referenceSignal)
        {
            if (referenceSignal == null || referenceSignal.Count() == 0)
            {
                mModel.ReferenceSignal.Clear();
                return;
            }
            // Applies the same rules as Update to the reference signal.
            UpdateReference(referenceSignal.Convert<double, float>());
        }

        public void UpdateReference(IEnumerable<double> referenceSignal)
        {
            if (referenceSignal == null || referenceSignal.Count() == 0)
            {
                mModel.ReferenceSignal.Clear();
                return;
            }
            mModel.ReferenceSignal.Write(referenceSignal);
        }

        public void Clear() { mModel.Clear(); }

        // ISupportsUserSettings
        public UserSettings GetSettings(string name)
        {
            // Key names here must match those read in RestoreFromSettings. Event angles are stored
            // in the comma-list form so they can be parsed again.
            var settings = new UserSettings { Name = name };
            settings.Write("AutoScaleX", AutoScaleX);
            settings.Write("AutoScaleY", AutoScaleY);
            settings.Write("ShowReferenceSignal", ShowReferenceSignal);
            settings.Write("ShowKnockSignal", ShowKnockSignal);
            settings.Write("XAxisMin", XVisibleRange.Min);
            settings.Write("XAxisMax", XVisibleRange.Max);
            settings.Write("KnockSignalYAxisMin", KnockSignalYVisibleRange.Min);
            settings.Write("KnockSignalYAxisMax", KnockSignalYVisibleRange.Max);
            settings.Write("XAxisType", XAxisType);
            settings.Write("EventAngles", GetEventAnglesString());
            return settings;
        }

        /// <summary>
        /// Each value is restored only if its key exists, otherwise the current value stays. The
        /// auto-scale flags come first because a saved range is applied only when its axis does not
        /// auto-scale. XAxisType goes through the command handler, which rebuilds both series and
        /// zooms to fit.
        /// </summary>
        public void RestoreFromSettings(UserSettings settings)
        {
            // Restore scaling
            if (settings.Exists("AutoScaleX"))
                AutoScaleX = settings.ReadBoolean("AutoScaleX");

            if (settings.Exists("AutoScaleY"))
                AutoScaleY = settings.ReadBoolean("AutoScaleY");

            if (settings.Exists("ShowReferenceSignal"))
                ShowReferenceSignal = settings.ReadBoolean("ShowReferenceSignal");

            if (settings.Exists("ShowKnockSignal"))
                ShowKnockSignal = settings.ReadBoolean("ShowKnockSignal");

            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !AutoScaleX)
            {
                // SetMinMax changes the existing range object and bypasses the setter, so the
                // change must be raised by hand.
                XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty("XVisibleRange");
            }

            if (settings.Exists("KnockSignalYAxisMin") && settings.Exists("KnockSignalYAxisMax") && !AutoScaleY)
            {
                KnockSignalYVisibleRange.SetMinMax(settings.ReadDouble("KnockSignalYAxisMin"), settings.ReadDouble("KnockSignalYAxisMax"));
                UpdateProperty("KnockSignalYVisibleRange");
            }

            // Restore x-axis type
            if (settings.Exists("XAxisType"))
                ExecuteChangeXAxisTypeCommand(settings.ReadEnum<KnockSignalVsSampleChartXAxisType>("XAxisType"));

            // Restore event angles
            mEventAngles.Clear();
            // The markers were cleared just above, even when no EventAngles key exists, so a
            // restore replaces them rather than merging.
            if (settings.Exists("EventAngles"))
            {
                // The saved list also becomes the entry text. An empty saved list fails CanExecute
                // and adds nothing.
                EventAngleValue = settings.ReadString("EventAngles");
                if (CanExecuteAddEventCommand(null))
                    ExecuteAddEventCommand(null);
            }
        }

        // INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for one name. Bindings refresh only when the string matches a
        /// property name exactly.
        /// </summary>
        private void UpdateProperty(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
