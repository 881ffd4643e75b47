/*
 * Decides whether the product runs at the Enterprise tier or the Free tier by looking up a GUID
 * key in LicenseData.LicenseKeys and comparing its expiry with the current UTC time. The key is
 * read first from the first add element's value attribute in License.Config.xml under a fixed
 * folder in common application data, then from the LicenseExpirationCode app setting.
 * PerformValidation drives both GetActiveTier and GetAllowedUtilities, while
 * GetLicenseExpirationDays follows the same source order to report whole days left. Every method
 * catches its own exceptions and falls back to Free, an empty list, false, 0 or an empty string.
 */
using System;
using System.IO;
using System.Xml;
using System.Configuration;
using System.Collections.Generic;

namespace SOLRETOR.LicenseManager.ILM
{
    public class InnerLicenseManager : ILicenseManager
    {
        /// <summary>
        /// Folder searched for License.Config.xml; it is built by joining strings with a backslash,
        /// so it relies on Windows path separators.
        /// </summary>
        private static readonly string pathToConfig = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\TalsaVelRisk\Configuration\Translator";

        public const string LicenseErrorMessage = "Licensing Error. The License Key is not present or expired";

        /// <summary>
        /// This attribute lets the catch below also take corrupted-state exceptions on .NET
        /// Framework, so any failure while validating yields Free instead of ending the process.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public LicenseTier GetActiveTier(LicenseSet licenseSet)
        {
            try
            {
                if (PerformValidation())
                {
                    return LicenseTier.Enterprise;
                }
                else
                {
                    return LicenseTier.Free;
                }
            }
            catch (Exception)
            {
                return LicenseTier.Free;
            }
        }

        public List<UtitilitiesLicenseType> GetAllowedUtilities()
        {
            List<UtitilitiesLicenseType> result = new List<UtitilitiesLicenseType>();
            try
            {
                if (PerformValidation())
                {
                    List<UtitilitiesLicenseType> result2 = new List<UtitilitiesLicenseType>();
                    // Enum.GetValues lists every member, so a valid licence grants all the single
                    // utilities.
                    UtitilitiesLicenseType[] array = (UtitilitiesLicenseType[])Enum.GetValues(typeof(UtitilitiesLicenseType));
                    foreach (UtitilitiesLicenseType item in array)
                    {
                        result2.Add(item);
                    }

                    // Removing All leaves the eight single-bit utilities, from EldaNix to
                    // RSTranslator.
                    result2.Remove(UtitilitiesLicenseType.All);
                    return result2;
                }
                else
                {
                    // Without a valid licence the caller gets an empty list, not null.
                    return result;
                }
            }
            catch (Exception)
            {
                return result;
            }
        }

        public bool PerformValidation()
        {
            try
            {
                // With a debugger attached, validation passes whatever the key sources hold.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    return true;
                }

                // The data file is tried first, and an expired, unknown or unreadable key there
                // falls through to the app setting, so either source alone is enough.
                if (PerformValidationFromData())
                {
                    return true;
                }

                else if (PerformValidationFromConfig())
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        private bool PerformValidationFromConfig()
        {
            try
            {
                // This is the same setting that GetLicenseExpirationDaysFromConfig reads.
                string getKeyData = ConfigurationManager.AppSettings["LicenseExpirationCode"];

                if (string.IsNullOrEmpty(getKeyData))
                {
                    return false;
                }

                return CheckLicense(getKeyData);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool PerformValidationFromData()
        {
            try
            {
                var licenseKey = GetLicenseKeyFromData();

                if (string.IsNullOrEmpty(licenseKey))
                {
                    return false;
                }

                return CheckLicense(licenseKey);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool CheckLicense(string licenseKeyString)
        {
            try
            {
                // Guid.Parse throws on malformed text, and the catch below turns that into false.
                Guid licenseKey = Guid.Parse(licenseKeyString);
                // The first entry whose Key equals the parsed GUID decides the result, with its
                // Value as the expiry; an expiry at or before the current UTC time counts as
                // expired.
                foreach (var item in LicenseData.LicenseKeys)
                {
                    if (item.Key == licenseKey)
                    {
                        if (item.Value > DateTime.UtcNow)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {

                return false;
            }
        }

        public string GetLicenseExpirationDays()
        {
            try
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    return "365";
                }

                // The file source is read twice here, once to test and once to format; a key whose
                // remaining days round down to 0 is passed over in favour of the config source.
                if (GetLicenseExpirationDaysFromData() > 0)
                {
                    return GetLicenseExpirationDaysFromData().ToString();
                }

                else if (GetLicenseExpirationDaysFromConfig() > 0)
                {
                    return GetLicenseExpirationDaysFromConfig().ToString();
                }

                return "0";
            }
            catch (Exception)
            {
                return "0";
            }

        }

        private int GetLicenseExpirationDaysFromConfig()
        {
            try
            {
                string getKeyData = ConfigurationManager.AppSettings["LicenseExpirationCode"];

                if (string.IsNullOrEmpty(getKeyData))
                {
                    return 0;
                }

                return GetLeftDays(getKeyData);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private int GetLicenseExpirationDaysFromData()
        {
            try
            {
                var licenseKey = GetLicenseKeyFromData();

                if (string.IsNullOrEmpty(licenseKey))
                {
                    return 0;
                }

                return GetLeftDays(licenseKey);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private int GetLeftDays(string licenseKeyString)
        {
            try
            {
                Guid licenseKey = Guid.Parse(licenseKeyString);
                foreach (var item in LicenseData.LicenseKeys)
                {
                    if (item.Key == licenseKey)
                    {
                        if (item.Value > DateTime.UtcNow)
                        {
                            var timespan = item.Value - DateTime.UtcNow;
                            // TimeSpan.Days truncates, so an expiry 1 day 23 hours ahead gives 1,
                            // and one under 24 hours ahead gives 0 even though CheckLicense still
                            // reports that key as valid.
                            return timespan.Days;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }

                return 0;
            }
            catch (Exception)
            {

                return 0;
            }
        }

        private string GetLicenseKeyFromData()
        {
            try
            {
                // The pattern has no wildcards, so it matches only that file name; when the file
                // is absent, fileLink is empty and fileLink[0] throws, which ends in an empty
                // string.
                var fileLink = Directory.GetFiles(pathToConfig, "License.Config.xml");
                XmlDocument doc = new XmlDocument();
                var filePath = Path.Combine(fileLink[0]);
                doc.Load(filePath);

                // Only the first add element counts, and a missing value attribute throws a
                // NullReferenceException that the catch below also handles.
                string getKeyData = doc.GetElementsByTagName("add")[0].Attributes["value"].Value;

                if (string.IsNullOrEmpty(getKeyData))
                {
                    return "";
                }

                return getKeyData;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
