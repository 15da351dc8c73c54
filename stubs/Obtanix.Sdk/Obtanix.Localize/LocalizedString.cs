// Stands in for the Obtanix SDK (Obtanix.Localize): a text shown to users, in the tool's current language.
using System;

namespace Obtanix.Localize
{
    [Serializable]
    public class LocalizedString
    {
        readonly string _text;

        public LocalizedString(string text)
        {
            _text = text;
        }

        public override string ToString()
        {
            return _text;
        }

        public override bool Equals(object obj)
        {
            return obj is LocalizedString other && other._text == _text;
        }

        public override int GetHashCode()
        {
            return _text == null ? 0 : _text.GetHashCode();
        }
    }
}
