// Stands in for the Obtanix SDK (Obtanix.Sid): a SID document: the descriptions of a device application's
// parameters, read from a SID file (SidFileFormat), and how a session saves settings and which functions it has.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Obtanix.DataAccess;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Sid
{
    public class SidDocument : ISidDocument
    {
        readonly Hashtable _parameterDescriptors = new Hashtable();
        readonly Hashtable _arrayDescriptors = new Hashtable();
        readonly Hashtable _lookupTableDescriptors = new Hashtable();
        readonly Hashtable _logicManagerDescriptors = new Hashtable();
        readonly Hashtable _groupDescriptors = new Hashtable();

        public SidDocument(NonVolatileProtocolType nonVolatileProtocol, IEnumerable<IFunctionDescriptor> functionDescriptors)
        {
            NonVolatileProtocol = nonVolatileProtocol;
            FunctionDescriptors = functionDescriptors.ToDictionary(function => function.InvokeParameterDescriptor.Name);
        }

        /// <summary>Reads the SID file at the path.</summary>
        public SidDocument(string filePath) : this(XElement.Load(filePath))
        {
        }

        /// <summary>Reads a SID from its root element.</summary>
        public SidDocument(XElement sid) : this(NonVolatileProtocolType.Servlink, new IFunctionDescriptor[0])
        {
            Specification = (string)sid.Attribute("Specification");
            Identifier = new ApplicationIdentifier((string)sid.Attribute("Identifier") ?? Specification);
            IdentifierAddress = (uint?)sid.Attribute("IdentifierAddress");
            IsMostSignificantByteFirst = (bool?)sid.Attribute("MostSignificantByteFirst") ?? false;
            foreach (XElement group in sid.Elements("Group"))
                _groupDescriptors.Add((string)group.Attribute("Name"), new GroupDescriptor((string)group.Attribute("Name"), (uint)group.Attribute("Id")));
            foreach (XElement element in sid.Elements())
            {
                IParameterDescriptor descriptor = SidFileFormat.ReadDescriptor(element);
                if (descriptor == null)
                    continue;
                Hashtable table = descriptor is LookupTableDescriptor ? _lookupTableDescriptors
                    : descriptor is LogicManagerDescriptor ? _logicManagerDescriptors
                    : element.Name.LocalName == "Array" ? _arrayDescriptors : _parameterDescriptors;
                table.Add(descriptor.Name, descriptor);
            }
        }

        /// <summary>
        /// A copy of another SID's descriptions (one read from a device's symbol table, say) and save protocol; an
        /// ISidDocument names no functions, so the copy has none.
        /// </summary>
        public SidDocument(ISidDocument sidDocument) : this(sidDocument.NonVolatileProtocol, new IFunctionDescriptor[0])
        {
            Specification = sidDocument.Specification;
            Identifier = sidDocument.Identifier;
            IdentifierAddress = sidDocument.IdentifierAddress;
            Copy(sidDocument.ParameterDescriptors, _parameterDescriptors);
            Copy(sidDocument.ArrayDescriptors, _arrayDescriptors);
            Copy(sidDocument.LookupTableDescriptors, _lookupTableDescriptors);
            Copy(sidDocument.LogicManagerDescriptors, _logicManagerDescriptors);
            Copy(sidDocument.GroupDescriptors, _groupDescriptors);
        }

        public NonVolatileProtocolType NonVolatileProtocol { get; }

        /// <summary>The functions, keyed by the name of their invoke parameter.</summary>
        public Dictionary<ParameterName, IFunctionDescriptor> FunctionDescriptors { get; }

        /// <summary>
        /// The function run for a non-volatile group before one of its settings is written
        /// (reset-flag protocol); null when the application has none.
        /// </summary>
        public FunctionDescriptor NonVolatileGroupPrepareFunction { get; set; }

        public ApplicationIdentifier Identifier { get; }

        public string Specification { get; }

        public IDictionary ParameterDescriptors
        {
            get { return _parameterDescriptors; }
        }

        public IDictionary ArrayDescriptors
        {
            get { return _arrayDescriptors; }
        }

        public IDictionary LookupTableDescriptors
        {
            get { return _lookupTableDescriptors; }
        }

        public IDictionary LogicManagerDescriptors
        {
            get { return _logicManagerDescriptors; }
        }

        /// <summary>GroupDescriptor values keyed by group name.</summary>
        public IDictionary GroupDescriptors
        {
            get { return _groupDescriptors; }
        }

        public uint? IdentifierAddress { get; }

        public bool IsMostSignificantByteFirst { get; }

        public void Dispose()
        {
        }

        static void Copy(IDictionary from, Hashtable to)
        {
            foreach (DictionaryEntry entry in from)
                to.Add(entry.Key, entry.Value);
        }
    }
}
