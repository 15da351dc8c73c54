using Obtanix.DataAccess;

namespace Obtanix.ToolKit.Tool
{
    public static class ParameterStatusTextImageMap
    {
        /// <summary>
        /// Empty for a valued parameter, otherwise a short reason why no value is shown.
        /// </summary>
        public static string GetText(ParameterStatus status)
        {
            switch (status)
            {
                case ParameterStatus.Valued:
                    return string.Empty;
                case ParameterStatus.ReadRestricted:
                    return "Read restricted";
                default:
                    return "Inactive";
            }
        }
    }
}
