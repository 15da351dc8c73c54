/*
 * Reads a tool's XML from a stream and reduces it to a specification: the tool's name, and for
 * each page its Name and each parameter's Name and Label, wrapped in an XmlDocument.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Obtanix.ToolKit.Tool;
using Obtanix.ToolKit.Tool.Serialization;

namespace Obtanix.ToolKit.ToolSpecification
{
    public class ToolSpecificationGenerator
    {
        readonly Stream _stream;
        readonly string _toolPath;
        readonly int _schemaVersion;

        public ToolSpecificationGenerator(Stream stream, string toolPath, int schemaVersion)
        {
            _stream = stream;
            _toolPath = toolPath;
            _schemaVersion = schemaVersion;
        }

        /// <summary>Null until Generate has run.</summary>
        public XmlDocument ToolSpecification { get; private set; }

        public void Generate(ILegacyUIDeserializer legacyUIDeserializer)
        {
            // The tool's name is the path's file name without extension; the stream is read from
            // its current position and left open.
            using (ToolDocument tool = ToolDocument.Open(_stream, Path.GetFileNameWithoutExtension(_toolPath),
                version => new ToolKitDocumentSerializationContext(version, legacyUIDeserializer)))
            {
                // A missing Name or Label attribute yields null, which XElement skips, so the copy
                // simply omits it.
                var specification = new XElement("ToolSpecification", new XAttribute("SchemaVersion", _schemaVersion), new XAttribute("Name", tool.FileName),
                    tool.Content.Elements("Page").Select(page => new XElement("Page", page.Attribute("Name"),
                        page.Elements("Parameter").Select(parameter => new XElement("Parameter", parameter.Attribute("Name"), parameter.Attribute("Label"))))));
                ToolSpecification = new XmlDocument();
                // Loading through CreateReader turns the LINQ to XML tree into the XmlDocument
                // that callers get.
                ToolSpecification.Load(specification.CreateReader());
            }
        }
    }
}
