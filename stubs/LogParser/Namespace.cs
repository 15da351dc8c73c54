// Stand-in for the LogParser library: BelvoRo.Core imports the namespace LogParser but uses nothing from it.

namespace LogParser
{
	internal static class NamespacePlaceholder
	{
	}
}
