/*
 * Drives a single-trace SciChart plot of one waveform against crank angle. Callers push paired
 * samples through Update, which writes both channels of a WaveformVsCrankAngleModel. Each
 * channel's DataChanged event triggers a full rebuild of the bound XY data series. Axis
 * auto-scaling flags and visible ranges are bindable properties that raise PropertyChanged, and
 * GetSettings and RestoreFromSettings persist them by key. Zoom-to-fit requests from the shared
 * chart options object are forwarded to the chart surface that hosts the series.
 */
using System;
using MotoSim.Common.Extensions;
using MotoSim.Common.Settings;
using BelvoRo.Core.Models;
using BelvoRo.Core.Interfaces;

using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using SciChart.Data.Model;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Framework;

namespace BelvoRo.Core.ViewModels
{
    public sealed class WaveformVsCrankAngleChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        #region Constancts and Fields
        private WaveformVsCrankAngleModel mModel;

        private IDataSeries<Double, Double> mXyDataSeries;
        private SynchronizationContext mUIContext;
        private GenericChartOptionsViewModel mChartOptions;
        private WaveformMetricsViewModel mWaveformMetricsViewModel;

        private Boolean mAutoScaleY;
        private Boolean mAutoScaleX;
        private DoubleRange mXVisibleRange;
        private DoubleRange mYVisibleRange;
        #endregion
        #region Properties
        public String Title { get { return mModel.Waveform.Name + " vs. Crank Angle"; } }
        public String XLabel { get { return mModel.CrankAngle.Name + " [" + mModel.CrankAngle.Units + "]"; } }
        public String YLabel { get { return mModel.Waveform.Name + " [" + YUnits + "]"; } }
        public String YUnits
        {
            get
            {
                return mModel.Waveform.Units;
            }
            set
            {
                // The units live on the model's waveform channel, so YUnits, YLabel and Title all
                // read the same source.
                mModel.Waveform.Units = value;

                // YLabel embeds YUnits, so bound labels need their own notification to refresh.
                UpdateProperty("YUnits");
                UpdateProperty("YLabel");
            }
        }

        public IDataSeries<Double, Double> DataSeries
        {
            get { return mXyDataSeries; }
        }

        public GenericChartOptionsViewModel ChartOptions
        {
            get { return mChartOptions; }
        }


        public WaveformMetricsViewModel WaveformMetrics
        {
            get { return mWaveformMetricsViewModel; }
        }
        #region Auto Scale Ranges
        public Boolean AutoScaleY
        {
            get { return mAutoScaleY; }
            set
            {
                mAutoScaleY = value;
                UpdateProperty("AutoScaleY");
                // AutoRangeY is derived from mAutoScaleY and has no setter, so it is only re-read
                // by bindings if it is announced here.
                UpdateProperty("AutoRangeY");
            }
        }

        public AutoRange AutoRangeY
        {
            // Maps the boolean flag onto SciChart's axis mode: true keeps the axis fitted to the
            // data, false leaves it at the visible range.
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
        #endregion


        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Constructors
        public WaveformVsCrankAngleChartViewModel(GenericChartOptionsViewModel chartOptions, WaveformMetricsViewModel waveformMetrics)
        {
            // The model starts with the waveform named "Waveform" in "bar", which YUnits returns
            // until it is set.
            mModel = new WaveformVsCrankAngleModel(420, "Waveform", "bar");

            mChartOptions = chartOptions;
            mWaveformMetricsViewModel = waveformMetrics;
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;
            
            // Captures the constructing thread's synchronization context, which is null if that
            // thread has none installed.
            mUIContext = SynchronizationContext.Current;

            // Both channels share one handler, which rebuilds the whole series from their current
            // contents whenever either one reports a change.
            mModel.CrankAngle.DataChanged += OnWaveformOrCrankAngleDataChanged;
            mModel.Waveform.DataChanged += OnWaveformOrCrankAngleDataChanged;
            // Lets crank-angle X values arrive out of ascending order, which the series otherwise
            // does not accept.
            mXyDataSeries = new XyDataSeries<Double, Double>() { AcceptsUnsortedData = true };

            mAutoScaleX = true;
            mAutoScaleY = true;
            // Starts with empty ranges; they only carry meaning once auto-scaling is turned off or
            // settings restore them.
            mXVisibleRange = new DoubleRange();
            mYVisibleRange = new DoubleRange();
        }
        #endregion
        #region Event Handlers
        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            // Asks the surface that owns the series to zoom to the data extents of every series it
            // shows.
            mXyDataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
        }

        private void OnWaveformOrCrankAngleDataChanged(Object sender, EventArgs e)
        {
            // Suspending updates batches the clear and the append so the chart redraws once when
            // the scope is disposed, not after each step.
            using (mXyDataSeries.SuspendUpdates())
            {
                mXyDataSeries.Clear();
                // Points are drawn only when the channels pair up one to one; for example 360
                // angles with 359 samples leaves the chart empty instead of plotting misaligned
                // pairs.
                if (mModel.Waveform.Count == mModel.CrankAngle.Count && mModel.Waveform.Count > 0)
                {
                    // The crank angles form the X values, and the single-element array supplies
                    // the one matching Y column.
                    mXyDataSeries.Append(mModel.CrankAngle, new IEnumerable<Double>[] { mModel.Waveform });
                }
            }
        }
        #endregion
        #region Private Methods
        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Crank angle is written before the waveform, so while the handler runs for the first
        /// write the counts can still differ and the series stays empty until the second write
        /// lands.
        /// </summary>
        public void Update(IEnumerable<Double> crankAngle, IEnumerable<Double> waveform)
        {
            mModel.CrankAngle.Write(crankAngle);
            mModel.Waveform.Write(waveform);
        }

        public void Update(IEnumerable<Single> crankAngle, IEnumerable<Single> waveform)
        {
            // Converts the single-precision inputs with the Convert extension and reuses the
            // double overload.
            Update(crankAngle.Convert(), waveform.Convert());
        }

        public void Clear()
        {
            mModel.Clear();
        }

        /// <summary>
        /// Writes six keys: both auto-scale flags and the min and max of each visible range.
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

            return settings;
        }

        public void RestoreFromSettings(UserSettings settings)
        {
            // Auto-scale flags are restored first because the range blocks below are skipped
            // whenever auto-scaling is on.
            if (settings.Exists("AutoScaleX")) { AutoScaleX = settings.ReadBoolean("AutoScaleX"); }
            if (settings.Exists("AutoScaleY")) { AutoScaleY = settings.ReadBoolean("AutoScaleY"); }

            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !AutoScaleX)
            {
                // SetMinMax changes the existing range object in place, bypassing the
                // XVisibleRange setter, so the change is announced by hand on the next line.
                XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty("XVisibleRange");
            }

            if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax") && !AutoScaleY)
            {
                YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
                UpdateProperty("YVisibleRange");
            }
        }
        #endregion
    }
}
