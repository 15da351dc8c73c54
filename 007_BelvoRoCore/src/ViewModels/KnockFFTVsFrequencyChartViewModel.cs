/*
 * Turns knock and reference FFT spectra into chart data series, and tracks up to five spectrum
 * bands and their trends for a knock FFT-versus-frequency chart. Callers push spectra through
 * UpdateKnockFFT and UpdateReferenceFFT, which write into the model's channels; the model's
 * DataChanged events then rebuild the live chart series in the two handlers. Band edges arrive
 * through UpdateSpectrumBand, and if a trend metric is selected each band update also appends one
 * point to that band's trend series. Snap commands copy the live series into separate snapped
 * series for comparison. Green theoretical band boxes follow the formula view model. Axis,
 * visibility and start-frequency choices can be saved to and restored from user settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using SciChart.Data.Model;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using System.Windows.Media.Animation;
using System.Windows.Media;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.PointMarkers;
using BelvoRo.Core.Models;
using MotoSim.Common.Settings;
using BelvoRo.Core.Interfaces;
using System.Threading;
using System.Windows.Input;
using MotoSim.Common.Commands;
using System.Windows;
using MotoSim.Common.Extensions;
using System.Windows.Controls;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged by name through UpdateProperty, so every setter and data handler that
    /// changes a derived value, such as the CanShow flags, must also raise that value's name or
    /// bindings go stale.
    /// </summary>
    public sealed class KnockFFTVsFrequencyChartViewModel : INotifyPropertyChanged, ISupportsUserSettings, ISupportsSnapshot
    {
        /// <summary>
        /// Owns the knock and reference frequency and FFT channels, and their DataChanged events
        /// drive the live chart series.
        /// </summary>
        private KnockFFTVsFrequencyChartModel mModel;
        /// <summary>
        /// Live series are rebuilt in full from the model on each change, so they hold only the
        /// latest spectrum.
        /// </summary>
        private IDataSeries<double, double> mKnockFFTDataSeries;
        private IDataSeries<double, double> mReferenceFFTDataSeries;
        /// <summary>
        /// Snapped series hold a copy of the live series taken by the snap command, and only
        /// ClearSnapCommand or a new snap replaces them.
        /// </summary>
        private IDataSeries<double, double> mSnappedKnockFFTDataSeries;
        private IDataSeries<double, double> mSnappedReferenceFFTDataSeries;
        /// <summary>
        /// One trend series per band; x is a running point index and y is the metric picked by
        /// SpectrumBandTrendSelect.
        /// </summary>
        private IDataSeries<double, double> mSpectrumBand1TrendDataSeries;
        private IDataSeries<double, double> mSpectrumBand2TrendDataSeries;
        private IDataSeries<double, double> mSpectrumBand3TrendDataSeries;
        private IDataSeries<double, double> mSpectrumBand4TrendDataSeries;
        private IDataSeries<double, double> mSpectrumBand5TrendDataSeries;
        private SynchronizationContext mUIContext;
        private GenericChartOptionsViewModel mChartOptions;
        private KnockWindowMetricsViewModel mKnockWindowMetricsViewModel;
        private KnockFFTVsFrequencyChartPaletteProvider mKnockFFTPaletteProvider;
        private KnockFFTVsFrequencyChartPaletteProvider mReferenceFFTPaletteProvider;
        private bool mAutoScaleY;
        private bool mAutoScaleX;
        private DoubleRange mXVisibleRange;
        private DoubleRange mYFFTVisibleRange;
        private DoubleRange mYSpectrumBandsVisibleRange;
        private bool mShowSpectrumBandAnnotations;
        private bool mShowSpectrumBandHighlights;
        private bool mShowTheoreticalSpectrumBandHighlights;
        private double mFFTStartFrequency;
        /// <summary>
        /// Count of bands in use; bands with a number above this value are inactive and skipped by
        /// updates and range checks.
        /// </summary>
        private int mNumberOfSpectrumBands;
        private bool mShowKnockFFT;
        private bool mShowReferenceFFT;
        private KnockSpectrumBandChartViewModel mSpectrumBand1;
        private KnockSpectrumBandChartViewModel mSpectrumBand2;
        private KnockSpectrumBandChartViewModel mSpectrumBand3;
        private KnockSpectrumBandChartViewModel mSpectrumBand4;
        private KnockSpectrumBandChartViewModel mSpectrumBand5;
        /// <summary>
        /// Picks which band metric is appended to the trend series; None stops trend points from
        /// being added.
        /// </summary>
        private SpectrumBandTrendSelect mSpectrumBandTrendSelect;
        private TheoreticalKnockSpectrumBandsFormulaViewModel mTheoreticalKnockSpectrumBandsFormulaViewModel;
        /// <summary>
        /// One box per theoretical frequency, kept in the same order as the formula view model's
        /// frequency list.
        /// </summary>
        private AnnotationCollection mTheoreticalKnockSpectrumBandAnnotations;
        private ICommand mSnapCommand;
        private ICommand mClearSnapCommand;
        private ICommand mSetSpectrumBandTrendSelectCommand;

        public ICommand SnapCommand { get { return mSnapCommand; } }
        public ICommand ClearSnapCommand { get { return mClearSnapCommand; } }
        public ICommand SetSpectrumBandTrendSelectCommand { get { return mSetSpectrumBandTrendSelectCommand; } }

        public string Title { get { return "Knock FFT"; } }
        /// <summary>
        /// Builds the label as name plus units in brackets, e.g. name "Frequency" with units "Hz"
        /// gives "Frequency [Hz]".
        /// </summary>
        public string XLabel { get { return mModel.KnockFrequency.Name + " [" + mModel.KnockFrequency.Units + "]"; } }
        /// <summary>
        /// A null channel name gives an empty label rather than null.
        /// </summary>
        public string YLabel { get { return mModel.KnockFFT.Name ?? ""; } }
        public IDataSeries<double, double> KnockFFTDataSeries { get { return mKnockFFTDataSeries; } }
        public IDataSeries<double, double> ReferenceFFTDataSeries { get { return mReferenceFFTDataSeries; } }
        public IDataSeries<double, double> SnappedKnockFFTDataSeries { get { return mSnappedKnockFFTDataSeries; } }
        public IDataSeries<double, double> SnappedReferenceFFTDataSeries { get { return mSnappedReferenceFFTDataSeries; } }
        public IDataSeries<double, double> SpectrumBand1TrendDataSeries { get { return mSpectrumBand1TrendDataSeries; } }
        public IDataSeries<double, double> SpectrumBand2TrendDataSeries { get { return mSpectrumBand2TrendDataSeries; } }
        public IDataSeries<double, double> SpectrumBand3TrendDataSeries { get { return mSpectrumBand3TrendDataSeries; } }
        public IDataSeries<double, double> SpectrumBand4TrendDataSeries { get { return mSpectrumBand4TrendDataSeries; } }
        public IDataSeries<double, double> SpectrumBand5TrendDataSeries { get { return mSpectrumBand5TrendDataSeries; } }
        public GenericChartOptionsViewModel ChartOptions { get { return mChartOptions; } }

        public bool ShowKnockFFT
        {
            get
            {
                return mShowKnockFFT;
            }
            // The CanShow flags combine this flag with the data counts, so their names are raised
            // here as well.
            set
            {
                mShowKnockFFT = value;
                UpdateProperty("ShowKnockFFT");
                UpdateProperty("CanShowKnockFFT");
                UpdateProperty("CanShowSnappedKnockFFT");
            }
        }
        public bool ShowReferenceFFT
        {
            get
            {
                return mShowReferenceFFT;
            }
            // Same pattern as ShowKnockFFT: the dependent CanShow flags for the reference and
            // snapped reference series are raised too.
            set
            {
                mShowReferenceFFT = value;
                UpdateProperty("ShowReferenceFFT");
                UpdateProperty("CanShowReferenceFFT");
                UpdateProperty("CanShowSnappedReferenceFFT");
            }
        }
        public SpectrumBandTrendSelect SpectrumBandTrendSelect
        {
            get
            {
                return mSpectrumBandTrendSelect;
            }
            // Changing the metric clears all five trend series so that points of different metrics
            // never share one line.
            set
            {
                mSpectrumBandTrendSelect = value;
                // Each clear runs inside SuspendUpdates so the chart redraws once when the block
                // ends rather than on every change.
                using (mSpectrumBand1TrendDataSeries.SuspendUpdates())
                    mSpectrumBand1TrendDataSeries.Clear();
                using (mSpectrumBand2TrendDataSeries.SuspendUpdates())
                    mSpectrumBand2TrendDataSeries.Clear();
                using (mSpectrumBand3TrendDataSeries.SuspendUpdates())
                    mSpectrumBand3TrendDataSeries.Clear();
                using (mSpectrumBand4TrendDataSeries.SuspendUpdates())
                    mSpectrumBand4TrendDataSeries.Clear();
                using (mSpectrumBand5TrendDataSeries.SuspendUpdates())
                    mSpectrumBand5TrendDataSeries.Clear();
                // Notification comes after the clears, so anything bound to the selection sees
                // empty trend series.
                UpdateProperty("SpectrumBandTrendSelect");
            }
        }
        public bool AutoScaleY
        {
            get
            {
                return mAutoScaleY;
            }
            // AutoRangeY is derived from this flag, so its name is raised too, letting the bound
            // axis pick up the new mode.
            set
            {
                mAutoScaleY = value;
                UpdateProperty("AutoScaleY");
                UpdateProperty("AutoRangeY");
            }
        }
        /// <summary>
        /// Maps the flag to the chart's range mode: true gives AutoRange.Always and false gives
        /// AutoRange.Never, so the axis then keeps YFFTVisibleRange.
        /// </summary>
        public AutoRange AutoRangeY
        {
            get
            {
                return mAutoScaleY ? AutoRange.Always : AutoRange.Never;
            }
        }
        public bool AutoScaleX
        {
            get
            {
                return mAutoScaleX;
            }
            // Raises AutoRangeX as well, since that value is computed from this flag.
            set
            {
                mAutoScaleX = value;
                UpdateProperty("AutoScaleX");
                UpdateProperty("AutoRangeX");
            }
        }
        /// <summary>
        /// true gives AutoRange.Always and false gives AutoRange.Never, where the axis keeps
        /// XVisibleRange.
        /// </summary>
        public AutoRange AutoRangeX
        {
            get
            {
                return mAutoScaleX ? AutoRange.Always : AutoRange.Never;
            }
        }
        /// <summary>
        /// Replacing the range object raises the change, but RestoreFromSettings changes the
        /// existing object in place and then raises the name itself.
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
        public DoubleRange YFFTVisibleRange
        {
            get
            {
                return mYFFTVisibleRange;
            }
            set
            {
                mYFFTVisibleRange = value;
                UpdateProperty("YFFTVisibleRange");
            }
        }
        public DoubleRange YSpectrumBandsVisibleRange
        {
            get
            {
                return mYSpectrumBandsVisibleRange;
            }
            set
            {
                mYSpectrumBandsVisibleRange = value;
                UpdateProperty("YSpectrumBandsVisibleRange");
            }
        }
        public bool ShowSpectrumBandAnnotations
        {
            get
            {
                return mShowSpectrumBandAnnotations;
            }
            set
            {
                mShowSpectrumBandAnnotations = value;
                UpdateProperty("ShowSpectrumBandAnnotations");
            }
        }
        public bool ShowSpectrumBandHighlights
        {
            get
            {
                return mShowSpectrumBandHighlights;
            }
            set
            {
                mShowSpectrumBandHighlights = value;
                UpdateProperty("ShowSpectrumBandHighlights");
            }
        }
        public bool ShowTheoreticalSpectrumBandHighlights
        {
            get
            {
                return mShowTheoreticalSpectrumBandHighlights;
            }
            // Reruns UpdateTheoreticalKnockSpectrumBands before notifying, so the boxes match the
            // formula view model's current frequencies.
            set
            {
                mShowTheoreticalSpectrumBandHighlights = value;
                UpdateTheoreticalKnockSpectrumBands();
                UpdateProperty("ShowTheoreticalSpectrumBandHighlights");
            }
        }
        public double FFTStartFrequency
        {
            get
            {
                return mFFTStartFrequency;
            }
            set
            {
                mFFTStartFrequency = value;
                UpdateProperty("FFTStartFrequency");
            }
        }
        public KnockWindowMetricsViewModel KnockWindowMetrics { get { return mKnockWindowMetricsViewModel; } }
        /// <summary>
        /// Setter is private and callers go through UpdateNumberKnockSpectrumBands.
        /// </summary>
        public int NumberOfSpectrumBands
        {
            get
            {
                return mNumberOfSpectrumBands;
            }
            // Activates the first N bands and deactivates the rest. E.g. 3 makes bands 1 to 3
            // active and 4 and 5 inactive; 0 or a negative value deactivates all five, and any
            // value above 5 activates all of them.
            private set
            {
                mNumberOfSpectrumBands = value;
                mSpectrumBand1.IsActive = value >= 1;
                mSpectrumBand2.IsActive = value >= 2;
                mSpectrumBand3.IsActive = value >= 3;
                mSpectrumBand4.IsActive = value >= 4;
                mSpectrumBand5.IsActive = value >= 5;
                UpdateProperty("NumberOfSpectrumBands");
            }
        }
        public KnockSpectrumBandChartViewModel SpectrumBand1 { get { return mSpectrumBand1; } }
        public KnockSpectrumBandChartViewModel SpectrumBand2 { get { return mSpectrumBand2; } }
        public KnockSpectrumBandChartViewModel SpectrumBand3 { get { return mSpectrumBand3; } }
        public KnockSpectrumBandChartViewModel SpectrumBand4 { get { return mSpectrumBand4; } }
        public KnockSpectrumBandChartViewModel SpectrumBand5 { get { return mSpectrumBand5; } }
        public KnockFFTVsFrequencyChartPaletteProvider KnockFFTPaletteProvider { get { return mKnockFFTPaletteProvider; } }
        public KnockFFTVsFrequencyChartPaletteProvider ReferenceFFTPaletteProvider { get { return mReferenceFFTPaletteProvider; } }
        /// <summary>
        /// True only when the live series has points and the user has chosen to show it; the
        /// snapped and reference variants follow the same rule.
        /// </summary>
        public bool CanShowKnockFFT { get { return mKnockFFTDataSeries.Count > 0 && mShowKnockFFT == true; } }
        public bool CanShowReferenceFFT { get { return mReferenceFFTDataSeries.Count > 0 && mShowReferenceFFT == true; } }
        public bool CanShowSnappedKnockFFT { get { return mSnappedKnockFFTDataSeries.Count > 0 && mShowKnockFFT == true; } }
        public bool CanShowSnappedReferenceFFT { get { return mSnappedReferenceFFTDataSeries.Count > 0 && mShowReferenceFFT == true; } }
        public AnnotationCollection TheoreticalKnockSpectrumBandBoxAnnotations { get { return mTheoreticalKnockSpectrumBandAnnotations; } }

        /// <summary>
        /// Subscribes to the formula view model, the chart options and the model channels. It sets
        /// defaults and then builds the theoretical band boxes once.
        /// </summary>
        public KnockFFTVsFrequencyChartViewModel(GenericChartOptionsViewModel chartOptions, KnockWindowMetricsViewModel knockWindowMetrics,
            TheoreticalKnockSpectrumBandsFormulaViewModel tksbViewModel)
        {
            // The model is created here and not injected, so its channels are private to this view
            // model.
            mModel = new KnockFFTVsFrequencyChartModel(35);
            mKnockWindowMetricsViewModel = knockWindowMetrics;
            mTheoreticalKnockSpectrumBandsFormulaViewModel = tksbViewModel;
            // Any property change on the formula view model triggers a rebuild or move of the
            // theoretical boxes, whatever the property is.
            mTheoreticalKnockSpectrumBandsFormulaViewModel.PropertyChanged += OnTheoreticalKnockSpectrumBandsViewModelPropertyChanged;
            mChartOptions = chartOptions;
            // Zoom-extents requests from the shared chart options are handled by
            // OnChartOptionsZoomExtentsRequested.
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;
            mUIContext = SynchronizationContext.Current;
            // Both channels of a pair feed one handler, which checks that their lengths agree
            // before plotting.
            mModel.KnockFrequency.DataChanged += OnKnockFFTOrFrequencyDataChanged;
            mModel.KnockFFT.DataChanged += OnKnockFFTOrFrequencyDataChanged;
            mModel.ReferenceFrequency.DataChanged += OnReferenceFFTOrFrequencyDataChanged;
            mModel.ReferenceFFT.DataChanged += OnReferenceFFTOrFrequencyDataChanged;
            // The FFT and snapped series accept unsorted x values, so a spectrum whose frequencies
            // are not ascending can still be appended.
            mKnockFFTDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = true
            };
            mReferenceFFTDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = true
            };
            mSnappedKnockFFTDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = true
            };
            mSnappedReferenceFFTDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = true
            };
            // Trend series keep sorted data; this holds because their x is always Count + 1, which
            // rises by one on each point.
            mSpectrumBand1TrendDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = false,
                SeriesName = "Band #1"
            };
            mSpectrumBand2TrendDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = false,
                SeriesName = "Band #2"
            };
            mSpectrumBand3TrendDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = false,
                SeriesName = "Band #3"
            };
            mSpectrumBand4TrendDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = false,
                SeriesName = "Band #4"
            };
            mSpectrumBand5TrendDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = false,
                SeriesName = "Band #5"
            };
            // Defaults are written to fields and not through setters, so no change notifications
            // are raised during construction.
            mAutoScaleY = true;
            mAutoScaleX = true;
            // Initial ranges are 0 to 11000 on x and 0 to 100 on both y axes; they matter only
            // while auto-scale is off.
            mXVisibleRange = new DoubleRange(0, 11000);
            mYFFTVisibleRange = new DoubleRange(0, 100);
            mYSpectrumBandsVisibleRange = new DoubleRange(0, 100);
            mShowSpectrumBandAnnotations = true;
            mShowSpectrumBandHighlights = true;
            mFFTStartFrequency = 1000;
            mSpectrumBand1 = new KnockSpectrumBandChartViewModel();
            mSpectrumBand2 = new KnockSpectrumBandChartViewModel();
            mSpectrumBand3 = new KnockSpectrumBandChartViewModel();
            mSpectrumBand4 = new KnockSpectrumBandChartViewModel();
            mSpectrumBand5 = new KnockSpectrumBandChartViewModel();
            // Must run after all five band view models exist, because the setter writes IsActive
            // on each of them and would throw on a null band.
            NumberOfSpectrumBands = 0;
            // Both palette providers get this view model and a quarter-opaque brush (alpha 64 of
            // 255) as their disabled brush; the two brushes differ only in colour.
            mKnockFFTPaletteProvider = new KnockFFTVsFrequencyChartPaletteProvider(this)
            {
                DisabledBrush = new SolidColorBrush(new Color()
                {
                    R = 30,
                    G = 144,
                    B = 255,
                    A = 64
                })
            };
            mReferenceFFTPaletteProvider = new KnockFFTVsFrequencyChartPaletteProvider(this)
            {
                DisabledBrush = new SolidColorBrush(new Color()
                {
                    R = 178,
                    G = 34,
                    B = 34,
                    A = 64
                })
            };
            mShowReferenceFFT = true;
            mShowKnockFFT = true;
            mSnapCommand = new RelayCommand(ExecuteSnapCommand, CanExecuteSnapCommand);
            mClearSnapCommand = new RelayCommand(ExecuteClearSnapCommand, CanExecuteClearSnapCommand);
            mSetSpectrumBandTrendSelectCommand = new RelayCommand(ExecuteSetSpectrumBandTrendSelect, CanExecuteSetSpectrumBandTrendSelect);
            // Set on the field, because the property setter would also clear the trend series and
            // raise a notification.
            mSpectrumBandTrendSelect = BelvoRo.Core.ViewModels.SpectrumBandTrendSelect.None;
            // The collection must exist before the next call, which reads its Count.
            mTheoreticalKnockSpectrumBandAnnotations = new AnnotationCollection();
            UpdateTheoreticalKnockSpectrumBands();
        }

        private void OnTheoreticalKnockSpectrumBandsViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateTheoreticalKnockSpectrumBands();
        }

        /// <summary>
        /// Asks the surface that holds the knock series to zoom all axes to fit its data.
        /// </summary>
        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            mKnockFFTDataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
        }

        /// <summary>
        /// Rebuilds the live knock series from the model each time either the knock frequency or
        /// the knock FFT channel changes.
        /// </summary>
        private void OnKnockFFTOrFrequencyDataChanged(object sender, EventArgs e)
        {
            using (mKnockFFTDataSeries.SuspendUpdates())
            {
                mKnockFFTDataSeries.Clear();
                // Plots only when both channels have the same, non-zero length. E.g. after the
                // frequency channel gets 512 values while the FFT channel still has 256, the
                // series stays empty until the FFT catches up.
                if (mModel.KnockFFT.Count == mModel.KnockFrequency.Count && mModel.KnockFFT.Count > 0)
                {
                    mKnockFFTDataSeries.Append(mModel.KnockFrequency, mModel.KnockFFT);
                }
                // Raised inside the suspend block, before the chart redraws, because the count
                // that CanShowKnockFFT reads has already changed.
                UpdateProperty("CanShowKnockFFT");
            }
        }

        /// <summary>
        /// Same rebuild as the knock handler, applied to the reference channels and series.
        /// </summary>
        private void OnReferenceFFTOrFrequencyDataChanged(object sender, EventArgs e)
        {
            using (mReferenceFFTDataSeries.SuspendUpdates())
            {
                mReferenceFFTDataSeries.Clear();
                if (mModel.ReferenceFFT.Count == mModel.ReferenceFrequency.Count && mModel.ReferenceFFT.Count > 0)
                {
                    mReferenceFFTDataSeries.Append(mModel.ReferenceFrequency, mModel.ReferenceFFT);
                }
                UpdateProperty("CanShowReferenceFFT");
            }
        }

        /// <summary>
        /// Snap is available when at least one live series has data.
        /// </summary>
        private bool CanExecuteSnapCommand(object parameter)
        {
            return mKnockFFTDataSeries.Count > 0 || mReferenceFFTDataSeries.Count > 0;
        }

        /// <summary>
        /// Each live series is copied only if it is non-empty. E.g. a snap taken with only
        /// reference data replaces the snapped reference and keeps the earlier snapped knock
        /// series.
        /// </summary>
        private void ExecuteSnapCommand(object parameter)
        {
            if (mKnockFFTDataSeries.Count > 0)
            {
                using (mSnappedKnockFFTDataSeries.SuspendUpdates())
                {
                    mSnappedKnockFFTDataSeries.Clear();
                    // Copies the live x and y values, so later live updates leave the snapped
                    // series unchanged.
                    mSnappedKnockFFTDataSeries.Append(mKnockFFTDataSeries.XValues, mKnockFFTDataSeries.YValues);
                }
            }
            if (mReferenceFFTDataSeries.Count > 0)
            {
                using (mSnappedReferenceFFTDataSeries.SuspendUpdates())
                {
                    mSnappedReferenceFFTDataSeries.Clear();
                    mSnappedReferenceFFTDataSeries.Append(mReferenceFFTDataSeries.XValues, mReferenceFFTDataSeries.YValues);
                }
            }
            // Both snapped CanShow flags are raised whatever was copied, since their counts may
            // have changed.
            UpdateProperty("CanShowSnappedKnockFFT");
            UpdateProperty("CanShowSnappedReferenceFFT");
        }

        private bool CanExecuteClearSnapCommand(object parameter)
        {
            return mSnappedKnockFFTDataSeries.Count > 0 || mSnappedReferenceFFTDataSeries.Count > 0;
        }

        /// <summary>
        /// Empties both snapped series; each is cleared inside its own suspend block.
        /// </summary>
        private void ExecuteClearSnapCommand(object parameter)
        {
            using (mSnappedKnockFFTDataSeries.SuspendUpdates())
                mSnappedKnockFFTDataSeries.Clear();
            using (mSnappedReferenceFFTDataSeries.SuspendUpdates())
                mSnappedReferenceFFTDataSeries.Clear();
            UpdateProperty("CanShowSnappedKnockFFT");
            UpdateProperty("CanShowSnappedReferenceFFT");
        }

        /// <summary>
        /// Allows the command only when its parameter is a SpectrumBandTrendSelect value, which is
        /// what the cast in ExecuteSetSpectrumBandTrendSelect expects.
        /// </summary>
        private bool CanExecuteSetSpectrumBandTrendSelect(object parameter)
        {
            return parameter is SpectrumBandTrendSelect;
        }

        private void ExecuteSetSpectrumBandTrendSelect(object parameter)
        {
            // Goes through the property so the trend series are cleared and the change is raised.
            this.SpectrumBandTrendSelect = (SpectrumBandTrendSelect)parameter;
        }

        /// <summary>
        /// Appends one point to the trend series of the given band. x is the next index and y is
        /// the band's selected metric, with a missing value stored as 0. E.g. a trend series
        /// holding 4 points gets a point at x = 5. Band numbers outside 1 to 5, or a selection of
        /// None, append nothing.
        /// </summary>
        private void UpdateSpectrumBandTrendSeries(int bandNumber)
        {
            switch (bandNumber)
            {
                case 1:
                    using (mSpectrumBand1TrendDataSeries.SuspendUpdates())
                    {
                        switch (this.SpectrumBandTrendSelect)
                        {
                            case SpectrumBandTrendSelect.Mean:
                                mSpectrumBand1TrendDataSeries.Append(mSpectrumBand1TrendDataSeries.Count + 1, mSpectrumBand1.Mean.GetValueOrDefault(0));
                                break;
                            case SpectrumBandTrendSelect.Integral:
                                mSpectrumBand1TrendDataSeries.Append(mSpectrumBand1TrendDataSeries.Count + 1, mSpectrumBand1.Integral.GetValueOrDefault(0));
                                break;
                            case SpectrumBandTrendSelect.Peak:
                                mSpectrumBand1TrendDataSeries.Append(mSpectrumBand1TrendDataSeries.Count + 1, mSpectrumBand1.Peak.GetValueOrDefault(0));
                                break;
                        }
                    }
                    break;
                case 2:
                    using (mSpectrumBand2TrendDataSeries.SuspendUpdates())
                    {
                        switch (this.SpectrumBandTrendSelect)
                        {
                            case SpectrumBandTrendSelect.Mean:
                                mSpectrumBand2TrendDataSeries.Append(mSpectrumBand2TrendDataSeries.Count + 1, mSpectrumBand2.Mean.GetValueOrDefault(0));
                                break;
                            case SpectrumBandTrendSelect.Integral:
                                mSpectrumBand2TrendDataSeries.Append(mSpectrumBand2TrendDataSeries.Count + 1, mSpectrumBand2.Integral.GetValueOrDefault(0));
                                break;
                            case SpectrumBandTrendSelect.Peak:
                                mSpectrumBand2TrendDataSeries.Append(mSpectrumBand2TrendDataSeries.Count + 1, mSpectrumBand2.Peak.GetValueOrDefault(0));
                                break;
                        }
                    }
                    break;
                case 3:
                    using (mSpectrumBand3TrendDataSeries.SuspendUpdates())
                    {
                        switch (this.SpectrumBandTrendSelect)
                        {
                            case SpectrumBandTrendSelect.Mean:
                                mSpectrumBand3TrendDataSeries.Append(mSpectrumBand3TrendDataSeries.Count + 1, mSpectrumBand3.Mean.GetValueOrDefault(0));
                                break;
                            case SpectrumBandTrendSelect.Integral:
                                mSpectrumBand3TrendDataSeries.Append(mSpectrumBand3TrendDataSeries.Count + 1, mSpectrumBand3.Integral.GetValueOrDefault(0));
                                break;
                            case SpectrumBandTrendSelect.Peak:
                                mSpectrumBand3TrendDataSeries.Append(mSpectrumBand3TrendDataSeries.Count + 1, mSpectrumBand3.Peak.GetValueOrDefault(0));
                                break;
                        }
                    }
                    break;
                case 4:
                    using (mSpectrumBand4TrendDataSeries.SuspendUpdates())
                    {
                        switch (this.SpectrumBandTrendSelect)
                        {
                            case SpectrumBandTrendSelect.Mean:
                                mSpectrumBand4TrendDataSeries.Append(mSpectrumBand4TrendDataSeries.Count + 1, mSpectrumBand4.Mean.GetValueOrDefault(0));
                                break;
                            case SpectrumBandTrendSelect.Integral:
                                mSpectrumBand4TrendDataSeries.Append(mSpectrumBand4TrendDataSeries.Count + 1, mSpectrumBand4.Integral.GetValueOrDefault(0));
                                break;
                            case SpectrumBandTrendSelect.Peak:
                                mSpectrumBand4TrendDataSeries.Append(mSpectrumBand4TrendDataSeries.Count + 1, mSpectrumBand4.Peak.GetValueOrDefault(0));
                                break;
                        }
                    }
                    break;
                case 5:
                    using (mSpectrumBand5TrendDataSeries.SuspendUpdates())
                    {
                        switch (this.SpectrumBandTrendSelect)
                        {
                            case SpectrumBandTrendSelect.Mean:
                                mSpectrumBand5TrendDataSeries.Append(mSpectrumBand5TrendDataSeries.Count + 1, mSpectrumBand5.Mean.GetValueOrDefault(0));
                                break;
                            case SpectrumBandTrendSelect.Integral:
                                mSpectrumBand5TrendDataSeries.Append(mSpectrumBand5TrendDataSeries.Count + 1, mSpectrumBand5.Integral.GetValueOrDefault(0));
                                break;
                            case SpectrumBandTrendSelect.Peak:
                                mSpectrumBand5TrendDataSeries.Append(mSpectrumBand5TrendDataSeries.Count + 1, mSpectrumBand5.Peak.GetValueOrDefault(0));
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// When the number of theoretical frequencies changes, rebuilds every box; otherwise moves
        /// the existing boxes, so the annotation objects already bound to the chart stay in place.
        /// </summary>
        private void UpdateTheoreticalKnockSpectrumBands()
        {
            // Compares counts only; a list of the same length with new values takes the else
            // branch and moves the boxes.
            if (mTheoreticalKnockSpectrumBandAnnotations.Count != mTheoreticalKnockSpectrumBandsFormulaViewModel.TheoreticalFrequencies.Count())
            {
                mTheoreticalKnockSpectrumBandAnnotations.Clear();
                foreach (double frequency in mTheoreticalKnockSpectrumBandsFormulaViewModel.TheoreticalFrequencies)
                {
                    // Each box spans 100 on each side of its frequency, e.g. 6000 gives 5900 to
                    // 6100. RelativeY with Y1 = 0 and Y2 = 1 fills the full plot height whatever
                    // the y range is. The fill has an alpha of 51 of 255.
                    BoxAnnotation annotation = new BoxAnnotation
                    {
                        IsHidden = false,
                        CoordinateMode = AnnotationCoordinateMode.RelativeY,
                        X1 = frequency - 100d,
                        X2 = frequency + 100d,
                        Y1 = 0.0d,
                        Y2 = 1.0d,
                        CanEditText = false,
                        Background = new SolidColorBrush(new Color() { A = 51, B = 0, R = 0, G = 255 })
                    };
                    mTheoreticalKnockSpectrumBandAnnotations.Add(annotation);
                }
            }
            else
            {
                // Matches boxes to frequencies by index, which relies on the count check above to
                // keep the two lists the same length.
                for (int i = 0; i < mTheoreticalKnockSpectrumBandsFormulaViewModel.TheoreticalFrequencies.Count(); ++i)
                {
                    double frequency = mTheoreticalKnockSpectrumBandsFormulaViewModel.TheoreticalFrequencies.ElementAt(i);
                    IAnnotation annotation = mTheoreticalKnockSpectrumBandAnnotations[i];
                    annotation.X1 = frequency - 100d;
                    annotation.X2 = frequency + 100d;
                }
            }
        }

        /// <summary>
        /// Writes the spectrum into the model, where the DataChanged handlers rebuild the live
        /// series, and then hands the same data to each active band.
        /// </summary>
        public void UpdateKnockFFT(IEnumerable<double> frequency, IEnumerable<double> fft)
        {
            mModel.KnockFrequency.Write(frequency);
            mModel.KnockFFT.Write(fft);
            // Each case updates bands 1 to N. A band count of 0, or one outside 1 to 5, updates no
            // band while the FFT is still stored.
            switch (this.NumberOfSpectrumBands)
            {
                case 1:
                    mSpectrumBand1.Update(frequency, fft);
                    break;
                case 2:
                    mSpectrumBand1.Update(frequency, fft);
                    mSpectrumBand2.Update(frequency, fft);
                    break;
                case 3:
                    mSpectrumBand1.Update(frequency, fft);
                    mSpectrumBand2.Update(frequency, fft);
                    mSpectrumBand3.Update(frequency, fft);
                    break;
                case 4:
                    mSpectrumBand1.Update(frequency, fft);
                    mSpectrumBand2.Update(frequency, fft);
                    mSpectrumBand3.Update(frequency, fft);
                    mSpectrumBand4.Update(frequency, fft);
                    break;
                case 5:
                    mSpectrumBand1.Update(frequency, fft);
                    mSpectrumBand2.Update(frequency, fft);
                    mSpectrumBand3.Update(frequency, fft);
                    mSpectrumBand4.Update(frequency, fft);
                    mSpectrumBand5.Update(frequency, fft);
                    break;
            }
        }

        /// <summary>
        /// Converts float input to double with the Convert extension and then runs the double
        /// overload.
        /// </summary>
        public void UpdateKnockFFT(IEnumerable<float> frequency, IEnumerable<float> fft)
        {
            this.UpdateKnockFFT(frequency.Convert<double, float>(), fft.Convert<double, float>());
        }

        /// <summary>
        /// Stores the reference spectrum only; the bands and their trends are computed from the
        /// knock spectrum alone.
        /// </summary>
        public void UpdateReferenceFFT(IEnumerable<double> frequency, IEnumerable<double> fft)
        {
            mModel.ReferenceFrequency.Write(frequency);
            mModel.ReferenceFFT.Write(fft);
        }

        public void UpdateReferenceFFT(IEnumerable<float> frequency, IEnumerable<float> fft)
        {
            this.UpdateReferenceFFT(frequency.Convert<double, float>(), fft.Convert<double, float>());
        }

        /// <summary>
        /// Clears the model only; the chart series change only through the model's DataChanged
        /// handlers.
        /// </summary>
        public void Clear()
        {
            mModel.Clear();
        }

        /// <summary>
        /// Sets the count only when it differs, so an unchanged count causes no IsActive writes and
        /// no notification.
        /// </summary>
        public void UpdateNumberKnockSpectrumBands(int numberOfBands)
        {
            if (this.NumberOfSpectrumBands != numberOfBands)
            {
                this.NumberOfSpectrumBands = numberOfBands;
            }
        }

        /// <summary>
        /// Updates one band's edges and, if a trend metric is selected, appends a trend point for
        /// that band.
        /// </summary>
        public void UpdateSpectrumBand(int bandNumber, IEnumerable<float> band)
        {
            // Null or fewer than two values are ignored, so neither the band nor its trend series
            // changes.
            if (band == null || band.Count() < 2)
            {
                return;
            }
            switch (bandNumber)
            {
                case 1:
                    mSpectrumBand1.UpdateBand(band);
                    break;
                case 2:
                    mSpectrumBand2.UpdateBand(band);
                    break;
                case 3:
                    mSpectrumBand3.UpdateBand(band);
                    break;
                case 4:
                    mSpectrumBand4.UpdateBand(band);
                    break;
                case 5:
                    mSpectrumBand5.UpdateBand(band);
                    break;
            }
            // The trend point uses the band's metrics as they are after the edge update above.
            if (this.SpectrumBandTrendSelect != SpectrumBandTrendSelect.None)
            {
                UpdateSpectrumBandTrendSeries(bandNumber);
            }
        }

        /// <summary>
        /// Tests whether a frequency lies inside any active band. Index 0 of a band is treated as
        /// its lower bound and index 1 as its upper bound, both inclusive.
        /// </summary>
        public bool IsFrequencyInSpectrumBand(double frequency)
        {
            // With no bands in use, every frequency counts as inside.
            if (this.NumberOfSpectrumBands == 0)
            {
                return true;
            }
            switch (this.NumberOfSpectrumBands)
            {
                case 1:
                    return frequency >= this.mSpectrumBand1[0] && frequency <= mSpectrumBand1[1];
                case 2:
                    // E.g. with band 1 at [5000, 7000] and band 2 at [9000, 10000], 7000 and 9500
                    // return true and 8000 returns false.
                    return (frequency >= this.mSpectrumBand1[0] && frequency <= mSpectrumBand1[1])
                        || (frequency >= this.mSpectrumBand2[0] && frequency <= mSpectrumBand2[1]);
                case 3:
                    return (frequency >= this.mSpectrumBand1[0] && frequency <= mSpectrumBand1[1])
                        || (frequency >= this.mSpectrumBand2[0] && frequency <= mSpectrumBand2[1])
                        || (frequency >= this.mSpectrumBand3[0] && frequency <= mSpectrumBand3[1]);
                case 4:
                    return (frequency >= this.mSpectrumBand1[0] && frequency <= mSpectrumBand1[1])
                        || (frequency >= this.mSpectrumBand2[0] && frequency <= mSpectrumBand2[1])
                        || (frequency >= this.mSpectrumBand3[0] && frequency <= mSpectrumBand3[1])
                        || (frequency >= this.mSpectrumBand4[0] && frequency <= mSpectrumBand4[1]);
                case 5:
                    return (frequency >= this.mSpectrumBand1[0] && frequency <= mSpectrumBand1[1])
                        || (frequency >= this.mSpectrumBand2[0] && frequency <= mSpectrumBand2[1])
                        || (frequency >= this.mSpectrumBand3[0] && frequency <= mSpectrumBand3[1])
                        || (frequency >= this.mSpectrumBand4[0] && frequency <= mSpectrumBand4[1])
                        || (frequency >= this.mSpectrumBand5[0] && frequency <= mSpectrumBand5[1]);
            }
            // Reached only for a negative band count or a count above 5, and then no frequency
            // counts as inside.
            return false;
        }

        /// <summary>
        /// Saves 14 keys: both auto-scale flags, min and max for each of the three axes, four
        /// visibility flags and the FFT start frequency. The axis ranges are saved even while
        /// auto-scale is on.
        /// </summary>
        public UserSettings GetSettings(string name)
        {
            UserSettings settings = new UserSettings
            {
                Name = name
            };
            settings.Write("AutoScaleX", this.AutoScaleX);
            settings.Write("AutoScaleY", this.AutoScaleY);
            settings.Write("XAxisMin", this.XVisibleRange.Min);
            settings.Write("XAxisMax", this.XVisibleRange.Max);
            settings.Write("YFFTAxisMin", this.YFFTVisibleRange.Min);
            settings.Write("YFFTAxisMax", this.YFFTVisibleRange.Max);
            settings.Write("YSpectrumBandsAxisMin", this.YSpectrumBandsVisibleRange.Min);
            settings.Write("YSpectrumBandsAxisMax", this.YSpectrumBandsVisibleRange.Max);
            settings.Write("ShowReferenceFFT", this.ShowReferenceFFT);
            settings.Write("ShowKnockFFT", this.ShowKnockFFT);
            settings.Write("ShowSpectrumBandAnnotations", this.ShowSpectrumBandAnnotations);
            settings.Write("ShowSpectrumBandHighlights", this.ShowSpectrumBandHighlights);
            settings.Write("ShowTheoreticalSpectrumBandHighlights", this.ShowTheoreticalSpectrumBandHighlights);
            settings.Write("FFTStartFrequency", this.FFTStartFrequency);
            return settings;
        }

        /// <summary>
        /// Each key is optional and a missing key leaves the current value. The order matters,
        /// because the auto-scale flags are restored first and decide whether the saved ranges are
        /// applied.
        /// </summary>
        public void RestoreFromSettings(UserSettings settings)
        {
            if (settings.Exists("AutoScaleX"))
            {
                this.AutoScaleX = settings.ReadBoolean("AutoScaleX");
            }
            if (settings.Exists("AutoScaleY"))
            {
                this.AutoScaleY = settings.ReadBoolean("AutoScaleY");
            }
            // A saved range is applied only when both its min and max exist and auto-scale for
            // that axis is off.
            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && this.AutoScaleX == false)
            {
                // The range object is changed in place through SetMinMax, so the setter does not
                // run and the change is raised by hand on the next line.
                this.XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty("XVisibleRange");
            }
            if (settings.Exists("YFFTAxisMin") && settings.Exists("YFFTAxisMax") && this.AutoScaleY == false)
            {
                this.YFFTVisibleRange.SetMinMax(settings.ReadDouble("YFFTAxisMin"), settings.ReadDouble("YFFTAxisMax"));
                UpdateProperty("YFFTVisibleRange");
            }
            // The spectrum-band y range is tied to AutoScaleY, the same flag as the FFT y range.
            if (settings.Exists("YSpectrumBandsAxisMin") && settings.Exists("YSpectrumBandsAxisMax") && this.AutoScaleY == false)
            {
                this.YSpectrumBandsVisibleRange.SetMinMax(settings.ReadDouble("YSpectrumBandsAxisMin"), settings.ReadDouble("YSpectrumBandsAxisMax"));
                UpdateProperty("YSpectrumBandsVisibleRange");
            }
            if (settings.Exists("ShowReferenceFFT"))
            {
                this.ShowReferenceFFT = settings.ReadBoolean("ShowReferenceFFT");
            }
            if (settings.Exists("ShowKnockFFT"))
            {
                this.ShowKnockFFT = settings.ReadBoolean("ShowKnockFFT");
            }
            if (settings.Exists("ShowSpectrumBandAnnotations"))
            {
                this.ShowSpectrumBandAnnotations = settings.ReadBoolean("ShowSpectrumBandAnnotations");
            }
            if (settings.Exists("ShowSpectrumBandHighlights"))
            {
                this.ShowSpectrumBandHighlights = settings.ReadBoolean("ShowSpectrumBandHighlights");
            }
            if (settings.Exists("ShowTheoreticalSpectrumBandHighlights"))
            {
                // Goes through the setter, so restoring this flag also refreshes the theoretical
                // boxes.
                this.ShowTheoreticalSpectrumBandHighlights = settings.ReadBoolean("ShowTheoreticalSpectrumBandHighlights");
            }
            if (settings.Exists("FFTStartFrequency"))
            {
                this.FFTStartFrequency = settings.ReadDouble("FFTStartFrequency");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name when there is at least one subscriber; with
        /// none, the call does nothing.
        /// </summary>
        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
