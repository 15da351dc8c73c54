// Stands in for the Obtanix SDK (settings-conversion host interface): a library the host loads to convert settings.
namespace Obtanix.SettingsConversion
{
    public interface ISettingsConversionLibrary2
    {
        /// <summary>The specification the library converts to.</summary>
        string Specification { get; }

        bool CanConvertFrom(string sidSpecification);

        void Convert(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages);
    }
}
