using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using MotoSim.Common.Extensions;
using MotoSim.Common.Settings;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Framework;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// This is the ViewModel for the cylinder pressure vs. volume diagram.  This class also
    /// encapsulates data related to calculated combustion parameters.
    /// </summary>
    public sealed class PVDiagramChartViewModel
        : INotifyPropertyChanged, ISupportsUserSettings
    {
        #region Members

        // Model containing all data related to cylinder pressure vs. volume.
        private PVDiagramModel mModel = null;

        // These are the data series used with SciChart lib: the pressure vs. volume curve and
        // the compression and expansion gamma markers.
        private IDataSeries<double, double> mPressureVolumeDataSeries = null;
        /// <summary>
        /// Marker series for the compression and expansion gamma lines. Each holds either no points
        /// or the two points picked by UpdateGamma.
        /// </summary>
        private readonly XyDataSeries<double, double> mCompressionGammaDataSeries = null;
        private readonly XyDataSeries<double, double> mExpansionGammaDataSeries = null;

        // This object saves the current execution context; used to update UI controls, among
        // other things.
        private readonly SynchronizationContext mUIContext = null;

        // This object is used to control the chart options such as chart title, min/max scale
        // controls, etc.
        private readonly GenericChartOptionsViewModel mChartOptions = null;
        private readonly CombustionMetricsViewModel mCombustionMetricsViewModel = null;

        /// <summary>
        /// This flag switches the axis labels, the input clamping in Update, and which pair of
        /// visible ranges the X and Y range properties expose.
        /// </summary>
        private bool mUseLogarithmicAxis;

        private bool mAutoScaleY;
        private bool mAutoScaleX;

        /// <summary>
        /// Each axis keeps one zoom range per axis mode. Toggling UseLogarithmicAxis then brings
        /// back the zoom last used in that mode, rather than carrying a linear range onto a
        /// logarithmic axis or the reverse.
        /// </summary>
        private DoubleRange mXVisibleRange;
        private DoubleRange mYVisibleRange;
        private DoubleRange mXLogVisibleRange;
        private DoubleRange mYLogVisibleRange;

        #endregion
        #region Properties

        /// <summary>
        /// Gets the Title property.  This is a read-only property.
        /// </summary>
        public string Title
        {
            // property accessor
            get { return "Cylinder Pressure vs. Volume"; }
        }
        /// <summary>
        /// Gets the XLabel property.  This is a read-only property.
        /// </summary>
        public string XLabel
        {
            get
            {
                // On a logarithmic axis the label shows log(name) and leaves the units out.
                if (UseLogarithmicAxis)
                {
                    return "log(" + mModel.Volume.Name + ")";
                }
                else
                {
                    return mModel.Volume.Name + " [" + mModel.Volume.Units + "]";
                }
            }
        }
        /// <summary>
        /// Gets the YLabel property.  This is a read-only property.
        /// </summary>
        public string YLabel
        {
            get
            {
                if (UseLogarithmicAxis)
                {
                    return "log(" + mModel.Pressure.Name + ")";
                }
                else
                {
                    return mModel.Pressure.Name + " [" + mModel.Pressure.Units + "]";
                }
            }
        }
        /// <summary>
        /// Gets the PressureVolumeDataSeries property.  This is a read-only property.
        /// </summary>
        public IDataSeries<double, double> DataSeries
        {
            // property accessor
            get { return mPressureVolumeDataSeries; }
        }
        /// <summary>
        /// Gets the compression portion of the PressureVolume properties.  This is a read-only property.
        /// </summary>
        public IDataSeries<double, double> CompressionGammaDataSeries
        {
            // property accessor
            get { return mCompressionGammaDataSeries; }
        }
        /// <summary>
        /// Gets the expansion portion of the PressureVolume properties.  This is a read-only property.
        /// </summary>
        public IDataSeries<double, double> ExpansionGammaDataSeries
        {
            // property accessor
            get { return mExpansionGammaDataSeries; }
        }
        /// <summary>
        /// Gets the ChartOptions property.  This is a read-only property.
        /// </summary>
        public GenericChartOptionsViewModel ChartOptions
        {
            // property accessor
            get { return mChartOptions; }
        }
        /// <summary>
        /// Gets the UseLogarithmicAxis toggle.  If logarithmic axis are enabled, XLabel and YLabel will be updated.
        /// </summary>
        public bool UseLogarithmicAxis
        {
            // property accessor
            get { return mUseLogarithmicAxis; }
            // The flag is stored before anything else because Update reads it to decide whether to
            // clamp the data it rewrites.
            set
            {
                mUseLogarithmicAxis = value;

                // Update data member properties to get changes to logarithmic avoidance
                if (mModel.Volume.Count > 0 && mModel.Pressure.Count > 0)
                {
                    // Update the neccessary condition only for a transition to/from avoid log mode
                    // or a change from positive to negative data... otherwise this will needlessly
                    // reset the user's zoom.
                    var minVol = mModel.Volume.Min();
                    var minPress = mModel.Pressure.Min();
                    if (mUseLogarithmicAxis || minVol < 0.0 || minPress < 0.0)
                    {
                        // The model is rewritten from its own current values so that Update
                        // applies the clamping rule of the mode just set.
                        Update(mModel.Volume.Values, mModel.Pressure.Values);
                    }
                }

                // XVisibleRange, YVisibleRange and both labels are computed from the flag, so they
                // are announced as changed as well.
                UpdateProperty("UseLogarithmicAxis");
                UpdateProperty("XVisibleRange");
                UpdateProperty("YVisibleRange");
                UpdateProperty("XLabel");
                UpdateProperty("YLabel");
            }
        }

        private bool mShowGammaCalculations = false;

        /// <summary>
        /// Gets or sets the ShowGammaCalculations property status.
        /// </summary>
        public bool ShowGammaCalculations
        {
            get { return mShowGammaCalculations; }
            set
            {
                mShowGammaCalculations = value;
                UpdateProperty("ShowGammaCalculations");
            }
        }

        #region Combustion Metrics Properties

        /// <summary>
        /// Gets the combustion metrics ViewModel.
        /// </summary>
        public CombustionMetricsViewModel CombustionMetrics
        {
            get { return mCombustionMetricsViewModel; }
        }

       #endregion

        /// <summary>
        /// Gets the AutoScaleY member property.
        /// </summary>
        public bool AutoScaleY
        {
            get { return mAutoScaleY; }
            set
            {
                mAutoScaleY = value;
                UpdateProperty("AutoScaleY");
                // AutoRangeY is derived from this flag, so it is announced too.
                UpdateProperty("AutoRangeY");
            }
        }

        /// <summary>
        /// Gets the SciChart AutoRange to use for the Y Axis.
        /// </summary>
        public AutoRange AutoRangeY
        {
            // Always lets SciChart refit the Y axis to the data. Never leaves it at YVisibleRange,
            // which is what restored ranges rely on.
            get { return (mAutoScaleY ? AutoRange.Always : AutoRange.Never); }
        }

        /// <summary>
        /// Gets the AutoScaleX member property.
        /// </summary>
        public bool AutoScaleX
        {
            get { return mAutoScaleX; }
            set
            {
                mAutoScaleX = value;
                UpdateProperty("AutoScaleX");
                // AutoRangeX is derived from this flag, so it is announced too.
                UpdateProperty("AutoRangeX");
            }
        }
        /// <summary>
        /// Gets the SciChart AutoRange to use for the X Axis.
        /// </summary>
        public AutoRange AutoRangeX
        {
            get { return (mAutoScaleX ? AutoRange.Always : AutoRange.Never); }
        }

        public DoubleRange XVisibleRange
        {
            get
            {
                // Returns the range stored for the current axis mode. When the logarithmic flag is
                // set, this is the log-axis range.
                return (mUseLogarithmicAxis ? mXLogVisibleRange : mXVisibleRange);
            }
            set
            {
                // A range set by the chart is stored only against the mode active at that moment.
                if (mUseLogarithmicAxis)
                {
                    mXLogVisibleRange = value;
                }
                else
                {
                    mXVisibleRange = value;
                }
                UpdateProperty("XVisibleRange");
            }
        }
        public DoubleRange YVisibleRange
        {
            get
            {
                return (mUseLogarithmicAxis ? mYLogVisibleRange : mYVisibleRange);
            }
            set
            {
                if (mUseLogarithmicAxis)
                {
                    mYLogVisibleRange = value;
                }
                else
                {
                    mYVisibleRange = value;
                }
                UpdateProperty("YVisibleRange");
            }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// The logarithmic flag is set through its property before the data series and visible
        /// ranges are created. No PropertyChanged handler can be attached yet, so the notifications
        /// it raises reach no one. chartOptions is dereferenced here and must not be null.
        /// </summary>
        public PVDiagramChartViewModel(GenericChartOptionsViewModel chartOptions, CombustionMetricsViewModel combustionMetricsViewModel)
        {
            // instantiate private child objects
            mModel = new PVDiagramModel(42 * 10); // Instantiate for 10 seconds of data

            // Store parameters in internal members.
            mChartOptions = chartOptions;
            mCombustionMetricsViewModel = combustionMetricsViewModel;

            // Enable the logarithmic axis by default.
            UseLogarithmicAxis = true;

            // Store the current execution context so that we can marshall back to the UI thread
            // later as needed
            mUIContext = SynchronizationContext.Current;

            // Subscribe to model events
            mModel.Volume.DataChanged += OnPressureOrVolumeDataChanged;
            mModel.Pressure.DataChanged += OnPressureOrVolumeDataChanged;

            // Subscribe to settings changed events
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            // Instantiate the data series.
            mPressureVolumeDataSeries = new XyDataSeries<double, double>()
            {
                AcceptsUnsortedData = true
            };
            // As with the main curve, unsorted X is allowed. The main curve's volume rises and
            // falls over a cycle and ends on a repeat of its first point. The two marker points
            // may come in either volume order.
            mCompressionGammaDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = true
            };
            mExpansionGammaDataSeries = new XyDataSeries<double, double>
            {
                AcceptsUnsortedData = true
            };

            // Setup default values
            mAutoScaleY = true;
            mAutoScaleX = true;

            // Init visible ranges
            mXVisibleRange = new DoubleRange();
            // These start empty and are filled only by the chart or by RestoreFromSettings.
            mYVisibleRange = new DoubleRange();
            mXLogVisibleRange = new DoubleRange();
            mYLogVisibleRange = new DoubleRange();
        }

        /// <summary>
        /// Handles zoom extents requested by the chart options by invalidating the chart data
        /// source to force a fit to window.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            mPressureVolumeDataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
        }

        /// <summary>
        /// Handles new data availability for volume and pressure; used to append new data to the
        /// associated data series.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void OnPressureOrVolumeDataChanged(object sender, EventArgs e)
        {
            // Suspend observables notifications until update complete to avoid producing multiple
            // notification events during one complete update process.
            using (mPressureVolumeDataSeries.SuspendUpdates())
            {
                // The series is cleared first, so a length mismatch or empty buffers leave an
                // empty curve, never a stale one. The rebuilt curve has one point more than each
                // buffer: with 420 samples it gets 421 points, the last a copy of the first, so
                // the loop closes.
                mPressureVolumeDataSeries.Clear();

                // Need to ensure that the buffers are the same size, and not-empty.
                if (mModel.Pressure.Count == mModel.Volume.Count && mModel.Pressure.Count > 0)
                {
                    // Append the new data to the data series.
                    mPressureVolumeDataSeries.Append(mModel.Volume, new IEnumerable<double>[] { mModel.Pressure });

                    // Append the first value to the end of the dataset to close the cycle.
                    mPressureVolumeDataSeries.Append(mModel.Volume.First(), new double[] { mModel.Pressure.First() });
                }
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Update the chart data with the specified new volume and pressure, specified as double
        /// values.
        /// </summary>
        /// <param name="volume">New volume data.</param>
        /// <param name="pressure">New cylinder pressure data.</param>
        public void Update(IEnumerable<double> volume, IEnumerable<double> pressure)
        {
            // Clamping applies only in logarithmic mode. In linear mode the data are stored
            // unchanged, negatives included.
            if (UseLogarithmicAxis)
            {
                // Prevent negative values on the logarithmic axis.
                mModel.Volume.Write(volume.ForceValuesLessThanTo(0.000, 0.000));
                mModel.Pressure.Write(pressure.ForceValuesLessThanTo(0.000, 0.000));
            }
            else
            {
                mModel.Volume.Write(volume);
                mModel.Pressure.Write(pressure);
            }
        }

        /// <summary>
        /// Update the chart data with the specified new volume and pressure, specified as the
        /// IEnumerable<float> type.
        /// </summary>
        /// <param name="volume">New volume data.</param>
        /// <param name="pressure">New cylinder pressure data.</param>
        public void Update(IEnumerable<float> volume, IEnumerable<float> pressure)
        {
            // Floats are widened to double and passed to the double overload, so the same clamping
            // rule applies.
            Update(volume.Convert<double, float>(), pressure.Convert<double, float>());
        }

        /// <summary>
        /// Updates the gamma calculations in the chart.
        /// </summary>
        /// <param name="compressionIndex1">First data index of the compression gamma line.</param>
        /// <param name="compressionIndex2">Second data index of the compression gamma line.</param>
        /// <param name="combustionIndex1">First data index of the expansion gamma line.</param>
        /// <param name="combustionIndex2">Second data index of the expansion gamma line.</param>
        public void UpdateGamma(int compressionIndex1, int compressionIndex2, int combustionIndex1, int combustionIndex2)
        {
            // Need to ensure that the buffers are the same size, and not-empty.
            int size = (mModel.Pressure.Count == mModel.Volume.Count ? mModel.Pressure.Count : 0);

            // Compression
            using (mCompressionGammaDataSeries.SuspendUpdates())
            {
                // size is 0 when the buffers differ in length, and then every index fails its
                // check. With 420 samples, valid indices run from 0 to 419. Each marker is cleared
                // before the check, so out-of-range indices leave that marker empty rather than
                // showing the previous one.
                mCompressionGammaDataSeries.Clear();

                // Need to ensure that both indices are within the buffers.
                if (compressionIndex1 >= 0 && compressionIndex1 < size &&
                    compressionIndex2 >= 0 && compressionIndex2 < size)
                {
                    // Append the new data to the data series.
                    mCompressionGammaDataSeries.Append(mModel.Volume.ElementAt(compressionIndex1), mModel.Pressure.ElementAt(compressionIndex1));
                    mCompressionGammaDataSeries.Append(mModel.Volume.ElementAt(compressionIndex2), mModel.Pressure.ElementAt(compressionIndex2));
                }
            }

            // Expansion
            using (mExpansionGammaDataSeries.SuspendUpdates())
            {
                mExpansionGammaDataSeries.Clear();

                // Need to ensure that both indices are within the buffers.
                if (combustionIndex1 >= 0 && combustionIndex1 < size &&
                    combustionIndex2 >= 0 && combustionIndex2 < size)
                {
                    // Append the new data to the data series.
                    mExpansionGammaDataSeries.Append(mModel.Volume.ElementAt(combustionIndex1), mModel.Pressure.ElementAt(combustionIndex1));
                    mExpansionGammaDataSeries.Append(mModel.Volume.ElementAt(combustionIndex2), mModel.Pressure.ElementAt(combustionIndex2));
                }
            }

            // Notify the chart that the gamma data series have changed.
            UpdateProperty("ExpansionGammaDataSeries");
            // The series objects are readonly and never replaced; these notifications only prompt
            // bindings to re-read them.
            UpdateProperty("CompressionGammaDataSeries");
        }

        /// <summary>
        /// Clear any data in the chart.
        /// </summary>
        public void Clear()
        {
            // Nothing here touches the chart series. They are rebuilt from the model only in the
            // DataChanged handler.
            mModel.Clear();
        }

        #region ISupportsUserSettings Implmentation

        /// <summary>
        /// Gets the user settings for this view model.
        /// </summary>
        public UserSettings GetSettings(string name)
        {
            UserSettings settings = new UserSettings { Name = name };

            // Write the user settings.
            settings.Write("UseLogarithmicAxis", UseLogarithmicAxis);
            settings.Write("AutoScaleX", AutoScaleX);
            settings.Write("AutoScaleY", AutoScaleY);
            settings.Write("ShowGammaCalculations", ShowGammaCalculations);
            // XVisibleRange and YVisibleRange return the range of the axis mode active when the
            // settings are taken.
            settings.Write("XAxisMin", XVisibleRange.Min);
            settings.Write("XAxisMax", XVisibleRange.Max);
            settings.Write("YAxisMin", YVisibleRange.Min);
            settings.Write("YAxisMax", YVisibleRange.Max);
            settings.Write("XLogAxisMin", mXLogVisibleRange.Min);
            settings.Write("XLogAxisMax", mXLogVisibleRange.Max);
            settings.Write("YLogAxisMin", mYLogVisibleRange.Min);
            settings.Write("YLogAxisMax", mYLogVisibleRange.Max);

            return settings;
        }

        /// <summary>
        /// Attempts to restore the state of this ViewModel from the given user file.
        /// </summary>
        /// <param name="settings">The user settings.</param>
        public void RestoreFromSettings(UserSettings settings)
        {
            // The axis mode is restored first, so that XVisibleRange and YVisibleRange below
            // address the range pair of the restored mode.
            if (settings.Exists("UseLogarithmicAxis"))
            {
                UseLogarithmicAxis = settings.ReadBoolean("UseLogarithmicAxis");
            }
            if (settings.Exists("ShowGammaCalculations"))
            {
                ShowGammaCalculations = settings.ReadBoolean("ShowGammaCalculations");
            }
            if (settings.Exists("AutoScaleX"))
            {
                AutoScaleX = settings.ReadBoolean("AutoScaleX");
            }
            if (settings.Exists("AutoScaleY"))
            {
                AutoScaleY = settings.ReadBoolean("AutoScaleY");
            }
            // Ranges MUST be set AFTER AutoScale is set.
            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !AutoScaleX)
            {
                // SetMinMax changes the existing range object in place instead of going through
                // the setter, so the change is announced by hand. Saved ranges are ignored while
                // that axis autoscales.
                XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty("XVisibleRange");
            }
            if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax") && !AutoScaleY)
            {
                YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
                UpdateProperty("YVisibleRange");
            }
            // The log ranges are set on their fields directly, so they are restored whichever mode
            // is active. The notification makes the chart re-read the active range.
            if (settings.Exists("XLogAxisMin") && settings.Exists("XLogAxisMax") && !AutoScaleX)
            {
                mXLogVisibleRange.SetMinMax(settings.ReadDouble("XLogAxisMin"), settings.ReadDouble("XLogAxisMax"));
                UpdateProperty("XVisibleRange");
            }
            if (settings.Exists("YLogAxisMin") && settings.Exists("YLogAxisMax") && !AutoScaleY)
            {
                mYLogVisibleRange.SetMinMax(settings.ReadDouble("YLogAxisMin"), settings.ReadDouble("YLogAxisMax"));
                UpdateProperty("YVisibleRange");
            }
        }

        #endregion

        /// <summary>
        /// Simplify the triggering of a PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the Property that has changed.</param>
        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
