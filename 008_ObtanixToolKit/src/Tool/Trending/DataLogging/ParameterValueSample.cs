// Written for this build: the ToolKit's own ParameterValueSample, one logged value of a parameter and when it was read, missing from the first commit.
using System;
using Obtanix.Sid;

namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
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
