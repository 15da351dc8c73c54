// Stand-in for the Obtanix.Datalog library: the namespace Obtanix.Datalog is imported by BelvoRo.Core but
// nothing is used from it (and it must hold no type named Datalog).

namespace Obtanix.Datalog
{
	internal static class NamespacePlaceholder
	{
	}
}
