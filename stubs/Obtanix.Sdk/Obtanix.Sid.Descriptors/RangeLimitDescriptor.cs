// Stands in for the Obtanix SDK: Obtanix.Sid.Descriptors.RangeLimitDescriptor, a minimum or maximum of a parameter.
namespace Obtanix.Sid.Descriptors
{
    public class RangeLimitDescriptor
    {
        public RangeLimitDescriptor(TextValue value)
        {
            Value = value;
        }

        public TextValue Value { get; }
    }
}
