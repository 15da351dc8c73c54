using System;

namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// How a control writes a number.
    /// </summary>
    [Serializable]
    public class NumberFormat
    {
        public enum NumberFormats
        {
            Fixed
        }

        public NumberFormat(NumberFormats format, int decimalPlaces)
        {
        }
    }
}
