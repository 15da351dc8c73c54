using BelvoRo.Core.Models;
using MotoSim.Common.Settings;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.Visuals.RenderableSeries;
using System;
using System.Linq;
using SciChart.Data.Model;
using SciChart.Charting.Model.DataSeries;
using System.ComponentModel;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Provides support for the user interface display of the ECU performance chart
    /// </summary>
    public sealed class ECUSystemMetricsViewModel : INotifyPropertyChanged
    {
        #region Private Members

        private ECUSystemMetricsModel mModel;
        /// <summary>
        /// Four fixed points at X 0 to 3, one per CPU category. UpdateChart writes them in the same
        /// order that XAxisLabelProvider labels them.
        /// </summary>
        private XyDataSeries<int, float> mXyDataSeries;
        private XAxisLabelProvider mLabelProvider;

        #endregion

        #region Public Membrs

        /// <summary>
        /// Gets the chart title
        /// </summary>
        public string Title
        {
            get
            {
                return "ECU Performance";
            }
        }

        /// <summary>
        /// Gets the chart Y axis title
        /// </summary>
        public string YLabel
        {
            get
            {
                return "Performance [%]";
            }
        }

        /// <summary>
        /// Gets the data series feeding the surface
        /// </summary>
        public IDataSeries<int, float> DataSeries
        {
            get
            {
                return mXyDataSeries;
            }
        }

        /// <summary>
        /// Gets the label provided
        /// </summary>
        public XAxisLabelProvider LabelProvider
        {
            get
            {
                return mLabelProvider;
            }
        }

        /// <summary>
        /// Gets the CPU idle percentage
        /// </summary>
        public float CPUIdlePercent
        {
            get
            {
                // A missing value, such as one not yet reported or cleared by Reset, reads as 0.
                // The chart therefore shows missing data as 0%.
                if (mModel.CPUIdlePercent.HasValue == false) return 0f;
                return mModel.CPUIdlePercent.Value;
            }
        }

        /// <summary>
        /// Gets the CPU foreground percentage
        /// </summary>
        public float CPUForegroundPercent
        {
            get
            {
                if (mModel.CPUForegroundPercent.HasValue == false) return 0f;
                return mModel.CPUForegroundPercent.Value;
            }
        }

        /// <summary>
        /// Gets the CPU background percentage
        /// </summary>
        public float CPUBackgroundPercent
        {
            get
            {
                if (mModel.CPUBackgroundPercent.HasValue == false) return 0f;
                return mModel.CPUBackgroundPercent.Value;
            }
        }

        /// <summary>
        /// Gets the CPU interrupts percentage
        /// </summary>
        public float CPUInterruptsPercent
        {
            get
            {
                if (mModel.CPUInterruptsPercent.HasValue == false) return 0f;
                return mModel.CPUInterruptsPercent.Value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of the <see cref="ECUSystemMetricsViewModel"/> class
        /// </summary>
        public ECUSystemMetricsViewModel()
        {
            mModel = new ECUSystemMetricsModel();
            // Model property names are forwarded unchanged, so they must match this class's
            // property names for bindings to refresh. Every model change also rewrites all four
            // bars.
            mModel.PropertyChanged += OnModelPropertyChanged;

            mLabelProvider = new XAxisLabelProvider();
            mXyDataSeries = new XyDataSeries<int, float>(5);

            // Placeholders must exist before UpdateChart, because it only rewrites existing points
            // and never appends.
            for (int index = 0; index < 4; ++index)
            {
                mXyDataSeries.Append(index, 0.0f);
            }

            // Model values start as null, so the first chart shows four bars at 0.
            UpdateChart();
        }

        #endregion

        #region Private Members

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty(e.PropertyName);
            UpdateChart();
        }

        private void UpdateChart()
        {
            using (mXyDataSeries.SuspendUpdates())
            {
                // Point 0 is Interrupts, 1 Foreground, 2 Background and 3 Idle. Changing this
                // order requires the same change in FormatLabel.
                mXyDataSeries.Update(0, CPUInterruptsPercent);
                mXyDataSeries.Update(1, CPUForegroundPercent);
                mXyDataSeries.Update(2, CPUBackgroundPercent);
                mXyDataSeries.Update(3, CPUIdlePercent);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the CPU idle percentage value
        /// </summary>
        /// <param name="value">The new CPU idle percentage</param>
        public void UpdateCPUIdlePercent(float? value)
        {
            mModel.CPUIdlePercent = value;
        }

        /// <summary>
        /// Updates the CPU foreground percentage value
        /// </summary>
        /// <param name="value">The new CPU foreground percentage</param>
        public void UpdateCPUForegroundPercent(float? value)
        {
            mModel.CPUForegroundPercent = value;
        }

        /// <summary>
        /// Updates the CPU background percentage value
        /// </summary>
        /// <param name="value">The new CPU background percentage</param>
        public void UpdateCPUBackgroundPercent(float? value)
        {
            mModel.CPUBackgroundPercent = value;
        }

        /// <summary>
        /// Updates the CPU interrupts percentage value
        /// </summary>
        /// <param name="value">The new CPU interrupts percentage</param>
        public void UpdateCPUInterruptsPercent(float? value)
        {
            mModel.CPUInterruptsPercent = value;
        }

        /// <summary>
        /// Resets the user interface and all chart data
        /// </summary>
        public void Reset()
        {
            // Setting each value to null makes its getter read 0, which drops the bars to zero.
            UpdateCPUIdlePercent(null);
            UpdateCPUForegroundPercent(null);
            UpdateCPUBackgroundPercent(null);
            UpdateCPUInterruptsPercent(null);
        }

        #endregion

        #region Events

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Helper Classes

        /// <summary>
        /// Provides support for obtaining custom labels on the ECU Performance axis
        /// </summary>
        public class XAxisLabelProvider : NumericLabelProvider
        {
            /// <inheritdoc />
            public override string FormatLabel(IComparable dataValue)
            {
                // Only ticks 0 to 3 get names. Any other tick gets an empty label, so extra ticks
                // show no text.
                switch (Convert.ToInt32(dataValue))
                {
                    case 0: return "Interrupts";
                    case 1: return "Foreground";
                    case 2: return "Background";
                    case 3: return "Idle";
                }
                return string.Empty;
            }

            /// <inheritdoc />
            public override string FormatCursorLabel(IComparable dataValue)
            {
                // Cursor tooltips use the same category names as the axis.
                return FormatLabel(dataValue);
            }
        }

        #endregion
    }
}
