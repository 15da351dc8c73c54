/*
 * Contract for a device connection that exposes its XCP master, its device instance, identifying
 * names and a flag for a conflicted application identifier. TryGetVariable looks a variable up by
 * name and returns it through an out parameter.
 */
using MotoSim.Core.XCP.Interfaces;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;
using System.ComponentModel;

namespace BelvoRo.Core.Interfaces
{
    public interface ILECMConnection : INotifyPropertyChanged
    {
        IXCPMaster XCPMaster { get; }
        ASAPDeviceInstanceViewModel Device { get; }

        string ApplicationIdentifier { get; }
        string DeviceName { get; }
        string DeviceInstanceName { get; }

        bool IsApplicationIdentifierConflicted { get; }

        bool TryGetVariable(string name, out IXCPVariable variable);
    }
}
