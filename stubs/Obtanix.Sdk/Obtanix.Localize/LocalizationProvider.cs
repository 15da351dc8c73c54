// Stands in for the Obtanix SDK (Obtanix.Localize): where the localization add-ins in use are found, for the process.
namespace Obtanix.Localize
{
    public static class LocalizationProvider
    {
        /// <summary>The folder of the localization add-ins; null when none is set.</summary>
        public static string LocalizationAddInFolderPath { get; set; }

        /// <summary>Forgets the add-in folder.</summary>
        public static void Clear()
        {
            LocalizationAddInFolderPath = null;
        }
    }
}
