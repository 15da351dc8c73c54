/*
 * Callback signature that delivers one parameter value sample keyed by tool parameter name.
 */
namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
using Obtanix.DataAccess;

public delegate void ParameterValueSampleDelegate(ToolParameterName name, ParameterValueSample parameterValueSample);
}
