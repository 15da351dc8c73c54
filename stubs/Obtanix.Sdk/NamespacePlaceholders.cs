// Stands in for namespaces of the Obtanix SDK that 003 imports but uses nothing from.
namespace Obtanix.Settings.Conversion
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Obtanix.Sid.SettingsConversion
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Obtanix.LowLevel.Settings
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Obtanix.Servlink.Formats
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Obtanix.DataAccess.Security.Interface
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Obtanix.Illustrator.Application
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Obtanix.Illustrator.Sid
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Obtanix.IO.Dio.Cts
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Obtanix.ServiceProvider
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Obtanix.Xcp.Protocol
{
    internal static class NamespacePlaceholder
    {
    }
}
