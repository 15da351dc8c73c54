// Stands in for the Obtanix SDK (Obtanix.Utility): typed reads from a SerializationInfo.
using System;
using System.Runtime.Serialization;

namespace Obtanix.Utility
{
    public static class SerializationInfoExtensions
    {
        public static T Get<T>(this SerializationInfo info, string name)
        {
            return (T)info.GetValue(name, typeof(T));
        }

        /// <summary>
        /// True when the info holds the name with a value of the given type (or a null value).
        /// </summary>
        public static bool CanGetValue(this SerializationInfo info, string name, Type type)
        {
            foreach (SerializationEntry entry in info)
            {
                if (entry.Name == name)
                    return entry.Value == null || type.IsInstanceOfType(entry.Value);
            }
            return false;
        }
    }
}
