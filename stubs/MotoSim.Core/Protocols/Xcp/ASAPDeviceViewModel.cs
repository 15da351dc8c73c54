// Stand-in for the device entries of MotoSim's A2L database view model: one per A2L MODULE.
using System.Collections.Generic;

namespace MotoSim.Protocols.Xcp
{
    public sealed class ASAPDeviceViewModel
    {
        private readonly List<ASAPDeviceInstanceViewModel> mInstances = new List<ASAPDeviceInstanceViewModel>();

        public ASAPDevice Device { get; }

        public string Name => Device.Name;

        public IEnumerable<ASAPDeviceInstanceViewModel> Instances => mInstances;

        public ASAPDeviceViewModel(ASAPDevice device)
        {
            Device = device;
        }

        internal void AddInstance(string name, XCPInstanceType instanceType)
        {
            mInstances.Add(new ASAPDeviceInstanceViewModel(name, instanceType, this));
        }
    }
}
