// Stands in for the Obtanix SDK (settings-conversion host interface): messages a conversion reports to the user.
namespace Obtanix.SettingsConversion
{
    public interface IUserMessages
    {
        void AddError(string message);

        void AddWarning(string message);

        void AddInformation(string message);
    }
}
