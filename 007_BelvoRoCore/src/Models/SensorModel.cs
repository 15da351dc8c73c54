namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Provides a model for information about an LECM sensor input number mapping based on cylinder board assignment.
    /// </summary>
    public sealed class SensorModel
    {
        private int mSensorNumber;

        /// <summary>
        /// Gets the sensor number (one-based index).
        /// </summary>
        public int SensorNumber
        {
            get { return mSensorNumber; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// A -1 value is assigned if an invalid cylinder board needs to be shown on the UI accordingly.
        /// </summary>
        public bool IsValidSensor
        {
            // Any number below 1 is invalid, including 0 and the -1 used to mark an invalid
            // cylinder board. No upper bound is checked.
            get { return mSensorNumber >= 1; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SensorModel" /> class.
        /// </summary>
        /// <param name="sensorNumber">The sensor number.</param>
        public SensorModel(int sensorNumber)
        {
            mSensorNumber = sensorNumber;
        }
    }
}
