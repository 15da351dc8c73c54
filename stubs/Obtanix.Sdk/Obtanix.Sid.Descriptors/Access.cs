// Stands in for the Obtanix SDK: Obtanix.Sid.Descriptors.Access, whether a parameter may be written.
namespace Obtanix.Sid.Descriptors
{
    public enum Access
    {
        ReadOnly,
        ReadWrite
    }
}
