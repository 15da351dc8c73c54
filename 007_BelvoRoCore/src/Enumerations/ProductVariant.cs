/*
 * Product variants, with Unknown as the zero default value.
 */
namespace BelvoRo.Core.Enumerations
{
    public enum ProductVariant
    {
        Unknown,
        LECMMainEidAux,
        LECMMainAux,
        LECMMainEid,
        LECMMain,
        LECMEID,
        LECMAux
    }
}
