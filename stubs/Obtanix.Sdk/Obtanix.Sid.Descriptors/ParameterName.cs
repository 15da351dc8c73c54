// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the hierarchical name of a parameter.
namespace Obtanix.Sid.Descriptors
{
    public class ParameterName
    {
        public ParameterName(string escapedName)
        {
            EscapedName = escapedName;
        }

        public string EscapedName { get; }

        public override string ToString()
        {
            return EscapedName;
        }

        public override bool Equals(object obj)
        {
            return obj is ParameterName other && other.EscapedName == EscapedName;
        }

        public override int GetHashCode()
        {
            return EscapedName == null ? 0 : EscapedName.GetHashCode();
        }
    }
}
