// Stand-in for MotoSim.Protocols.Xcp.CompuMethod (an A2L COMPU_METHOD in MotoSim's database).
namespace MotoSim.Protocols.Xcp
{
    public sealed class CompuMethod
    {
        /// <summary>The physical unit of the conversion.</summary>
        public string Units { get; }

        public CompuMethod(string units)
        {
            Units = units;
        }
    }
}
