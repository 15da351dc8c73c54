using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obtanix.DataAccess;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Automation
{
    internal class SettingsSaver
    {
        private readonly Queue<IParameter> _pending;
        private readonly ISession _session;

        /// <summary>
        /// The settings to read: single parameters, arrays, lookup tables, logic managers and structures. Only
        /// values a device reports (single parameters, arrays, lookup tables) can be read.
        /// </summary>
        internal SettingsSaver(ICollection parameters, ICollection arrays, ICollection lookupTables, ICollection logicManagers,
                               ICollection structures, ISession session, IApplicationProtocolFactory applicationProtocolFactory)
        {
            _pending = new Queue<IParameter>(new[] { parameters, arrays, lookupTables, logicManagers, structures }.SelectMany(settings => settings.Cast<IParameter>()));
            _session = session;
        }

        internal ValueStore File { get; set; }

        /// <summary>
        /// Starts reading the next setting; settingSaved is told when it is in File, or that it could not be read.
        /// False when no setting is left.
        /// </summary>
        internal bool SaveNextSetting(Action<bool, ParameterName> settingSaved)
        {
            if (_pending.Count == 0)
            {
                return false;
            }

            IParameter next = _pending.Dequeue();
            var table = next as LookupTableParameter;
            IBasicOrArrayParameter[] parts = table != null ? table.Value.Arrays : new[] { next as IBasicOrArrayParameter };
            if (!_session.IsConnected || parts[0] == null)
            {
                settingSaved(false, next.Name);
                return true;
            }

            int remaining = parts.Length;
            foreach (IBasicOrArrayParameter part in parts)
            {
                Action<IUpdateValue> updated = null;
                updated = value =>
                {
                    part.ValueUpdated -= updated;
                    if (--remaining > 0)
                    {
                        return;
                    }

                    if (table != null)
                    {
                        File.AddSetting(table.Descriptor, table.OutputArray.TextValue, table.IndexArrays.Select(index => index.TextValue).ToList());
                    }
                    else
                    {
                        File.AddSetting(part.Descriptor, part.TextValue);
                    }

                    settingSaved(true, next.Name);
                };
                part.SubscribeValueUpdatedNoImmediateCallback(updated);
                part.UpdateValue();
            }

            return true;
        }
    }
}
