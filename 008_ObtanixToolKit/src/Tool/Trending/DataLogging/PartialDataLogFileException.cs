// Written for this build: the ToolKit's own PartialDataLogFileException, thrown when a data log file was not closed and its recovery file holds samples, missing from the first commit.
using System;

namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
    [Serializable]
    public class PartialDataLogFileException : Exception
    {
        public PartialDataLogFileException(string message) : base(message)
        {
        }
    }
}
