using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Interfaces;
using MotoSim.Common.Enumerations;
using System;
using System.ComponentModel;
using System.Linq;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// This is a ViewModel for a list of all available data interface descriptors supported by the
    /// LECM.  This list ViewModel allows the user to see which data are streaming from the controlling
    /// ECM and what their status is.
    /// </summary>
    public class SharedMemoryRegionDataInterfaceListViewModel
        : INotifyPropertyChanged
    {
        private static string TIMEOUT_ERROR_STRING = "Timeout Error";
        private static string CONFIGURATION_ERROR_STRING = "Configuration Error";

        /// <summary>
        /// Starts as NotAvailable and changes only in UpdateStatusAndError or ResetStatusAndError.
        /// </summary>
        private DataInterfaceStatus mStatus;
        private string mError;

        private ISharedMemoryRegionDataInterface mDataInterface;

        public string Name
        {
            get { return mDataInterface.Name; }
        }
        public DataInterfaceStatus DataInterfaceStatus
        {
            get { return mStatus; }
            private set
            {
                mStatus = value;
                UpdateProperty("DataInterfaceStatus");
            }
        }
        public string StatusError
        {
            get { return mError; }
            private set
            {
                mError = value;
                UpdateProperty("StatusError");
            }
        }
        /// <summary>
        /// Reads and writes the consumer's source address directly; nothing is cached here.
        /// </summary>
        public byte SourceAddressFilter
        {
            get { return mDataInterface.Consumer.SourceAddress; }
            set
            {
                mDataInterface.Consumer.SourceAddress = value;
                UpdateProperty("SourceAddressFilter");
            }
        }

        public SharedMemoryRegionDataInterfaceListViewModel(ISharedMemoryRegionDataInterface dataInterface)
        {
            mDataInterface = dataInterface;
            // Both events lead to the same re-evaluation of status and error. dataInterface must
            // not be null.
            mDataInterface.DataReset += OnDataInterfaceReset;
            mDataInterface.NewDataAvailable += OnDataInterfaceNewDataAvailable;
            mStatus = DataInterfaceStatus.NotAvailable;
            mError = string.Empty;
        }

        /// <summary>
        /// Handles new data reset events by updating the status and error of this driver.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void OnDataInterfaceReset(object sender, EventArgs e)
        {
            UpdateStatusAndError();
        }
        /// <summary>
        /// Handles new data available events by updating the status and error of this driver.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void OnDataInterfaceNewDataAvailable(object sender, EventArgs e)
        {
            UpdateStatusAndError();
        }
        /// <summary>
        /// Moves between NotAvailable and Available based on the consumer's flags. A configuration
        /// error takes priority over a timeout. Any other status value is left unchanged.
        /// </summary>
        private void UpdateStatusAndError()
        {
            // Ensure proper status based on the internal data interface's status.
            switch (DataInterfaceStatus)
            {
                case DataInterfaceStatus.NotAvailable:
                    // While not available, errors only change the text. The status stays
                    // NotAvailable until the consumer is enabled with neither error flag set.
                    if (mDataInterface.Consumer.IsEnabled)
                    {
                        if (mDataInterface.Consumer.ConfigurationError)
                        {
                            // Comparing first avoids raising StatusError again when the text is
                            // unchanged.
                            if (!string.Equals(mError, CONFIGURATION_ERROR_STRING))
                            {
                                StatusError = CONFIGURATION_ERROR_STRING;
                            }
                        }
                        else if (mDataInterface.Consumer.TimeoutError)
                        {
                            if (!string.Equals(mError, TIMEOUT_ERROR_STRING))
                            {
                                StatusError = TIMEOUT_ERROR_STRING;
                            }
                        }
                        else
                        {
                            // The error text is not cleared here. The next event, handled in the
                            // Available branch, clears it.
                            DataInterfaceStatus = DataInterfaceStatus.Available;
                        }
                    }
                    else
                    {
                        // If the state is not enabled, only update the error to empty.
                        if (!string.IsNullOrEmpty(mError))
                        {
                            StatusError = string.Empty;
                        }
                    }
                    break;

                case DataInterfaceStatus.Available:
                    if (mDataInterface.Consumer.IsEnabled)
                    {
                        // Check if the status should be NotAvailable
                        if (mDataInterface.Consumer.ConfigurationError)
                        {
                            // The status is set before the error text, so a listener on
                            // DataInterfaceStatus still sees the previous text.
                            DataInterfaceStatus = DataInterfaceStatus.NotAvailable;
                            StatusError = CONFIGURATION_ERROR_STRING;
                        }
                        else if (mDataInterface.Consumer.TimeoutError)
                        {
                            DataInterfaceStatus = DataInterfaceStatus.NotAvailable;
                            StatusError = TIMEOUT_ERROR_STRING;
                        }
                        else
                        {
                            // If it doesn't need to be not available, just make sure the error is clear.
                            if (!string.IsNullOrEmpty(mError))
                            {
                                StatusError = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        // If the stuff is not enabled, then it can't be available.
                        DataInterfaceStatus = DataInterfaceStatus.NotAvailable;
                        // A disabled consumer shows no error text, whatever its flags.
                        if (!string.IsNullOrEmpty(mError))
                        {
                            StatusError = string.Empty;
                        }
                    }
                    break;
            }
            
        }

        /// <summary>
        /// Manually reset the status and error of this ViewModel.
        /// </summary>
        public void ResetStatusAndError()
        {
            // The next DataReset or NewDataAvailable event re-evaluates from the consumer,
            // starting from NotAvailable.
            StatusError = string.Empty;
            DataInterfaceStatus = DataInterfaceStatus.NotAvailable;
        }

        /// <summary>
        /// The PropertyChanged event as defined by the INotifyPropertyChanged interface.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Simplify the triggering of a PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the Property that has changed.</param>
        public void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
