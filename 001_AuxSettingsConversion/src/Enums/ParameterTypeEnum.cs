/*
 * Tells the rev-dash remap how to copy each setting.
 */
namespace AuxSettingsConversion.Enums
{
    public enum ParameterTypeEnum
    {
        Basic,
        Array,
        LookupTable
    }
}
