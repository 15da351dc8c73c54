/*
 * Wraps a UserNotificationModel for display. Its properties read the model's type, header and text
 * on every get and raise no change notification. Dismissal goes through DismissCommand, which
 * passes the command parameter to a callback supplied by the owner.
 */
using System;
using System.Windows.Input;

using MotoSim.Common.Commands;

using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class UserNotificationViewModel
    {
        #region Attributes

        private UserNotificationModel mUserNotification;
        private Action<UserNotificationViewModel> mDismissAction;

        private ICommand mDismissCommand;

        #endregion  // End attributes

        #region Properties

        public ICommand DismissCommand
        {
            get { return mDismissCommand; }
        }

        public UserNotificationType NotificationType
        {
            get { return mUserNotification.NotificationType; }
        }

        public String Header
        {
            get { return mUserNotification.NotificationHeader; }
        }

        public String Text
        {
            get { return mUserNotification.NotificationText; }
        }

        public Boolean HasText
        {
            get { return mUserNotification.HasNotificationText; }
        }

        #endregion  // End properties

        #region Constructor

        /// <summary>
        /// The model is not null-checked, so a null model makes every property getter throw.
        /// Leaving dismissAction null keeps DismissCommand disabled.
        /// </summary>
        public UserNotificationViewModel(UserNotificationModel userNotification, Action<UserNotificationViewModel> dismissAction = null)
        {
            mUserNotification = userNotification;
            mDismissAction = dismissAction;

            mDismissCommand = new RelayCommand(ExecuteDismiss, CanExecuteDismiss);
        }

        #endregion  // End constructor

        #region Command methods

        private Boolean CanExecuteDismiss(Object parameter)
        {
            // The view must bind a UserNotificationViewModel, normally this one, as the command
            // parameter. Otherwise the command stays disabled.
            return mDismissAction != null && parameter is UserNotificationViewModel;
        }

        private void ExecuteDismiss(Object parameter)
        {
            // The callback receives the parameter rather than this, so it acts on whichever view
            // model the binding supplied.
            mDismissAction(parameter as UserNotificationViewModel);
        }

        #endregion  // End command methods
    }
}
