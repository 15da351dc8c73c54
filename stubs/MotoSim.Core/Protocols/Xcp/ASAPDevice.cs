// Stand-in for MotoSim.Protocols.Xcp.ASAPDevice (an A2L MODULE in MotoSim's database).
using System.Collections.Generic;
using MotoSim.Protocols.Xcp.Interfaces;

namespace MotoSim.Protocols.Xcp
{
    public sealed class ASAPDevice
    {
        public string Name { get; }

        /// <summary>The EPK of MOD_PAR (application identifier the device should report), or null.</summary>
        internal string Epk { get; set; }

        /// <summary>The ADDR_EPK of MOD_PAR: where the device holds its application identifier.</summary>
        internal uint EpkAddress { get; set; }

        internal IDictionary<string, IXCPVariable> Measurements { get; } = new Dictionary<string, IXCPVariable>();

        public IDictionary<string, IXCPVariable> Characteristics { get; } = new Dictionary<string, IXCPVariable>();

        /// <summary>COMPU_METHODs by name.</summary>
        public IDictionary<string, CompuMethod> ComputeMethods { get; } = new Dictionary<string, CompuMethod>();

        public ASAPDevice(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Finds a MEASUREMENT or CHARACTERISTIC by name.
        /// </summary>
        public bool TryGetXCPVariable(string name, out IXCPVariable variable)
        {
            return Measurements.TryGetValue(name, out variable) || Characteristics.TryGetValue(name, out variable);
        }
    }
}
