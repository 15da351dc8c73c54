// Written for this build: the ToolKit's own NumberFormat, how a control writes a number, missing from the first commit.
using System;

namespace Obtanix.ToolKit.Tool
{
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
