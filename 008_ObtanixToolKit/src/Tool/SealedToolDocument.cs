/*
 * Opens a tool document straight from an XML file and also acts as a SID provider, serving the Sid
 * elements of that content. Open loads the XML from filePath and hands fileName to the base
 * document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obtanix.Sid;
using Obtanix.ToolKit.Tool.Serialization;

namespace Obtanix.ToolKit.Tool
{
    public class SealedToolDocument : ToolDocument, ISidDocumentProvider
    {
        SealedToolDocument(XElement content, string fileName)
            : base(content, fileName)
        {
        }

        public static SealedToolDocument Open(string filePath, string fileName, Func<int, ToolKitDocumentSerializationContext> createContext)
        {
            return new SealedToolDocument(XElement.Load(filePath), fileName);
        }

        /// <summary>For each specification, in order, the first SID of the tool that is for it.</summary>
        public List<ISidDocument> GetFirstCompatibleSidDocuments(string[] specifications)
        {
            // A SidDocument is built from each Sid child element on every call.
            List<SidDocument> sids = Content.Elements("Sid").Select(sid => new SidDocument(sid)).ToList();
            // Results follow the order of specifications. A specification with no SID is dropped,
            // and a specification listed twice gives the same SID twice.
            return specifications.Select(specification => sids.FirstOrDefault(sid => sid.Specification == specification))
                .Where(sid => sid != null).Cast<ISidDocument>().ToList();
        }
    }
}
