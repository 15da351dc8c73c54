/*
 * Groups four data vectors of crank angle and heat release series, created with one shared length,
 * and relays their change notifications. Each vector's PropertyChanged is caught by its own
 * handler, which raises PropertyChanged on this model with the name of the property exposing that
 * vector, so a listener bound to this model sees inner changes. Clear passes through to every
 * vector, and the vectors are created once in the constructor and never replaced.
 */
using System.ComponentModel;

namespace BelvoRo.Core.Models
{
    public sealed class ThermodynamicsVsCrankAngleModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// These fields are set only in the constructor, so the references returned by the
        /// properties stay the same for the model's lifetime.
        /// </summary>
        private DataVectorModel mCrankAngle;
        private DataVectorModel mRawHeatRelease;
        private DataVectorModel mNormalized;
        private DataVectorModel mIntegratedHeatRelease;

        #endregion

        #region Properties

        public DataVectorModel CrankAngle { get { return mCrankAngle; } }
        public DataVectorModel RawHeatRelease { get { return mRawHeatRelease; } }
        public DataVectorModel NormalizedHeatRelease { get { return mNormalized; } }
        public DataVectorModel IntegratedHeatRelease { get { return mIntegratedHeatRelease; } }

        #endregion

        #region Constructor

        /// <summary>
        /// This constructor sets up the model by performing the following steps:
        ///  1) Create and configure each data vector.
        ///  2) Add event handlers for property changed.
        /// </summary>
        /// <param name="length">The predefined length of each data vector.</param>
        public ThermodynamicsVsCrankAngleModel(int length)
        {
            // All four vectors get the same length argument, and the raw heat release vector is
            // given empty units.
            mCrankAngle = new DataVectorModel("Crank Angle", length) { Units = "°" };
            mIntegratedHeatRelease = new DataVectorModel("IHR", length) { Units = "J" };
            mRawHeatRelease = new DataVectorModel("HR", length) { Units = string.Empty };
            mNormalized = new DataVectorModel("NHR", length) { Units = "%" };

            // Changes to each vector are forwarded as a change of the matching property.
            mCrankAngle.PropertyChanged += OnCrankAngleVectorPropertyChanged;
            mIntegratedHeatRelease.PropertyChanged += OnIntegratedHeatReleaseVectorPropertyChanged;
            mRawHeatRelease.PropertyChanged += OnRawHeatReleaseVectorPropertyChanged;
            mNormalized.PropertyChanged += OnNormalizedHeatReleaseVectorPropertyChanged;
        }
        #endregion

        #region Event Handlers

        private void OnCrankAngleVectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The inner property name in e is ignored, so any change within the vector is reported
            // as a change of the whole CrankAngle property.
            UpdateProperty("CrankAngle");
        }

        private void OnRawHeatReleaseVectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty("RawHeatRelease");
        }

        private void OnIntegratedHeatReleaseVectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty("IntegratedHeatRelease");
        }

        private void OnNormalizedHeatReleaseVectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty("NormalizedHeatRelease");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Empties each vector in place rather than creating new ones, so the handlers subscribed
        /// in the constructor stay attached.
        /// </summary>
        public void Clear()
        {
            mCrankAngle.Clear();
            mIntegratedHeatRelease.Clear();
            mRawHeatRelease.Clear();
            mNormalized.Clear();
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
