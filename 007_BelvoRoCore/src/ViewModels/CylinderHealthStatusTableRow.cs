using System;
using System.ComponentModel;
using System.Linq;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// The model for a row in the cylinder health status table control
    /// </summary>
    public sealed class CylinderHealthStatusTableRow : INotifyPropertyChanged
    {
        #region Private Members

        private string mStatusType;
        /// <summary>
        /// One entry per cylinder, at index cylinder - 1. Null means no status is known, which the
        /// table shows differently from false. The length of 20 is tied to the 20
        /// CylinderNNStatusValue properties.
        /// </summary>
        private bool?[] mStatuses;

        #endregion

        #region Public Members

        /// <summary>
        /// Gets the status type
        /// </summary>
        public string StatusType
        {
            get { return mStatusType; }
        }

        /// <summary>
        /// Gets or sets the 1st cylinder status value
        /// </summary>
        public bool? Cylinder01StatusValue
        {
            get => mStatuses[0];
            // Update and Reset bypass these setters and write mStatuses directly. They raise the
            // change under a name built from the cylinder number, so these property names must
            // keep the Cylinder01 to Cylinder20 pattern.
            private set { mStatuses[0] = value; UpdateProperty("Cylinder01StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 2nd cylinder status value
        /// </summary>
        public bool? Cylinder02StatusValue
        {
            get => mStatuses[1];
            private set { mStatuses[1] = value; UpdateProperty("Cylinder02StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 3rd cylinder status value
        /// </summary>
        public bool? Cylinder03StatusValue
        {
            get => mStatuses[2];
            private set { mStatuses[2] = value; UpdateProperty("Cylinder03StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 4th cylinder status value
        /// </summary>
        public bool? Cylinder04StatusValue
        {
            get => mStatuses[3];
            private set { mStatuses[3] = value; UpdateProperty("Cylinder04StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 5th cylinder status value
        /// </summary>
        public bool? Cylinder05StatusValue
        {
            get => mStatuses[4];
            private set { mStatuses[4] = value; UpdateProperty("Cylinder05StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 6th cylinder status value
        /// </summary>
        public bool? Cylinder06StatusValue
        {
            get => mStatuses[5];
            private set { mStatuses[5] = value; UpdateProperty("Cylinder06StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 7th cylinder status value
        /// </summary>
        public bool? Cylinder07StatusValue
        {
            get => mStatuses[6];
            private set { mStatuses[6] = value; UpdateProperty("Cylinder07StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 8th cylinder status value
        /// </summary>
        public bool? Cylinder08StatusValue
        {
            get => mStatuses[7];
            private set { mStatuses[7] = value; UpdateProperty("Cylinder08StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 9th cylinder status value
        /// </summary>
        public bool? Cylinder09StatusValue
        {
            get => mStatuses[8];
            private set { mStatuses[8] = value; UpdateProperty("Cylinder09StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 10th cylinder status value
        /// </summary>
        public bool? Cylinder10StatusValue
        {
            get => mStatuses[9];
            private set { mStatuses[9] = value; UpdateProperty("Cylinder10StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 11th cylinder status value
        /// </summary>
        public bool? Cylinder11StatusValue
        {
            get => mStatuses[10];
            private set { mStatuses[10] = value; UpdateProperty("Cylinder11StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 12th cylinder status value
        /// </summary>
        public bool? Cylinder12StatusValue
        {
            get => mStatuses[11];
            private set { mStatuses[11] = value; UpdateProperty("Cylinder12StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 13th cylinder status value
        /// </summary>
        public bool? Cylinder13StatusValue
        {
            get => mStatuses[12];
            private set { mStatuses[12] = value; UpdateProperty("Cylinder13StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 14th cylinder status value
        /// </summary>
        public bool? Cylinder14StatusValue
        {
            get => mStatuses[13];
            private set { mStatuses[13] = value; UpdateProperty("Cylinder14StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 15th cylinder status value
        /// </summary>
        public bool? Cylinder15StatusValue
        {
            get => mStatuses[14];
            private set { mStatuses[14] = value; UpdateProperty("Cylinder15StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 16th cylinder status value
        /// </summary>
        public bool? Cylinder16StatusValue
        {
            get => mStatuses[15];
            private set { mStatuses[15] = value; UpdateProperty("Cylinder16StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 17th cylinder status value
        /// </summary>
        public bool? Cylinder17StatusValue
        {
            get => mStatuses[16];
            private set { mStatuses[16] = value; UpdateProperty("Cylinder17StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 18th cylinder status value
        /// </summary>
        public bool? Cylinder18StatusValue
        {
            get => mStatuses[17];
            private set { mStatuses[17] = value; UpdateProperty("Cylinder18StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 19th cylinder status value
        /// </summary>
        public bool? Cylinder19StatusValue
        {
            get => mStatuses[18];
            private set { mStatuses[18] = value; UpdateProperty("Cylinder19StatusValue"); }
        }

        /// <summary>
        /// Gets or sets the 20th cylinder status value
        /// </summary>
        public bool? Cylinder20StatusValue
        {
            get => mStatuses[19];
            private set { mStatuses[19] = value; UpdateProperty("Cylinder20StatusValue"); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CylinderHealthStatusTableRow"/> class.
        /// </summary>
        /// <param name="statusType">A description of the cylinder health status type to display in the table.</param>
        public CylinderHealthStatusTableRow(string statusType)
        {
            mStatusType = statusType;

            // The 20 slots match the CylinderNNStatusValue properties and the range checks in
            // CylinderHealthStatusTableViewModel.
            mStatuses = new bool?[20];
            foreach (int cylinder in Enumerable.Range(1, mStatuses.Length))
            {
                mStatuses[cylinder - 1] = null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the row with the specified value and cylinder.
        /// </summary>
        /// <param name="cylinder">The cylinder to update.</param>
        /// <param name="value">The status value to display for the cylinder.</param>
        public void Update(int cylinder, bool value)
        {
            // The cylinder must be 1 to 20, or the index throws. Null never equals a bool, so the
            // first report for a cylinder always notifies. After that, only real changes do.
            if (mStatuses[cylinder - 1] != value)
            {
                mStatuses[cylinder - 1] = value;
                // Example: cylinder 7 gives "Cylinder07StatusValue". A name that matches no
                // property would leave the cell unrefreshed.
                UpdateProperty(string.Format("Cylinder{0:00}StatusValue", cylinder));
            }
        }

        /// <summary>
        /// Resets the row for the specified cylinder.
        /// </summary>
        /// <param name="cylinder">The cylinder to reset.</param>
        public void Reset(int cylinder)
        {
            // Notifies only when there was a value to clear, so repeated resets raise nothing.
            if (null != mStatuses[cylinder - 1])
            {
                mStatuses[cylinder - 1] = null;
                UpdateProperty(string.Format("Cylinder{0:00}StatusValue", cylinder));
            }
        }

        #endregion

        #region Events

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
