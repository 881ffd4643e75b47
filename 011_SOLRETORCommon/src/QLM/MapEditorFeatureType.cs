/*
 * Map editor feature kinds, whose values are distinct powers of two.
 */
namespace SOLRETOR.Common.QLM
{
    public enum MapEditorFeatureType
    {
        RML3Full = 1,
        RML3Light = 2,
        RML4Full = 4,
        RML4Light = 8,
        BothFull = 16,
        BothLight = 32
    }
}
