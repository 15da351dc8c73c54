/*
 * Holds one user notification whose type, header and text are set only by the constructor and then
 * just read, with a flag telling whether any text is present.
 */
using System;
using BelvoRo.Core.Enumerations;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// One notification for the user: its type, a header and an optional text.
    /// </summary>
    public sealed class UserNotificationModel
    {
        #region Properties

        public UserNotificationType NotificationType { get; private set; }

        public String NotificationHeader { get; private set; }

        public String NotificationText { get; private set; }

        /// <summary>
        /// False for both a null and an empty text, so a notification built with "" counts as
        /// having no text.
        /// </summary>
        public Boolean HasNotificationText
        {
            get { return !String.IsNullOrEmpty(NotificationText); }
        }

        #endregion  // End properties

        #region Constructor

        public UserNotificationModel(UserNotificationType type, String header, String text)
        {
            NotificationType = type;
            NotificationHeader = header;
            NotificationText = text;
        }

        #endregion  // End constructor
    }
}
