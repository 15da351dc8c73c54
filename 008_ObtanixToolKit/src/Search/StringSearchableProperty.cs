/*
 * Makes string values searchable: the constructor passes the node, name, template name, search
 * info and category to SearchableProperty, which exposes PropertyName.
 */
using System;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Search
{
    /// <summary>
    /// A searchable property holding a string.
    /// </summary>
    public class StringSearchableProperty : SearchableProperty
    {
        public StringSearchableProperty(Node node, string propertyName, Func<string> get, Action<string> set, string templateName,
            ToolGraphNodeSearchInfo searchInfo, PropertyCategory category)
            : base(node, propertyName, templateName, searchInfo, category)
        {
        }
    }
}
