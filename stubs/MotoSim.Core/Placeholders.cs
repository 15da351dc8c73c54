// Stand-in for MotoSim: namespaces BelvoRo.Core imports but uses no type from (one placeholder each).
namespace MotoSim.Core
{
    internal static class NamespacePlaceholder { }
}

namespace MotoSim.Protocols
{
    internal static class NamespacePlaceholder { }
}

namespace MotoSim.Protocols.LECM.AuxPlatform.Models
{
    internal static class NamespacePlaceholder { }
}
