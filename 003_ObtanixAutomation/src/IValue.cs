// Written for this build: Automation's own IValue, missing from the first commit: a value read from a device
// (Value, LookupTableValue).
namespace Obtanix.Automation
{
    public interface IValue
    {
    }
}
