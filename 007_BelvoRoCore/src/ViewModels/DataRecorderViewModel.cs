using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using MotoSim.Common.Commands;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// A ViewModel for DataRecorderModel.
    /// </summary>
    /// <typeparam name="T">The type to record.</typeparam>
    public abstract class DataRecorderViewModel<T>
        : IDataRecorder, INotifyPropertyChanged
        where T : DataRecord
    {
        #region Members

        // Reference to the DataRecoderModel this DataRecorderViewModel represents.
        private DataRecorderModel<T> mRecorder;

        // Context for the UI thread on veiw model construction for event handling.
        private SynchronizationContext mUIContext;

        private ICommand mResetCommand;
        
        #endregion
        #region Properties

        public abstract string DataInterfaceRecorderType { get; }

        /// <summary>
        /// Gets the Reset command of the data recorder.
        /// </summary>
        public ICommand ResetCommand
        {
            get { return mResetCommand; }
        }

        /// <summary>
        /// Gets or sets whether or not the data recorder is enabled.
        /// </summary>
        public bool IsRecordingEnabled
        {
            // Any state other than Stopped, the paused one included, counts as enabled.
            get { return (State != DataRecorderState.Stopped); }
            set
            {
                // Setting true while paused leaves the recorder paused. Setting false always stops
                // it, from any state.
                if (value)
                {
                    // Only start the recorder when it is stopped; the paused state is not
                    // user accessible or set.
                    if (State == DataRecorderState.Stopped)
                    {
                        State = DataRecorderState.Running;
                    }
                }
                else
                {
                    State = DataRecorderState.Stopped;
                }
            }
        }
        /// <summary>
        /// Gets or sets the DataRecorderState, the current running state of the data recorder
        /// </summary>
        public DataRecorderState State
        {
            get { return mRecorder.State; }
            // The setter is private, so outside code changes the state only through
            // IsRecordingEnabled. IsRecordingEnabled is derived from State, so both are announced.
            private set
            {
                mRecorder.State = value;
                UpdateProperty("State");
                UpdateProperty("IsRecordingEnabled");
            }
        }
        /// <summary>
        /// The maximum number of records the data recorder maintains.  Setting the
        /// capacity to 0 or less will allow the recorder to have infinite capacity.
        /// </summary>
        public int Capacity
        {
            get { return mRecorder.Capacity; }
            set
            {
                // HasInfiniteCapacity is announced only when the model itself reports a Capacity
                // change.
                mRecorder.Capacity = value;
                UpdateProperty("Capacity");
            }
        }
        /// <summary>
        /// The number of records the data recorder is currently maintaining.
        /// </summary>
        public int Count
        {
            get { return mRecorder.Count; }
        }
        /// <summary>
        /// The percentage of the data recorder that is currently full.
        /// </summary>
        public double PercentFull
        {
            // A null from the model reads as 0 percent.
            get { return mRecorder.PercentFull ?? 0; }
        }
        /// <summary>
        /// Gets a value indicating whether the data recorder has an infinite capacity.
        /// </summary>
        public bool HasInfiniteCapacity
        {
            // A capacity of 0 or -1, for example, means no limit.
            get { return mRecorder.Capacity <= 0; }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// The recorder must not be null. Its PropertyChanged is subscribed here, and every member
        /// reads through it.
        /// </summary>
        public DataRecorderViewModel(DataRecorderModel<T> recorder)
        {
            // Store a reference to the recorder model.
            mRecorder = recorder;

            // Subscribe to model changed events.
            mRecorder.PropertyChanged += OnRecorderPropertyChanged;

            // Construct the ResetCommand
            mResetCommand = new RelayCommand(ExecuteReset, CanExecuteReset);

            // Store the synchronization context.
            mUIContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Serves as an event handler to pass along property change events to the ViewModel.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args to pass on.</param>
        protected void OnRecorderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Pass along any changes to this ViewModel so for any consumers
            // that are subscribed to this model.
            UpdateProperty(e.PropertyName);

            // Update any other 'state' changes to this ViewModel.
            if (e.PropertyName == "Capacity")
            {
                // Derived properties are announced after the forwarded name. Forwarding by name
                // works only while this view model's property names match the model's, as they do
                // for State, Capacity and Count.
                UpdateProperty("HasInfiniteCapacity");
            }
            else if (e.PropertyName == "State")
            {
                UpdateProperty("IsRecordingEnabled");
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Returns whether or not the command to clear the data recorder is currently executable.
        /// </summary>
        /// <param name="parameter">This action has no parameters.</param>
        protected bool CanExecuteReset(object parameter)
        {
            // Reset is offered only when there is something to clear.
            return (mRecorder.Count > 0);
        }

        /// <summary>
        /// An alias for Reset() that return void.
        /// </summary>
        /// <param name="parameter">This action has no parameters.</param>
        protected void ExecuteReset(object parameter)
        {
            // Reset can also be called from code, so it asks WPF to re-query commands itself. That
            // lets ResetCommand turn disabled once Count is 0.
            Reset();
        }

        /// <summary>
        /// Adds a new record to the data recorder.
        /// </summary>
        /// <param name="record">The online data to append.</param>
        public void Append(T record)
        {
            mRecorder.Append(record);
        }
        /// <summary>
        /// Clears all the data previously recorded.
        /// </summary>
        public void Reset()
        {
            // Clear the recorder.
            mRecorder.Clear();

            // Specifically invalidate the query suggest as a best practice because it has side effects on subscribers.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Exports the data recorded to a MAT file with the specified name and connection.
        /// </summary>
        /// <param name="filename">Path to the exported file.</param>
        /// <param name="connection">Database connection for data to translate names to.</param>
        public void ExportToMatFile(string filename, ILECMConnection connection)
        {
            mRecorder.ExportToMatFile(filename, connection);
        }
        /// <summary>
        /// Exports the data recorded to a delimited file with the specified filename, connection, and list separator.
        /// </summary>
        /// <param name="filename">Path to the exported file.</param>
        /// <param name="connection">Database connection for data to translate names to.</param>
        /// <param name="delimiter">This specifies the delimiter used to delimit columns in a delimited file.</param>
        public void ExportToDelimitedFile(string filename, ILECMConnection connection, string delimiter = ",")
        {
            mRecorder.ExportToDelimitedFile(filename, connection, delimiter);
        }

        #endregion
        #region INotifyPropertyChanged Implementation
        
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Simplify the triggering of a PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the Property that has changed.</param>
        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
