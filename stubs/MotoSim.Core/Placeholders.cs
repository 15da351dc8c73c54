// Stand-in for MotoSim: a namespace BelvoRo.Core imports but uses no type from (one placeholder).
namespace MotoSim.Protocols.LECM.AuxPlatform.Models
{
    internal static class NamespacePlaceholder { }
}
