/*
 * Recolors the parts of a drawn XY line whose x value lies inside any stored start–stop range,
 * using OverrideColor, which is dark gray by default. OnBeginSeriesDraw keeps the series' data so
 * OverrideStrokeColor can look up each point's x value; returning null keeps the series' own
 * stroke. Ranges are changed through AddPoint, RemovePointsBetween and Clear, and each of these
 * asks the chart to redraw once a series has been seen.
 */
namespace BelvoRo.Core.Models
{
    using System.Collections.Generic;
    using SciChart.Charting.Model.DataSeries;
    using System.Windows.Media;
    using SciChart.Charting.Visuals.PaletteProviders;
    using SciChart.Charting.Visuals.RenderableSeries;

    public sealed class KnockSignalPaletteProvider : IStrokePaletteProvider
    {
        #region Fields
        /// <summary>
        /// Each entry is a two-element array {start, stop}, and both ends count as inside.
        /// </summary>
        private List<double[]> mPoints;
        /// <summary>
        /// Null until the first OnBeginSeriesDraw, which keeps CanOverride false and skips the
        /// redraw requests.
        /// </summary>
        private XyDataSeries<double, double> mSourceData;
        private bool mIsEnabled;

        private Color mOverrideColor = System.Windows.Media.Colors.DarkGray;
        #endregion

        #region Properties
        public bool IsEnabled
        {
            get
            {
                return mIsEnabled;
            }

            set
            {
                mIsEnabled = value;
            }
        }

        public Color OverrideColor
        {
            get
            {
                return mOverrideColor;
            }
            set
            {
                mOverrideColor = value;
            }
        }

        public IEnumerable<double[]> Points
        {
            get
            {
                return mPoints;
            }
        }

        public bool CanOverride
        {
            get
            {
                return mIsEnabled && mPoints.Count > 0 && mSourceData != null;
            }
        }
        #endregion

        #region Constructors
        public KnockSignalPaletteProvider()
        {
            this.mPoints = new List<double[]>();
            this.mIsEnabled = true;
        }
        #endregion

        #region IRenderPaletteProvider Members
        public void OnBeginSeriesDraw(IRenderableSeries rSeries)
        {
            // The cast throws if the series holds anything but double x and double y values.
            mSourceData = (XyDataSeries<double, double>)rSeries.DataSeries;
            return;
        }
        #endregion

        #region IStrokePaletteProvider Members
        public Color? OverrideStrokeColor(IRenderableSeries rSeries, int index, IPointMetadata metadata)
        {
            if (CanOverride)
            {
                foreach (double[] angles in this.mPoints)
                {
                    double startAngle = angles[0];
                    double stopAngle = angles[1];

                    double value = mSourceData.XValues[index];
                    if (value >= startAngle && value <= stopAngle)
                    {
                        return mOverrideColor;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Public API (Add/Remove/Clear)
        public void AddPoint(double startAngle, double stopAngle)
        {
            mPoints.Add(new double[] { startAngle, stopAngle });
            // Requests a redraw so the new range is colored.
            mSourceData?.InvalidateParentSurface(RangeMode.None, false);
        }

        public void RemovePointsBetween(double startAngle, double stopAngle)
        {
            // Iterates a copy so entries can be removed from the list mid-loop.
            foreach (double[] angles in mPoints.ToArray())
            {
                // Removes only ranges lying wholly within the arguments: with {10, 20} stored, (5,
                // 25) removes it but (12, 25) does not.
                if (angles[0] >= startAngle && angles[1] <= stopAngle)
                {
                    mPoints.Remove(angles);
                }
            }
            
            mSourceData?.InvalidateParentSurface(RangeMode.None, false);
        }

        public void Clear()
        {
            mPoints.Clear();
            mSourceData?.InvalidateParentSurface(RangeMode.None, false);
        }
        #endregion
    }
}
