/*
 * Feeds up to twenty per-cylinder pressure traces, plotted against crank angle, into SciChart data
 * series for a chart that binds through property-change notifications. Callers push crank-angle
 * and waveform sequences through Update, which shifts the angles by an offset and writes both into
 * one shared model. When a model vector raises DataChanged, a single handler finds which cylinder
 * it belongs to, rebuilds that cylinder's series and sets or clears its ShowSeries flag. Axis
 * auto-scale flags and visible ranges are exposed as bindable properties and round-trip through
 * UserSettings, and Clear empties the model and every series and hides them all.
 */
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using MotoSim.Common.Extensions;
using MotoSim.Common.Settings;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace BelvoRo.Core.ViewModels
{
    public sealed class WaveformVsCrankAngleAllCylindersChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        #region Public Properties

        public string Title { get { return "Cylinder Pressure vs. Crank Angle"; } }
        public string XLabel { get { return "Crank Angle [°]"; } }
        public string YLabel { get { return "Pressure [" + YUnits + "]"; } }
        /// <summary>
        /// Reads and writes the units of the first waveform only. Setting it also raises YLabel,
        /// because the label text is built from these units.
        /// </summary>
        public string YUnits
        {
            get { return mModel.Waveforms[0].Units; }
            set
            {
                mModel.Waveforms[0].Units = value;
                UpdateProperty("YUnits");
                UpdateProperty("YLabel");
            }
        }
        /// <summary>
        /// Twenty series, one per cylinder; the series for cylinder n sits at index n-1.
        /// </summary>
        public IDataSeries<double, double>[] DataSeries { get { return mXyDataSeries; } }
        public GenericChartOptionsViewModel ChartOptions { get { return mChartOptions; } }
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
        /// Has no setter of its own, so the AutoScaleY setter raises its notification. True maps to
        /// AutoRange.Always and false to AutoRange.Never.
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
        /// <summary>
        /// Only replacing the whole range notifies. Changing the existing object in place, as
        /// RestoreFromSettings does, needs a separate UpdateProperty call.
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
        public DoubleRange YVisibleRange
        {
            get { return mYVisibleRange; }
            set
            {
                mYVisibleRange = value;
                UpdateProperty("YVisibleRange");
            }
        }
        /// <summary>
        /// One visibility flag per series. Writing an element does not notify, so the code that
        /// changes a flag raises "ShowSeries" itself.
        /// </summary>
        public bool[] ShowSeries { get { return mShowSeries; } }
        #endregion

        #region Public Methods

        public WaveformVsCrankAngleAllCylindersChartViewModel(GenericChartOptionsViewModel chartOptions)
        {
            // Create the Model...
            mModel = new WaveformVsCrankAngleAllCylindersModel(420, "bar");
            // This scratch buffer starts at the crank angle count of the first cylinder when the
            // view model is built. It is resized to match the input when the counts differ.
            mBuffer = new double[mModel.CrankAngles[0].Count];

            // Create the ViewModels for the chart...
            mChartOptions = chartOptions;
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            // Create the DataSeries...
            mUIContext = SynchronizationContext.Current;
            // Series, flags and model vectors are matched index by index, so this loop needs the
            // model to hold at least twenty crank-angle and twenty waveform vectors.
            mXyDataSeries = new XyDataSeries<double, double>[20];
            mShowSeries = new bool[20];
            for (int i=0; i < 20; i++)
            {
                mModel.CrankAngles[i].DataChanged += OnWaveformOrCrankAngleDataChanged;
                mModel.Waveforms[i].DataChanged += OnWaveformOrCrankAngleDataChanged;
                // AcceptsUnsortedData lets Append take crank angles in any order, not only
                // ascending.
                mXyDataSeries[i] = new XyDataSeries<double, double> { AcceptsUnsortedData = true, SeriesName = mModel.Waveforms[i].Name };
                mShowSeries[i] = false;
            }

            // Auto-scale...
            mAutoScaleX = true;
            mAutoScaleY = true;
            mXVisibleRange = new DoubleRange();
            mYVisibleRange = new DoubleRange();
        }
        public void Update(int cylinder, double angleOffset, IEnumerable<double> crankAngle, IEnumerable<double> waveform)
        {
            // Only cylinder numbers 1 to 20 are accepted and anything else is silently ignored;
            // for example, cylinder 3 writes model index 2.
            if (cylinder > 0 && cylinder <= 20)
            {
                // Materialises the sequence into an array so AdjustCrankAngleOffset can index and
                // size it.
                double[] copy = crankAngle.ToArray();
                // Crank angles are written before the waveform. If each write raises DataChanged,
                // the counts can differ between the two writes, so the series is hidden until the
                // waveform write makes the counts equal again.
                mModel.CrankAngles[cylinder-1].Write(AdjustCrankAngleOffset(copy, angleOffset));
                mModel.Waveforms[cylinder-1].Write(waveform);
            }
        }
        public void Update(int cylinder, double angleOffset, IEnumerable<float> crankAngle, IEnumerable<float> waveform)
        {
            // Widens both float sequences to double and hands them to the double overload.
            Update(cylinder, angleOffset, crankAngle.Convert<double, float>(), waveform.Convert<double, float>());
        }
        public void Clear()
        {
            // Clear the Model...
            mModel.Clear();

            // Clear the DataSeries...
            for (int i=0; i < 20; i++)
            {
                mXyDataSeries[i].Clear();
                mShowSeries[i] = false;
            }
            // A single notification is raised after all flags are reset, rather than one per
            // series.
            UpdateProperty("ShowSeries");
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
            // The auto-scale flags are restored first, so the checks below see the restored
            // values. A stored axis range is applied only while auto-scaling is off; for example,
            // AutoScaleX=false with XAxisMin=-360 and XAxisMax=360 sets the X range to -360..360.
            if (settings.Exists("AutoScaleX")) AutoScaleX = settings.ReadBoolean("AutoScaleX");
            if (settings.Exists("AutoScaleY")) AutoScaleY = settings.ReadBoolean("AutoScaleY");
            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !AutoScaleX)
            {
                // SetMinMax changes the existing range in place and bypasses the property setter,
                // so the change is announced on the next line.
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
            // Goes through the first series to reach its parent chart surface and asks that
            // surface to zoom to fit the data.
            mXyDataSeries[0].InvalidateParentSurface(SciChart.Charting.Model.DataSeries.RangeMode.ZoomToFit, true);
        }
        private void OnWaveformOrCrankAngleDataChanged(object sender, EventArgs e)
        {
            // The sender is a crank-angle or waveform vector, and IndexOf maps it to its cylinder
            // index. Any sender that is not a DataVectorModel, or that the model does not know, is
            // ignored.
            DataVectorModel dataVectorModel = sender as DataVectorModel;
            if (dataVectorModel != null)
            {
                int index;
                if (mModel.IndexOf(dataVectorModel, out index))
                {
                    // SuspendUpdates groups the clear and the append so the chart redraws once,
                    // when the using block disposes it.
                    using (mXyDataSeries[index].SuspendUpdates())
                    {
                        // Clear the data series...
                        mXyDataSeries[index].Clear();

                        // Set the data series...
                        if (mModel.Waveforms[index].Count == mModel.CrankAngles[index].Count && mModel.Waveforms[index].Count > 0)
                        {
                            mXyDataSeries[index].Append(mModel.CrankAngles[index], mModel.Waveforms[index]);

                            // Make the series visible...
                            if (!mShowSeries[index])
                            {
                                mShowSeries[index] = true;
                                UpdateProperty("ShowSeries");
                            }
                        }
                        else
                        {
                            // Make the series not visible...
                            if (mShowSeries[index])
                            {
                                mShowSeries[index] = false;
                                UpdateProperty("ShowSeries");
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A zero offset returns the input array itself. Any other offset writes shifted values
        /// into mBuffer and returns that buffer; for example, angles {0, 1, 2} with offset 90 give
        /// {90, 91, 92}. The next call with a non-zero offset overwrites the same buffer.
        /// </summary>
        private double[] AdjustCrankAngleOffset(double[] angles, double offset)
        {
            if (offset == 0.0)
            {
                return angles;
            }
            // The buffer is resized to the input length, so every angle is kept.
            if (mBuffer.Length != angles.Length)
            {
                mBuffer = new double[angles.Length];
            }
            for (int i=0; i < mBuffer.Length; i++)
            {
                mBuffer[i] = angles[i] + offset;
            }
            return mBuffer;
        }
        private void UpdateProperty(string propertyName)
        {
            // Copying the handler into a local stops it from becoming null between the check and
            // the call if the last subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Private Members

        private WaveformVsCrankAngleAllCylindersModel mModel;
        private IDataSeries<double, double>[] mXyDataSeries;
        private SynchronizationContext mUIContext;
        private GenericChartOptionsViewModel mChartOptions;
        private bool mAutoScaleY;
        private bool mAutoScaleX;
        private DoubleRange mXVisibleRange;
        private DoubleRange mYVisibleRange;
        private double[] mBuffer;
        private bool[] mShowSeries;
        #endregion
    }
}
