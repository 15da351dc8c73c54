// Stands in for the Obtanix SDK (Obtanix.Sid): a parameter value as text in a culture, or an array of such values.
using System.Globalization;

namespace Obtanix.Sid
{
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

        public TextValue(TextValue[] elements)
        {
            Elements = elements;
            Culture = CultureInfo.InvariantCulture;
        }

        /// <summary>The culture the text is written in.</summary>
        public CultureInfo Culture { get; }

        /// <summary>The element values of an array value; null for a single value.</summary>
        public TextValue[] Elements { get; }

        public string AsString()
        {
            return mText;
        }
    }
}
