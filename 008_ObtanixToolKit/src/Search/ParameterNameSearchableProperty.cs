/*
 * Makes ParameterName values searchable: the constructor hands the node, property name, template
 * name, search info and category to SearchableProperty, which exposes the name as PropertyName.
 */
using System;
using Obtanix.ToolKit.ToolGraph;
using Obtanix.Sid.Descriptors;

namespace Obtanix.ToolKit.Search
{
    /// <summary>
    /// A searchable property holding a ParameterName.
    /// </summary>
    public class ParameterNameSearchableProperty : SearchableProperty
    {
        public ParameterNameSearchableProperty(Node node, string propertyName, Func<ParameterName> get, Action<ParameterName> set, string templateName,
            ToolGraphNodeSearchInfo searchInfo, PropertyCategory category)
            : base(node, propertyName, templateName, searchInfo, category)
        {
        }
    }
}
