namespace Obtanix.Automation
{
    /// <summary>
    /// A value read from a device (Value, LookupTableValue).
    /// </summary>
    public interface IValue
    {
    }
}
