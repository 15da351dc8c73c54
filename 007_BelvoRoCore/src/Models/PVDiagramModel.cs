/*
 * Holds a volume vector in mm3 and a pressure vector in bar for a pressure-volume diagram, both
 * created with the same length, and exposes them as one change-notifying model. Any change event
 * from either vector is passed on as notifications for both Volume and Pressure. Clear raises no
 * notification of its own, so listeners learn of a clear only through events the vectors
 * themselves raise.
 */
namespace BelvoRo.Core.Models
{
    using System.ComponentModel;

    public sealed class PVDiagramModel : INotifyPropertyChanged
    {
        // ------------------------------------------------------------------------------------------
        #region Member Variables
        // ------------------------------------------------------------------------------------------

        private DataVectorModel mVolume;
        private DataVectorModel mPressure;

        // ------------------------------------------------------------------------------------------
        #endregion Member Variables
        // ------------------------------------------------------------------------------------------

        /// <summary>
        /// Gets the Volume data vector.
        /// </summary>
        public DataVectorModel Volume { get { return mVolume; } }

        /// <summary>
        /// Gets the Pressure data vector.
        /// </summary>
        public DataVectorModel Pressure { get { return mPressure; } }

        public PVDiagramModel(int length)
        {
            mVolume = new DataVectorModel("Volume", length) { Units = "mm3" };
            mPressure = new DataVectorModel("Pressure", length) { Units = "bar" };

            mVolume.PropertyChanged += OnDataVectorPropertyChanged;
            mPressure.PropertyChanged += OnDataVectorPropertyChanged;
        }

        /// <summary>
        /// Sender and event arguments are ignored; whichever vector fired, Volume is raised first
        /// and then Pressure.
        /// </summary>
        private void OnDataVectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty(nameof(Volume));
            UpdateProperty(nameof(Pressure));
        }

        /// <summary>
        /// Clears the P-V data.
        /// </summary>
        public void Clear()
        {
            // Unlike the crank-angle model, there is no extra state here to reset beyond the two
            // vectors.
            mVolume.Clear();
            mPressure.Clear();
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            // When nothing is subscribed, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
