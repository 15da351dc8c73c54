// Stands in for the settings-conversion host (the ToolKit program that loads conversion libraries): collects the
// messages a conversion reports, in order, each marked with its kind.
using System.Collections.Generic;
using Obtanix.SettingsConversion;

namespace SettingsConversionHost
{
    public class UserMessages : IUserMessages
    {
        public List<string> Messages { get; } = new List<string>();

        public void AddError(string message)
        {
            Messages.Add("Error: " + message);
        }

        public void AddWarning(string message)
        {
            Messages.Add("Warning: " + message);
        }

        public void AddInformation(string message)
        {
            Messages.Add("Information: " + message);
        }
    }
}
