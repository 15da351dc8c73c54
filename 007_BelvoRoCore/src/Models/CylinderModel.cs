namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Provides a model for information about an LECM cylinder input number mapping based on cylinder board assignment.
    /// </summary>
    public sealed class CylinderModel
    {
        private int mCylinderNumber;

        /// <summary>
        /// Gets the cylinder number (one-based index, one to the maximum number of cylinders defined on the LECM).
        /// </summary>
        public int CylinderNumber
        {
            get { return mCylinderNumber; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// A -1 value is assigned if an invalid cylinder board needs to be shown on the UI accordingly.
        /// </summary>
        public bool IsValidCylinder
        {
            // Any number below 1 is invalid, including 0 and the -1 used for an invalid cylinder
            // board. Numbers above the LECM's cylinder count are not rejected here.
            get { return mCylinderNumber >= 1; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CylinderModel"/> class.
        /// </summary>
        /// <param name="cylinderNumber">The cylinder number.</param>
        public CylinderModel(int cylinderNumber)
        {
            mCylinderNumber = cylinderNumber;
        }
    }
}
