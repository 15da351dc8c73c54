namespace BelvoRo.Core.ViewModels
{
    using MotoSim.Common.Commands;
    using MotoSim.Protocols.Xcp;
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Input;

    /// <summary>
    /// View model for user notification via <see cref="XCPDatabaseLoadingPanel"/>
    /// </summary>
    public sealed class XCPDatabaseLoadingViewModel : INotifyPropertyChanged
    {
        #region [ Backing Members ]

        /// <summary>
        /// The name of the database being loaded
        /// </summary>
        private string mDatabaseName;

        /// <summary>
        /// Cancellation token source
        /// </summary>
        private CancellationTokenSource mCancellationTokenSource;

        /// <summary>
        /// Percentage of completion, out of 100
        /// </summary>
        private double mPercentComplete;

        /// <summary>
        /// Flag indicating whether to use indeterminant or determinant progress indicator. Indeterminant is
        /// shown with a busy animations, whereas determinant is shown with a percentage.
        /// </summary>
        private bool mIsIndeterminate;

        /// <summary>
        /// Status text describing the parser status
        /// </summary>
        private string mStatusText;

        /// <summary>
        /// Progress reporter for update updates
        /// </summary>
        private IProgress<A2LParserStatusReport> mProgressReporter;

        #endregion


        #region [ Commands ]

        /// <summary>
        /// Command to cancel an operation
        /// </summary>
        private ICommand mCancelCommand;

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
        /// Cancellation token aggregated from cancellation token source
        /// </summary>
        public CancellationToken CancellationToken
        {
            // Every token handed out comes from the one source, so a single Cancel reaches every
            // operation that holds one.
            get { return mCancellationTokenSource.Token; }
        }

        /// <summary>
        /// Progress reporter for update updates
        /// </summary>
        public IProgress<A2LParserStatusReport> ProgressReporter
        {
            // Pass this to the parser so its reports reach OnProgressReported on the context
            // captured at construction.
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
        /// Flag indicating whether to use indeterminant or determinant progress indicator. Indeterminant is
        /// shown with a busy animations, whereas determinant is shown with a percentage.
        /// </summary>
        public bool IsIndeterminate
        {
            get { return mIsIndeterminate; }
            private set
            {
                mIsIndeterminate = value;
                UpdateProperty(nameof(IsIndeterminate));
            }
        }

        /// <summary>
        /// The overall status of the loading process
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
        /// Gets the name of the database being loaded
        /// </summary>
        public string DatabaseName
        {
            get { return mDatabaseName; }
            private set
            {
                mDatabaseName = value;
                UpdateProperty(nameof(DatabaseName));
            }
        }

        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        public XCPDatabaseLoadingViewModel(string databaseName)
        {
            mCancellationTokenSource = new CancellationTokenSource();

            // The current context is passed explicitly, so reports from the parser are handled on
            // the thread that constructed this view model.
            mProgressReporter = new A2LParserProgressReporter(
                OnProgressReported, SynchronizationContext.Current);

            mCancelCommand = new RelayCommand(ExecuteCancel, CanExecuteCancel);

            // The percentage starts at 0 and the bar starts indeterminate until the first report
            // says otherwise. These fields are set directly, so no notification is raised for
            // them.
            mPercentComplete = 0;
            mIsIndeterminate = true;

            // Set through the properties, although no handler can be attached yet during
            // construction.
            StatusText = string.Empty;
            DatabaseName = databaseName;
        }


        /// <summary>
        /// Called when a progress report is generated
        /// </summary>
        /// <param name="report">A2L Parser's progress report</param>
        private void OnProgressReported(A2LParserStatusReport report)
        {
            // All three values are copied exactly as reported, with no rounding or range check.
            // The report alone decides whether the percentage or the busy animation is shown.
            PercentComplete = report.Progress;
            StatusText = report.Status;
            IsIndeterminate = report.IsIndeterminate;
        }


        /// <summary>
        /// Execution predicate for <see cref="CancelCommand"/> which determines
        /// whether it can be executed in the current operational context
        /// </summary>
        /// <param name="arg">Not used</param>
        /// <returns>Boolean indicating whether the command can be executed</returns>
        private bool CanExecuteCancel(object arg)
        {
            // Disables the cancel button once cancellation has been requested.
            return !mCancellationTokenSource.IsCancellationRequested;
        }


        /// <summary>
        /// Executes <see cref="CancelCommand"/>
        /// </summary>
        /// <param name="obj">Not used</param>
        private void ExecuteCancel(object obj)
        {
            this.Cancel();
        }


        /// <summary>
        /// Cancels any current ongoing operations
        /// </summary>
        public void Cancel()
        {
            // The guard means repeated calls request cancellation only once.
            if (!mCancellationTokenSource.IsCancellationRequested)
            {
                mCancellationTokenSource.Cancel();
            }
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
        /// Provides a progress report for the current A2L parser operation
        /// </summary>
        private class A2LParserProgressReporter : IProgress<A2LParserStatusReport>
        {
            /// <summary>
            /// Context on which the report will be set
            /// </summary>
            public SynchronizationContext Context { get; private set; }

            /// <summary>
            /// Report action to use
            /// </summary>
            public Action<A2LParserStatusReport> ReportAction { get; private set; }


            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="context">Context (dispatcher) to use for reporting progress</param>
            public A2LParserProgressReporter(Action<A2LParserStatusReport> reportAction, SynchronizationContext context)
            {
                this.Context = context;
                this.ReportAction = reportAction;
            }

            /// <summary>
            /// Constructor
            /// </summary>
            public A2LParserProgressReporter(Action<A2LParserStatusReport> reportAction)
                : this(reportAction, SynchronizationContext.Current)
            {
            }



            #region IProgress<A2LParserStatusReport> Members

            /// <summary>
            /// Reports a requested progress change to the context
            /// </summary>
            /// <param name="state">State object, which is a <see cref="A2LParserStatusReport"/> in this case.</param>
            private void OnReport(object state)
            {
                // The cast holds because Report only ever posts A2LParserStatusReport values.
                this.ReportAction.Invoke((A2LParserStatusReport)state);
            }

            /// <summary>
            /// Reports a requested progress change to the context (e.g. GUI)
            /// </summary>
            /// <param name="value">Progress value to send, represented by <see cref="A2LParserStatusReport"/></param>
            public void Report(A2LParserStatusReport value)
            {
                // Post is asynchronous, so the parser keeps running while the report waits for the
                // captured context.
                this.Context.Post(OnReport, value);
            }

            #endregion
        }

        #endregion
    }
}
