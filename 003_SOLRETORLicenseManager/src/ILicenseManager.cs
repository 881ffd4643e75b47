/*
 * Contract callers use to ask for the active licence tier and the utilities it unlocks.
 */
using System.Collections.Generic;

namespace SOLRETOR.LicenseManager
{
    public interface ILicenseManager
    {
        LicenseTier GetActiveTier(LicenseSet licenseSet);

        List<UtitilitiesLicenseType> GetAllowedUtilities();

    }
}
