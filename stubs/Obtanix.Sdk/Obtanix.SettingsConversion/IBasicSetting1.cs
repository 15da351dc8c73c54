// Stands in for the Obtanix SDK (settings-conversion host interface): one setting value.
using System;

namespace Obtanix.SettingsConversion
{
    public interface IBasicSetting1
    {
        IConvertible Value { get; }
    }
}
