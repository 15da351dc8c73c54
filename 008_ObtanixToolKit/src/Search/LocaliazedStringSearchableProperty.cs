// Written for this build: the ToolKit's own LocaliazedStringSearchableProperty, a searchable property holding a LocalizedString, missing from the first commit.
using System;
using Obtanix.ToolKit.ToolGraph;
using Obtanix.Localize;

namespace Obtanix.ToolKit.Search
{
    public class LocaliazedStringSearchableProperty : SearchableProperty
    {
        public LocaliazedStringSearchableProperty(Node node, string propertyName, Func<LocalizedString> get, Action<LocalizedString> set, string templateName,
            ToolGraphNodeSearchInfo searchInfo, PropertyCategory category)
            : base(node, propertyName, templateName, searchInfo, category)
        {
        }
    }
}
