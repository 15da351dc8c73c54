using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using SciChart.Charting;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;
using PressureWaveform = BelvoRo.Core.Models.PressureWaveform;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Class containing view model logic for visualization of Pressure waveform data.
    /// </summary>
    public sealed class PressureWaveformChartViewModel : INotifyPropertyChanged
    {

        #region Private Data

        /// <summary>
        /// The pressure waveform to visualize.
        /// </summary>
        private PressureWaveform mWaveform;

        /// <summary>
        /// Data series of waveform ADC vs. crank angle.
        /// </summary>
        private IDataSeries<double, ushort> mADCDataSeries;

        /// <summary>
        /// Data series of waveform Electrical (pressure) vs. crank angle.
        /// </summary>
        private IDataSeries<double, double> mElectricalDataSeries;

        /// <summary>
        /// Data series of waveform bar (pressure) vs. crank angle.
        /// </summary>
        private IDataSeries<double, double> mBarDataSeries;

        /// <summary>
        /// Renderable model for ADC data.
        /// </summary>
        private LineRenderableSeriesViewModel mADCRenderableSeriesViewModel;

        /// <summary>
        /// Renderable model for Electrical data.
        /// </summary>
        private LineRenderableSeriesViewModel mElectricalRenderableSeriesViewModel;

        /// <summary>
        /// Renderable model for bar data.
        /// </summary>
        private LineRenderableSeriesViewModel mBarRenderableSeriesViewModel;

        /// <summary>
        /// Generic chart options.
        /// </summary>
        private GenericChartOptionsViewModel mChartOptions;

        #endregion

        #region Public Data

        #region Immutable Data

        /// <summary>
        /// The waveform.
        /// </summary>
        public PressureWaveform Waveform
        {
            get { return mWaveform; }
        }

        /// <summary>
        /// Gets waveform name.
        /// </summary>
        public string Name
        {
            get { return mWaveform.Name; }
        }

        /// <summary>
        /// Gets the generic chart options view model.
        /// </summary>
        public GenericChartOptionsViewModel ChartOptions
        {
            get { return mChartOptions; }
        }

        /// <summary>
        /// Gets the ADC (raw, unscaled) data series.
        /// </summary>
        public IDataSeries<double, ushort> ADCDataSeries
        {
            get { return mADCDataSeries; }
        }

        /// <summary>
        /// Gets the Electrical (scaled pressure) data series.
        /// </summary>
        public IDataSeries<double, double> ElectricalDataSeries
        {
            get { return mElectricalDataSeries; }
        }

        /// <summary>
        /// Gets the bar (scaled pressure) data series.
        /// </summary>
        public IDataSeries<double, double> BarDataSeries
        {
            get { return mBarDataSeries; }
        }

        /// <summary>
        /// Gets the renderable series.
        /// </summary>
        public IEnumerable<LineRenderableSeriesViewModel> RenderableSeries
        {
            get
            {
                // A new array is returned on every read, in ADC, Electrical, Bar order.
                return new LineRenderableSeriesViewModel[]
                    { mADCRenderableSeriesViewModel, mElectricalRenderableSeriesViewModel, mBarRenderableSeriesViewModel };
            }
        }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PressureWaveformChartViewModel(PressureWaveform waveform)
        {
            // Save waveform.
            mWaveform = waveform;

            // Subscribe to waveform events.
            mWaveform.WaveformChanged += OnWaveformChanged;
            // A single-value edit and a whole-waveform change both trigger the same full rebuild
            // of all three series.
            mWaveform.WaveformValueChanged += OnWaveformChanged;

            // Initialize data series.
            mADCDataSeries = new XyDataSeries<double, ushort>() { SeriesName = "ADC" };
            mElectricalDataSeries = new XyDataSeries<double, double>() { SeriesName = "Electrical" };
            mBarDataSeries = new XyDataSeries<double, double>() { SeriesName = "Bar" };

            // Setup chart options.
            mChartOptions = new GenericChartOptionsViewModel() { IsRolloverEnabled = false };

            // Initialize renderable series.
            mADCRenderableSeriesViewModel = new LineRenderableSeriesViewModel()
            {
                Stroke = System.Windows.Media.Colors.Blue,
                StrokeThickness = 2,
                IsVisible = false,
                DataSeries = ADCDataSeries
            };
            // Each YAxisId must match an axis id declared by the chart view. ADC has no id, so it
            // uses the default axis.
            mElectricalRenderableSeriesViewModel = new LineRenderableSeriesViewModel()
            {
                Stroke = System.Windows.Media.Colors.Red,
                StrokeThickness = 2,
                YAxisId = "ElectricalYAxis",
                IsVisible = false,
                DataSeries = ElectricalDataSeries
            };
            // Bar is the only series visible at first; ADC and Electrical start hidden.
            mBarRenderableSeriesViewModel = new LineRenderableSeriesViewModel()
            {
                Stroke = System.Windows.Media.Colors.Green,
                StrokeThickness = 2,
                YAxisId = "BarYAxis",
                DataSeries = BarDataSeries
            };

            // Initialize data.
            OnWaveformChanged(null, null);
        }

        #endregion

        #region Waveform Binding Logic

        /// <summary>
        /// Invokes when waveform changes.
        /// </summary>
        private void OnWaveformChanged(object sender, EventArgs e)
        {
            // Each series is cleared and refilled in its own suspended batch. An empty waveform
            // leaves all three cleared.
            using (mADCDataSeries.SuspendUpdates())
            {
                mADCDataSeries.Clear();
                if (mWaveform.Count > 0)
                    mADCDataSeries.Append(mWaveform.CrankAngle, mWaveform.ADC);
            }
            using (mElectricalDataSeries.SuspendUpdates())
            {
                mElectricalDataSeries.Clear();
                if (mWaveform.Count > 0)
                    mElectricalDataSeries.Append(mWaveform.CrankAngle, mWaveform.Electrical);
            }
            using (mBarDataSeries.SuspendUpdates())
            {
                mBarDataSeries.Clear();
                if (mWaveform.Count > 0)
                    mBarDataSeries.Append(mWaveform.CrankAngle, mWaveform.Bar);
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
