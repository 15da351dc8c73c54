// Written for this build: the ToolKit's own StringSearchableProperty, a searchable property holding a string, missing from the first commit.
using System;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Search
{
    public class StringSearchableProperty : SearchableProperty
    {
        public StringSearchableProperty(Node node, string propertyName, Func<string> get, Action<string> set, string templateName,
            ToolGraphNodeSearchInfo searchInfo, PropertyCategory category)
            : base(node, propertyName, templateName, searchInfo, category)
        {
        }
    }
}
