/*
 * Plots one waveform against volume as a single SciChart series for a bound chart, and passes a
 * metrics view model through to the view without using it. Update writes volume, then the
 * waveform, into the model. Whenever either vector raises DataChanged, the series is rebuilt from
 * both and plotted only when their counts are equal and above zero. The unit properties feed the
 * axis labels, and the auto-scale flags and visible ranges round-trip through UserSettings.
 */
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using MotoSim.Common.Extensions;
using MotoSim.Common.Settings;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;

namespace BelvoRo.Core.ViewModels
{
    public sealed class WaveformVsVolumeChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        #region Public Properties

        /// <summary>
        /// Built from the model's waveform name, so it shows the name given when the model was
        /// created.
        /// </summary>
        public string Title { get { return mModel.Waveform.Name + " vs. Volume"; } }
        public string XLabel { get { return mModel.Volume.Name + " [" + mModel.Volume.Units + "]"; } }
        public string YLabel { get { return mModel.Waveform.Name + " [" + YUnits + "]"; } }
        /// <summary>
        /// Setting it also raises YLabel, whose text includes these units.
        /// </summary>
        public string YUnits
        {
            get { return mModel.Waveform.Units; }
            set
            {
                mModel.Waveform.Units = value;
                UpdateProperty("YUnits");
                UpdateProperty("YLabel");
            }
        }
        /// <summary>
        /// Setting it also raises XLabel, which is built from the volume vector's name and units.
        /// </summary>
        public string XUnits
        {
            get { return mModel.Volume.Units; }
            set
            {
                mModel.Volume.Units = value;
                UpdateProperty("XUnits");
                UpdateProperty("XLabel"); 
            }
        }
        public IDataSeries<double, double> DataSeries { get { return mXyDataSeries; } }
        public GenericChartOptionsViewModel ChartOptions { get { return mChartOptions; } }
        /// <summary>
        /// The metrics view model is stored as given and returned unchanged; this class never feeds
        /// it data.
        /// </summary>
        public WaveformMetricsViewModel WaveformMetrics { get { return mWaveformMetricsViewModel; } }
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
        /// True maps to AutoRange.Always and false to AutoRange.Never; the AutoScaleY setter raises
        /// this property's notification.
        /// </summary>
        public AutoRange AutoRangeY { get { return mAutoScaleY ? AutoRange.Always : AutoRange.Never; } }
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
        public AutoRange AutoRangeX { get { return mAutoScaleX ? AutoRange.Always : AutoRange.Never; } }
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

        #region Public Methods

        public WaveformVsVolumeChartViewModel(GenericChartOptionsViewModel chartOptions, WaveformMetricsViewModel waveformMetrics)
        {
            // Create the Model...
            mModel = new WaveformVsVolumeModel(420, "Waveform", "bar", "dm3");

            // Create the ViewModels for the chart...
            mChartOptions = chartOptions;
            // The series uses this request to zoom its parent chart to fit the data.
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            // Create any other ViewModels for the chart...
            mWaveformMetricsViewModel = waveformMetrics;
            
            // Create the DataSeries...
            mUIContext = SynchronizationContext.Current;
            // Both vectors share one handler, because each rebuild reads both vectors whichever
            // one changed.
            mModel.Volume.DataChanged += OnWaveformOrVolumeDataChanged;
            mModel.Waveform.DataChanged += OnWaveformOrVolumeDataChanged;
            // AcceptsUnsortedData lets volume x values be appended in any order, not only
            // ascending.
            mXyDataSeries = new XyDataSeries<double, double> { AcceptsUnsortedData = true };

            // Auto-scale...
            mAutoScaleX = true;
            mAutoScaleY = true;
            mXVisibleRange = new DoubleRange();
            mYVisibleRange = new DoubleRange();
        }
        public void Update(IEnumerable<double> volume, IEnumerable<double> waveform)
        {
            // Volume is written before the waveform. If each write raises DataChanged, the first
            // rebuild may find unequal counts and leave the series empty until the second write.
            mModel.Volume.Write(volume);
            mModel.Waveform.Write(waveform);
        }
        public void Update(IEnumerable<float> volume, IEnumerable<float> waveform)
        {
            // Widens both float sequences to double and hands them to the double overload.
            Update(volume.Convert<double, float>(), waveform.Convert<double, float>());
        }
        public void Clear()
        {
            // Only the model is cleared here. The series is emptied only if clearing the model
            // raises DataChanged on its vectors.
            mModel.Clear();
        }
        public UserSettings GetSettings(string name)
        {
            UserSettings settings = new UserSettings { Name = name };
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
            // The flags are restored before the ranges, so a stored range is applied only when the
            // restored flag turns auto-scaling off for that axis.
            if (settings.Exists("AutoScaleX")) AutoScaleX = settings.ReadBoolean("AutoScaleX");
            if (settings.Exists("AutoScaleY")) AutoScaleY = settings.ReadBoolean("AutoScaleY");
            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !AutoScaleX)
            {
                // SetMinMax changes the range in place without going through the setter, hence the
                // explicit notification after it.
                XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty("XVisibleRange");
            }
            if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax") && !AutoScaleY)
            {
                YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
                UpdateProperty("YVisibleRange");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;        
        #endregion

        #region Private Methods

        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            // Asks the chart that hosts the series to zoom so that all of its data fits.
            mXyDataSeries.InvalidateParentSurface(SciChart.Charting.Model.DataSeries.RangeMode.ZoomToFit, true);
        }
        private void OnWaveformOrVolumeDataChanged(object sender, EventArgs e)
        {
            // SuspendUpdates holds back redraws until the block ends, so the chart never shows the
            // series half rebuilt.
            using (mXyDataSeries.SuspendUpdates())
            {
                // Clear the data series...
                mXyDataSeries.Clear();

                // Set the data series...
                if (mModel.Waveform.Count == mModel.Volume.Count && mModel.Waveform.Count > 0)
                {
                    mXyDataSeries.Append(mModel.Volume, mModel.Waveform);
                }
            }
        }
        private void UpdateProperty(string propertyName)
        {
            // The local copy keeps the null check and the call on the same handler even if
            // subscribers detach in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }


        #endregion

        #region Private Members

        private WaveformVsVolumeModel mModel;
        private IDataSeries<double, double> mXyDataSeries;
        private SynchronizationContext mUIContext;
        private GenericChartOptionsViewModel mChartOptions;
        private WaveformMetricsViewModel mWaveformMetricsViewModel;
        private bool mAutoScaleY;
        private bool mAutoScaleX;
        private DoubleRange mXVisibleRange;
        private DoubleRange mYVisibleRange;
        #endregion
    }
}
