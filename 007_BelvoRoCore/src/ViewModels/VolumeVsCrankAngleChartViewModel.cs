namespace BelvoRo.Core.ViewModels
{
    using BelvoRo.Core.Models;
    using MotoSim.Common.Extensions;
    using SciChart.Charting.Model.DataSeries;
    using SciChart.Core.Framework;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;

    /// <summary>
    /// View model backing logic for a <see cref="VolumeVsCrankAngleChart"/>
    /// </summary>
    public sealed class VolumeVsCrankAngleChartViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Underlying volume vs. crank angle plot that contains the parsed data
        /// </summary>
        private VolumeVsCrankAngleModel mModel;

        /// <summary>
        /// XY data series that is backed by the view
        /// </summary>
        private IDataSeries<double, double> mXyDataSeries;

        /// <summary>
        /// UI context for updating the GUI via the dispatcher
        /// </summary>
        private SynchronizationContext mUIContext;

        /// <summary>
        /// Chart options for this chart
        /// </summary>
        private GenericChartOptionsViewModel mChartOptions;


        /// <summary>
        /// Gets the chart title
        /// </summary>
        public string Title
        {
            get { return "Volume vs. Crank Angle"; }
        }

        /// <summary>
        /// Gets the X axis label, which consists of the name [units] of the crank angle DataSig
        /// </summary>
        public string XLabel
        {
            // For example, a name of "Angle" with units "deg" gives "Angle [deg]". The Y label
            // follows the same form.
            get { return mModel.CrankAngle.Name + " [" + mModel.CrankAngle.Units + "]"; }
        }

        /// <summary>
        /// Gets the Y axis label, which consists of the name [units] of the Volume DataSig
        /// </summary>
        public string YLabel
        {
            get { return mModel.Volume.Name + " [" + mModel.Volume.Units + "]"; }
        }

        /// <summary>
        /// Gets the data series for this view
        /// </summary>
        public IDataSeries<double, double> DataSeries
        {
            get { return mXyDataSeries; }
        }

        /// <summary>
        /// Gets the chart options for this view
        /// </summary>
        public GenericChartOptionsViewModel ChartOptions
        {
            get { return mChartOptions; }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public VolumeVsCrankAngleChartViewModel(GenericChartOptionsViewModel chartOptions)
        {
            mModel = new VolumeVsCrankAngleModel(420);

            mChartOptions = chartOptions;
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

            mUIContext = SynchronizationContext.Current;

            // Both signals report through one handler, which rebuilds the whole series from the
            // model whenever either side changes.
            mModel.CrankAngle.DataChanged += OnVolumeOrCrankAngleDataChanged;
            mModel.Volume.DataChanged += OnVolumeOrCrankAngleDataChanged;

            // AcceptsUnsortedData lets crank angle values be appended even when they are not in
            // ascending X order.
            mXyDataSeries = new XyDataSeries<double, double> { AcceptsUnsortedData = true };
        }


        #region [ Events ]

        private void OnChartOptionsZoomExtentsRequested(object sender, System.EventArgs e)
        {
            mXyDataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
        }


        private void OnVolumeOrCrankAngleDataChanged(object sender, System.EventArgs e)
        {
            // SuspendUpdates holds redraws until the using block ends, so the clear and the refill
            // reach the chart as one change.
            using (mXyDataSeries.SuspendUpdates())
            {
                mXyDataSeries.Clear();

                // Points are appended only when both signals hold the same nonzero count. A
                // mismatch leaves the series empty rather than pairing values of unequal length.
                if ((mModel.Volume.Count == mModel.CrankAngle.Count) && mModel.Volume.Count > 0)
                {
                    mXyDataSeries.Append(mModel.CrankAngle, mModel.Volume);
                }
            }
        }

        #endregion


        /// <summary>
        /// Updates the data series with a new set of data, forcing a clear and repopulation of any data.
        /// </summary>
        /// <param name="crankAngle">Crank angle values (x axis)</param>
        /// <param name="volume">Volume values (y axis)</param>
        public void Update(IEnumerable<double> crankAngle, IEnumerable<double> volume)
        {
            // Crank angle is written before volume. Until both hold matching data, the handler
            // above keeps the chart empty.
            mModel.CrankAngle.Write(crankAngle);
            mModel.Volume.Write(volume);
        }

        /// <summary>
        /// Updates the data series with a new set of data, forcing a clear and repopulation of any data.
        /// </summary>
        /// <param name="crankAngle">Crank angle values (x axis)</param>
        /// <param name="volume">Volume values (y axis)</param>
        public void Update(IEnumerable<float> crankAngle, IEnumerable<float> volume)
        {
            // The float overload converts both sequences to double and goes through the double
            // overload, so both paths share the same write order.
            this.Update(
                crankAngle.Convert<double, float>(),
                volume.Convert<double, float>());
        }

        /// <summary>
        /// Clears the chart model
        /// </summary>
        public void Clear()
        {
            mModel.Clear();
        }



        #region INotifyPropertyChanged Implementation
        /// <summary>
        /// Event that is fired when properties in this class change
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Updates the view that a property changed
        /// </summary>
        /// <param name="propertyName">Name of the property which changed</param>
        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
