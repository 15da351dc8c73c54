// Stands in for the Obtanix SDK (Obtanix.Servlink.Serial): starts the shared serial host program, which owns the
// serial ports, and connects to it. No such host program runs on this machine, so there is no client (null), and no
// serial network is offered.
using System.ComponentModel;
using Obtanix.DataAccess;

namespace Obtanix.Servlink.Serial
{
    public static class SharedSerialHostActivation
    {
        public static SharedSerialClient ActivateHostSync(ISynchronizeInvoke synchronizingObject)
        {
            return null;
        }
    }
}
