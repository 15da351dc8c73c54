using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;

namespace Obtanix.Automation
{
    internal class ValueStore
    {
        /// <summary>The arrays of a lookup table (index arrays, then output), or the one value of another setting; null when not read.</summary>
        private readonly Dictionary<ParameterName, TextValue[]> _values = new Dictionary<ParameterName, TextValue[]>();
        private readonly Dictionary<ParameterName, DateTime> _timeStamps = new Dictionary<ParameterName, DateTime>();

        /// <summary>A setting whose value could not be read.</summary>
        internal void AddSetting(IParameterDescriptor descriptor)
        {
            _values[descriptor.Name] = null;
            _timeStamps[descriptor.Name] = DateTime.Now;
        }

        internal void AddSetting(IParameterDescriptor descriptor, TextValue value)
        {
            _values[descriptor.Name] = new[] { value };
            _timeStamps[descriptor.Name] = DateTime.Now;
        }

        /// <summary>
        /// A lookup table's value; refused (ArgumentException) unless there is one array per index array of the
        /// table, each of the array's size, with elements of its type.
        /// </summary>
        internal void AddSetting(LookupTableDescriptor descriptor, TextValue outputValue, IList<TextValue> indexValues)
        {
            if (indexValues.Count != descriptor.IndexArrayDescriptors.Count)
            {
                throw new ArgumentException(string.Format("{0} has {1} index arrays; {2} were given.", descriptor.Name.DisplayName, descriptor.IndexArrayDescriptors.Count, indexValues.Count));
            }

            TextValue[] arrays = indexValues.Concat(new[] { outputValue }).ToArray();
            ParameterDescriptor[] arrayDescriptors = descriptor.IndexArrayDescriptors.Concat(new[] { descriptor.OutputArrayDescriptor }).ToArray();
            for (int i = 0; i < arrays.Length; i++)
            {
                var arrayDescriptor = (IArrayDescriptor)arrayDescriptors[i].DataTypeDescriptor;
                if (arrays[i].Elements.Length != arrayDescriptor.Size)
                {
                    throw new ArgumentException(string.Format("{0} has {1} elements; {2} were given.", arrayDescriptors[i].Name.DisplayName, arrayDescriptor.Size, arrays[i].Elements.Length));
                }

                try
                {
                    arrayDescriptor.WriteValueToStream(arrays[i], new MemoryDataStream(false, true));
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    throw new ArgumentException(string.Format("{0} is not valid for {1}.", arrays[i], arrayDescriptors[i].Name.DisplayName));
                }
            }

            _values[descriptor.Name] = arrays;
            _timeStamps[descriptor.Name] = DateTime.Now;
        }

        /// <summary>The stored value's arrays (see _values); null when it was not read or not stored.</summary>
        internal TextValue[] GetValues(ParameterName name)
        {
            TextValue[] values;
            return _values.TryGetValue(name, out values) ? values : null;
        }

        /// <summary>
        /// One LookupTableValue per name, in order: the error recorded for the name, else the stored table (numbers
        /// as doubles), else an error that it was not read.
        /// </summary>
        internal List<LookupTableValue> GetLookupTableValues(string[] parameterNames, IDictionary<string, string> errorMsgs)
        {
            var values = new List<LookupTableValue>();
            foreach (string parameterName in parameterNames)
            {
                var name = new ParameterName(parameterName);
                TextValue[] arrays = GetValues(name);
                DateTime timeStamp;
                _timeStamps.TryGetValue(name, out timeStamp);
                string error;
                if (errorMsgs.TryGetValue(parameterName, out error) || arrays == null)
                {
                    values.Add(new LookupTableValue(timeStamp, error ?? "The value could not be read.", null, null));
                    continue;
                }

                values.Add(new LookupTableValue(timeStamp, string.Empty,
                    arrays.Take(arrays.Length - 1).Select(ToConvertibles).ToArray(), ToConvertibles(arrays[arrays.Length - 1])));
            }

            return values;
        }

        private static IConvertible[] ToConvertibles(TextValue array)
        {
            return array.Elements.Select(element =>
            {
                double number;
                return double.TryParse(element.AsString(), NumberStyles.Float, element.Culture, out number) ? (IConvertible)number : element.AsString();
            }).ToArray();
        }
    }
}
