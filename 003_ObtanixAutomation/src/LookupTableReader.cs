/*
 * Reads lookup table parameter values by specializing ValueReader. The base class is given
 * AddParameter as its callback for turning each name into a LookupTableParameter entry. The
 * overrides build a SettingsSaver that holds only those tables, register each table's descriptor
 * in the ValueStore, and fetch the values through GetLookupTableValues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Obtanix.DataAccess;
using Obtanix.Settings;
using Obtanix.Sid.Descriptors;


namespace Obtanix.Automation
{
    internal class LookupTableReader : ValueReader
    {
        internal LookupTableReader(string[] parameterNames, IParameterDocument parameterDocument, Action valuesRead, IApplicationProtocolFactory applicationProtocolFactory)
            : base(parameterNames, parameterDocument, valuesRead, AddParameter, applicationProtocolFactory)
        {
            Debug.WriteLine("In LookupTableReader.Ctor");
        }

        /// <summary>
        /// Resolves one name. An unknown or non-table name is recorded in errorMsgs and skipped
        /// without throwing. parameters.Add throws if two names resolve to keys that compare equal.
        /// </summary>
        private static void AddParameter(string parameterName, Dictionary<ParameterName, object> parameters, IParameterDocument parameterDocument, IDictionary<string, string> errorMsgs)
        {
            LookupTableParameter parameter = parameterDocument.GetTableParameter(new ParameterName(parameterName));

            if (parameter == null)
            {
                errorMsgs.Add(parameterName, "Lookup table parameter cannot be found or is not a supported type.");
                return;
            }

            parameters.Add(parameter.Name, parameter);
        }

        protected override SettingsSaver GetSettingsSaver(IDictionary parameters, IParameterDocument parameterDocument, IApplicationProtocolFactory applicationProtocolFactory)
        {
            // The table parameters go only into the third list; the other four lists are empty.
            return new SettingsSaver(new ArrayList(), new ArrayList(), parameters.Values, new ArrayList(), new ArrayList(), parameterDocument.Session, applicationProtocolFactory);
        }

        protected override ICollection GetValues(ValueStore valueStore, string[] parameterNames, IDictionary<string, string> errorMsgs)
        {
            // The as cast yields null when the store's result is not an ICollection.
            ICollection values = valueStore.GetLookupTableValues(parameterNames, errorMsgs) as ICollection;
            
            return values;
        }

        protected override void AddSetting(ValueStore valueStore, IDictionary parameters, ParameterName paramName)
        {
            // Relies on AddParameter having stored a LookupTableParameter under each key; any
            // other entry type makes the cast throw.
            valueStore.AddSetting(((LookupTableParameter)parameters[paramName]).Descriptor);
        }
    }
}
