using System.ComponentModel;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Knock FFT vs. Frequency chart model.
    /// </summary>
    public sealed class KnockFFTVsFrequencyChartModel : INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Backing variable for <see cref="KnockFrequency"/>.
        /// </summary>
        private DataVectorModel mKnockFrequency;

        /// <summary>
        /// Backing variable for <see cref="KnockFFT"/>.
        /// </summary>
        private DataVectorModel mKnockFFT;

        /// <summary>
        /// Backing variable for <see cref="ReferenceFrequency"/>.
        /// </summary>
        private DataVectorModel mReferenceFrequency;

        /// <summary>
        /// Backing variable for <see cref="ReferenceFFT"/>.
        /// </summary>
        private DataVectorModel mReferenceFFT;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Knock frequency data.
        /// </summary>
        public DataVectorModel KnockFrequency
        {
            get { return mKnockFrequency; }
        }

        /// <summary>
        /// Knock FFT data.
        /// </summary>
        public DataVectorModel KnockFFT
        {
            get { return mKnockFFT; }
        }

        /// <summary>
        /// Reference signal frequency vector.
        /// </summary>
        public DataVectorModel ReferenceFrequency
        {
            get { return mReferenceFrequency; }
        }

        /// <summary>
        /// Reference signal FFT data vector.
        /// </summary>
        public DataVectorModel ReferenceFFT
        {
            get { return mReferenceFFT; }
        }

        #endregion Public Properties

        #region Constructor(s)

        /// <summary>
        /// Creates a new instance of a <see cref="KnockFFTVsFrequencyChartModel"/> object.
        /// </summary>
        /// <param name="length">Length.</param>
        public KnockFFTVsFrequencyChartModel(int length)
        {
            // All four vectors are created with the same length, so knock and reference traces
            // start out aligned point for point. The vectors are never replaced, so the
            // subscriptions made below last for the life of this model.
            mKnockFrequency = new DataVectorModel("Frequency", length)
            {
                Units = "Hz"
            };
            mKnockFFT = new DataVectorModel("FFT", length)
            {
                Units = string.Empty
            };
            // Both knock vectors share one handler, so a change to either is reported as a change
            // to the pair.
            mKnockFrequency.PropertyChanged += OnKnockDataVectorPropertyChanged;
            mKnockFFT.PropertyChanged += OnKnockDataVectorPropertyChanged;
            mReferenceFrequency = new DataVectorModel("Frequency", length)
            {
                Units = "Hz"
            };
            mReferenceFFT = new DataVectorModel("FFT", length)
            {
                Units = string.Empty
            };
            // Reference vectors use their own handler, so reference updates never signal the knock
            // trace, and the reverse.
            mReferenceFrequency.PropertyChanged += OnReferenceDataVectorPropertyChanged;
            mReferenceFFT.PropertyChanged += OnReferenceDataVectorPropertyChanged;
        }

        #endregion Constructor(s)

        #region Event Handler(s)

        /// <summary>
        /// Handles property changed events on knock data vector instances.
        /// </summary>
        /// <param name="sender">Source of the property changed event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnKnockDataVectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both names are raised whichever vector changed and whichever of its properties
            // changed, so a listener redraws frequency and FFT together. One underlying change
            // therefore yields two events.
            UpdateProperty("KnockFrequency");
            UpdateProperty("KnockFFT");
        }

        /// <summary>
        /// Handles property changed events on reference data vector instances.
        /// </summary>
        /// <param name="sender">Source of the property changed event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnReferenceDataVectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty("ReferenceFrequency");
            UpdateProperty("ReferenceFFT");
        }

        #endregion Event Handler(s)

        #region Public Method(s)

        /// <summary>
        /// Clears all data.
        /// </summary>
        public void Clear()
        {
            // Clears knock and reference data alike. Any resulting events reach listeners only
            // through the handlers above.
            mKnockFrequency.Clear();
            mKnockFFT.Clear();
            mReferenceFrequency.Clear();
            mReferenceFFT.Clear();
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
