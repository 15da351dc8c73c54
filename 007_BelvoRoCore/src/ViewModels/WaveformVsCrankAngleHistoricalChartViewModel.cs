/*
 * Keeps a rolling history of up to ten waveform-versus-crank-angle traces on one SciChart surface.
 * Ten line series and ten matching metrics objects are created once and reused as a ring buffer:
 * each Update fills the slot at the current index and, when the data is usable, advances the index
 * modulo History. Line colour comes from the sensor number, and selecting a line on the chart
 * publishes that slot's metrics and a translucent copy of its colour. Axis scaling, visible ranges
 * and the history length are persisted through GetSettings and RestoreFromSettings.
 */
using System;
using MotoSim.Common.Extensions;
using MotoSim.Common.Settings;
using BelvoRo.Core.Interfaces;

using System.ComponentModel;
using System.Threading;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Collections.Generic;
using SciChart.Data.Model;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Model.DataSeries;
using SciChart.Core.Framework;
using SciChart.Charting.Model.ChartSeries;

namespace BelvoRo.Core.ViewModels
{
    public sealed class WaveformVsCrankAngleHistoricalChartViewModel: INotifyPropertyChanged, ISupportsUserSettings
    {
        #region Constants and Fields
        /// <summary>
        /// Palette indexed by sensor number modulo its 20 entries: sensor 1 and sensor 21 both get
        /// Blue, and Red is only reached by sensors 20, 40 and so on. Sensors of zero or below are
        /// drawn transparent instead.
        /// </summary>
        private static SolidColorBrush[] SENSOR_BRUSHES =
        {
            Brushes.Red,
            Brushes.Blue,
            Brushes.Green,
            Brushes.Orange,
            Brushes.Violet,
            Brushes.Magenta,
            Brushes.Turquoise,
            Brushes.DarkOrange,
            Brushes.Black,
            Brushes.Brown,
            Brushes.Tomato,
            Brushes.DodgerBlue,
            Brushes.LimeGreen,
            Brushes.Yellow,
            Brushes.Purple,
            Brushes.DeepPink,
            Brushes.DarkRed,
            Brushes.MidnightBlue,
            Brushes.DarkGray,
            Brushes.Pink
        };

        /// <summary>
        /// Bounds for History; MAX_HISTORY is also the number of line series and metrics slots
        /// created up front.
        /// </summary>
        public const Int32 MIN_HISTORY = 1;
        public const Int32 MAX_HISTORY = 10;

        /// <summary>
        /// Holds a fixed set of MAX_HISTORY series that are reused rather than added or removed.
        /// </summary>
        private ObservableCollection<LineRenderableSeriesViewModel> mRenderableSeriesViewModels;
        /// <summary>
        /// Parallel to mRenderableSeriesViewModels: entry i holds the metrics of the trace drawn by
        /// series i.
        /// </summary>
        private List<WaveformMetricsViewModel> mWaveformMetrics;
        private SynchronizationContext mUIContext;
        private GenericChartOptionsViewModel mChartOptions;
        
        private Boolean mAutoScaleY;
        private Boolean mAutoScaleX;
        private DoubleRange mXVisibleRange;
        private DoubleRange mYVisibleRange;

        private Int32 mHistory;
        private String mYUnits;

        /// <summary>
        /// Guards writes to mIndex, the slot the next Update fills, which stays in the range 0 to
        /// mHistory - 1.
        /// </summary>
        private Object mSyncRoot;
        private Int32 mIndex;
        private WaveformMetricsViewModel mSelectedWaveformMetrics;
        private Brush mSelectedBrush;
        #endregion

        #region Properties
        public String Title { get { return "Waveform vs. Crank Angle (Historical)"; } }
        public String XLabel { get { return "Crank Angle [°]"; } }
        public String YLabel { get { return "Waveform [" + YUnits + "]"; } }
        public String YUnits
        {
            get
            {
                return mYUnits;
            }
            set
            {
                mYUnits = value;
                UpdateProperty("YUnits");
                UpdateProperty("YLabel");
            }
        }

        public GenericChartOptionsViewModel ChartOptions
        {
            get { return mChartOptions; }
        }
        
        /// <summary>
        /// Gets the renderable series for this chart. A renderable series exposes both the DataSeries to render, and
        /// the defines how it should be rendered (e.g. as a candle, bar, line with scatter points). Different chart
        /// types have either a different <see cref="BaseRenderableSeriesViewModel"/> type, or different properties
        /// (stroke, fill etc). By Exposing as an ObservableCollection we allow the renderable series to be
        /// created / removed at runtime.
        /// </summary>
        public IEnumerable<LineRenderableSeriesViewModel> RenderableSeriesViewModels { get { return mRenderableSeriesViewModels; } }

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

        public AutoRange AutoRangeY
        {
            get { return mAutoScaleY ? AutoRange.Always : AutoRange.Never; }
        }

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

        public AutoRange AutoRangeX
        {
            get { return mAutoScaleX ? AutoRange.Always : AutoRange.Never; }
        }

        public DoubleRange XVisibleRange
        {
            get { return mXVisibleRange; }
            set
            {
                mXVisibleRange = value;
                UpdateProperty("XVisibleRange");
            }
        }

        public DoubleRange YVisibleRange
        {
            get { return mYVisibleRange; }
            set
            {
                mYVisibleRange = value;
                UpdateProperty("YVisibleRange");
            }
        }

        public Int32 History
        {
            get { return mHistory; }
            // Clamps into 1..10, so 0 becomes 1 and 25 becomes 10, then clears every trace and
            // resets the index; otherwise traces in slots beyond a smaller history would stay on
            // screen.
            set { mHistory = Math.Min(Math.Max(MIN_HISTORY, value), MAX_HISTORY); Clear(); UpdateProperty("History"); }
        }

        public WaveformMetricsViewModel SelectedWaveformMetrics
        {
            get { return mSelectedWaveformMetrics; }
            private set { mSelectedWaveformMetrics = value; UpdateProperty("SelectedWaveformMetrics"); }
        }

        public Brush SelectedBrush
        {
            get { return mSelectedBrush; }
            // Freezing makes the new brush immutable, which WPF requires before it can be shared
            // across threads; the null check covers clearing the selection.
            private set { mSelectedBrush = value; mSelectedBrush?.Freeze(); UpdateProperty("SelectedBrush"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Constructors
        public WaveformVsCrankAngleHistoricalChartViewModel(GenericChartOptionsViewModel chartOptions)
        {
            mWaveformMetrics = new List<WaveformMetricsViewModel>(MAX_HISTORY);

            mRenderableSeriesViewModels = new ObservableCollection<LineRenderableSeriesViewModel>();
            for (Int32 i = 0; i < MAX_HISTORY; i++)
            {
                // Each slot starts hidden with no stroke and an empty series that accepts crank
                // angles in any order.
                mRenderableSeriesViewModels.Add(new LineRenderableSeriesViewModel()
                {
                    DataSeries = new XyDataSeries<Double, Double>() { AcceptsUnsortedData = true },
                    IsVisible = false,
                    Stroke = null
                });
                mWaveformMetrics.Add(new WaveformMetricsViewModel());
                // Listening to every line lets chart-side selection changes reach UpdateSelected.
                mRenderableSeriesViewModels.Last().PropertyChanged += OnRenderableSeriesViewModelPropertyChanged;
            }

            mChartOptions = chartOptions;
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            mUIContext = SynchronizationContext.Current;
            // The history starts at the maximum, so all ten slots are used until History is
            // changed.
            mHistory = MAX_HISTORY;
            mSelectedBrush = null;

            mAutoScaleX = true;
            mAutoScaleY = true;
            mXVisibleRange = new DoubleRange();
            mYVisibleRange = new DoubleRange();

            mSyncRoot = new Object();

            // Default units shown in YLabel until YUnits is set.
            mYUnits = "psig";
        }
        #endregion
        #region Event Handlers
        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            // Reaches the chart surface through the first series and zooms it to fit all visible
            // data.
            mRenderableSeriesViewModels[0].DataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
        }

        private void OnRenderableSeriesViewModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Only selection changes matter; other property changes such as IsVisible or Stroke
            // are ignored.
            if (e.PropertyName == "IsSelected")
            {
                UpdateSelected();
            }
        }
        #endregion
        #region Private Helpers
        /// <summary>
        /// Publishes the metrics and colour of the first selected line in slot order, or clears
        /// both when no line is selected.
        /// </summary>
        private void UpdateSelected()
        {
            Boolean selected = false;

            for (Int32 i = 0; i < mRenderableSeriesViewModels.Count; ++i)
            {
                if (mRenderableSeriesViewModels[i].IsSelected)
                {
                    // Uses the same palette rule as the line stroke so the highlight matches the
                    // trace colour.
                    SolidColorBrush brush = (mWaveformMetrics[i].Sensor > 0 ? SENSOR_BRUSHES[mWaveformMetrics[i].Sensor % SENSOR_BRUSHES.Length] : Brushes.Transparent);
                    // A new brush is built because the palette brushes come from Brushes, which
                    // are frozen and shared, so their Opacity cannot be set.
                    SelectedBrush = new SolidColorBrush(brush.Color) { Opacity = 0.33 };
                    SelectedWaveformMetrics = mWaveformMetrics[i];
                    selected = true;
                    break;
                }
            }

            if (!selected)
            {
                SelectedBrush = null;
                SelectedWaveformMetrics = null;
            }
        }

        private void UpdateProperty(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region Public Methods
        public void Update(IEnumerable<Double> crankAngle, IEnumerable<Double> pressure, WaveformMetricsViewModel waveformMetrics)
        {
            // Both locals refer to the slot about to be overwritten, the oldest trace once the
            // ring has filled.
            IDataSeries<Double, Double> xyDataSeries = mRenderableSeriesViewModels[mIndex].DataSeries as IDataSeries<Double, Double>;
            LineRenderableSeriesViewModel line = mRenderableSeriesViewModels[mIndex];

            // The slot keeps its own metrics object and refreshes it through UpdateFrom instead of
            // holding the caller's reference.
            mWaveformMetrics[mIndex].UpdateFrom(waveformMetrics);

            using (xyDataSeries.SuspendUpdates())
            {
                xyDataSeries.Clear();

                // With mismatched or empty data the slot is hidden and mIndex is not advanced, so
                // the next call overwrites the same slot.
                if ((crankAngle.Count() == pressure.Count()) && (pressure.Count() > 0))
                {
                    xyDataSeries.Append(crankAngle, new IEnumerable<Double>[] { pressure });

                    lock (mSyncRoot)
                    {
                        // Wraps around the current history; with History 3 the slots used are 0,
                        // 1, 2, 0, 1 and so on.
                        mIndex = (mIndex + 1) % mHistory;
                    }

                    line.IsVisible = true;
                }
                else
                {
                    line.IsVisible = false;
                }

                // Name and colour are set even when the line is hidden, so a later selection still
                // shows the right sensor and event.
                xyDataSeries.SeriesName = String.Format("Sensor #{0} - Event #{1}", waveformMetrics.Sensor, waveformMetrics.WaveformNumber);
                line.Stroke = (waveformMetrics.Sensor > 0 ? SENSOR_BRUSHES[waveformMetrics.Sensor % SENSOR_BRUSHES.Length].Color : Colors.Transparent);

                // If the overwritten slot is the selected one, its published metrics and brush are
                // refreshed to match the new data.
                if (line.IsSelected)
                {
                    UpdateSelected();
                }
            }
        }

        public void Update(IEnumerable<Single> crankAngle, IEnumerable<Single> pressure, WaveformMetricsViewModel waveformMetrics)
        {
            Update(crankAngle.Convert(), pressure.Convert(), waveformMetrics);
        }

        public void Clear()
        {
            // Resets every slot, not just those within the current History, so traces left over
            // from a larger history also disappear.
            foreach (LineRenderableSeriesViewModel line in mRenderableSeriesViewModels)
            {
                line.DataSeries.Clear();
                line.DataSeries.SeriesName = String.Empty;
                line.IsVisible = false;
                line.Stroke = null;

                // Selection is dropped so no hidden trace keeps the highlight; the published
                // selection is then cleared explicitly below.
                if (line.IsSelected)
                {
                    line.IsSelected = false;
                }
            }

            SelectedBrush = null;
            SelectedWaveformMetrics = null;

            lock (mSyncRoot)
            {
                // Writing restarts at slot 0 after a clear.
                mIndex = 0;
            }
        }

        /// <summary>
        /// Writes the same axis keys as the single-trace chart plus the History length.
        /// </summary>
        public UserSettings GetSettings(String name)
        {
            UserSettings settings = new UserSettings() { Name = name };

            settings.Write("AutoScaleX", AutoScaleX);
            settings.Write("AutoScaleY", AutoScaleY);

            settings.Write("XAxisMin", XVisibleRange.Min);
            settings.Write("XAxisMax", XVisibleRange.Max);

            settings.Write("YAxisMin", YVisibleRange.Min);
            settings.Write("YAxisMax", YVisibleRange.Max);

            settings.Write("History", History);

            return settings;
        }

        public void RestoreFromSettings(UserSettings settings)
        {
            if (settings.Exists("AutoScaleX")) { AutoScaleX = settings.ReadBoolean("AutoScaleX"); }
            if (settings.Exists("AutoScaleY")) { AutoScaleY = settings.ReadBoolean("AutoScaleY"); }

            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !AutoScaleX)
            {
                XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty("XVisibleRange");
            }

            if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax") && !AutoScaleY)
            {
                YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
                UpdateProperty("YVisibleRange");
            }

            // History is restored last, and setting it clears all traces and resets the ring, so
            // restoring settings empties the chart.
            if (settings.Exists("History"))
            {
                History = settings.ReadInt("History");
            }
        }
        #endregion
    }
}
