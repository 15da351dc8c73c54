/*
 * Keeps a pressure trace model with crank-angle and pressure channels and mirrors it into a
 * SciChart series for a cylinder pressure chart. Whenever either channel raises DataChanged, the
 * chart series is rebuilt, but only when both channels hold the same nonzero number of points. A
 * reference series keeps a snap copy of the trace until it is cleared or snapped again. The SOC
 * series holds at most one marker placed on the current trace, so UpdateSOC should follow Update.
 * MAP is shown through a nullable value plus an availability flag. Axis auto-scale flags and
 * visible ranges round-trip through user settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using SciChart.Charting;
using SciChart.Charting.Common.Extensions;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;
using MotoSim.Common.Commands;
using MotoSim.Common.Extensions;
using MotoSim.Common.Settings;
using PressureTraceModel = BelvoRo.Core.Models.PressureTraceModel;
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Class containing view model logic for visualization of example pressure vs crank angle.
    /// </summary>
    public sealed class PressureTraceChartViewModel : INotifyPropertyChanged, ISupportsUserSettings, ISupportsSnapshot
    {

        #region Private Data

        /// <summary>
        /// Pressure trace model.
        /// </summary>
        private PressureTraceModel mCylinderPressureModel;

        /// <summary>
        /// View model for motored pressure chart.
        /// </summary>
        private MotoredPressureVsCrankAngleChartViewModel mMotoredPressureChartViewModel;

        /// <summary>
        /// View model for combustion metrics.
        /// </summary>
        private CombustionMetricsViewModel mCombustionMetricsViewModel;

        /// <summary>
        /// Data series of cylinder pressure vs. crank angle.
        /// </summary>
        private IDataSeries<double, double> mCylinderPressureDataSeries;

        /// <summary>
        /// Data series of reference pressure vs. crank angle.
        /// </summary>
        private IDataSeries<double, double> mReferencePressureDataSeries;

        /// <summary>
        /// Data series of SOC point.
        /// </summary>
        private IDataSeries<double, double> mSOCDataSeries;

        /// <summary>
        /// Synchronization context of UI thread.
        /// </summary>
        private SynchronizationContext mUIContext;

        /// <summary>
        /// View model for chart options.
        /// </summary>
        private GenericChartOptionsViewModel mChartOptions;

        /// <summary>
        /// Indicates whether or not the Y-axis should auto-scale.
        /// </summary>
        private bool mAutoScaleY;

        /// <summary>
        /// Indicates whether or not the X-axis should auto-scale.
        /// </summary>
        private bool mAutoScaleX;

        /// <summary>
        /// The visible range for the X-axis when auto-scale is off.
        /// </summary>
        private DoubleRange mXVisibleRange;

        /// <summary>
        /// The visible range for the Y-axis when auto-scale is off.
        /// </summary>
        private DoubleRange mYVisibleRange;

        /// <summary>
        /// Command for taking a snap of the current data.
        /// </summary>
        private ICommand mSnapCommand;

        /// <summary>
        /// Command for clearing the snaps.
        /// </summary>
        private ICommand mClearSnapCommand;

        #endregion

        #region Commands

        /// <summary>
        /// Enabled only while the cylinder trace has points; executing it copies the current trace
        /// into the reference series.
        /// </summary>
        public ICommand SnapCommand
        {
            get { return mSnapCommand; }
        }

        /// <summary>
        /// Enabled only while a snap exists; executing it empties the reference series.
        /// </summary>
        public ICommand ClearSnapCommand
        {
            get { return mClearSnapCommand; }
        }

        #endregion

        #region Public Data

        #region Immutable Data

        public string Title { get { return "Cylinder Pressure vs. Crank Angle"; } }

        /// <summary>
        /// Built from the crank-angle channel's name and units in the form "Name [Units]"; YLabel
        /// does the same with the pressure channel.
        /// </summary>
        public string XLabel
        {
            get
            {
                return mCylinderPressureModel.CrankAngle.Name + " [" + mCylinderPressureModel.CrankAngle.Units + "]";
            }
        }

        public string YLabel
        {
            get
            {
                return mCylinderPressureModel.Pressure.Name + " [" + mCylinderPressureModel.Pressure.Units + "]";
            }
        }

        public IDataSeries<double, double> CylinderPressureDataSeries
        {
            get { return mCylinderPressureDataSeries; }
        }

        public IDataSeries<double, double> ReferencePressureDataSeries
        {
            get { return mReferencePressureDataSeries; }
        }

        /// <summary>
        /// Forwards the series owned by the injected motored pressure view model; this class never
        /// fills or clears it.
        /// </summary>
        public IDataSeries<double, double> MotoredPressureDataSeries
        {
            get { return mMotoredPressureChartViewModel.DataSeries; }
        }

        public IDataSeries<double, double> SOCDataSeries
        {
            get { return mSOCDataSeries; }
        }

        public bool IsMAPAvailable
        {
            get { return mCylinderPressureModel.MAP.HasValue; }
        }

        /// <summary>
        /// Yields NaN when no MAP is set, so views should check IsMAPAvailable rather than the
        /// number itself.
        /// </summary>
        public double MAP
        {
            get { return mCylinderPressureModel.MAP ?? double.NaN; }
        }

        public GenericChartOptionsViewModel ChartOptions
        {
            get { return mChartOptions; }
        }

        public CombustionMetricsViewModel CombustionMetrics
        {
            get { return mCombustionMetricsViewModel; }
        }

        /// <summary>
        /// AutoRangeY is derived from this flag, so both names are raised; without the second
        /// notification the axis would keep its old range mode. Notifications fire even when the
        /// value does not change.
        /// </summary>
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
        /// Maps the flag onto SciChart's axis mode: true becomes AutoRange.Always and false becomes
        /// AutoRange.Never.
        /// </summary>
        public AutoRange AutoRangeY
        {
            get { return mAutoScaleY ? AutoRange.Always : AutoRange.Never; }
        }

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

        public AutoRange AutoRangeX
        {
            get { return mAutoScaleX ? AutoRange.Always : AutoRange.Never; }
        }

        /// <summary>
        /// Takes effect on the axis only while AutoScaleX is false; the setter replaces the whole
        /// range object and notifies.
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

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PressureTraceChartViewModel(
            GenericChartOptionsViewModel chartOptions,
            MotoredPressureVsCrankAngleChartViewModel motoredPressureViewModel,
            CombustionMetricsViewModel combustionMetricsViewModel)
        {
            // Initialize model.
            mCylinderPressureModel = new PressureTraceModel(420);
            // The motored and combustion metrics view models are stored as given and are not
            // created here.
            mMotoredPressureChartViewModel = motoredPressureViewModel;
            mCombustionMetricsViewModel = combustionMetricsViewModel;
            mChartOptions = chartOptions;
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;
            // Captures whatever context is current on the constructing thread, which is null on
            // threads that have none.
            mUIContext = SynchronizationContext.Current;
            mCylinderPressureModel.CrankAngle.DataChanged += OnPressureOrCrankAngleDataChanged;
            mCylinderPressureModel.Pressure.DataChanged += OnPressureOrCrankAngleDataChanged;

            // Initialize data series.
            mCylinderPressureDataSeries = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            mReferencePressureDataSeries = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            // The SOC series only ever holds one point, so it can demand sorted data, while the
            // two trace series accept crank angles in any order.
            mSOCDataSeries = new XyDataSeries<double, double>() { AcceptsUnsortedData = false };

            // Initialize options.
            mAutoScaleY = true;
            mAutoScaleX = false;
            // Defaults: X is fixed at -360..360, and Y auto-scales, so the 0..100 Y range matters
            // only once auto-scale is turned off.
            mXVisibleRange = new DoubleRange(-360, 360);
            mYVisibleRange = new DoubleRange(0, 100);

            // Initialize commands.
            mSnapCommand = new RelayCommand(ExecuteSnapCommand, CanExecuteSnapCommand);
            // Each command pairs an execute action with a can-execute predicate defined in the
            // snap region below.
            mClearSnapCommand = new RelayCommand(ExecuteClearSnapCommand, CanExecuteClearSnapCommand);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Invokes when zoom extents is requested in chart options.
        /// </summary>
        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            // Zooms the whole parent surface to fit its data, using the cylinder series to reach
            // that surface.
            mCylinderPressureDataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
        }

        /// <summary>
        /// Invokes when pressure or crank angle data changes.
        /// </summary>
        private void OnPressureOrCrankAngleDataChanged(object sender, EventArgs e)
        {
            // SuspendUpdates batches the clear and append into one redraw. Each channel raises its
            // own event, so one Update fires this twice. If 720 old points become 360, the
            // crank-angle write gives 360 against 720, and the series stays empty. The pressure
            // write then gives 360 against 360, and the series is rebuilt. With equal lengths, the
            // first event briefly pairs new angles with old pressures.
            using (mCylinderPressureDataSeries.SuspendUpdates())
            {
                mCylinderPressureDataSeries.Clear();
                if (mCylinderPressureModel.Pressure.Count == mCylinderPressureModel.CrankAngle.Count &&
                    mCylinderPressureModel.Pressure.Count > 0)
                    mCylinderPressureDataSeries.Append(mCylinderPressureModel.CrankAngle, mCylinderPressureModel.Pressure);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the cylinder pressure vs. crank angle chart.
        /// </summary>
        /// <param name="volume">Volume.</param>
        /// <param name="pressure">Pressure.</param>
        public void Update(IEnumerable<double> volume, IEnumerable<double> pressure)
        {
            // The first argument is written into the crank-angle channel. Crank angle is written
            // before pressure, which gives the two-event sequence described in the data-changed
            // handler.
            mCylinderPressureModel.CrankAngle.Write(volume);
            mCylinderPressureModel.Pressure.Write(pressure);
        }
        public void Update(IEnumerable<float> volume, IEnumerable<float> pressure)
        {
            // Converts both float sequences to double and delegates to the double overload.
            Update(volume.Convert<double, float>(), pressure.Convert<double, float>());
        }

        /// <summary>
        /// Updates MAP.
        /// </summary>
        /// <param name="value">MAP value.</param>
        public void UpdateMAP(double? value)
        {
            // Both MAP and IsMAPAvailable depend on this value, so both are raised.
            mCylinderPressureModel.MAP = value;
            UpdateProperty("MAP");
            UpdateProperty("IsMAPAvailable");
        }

        /// <summary>
        /// Updates SOC.
        /// </summary>
        /// <param name="value">SOC value.</param>
        public void UpdateSOC(double? value)
        {
            // The marker takes its X from the requested value and its Y from the nearest trace
            // point. For SOC 5.3 with the nearest point at 5.0 and 42 bar, the marker is (5.3,
            // 42). A null value, or a negative index from FindIndex, leaves the series empty.
            using (mSOCDataSeries.SuspendUpdates())
            {
                mSOCDataSeries.Clear();
                if (value != null)
                {
                    int ind = mCylinderPressureDataSeries.FindIndex(value.Value, SearchMode.Nearest);
                    if (ind >= 0)
                        mSOCDataSeries.Append(value.Value, mCylinderPressureDataSeries.YValues[ind]);
                }
            }
        }

        /// <summary>
        /// Clears the chart data.
        /// </summary>
        public void Clear()
        {
            // Clears the model, then resets MAP and SOC through their update methods so property
            // notifications fire and the SOC marker is removed.
            mCylinderPressureModel.Clear();
            UpdateMAP(null);
            UpdateSOC(null);
        }

        #endregion

        #region Snap Support

        /// <summary>
        /// Determines if snap command can be executed.
        /// </summary>
        private bool CanExecuteSnapCommand(object parameter)
        {
            // Re-evaluated by the command infrastructure; it reads the chart series, not the model
            // channels.
            return mCylinderPressureDataSeries.Count > 0;
        }

        /// <summary>
        /// Executes snap command.
        /// </summary>
        private void ExecuteSnapCommand(object parameter)
        {
            // Repeats the can-execute check because Execute can be invoked without CanExecute
            // being consulted.
            if (mCylinderPressureDataSeries.Count > 0)
            {
                using (mReferencePressureDataSeries.SuspendUpdates())
                {
                    mReferencePressureDataSeries.Clear();
                    // Copies the current X and Y values, so the snap stays fixed while later
                    // updates change the live trace.
                    mReferencePressureDataSeries.Append(
                        mCylinderPressureDataSeries.XValues,
                        mCylinderPressureDataSeries.YValues);
                }
            }
        }

        /// <summary>
        /// Determines if clear snap command can be executed.
        /// </summary>
        private bool CanExecuteClearSnapCommand(object parameter)
        {
            // Enabled only while a snap is present.
            return mReferencePressureDataSeries.Count > 0;
        }

        /// <summary>
        /// Executes clear snap command.
        /// </summary>
        private void ExecuteClearSnapCommand(object parameter)
        {
            using (mReferencePressureDataSeries.SuspendUpdates())
            {
                mReferencePressureDataSeries.Clear();
            }
        }

        #endregion

        #region ISupportsUserSettings

        /// <summary>
        /// Gets view model-specific settings.
        /// </summary>
        public UserSettings GetSettings(string name)
        {
            // Writes six keys under the given name; range bounds are written even while auto-scale
            // is on.
            var result = new UserSettings() { Name = name };
            result.Write("AutoScaleX", this.AutoScaleX);
            result.Write("AutoScaleY", this.AutoScaleY);
            result.Write("XAxisMin", this.XVisibleRange.Min);
            result.Write("XAxisMax", this.XVisibleRange.Max);
            result.Write("YAxisMin", this.YVisibleRange.Min);
            result.Write("YAxisMax", this.YVisibleRange.Max);
            return result;
        }

        /// <summary>
        /// Initializes view model-specific settings.
        /// </summary>
        public void RestoreFromSettings(UserSettings settings)
        {
            // The auto-scale flags are restored first because the range blocks below read them.
            // Missing keys leave the current values untouched.
            if (settings.Exists("AutoScaleX")) this.AutoScaleX = settings.ReadBoolean("AutoScaleX");
            if (settings.Exists("AutoScaleY")) this.AutoScaleY = settings.ReadBoolean("AutoScaleY");
            // The stored X range is applied only when both bounds exist and X auto-scale is off.
            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !this.AutoScaleX)
            {
                // SetMinMax changes the existing range object in place and bypasses the property
                // setter, so the change must be raised explicitly on the next line.
                this.XVisibleRange.SetMinMax(
                    settings.ReadDouble("XAxisMin"),
                    settings.ReadDouble("XAxisMax"));
                UpdateProperty("XVisibleRange");
            }
            if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax") && !this.AutoScaleY)
            {
                // Same in-place update for Y, applied only when both bounds exist and Y auto-scale
                // is off.
                this.YVisibleRange.SetMinMax(
                    settings.ReadDouble("YAxisMin"),
                    settings.ReadDouble("YAxisMax"));
                UpdateProperty("YVisibleRange");
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the name passed must match a
        /// public property for bindings to refresh.
        /// </summary>
        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
