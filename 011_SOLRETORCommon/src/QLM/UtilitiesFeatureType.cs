/*
 * Utility feature kinds, each value a distinct power of two from 1 to 128.
 */
namespace SOLRETOR.Common.QLM
{
    public enum UtilitiesFeatureType
    {
        EldaNix = 1,
        RSRMLUtility = 2,
        RSLogUtility = 4,
        RSTextUtility = 8,
        PrinoVia = 16,
        IxlaBex = 32,
        RSExcelUtility = 64,
        AllUtilities = 128
    }
}
