/*
 * Holds five nullable sensor fault flags for one cylinder number and raises PropertyChanged with
 * the matching property name whenever a flag is assigned through its setter, so bound views can
 * refresh. The cylinder number is fixed at construction.
 */
using System.ComponentModel;



namespace BelvoRo.Core.Models
{
    public sealed class CylinderHealthStatus : INotifyPropertyChanged
    {
        #region Private Members

        /// <summary>
        /// Set only by the constructor; Cylinder has no setter, so it never changes afterwards.
        /// </summary>
        private int mCylinder;
        private bool? mSensorOpenCircuit;
        private bool? mSensorShortCircuit;
        private bool? mSensorNoise;
        private bool? mSensorDriftedLow;
        private bool? mSensorDriftedHigh;

        #endregion

        #region Accessors

        public int                  Cylinder                            { get { return mCylinder; } }
        /// <summary>
        /// Each setter stores the value before notifying, so handlers read the new value; it
        /// notifies even when the value is unchanged.
        /// </summary>
        public bool?                SensorOpenCircuit                   { get { return mSensorOpenCircuit; } private set { mSensorOpenCircuit = value; UpdateProperty("SensorOpenCircuit"); } }
        public bool?                SensorShortCircuit                  { get { return mSensorShortCircuit; } private set { mSensorShortCircuit = value; UpdateProperty("SensorShortCircuit"); } }
        public bool?                SensorNoise                         { get { return mSensorNoise; } private set { mSensorNoise = value; UpdateProperty("SensorNoise"); } }
        public bool?                SensorDriftedLow                    { get { return mSensorDriftedLow; } private set { mSensorDriftedLow = value; UpdateProperty("SensorDriftedLow"); } }
        public bool?                SensorDriftedHigh                   { get { return mSensorDriftedHigh; } private set { mSensorDriftedHigh = value; UpdateProperty("SensorDriftedHigh"); } }

        #endregion

        #region Constructor

        public CylinderHealthStatus(int cylinder)
		{
           mCylinder = cylinder;
           // All flags start null, written to fields directly, so construction raises no event.
           mSensorOpenCircuit = null;
           mSensorShortCircuit = null;
           mSensorNoise = null;
           mSensorDriftedLow = null;
           mSensorDriftedHigh = null;
	    }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            // The null-conditional call skips raising when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
