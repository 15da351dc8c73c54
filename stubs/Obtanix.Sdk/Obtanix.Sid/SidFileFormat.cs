// Stands in for the Obtanix SDK (Obtanix.Sid): the SID file in its plainest form, XML. The root <Sid Specification
// Identifier IdentifierAddress MostSignificantByteFirst> holds <Group Name Id/>, <Parameter/>, <Array/>,
// <LookupTable> (its index <Array>s, then its output <Array>) and <LogicManager/> elements. A parameter's Type is
// Boolean, String or a whole number (Int8 ... UInt32); an array's Type is its element type (also Float32) and it has
// a Size. Address, Group (a group's Id), Minimum, Maximum, Default, Units and Derived are optional attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Obtanix.Sid.Descriptors;
using Obtanix.Sid.Descriptors.Addresses;

namespace Obtanix.Sid
{
    public static class SidFileFormat
    {
        static readonly Dictionary<string, DeviceDataType> DeviceDataTypes = new Dictionary<string, DeviceDataType>
        {
            { "UInt8", DeviceDataType.UInt8 }, { "Int8", DeviceDataType.Int8 }, { "UInt16", DeviceDataType.UInt16 },
            { "Int16", DeviceDataType.Int16 }, { "UInt32", DeviceDataType.UInt32 }, { "Int32", DeviceDataType.Int32 },
            { "Float32", DeviceDataType.Float32 },
        };

        /// <summary>The descriptor an element describes; null for an element that is no descriptor.</summary>
        public static IParameterDescriptor ReadDescriptor(XElement element)
        {
            var name = (string)element.Attribute("Name");
            var group = (uint?)element.Attribute("Group");
            switch (element.Name.LocalName)
            {
                case "Parameter":
                case "Array":
                    IDataTypeDescriptor dataType = element.Name.LocalName == "Array"
                        ? new ArrayDescriptor(DeviceDataTypes[(string)element.Attribute("Type")], (int)element.Attribute("Size"))
                        : ReadDataType((string)element.Attribute("Type"));
                    return new ParameterDescriptor(name, new CommunicationProperties { XcpAddress = (uint?)element.Attribute("Address") },
                        (string)element.Attribute("Units"), Access.ReadWrite, (bool?)element.Attribute("Derived") ?? false, dataType, 0, 0, null,
                        Limit(element, "Minimum"), Limit(element, "Maximum"), Text(element, "Default"), null, group);
                case "LookupTable":
                    List<ParameterDescriptor> arrays = element.Elements("Array").Select(ReadDescriptor).Cast<ParameterDescriptor>().ToList();
                    return new LookupTableDescriptor(new ParameterName(name), group.HasValue, arrays.Take(arrays.Count - 1).ToList(), arrays.Last());
                case "LogicManager":
                    return new LogicManagerDescriptor(new ParameterName(name), new CommunicationProperties(), new StringDescriptor(), group.HasValue)
                        { NonVolatileGroupId = group };
                default:
                    return null;
            }
        }

        /// <summary>The element ReadDescriptor reads back as the same descriptor.</summary>
        public static XElement WriteDescriptor(IParameterDescriptor descriptor)
        {
            var table = descriptor as LookupTableDescriptor;
            if (table != null)
                return new XElement("LookupTable", new XAttribute("Name", table.Name.EscapedName),
                    table.IndexArrayDescriptors.Concat(new[] { table.OutputArrayDescriptor }).Select(WriteDescriptor),
                    table.IsSetting ? new XAttribute("Group", table.OutputArrayDescriptor.NonVolatileGroupId ?? 0) : null);
            var logicManager = descriptor as LogicManagerDescriptor;
            if (logicManager != null)
                return new XElement("LogicManager", new XAttribute("Name", logicManager.Name.EscapedName),
                    logicManager.NonVolatileGroupId.HasValue ? new XAttribute("Group", logicManager.NonVolatileGroupId) : null);
            var parameter = (ParameterDescriptor)descriptor;
            var array = parameter.DataTypeDescriptor as IArrayDescriptor;
            return new XElement(array != null ? "Array" : "Parameter",
                new XAttribute("Name", parameter.Name.EscapedName),
                new XAttribute("Type", array != null ? DeviceDataTypes.First(type => type.Value == array.DeviceDataType).Key : WriteDataType(parameter.DataTypeDescriptor)),
                array != null ? new XAttribute("Size", array.Size) : null,
                Attribute("Address", parameter.Address), Attribute("Group", parameter.NonVolatileGroupId),
                Attribute("Minimum", parameter.Minimum?.Value), Attribute("Maximum", parameter.Maximum?.Value),
                Attribute("Default", parameter.DefaultValue), Attribute("Units", parameter.Units),
                parameter.IsDerived ? new XAttribute("Derived", true) : null);
        }

        static IDataTypeDescriptor ReadDataType(string type)
        {
            switch (type)
            {
                case "Boolean": return new BooleanDescriptor();
                case "String": return new StringDescriptor();
                default:
                    DeviceDataType number = DeviceDataTypes[type];
                    if (number.IsFloat)
                        throw new FormatException("A single parameter cannot be of type " + type);
                    return new IntegerDescriptor(8 * number.ByteCount, number.IsSigned);
            }
        }

        static string WriteDataType(IDataTypeDescriptor dataType)
        {
            var integer = dataType as IntegerDescriptor;
            if (integer != null)
                return (integer.IsSigned ? "Int" : "UInt") + integer.BitCount;
            return dataType is BooleanDescriptor ? "Boolean" : "String";
        }

        static TextValue Text(XElement element, string name)
        {
            var text = (string)element.Attribute(name);
            return text == null ? null : new TextValue(text);
        }

        static RangeLimitDescriptor Limit(XElement element, string name)
        {
            TextValue value = Text(element, name);
            return value == null ? null : new RangeLimitDescriptor(value);
        }

        static XAttribute Attribute(string name, object value)
        {
            return value == null ? null : new XAttribute(name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
