// Written for this build: Servlink's own GetSymbolTableSize, which asks how many entries the device's symbol table has, missing from the first commit.
using System;
using Obtanix.Utility;

namespace Obtanix.Servlink.Request
{
    public class GetSymbolTableSize : Request
    {
        public GetSymbolTableSize(Action<Request> finished) : base(ServiceId.GetSymbolTableSize, finished)
        {
        }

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
