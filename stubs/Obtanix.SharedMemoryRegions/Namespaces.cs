// Stand-in for the Obtanix.SharedMemoryRegions library: the namespaces Obtanix.SharedMemoryRegions and
// Obtanix.SharedMemoryRegions.Rtcdc are imported by BelvoRo.Core but nothing is used from them.

namespace Obtanix.SharedMemoryRegions
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obtanix.SharedMemoryRegions.Rtcdc
{
	internal static class NamespacePlaceholder
	{
	}
}
