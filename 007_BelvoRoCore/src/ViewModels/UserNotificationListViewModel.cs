namespace BelvoRo.Core.ViewModels
{
    using MotoSim.Common.Commands;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    /// View model for holding user notifications, designed to be inserted
    /// to the application master view model, and monitored by the view so that
    /// the notification list view timeout is handled "above" the level of the individual
    /// notification (see <see cref="UserNotificationViewModel.AutoDismissTimestamp"/>).
    /// </summary>
    public sealed class UserNotificationListViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Observable collection of user notifications
        /// </summary>
        private ObservableCollection<UserNotificationViewModel> mUserNotifications;

        /// <summary>
        /// Command to dismiss all user notifications
        /// </summary>
        private ICommand mDismissAllCommand;


        /// <summary>
        /// Command to dismiss all user notifications
        /// </summary>
        public ICommand DismissAllCommand
        {
            get { return mDismissAllCommand; }
        }

        /// <summary>
        /// Flag indicating whether the collection has any user notifications
        /// </summary>
        public bool HasNotifications
        {
            get { return mUserNotifications.Count > 0; }
        }

        /// <summary>
        /// Gets the enumeration of <see cref="UserNotificationViewModel"/>
        /// </summary>
        public IEnumerable<UserNotificationViewModel> Notifications
        {
            // Returns the live collection typed only as IEnumerable. A view can still observe its
            // change notifications, while callers must add and remove through AddNotification and
            // RemoveNotification.
            get { return mUserNotifications; }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public UserNotificationListViewModel()
        {
            mUserNotifications = new ObservableCollection<UserNotificationViewModel>();
            // The collection instance never changes after construction. This handler is therefore
            // the only thing that tells bindings the contents and HasNotifications have moved.
            mUserNotifications.CollectionChanged += OnUserNotificationsCollectionChanged;

            mDismissAllCommand = new RelayCommand(ExecuteDismissAll, CanExecuteDismissAll);
        }


        /// <summary>
        /// Event executed when the user notifications collection changes
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event arguments</param>
        private void OnUserNotificationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raised for Notifications as well, because the reference it returns stays the same
            // and bindings would otherwise not re-read it.
            UpdateProperty(nameof(Notifications));
            UpdateProperty(nameof(HasNotifications));

            // Notify commands that they could possibly be invoked
            CommandManager.InvalidateRequerySuggested();
        }


        /// <summary>
        /// Execution check for <see cref="DismissAllCommand"/>
        /// </summary>
        /// <param name="parameter">Not used</param>
        /// <returns>Boolean where true indicates that the command can execute</returns>
        private bool CanExecuteDismissAll(object parameter)
        {
            // Matches HasNotifications. The requery after each collection change keeps the dismiss
            // button's enabled state current.
            return mUserNotifications.Count > 0;
        }


        /// <summary>
        /// Executes <see cref="DismissAllCommand"/>
        /// </summary>
        /// <param name="parameter">Not used</param>
        private void ExecuteDismissAll(object parameter)
        {
            // Clear this collection
            mUserNotifications.Clear();
        }


        /// <summary>
        /// Adds a notification to the list of user notifications
        /// </summary>
        public void AddNotification(UserNotificationViewModel notification)
        {
            // Null and already-present notifications are ignored, so each instance appears in the
            // list at most once.
            if (notification != null && !mUserNotifications.Contains(notification))
                mUserNotifications.Add(notification);
        }


        /// <summary>
        /// Removes a notification from the list of user notifications
        /// </summary>
        public void RemoveNotification(UserNotificationViewModel notification)
        {
            // Removing a null or absent notification does nothing and raises no change.
            if (notification != null && mUserNotifications.Contains(notification))
                mUserNotifications.Remove(notification);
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
