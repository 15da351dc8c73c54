using System;
using Obtanix.DataAccess;

namespace Obtanix.Automation
{
    public class CanNetwork : Network
    {
        internal CanNetwork(string adapterName, CanBaudRate baudRate, IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>No session is made on a CAN network through this class, so there is nothing to configure.</summary>
        protected override void ConfigureNetwork(INetwork network)
        {
        }
    }
}
