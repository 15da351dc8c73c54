// Stands in for the Obtanix SDK (Obtanix.DataAccess): runs a device function described by a FunctionDescriptor.
using System;
using System.ComponentModel;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class FunctionWrite : FunctionWriteBase
    {
        public FunctionWrite(FunctionDescriptor function, TextValue[] arguments, Action finished, SaveFailedDelegate failed,
            IParameterDocument document, ISynchronizeInvoke synchronizingObject, object writeLock)
            : base(function, arguments, finished, failed, document, synchronizingObject, writeLock)
        {
        }
    }
}
