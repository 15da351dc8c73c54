using System;

namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
    /// <summary>
    /// Thrown when a data log file was not closed and its recovery file holds samples.
    /// </summary>
    [Serializable]
    public class PartialDataLogFileException : Exception
    {
        public PartialDataLogFileException(string message) : base(message)
        {
        }
    }
}
