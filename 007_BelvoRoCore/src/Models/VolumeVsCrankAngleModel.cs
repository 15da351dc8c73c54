using System.ComponentModel;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Pairs a volume vector with its crank angle vector of the same length.
    /// </summary>
    public sealed class VolumeVsCrankAngleModel : INotifyPropertyChanged
    {
        #region Fields

        private DataVectorModel mCrankAngle;
        private DataVectorModel mVolume;

        #endregion

        #region Properties

        public DataVectorModel CrankAngle { get { return mCrankAngle; } }
        public DataVectorModel Volume { get { return mVolume; } }

        #endregion

        #region Constructor

        /// <summary>
        /// This constructor sets up the model by performing the following steps:
        ///  1) Create and configure each data vector.
        ///  2) Add event handlers for property changed.
        /// </summary>
        /// <param name="length">The predefined length of each data vector.</param>
        public VolumeVsCrankAngleModel(int length)
        {
            mCrankAngle = new DataVectorModel("Crank Angle", length) { Units = "°" };
            mVolume = new DataVectorModel("Volume", length) { Units = "mm³" };

            mCrankAngle.PropertyChanged += OnDataVectorPropertyChanged;
            mVolume.PropertyChanged += OnDataVectorPropertyChanged;
        }
        #endregion

        #region Event Handlers

        private void OnDataVectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Either vector changing raises both names, so bindings to CrankAngle and to Volume
            // both refresh whenever either side of the pair changes.
            UpdateProperty("CrankAngle");
            UpdateProperty("Volume");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method clears the data vectors.
        /// </summary>
        public void Clear()
        {
            // Both vectors are cleared together, so no volume samples stay behind against a
            // cleared axis.
            mVolume.Clear();
            mCrankAngle.Clear();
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
