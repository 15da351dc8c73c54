/*
 * Three availability states of a data interface; NotAvailable is 0.
 */
namespace BelvoRo.Core.Enumerations
{
    public enum DataInterfaceStatus
    {
        NotAvailable,
        Updating,
        Available
    }
}
