// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): a true/false value kept as one bit of a device word.
namespace Obtanix.Sid.Descriptors
{
    public class BitFieldBooleanDescriptor : BooleanDescriptor
    {
    }
}
