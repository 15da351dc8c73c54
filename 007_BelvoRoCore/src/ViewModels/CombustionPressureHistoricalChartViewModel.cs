using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Threading;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Framework;
using SciChart.Data.Model;
using MotoSim.Common;
using MotoSim.Common.Extensions;
using MotoSim.Common.Settings;
using BelvoRo.Core.Interfaces;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Cylinder Pressure vs. Crank Angle Chart ViewModel (Historical)
    /// </summary>
    public sealed class CombustionPressureHistoricalChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        //
        // Properties
        //

        /// <summary>
        /// Gets the chart title
        /// </summary>
        public string Title
        {
            get { return "Cylinder Pressure vs. Crank Angle (Historical)"; }
        }

        /// <summary>
        /// Gets the X axis label
        /// </summary>
        public string XLabel
        {
            get { return "Crank Angle [°]"; }
        }

        /// <summary>
        /// Gets the Y axis label
        /// </summary>
        public string YLabel
        {
            get { return "Pressure [bar]"; }
        }

        /// <summary>
        /// Gets or sets the historical data length (i.e., maximum number of cycles displayed)
        /// </summary>
        public int HistoricalLength
        {
            get { return mHistoricalLength; }

            set
            {
                lock(mSyncRoot)
                {
                   // Clamped to the range 1 to MAX_NUM_RECORDS, so 0 becomes 1 and 25 becomes 10.
                   // A length of 0 would make the modulo in Update divide by zero.
                   mHistoricalLength = Math.Min(MAX_NUM_RECORDS, Math.Max(1, value));
                }

                // Clearing is needed after a change of length. It hides curves in slots beyond the
                // new length and resets the ring index, which could otherwise sit at or above the
                // new length.
                Clear();                
                UpdateProperty("HistoricalLength");
            }
        }

        /// <summary>
        /// Gets the data series for the chart
        /// </summary>
        public List<IDataSeries<double, double>> DataSeries
        {
            get { return mDataSeries; }
        }

        /// <summary>
        /// Gets the renderable series for the chart
        /// </summary>
        public IEnumerable<LineRenderableSeriesViewModel> RenderableSeriesViewModels
        {
            get { return mRenderableSeriesViewModels; }
        }

        /// <summary>
        /// Gets the chart options (shared across all instances of the same type)
        /// </summary>
        public GenericChartOptionsViewModel ChartOptions
        {
            get { return mChartOptions; }
        }

        /// <summary>
        /// Gets the selected combustion metrics or null if there is no selection
        /// </summary>
        public CombustionMetricsViewModel SelectedCombustionMetrics
        {
            get { return mSelectedCombustionMetrics; }
            private set { mSelectedCombustionMetrics = value; UpdateProperty("SelectedCombustionMetrics"); }
        }

        /// <summary>
        /// Gets the selected brush
        /// </summary>
        public Brush SelectedBrush
        {
            get { return mSelectedBrush; }
            // A frozen brush cannot be modified and can be used from threads other than the one
            // that created it.
            private set { mSelectedBrush = value; if (mSelectedBrush != null) mSelectedBrush.Freeze(); UpdateProperty("SelectedBrush"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to auto-scale the Y axis
        /// </summary>
        public bool AutoScaleY
        {
            get { return mAutoScaleY; }

            set
            {
                mAutoScaleY = value;
                UpdateProperty("AutoScaleY");
                // AutoRangeY is derived from AutoScaleY, so both changes are raised together.
                UpdateProperty("AutoRangeY");
            }
        }

        /// <summary>
        /// Gets the Y auto range value for the Y axis
        /// </summary>
        public AutoRange AutoRangeY
        {
            // Always refits the axis to the data on every redraw. Never leaves the axis at
            // YVisibleRange.
            get { return (mAutoScaleY) ? AutoRange.Always : AutoRange.Never; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to auto-scale the X axis
        /// </summary>
        public bool AutoScaleX
        {
            get { return mAutoScaleX; }

            set
            {
                mAutoScaleX = value;
                UpdateProperty("AutoScaleX");
                // AutoRangeX is derived from AutoScaleX, so both changes are raised together.
                UpdateProperty("AutoRangeX");
            }
        }

        /// <summary>
        /// Gets the X auto range value for the X axis
        /// </summary>
        public AutoRange AutoRangeX
        {
            // Always refits the axis to the data on every redraw. Never leaves the axis at
            // XVisibleRange.
            get { return (mAutoScaleX) ? AutoRange.Always : AutoRange.Never; }
        }

        /// <summary>
        /// Gets or sets the visible range for the X axis
        /// </summary>
        public DoubleRange XVisibleRange
        {
            get { return mXVisibleRange; }
            set { mXVisibleRange = value; UpdateProperty("XVisibleRange"); }
        }

        /// <summary>
        /// Gets or sets the visible range for the Y axis
        /// </summary>
        public DoubleRange YVisibleRange
        {
            get { return mYVisibleRange; }
            set { mYVisibleRange = value; UpdateProperty("YVisibleRange"); }
        }


        //
        // Private data members
        //
        private const int MAX_NUM_RECORDS = 10;

        /// <summary>
        /// Twenty colours. Cylinder n uses entry (n - 1) mod 20.
        /// </summary>
        private static readonly SolidColorBrush[] CYLINDER_BRUSHES = new SolidColorBrush[]
        {
            Brushes.Red,
            Brushes.Blue,
            Brushes.Green,
            Brushes.Orange,
            Brushes.Violet,
            Brushes.Magenta,
            Brushes.Turquoise,
            Brushes.Black,
            Brushes.Brown,
            Brushes.Tomato,
            Brushes.DodgerBlue,
            Brushes.LimeGreen,
            Brushes.Yellow,
            Brushes.Purple,
            Brushes.DeepPink,
            Brushes.DarkSlateGray,
            Brushes.Lavender,
            Brushes.Beige,
            Brushes.DarkRed,
            Brushes.MidnightBlue
        };

        private List<CombustionMetricsViewModel> mCombustionMetrics;
        private List<IDataSeries<double, double>> mDataSeries;
        private ObservableCollection<LineRenderableSeriesViewModel> mRenderableSeriesViewModels;
        private SynchronizationContext mUIContext;
        private GenericChartOptionsViewModel mChartOptions;

        private int mIndex;
        private int mHistoricalLength;

        private object mSyncRoot;

        private CombustionMetricsViewModel mSelectedCombustionMetrics;
        private Brush mSelectedBrush;

        private bool mAutoScaleY;
        private bool mAutoScaleX;

        private DoubleRange mXVisibleRange;
        private DoubleRange mYVisibleRange;

        //
        // Constructor
        //

        /// <summary>
        /// Initializes a new instance of the CombustionPressureHistoricalChartViewModel class
        /// </summary>
        /// <param name="chartOptions">Chart options</param>
        public CombustionPressureHistoricalChartViewModel(GenericChartOptionsViewModel chartOptions)
        {
            // For handling "Options" button clicks
            mChartOptions = chartOptions;
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            // UI thread
            mUIContext = SynchronizationContext.Current;

            // Create data series and renderable series
            mDataSeries = new List<IDataSeries<double, double>>(MAX_NUM_RECORDS);
            mCombustionMetrics = new List<CombustionMetricsViewModel>(MAX_NUM_RECORDS);
            mRenderableSeriesViewModels = new ObservableCollection<LineRenderableSeriesViewModel>();

            for (int i = 0; i < MAX_NUM_RECORDS; ++i)
            {
                // With unsorted data accepted, crank angles need not arrive in ascending order.
                mDataSeries.Add(new XyDataSeries<double, double>() { AcceptsUnsortedData = true });
                mCombustionMetrics.Add(new CombustionMetricsViewModel());
                // Every slot is created up front and kept hidden until a cycle is written to it.
                // The collection never grows or shrinks afterwards.
                mRenderableSeriesViewModels.Add(new LineRenderableSeriesViewModel()
                {
                    DataSeries = mDataSeries.Last(),
                    IsVisible = false
                });

                (mRenderableSeriesViewModels.Last() as BaseSciChartElementViewModel).PropertyChanged += OnLineRenderableSeriesViewModelPropertyChanged;
            }

            mHistoricalLength = MAX_NUM_RECORDS;
            mIndex = 0;

            mSyncRoot = new object();

            mSelectedBrush = null;

            mAutoScaleY = true;
            mAutoScaleX = false;

            // Initial X range spans 720 degrees, from -360 to 360. The Y axis starts at 0 to 100
            // bar but auto-scales by default.
            mXVisibleRange = new DoubleRange(-360, 360);
            mYVisibleRange = new DoubleRange(0, 100);
        }


        //
        // Public methods
        //

        /// <summary>
        /// Update the chart with new data
        /// </summary>
        /// <param name="crankAngle">Cylidner crank angle (deg)</param>
        /// <param name="pressure">Cylinder pressure (bar)</param>
        /// <param name="combustionMetrics">Combustion metrics</param>
        public void Update(IEnumerable<double> crankAngle, IEnumerable<double> pressure, CombustionMetricsViewModel combustionMetrics)
        {
            // Slot i of the data series, the metrics and the renderable series always belong to
            // the same cycle. Selection and brush lookups rely on this shared index.
            IDataSeries<double, double> dataSeries = mDataSeries[mIndex];
            CombustionMetricsViewModel _combustionMetrics = mCombustionMetrics[mIndex];
            LineRenderableSeriesViewModel renderableSeries = mRenderableSeriesViewModels[mIndex];

            // Append with XyDataSeries.SuspendUpdates()
            using (dataSeries.SuspendUpdates())
            {
                // The slot is emptied first, so each data series holds exactly one cycle. On
                // mismatched or empty input, the slot ends up empty and hidden.
                dataSeries.Clear();

                // Update data
                if (crankAngle.Count() == pressure.Count() && pressure.Count() > 0)
                {
                    dataSeries.Append(crankAngle, new[] { pressure });
                    _combustionMetrics.UpdateFrom(combustionMetrics);

                    lock(mSyncRoot)
                    {
                        // Ring-buffer step: the index moves on only after a valid cycle, so a
                        // rejected cycle leaves it in place and the next cycle reuses the same
                        // slot. With HistoricalLength 3, slots 0, 1, 2 are written in turn, then
                        // slot 0 is overwritten, so at most three curves show.
                        mIndex = (mIndex + 1) % mHistoricalLength;
                    }

                    renderableSeries.IsVisible = true;
                }
                else
                {
                    renderableSeries.IsVisible = false;
                }

                // Don't use NotifySeriesUpdated();
                dataSeries.SeriesName = string.Format("Cylinder #{0} - Event #{1}", _combustionMetrics.Cylinder, _combustionMetrics.CycleNumber);
                // Cylinder numbers are taken as 1-based and colours wrap every 20 entries:
                // cylinder 1 gives Red and cylinder 21 gives Red again. A cylinder of 0 or less
                // gets a transparent line.
                renderableSeries.Stroke = (_combustionMetrics.Cylinder > 0) ? CYLINDER_BRUSHES[(_combustionMetrics.Cylinder - 1) % CYLINDER_BRUSHES.Length].Color : Colors.Transparent;

                // The slot just overwritten may be the selected one. The highlight brush is
                // refreshed so it matches the new cylinder's colour.
                if (renderableSeries.IsSelected)
                {
                    UpdateSelectedBrush();
                }
            }
        }

        /// <summary>
        /// Update the chart with new data
        /// </summary>
        /// <param name="crankAngle">Cylidner crank angle (deg)</param>
        /// <param name="pressure">Cylinder pressure (bar)</param>
        /// <param name="combustionMetrics">Combustion metrics</param>
        public void Update(IEnumerable<float> crankAngle, IEnumerable<float> pressure, CombustionMetricsViewModel combustionMetrics)
        {
            // Converts both sequences to double and uses the double overload, with the same length
            // checks.
            Update(crankAngle.Convert<double>(), pressure.Convert<double>(), combustionMetrics);
        }

        /// <summary>
        /// Clear the chart
        /// </summary>
        public void Clear()
        {
            foreach (LineRenderableSeriesViewModel renderableSeries in mRenderableSeriesViewModels)
            {
                renderableSeries.DataSeries.Clear();
                renderableSeries.DataSeries.SeriesName = string.Empty;
                renderableSeries.IsVisible = false;
                renderableSeries.Stroke = null;

                if (renderableSeries.IsSelected)
                {
                    // Deselecting raises IsSelected, and the handler then clears
                    // SelectedCombustionMetrics and SelectedBrush.
                    renderableSeries.IsSelected = false;
                }
            }

            lock(mSyncRoot)
            {
                mIndex = 0;
            }
        }


        //
        // ISupportsUserSettings implementation
        //

        /// <summary>
        /// Gets the settings our control supports
        /// </summary>
        public UserSettings GetSettings(string name)
        {
            // These keys must match the names read back in RestoreFromSettings.
            UserSettings settings = new UserSettings() { Name = name };

            settings.Write("HistoricalLength", HistoricalLength);
            settings.Write("AutoScaleX", AutoScaleX);
            settings.Write("AutoScaleY", AutoScaleY);
            settings.Write("XAxisMin", XVisibleRange.Min);
            settings.Write("XAxisMax", XVisibleRange.Max);
            settings.Write("YAxisMin", YVisibleRange.Min);
            settings.Write("YAxisMax", YVisibleRange.Max);

            return settings;
        }

        /// <summary>
        /// Sets the settings from stored user settings
        /// </summary>
        /// <param name="settings">User settings</param>
        public void RestoreFromSettings(UserSettings settings)
        {
            if (settings.Exists("HistoricalLength"))
            {
                // Going through the property clamps the stored value and clears the chart.
                HistoricalLength = settings.ReadInt("HistoricalLength");
            }

            if (settings.Exists("AutoScaleX"))
            {
                AutoScaleX = settings.ReadBoolean("AutoScaleX");
            }

            if (settings.Exists("AutoScaleY"))
            {
                AutoScaleY = settings.ReadBoolean("AutoScaleY");
            }

            // The axis range is restored only when auto-scale is off, so the auto-scale flags must
            // be read first. SetMinMax changes the existing range in place, so the change is
            // announced explicitly.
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
        }


        //
        // INotifyPropertyChanged
        //
        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        //
        // Private methods
        //
        
        /// <summary>
        /// Called when the Options->Zoom Extents button is clicked
        /// </summary>
        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            foreach (IDataSeries<double, double> d in mDataSeries)
            {
                // Each series fits its parent surface to all of the data. Hidden, empty slots
                // contribute no points.
                d.InvalidateParentSurface(RangeMode.ZoomToFit, true);
            }
        }


        /// <summary>
        /// Called when LineRenderableSeriesViewModel property changes
        /// </summary>
        private void OnLineRenderableSeriesViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected")
            {
                // Reset first, so that deselecting every curve leaves no metrics shown. If several
                // curves are selected, the lowest slot wins.
                SelectedCombustionMetrics = null;

                for (int i = 0; i < mRenderableSeriesViewModels.Count; ++i)
                {
                    if (mRenderableSeriesViewModels[i].IsSelected)
                    {
                        SelectedCombustionMetrics = mCombustionMetrics[i];
                        UpdateSelectedBrush();
                        break;
                    }
                }
            }
        }

        private void UpdateSelectedBrush()
        {
            bool found = false;

            for (int i = 0; i < mRenderableSeriesViewModels.Count; ++i)
            {
                if (mRenderableSeriesViewModels[i].IsSelected)
                {
                    // Cylinder is above 0 here, so the index falls between 0 and 19.
                    SolidColorBrush brush = (mCombustionMetrics[i].Cylinder > 0) ? CYLINDER_BRUSHES[(mCombustionMetrics[i].Cylinder - 1) % (uint)CYLINDER_BRUSHES.Length] : Brushes.Transparent;
                    // A new brush is made each time because the setter freezes it. The shared
                    // Brushes instances are already frozen, so their Opacity cannot be set.
                    SelectedBrush = new SolidColorBrush(brush.Color) { Opacity = 0.33 };
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                SelectedBrush = null;
            }
        }
    }
}
