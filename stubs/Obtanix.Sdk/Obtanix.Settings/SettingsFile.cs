// Stands in for the Obtanix SDK (Obtanix.Settings): a settings file (.wset): the values of a device application's
// settings with the SID descriptions they depend on, in its plainest form, XML: <SettingsFile Version Specification>
// with <Notes>, <Dependencies> (the settings' descriptors as in the SID file, SidFileFormat) and <Values> (<Value
// Name>text</Value>, or one <Element> per array element; a lookup table's values are those of its arrays).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Obtanix.DataAccess;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Settings
{
    public class SettingsFile : IEnumerable<IParameter>, IDisposable
    {
        const int CurrentVersion = 1;
        readonly List<IParameterDescriptor> _descriptors = new List<IParameterDescriptor>();
        readonly Dictionary<ParameterName, SettingValueCache> _values = new Dictionary<ParameterName, SettingValueCache>();
        readonly Dictionary<ParameterName, IParameter> _parameters = new Dictionary<ParameterName, IParameter>();
        string _specification;

        /// <summary>
        /// A new file of the SID's settings in the groups (every setting when no group is given), each at its
        /// default value (else its minimum, else zero, false or empty).
        /// </summary>
        public SettingsFile(ISidDocument sidDocument, ICollection<GroupDescriptor> groups)
        {
            Version = CurrentVersion;
            _specification = sidDocument.Specification;
            var groupIds = new HashSet<uint>(groups.Select(group => group.Id));
            IEnumerable<IParameterDescriptor> all = new[] { sidDocument.ParameterDescriptors, sidDocument.ArrayDescriptors,
                sidDocument.LookupTableDescriptors, sidDocument.LogicManagerDescriptors }.SelectMany(table => table.Values.Cast<IParameterDescriptor>());
            foreach (IParameterDescriptor descriptor in all)
            {
                uint? groupId = GroupId(descriptor);
                if (groupId.HasValue && (groupIds.Count == 0 || groupIds.Contains(groupId.Value)))
                    Add(descriptor, null);
            }
        }

        /// <summary>The file at the path; Read loads it.</summary>
        public SettingsFile(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; set; }

        public int Version { get; private set; }

        /// <summary>The specification of the SID the file is for.</summary>
        public string Specification
        {
            get { return _specification; }
        }

        /// <summary>Free text kept with the settings.</summary>
        public string Notes { get; set; }

        public static bool IsSupportedVersion(int version)
        {
            return version >= 1 && version <= CurrentVersion;
        }

        public void Read()
        {
            XElement file = XElement.Load(FilePath);
            Version = (int)file.Attribute("Version");
            _specification = (string)file.Attribute("Specification");
            Notes = (string)file.Element("Notes");
            Dictionary<string, XElement> values = file.Element("Values").Elements("Value").ToDictionary(value => (string)value.Attribute("Name"));
            foreach (XElement element in file.Element("Dependencies").Elements())
                Add(SidFileFormat.ReadDescriptor(element), values);
        }

        /// <summary>
        /// True when the file is for the SID's specification and each of its settings is described in the SID as in
        /// the file.
        /// </summary>
        public bool IsCompatibleWith(ISidDocument sidDocument)
        {
            return _specification == sidDocument.Specification && _descriptors.All(descriptor =>
            {
                var sidDescriptor = new[] { sidDocument.ParameterDescriptors, sidDocument.ArrayDescriptors, sidDocument.LookupTableDescriptors,
                    sidDocument.LogicManagerDescriptors }.Select(table => table[descriptor.Name]).FirstOrDefault(found => found != null);
                return sidDescriptor != null && XNode.DeepEquals(SidFileFormat.WriteDescriptor(descriptor),
                    SidFileFormat.WriteDescriptor((IParameterDescriptor)sidDescriptor));
            });
        }

        public IParameter GetIParameter(ParameterName name)
        {
            IParameter parameter;
            return _parameters.TryGetValue(name, out parameter) ? parameter : null;
        }

        public IArrayParameter GetArrayParameter(ParameterName name)
        {
            return GetIParameter(name) as IArrayParameter;
        }

        public LookupTableParameter GetTableParameter(ParameterName name)
        {
            return GetIParameter(name) as LookupTableParameter;
        }

        public ILogicManagerParameter GetLogicManagerParameter(ParameterName name)
        {
            return GetIParameter(name) as ILogicManagerParameter;
        }

        /// <summary>Writes the file to FilePath; finished or failed (with the reason) is called before it returns.</summary>
        public void Save(Action finished, Action<string> failed, ProgressDelegate progress)
        {
            try
            {
                new XElement("SettingsFile", new XAttribute("Version", Version), new XAttribute("Specification", _specification ?? string.Empty),
                    new XElement("Notes", Notes ?? string.Empty),
                    new XElement("Dependencies", _descriptors.Select(SidFileFormat.WriteDescriptor)),
                    new XElement("Values", _values.Select(value => new XElement("Value", new XAttribute("Name", value.Key.EscapedName),
                        value.Value.TextValue.Elements == null ? (object)value.Value.TextValue.AsString()
                            : value.Value.TextValue.Elements.Select(element => new XElement("Element", element.AsString())))))).Save(FilePath);
            }
            catch (Exception e)
            {
                failed(e.Message);
                return;
            }
            finished();
        }

        public IEnumerator<IParameter> GetEnumerator()
        {
            return _descriptors.Select(descriptor => _parameters[descriptor.Name]).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            _parameters.Clear();
            _values.Clear();
            _descriptors.Clear();
        }

        static uint? GroupId(IParameterDescriptor descriptor)
        {
            var table = descriptor as LookupTableDescriptor;
            if (table != null)
                return table.IsSetting ? table.OutputArrayDescriptor.NonVolatileGroupId ?? 0 : (uint?)null;
            var logicManager = descriptor as LogicManagerDescriptor;
            return logicManager != null ? logicManager.NonVolatileGroupId : ((ParameterDescriptor)descriptor).NonVolatileGroupId;
        }

        /// <summary>Adds the setting with its value from the file's values, or its starting value when values is null.</summary>
        void Add(IParameterDescriptor descriptor, Dictionary<string, XElement> values)
        {
            _descriptors.Add(descriptor);
            var table = descriptor as LookupTableDescriptor;
            if (table != null)
            {
                List<IArrayParameter> indexArrays = table.IndexArrayDescriptors.Select(index => (IArrayParameter)Parameter(index, values)).ToList();
                _parameters.Add(table.Name, new LookupTableParameter(table, indexArrays, (IArrayParameter)Parameter(table.OutputArrayDescriptor, values)));
                return;
            }
            var logicManager = descriptor as LogicManagerDescriptor;
            if (logicManager != null)
            {
                var cache = new SettingValueCache(null, values == null ? new TextValue(string.Empty) : new TextValue(values[logicManager.Name.EscapedName].Value));
                _values.Add(logicManager.Name, cache);
                _parameters.Add(logicManager.Name, new LogicManagerParameter(cache, logicManager, null));
                return;
            }
            _parameters.Add(descriptor.Name, Parameter((ParameterDescriptor)descriptor, values));
        }

        IParameter Parameter(ParameterDescriptor descriptor, Dictionary<string, XElement> values)
        {
            var array = descriptor.DataTypeDescriptor as IArrayDescriptor;
            TextValue value;
            if (values != null)
            {
                XElement stored = values[descriptor.Name.EscapedName];
                value = array != null ? new TextValue(stored.Elements("Element").Select(element => new TextValue(element.Value)).ToArray()) : new TextValue(stored.Value);
            }
            else if (array != null)
                value = new TextValue(Enumerable.Repeat(new TextValue("0"), array.Size).ToArray());
            else
                value = descriptor.DefaultValue ?? descriptor.Minimum?.Value
                    ?? new TextValue(descriptor.DataTypeDescriptor is IntegerDescriptor ? "0" : descriptor.DataTypeDescriptor is BooleanDescriptor ? bool.FalseString : string.Empty);
            var cache = new SettingValueCache(descriptor, value);
            _values.Add(descriptor.Name, cache);
            if (array != null)
                return new ArrayParameter(cache, descriptor, null);
            return new BasicParameter(cache, descriptor, null);
        }
    }
}
