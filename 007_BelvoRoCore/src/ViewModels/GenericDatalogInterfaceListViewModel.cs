/*
 * Shows one IDatalogInterface in a list with a combined name line, an availability status and an
 * error message. Update-complete and update-failed events move the status between Available and
 * NotAvailable, and the failure's message is recorded on the move into NotAvailable. Every event
 * re-announces Name because its counters are read live. ResetStatusAndError puts the status and
 * error back to their starting values.
 */
using System;
using System.ComponentModel;
using Obtanix.Datalog.Interfaces;
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public class GenericDatalogInterfaceListViewModel : INotifyPropertyChanged
    {
        private DataInterfaceStatus mStatus;
        private string mError;
        private IDatalogInterface mDatalogInterface;

        public string Name
        {
            // For example, an interface named Log1 holding 40 records with capacity 100 reads
            // "Log1 [" plus the state text and "] (40 of 100)".
            get { return string.Format("{0} [{1}] ({2} of {3})", 
                this.mDatalogInterface.Name,
                this.mDatalogInterface.Datalog.State,
                this.mDatalogInterface.Datalog.RecordCount,
                this.mDatalogInterface.Datalog.RecordCapacity); }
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

        public GenericDatalogInterfaceListViewModel(IDatalogInterface datalogInterface)
        {
            this.mDatalogInterface = datalogInterface;
            this.mDatalogInterface.UpdateComplete += OnUpdateComplete;
            this.mDatalogInterface.UpdateFailed += OnUpdateFailed;
            this.mStatus = DataInterfaceStatus.NotAvailable;
            this.mError = string.Empty;
        }

        private void OnUpdateComplete(object sender, EventArgs e)
        {
            // Status and error change only on the transition, so repeated successes raise no
            // status events.
            if (DataInterfaceStatus != DataInterfaceStatus.Available)
            {
                this.DataInterfaceStatus = DataInterfaceStatus.Available;
                if (!String.IsNullOrEmpty(this.StatusError))
                {
                    this.StatusError = string.Empty;
                }
            }
            UpdateProperty("Name");
        }

        private void OnUpdateFailed(object sender, UnhandledExceptionEventArgs e)
        {
            // The error is captured only when leaving another status. For example, Available
            // followed by a failure with message M sets StatusError to M, and a second failure
            // keeps M.
            if (this.DataInterfaceStatus != DataInterfaceStatus.NotAvailable)
            {
                this.DataInterfaceStatus = DataInterfaceStatus.NotAvailable;
                Exception ex = e.ExceptionObject as Exception;
                // ExceptionObject is typed as object, so a payload that is not an Exception falls
                // back to the fixed text.
                this.StatusError = (null != ex) ? (ex.Message) : ("Unknown error");
            }
            UpdateProperty("Name");
        }

        public void ResetStatusAndError()
        {
            // Both setters run unconditionally, so listeners get change events even when the
            // values were already at their defaults.
            this.StatusError = string.Empty;
            this.DataInterfaceStatus = BelvoRo.Core.Enumerations.DataInterfaceStatus.NotAvailable;
            UpdateProperty("Name");
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, unlike in the other view models here, so outside code can force a refresh, for
        /// example of Name.
        /// </summary>
        public void UpdateProperty(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
