// Stands in for the Obtanix SDK (settings-conversion host interface): an array setting, walked element by element.
using System.Collections.Generic;

namespace Obtanix.SettingsConversion
{
    public interface IArraySetting1 : IEnumerable<IBasicSetting1>
    {
    }
}
