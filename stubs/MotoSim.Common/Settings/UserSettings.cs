// Stand-in for MotoSim.Common.Settings.UserSettings (MotoSim library): a named store of typed
// values that saves itself to an XML file and reads it back with the same types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace MotoSim.Common.Settings
{
    /// <summary>
    /// Typed values by key. Saved as
    /// &lt;UserSettings Name="..."&gt;&lt;Item Key="..." Type="..." Value="..." /&gt;...&lt;/UserSettings&gt;;
    /// an item without a Value attribute holds null.
    /// </summary>
    public class UserSettings
    {
        #region Fields

        private readonly Dictionary<string, KeyValuePair<Type, object>> mItems = new Dictionary<string, KeyValuePair<Type, object>>();

        #endregion

        #region Construction

        public UserSettings() { }

        /// <summary>
        /// Reads the settings that Save wrote to fileName.
        /// </summary>
        public UserSettings(string fileName) : this(XDocument.Load(fileName).Root) { }

        /// <summary>
        /// Reads settings in the form Save writes from a stream (e.g. an embedded resource).
        /// </summary>
        public UserSettings(Stream stream) : this(XDocument.Load(stream).Root) { }

        private UserSettings(XElement root)
        {
            Name = (string)root.Attribute("Name");
            foreach (XElement item in root.Elements("Item"))
            {
                string typeName = (string)item.Attribute("Type");
                string text = (string)item.Attribute("Value");
                // A type that can no longer be found (e.g. an enum of a removed assembly) is kept
                // as its text; ReadEnum still parses it.
                Type type = Type.GetType(typeName, false) ?? typeof(string);

                mItems[(string)item.Attribute("Key")] = new KeyValuePair<Type, object>(type, (text == null) ? null : FromText(text, type));
            }
        }

        #endregion

        #region Properties

        public string Name { get; set; }

        #endregion

        #region Methods

        public bool Exists(string key)
        {
            return mItems.ContainsKey(key);
        }

        /// <summary>
        /// The type of the stored value (the written type argument when the value was null).
        /// </summary>
        public Type GetItemType(string key)
        {
            return mItems[key].Key;
        }

        public void Write<T>(string key, T value)
        {
            mItems[key] = new KeyValuePair<Type, object>((value == null) ? typeof(T) : value.GetType(), value);
        }

        public bool ReadBoolean(string key)
        {
            return Convert.ToBoolean(mItems[key].Value, CultureInfo.InvariantCulture);
        }

        public double ReadDouble(string key)
        {
            return Convert.ToDouble(mItems[key].Value, CultureInfo.InvariantCulture);
        }

        public int ReadInt(string key)
        {
            return Convert.ToInt32(mItems[key].Value, CultureInfo.InvariantCulture);
        }

        public string ReadString(string key)
        {
            object value = mItems[key].Value;

            return (value == null) ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public T ReadEnum<T>(string key)
        {
            object value = mItems[key].Value;

            if (value is T)
                return (T)value;
            if (value is string)
                return (T)Enum.Parse(typeof(T), (string)value);
            return (T)Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// Writes every item with its type to an XML file.
        /// </summary>
        public void Save(string fileName)
        {
            XElement root = new XElement("UserSettings");

            if (Name != null)
                root.SetAttributeValue("Name", Name);
            foreach (KeyValuePair<string, KeyValuePair<Type, object>> item in mItems)
            {
                Type type = item.Value.Key;
                XElement element = new XElement("Item",
                    new XAttribute("Key", item.Key),
                    // Framework types by full name, the others (e.g. enums) with their assembly.
                    new XAttribute("Type", (type.Assembly == typeof(object).Assembly) ? type.FullName : type.AssemblyQualifiedName));

                if (item.Value.Value != null)
                    element.SetAttributeValue("Value", ToText(item.Value.Value));
                root.Add(element);
            }
            new XDocument(root).Save(fileName);
        }

        private static string ToText(object value)
        {
            // "R" keeps every digit of a double or float.
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is float)
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
