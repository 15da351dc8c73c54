using System.Text.RegularExpressions;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Search
{
    public abstract class SearchableProperty
    {
        public enum PropertyCategory
        {
            ParameterName,
            Help
        }

        protected SearchableProperty(Node node, string propertyName, string templateName, ToolGraphNodeSearchInfo searchInfo, PropertyCategory category)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }

        /// <summary>The matches of a search in the property's value; null until a search fills it.</summary>
        public MatchCollection MatchingTextValues { get; }
    }
}
