using BelvoRo.Core.Models;
using MotoSim.Common.Extensions;
using SciChart.Charting.Model.DataSeries;
using SciChart.Core.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// This is the ViewModel for the motored cylinder pressure vs. crank angle diagram.
    /// </summary>
    public sealed class MotoredPressureVsCrankAngleChartViewModel
        : INotifyPropertyChanged
    {
        #region Members

        // Model containing all data related to motored cylinder pressure vs. crank angle,
        // including the motored peg angle.
        MotoredPressureVsCrankAngleModel mModel = null;

        // This is the data series used with SciChart lib (motored pressure vs. crank angle).
        private IDataSeries<double, double> mXyDataSeries = null;

        // This object saves the current execution context; used to update UI controls, among
        // other things.
        private readonly SynchronizationContext mUIContext = null;

        // This object is used to control the chart options such as chart title, min/max scale
        // controls, etc.
        private readonly GenericChartOptionsViewModel mChartOptions = null;

        #endregion
        #region Properties

        /// <summary>
        /// Gets the Title property.  This is a read-only property.
        /// </summary>
        public string Title
        {
            // property accessor
            get { return "Motored Pressure vs. Crank Angle"; }
        }
        /// <summary>
        /// Gets the XLabel property.  This is a read-only property.
        /// </summary>
        public string XLabel
        {
            get { return mModel.CrankAngle.Name + " [" + mModel.CrankAngle.Units + "]"; }
        }
        /// <summary>
        /// Gets the YLabel property.  This is a read-only property.
        /// </summary>
        public string YLabel
        {
            get { return mModel.MotoredPressure.Name + " [" + mModel.MotoredPressure.Units + "]"; }
        }
        /// <summary>
        /// Gets the DataSeries property.  This is a read-only property.
        /// </summary>
        public IDataSeries<double, double> DataSeries
        {
            // property accessor
            get { return mXyDataSeries; }
        }
        /// <summary>
        /// Gets a boolean value indicating if the motored peg angle is available or not.
        /// </summary>
        public bool IsMotoredPegAngleAvailable
        {
            // Null means no peg angle has been given.
            get { return mModel.MotoredPegAngle.HasValue; }
        }
        /// <summary>
        /// Gets the Peg angle value, if available, otherwise NaN.
        /// </summary>
        public double MotoredPegAngle
        {
            // NaN is returned when no angle is set, so bindings always get a double. Check
            // IsMotoredPegAngleAvailable before using the value.
            get { return (mModel.MotoredPegAngle.HasValue ? mModel.MotoredPegAngle.Value : double.NaN); }
        }
        /// <summary>
        /// Gets the ChartOptions property.  This is a read-only property.
        /// </summary>
        public GenericChartOptionsViewModel ChartOptions
        {
            // property accessor
            get { return mChartOptions; }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Instantiate this class.
        /// </summary>
        /// <param name="chartOptions">Options for the associated chart.</param>
        public MotoredPressureVsCrankAngleChartViewModel(GenericChartOptionsViewModel chartOptions)
        {
            // instantiate private child objects
            mModel = new MotoredPressureVsCrankAngleModel(42 * 10); // Instantiate for 10 seconds of data

            // Store parameters in internal members.
            mChartOptions = chartOptions;

            // Subscribe to zoom extents requested in the chart.
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            // Subscribe to model events
            mModel.PropertyChanged += OnModelPropertyChanged;

            // Store the current execution context so that we can marshall back to the UI thread
            // later as needed
            mUIContext = SynchronizationContext.Current;

            // Subscribe to model events
            mModel.CrankAngle.DataChanged += OnVolumeOrCrankAngleDataChanged;
            // Both buffers use the same handler, which rebuilds the whole series from both buffers
            // each time.
            mModel.MotoredPressure.DataChanged += OnVolumeOrCrankAngleDataChanged;

            // Instantiate the data series.
            mXyDataSeries = new XyDataSeries<double, double>()
            {
                AcceptsUnsortedData = true
            };
        }

        /// <summary>
        /// Handles zoom extents requested by the chart options by invalidating the chart data
        /// source to force a fit to window.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            mXyDataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
        }

        /// <summary>
        /// Handles any changes from the model.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the peg angle is forwarded. Both properties are read from it, so both are
            // announced.
            if (e.PropertyName == "MotoredPegAngle")
            {
                UpdateProperty("MotoredPegAngle");
                UpdateProperty("IsMotoredPegAngleAvailable");
            }
        }

        /// <summary>
        /// Handles new data availability for crank angle and motored pressure; used to append
        /// new data to the associated data series.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void OnVolumeOrCrankAngleDataChanged(object sender, EventArgs e)
        {
            // Suspend observables notifications until update complete to avoid producing multiple
            // notification events during one complete update process.
            using (mXyDataSeries.SuspendUpdates())
            {
                // The series is cleared first, so mismatched or empty buffers show no trace rather
                // than an old one. Unlike the pressure-volume loop, no closing point is appended,
                // and the trace stays open.
                mXyDataSeries.Clear();

                // Need to ensure that the buffers are the same size, and not-empty.
                if (mModel.MotoredPressure.Count == mModel.CrankAngle.Count && mModel.MotoredPressure.Count > 0)
                {
                    // Append the new data to the data series.
                    mXyDataSeries.Append(mModel.CrankAngle, new IEnumerable<double>[] { mModel.MotoredPressure });
                }
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Update the chart data with the specified new crank angular position and motored
        /// pressure, specified as double values.
        /// </summary>
        /// <param name="crankAngle">New crank angular position (degrees).</param>
        /// <param name="volume">New motored pressure.</param>
        public void Update(IEnumerable<double> crankAngle, IEnumerable<double> volume)
        {
            // The second argument is written to the motored pressure buffer. Neither buffer is
            // clamped, as this chart has no logarithmic mode.
            mModel.CrankAngle.Write(crankAngle);
            mModel.MotoredPressure.Write(volume);
        }

        /// <summary>
        /// Update the chart data with the specified new crank angular position and motored
        /// pressure, specified as the IEnumerable<float> type.
        /// </summary>
        /// <param name="crankAngle">New crank angular position (degrees).</param>
        /// <param name="volume">New motored pressure.</param>
        public void Update(IEnumerable<float> crankAngle, IEnumerable<float> volume)
        {
            // Floats are widened to double and sent through the double overload.
            Update(crankAngle.Convert<double, float>(), volume.Convert<double, float>());
        }

        /// <summary>
        /// Updates the motored peg angle display.
        /// </summary>
        /// <param name="value">The motored PEG angle to display on the chart.</param>
        public void UpdateMotoredPegAngle(double? value)
        {
            // Passing null clears the angle. MotoredPegAngle then reads NaN and
            // IsMotoredPegAngleAvailable reads false.
            mModel.MotoredPegAngle = value;
        }

        /// <summary>
        /// Clear any data in the chart.
        /// </summary>
        public void Clear()
        {
            // Only the model is cleared here. The series changes only through the DataChanged
            // handler.
            mModel.Clear();
        }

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
