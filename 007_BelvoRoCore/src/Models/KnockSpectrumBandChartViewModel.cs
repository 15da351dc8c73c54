using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Knock band chart view model.
    /// </summary>
    public sealed class KnockSpectrumBandChartViewModel : INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Backing field for <see cref="IsActive"/>.
        /// </summary>
        private bool mIsActive;

        /// <summary>
        /// Backing field for <see cref="Band"/>,
        /// </summary>
        private double[] mBand;

        /// <summary>
        /// Backing field for <see cref="Integral"/>,
        /// </summary>
        private double? mIntegral;

        /// <summary>
        /// Backing field for <see cref="Peak"/>,
        /// </summary>
        private double? mPeak;

        /// <summary>
        /// Backing field for <see cref="Mean"/>,
        /// </summary>
        private double? mMean;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Active state of the model.
        /// </summary>
        public bool IsActive
        {
            get { return mIsActive; }
            set
            {
                mIsActive = value;
                UpdateProperty("IsActive");
            }
        }

        /// <summary>
        /// Current knock band.
        /// </summary>
        public double[] Band
        {
            get { return mBand; }
            private set
            {
                // Replaces the array and signals every property derived from it.
                mBand = value;
                UpdateProperty("Band");
                UpdateProperty("X1");
                UpdateProperty("LeftBoundary");
                UpdateProperty("RightBoundary");
            }
        }

        /// <summary>
        /// Integral of knock vs. frequency in current knock band.
        /// </summary>
        public double? Integral
        {
            get { return mIntegral; }
            private set
            {
                mIntegral = value;
                UpdateProperty("Integral");
            }
        }

        /// <summary>
        /// Peak of knock vs. frequency in current knock band.
        /// </summary>
        public double? Peak
        {
            get { return mPeak; }
            private set
            {
                // Y1 is signalled along with Peak, although Y1 always returns 0.0.
                mPeak = value;
                UpdateProperty("Peak");
                UpdateProperty("Y1");
            }
        }

        /// <summary>
        /// Average of of the knock vs. frequency values inside the current band.
        /// </summary>
        public double? Mean
        {
            get { return mMean; }
            private set {
                mMean = value;
                UpdateProperty("Mean");
            }
        }

        /// <summary>
        /// Knock value by band index.
        /// </summary>
        /// <param name="index">0 for left boundary, 1 for right.</param>
        /// <returns>Knock value.</returns>
        public double this[int index] { get { return mBand[index]; } }

        /// <summary>
        /// X value of center of band.
        /// </summary>
        public double X1
        {
            // Example: a band of 5000 to 7000 gives 6000. The center is the same whichever order
            // the two boundaries are in.
            get { return (mBand[0] + mBand[1]) / 2.0; }
        }

        /// <summary>
        /// Left boundary of band.
        /// </summary>
        public double LeftBoundary
        {
            get { return mBand[0]; }
        }

        /// <summary>
        /// Right boundary of band.
        /// </summary>
        public double RightBoundary
        {
            get { return mBand[1]; }
        }

        /// <summary>
        /// Y value of center of band.
        /// </summary>
        public double Y1
        {
            get { return 0.0; }
        }

        #endregion Public Properties

        #region Constructor(s)

        /// <summary>
        /// Creates a new instance of a <see cref="KnockSpectrumBandChartViewModel"/> instance.
        /// </summary>
        public KnockSpectrumBandChartViewModel()
        {
            // The band starts at 0 to 0, and every metric is null until Update finds a frequency
            // inside the band.
            mBand = new double[2];
            mIntegral = null;
            mMean = null;
            mPeak = null;
        }

        #endregion Constructor(s)

        #region Public MEthod(s)

        /// <summary>
        /// Updates <see cref="Mean"/>, <see cref="Integral"/>, <see cref="Peak"/> metrics.
        /// </summary>
        /// <param name="frequency">Frequency vector.</param>
        /// <param name="fft">FFT vector.</param>
        public void Update(IEnumerable<double> frequency, IEnumerable<double> fft)
        {
            // Both boundaries are inclusive. The query is deferred, so frequency is enumerated
            // again by each Count() call and by the loop below.
            var Indexes = frequency.Select((x, idx) => (x >= mBand[0] && x <= mBand[1]) ? idx : -1).Where(x => x >= 0);
            if (Indexes.Count() > 0)
            {
                double totalKnock = 0.0;
                // The peak starts at 0.0, so it is never reported below zero.
                double peakKnock = 0.0;
                // Each index is looked up in fft by position. An fft shorter than a matched index
                // makes ElementAt throw.
                foreach (var Index in Indexes)
                {
                    totalKnock += fft.ElementAt(Index);
                    peakKnock = Math.Max(peakKnock, fft.ElementAt(Index));
                }
                // Example: frequencies 4000, 5000, 6000, 7000 with FFT values 1, 2, 4, 3 and a
                // band of 5000 to 7000 select indexes 1 to 3. That gives Integral 9, Mean 3 and
                // Peak 4. Integral is the plain sum of samples, with no weighting by frequency
                // step.
                Mean = totalKnock / Indexes.Count();
                Integral = totalKnock;
                Peak = peakKnock;
            }
            else
            {
                // When no frequency falls in the band, all three metrics become null rather than
                // zero, so an empty band can be told apart from a zero reading.
                Mean = null;
                Integral = null;
                Peak = null;
            }
        }

        /// <summary>
        /// Updates the current band boundaries.
        /// </summary>
        /// <param name="band">Enumerable with two elements corresponding to left and right band boundaries, respectively.</param>
        public void UpdateBand(IEnumerable<float> band)
        {
            // A null or one-element input is ignored and the current band is kept. Only the first
            // two elements are used. The array is written in place, and the boundaries are not
            // checked for order.
            if (band != null && band.Count() >= 2)
            {
                // Float boundaries widen to double without loss.
                mBand[0] = band.ElementAt(0);
                mBand[1] = band.ElementAt(1);
                UpdateProperty("Band");
                UpdateProperty("X1");
                UpdateProperty("LeftBoundary");
                UpdateProperty("RightBoundary");
            }
        }

        /// <summary>
        /// Updates the current band boundaries.
        /// </summary>
        /// <param name="band">Enumerable with two elements corresponding to left and right band boundaries, respectively.</param>
        public void UpdateBand(IEnumerable<double> band)
        {
            if (band != null && band.Count() >= 2)
            {
                mBand[0] = band.ElementAt(0);
                mBand[1] = band.ElementAt(1);
                UpdateProperty("Band");
                UpdateProperty("X1");
                UpdateProperty("LeftBoundary");
                UpdateProperty("RightBoundary");
            }
        }

        #endregion Public Method(s)

        #region Event(s)

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Event(s)

        #region Private Method(s)

        /// <summary>
        /// Raises a property changed event.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Private Method(s)
    }
}
