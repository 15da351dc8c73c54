using System;
using Obtanix.Sid;

namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
    /// <summary>
    /// One logged value of a parameter and when it was read.
    /// </summary>
    [Serializable]
    public class ParameterValueSample
    {
        public ParameterValueSample(DateTime time, TextValue value)
        {
            Time = time;
            Value = value;
        }

        public DateTime Time { get; }

        public TextValue Value { get; }
    }
}
