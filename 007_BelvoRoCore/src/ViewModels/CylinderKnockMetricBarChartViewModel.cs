/*
 * Drives a column chart with three knock series: knock ratio, knock saturation and reference
 * saturation. Each series has fixed slots at X = 1 to 20, preset to NaN. Update(cylinder) reads
 * that cylinder's statistics from the manager, writes each metric's average into its slot and
 * records the knock-window status. If X auto-scaling is on, it also widens the X axis to the
 * highest cylinder that has shown an active window. The widening is posted to the
 * SynchronizationContext captured when the object was built. Threshold settings are pushed into
 * every series' palette provider. Flags, thresholds, axis ranges and series visibility are saved
 * to and restored from user settings.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.PaletteProviders;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using BelvoRo.Core.Models;
using MotoSim.Common.Settings;
using BelvoRo.Core.Interfaces;
using System.Windows.Media;

namespace BelvoRo.Core.ViewModels
{
    public sealed class CylinderKnockMetricBarChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        private ObservableCollection<StackedColumnRenderableSeriesViewModel> mRenderableSeriesViewModels;
        private StackedColumnRenderableSeriesViewModel mKnockRatioRenderableSeriesViewModel;
        private StackedColumnRenderableSeriesViewModel mKnockSaturationRenderableSeriesViewModel;
        private StackedColumnRenderableSeriesViewModel mReferenceSaturationRenderableSeriesViewModel;
        private GenericChartOptionsViewModel mChartOptions;
        private string mTitle;
        private bool mAutoScaleX, mAutoScaleY;
        /// <summary>
        /// Highest cylinder with an active knock window since the last Clear. It only grows between
        /// clears and sets the right edge of the X range.
        /// </summary>
        private int mMaxCylinder;
        private DoubleRange mXVisibleRange, mYVisibleRange;
        private CylinderKnockMetricStatisticsManager mStatisticsManager;
        /// <summary>
        /// Taken from the constructing thread. Posted range changes run on that thread.
        /// </summary>
        private SynchronizationContext mUIContext;
        /// <summary>
        /// Holds one knock-window status per cylinder, indexed by cylinder - 1. Every entry starts
        /// as Disabled.
        /// </summary>
        private CylinderKnockWindowStatus[] mFaultStatuses;
        private bool mShowFaultStatuses;
        private bool mShowWarningThreshold, mShowErrorThreshold;
        private double mWarningThreshold, mErrorThreshold;

        public string Title
        {
            get
            {
                return mTitle;
            }
            private set
            {
                mTitle = value;
                UpdateProperty("Title");
            }
        }

        public ObservableCollection<StackedColumnRenderableSeriesViewModel> RenderableSeriesViewModels
        {
            get
            {
                return mRenderableSeriesViewModels;
            }
        }

        public GenericChartOptionsViewModel ChartOptions
        {
            get
            {
                return mChartOptions;
            }
        }

        public bool AutoScaleX
        {
            get
            {
                return mAutoScaleX;
            }
            set
            {
                // Turning X auto-scaling on blanks every series and resets the highest-seen
                // cylinder, so the X range rebuilds from later updates. AutoRangeX is also
                // notified even though it is always Never.
                mAutoScaleX = value;
                if(value)
                    Clear();
                UpdateProperty("AutoScaleX");
                UpdateProperty("AutoRangeX");
            }
        }

        public bool AutoScaleY
        {
            get
            {
                return mAutoScaleY;
            }
            set
            {
                mAutoScaleY = value;
                UpdateProperty("AutoScaleY");
                UpdateProperty("AutoRangeY");
            }
        }

        public AutoRange AutoRangeY
        {
            get
            {
                // Lets the chart fit Y to the data whenever AutoScaleY is set, and otherwise keeps
                // YVisibleRange fixed.
                return mAutoScaleY ? AutoRange.Always : AutoRange.Never;
            }
        }

        public AutoRange AutoRangeX
        {
            get
            {
                //we are not supporting auto range X right now
                return AutoRange.Never;
            }
        }

        public DoubleRange XVisibleRange
        {
            get
            {
                return mXVisibleRange;
            }
            set
            {
                mXVisibleRange = value;
                UpdateProperty("XVisibleRange");
            }
        }

        public DoubleRange YVisibleRange
        {
            get
            {
                return mYVisibleRange;
            }
            set
            {
                mYVisibleRange = value;
                UpdateProperty("YVisibleRange");
            }
        }

        public bool ShowFaultStatuses
        {
            get
            {
                return mShowFaultStatuses;
            }
            set
            {
                mShowFaultStatuses = value;
                UpdateProperty("ShowFaultStatuses");
            }
        }

        public System.Collections.Generic.IEnumerable<CylinderKnockWindowStatus> FaultStatuses
        {
            get
            {
                return mFaultStatuses;
            }
        }

        public bool ShowWarningThreshold
        {
            get
            {
                return mShowWarningThreshold;
            }
            set
            {
                mShowWarningThreshold = value;
                // The cast expects each series' palette provider to be the
                // WarningErrorBarChartPaletteProvider created in Initialize.
                foreach(var series in mRenderableSeriesViewModels)
                    ((WarningErrorBarChartPaletteProvider)series.PaletteProvider).EnableWarningThreshold = value;
                UpdateProperty("ShowWarningThreshold");
            }
        }

        public bool ShowErrorThreshold
        {
            get
            {
                return mShowErrorThreshold;
            }
            set
            {
                mShowErrorThreshold = value;
                foreach(var series in mRenderableSeriesViewModels)
                    ((WarningErrorBarChartPaletteProvider)series.PaletteProvider).EnableErrorThreshold = value;
                UpdateProperty("ShowErrorThreshold");
            }
        }

        public double WarningThreshold
        {
            get
            {
                return mWarningThreshold;
            }
            set
            {
                mWarningThreshold = value;
                // Each threshold setter copies its value into every series' provider, so all three
                // series colour bars against the same limits.
                foreach(var series in mRenderableSeriesViewModels)
                    ((WarningErrorBarChartPaletteProvider)series.PaletteProvider).WarningThreshold = value;
                UpdateProperty("WarningThreshold");
            }
        }

        public double ErrorThreshold
        {
            get
            {
                return mErrorThreshold;
            }
            set
            {
                mErrorThreshold = value;
                foreach(var series in mRenderableSeriesViewModels)
                    ((WarningErrorBarChartPaletteProvider)series.PaletteProvider).ErrorThreshold = value;
                UpdateProperty("ErrorThreshold");
            }
        }

        public CylinderKnockMetricBarChartViewModel(GenericChartOptionsViewModel chartOptions, CylinderKnockMetricStatisticsManager statisticManager)
        {
            mUIContext = SynchronizationContext.Current;
            
            mStatisticsManager = statisticManager;
            mChartOptions = chartOptions;
            // The chart options' zoom-extents command is routed to the handler below, which refits
            // Y on every series.
            mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;
            mRenderableSeriesViewModels = new ObservableCollection<StackedColumnRenderableSeriesViewModel>();

            // All three series are built, and then added to the collection, before any property
            // setter below runs. Those setters loop over the collection, and the AutoScaleX setter
            // clears it, so this order matters.
            Initialize(ref mKnockRatioRenderableSeriesViewModel,
                "Knock Ratio",
                "DefaultAxisId",
                Brushes.Green);
            Initialize(ref mKnockSaturationRenderableSeriesViewModel,
                "Knock Saturation",
                "DefaultAxisId",
                Brushes.DodgerBlue);
            Initialize(ref mReferenceSaturationRenderableSeriesViewModel,
                "Reference Saturation",
                "DefaultAxisId",
                Brushes.Purple);

            UpdateSelectableSeries();

            // The range 0.5 to 20.5 puts a column at each whole X value 1 to 20, with half a
            // column of margin at each end.
            mXVisibleRange = new DoubleRange(0.5, 20.5); //1-20 cylinders selecter bar chart
            mYVisibleRange = new DoubleRange(-10, 110);
            mFaultStatuses = new CylinderKnockWindowStatus[20];
            for(int i=0;i<mFaultStatuses.Length;++i)
                mFaultStatuses[i] = CylinderKnockWindowStatus.Disabled;
            // Going through the setter runs Clear, which fills every series with NaN and zeroes
            // the highest-seen cylinder.
            AutoScaleX = true;
            AutoScaleY = false;
            mShowFaultStatuses = true;
            // Initialize built the providers from these fields while they still held their
            // defaults (false and 0). These setters push the real starting values into each
            // provider.
            ShowWarningThreshold = false;
            ShowErrorThreshold = false;
            ErrorThreshold = 75;
            WarningThreshold = 50;
        }

        private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
        {
            // Asks each series' parent surface to redraw and fit its Y range to the current data.
            // The X range is left as it is.
            foreach (var series in mRenderableSeriesViewModels)
                series.DataSeries.InvalidateParentSurface(RangeMode.ZoomToFitY);
        }

        private void Initialize(ref StackedColumnRenderableSeriesViewModel renderableSeries, string name, string yAxisId, Brush fill)
        {
            // Each series gets its own StackedGroupId, so the three series are not stacked on one
            // another. The data series is given an initial capacity of 20.
            renderableSeries = new StackedColumnRenderableSeriesViewModel()
            {
                DataSeries = new XyDataSeries<int, double>(20)
                {
                    SeriesName = name,
                },
                Fill = fill,
                SpacingMode = SpacingMode.Relative,
                Spacing = 0.1,
                UseUniformWidth = true,
                StackedGroupId = name,
                IsVisible = true,
                YAxisId = yAxisId,
                ShowLabel = true,
                LabelColor = Colors.White,
                LabelTextFormatting = "0.0#",
                LabelFontSize = 14,
                PaletteProvider = new WarningErrorBarChartPaletteProvider()
                {
                    EnableErrorThreshold = ShowErrorThreshold,
                    EnableWarningThreshold = ShowWarningThreshold,
                    ErrorThreshold = ErrorThreshold,
                    WarningThreshold = WarningThreshold,
                }
            };
            // Fills slots X = 1 to 20 with NaN. NaN values are not drawn, and these fixed slots
            // let UpdateData and Clear write Y values by index without appending.
            for (int i = 1; i <= 20; ++i)
                ((XyDataSeries<int, double>)renderableSeries.DataSeries).Append(i, double.NaN);
        }

        private void UpdateSelectableSeries()
        {
            // Clearing first keeps each series in the collection once, even if this runs again.
            mRenderableSeriesViewModels.Clear();
            mRenderableSeriesViewModels.Add(mKnockRatioRenderableSeriesViewModel);
            mRenderableSeriesViewModels.Add(mKnockSaturationRenderableSeriesViewModel);
            mRenderableSeriesViewModels.Add(mReferenceSaturationRenderableSeriesViewModel);
            Title = "Knock Data";
            UpdateProperty("RenderableSeriesViewModels");
        }

        private void UpdateData(int cylinder, MetricStatistics statistics, StackedColumnRenderableSeriesViewModel renderableSeries)
        {
            // Only the average of each metric is plotted.
            var average = statistics.Average;
            using (renderableSeries.DataSeries.SuspendUpdates()) //suspend update here because we accessing the YValues directly elimating the bool check
                ((XyDataSeries<int, double>)renderableSeries.DataSeries).YValues[cylinder-1] = average;
        }
        
        public void Update(int cylinder)
        {
            // No range check is made here, so callers must pass a cylinder from 1 to 20. Otherwise
            // the cylinder - 1 indexing below fails.
            var statistics = mStatisticsManager[cylinder];
            
            UpdateData(cylinder, statistics.KnockRatio, mKnockRatioRenderableSeriesViewModel);
            UpdateData(cylinder, statistics.KnockSaturation, mKnockSaturationRenderableSeriesViewModel);
            UpdateData(cylinder, statistics.ReferenceSaturation, mReferenceSaturationRenderableSeriesViewModel);

            // FaultStatuses is notified only when this cylinder's status actually changes.
            if(mFaultStatuses[cylinder-1] != mStatisticsManager[cylinder].KnockWindowStatus)
            {
                mFaultStatuses[cylinder-1] = mStatisticsManager[cylinder].KnockWindowStatus;
                UpdateProperty("FaultStatuses");
            }
            
            // Only a cylinder whose window is neither Disabled nor NoSyncDetected can widen the
            // range. For example, active updates for cylinders 1 to 4 raise the highest-seen
            // cylinder to 4 and give an X range of 0.5 to 4.5. A later update for cylinder 2
            // changes nothing, because the range never shrinks until Clear.
            if(AutoScaleX && mMaxCylinder<cylinder && statistics.KnockWindowStatus != CylinderKnockWindowStatus.Disabled && 
                statistics.KnockWindowStatus != CylinderKnockWindowStatus.NoSyncDetected)
            {
                mMaxCylinder = cylinder;
                //set range needs to be done through UI thread
                mUIContext.Post(x =>
                {
                    // The state argument carries the highest-seen cylinder as it was when posted.
                    // SetMinMax changes the existing range object in place, so the change is
                    // announced by hand.
                    XVisibleRange.SetMinMax(0.5, (int)x + 0.5);
                    UpdateProperty("XVisibleRange");
                }, mMaxCylinder);
            }
        }

        public void Clear()
        {
            // Writes NaN into all 20 slots of each series in place, then redraws without changing
            // either axis range. Fault statuses and the current X range are left as they are.
            foreach (var series in mRenderableSeriesViewModels)
            {
                for(int i=0;i<20;++i)
                    ((XyDataSeries<int, double>)series.DataSeries).YValues[i] = double.NaN;
                series.DataSeries.InvalidateParentSurface(RangeMode.None);
            }
            // Resetting this lets the next active update shrink the X range back to the cylinders
            // actually in use.
            mMaxCylinder = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            var handler = PropertyChanged;
            if(handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public UserSettings GetSettings(string name)
        {
            UserSettings settings = new UserSettings();
            settings.Name = name;
            settings.Write<bool>("AutoScaleX", this.AutoScaleX);
            settings.Write<bool>("AutoScaleY", this.AutoScaleY);
            settings.Write<bool>("ShowFaultStatuses", this.ShowFaultStatuses);
            settings.Write<bool>("ShowWarningThreshold", this.ShowWarningThreshold);
            settings.Write<bool>("ShowErrorThreshold", this.ShowErrorThreshold);
            settings.Write<double>("WarningThreshold", this.WarningThreshold);
            settings.Write<double>("ErrorThreshold", this.ErrorThreshold);
            // Axis limits are stored as plain numbers, two per axis.
            settings.Write<double>("XAxisMin", this.XVisibleRange.Min);
            settings.Write<double>("XAxisMax", this.XVisibleRange.Max);
            settings.Write<double>("YAxisMin", this.YVisibleRange.Min);
            settings.Write<double>("YAxisMax", this.YVisibleRange.Max);
            // Series visibility is read straight from the renderable series, so visibility toggled
            // in the chart is saved too.
            settings.Write<bool>("IsKnockRatioSeriesVisible", this.mKnockRatioRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsKnockSaturationSeriesVisible", this.mKnockSaturationRenderableSeriesViewModel.IsVisible);
            settings.Write<bool>("IsReferenceSaturationSeriesVisible", this.mReferenceSaturationRenderableSeriesViewModel.IsVisible);
            return settings;
        }

        public void RestoreFromSettings(UserSettings settings)
        {
            // AutoScaleX is restored first so the axis check further down sees the restored value.
            // Restoring it as true also blanks the data through the setter.
            if (settings.Exists("AutoScaleX"))
                AutoScaleX = settings.ReadBoolean("AutoScaleX");
            if (settings.Exists("AutoScaleY"))
                AutoScaleY = settings.ReadBoolean("AutoScaleY");
            if (settings.Exists("ShowFaultStatuses"))
                ShowFaultStatuses = settings.ReadBoolean("ShowFaultStatuses");
            if (settings.Exists("ShowWarningThreshold"))
                ShowWarningThreshold = settings.ReadBoolean("ShowWarningThreshold");
            if (settings.Exists("ShowErrorThreshold"))
                ShowErrorThreshold = settings.ReadBoolean("ShowErrorThreshold");
            // Thresholds go through their setters so the values reach every palette provider.
            if (settings.Exists("ErrorThreshold"))
                ErrorThreshold = settings.ReadDouble("ErrorThreshold");
            if (settings.Exists("WarningThreshold"))
                WarningThreshold = settings.ReadDouble("WarningThreshold");
            // A saved X range is applied only if X auto-scaling is off. Otherwise the next active
            // update would replace it anyway.
            if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !AutoScaleX)
            {
                this.XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
                UpdateProperty("XVisibleRange");
            }
            // A saved Y range is applied only if Y auto-scaling is off, since the chart refits Y
            // while AutoRangeY is Always.
            if (settings.Exists("YAxisMin") && settings.Exists("YAxisMax") && !AutoScaleY)
            {
                this.YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
                UpdateProperty("YVisibleRange");
            }
            // A missing key leaves that series' current visibility unchanged.
            if(settings.Exists("IsKnockRatioSeriesVisible"))
                this.mKnockRatioRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsKnockRatioSeriesVisible");
            if (settings.Exists("IsKnockSaturationSeriesVisible"))
                this.mKnockSaturationRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsKnockSaturationSeriesVisible");
            if (settings.Exists("IsReferenceSaturationSeriesVisible"))
                this.mReferenceSaturationRenderableSeriesViewModel.IsVisible = settings.ReadBoolean("IsReferenceSaturationSeriesVisible");
        }
    }
}
