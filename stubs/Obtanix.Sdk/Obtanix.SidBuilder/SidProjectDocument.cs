// Stands in for the Obtanix SDK (Obtanix.SidBuilder): a SID project (.sidpro), from which a SID file is built with
// the addresses of a device application's object file. Plainest forms: the project is a SID file (SidFileFormat)
// with root <SidProject>, whose parameters and arrays take their Address from the object file; the object file
// (.obj) has one "symbol address" line per symbol, the address in hex with 0x or in decimal. The SID is written
// beside the project, as <project name>.sid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Obtanix.SidBuilder
{
    public class SidProjectDocument
    {
        readonly string _projectFilePath;
        readonly XElement _project;

        SidProjectDocument(string projectFilePath, XElement project)
        {
            _projectFilePath = projectFilePath;
            _project = project;
        }

        /// <summary>True when the object file moved a parameter to another address than the project had.</summary>
        public bool HasChanged { get; private set; }

        /// <summary>
        /// Loads the project and gives its parameters and arrays the object file's addresses; a parameter the object
        /// file has no symbol for is added to warnings.
        /// </summary>
        public static SidProjectDocument Create(string projectFilePath, string objectFilePath, List<string> warnings)
        {
            var document = new SidProjectDocument(projectFilePath, XElement.Load(projectFilePath));
            Dictionary<string, uint> symbols = File.ReadAllLines(objectFilePath)
                .Select(line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(fields => fields.Length == 2)
                .ToDictionary(fields => fields[0], fields => fields[1].StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                    ? uint.Parse(fields[1].Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                    : uint.Parse(fields[1], CultureInfo.InvariantCulture));
            foreach (XElement element in document._project.Descendants().Where(e => e.Name == "Parameter" || e.Name == "Array"))
            {
                var name = (string)element.Attribute("Name");
                uint address;
                if (!symbols.TryGetValue(name, out address))
                {
                    warnings.Add("The object file has no symbol for " + name + ".");
                    continue;
                }
                if ((uint?)element.Attribute("Address") != address)
                {
                    element.SetAttributeValue("Address", address);
                    document.HasChanged = true;
                }
            }
            return document;
        }

        public void Save()
        {
            _project.Save(_projectFilePath);
            HasChanged = false;
        }

        public void WriteToSidFile()
        {
            new XElement("Sid", _project.Attributes(), _project.Elements()).Save(Path.ChangeExtension(_projectFilePath, ".sid"));
        }
    }
}
