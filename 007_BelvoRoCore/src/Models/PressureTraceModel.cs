/*
 * Holds one pressure trace: a crank-angle vector, a pressure vector and an optional MAP value. A
 * property change on either vector is relayed as change notifications for both vector properties.
 */
using System.ComponentModel;

namespace BelvoRo.Core.Models
{
    public sealed class PressureTraceModel : INotifyPropertyChanged
    {
        DataVectorModel mCrankAngle;
        DataVectorModel mPressure;
        double? mMAP;

        public DataVectorModel CrankAngle
        {
            get
            {
                return mCrankAngle;
            }
        }

        public DataVectorModel Pressure
        {
            get
            {
                return mPressure;
            }
        }

        /// <summary>
        /// The setter raises a notification on every set, even when the value is unchanged.
        /// </summary>
        public double? MAP
        {
            get
            {
                return mMAP;
            }

            set
            {
                mMAP = value;

                UpdateProperty("MAP");
            }
        }

        public PressureTraceModel(int length)
        {
            mCrankAngle = new DataVectorModel("Crank Angle", length) { Units = "°" };
            mPressure = new DataVectorModel("Pressure", length) { Units = "bar" };
            mMAP = null;

            mCrankAngle.PropertyChanged += OnDataVectorPropertyChanged;
            mPressure.PropertyChanged += OnDataVectorPropertyChanged;
        }

        /// <summary>
        /// Both names are raised whichever vector changed, so a listener bound to either one
        /// refreshes.
        /// </summary>
        private void OnDataVectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty("CrankAngle");
            UpdateProperty("Pressure");
        }

        /// <summary>
        /// MAP is reset through the field and not the setter, so no MAP notification is raised
        /// here; any vector notifications come from the vectors' own Clear.
        /// </summary>
        public void Clear()
        {
            mCrankAngle.Clear();
            mPressure.Clear();
            mMAP = null;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
