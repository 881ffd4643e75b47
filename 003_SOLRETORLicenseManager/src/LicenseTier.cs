/*
 * Licence tiers as distinct powers of two, each tagged with display text in its LicenseTierName
 * attribute; InnerLicenseManager returns only Free or Enterprise.
 */
namespace SOLRETOR.LicenseManager
{
    public enum LicenseTier
    {
        [LicenseTierName("Free")]
        Free = 1,
        [LicenseTierName("Single User")]
        SingleUser = 2,
        [LicenseTierName("Professional")]
        Professional = 4,
        [LicenseTierName("Enterprise")]
        Enterprise = 8
    }
}
