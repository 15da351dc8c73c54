// Stands in for the Obtanix SDK (Obtanix.DataAccess): runs a device function described by a LegacyFunction2Descriptor.
using System;
using System.ComponentModel;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class LegacyFunction2Write : FunctionWriteBase
    {
        public LegacyFunction2Write(LegacyFunction2Descriptor function, TextValue argument, Action finished, SaveFailedDelegate failed,
            IParameterDocument document, ISynchronizeInvoke synchronizingObject, object writeLock)
            : base(function, new[] { argument }, finished, failed, document, synchronizingObject, writeLock)
        {
        }
    }
}
