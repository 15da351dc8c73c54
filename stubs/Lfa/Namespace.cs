// Stand-in for the Lfa library: BelvoRo.Core imports the namespace Lfa but uses nothing from it.

namespace Lfa
{
	internal static class NamespacePlaceholder
	{
	}
}
