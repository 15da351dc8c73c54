// Stands in for the Obtanix SDK (Obtanix.DataAccess): runs a device function described by a LegacyFunction3Descriptor.
using System;
using System.ComponentModel;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class LegacyFunction3Write : FunctionWriteBase
    {
        public LegacyFunction3Write(LegacyFunction3Descriptor function, TextValue argument, Action finished, SaveFailedDelegate failed,
            IParameterDocument document, ISynchronizeInvoke synchronizingObject, object writeLock)
            : base(function, new[] { argument }, finished, failed, document, synchronizingObject, writeLock)
        {
        }
    }
}
