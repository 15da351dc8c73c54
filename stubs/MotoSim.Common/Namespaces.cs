// Stand-in for MotoSim.Common (MotoSim library): namespaces that 006/007 import but use nothing from.
// Each holds one internal placeholder so that the using directives compile.
namespace MotoSim.Common.Bits { internal static class NamespacePlaceholder { } }
namespace MotoSim.Common.Core { internal static class NamespacePlaceholder { } }
namespace MotoSim.Common.Data { internal static class NamespacePlaceholder { } }
namespace MotoSim.Common.Enumerations { internal static class NamespacePlaceholder { } }
namespace MotoSim.Common.Interfaces { internal static class NamespacePlaceholder { } }
namespace MotoSim.Common.Protocol { internal static class NamespacePlaceholder { } }
namespace MotoSim.Common.Protocols.Obtanix { internal static class NamespacePlaceholder { } }
namespace MotoSim.Common.Services { internal static class NamespacePlaceholder { } }
namespace MotoSim.Common.Utilities { internal static class NamespacePlaceholder { } }
namespace MotoSim.Common.ViewModels { internal static class NamespacePlaceholder { } }
