/*
 * Resolves the license tier from the LicenseTier application setting rather than from a license
 * server. GetActiveTier ignores its set argument and maps the setting's text to the LicenseTier
 * member whose LicenseTierNameAttribute value matches it. GetAllowedUtilities always returns a
 * new, empty list.
 */
using SOLRETOR.LicenseManager.QLM;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace SOLRETOR.LicenseManager
{
    public class DummyLicenseManager : ILicenseManager
    {
        public LicenseTier GetActiveTier(LicenseSet set)
        {
            // A missing key and an empty value both end in the exception below.
            string theLicenseTier = ConfigurationManager.AppSettings["LicenseTier"];

            if (string.IsNullOrEmpty(theLicenseTier))
            {
                throw new Exception("Can not load license tier.");
            }

            return this.GetEnumByStringValueAttribute(theLicenseTier);
        }
        public List<UtitilitiesLicenseType> GetAllowedUtilities()
        {
            return new List<UtitilitiesLicenseType>();
        }

        private LicenseTier GetEnumByStringValueAttribute(string value)
        {
            Type enumType = typeof(LicenseTier);

            foreach (Enum enumerationInstance in Enum.GetValues(enumType))
            {
                LicenseTierNameAttribute[] attributes
                    = (LicenseTierNameAttribute[])enumType.GetField
                    (enumerationInstance.ToString()).GetCustomAttributes
                    (typeof(LicenseTierNameAttribute), false);

                // The first attribute is read without a length check, so every LicenseTier member
                // must carry a LicenseTierNameAttribute, or attributes[0] throws
                // IndexOutOfRangeException; the match is exact and case-sensitive.
                if (attributes[0].Value == value)
                {
                    return (LicenseTier)enumerationInstance;
                }
            }

            throw new ArgumentException("The value '" + value + "' is not supported.");
        }
    }
}
