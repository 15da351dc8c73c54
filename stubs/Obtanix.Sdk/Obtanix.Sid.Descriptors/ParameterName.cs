// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the hierarchical name of a parameter.
namespace Obtanix.Sid.Descriptors
{
    [System.Serializable]
    public class ParameterName
    {
        public ParameterName(string escapedName)
        {
            EscapedName = escapedName;
        }

        public string EscapedName { get; }

        /// <summary>
        /// The name as shown to a user: the escape character '\' removed.
        /// </summary>
        public string DisplayName
        {
            get { return EscapedName.Replace("\\", string.Empty); }
        }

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
