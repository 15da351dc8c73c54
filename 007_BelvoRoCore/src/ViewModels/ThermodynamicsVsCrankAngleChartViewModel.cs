/*
 * Drives a heat-release vs. crank-angle chart. Callers push float sequences through the Update
 * methods into model channels; each channel's DataChanged handler rebuilds its chart series from
 * the model, but only when that channel has as many points as the crank-angle channel. Five marker
 * series (CA10, CAx1, CA50, CAx2, CA90) each hold at most one point, placed at the metric's crank
 * angle on whichever integrated curve is shown, using values read from the shared
 * CombustionMetricsViewModel at the moment a curve is rebuilt. Axis autoscale flags and visible
 * ranges are saved to and restored from UserSettings.
 */
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using MotoSim.Common.Extensions;
using MotoSim.Common.Settings;
using SciChart.Charting.Common.Extensions;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Framework;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace BelvoRo.Core.ViewModels
{
	public sealed class ThermodynamicsVsCrankAngleChartViewModel : INotifyPropertyChanged, ISupportsUserSettings
	{
		private ThermodynamicsVsCrankAngleModel mModel;
		private IDataSeries<double, double> mRawHeatReleaseDataSeries;
		private IDataSeries<double, double> mIntegratedHeatReleaseDataSeries;
		private IDataSeries<double, double> mNormalizedHeatReleaseDataSeries;
		private IDataSeries<double, double> mCA10DataSeries;
		private IDataSeries<double, double> mCAx1DataSeries;
		private IDataSeries<double, double> mCA50DataSeries;
		private IDataSeries<double, double> mCAx2DataSeries;
		private IDataSeries<double, double> mCA90DataSeries;
		private SynchronizationContext mUIContext;
		private GenericChartOptionsViewModel mChartOptions;
		private CombustionMetricsViewModel mCombustionMetricsViewModel;
		private bool mShowNormalizedIntegratedHeatRelease;
		private bool mShowRawHeatRelease;
		private bool mAutoScaleY;
		private bool mAutoScaleX;
		private DoubleRange mXVisibleRange;
		private DoubleRange mNHRYVisibleRange;
		private DoubleRange mHRRYVisibleRange;

		public event PropertyChangedEventHandler PropertyChanged;

		public string Title
		{
			get { return "Heat Release vs. Crank Angle"; }
		}
		public string XLabel
		{
			get { return mModel.CrankAngle.Name + " [" + mModel.CrankAngle.Units + "]"; }
		}
		public string YLabel
		{
			// Follows ShowNormalizedIntegratedHeatRelease, whose setter raises "YLabel" so the
			// label refreshes with it.
			get { return ShowNormalizedIntegratedHeatRelease ? mModel.NormalizedHeatRelease.Name + " [" + mModel.NormalizedHeatRelease.Units + "]" : mModel.IntegratedHeatRelease.Name + " [" + mModel.IntegratedHeatRelease.Units + "]"; }
		}

		public IDataSeries<double, double> HeatReleaseDataSeries
		{
			get { return mRawHeatReleaseDataSeries; }
		}
		public IDataSeries<double, double> IntegratedHeatReleaseDataSeries
		{
			get { return mIntegratedHeatReleaseDataSeries; }
		}
		public IDataSeries<double, double> NormalizedHeatReleaseDataSeries
		{
			get { return mNormalizedHeatReleaseDataSeries; }
		}
		public IDataSeries<double, double> CA10DataSeries
		{
			get { return mCA10DataSeries; }
		}
		public IDataSeries<double, double> CAx1DataSeries
		{
			get { return mCAx1DataSeries; }
		}
		public IDataSeries<double, double> CA50DataSeries
		{
			get { return mCA50DataSeries; }
		}
		public IDataSeries<double, double> CAx2DataSeries
		{
			get { return mCAx2DataSeries; }
		}
		public IDataSeries<double, double> CA90DataSeries
		{
			get { return mCA90DataSeries; }
		}
		public GenericChartOptionsViewModel ChartOptions
		{
			get { return mChartOptions; }
		}
		public CombustionMetricsViewModel CombustionMetrics
		{
			get { return mCombustionMetricsViewModel; }
		}
		public bool ShowNormalizedIntegratedHeatRelease
		{
			get { return mShowNormalizedIntegratedHeatRelease; }
			set
			{
				mShowNormalizedIntegratedHeatRelease = value;
				UpdateProperty("ShowNormalizedIntegratedHeatRelease");
				UpdateProperty("YLabel");
				// The constructor calls this setter before the series and metrics view model are
				// assigned; the null check skips the marker refresh then.
				if (mCA90DataSeries != null)
				{
					UpdateCAx(CA10DataSeries, mCombustionMetricsViewModel.IsCA10Available, mCombustionMetricsViewModel.CA10);
					UpdateCAx(CAx1DataSeries, mCombustionMetricsViewModel.IsCAx1Available, mCombustionMetricsViewModel.CAx1);
					UpdateCAx(CA50DataSeries, mCombustionMetricsViewModel.IsCA50Available, mCombustionMetricsViewModel.CA50);
					UpdateCAx(CAx2DataSeries, mCombustionMetricsViewModel.IsCAx2Available, mCombustionMetricsViewModel.CAx2);
					UpdateCAx(CA90DataSeries, mCombustionMetricsViewModel.IsCA90Available, mCombustionMetricsViewModel.CA90);
				}
			}
		}
		public bool ShowRawHeatRelease
		{
			get { return mShowRawHeatRelease; }
			set
			{
				mShowRawHeatRelease = value;
				UpdateProperty("ShowRawHeatRelease");
			}
		}
		public bool AutoScaleY
		{
			get { return mAutoScaleY; }
			set
			{
				mAutoScaleY = value;
				UpdateProperty("AutoScaleY");
				// AutoRangeY is derived from this flag, so both names are raised.
				UpdateProperty("AutoRangeY");
			}
		}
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
		public DoubleRange XVisibleRange
		{
			get { return mXVisibleRange; }
			set
			{
				mXVisibleRange = value;
				UpdateProperty("XVisibleRange");
			}
		}
		public DoubleRange NHRYVisibleRange
		{
			get { return mNHRYVisibleRange; }
			set
			{
				mNHRYVisibleRange = value;
				UpdateProperty("NHRYVisibleRange");
			}
		}
		public DoubleRange HRRYVisibleRange
		{
			get { return mHRRYVisibleRange; }
			set
			{
				mHRRYVisibleRange = value;
				UpdateProperty("HRRYVisibleRange");
			}
		}

		public ThermodynamicsVsCrankAngleChartViewModel(GenericChartOptionsViewModel chartOptions,
			CombustionMetricsViewModel combustionMetricsViewModel)
		{
			mModel = new ThermodynamicsVsCrankAngleModel(240);
			// Set through the property, which is why the setter's null check above is needed.
			ShowNormalizedIntegratedHeatRelease = true;

			mChartOptions = chartOptions;
			mChartOptions.ZoomExtentsRequested += OnChartOptionsZoomExtentsRequested;

			mCombustionMetricsViewModel = combustionMetricsViewModel;

			mUIContext = SynchronizationContext.Current;

			// A crank-angle change rebuilds all three curves, while each heat-release channel
			// rebuilds only its own, so a curve catches up whichever of its two inputs arrives
			// last.
			mModel.CrankAngle.DataChanged += OnIntegratedHeatReleaseOrCrankAngleDataChanged;
			mModel.CrankAngle.DataChanged += OnRawHeatReleaseOrCrankAngleDataChanged;
			mModel.CrankAngle.DataChanged += OnNormalizedIntegratedHeatReleaseOrCrankAngleDataChanged;
			mModel.IntegratedHeatRelease.DataChanged += OnIntegratedHeatReleaseOrCrankAngleDataChanged;
			mModel.RawHeatRelease.DataChanged += OnRawHeatReleaseOrCrankAngleDataChanged;
			mModel.NormalizedHeatRelease.DataChanged += OnNormalizedIntegratedHeatReleaseOrCrankAngleDataChanged;

			mRawHeatReleaseDataSeries = new XyDataSeries<double, double>
			{
				AcceptsUnsortedData = true
			};
			mIntegratedHeatReleaseDataSeries = new XyDataSeries<double, double>
			{
				AcceptsUnsortedData = true
			};
			mNormalizedHeatReleaseDataSeries = new XyDataSeries<double, double>
			{
				AcceptsUnsortedData = true
			};
			// Marker series hold a single point each, so they never need unsorted data.
			mCA10DataSeries = new XyDataSeries<double, double>
			{
				AcceptsUnsortedData = false
			};
			mCAx1DataSeries = new XyDataSeries<double, double>
			{
				AcceptsUnsortedData = false
			};
			mCA50DataSeries = new XyDataSeries<double, double>
			{
				AcceptsUnsortedData = false
			};
			mCAx2DataSeries = new XyDataSeries<double, double>
			{
				AcceptsUnsortedData = false
			};
			mCA90DataSeries = new XyDataSeries<double, double>
			{
				AcceptsUnsortedData = false
			};

			mAutoScaleY = true;
			mAutoScaleX = false;
			// Initial view is -60 to 60 on X and 0 to 100 on both Y ranges.
			mXVisibleRange = new DoubleRange(-60, 60);
			mNHRYVisibleRange = new DoubleRange(0, 100);
			mHRRYVisibleRange = new DoubleRange(0, 100);
		}

		void OnChartOptionsZoomExtentsRequested(object sender, EventArgs e)
		{
			// Only the integrated and raw curves' surfaces are asked to zoom to fit.
			mIntegratedHeatReleaseDataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
			mRawHeatReleaseDataSeries.InvalidateParentSurface(RangeMode.ZoomToFit, true);
		}

		void OnIntegratedHeatReleaseOrCrankAngleDataChanged(object sender, EventArgs e)
		{
			using (mIntegratedHeatReleaseDataSeries.SuspendUpdates())
			{
				mIntegratedHeatReleaseDataSeries.Clear();
				// For example, if crank angle has 720 points while this channel still holds 360,
				// the series is left empty until a later write makes the counts equal; an empty
				// model also leaves it empty.
				if (mModel.IntegratedHeatRelease.Count == mModel.CrankAngle.Count && mModel.IntegratedHeatRelease.Count > 0)
				{
					mIntegratedHeatReleaseDataSeries.Append(mModel.CrankAngle, mModel.IntegratedHeatRelease);
					// Markers sit on the absolute curve only when the normalized curve is hidden,
					// so they are refreshed here only in that case.
					if (!ShowNormalizedIntegratedHeatRelease)
					{
						UpdateCAx(CA10DataSeries, mCombustionMetricsViewModel.IsCA10Available, mCombustionMetricsViewModel.CA10);
						UpdateCAx(CAx1DataSeries, mCombustionMetricsViewModel.IsCAx1Available, mCombustionMetricsViewModel.CAx1);
						UpdateCAx(CA50DataSeries, mCombustionMetricsViewModel.IsCA50Available, mCombustionMetricsViewModel.CA50);
						UpdateCAx(CAx2DataSeries, mCombustionMetricsViewModel.IsCAx2Available, mCombustionMetricsViewModel.CAx2);
						UpdateCAx(CA90DataSeries, mCombustionMetricsViewModel.IsCA90Available, mCombustionMetricsViewModel.CA90);
					}
				}
			}
		}
		void OnNormalizedIntegratedHeatReleaseOrCrankAngleDataChanged(object sender, EventArgs e)
		{
			using (mNormalizedHeatReleaseDataSeries.SuspendUpdates())
			{
				mNormalizedHeatReleaseDataSeries.Clear();
				if (mModel.NormalizedHeatRelease.Count == mModel.CrankAngle.Count && mModel.NormalizedHeatRelease.Count > 0)
				{
					mNormalizedHeatReleaseDataSeries.Append(mModel.CrankAngle, mModel.NormalizedHeatRelease);
					// The mirror of the absolute-curve handler: markers are refreshed here only
					// while the normalized curve is shown.
					if (ShowNormalizedIntegratedHeatRelease)
					{
						UpdateCAx(CA10DataSeries, mCombustionMetricsViewModel.IsCA10Available, mCombustionMetricsViewModel.CA10);
						UpdateCAx(CAx1DataSeries, mCombustionMetricsViewModel.IsCAx1Available, mCombustionMetricsViewModel.CAx1);
						UpdateCAx(CA50DataSeries, mCombustionMetricsViewModel.IsCA50Available, mCombustionMetricsViewModel.CA50);
						UpdateCAx(CAx2DataSeries, mCombustionMetricsViewModel.IsCAx2Available, mCombustionMetricsViewModel.CAx2);
						UpdateCAx(CA90DataSeries, mCombustionMetricsViewModel.IsCA90Available, mCombustionMetricsViewModel.CA90);
					}
				}
			}
		}
		void OnRawHeatReleaseOrCrankAngleDataChanged(object sender, EventArgs e)
		{
			using (mRawHeatReleaseDataSeries.SuspendUpdates())
			{
				mRawHeatReleaseDataSeries.Clear();
				if (mModel.RawHeatRelease.Count == mModel.CrankAngle.Count && mModel.RawHeatRelease.Count > 0)
				{
					mRawHeatReleaseDataSeries.Append(mModel.CrankAngle, mModel.RawHeatRelease);
				}
			}
		}
		/// <summary>
		/// Clears the marker, then, if the metric is available, appends one point at x = value with
		/// the y of the nearest existing point on the shown curve. With curve points at 12.0 and
		/// 12.5 and value 12.3, the marker takes the y at 12.5 but keeps x = 12.3.
		/// </summary>
		private void UpdateCAx(IDataSeries<double, double> dataSeries, bool isDataAvailable, double value)
		{
			using (dataSeries.SuspendUpdates())
			{
				dataSeries.Clear();
				if (isDataAvailable)
				{
					// Nearest NHR data-point
					if (ShowNormalizedIntegratedHeatRelease)
					{
						var index = mNormalizedHeatReleaseDataSeries.FindIndex(value, SearchMode.Nearest);
						// A negative index, such as from an empty curve, leaves the marker empty.
						if (index >= 0)
						{
							dataSeries.Append(value, mNormalizedHeatReleaseDataSeries.YValues[index]);
						}
					}
					// Nearest HR data-point
					else
					{
						var index = mIntegratedHeatReleaseDataSeries.FindIndex(value, SearchMode.Nearest);
						if (index >= 0)
						{
							dataSeries.Append(value, mIntegratedHeatReleaseDataSeries.YValues[index]);
						}
					}
				}
			}
		}
		public void UpdateCrankAngle(IEnumerable<float> crankAngle)
		{
			// The series rebuild happens in the DataChanged handlers above, not here; float values
			// are widened to double.
			mModel.CrankAngle.Write(crankAngle.Convert<double, float>());
		}
		public void UpdateIHR(IEnumerable<float> ihr)
		{
			mModel.IntegratedHeatRelease.Write(ihr.Convert<double, float>());
		}
		public void UpdateNHR(IEnumerable<float> nhr)
		{
			mModel.NormalizedHeatRelease.Write(nhr.Convert<double, float>());
		}
		public void UpdateHR(IEnumerable<float> hr)
		{
			mModel.RawHeatRelease.Write(hr.Convert<double, float>());
		}
		/// <summary>
		/// Markers are emptied directly by passing false, so the 0.0 angle is never plotted.
		/// </summary>
		public void Clear()
		{
			mModel.Clear();
			UpdateCAx(CA10DataSeries, false, 0.0);
			UpdateCAx(CAx1DataSeries, false, 0.0);
			UpdateCAx(CA50DataSeries, false, 0.0);
			UpdateCAx(CAx2DataSeries, false, 0.0);
			UpdateCAx(CA90DataSeries, false, 0.0);
		}
		/// <summary>
		/// Keys written here are the ones RestoreFromSettings reads back, so renaming one breaks
		/// restoring.
		/// </summary>
		public UserSettings GetSettings(String name)
		{
			var settings = new UserSettings() { Name = name };
			settings.Write("ShowNormalizedIntegratedHeatRelease", mShowNormalizedIntegratedHeatRelease);
			settings.Write("ShowRawHeatRelease", mShowRawHeatRelease);
			settings.Write("AutoScaleX", mAutoScaleX);
			settings.Write("AutoScaleY", mAutoScaleY);
			settings.Write("XAxisMin", mXVisibleRange.Min);
			settings.Write("XAxisMax", mXVisibleRange.Max);
			settings.Write("NHRYAxisMin", mNHRYVisibleRange.Min);
			settings.Write("NHRYAxisMax", mNHRYVisibleRange.Max);
			settings.Write("HRRYAxisMin", mHRRYVisibleRange.Min);
			settings.Write("HRRYAxisMax", mHRRYVisibleRange.Max);
			return settings;
		}

		/// <summary>
		/// A missing key leaves the current value. Flags are restored first because each range is
		/// applied only while its axis is not autoscaled; with autoscale on, saved ranges are
		/// ignored.
		/// </summary>
		public void RestoreFromSettings(UserSettings settings)
		{
			if (settings.Exists("ShowNormalizedIntegratedHeatRelease"))
			{
				ShowNormalizedIntegratedHeatRelease = settings.ReadBoolean("ShowNormalizedIntegratedHeatRelease");
			}
			if (settings.Exists("ShowRawHeatRelease"))
			{
				ShowRawHeatRelease = settings.ReadBoolean("ShowRawHeatRelease");
			}
			if (settings.Exists("AutoScaleX"))
			{
				AutoScaleX = settings.ReadBoolean("AutoScaleX");
			}
			if (settings.Exists("AutoScaleY"))
			{
				AutoScaleY = settings.ReadBoolean("AutoScaleY");
			}
			if (settings.Exists("XAxisMin") && settings.Exists("XAxisMax") && !AutoScaleX)
			{
				// Changes the existing range in place, so the same instance remains; the event is
				// raised by hand because the property setter is bypassed.
				mXVisibleRange.SetMinMax(settings.ReadDouble("XAxisMin"), settings.ReadDouble("XAxisMax"));
				UpdateProperty("XVisibleRange");
			}
			if (settings.Exists("NHRYAxisMin") && settings.Exists("NHRYAxisMax") && !AutoScaleY)
			{
				mNHRYVisibleRange.SetMinMax(settings.ReadDouble("NHRYAxisMin"), settings.ReadDouble("NHRYAxisMax"));
				UpdateProperty("NHRYVisibleRange");
			}
			// The raw heat-release Y range shares the AutoScaleY flag with the normalized one.
			if (settings.Exists("HRRYAxisMin") && settings.Exists("HRRYAxisMax") && !AutoScaleY)
			{
				mHRRYVisibleRange.SetMinMax(settings.ReadDouble("HRRYAxisMin"), settings.ReadDouble("HRRYAxisMax"));
				UpdateProperty("HRRYVisibleRange");
			}
		}
		private void UpdateProperty(String propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
