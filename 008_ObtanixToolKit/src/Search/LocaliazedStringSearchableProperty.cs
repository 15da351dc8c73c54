/*
 * Makes LocalizedString values searchable: the constructor hands the node, property name, template
 * name, search info and category to SearchableProperty, which exposes the name as PropertyName.
 */
using System;
using Obtanix.ToolKit.ToolGraph;
using Obtanix.Localize;

namespace Obtanix.ToolKit.Search
{
    /// <summary>
    /// A searchable property holding a LocalizedString.
    /// </summary>
    public class LocaliazedStringSearchableProperty : SearchableProperty
    {
        public LocaliazedStringSearchableProperty(Node node, string propertyName, Func<LocalizedString> get, Action<LocalizedString> set, string templateName,
            ToolGraphNodeSearchInfo searchInfo, PropertyCategory category)
            : base(node, propertyName, templateName, searchInfo, category)
        {
        }
    }
}
