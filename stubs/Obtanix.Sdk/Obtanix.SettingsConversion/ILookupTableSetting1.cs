// Stands in for the Obtanix SDK (settings-conversion host interface): a lookup table setting with its index arrays.
using System.Collections.Generic;

namespace Obtanix.SettingsConversion
{
    public interface ILookupTableSetting1
    {
        IEnumerable<IBasicSetting1> IndexArray(string indexArrayName);

        IEnumerable<IBasicSetting1> OutputArray();
    }
}
