/*
 * Writes lookup table values by specializing ValueWriter. AddParameters walks the parameter names
 * alongside the values list and converts each LookupTableValue's output and index arrays into
 * culture-formatted TextValue objects. It then registers each parameter and its setting in the
 * ValueStore. A parameter whose setting is rejected is removed again, and the error is recorded.
 * GetDeviceSettings builds settings in which only the lookup table dictionary has entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Obtanix.DataAccess;
using Obtanix.Settings;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Automation
{
    internal class LookupTableWriter : ValueWriter
    {
        internal LookupTableWriter(string[] parameterNames, IList values, IParameterDocument parameterDocument, Action valuesWritten, CultureInfo cultureInfo, IApplicationProtocolFactory applicationProtocolFactory)
            :base(parameterNames, values, parameterDocument, valuesWritten, AddParameters, cultureInfo, applicationProtocolFactory)
        {
            Debug.WriteLine("In LookupTableWriter.Ctor");
        }

        private static void AddParameters(string[] parameterNames, IList values, Dictionary<ParameterName, object> parameters, IParameterDocument parameterDocument,
            CultureInfo cultureInfo, ValueStore valueStore, IDictionary<string, string> errorMsgs)
        {
            // index keeps values aligned with parameterNames. It is incremented on the skip path
            // too, so names[i] always pairs with values[i].
            int index = 0;

            foreach (string paramName in parameterNames)
            {
                LookupTableParameter parameter = parameterDocument.GetTableParameter(new ParameterName(paramName));
                if (!IsValidParameter(parameter, paramName, errorMsgs))
                {
                    index++;
                    continue;
                }

                // values[index] must be a LookupTableValue with non-null OutputArray and
                // IndexArray, or the conversions below throw.
                LookupTableValue tableValue = values[index] as LookupTableValue;
                // Each output value is formatted with the caller's culture. For example, {1.5, 2}
                // under de-DE becomes {"1,5", "2"}.
                TextValue data = new TextValue(tableValue.OutputArray.Select(datum => Convert.ToString(datum, cultureInfo)).ToArray(), cultureInfo);
                
                List<TextValue> indexValues = new List<TextValue>();

                IConvertible[][] indecies = tableValue.IndexArray;
                foreach (IConvertible[] indexRow in indecies)
                {
                    // Each index row becomes its own TextValue, and the rows keep their original
                    // order.
                    TextValue indexValue = new TextValue(indexRow.Select(datum => Convert.ToString(datum, cultureInfo)).ToArray(), cultureInfo);
                    indexValues.Add(indexValue);
                }

                AddParameter(parameter, parameterDocument, data, indexValues.ToArray(), parameters, valueStore, errorMsgs);
                index++;
            }
        }

        /// <summary>
        /// A null lookup records an error under the caller's name and returns false.
        /// </summary>
        private static bool IsValidParameter(LookupTableParameter parameter, string paramName, IDictionary<string, string> errorMsgs)
        {
            if (parameter == null)
            {
                errorMsgs.Add(paramName, "Parameter cannot be found or is not a supported type.");
                return false;
            }

            return true;
        }

        private static void AddParameter(LookupTableParameter parameter, IParameterDocument parameterDocument, TextValue value, TextValue[] indexValues,
            IDictionary<ParameterName, object> parameters, ValueStore valueStore, IDictionary<string, string> errorMsgs)
        {
            // The parameter is added before its setting, so RemoveParameter can reverse the add if
            // the store rejects the values.
            parameters.Add(parameter.Name, parameter);

            if (!AddSetting(parameter.Descriptor, value, indexValues, valueStore, errorMsgs))
            {
                RemoveParameter(parameter, parameterDocument, parameters);
            }
        }

        private static bool AddSetting(LookupTableDescriptor descriptor, TextValue outputValue, IList<TextValue> indexValues, ValueStore valueStore, IDictionary<string, string> errorMsgs)
        {
            try
            {
                valueStore.AddSetting(descriptor, outputValue, indexValues);
            }
            catch (Exception ex)
            {
                // The error is keyed by the descriptor's escaped name, which can differ from the
                // name the caller passed.
                errorMsgs.Add(descriptor.Name.EscapedName, ex.Message);
                return false;
            }

            return true;
        }

        private static void RemoveParameter(LookupTableParameter parameter, IParameterDocument parameterDocument, IDictionary<ParameterName, object> parameters)
        {
            parameters.Remove(parameter.Name);
        }

        protected override bool IsBaseParameter(IParameter param, out IParameter derivedParameter, IDictionary<ParameterName, object> parameters)
        {
            // Lookup tables do not need a check for the derived parameter
            derivedParameter = param;
            // Always reports "not a base parameter" and hands the same parameter back as the
            // derived one.
            return false;
        }
        
        protected override DeviceSettings GetDeviceSettings(IDictionary parameters, IParameterDocument parameterDocument, IApplicationProtocolFactory applicationProtocolFactory)
        {
            // One empty dictionary instance is shared by every non-table slot; only parameters
            // holds entries.
            Dictionary<ParameterName, object> empty = new Dictionary<ParameterName, object>();
            return new DeviceSettings(parameterDocument, empty, empty, parameters,
                empty, empty, parameterDocument.SidDocument, new SettingsSaver(new ArrayList(), new ArrayList(), parameters.Values, new ArrayList(), new ArrayList(),
                    parameterDocument.Session, applicationProtocolFactory));
        }

    }
}
