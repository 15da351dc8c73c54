// Stands in for the Obtanix SDK (Obtanix.DataAccess): hands the current parameter document to every registered user, each with the polling group its provider gives,
// and tells them when it goes away (also when its session ends) or the session's security level changed.
using System.Collections.Generic;

namespace Obtanix.DataAccess
{
    public class ParameterDocumentUserRegistry
    {
        public delegate IParameterPollingGroup PollingGroupProviderDelegate();

        readonly Dictionary<IParameterDocumentUser, PollingGroupProviderDelegate> _users = new Dictionary<IParameterDocumentUser, PollingGroupProviderDelegate>();
        IParameterDocument _document;

        /// <summary>
        /// A user registered while a document is available is told about it at once.
        /// </summary>
        public void RegisterIndependentParameterDocumentUser(IParameterDocumentUser user, PollingGroupProviderDelegate pollingGroupProvider)
        {
            _users[user] = pollingGroupProvider;
            if (_document != null)
                user.ParametersAvailable(_document, pollingGroupProvider());
        }

        public void UnregisterIndependentParameterDocumentUser(IParameterDocumentUser user)
        {
            _users.Remove(user);
        }

        /// <summary>
        /// Called by the host when a device's parameters can be used (a session has connected).
        /// </summary>
        public void ParameterDocumentAvailable(IParameterDocument document)
        {
            if (_document != null)
                _document.Session.Disposed -= SessionDisposed;
            _document = document;
            _document.Session.Disposed += SessionDisposed;
            foreach (var pair in new List<KeyValuePair<IParameterDocumentUser, PollingGroupProviderDelegate>>(_users))
                pair.Key.ParametersAvailable(document, pair.Value());
        }

        /// <summary>
        /// Called by the host when the device's parameters go away, and when the document's session ends.
        /// </summary>
        public void ParameterDocumentUnavailable()
        {
            if (_document == null)
                return;
            _document.Session.Disposed -= SessionDisposed;
            _document = null;
            foreach (var pair in new List<KeyValuePair<IParameterDocumentUser, PollingGroupProviderDelegate>>(_users))
                pair.Key.ParametersUnavailable(pair.Value());
        }

        /// <summary>
        /// Called by the host when the session's security level changed (a log-in or log-out), so users see again what
        /// they may read and write.
        /// </summary>
        public void SecurityLevelChanged()
        {
            if (_document == null)
                return;
            foreach (var pair in new List<KeyValuePair<IParameterDocumentUser, PollingGroupProviderDelegate>>(_users))
                pair.Key.SecurityLevelChanged(pair.Value());
        }

        void SessionDisposed(ISession session)
        {
            ParameterDocumentUnavailable();
        }
    }
}
