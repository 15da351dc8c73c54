// Stand-in for MotoSim.Protocols.Xcp.ASAPDeviceInstanceViewModel (a way of reaching an A2L MODULE in MotoSim's database).
namespace MotoSim.Protocols.Xcp
{
    public sealed class ASAPDeviceInstanceViewModel
    {
        public string Name { get; }

        public XCPInstanceType InstanceType { get; }

        public ASAPDeviceViewModel Parent { get; }

        public ASAPDeviceInstanceViewModel(string name, XCPInstanceType instanceType, ASAPDeviceViewModel parent)
        {
            Name = name;
            InstanceType = instanceType;
            Parent = parent;
        }
    }
}
