/*
 * Contract for a mutable set of data logs that can also refuse a log's file name change.
 */
using System.Collections.Generic;
using Obtanix.ToolKit.Tool.Trending.DataLogging;

namespace Obtanix.ToolKit.Tool
{
public interface IDataLogStore
{
    List<DataLog> DataLogs { get; }
    void Remove(DataLog dataLog);
    void Add(DataLog dataLog);
    bool AllowDataLogFileNameChange(DataLog newFileNameDataLog, string fileName);
}
}
