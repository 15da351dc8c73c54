/*
 * Callback signature that delivers one parameter value sample keyed by an integer parameter id.
 */
namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
public delegate void ParameterValueSampleIdDelegate(int paramId, ParameterValueSample parameterValueSample);
}
