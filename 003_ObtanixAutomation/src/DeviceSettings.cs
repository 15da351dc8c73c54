using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obtanix.DataAccess;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Automation
{
    internal class DeviceSettings
    {
        private readonly Queue<IParameter> _pending;

        /// <summary>
        /// The device's settings to write, by name: single parameters, arrays, lookup tables, logic managers and
        /// structures. Writing needs neither the SID nor the saver that reads the same settings back.
        /// </summary>
        internal DeviceSettings(IParameterDocument parameterDocument, IDictionary parameters, IDictionary arrays, IDictionary lookupTables,
                                IDictionary logicManagers, IDictionary structures, ISidDocument sidDocument, SettingsSaver settingsSaver)
        {
            _pending = new Queue<IParameter>(new[] { parameters, arrays, lookupTables, logicManagers, structures }.SelectMany(settings => settings.Values.Cast<IParameter>()));
        }

        /// <summary>
        /// Starts writing the next setting's value from values; settingWritten tells whether the device took it. False
        /// when no setting is left.
        /// </summary>
        internal bool WriteNextSetting(ValueStore values, Action<bool, ParameterName> settingWritten)
        {
            if (_pending.Count == 0)
            {
                return false;
            }

            IParameter next = _pending.Dequeue();
            TextValue[] stored = values.GetValues(next.Name);
            var table = next as LookupTableParameter;
            IBasicOrArrayParameter[] parts = table != null ? table.Value.Arrays : new[] { next as IBasicOrArrayParameter };
            if (stored == null || parts[0] == null)
            {
                settingWritten(false, next.Name);
                return true;
            }

            int remaining = parts.Length;
            bool succeeded = true;
            WriteFinishedDelegate partWritten = written =>
            {
                succeeded &= written;
                if (--remaining == 0)
                {
                    settingWritten(succeeded, next.Name);
                }
            };
            for (int i = 0; i < parts.Length; i++)
            {
                var array = parts[i] as IArrayParameter;
                if (array != null)
                {
                    array.WriteValues(0, stored[i].Elements, partWritten, 250);
                }
                else
                {
                    ((IBasicParameter)parts[i]).WriteValue(stored[i], partWritten, 250, null);
                }
            }

            return true;
        }
    }
}
