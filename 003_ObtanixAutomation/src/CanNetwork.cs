// Written for this build: Automation's own CanNetwork, missing from the first commit: a CAN network on an adapter at
// a baud rate (Tasks.CreateCanNetwork).
using System;
using Obtanix.DataAccess;
using Obtanix.Can;

namespace Obtanix.Automation
{
    public class CanNetwork : Network
    {
        private readonly string _adapterName;
        private readonly BaudRateMode _baudRate;

        internal CanNetwork(string adapterName, CanBaudRate baudRate, IServiceProvider serviceProvider) : base(serviceProvider)
        {
            if (!Enum.IsDefined(typeof(CanBaudRate), baudRate))
            {
                throw new ArgumentException("Baud rate is invalid.");
            }

            _adapterName = adapterName;
            // Mapped by member name, as SerialNetwork maps its baud rate.
            _baudRate = (BaudRateMode)Enum.Parse(typeof(BaudRateMode), baudRate.ToString());
        }

        /// <summary>The adapter the network is on (ex: PCAN-USB).</summary>
        public string AdapterName
        {
            get { return _adapterName; }
        }

        public BaudRateMode BaudRate
        {
            get { return _baudRate; }
        }

        /// <summary>No session is made on a CAN network through this class, so there is nothing to configure.</summary>
        protected override void ConfigureNetwork(INetwork network)
        {
        }
    }
}
