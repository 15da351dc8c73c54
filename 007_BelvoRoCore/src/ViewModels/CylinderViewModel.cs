using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Provides support for the display and capture of a cylinder combo box
    /// </summary>
    public sealed class CylinderViewModel
    {
        #region Private Members

        /// <summary>
        /// Which numbers count as valid is decided by CylinderModel, not here.
        /// </summary>
        private CylinderModel mCylinder;

        #endregion

        #region Public Members

        /// <summary>
        /// Gets the cylinder number. 0 is treated as the 'None' cylinder
        /// </summary>
        public int Number
        {
            get
            {
                return mCylinder.CylinderNumber;
            }
        }

        /// <summary>
        /// Gets whether the selected cylinder is valid
        /// </summary>
        public bool IsValid
        {
            get
            {
                return mCylinder.IsValidCylinder;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CylinderViewModel"/> class
        /// </summary>
        /// <param name="number">A number between 0 and 20</param>
        public CylinderViewModel(int number = 0)
        {
            // The default of 0 gives the combo box its 'None' entry.
            mCylinder = new CylinderModel(number);
        }

        #endregion

        #region Public Methods

        /// <inheritdoc />
        public override string ToString()
        {
            // This text is what the combo box shows. An invalid cylinder shows as "None", and
            // cylinder 4 shows as "Cylinder #4".
            if (!IsValid)
            {
                return "None";
            }

            return string.Format("Cylinder #{0}", Number);
        }

        #endregion
    }
}
