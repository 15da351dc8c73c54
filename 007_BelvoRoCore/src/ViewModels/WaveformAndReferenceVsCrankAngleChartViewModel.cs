/*
 * Feeds crank-angle-based waveform and reference traces into two SciChart XY data series and
 * exposes the chart's title, axis labels, auto-scale switches and visible ranges for binding.
 * Update writes the three sample sets into the model's crank angle, waveform and reference
 * channels. DataChanged events from those channels rebuild the matching series, and a crank angle
 * change rebuilds both. A series is filled only when its channel and the crank angle hold the same
 * nonzero number of samples. Axis scaling and visible ranges can be saved to and restored from
 * UserSettings.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using BelvoRo.Core.Models;

using MotoSim.Common.Settings;
using MotoSim.Common.Extensions;

using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

using BelvoRo.Core.Interfaces;

#endregion

namespace BelvoRo.Core.ViewModels
{
  public sealed class WaveformAndReferenceVsCrankAngleChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
  {
    #region Member Variables
    
    // Model
    private WaveformAndReferenceVsCrankAngleModel mModel = new WaveformAndReferenceVsCrankAngleModel(420, "Waveform", "Reference", "bar");

    // Data
    private IDataSeries<double, double> mWaveformDataSeries = null;
    private IDataSeries<double, double> mReferenceDataSeries = null;

    /// <summary>
    /// Captures the synchronization context of the thread that builds the view model.
    /// </summary>
    private SynchronizationContext mUIContext = null;

    private GenericChartOptionsViewModel mChartOptions = null;
    private WaveformMetricsViewModel mWaveformMetricsViewModel  = null;

    private bool mAutoScaleY = true;
    private bool mAutoScaleX = true;
    private DoubleRange mXVisibleRange = new DoubleRange();
    private DoubleRange mYVisibleRange = new DoubleRange();

    #endregion Member Variables

    #region Properties

    public string Title
    {
      get { return (string.Format("{0} + {1} vs. Crank Angle", mModel.Waveform.Name, mModel.Reference.Name)); }
    }

    public string XLabel
    {
      get { return string.Format("{0} [{1}]", mModel.CrankAngle.Name, mModel.CrankAngle.Units); }
    }

    public string YLabel
    {
      get
      {
        string baseLabel = string.Format("{0} + {1}", mModel.Waveform.Name, mModel.Reference.Name);
        // For example, channel names Waveform and Reference with units bar give Waveform +
        // Reference [bar].
        return string.Format("{0} [{1}]", baseLabel, YUnits);
      }
    }

    public string YUnits
    {
      get { return mModel.Waveform.Units; }
      // Units are stored on the model's waveform channel; YLabel is derived from them, so both
      // change notifications are raised.
      set
      {
        mModel.Waveform.Units = value;
        UpdateProperty("YUnits");
        UpdateProperty("YLabel");
      }
    }

    public IDataSeries<double, double> WaveformDataSeries
    {
      get { return mWaveformDataSeries; }
    }

    public IDataSeries<double, double> ReferenceDataSeries
    {
      get { return mReferenceDataSeries; }
    }

    public GenericChartOptionsViewModel ChartOptions
    {
      get { return mChartOptions; }
    }

    public WaveformMetricsViewModel WaveformMetrics
    {
      get { return mWaveformMetricsViewModel; }
    }

    public bool AutoScaleY
    {
      get { return mAutoScaleY; }
      // Also raises AutoRangeY, which is derived from this flag, so bindings to either property
      // refresh.
      set
      {
        mAutoScaleY = value;
        UpdateProperty("AutoScaleY");
        UpdateProperty("AutoRangeY");
      }
    }

    public AutoRange AutoRangeY
    {
      // Maps the flag onto SciChart's AutoRange: true rescales the axis to the data on every
      // redraw, and false leaves the axis at its visible range.
      get { return ((mAutoScaleY == true) ? AutoRange.Always : AutoRange.Never); }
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
      get { return ((mAutoScaleX == true) ? AutoRange.Always : AutoRange.Never); }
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

    #endregion Properties

    #region Creation

    public WaveformAndReferenceVsCrankAngleChartViewModel(GenericChartOptionsViewModel chartOptions, WaveformMetricsViewModel waveformMetrics)
    {
      mChartOptions = chartOptions;
      mWaveformMetricsViewModel = waveformMetrics;
      // chartOptions must be non-null here; the subscription lets the options view model ask this
      // chart to zoom to its data.
      mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

      mUIContext = SynchronizationContext.Current;

      // Connect model to view model
      mModel.CrankAngle.DataChanged += OnWaveformOrCrankAngleDataChanged;
      // Crank angle feeds both series, so it is wired to both handlers, and a new crank angle set
      // rebuilds the waveform and the reference.
      mModel.CrankAngle.DataChanged += OnReferenceOrCrankAngleDataChanged;
      mModel.Waveform.DataChanged += OnWaveformOrCrankAngleDataChanged;
      mModel.Reference.DataChanged += OnReferenceOrCrankAngleDataChanged;

      // Create DataSeries
      mWaveformDataSeries = new XyDataSeries<double, double> { AcceptsUnsortedData = true };
      // Unsorted data is accepted so crank angles can be appended in the order they arrive rather
      // than only in ascending order.
      mReferenceDataSeries = new XyDataSeries<double, double> { AcceptsUnsortedData = true };

      // Set initial auto range
      mAutoScaleX = true;
      mAutoScaleY = true;
    } 

    #endregion Creation

    #region Event Routing

    private void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
    {
      // Rescales the surface that shows the waveform series to fit its data.
      mWaveformDataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
    }

    #endregion Event Routing

    #region Data Synchronization

    private void OnWaveformOrCrankAngleDataChanged(object sender, EventArgs e)
    {
      // Suspending updates keeps the chart from drawing the empty state between Clear and Append;
      // the chart redraws once when the block ends.
      using(mWaveformDataSeries.SuspendUpdates())
      {
        mWaveformDataSeries.Clear();

        // Samples pair up by position, so the counts must match. For example, 720 crank angles
        // with 360 waveform values leave the series empty until the other channel catches up.
        if((mModel.Waveform.Count == mModel.CrankAngle.Count) && (mModel.Waveform.Count > 0))
        {
          mWaveformDataSeries.Append(mModel.CrankAngle, mModel.Waveform);
        }
      }
    }

    private void OnReferenceOrCrankAngleDataChanged(object sender, EventArgs e)
    {
      using(mReferenceDataSeries.SuspendUpdates())
      {
        mReferenceDataSeries.Clear();

        if((mModel.Reference.Count == mModel.CrankAngle.Count) && (mModel.Reference.Count > 0))
        {
          mReferenceDataSeries.Append(mModel.CrankAngle, mModel.Reference);
        }
      }
    }

    #endregion Data Synchronization

    #region Methods

    public void Update(IEnumerable<double> crankAngle, IEnumerable<double> waveform, IEnumerable<double> reference)
    {
      // Crank angle is written first. If an event fires before the waveform and reference arrive
      // with a new length, the count check leaves those series empty rather than mismatched.
      mModel.CrankAngle.Write(crankAngle);
      mModel.Waveform.Write(waveform);
      mModel.Reference.Write(reference);
    }

    public void Update(IEnumerable<float> crankAngle, IEnumerable<float> waveform, IEnumerable<float> reference)
    {
      // Converts each float sequence to double and uses the double overload, so both paths behave
      // the same.
      Update(crankAngle.Convert<double, float>(), waveform.Convert<double, float>(), reference.Convert<double, float>());
    }

    public void Clear()
    {
      mModel.Clear();
    }

    #endregion Methods

    #region ISupportsUserSettings Members

    /// <summary>
    /// Saves both auto-scale flags and the current visible range limits under fixed keys that
    /// RestoreFromSettings reads back.
    /// </summary>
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
      // Flags are restored before the ranges because a stored range is applied only to an axis
      // that is not auto-scaled.
      if(settings.Exists("AutoScaleX"))
      {
        AutoScaleX = settings.ReadBoolean("AutoScaleX");
      }
      if(settings.Exists("AutoScaleY"))
      {
        AutoScaleY = settings.ReadBoolean("AutoScaleY");
      }
      // A range needs both its min and max keys; when only one is present, the range is skipped.
      if(settings.Exists("XAxisMin") && settings.Exists("XAxisMax"))
      {
        if(AutoScaleX == false)
        {
          // SetMinMax changes the existing range object in place, so the XVisibleRange setter does
          // not run and the notification is raised here. For example, stored values -360 and 360
          // with AutoScaleX false become the visible X range.
          XVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
          UpdateProperty("XVisibleRange");
        }
      }
      if(settings.Exists("YAxisMin") && settings.Exists("YAxisMax"))
      {
        if(AutoScaleY == false)
        {
          YVisibleRange.SetMinMax(settings.ReadDouble("YAxisMin"), settings.ReadDouble("YAxisMax"));
          UpdateProperty("YVisibleRange");
        }
      }
    }

    #endregion

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    private void UpdateProperty(string propertyName)
    {
      // Raises PropertyChanged only when a handler is attached.
      if(PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion
  }
}
