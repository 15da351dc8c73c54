// Stands in for the Obtanix SDK (Obtanix.DataAccess): the name of a device on a network.
using System;

namespace Obtanix.DataAccess
{
    [Serializable]
    public class DeviceName
    {
        readonly string _name;

        public DeviceName(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }

        public override bool Equals(object obj)
        {
            return obj is DeviceName other && other._name == _name;
        }

        public override int GetHashCode()
        {
            return _name == null ? 0 : _name.GetHashCode();
        }
    }
}
