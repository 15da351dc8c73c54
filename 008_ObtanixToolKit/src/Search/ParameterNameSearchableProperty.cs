// Written for this build: the ToolKit's own ParameterNameSearchableProperty, a searchable property holding a ParameterName, missing from the first commit.
using System;
using Obtanix.ToolKit.ToolGraph;
using Obtanix.Sid.Descriptors;

namespace Obtanix.ToolKit.Search
{
    public class ParameterNameSearchableProperty : SearchableProperty
    {
        readonly Func<ParameterName> _get;
        readonly Action<ParameterName> _set;

        public ParameterNameSearchableProperty(Node node, string propertyName, Func<ParameterName> get, Action<ParameterName> set, string templateName,
            ToolGraphNodeSearchInfo searchInfo, PropertyCategory category)
            : base(node, propertyName, templateName, searchInfo, category)
        {
            _get = get;
            _set = set;
        }

        public ParameterName Value
        {
            get { return _get(); }
            set { _set(value); }
        }

        public override string Text
        {
            get { return Value?.ToString(); }
        }
    }
}
