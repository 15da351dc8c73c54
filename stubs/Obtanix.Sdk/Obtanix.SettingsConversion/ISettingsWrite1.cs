// Stands in for the Obtanix SDK (Obtanix.SettingsConversion): a settings object a settings conversion can write to;
// it asks nothing of its implementer beyond being one.
namespace Obtanix.SettingsConversion
{
    public interface ISettingsWrite1
    {
    }
}
