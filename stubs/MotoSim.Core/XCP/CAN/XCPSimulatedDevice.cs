// Stand-in for the engine control module that MotoSim's XCP-on-CAN master talks to: a simulated device whose
// memory starts at zero and which a test or a run sets (by address, or by variable of the A2L database).
using System;
using System.Collections.Generic;
using MotoSim.Core.CAN;
using MotoSim.Core.XCP.Interfaces;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;

namespace MotoSim.Core.XCP.CAN
{
    public sealed class XCPSimulatedDevice
    {
        private readonly Dictionary<uint, byte> mMemory = new Dictionary<uint, byte>();
        private readonly Random mRandom = new Random();

        /// <summary>False: the device no longer answers (e.g. its power or wiring is lost).</summary>
        public bool IsResponding { get; set; } = true;

        /// <summary>
        /// The identifiers the device listens and answers on; null: those its A2L database gives it.
        /// </summary>
        public CANIdentifier CommandIdentifier { get; set; }

        public CANIdentifier ResponseIdentifier { get; set; }

        public byte[] Read(uint address, int length)
        {
            byte[] bytes = new byte[length];
            lock (mMemory)
            {
                for (int i = 0; i < length; i++)
                {
                    mMemory.TryGetValue(address + (uint)i, out bytes[i]);
                }
            }
            return bytes;
        }

        public void Write(uint address, byte[] bytes)
        {
            lock (mMemory)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    mMemory[address + (uint)i] = bytes[i];
                }
            }
        }

        /// <summary>
        /// Writes values, from the first element on, at the variable's address in its data type.
        /// </summary>
        public void Write(IXCPVariable variable, params double[] values)
        {
            var xcpVariable = (XCPVariable)variable;
            Write(xcpVariable.Address, xcpVariable.Encode(values));
        }

        /// <summary>
        /// Whether the device answers a master with these CAN settings.
        /// </summary>
        internal bool Answers(CANConfigurations configurations)
        {
            if (!IsResponding)
            {
                return false;
            }
            if (configurations.UseDefaultIdentifiers)
            {
                return CommandIdentifier == null && ResponseIdentifier == null;
            }
            return configurations.CommandIdentifier.Matches(CommandIdentifier) && configurations.ResponseIdentifier.Matches(ResponseIdentifier);
        }

        /// <summary>
        /// A fresh seed for unlocking a resource.
        /// </summary>
        internal byte[] GetSeed()
        {
            byte[] seed = new byte[4];
            lock (mRandom)
            {
                mRandom.NextBytes(seed);
            }
            return seed;
        }
    }
}
