/*
 * Flags for separately licensable utilities, one bit each; All has its own bit, 128, instead of
 * combining the others, and InnerLicenseManager removes it from the granted list.
 */
using System;

namespace SOLRETOR.LicenseManager
{
    [Flags]
    public enum UtitilitiesLicenseType
    {
        EldaNix = 1,
        RMLUtility = 2,
        LogUtility = 4,
        TextUtility = 8,
        FTPConnect = 16,
        WebConnect = 32,
        ExcelUtility = 64,
        All = 128,
        RSTranslator = 256
    }
}
