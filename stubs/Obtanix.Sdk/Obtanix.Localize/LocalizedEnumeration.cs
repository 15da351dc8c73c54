// Stands in for the Obtanix SDK (Obtanix.Localize): the names shown to users for the values of an enumerated parameter.
using System;
using System.Collections.Generic;

namespace Obtanix.Localize
{
    [Serializable]
    public class LocalizedEnumeration
    {
        /// <summary>An enumeration that names no value.</summary>
        public static readonly LocalizedEnumeration NullLocalizedEnumeration = new LocalizedEnumeration(new Dictionary<string, LocalizedString>());

        readonly Dictionary<string, LocalizedString> _names;

        public LocalizedEnumeration(IDictionary<string, LocalizedString> namesByValue)
        {
            _names = new Dictionary<string, LocalizedString>(namesByValue);
        }

        public bool IsEmpty
        {
            get { return _names.Count == 0; }
        }

        /// <summary>The name for the value, or null when the value has none.</summary>
        public LocalizedString GetName(string value)
        {
            LocalizedString name;
            return _names.TryGetValue(value, out name) ? name : null;
        }
    }
}
