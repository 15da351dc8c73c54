/*
 * Pairs a crank-angle vector in degrees with a motored-pressure vector in bar, plus an optional
 * peg angle, and exposes them as one change-notifying model. Both vectors are created with the
 * same length. Any change event from either vector is passed on as notifications for both vector
 * properties, so a listener watching one hears about changes to either. Clear empties both vectors
 * and resets the peg angle.
 */
namespace BelvoRo.Core.Models
{
    using System.ComponentModel;

    public sealed class MotoredPressureVsCrankAngleModel : INotifyPropertyChanged
    {
        // ------------------------------------------------------------------------------------------
        #region Member Variables
        // ------------------------------------------------------------------------------------------

        private DataVectorModel mCrankAngle;
        private DataVectorModel mMotoredPressure;
        /// <summary>
        /// Null means no peg angle is set; it starts null and Clear returns it to null.
        /// </summary>
        private double? mMotoredPegAngle;

        // ------------------------------------------------------------------------------------------
        #endregion Member Variables
        // ------------------------------------------------------------------------------------------

        /// <summary>
        /// Gets the crank angle data vector.
        /// </summary>
        public DataVectorModel CrankAngle { get { return mCrankAngle; } }

        /// <summary>
        /// Gets the motored pressure data vector.
        /// </summary>
        public DataVectorModel MotoredPressure { get { return mMotoredPressure; } }

        /// <summary>
        /// Gets or sets the motored peg angle.
        /// </summary>
        public double? MotoredPegAngle
        {
            get { return mMotoredPegAngle; }
            set
            {
                // A notification is raised on every assignment, even when the new value equals the
                // old one.
                mMotoredPegAngle = value;
                UpdateProperty(nameof(MotoredPegAngle));
            }
        }

        /// <summary>
        /// Both vectors receive the same length argument.
        /// </summary>
        public MotoredPressureVsCrankAngleModel(int length)
        {
            mCrankAngle = new DataVectorModel("Crank Angle", length) { Units = "°" };
            mMotoredPressure = new DataVectorModel("Motored Pressure", length) { Units = "bar" };

            mCrankAngle.PropertyChanged += OnDataVectorPropertyChanged;
            mMotoredPressure.PropertyChanged += OnDataVectorPropertyChanged;

            mMotoredPegAngle = null;
        }

        /// <summary>
        /// The sender and the changed property name are ignored: any vector change raises
        /// CrankAngle and then MotoredPressure.
        /// </summary>
        private void OnDataVectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty(nameof(CrankAngle));
            UpdateProperty(nameof(MotoredPressure));
        }

        /// <summary>
        /// Clears the CA - Pressure data.
        /// </summary>
        public void Clear()
        {
            mCrankAngle.Clear();
            mMotoredPressure.Clear();
            // Assigned through the property rather than the field so that listeners are told the
            // peg angle was reset.
            MotoredPegAngle = null;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            // When no handler is subscribed, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
