// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): a non-volatile group of settings, saved together on the device.
namespace Obtanix.Sid.Descriptors
{
    public class GroupDescriptor
    {
        public GroupDescriptor(string name, uint id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }

        /// <summary>The id the group's settings carry as their NonVolatileGroupId.</summary>
        public uint Id { get; }
    }
}
