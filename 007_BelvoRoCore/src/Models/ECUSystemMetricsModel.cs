/*
 * Holds four nullable CPU percentage figures for data binding; each setter stores its value and
 * raises PropertyChanged with the property's name.
 */
using System;
using System.ComponentModel;

namespace BelvoRo.Core.Models
{
    public sealed class ECUSystemMetricsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// A null value is stored and announced like any other value, so bound views also see a
        /// reading being cleared.
        /// </summary>
        private Single? mCPUIdlePercent;
        public Single? CPUIdlePercent
        {
            get { return mCPUIdlePercent; }
            set
            {
                mCPUIdlePercent = value;
                UpdateProperty("CPUIdlePercent");
            }
        }
        private Single? mCPUForegroundPercent;
        public Single? CPUForegroundPercent
        {
            get { return mCPUForegroundPercent; }
            set
            {
                mCPUForegroundPercent = value;
                UpdateProperty("CPUForegroundPercent");
            }
        }

        private Single? mCPUBackgroundPercent;
        public Single? CPUBackgroundPercent
        {
            get { return mCPUBackgroundPercent; }
            set
            {
                mCPUBackgroundPercent = value;
                UpdateProperty("CPUBackgroundPercent");
            }
        }
        
        private Single? mCPUInterruptsPercent;
        public Single? CPUInterruptsPercent
        {
            get { return mCPUInterruptsPercent; }
            set
            {
                mCPUInterruptsPercent = value;
                UpdateProperty("CPUInterruptsPercent");
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Fires on every assignment, including one that repeats the current value, because no
        /// setter compares the old and new values.
        /// </summary>
        private void UpdateProperty(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
