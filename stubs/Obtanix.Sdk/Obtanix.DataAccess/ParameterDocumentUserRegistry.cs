// Stands in for the Obtanix SDK (Obtanix.DataAccess): hands the current parameter document to every registered user, each with the polling group its provider gives.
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
            _document = document;
            foreach (var pair in new List<KeyValuePair<IParameterDocumentUser, PollingGroupProviderDelegate>>(_users))
                pair.Key.ParametersAvailable(document, pair.Value());
        }
    }
}
