/*
 * Selects between the MapEditor and Utilities feature sets, numbered 0 and 1.
 */
namespace SOLRETOR.Common.QLM
{
    public enum RMLFeatureSet
    {
        MapEditor = 0,
        Utilities = 1
    }
}
