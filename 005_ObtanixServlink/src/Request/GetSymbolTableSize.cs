/*
 * Asks the device how many symbol-table entries it has; the request carries only the service id,
 * and a successful reply holds the count as four big-endian bytes.
 */
using System;
using Obtanix.Utility;

namespace Obtanix.Servlink.Request
{
    /// <summary>
    /// Asks how many entries the device's symbol table has.
    /// </summary>
    public class GetSymbolTableSize : Request
    {
        public GetSymbolTableSize(Action<Request> finished) : base(ServiceId.GetSymbolTableSize, finished)
        {
        }

        /// <summary>
        /// Stays 0 when the result code is not success, because the base request reads the result
        /// only then.
        /// </summary>
        public uint Size { get; private set; }

        protected override void WriteArguments(DataStream stream)
        {
        }

        protected override void ReadResult(DataStream stream)
        {
            Size = stream.ReadUInt32();
        }
    }
}
