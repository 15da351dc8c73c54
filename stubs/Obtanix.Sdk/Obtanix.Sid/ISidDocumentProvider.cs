// Stands in for the Obtanix SDK (Obtanix.Sid): where a session finds the SID of a device's application.
using System.Collections.Generic;

namespace Obtanix.Sid
{
    public interface ISidDocumentProvider
    {
        /// <summary>For each specification, in order, the first SID found for it; specifications with none are left out.</summary>
        List<ISidDocument> GetFirstCompatibleSidDocuments(string[] specifications);
    }
}
