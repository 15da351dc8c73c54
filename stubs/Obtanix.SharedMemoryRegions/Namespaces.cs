// Stand-in for the Obtanix.SharedMemoryRegions library: the namespace Obtanix.SharedMemoryRegions.Rtcdc is
// imported by BelvoRo.Core but nothing is used from it.

namespace Obtanix.SharedMemoryRegions.Rtcdc
{
	internal static class NamespacePlaceholder
	{
	}
}
