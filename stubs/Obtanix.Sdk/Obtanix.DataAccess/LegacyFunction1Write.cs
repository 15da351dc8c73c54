// Stands in for the Obtanix SDK (Obtanix.DataAccess): runs a device function described by a LegacyFunction1Descriptor.
using System;
using System.ComponentModel;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class LegacyFunction1Write : FunctionWriteBase
    {
        public LegacyFunction1Write(LegacyFunction1Descriptor function, TextValue[] arguments, Action finished, SaveFailedDelegate failed,
            IParameterDocument document, ISynchronizeInvoke synchronizingObject, object writeLock)
            : base(function, arguments, finished, failed, document, synchronizingObject, writeLock)
        {
        }
    }
}
