namespace BelvoRo.Core.Enumerations
{
    /// <summary>
    /// Static is zero, but the attribute constructor defaults to Dynamic.
    /// </summary>
    public enum DataItemValueUpdateType
    {
        /// <summary>
        /// Indicates a DataPoint that has a single, static, value
        /// </summary>
        Static,

        /// <summary>
        /// Indicates a DataPoint whose value changes in real-time
        /// </summary>
        Dynamic
    }
}
