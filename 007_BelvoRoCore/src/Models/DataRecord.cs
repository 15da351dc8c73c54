namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Base of every record a DataRecorderModel holds. A record is recorded only while IsValid is
    /// true; Reset clears it.
    /// </summary>
    public abstract class DataRecord
    {
        /// <summary>
        /// Gets whether the record holds a complete sample.
        /// </summary>
        public bool IsValid { get; protected set; }

        /// <summary>
        /// Marks the record as not holding a valid sample.
        /// </summary>
        protected virtual void Reset()
        {
            IsValid = false;
        }
    }
}
