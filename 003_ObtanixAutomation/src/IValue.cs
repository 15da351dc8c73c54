// Written for this build: Automation's own IValue, missing from the first commit: a value read from a device
// (Value, LookupTableValue), with when it was read and the error, if any.
using System;

namespace Obtanix.Automation
{
    public interface IValue
    {
        DateTime TimeStamp { get; }

        string ErrorMessage { get; }
    }
}
