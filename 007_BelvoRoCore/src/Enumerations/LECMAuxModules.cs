/*
 * No auxiliary module, or Aux01 or Aux02; None is 0.
 */
namespace BelvoRo.Core.Enumerations
{
    public enum LECMAuxModules
    {
        None,
        Aux01,
        Aux02
    }
}
