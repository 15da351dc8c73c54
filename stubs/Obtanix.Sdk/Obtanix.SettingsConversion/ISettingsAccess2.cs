// Stands in for the Obtanix SDK (settings-conversion host interface): the source settings and the converted target settings.
using System;
using System.Collections.Generic;

namespace Obtanix.SettingsConversion
{
    public interface ISettingsAccess2
    {
        IEnumerable<string> SourceSettingNames { get; }

        IBasicSetting1 SourceBasicSetting(string name);

        IArraySetting1 SourceArraySetting(string name);

        ILookupTableSetting1 SourceLookupTableSetting(string name);

        void AddTargetBasicSetting(string name, IConvertible value);

        void AddTargetArraySetting(string name, List<IConvertible> values);

        void AddTargetLookupTableSetting(string name, List<IConvertible> outputValues, Dictionary<string, IEnumerable<IConvertible>> indexArrays);
    }
}
