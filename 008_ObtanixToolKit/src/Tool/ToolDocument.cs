using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obtanix.ToolKit.ImageRepresentations;
using Obtanix.ToolKit.Tool.Serialization;

namespace Obtanix.ToolKit.Tool
{
    public class ToolDocument : IDisposable
    {
        static readonly ImageRepository _imageRepository = new ImageRepository();

        protected ToolDocument(XElement content, string fileName)
        {
            Content = content;
            FileName = fileName;
        }

        /// <summary>
        /// The repository of the open document, which pasted and inserted pictures join.
        /// </summary>
        public static ImageRepository ImageRepository
        {
            get { return _imageRepository; }
        }

        /// <summary>
        /// Reads a tool from the stream, which stays open. The plain XML form has no serialized objects, so it needs
        /// no serialization context from createContext.
        /// </summary>
        public static ToolDocument Open(Stream stream, string fileName, Func<int, ToolKitDocumentSerializationContext> createContext)
        {
            return new ToolDocument(XElement.Load(stream), fileName);
        }

        internal XElement Content { get; }

        /// <summary>The tool's name: its file name without extension.</summary>
        public string FileName { get; set; }

        /// <summary>The file name of the localization add-in that translates the tool; null when it has none.</summary>
        public string LocalizationAddInName
        {
            get { return (string)Content.Attribute("LocalizationAddIn"); }
            set { Content.SetAttributeValue("LocalizationAddIn", value); }
        }

        /// <summary>The elements whose text users see: pages (Name) and parameters (Label).</summary>
        IEnumerable<XElement> LocalizableElements
        {
            get { return Content.Elements("Page").SelectMany(page => new[] { page }.Concat(page.Elements("Parameter"))); }
        }

        static string Text(XElement element)
        {
            return (string)element.Attribute(element.Name == "Page" ? "Name" : "Label");
        }

        /// <summary>Numbers each text users see, 1 upwards, so translations can refer to it.</summary>
        public void SetLocalizationIndices()
        {
            int index = 0;
            foreach (XElement element in LocalizableElements)
                element.SetAttributeValue("LocalizationIndex", ++index);
        }

        /// <summary>
        /// Writes the texts to translate, by index, for the add-in into the resources folder, as
        /// "&lt;FileName&gt;.&lt;add-in name&gt;.xml".
        /// </summary>
        public void CreateLocalizations(DirectoryInfo resourcesFolder)
        {
            new XElement("Localizations", new XAttribute("Tool", FileName), new XAttribute("AddIn", LocalizationAddInName),
                LocalizableElements.Select(element => new XElement("String", new XAttribute("Index", (int)element.Attribute("LocalizationIndex")), Text(element))))
                .Save(Path.Combine(resourcesFolder.FullName, FileName + "." + Path.GetFileNameWithoutExtension(LocalizationAddInName) + ".xml"));
        }

        /// <summary>Writes the tool into the stream from its position on, recording the file name it is saved as.</summary>
        public void SaveTo(string fileName, Stream stream)
        {
            Content.SetAttributeValue("FileName", Path.GetFileName(fileName));
            Content.Save(stream);
            stream.SetLength(stream.Position);
        }

        public void Dispose()
        {
        }
    }
}
