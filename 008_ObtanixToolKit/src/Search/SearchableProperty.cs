// Written for this build: the ToolKit's own SearchableProperty, a property of a tool graph node that the tool's search looks through, missing from the first commit.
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
            Node = node;
            PropertyName = propertyName;
            TemplateName = templateName;
            SearchInfo = searchInfo;
            Category = category;
        }

        public Node Node { get; }

        public string PropertyName { get; }

        /// <summary>The name of the view template that shows the property in the search results.</summary>
        public string TemplateName { get; }

        public ToolGraphNodeSearchInfo SearchInfo { get; }

        public PropertyCategory Category { get; }

        /// <summary>The property's value as the search sees it.</summary>
        public abstract string Text { get; }

        /// <summary>The matches of the last search in Text, or null.</summary>
        public MatchCollection MatchingTextValues { get; private set; }

        /// <summary>
        /// Searches Text and keeps the matches; true when there is any.
        /// </summary>
        public bool Search(Regex pattern)
        {
            MatchingTextValues = pattern.Matches(Text ?? string.Empty);
            return MatchingTextValues.Count > 0;
        }
    }
}
