namespace BelvoRo.Core.ViewModels
{
    using BelvoRo.Core.Models;
    using MotoSim.Common.Commands;
    using MotoSim.Core.XCP.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Text;
    using System.Windows.Input;
    using Obtanix.Datalog.Common;
    using Obtanix.Datalog.Enumerations;

    /// <summary>
    /// View model for the Datalog uploader
    /// </summary>
    public sealed class DatalogUploaderViewModel : INotifyPropertyChanged
    {
        #region [ Backing Members ]

        /// <summary>
        /// Datalogs being uploaded
        /// </summary>
        private IEnumerable<GenericDatalogInterface> mDatalogs;

        /// <summary>
        /// The title, or name of the datalog currently being uploaded
        /// </summary>
        private string mTitle;        

        /// <summary>
        /// Cancellation token source
        /// </summary>
        private CancellationTokenSource mCancellationTokenSource;

        /// <summary>
        /// Percentage of completion, out of 100
        /// </summary>
        private double mPercentComplete;

        /// <summary>
        /// Flag indicating whether the operation has already started
        /// </summary>
        private bool mIsStarted;

        /// <summary>
        /// Status text describing the current stage of the datalog upload
        /// </summary>
        private string mStatusText;

        /// <summary>
        /// The error description if something went wrong during the DatalogUpload
        /// </summary>
        private string mErrorText;

        /// <summary>
        /// Progress reporter for datalog upload updates
        /// </summary>
        private IProgress<DatalogUploadProgress> mProgressReporter;

        /// <summary>
        /// Close on error action
        /// </summary>
        private Action mCloseOnErrorAction;

        #endregion


        #region [ Commands ]

        /// <summary>
        /// Command to cancel an operation
        /// </summary>
        private ICommand mCancelCommand;

        /// <summary>
        /// Command to close the dialog
        /// </summary>
        private ICommand mCloseCommand;

        #endregion


        #region [ Properties ]

        /// <summary>
        /// Command to cancel an operation
        /// </summary>
        public ICommand CancelCommand
        {
            get { return mCancelCommand; }
        }

        /// <summary>
        /// Command to close the dialog
        /// </summary>
        public ICommand CloseCommand
        {
            get { return mCloseCommand; }
        }

        /// <summary>
        /// Cancellation token aggregated from cancellation token source
        /// </summary>
        public CancellationToken CancellationToken
        {
            get { return mCancellationTokenSource.Token; }
        }

        /// <summary>
        /// Progress reporter for datalog upload updates
        /// </summary>
        public IProgress<DatalogUploadProgress> ProgressReporter
        {
            get { return mProgressReporter; }
        }

        /// <summary>
        /// Percentage of completion, out of 100
        /// </summary>
        public double PercentComplete
        {
            get { return mPercentComplete; }
            private set
            {
                mPercentComplete = value;
                UpdateProperty(nameof(PercentComplete));
            }
        }

        /// <summary>
        /// The overall status of the upload process
        /// </summary>
        public string StatusText
        {
            get { return mStatusText; }
            private set
            {
                mStatusText = value;
                UpdateProperty(nameof(StatusText));
            }
        }

        /// <summary>
        /// The title, or name of the datalog currently being uploaded
        /// </summary>
        public string Title
        {
            get { return mTitle; }
            private set
            {
                mTitle = value;
                UpdateProperty(nameof(Title));
            }
        }

        /// <summary>
        /// <para>
        /// The error description if something went wrong during the DatalogUpload.
        /// It is null if no error occured.
        /// </para>
        /// </summary>
        public string ErrorText
        {
            get { return mErrorText; }
            private set
            {
                mErrorText = value;
                UpdateProperty(nameof(ErrorText));
            }
        }

        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        public DatalogUploaderViewModel(IEnumerable<GenericDatalogInterface> datalogInterfaces)
        {
            // This sequence is enumerated again on every progress report to count the datalogs,
            // and once in Start to upload them.
            mDatalogs = datalogInterfaces;
            mCancellationTokenSource = new CancellationTokenSource();
            // The reporter captures the current SynchronizationContext here. Progress is therefore
            // handled on the thread that built this view model, not on the upload worker.
            mProgressReporter = new DatalogUploadProgressReporter(OnProgressReported);

            mCancelCommand = new RelayCommand(ExecuteCancel, CanExecuteCancel);
            mCloseCommand = new RelayCommand(ExecuteClose, CanExecuteClose);

            mPercentComplete = 0;
            mIsStarted = false;

            StatusText = string.Empty;
            // Null is the "no error" state for ErrorText.
            ErrorText = null;
            Title = "Datalog Uploader";
        }


        /// <summary>
        /// Called when a progress report is generated
        /// </summary>
        /// <param name="report">Datalog upload progress</param>
        private void OnProgressReported(DatalogUploadProgress report)
        {
            switch (report.State)
            {
                case DatalogUploadState.Locking:
                    StatusText = $"[{report.DatalogName}] Locking";
                    break;

                case DatalogUploadState.Initiating:
                    StatusText = $"[{report.DatalogName}] Initiating Iterator";
                    break;

                case DatalogUploadState.Uploading:
                    // IteratorIndex is zero-based, so it is shown plus one. For example, index 0
                    // with 12 records reads "1 of 12".
                    StatusText = $"[{report.DatalogName}] Uploading record #{report.CurrentRecord} ({report.IteratorIndex + 1} of {report.TotalNumberOfRecords})";
                    break;

                case DatalogUploadState.Unlocking:
                    StatusText = $"[{report.DatalogName}] Unlocking";
                    break;

                case DatalogUploadState.Parsing:
                    StatusText = $"[{report.DatalogName}] Parsing Records";
                    break;

                // A cancellation also arrives as an Exception state. WasCancelled selects the
                // "Cancelled" text instead of the message, and a null Exception leaves the message
                // part empty.
                case DatalogUploadState.Exception:
                    if (!report.WasCancelled)
                        ErrorText = $"[{report.DatalogName}] Error {report.Exception?.Message}";
                    else
                        ErrorText = $"[{report.DatalogName}] Cancelled";
                    break;

                // Other states keep the previous status text but still update the percentage
                // below.
                default:
                    break;
            }

            // Progress is divided by the number of datalogs and rounded to a whole value. For
            // example, a Progress of 150 across 2 datalogs gives 75.
            PercentComplete = Math.Round(
                report.Progress / mDatalogs.Count());
        }


        /// <summary>
        /// Execution predicate for <see cref="CancelCommand"/> which determines
        /// whether it can be executed in the current operational context
        /// </summary>
        /// <param name="parameter">Not used</param>
        /// <returns>Boolean indicating whether the command can be executed</returns>
        private bool CanExecuteCancel(object parameter)
        {
            // Returns false once cancellation has been requested, so the button disables after the
            // first cancel.
            return !mCancellationTokenSource.IsCancellationRequested;
        }


        /// <summary>
        /// Executes <see cref="CancelCommand"/>
        /// </summary>
        /// <param name="parameter">Not used</param>
        private void ExecuteCancel(object parameter)
        {
            this.Cancel();
        }


        /// <summary>
        /// Execution predicate for <see cref="CloseCommand"/> which determines
        /// whether it can be executed in the current operational context
        /// </summary>
        /// <param name="parameter">Not used</param>
        /// <returns>Boolean indicating whether the command can be executed</returns>
        private bool CanExecuteClose(object parameter)
        {
            // Close becomes available only after Start has supplied a non-null close action.
            return mCloseOnErrorAction != null;
        }


        /// <summary>
        /// Executes <see cref="CloseCommand"/>
        /// </summary>
        /// <param name="parameter">Not used</param>
        private void ExecuteClose(object parameter)
        {
            // This relies on CanExecuteClose having confirmed that the action is not null.
            mCloseOnErrorAction.Invoke();
        }


        /// <summary>
        /// Cancels any current ongoing operations
        /// </summary>
        public void Cancel()
        {
            // The guard means repeated calls, from the command or from a caller, request
            // cancellation only once.
            if (!mCancellationTokenSource.IsCancellationRequested)
            {
                mCancellationTokenSource.Cancel();
            }
        }


        /// <summary>
        /// Starts uploading the datalogs from the device
        /// </summary>
        public Task<IEnumerable<DatalogUpload>> Start(IXCPMaster master, Action closeOnErrorAction)
        {
            // Stored before the upload task starts, so CloseCommand is enabled from this point
            // whenever a non-null action is given.
            mCloseOnErrorAction = closeOnErrorAction;

            // The upload runs as a separate task, so the blocking waits below do not hold up the
            // caller.
            return Task.Factory.StartNew<IEnumerable<DatalogUpload>>(() =>
            {
                try
                {
                    List<DatalogUpload> datalogUploads = new List<DatalogUpload>();

                    // A second call to Start finds the flag already set and returns an empty list
                    // without uploading again.
                    if (!mIsStarted)
                    {
                        mIsStarted = true;

                        foreach (GenericDatalogInterface datalogInterface in mDatalogs)
                        {
                            Title = datalogInterface.Name;
                            // Every upload receives the same token from this view model's single
                            // cancellation source.
                            Task<DatalogUpload> task = datalogInterface.Datalog.Upload(master, mCancellationTokenSource.Token, mProgressReporter);

                            // Datalogs are uploaded one at a time in enumeration order. A faulted
                            // or cancelled upload rethrows here inside an AggregateException,
                            // which the catch below handles.
                            Task.WaitAll(task);

                            // A null result is turned into an exception so it ends in the same
                            // error path as a thrown failure.
                            if (task.Result == null)
                                throw new Exception("Unknown error");

                            datalogUploads.Add(task.Result);
                        }
                    }

                    // The list is empty when this view model had already been started.
                    return datalogUploads;
                }
                catch(Exception ex)
                {
                    StringBuilder msg = new StringBuilder();
                    // Walks the InnerException chain and writes one line per message, so the text
                    // of the wrapped upload failure is kept.
                    for (Exception capturedException = ex; capturedException != null; capturedException = capturedException.InnerException)
                    {
                        msg.AppendLine(capturedException.Message ?? "");
                    }
                    
                    ErrorText = msg.ToString();

                    // Any failure returns null, not the uploads that finished before it.
                    return null;
                }
            });
        }



        #region INotifyPropertyChanged Implementation
        /// <summary>
        /// Event that is fired when properties in this class change
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Updates the view that a property changed
        /// </summary>
        /// <param name="propertyName">Name of the property which changed</param>
        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region [ Progress Reporter ]

        /// <summary>
        /// Provides a progress report for the current datalog upload operation
        /// </summary>
        private class DatalogUploadProgressReporter : IProgress<DatalogUploadProgress>
        {
            /// <summary>
            /// Context on which the report will be set
            /// </summary>
            public SynchronizationContext Context { get; private set; }

            /// <summary>
            /// Report action to use
            /// </summary>
            public Action<DatalogUploadProgress> ReportAction { get; private set; }


            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="context">Context (dispatcher) to use for reporting progress</param>
            public DatalogUploadProgressReporter(Action<DatalogUploadProgress> reportAction, SynchronizationContext context)
            {
                this.Context = context;
                this.ReportAction = reportAction;
            }

            /// <summary>
            /// Constructor
            /// </summary>
            public DatalogUploadProgressReporter(Action<DatalogUploadProgress> reportAction)
                : this(reportAction, SynchronizationContext.Current)
            {
            }



            #region IProgress<DatalogUploadProgress> Members

            /// <summary>
            /// Reports a requested progress change to the context
            /// </summary>
            /// <param name="state">State object, which is a <see cref="DatalogUploadProgress"/> in this case.</param>
            private void OnReport(object state)
            {
                // The cast holds because Report only ever posts DatalogUploadProgress values.
                this.ReportAction.Invoke((DatalogUploadProgress)state);
            }

            /// <summary>
            /// Reports a requested progress change to the context (e.g. GUI)
            /// </summary>
            /// <param name="value">Progress value to send, represented by <see cref="DatalogUploadProgress"/></param>
            public void Report(DatalogUploadProgress value)
            {
                // Post queues the report and returns at once, so the upload does not wait for the
                // handler to run.
                this.Context.Post(OnReport, value);
            }

            #endregion
        }

        #endregion
    }
}
