// Stands in for the Obtanix SDK (Obtanix.Sid): a parameter value as text in a culture, or an array of such values.
using System.Globalization;
using System.Linq;

namespace Obtanix.Sid
{
    [System.Serializable]
    public class TextValue
    {
        private readonly string mText;

        public TextValue(string text) : this(text, CultureInfo.InvariantCulture)
        {
        }

        public TextValue(string text, CultureInfo culture)
        {
            mText = text;
            Culture = culture;
        }

        /// <summary>An array value of the texts, each in the culture.</summary>
        public TextValue(string[] texts, CultureInfo culture) : this(texts.Select(text => new TextValue(text, culture)).ToArray())
        {
        }

        public TextValue(TextValue[] elements)
        {
            Elements = elements;
            Culture = CultureInfo.InvariantCulture;
        }

        /// <summary>The culture the text is written in.</summary>
        public CultureInfo Culture { get; }

        /// <summary>The element values of an array value; null for a single value.</summary>
        public TextValue[] Elements { get; }

        /// <summary>The text; an array value as its elements' texts in braces.</summary>
        public string AsString()
        {
            return Elements == null ? mText : "{" + string.Join(", ", Elements.Select(e => e.AsString())) + "}";
        }

        public int AsInt()
        {
            return int.Parse(AsString(), NumberStyles.Integer, Culture);
        }

        public override string ToString()
        {
            return AsString();
        }

        public override bool Equals(object obj)
        {
            return obj is TextValue other && other.AsString() == AsString();
        }

        public override int GetHashCode()
        {
            return AsString()?.GetHashCode() ?? 0;
        }
    }
}
