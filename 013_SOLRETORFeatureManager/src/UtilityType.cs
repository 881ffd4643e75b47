/*
 * Utility kinds a license can allow; each value is a distinct single bit.
 */
namespace SOLRETOR.FeatureManager
{
    public enum UtilityType
    {
        EldaNix = 1,
        RMLUtility = 2,
        LogUtility = 4,
        TextUtility = 8,
        FTPConnect = 16,
        WebConnect = 32,
        ExcelUtility = 64,
        RSTranslator = 256
    }
}
