/*
 * Status of a data item's value; Unknown is the zero default.
 */
namespace BelvoRo.Core.Enumerations
{
    public enum DataItemValueStatus
    {
        Unknown,
        ReadError,
        WriteError,
        Valid
    }
}
