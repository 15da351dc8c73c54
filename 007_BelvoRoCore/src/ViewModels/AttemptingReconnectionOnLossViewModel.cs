namespace BelvoRo.Core.ViewModels
{
    using MotoSim.Common.Commands;
    using System;
    using System.ComponentModel;
    using System.Windows.Input;
    using System.Windows.Threading;
    /// <summary>
    /// View model for the attempting reconnection on loss notification
    /// </summary>
    public sealed class AttemptingReconnectionOnLossViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Action to invoke when cancel is clicked
        /// </summary>
        private Action mCancelAction;

        /// <summary>
        /// Timer loop to auto-cancel the notification, in event the user doesn't want to retry
        /// without manually clicking it
        /// </summary>
        private DispatcherTimer mAutoCancelTimer;

        /// <summary>
        /// Timestamp which indicates how long to wait before auto-cancelling the notification.
        /// Computed by subtracting the timer interval each time the auto cancel event loop occurs.
        /// </summary>
        private TimeSpan mAutoCancelTimestamp;

        /// <summary>
        /// Command to cancel the notification
        /// </summary>
        private ICommand mCancelCommand;



        /// <summary>
        /// Gets the command to cancel the notification
        /// </summary>
        public ICommand CancelCommand
        {
            get { return mCancelCommand; }
        }

        /// <summary>
        /// Gets or sets the amount of time left before automatically cancelling the notification, so that
        /// it cannot be left open indefinitely.
        /// </summary>
        public TimeSpan AutoCancelTimestamp
        {
            get { return mAutoCancelTimestamp; }
            private set
            {
                mAutoCancelTimestamp = value;
                UpdateProperty(nameof(AutoCancelTimestamp));
            }
        }
   

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cancelAction">Action to be performed on cancel</param>
        public AttemptingReconnectionOnLossViewModel(Action cancelAction)
        {
            mCancelCommand = new RelayCommand(ExecuteCancel, CanExecuteCancel);
            
            mCancelAction = cancelAction;
            // The countdown starts at two minutes and drops by one timer interval on each tick.
            mAutoCancelTimestamp = TimeSpan.FromMinutes(2);

            // The timer ticks every second on the dispatcher of the constructing thread, and
            // IsEnabled starts it at once. Ticks only run while that thread pumps its dispatcher.
            mAutoCancelTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, OnAutoCancelTimerEvent, Dispatcher.CurrentDispatcher)
            {
                IsEnabled = true,
            };
        }



        #region [ Events ]

        /// <summary>
        /// Event which occurs when checking to auto-cancel a (connection indeterminant) hold operation. Used
        /// to check whether enough time has elapsed to stop;, the XCP connection can drop for any unknown reason,
        /// and we have no way to determine when it will be back.
        /// </summary>
        /// <param name="sender">Sender of the auto-cancel event</param>
        /// <param name="e">Event arguments of the auto-cancel timer event</param>
        private void OnAutoCancelTimerEvent(object sender, EventArgs e)
        {
            // The countdown counts ticks rather than reading a clock, so ticks delayed at
            // Background priority stretch the real wait. At the nominal rate, 120 one-second ticks
            // bring two minutes to zero.
            AutoCancelTimestamp = AutoCancelTimestamp.Subtract(mAutoCancelTimer.Interval);

            // The comparison uses <= so the tick that lands exactly on zero still cancels. The
            // timer is then stopped, so this path invokes the cancel action only once.
            if (AutoCancelTimestamp <= TimeSpan.Zero)
            {
                // Cancel the operation, no one is there to answer the query
                this.Cancel();

                // Stop the timer
                mAutoCancelTimer.IsEnabled = false;
            }
        }

        #endregion


        /// <summary>
        /// Execution check for <see cref="CancelCommand"/>
        /// </summary>
        /// <param name="parameter">Not used</param>
        private bool CanExecuteCancel(object parameter)
        {
            // Cancel stays available for the whole life of the prompt.
            return true;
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
        /// Execute the cancel action
        /// </summary>
        public void Cancel()
        {
            // A null cancel action makes Cancel a no-op.
            mCancelAction?.Invoke();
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
    }
}
