/*
 * Validates the product license through a QlmLicense object, keeping keys in the registry and
 * caching the time of the last successful server check so the web-service check runs only when
 * that record is older than 24 hours or was saved for other keys or another computer.
 * ValidateLicenseAtStartup reads the stored keys, asks GetTimeSinceLastValidation whether the
 * cached check still holds, then calls ValidateLicense. ValidateLicense reads the local status
 * flags, optionally confirms activation and revocation with the server, rejects one license type,
 * stores the keys on success and refreshes the cached timestamp only after a server check.
 */
using Microsoft.Win32;
using QlmLicenseLib;
using SOLRETOR.Common.Helpers;
using SOLRETOR.LicenseManager.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SOLRETOR.Common.QLM
{
    public class LicenseValidator
    {
        #region Constants

        /// <summary>
        /// Used as the activation key when the registry holds neither key; derived classes can
        /// assign it.
        /// </summary>
        protected string defaultTrialKey = String.Empty;

        private const string ENCRYPTING_KEY = "<ENCRYPTING_KEY>";

        private const string VALIDATION_KEY_PATH = @"SOFTWARE\SelvoTia\LicenseManagement";
        private const string VALIDATION_DATE_KEY_NAME = "ValidationData";
        #endregion

        #region Fields

        protected QlmLicense license;
        protected string activationKey;
        protected string computerKey;
        protected bool isEvaluation;
        protected bool evaluationExpired;
        /// <summary>
        /// -1 means no day count is known; it is set from DaysLeft only for an unexpired evaluation
        /// license.
        /// </summary>
        protected int evaluationRemainingDays = -1;


        /// <summary>
        /// A cached server check younger than this lets ValidateLicense run without contacting the
        /// server.
        /// </summary>
        private TimeSpan LICENSE_VALIDATION_TIME = new TimeSpan(24, 0, 0);
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseValidator()
        {
            license = new QlmLicense();
            // Keys are kept in the registry, and DefaultWebServiceUrl set below is the server used
            // by the activation and revocation checks.
            license.StoreKeysLocation = EStoreKeysTo.eRegistry;
            license.BackwardCompatible = true;

            license.DefineProduct(5, "RS Translator, Map Editor and Utilities", 2, 1, "", "<PRODUCT_GUID>");

            license.PublicKey = "<QLM_PUBLIC_KEY>";
            license.CommunicationEncryptionKey = "<QLM_COMMUNICATION_ENCRYPTION_KEY>";
            license.DefaultWebServiceUrl = "http://quicklicensemanager.com/selvotia/qlm/qlmservice.asmx";
        }
        /// <summary>
        /// Validates if license was validated within defined time-interval
        /// </summary>
        /// <param name="computerID">Computer ID</param>
        /// <param name="needsActivation">Needs activation?</param>
        /// <param name="returnMsg">Message</param>
        /// <returns>True if license is valid, otherwise false</returns>
        public virtual bool ValidateLicenseAtStartup(string computerID, ref bool needsActivation, ref string returnMsg)
        {
            returnMsg = String.Empty;
            needsActivation = false;

            // Passes the fields by reference, so afterwards ActivationKey and ComputerKey show the
            // stored keys; a field keeps its earlier value when the registry has none for it.
            GetActivationAndComputerKeys(ref activationKey, ref computerKey);

            var needCheck = true;

            // Example: a server check 23 hours ago for the same keys and computer gives needCheck
            // false; 25 hours, a key change or no record gives true.
            if(GetTimeSinceLastValidation(computerID) < LICENSE_VALIDATION_TIME)
            {
                needCheck = false;
            }

            return ValidateLicense(activationKey, computerKey, computerID, needCheck, ref needsActivation, ref returnMsg);
        }

        public TimeSpan GetTimeSinceLastValidation(string computerID)
        {
            string activKey = string.Empty;
            string computeKey = string.Empty;
            // Reads the keys afresh into locals rather than the fields, so the comparison is
            // against what the registry holds now.
            GetActivationAndComputerKeys(ref activKey, ref computeKey);

            DateTime date = DateTime.Now;
            string computerE = string.Empty;
            string actKeyE = string.Empty;
            string computeKeyE = string.Empty;

            // A missing or unreadable record, or one saved for other keys or another computer,
            // returns TimeSpan.MaxValue, which is never below the 24-hour window.
            if(!GetValidationDate(ref date, ref actKeyE, ref computeKeyE, ref computerE) ||
                actKeyE != activKey || computeKeyE != computeKey || computerE != computerID)
            {
                return TimeSpan.MaxValue;
            }
            return DateTime.Now - date;
        }

        public virtual bool ValidateFeature(int featureSet, int feature)
        {
            // Asks the QlmLicense whether feature number feature of set featureSet is enabled;
            // virtual, so a derived class can override it.
            return license.IsFeatureEnabledEx(featureSet, feature);
        }

        /// <summary>
        /// Validates licence
        /// </summary>
        /// <param name="activationKey">Activation key</param>
        /// <param name="computerKey">Computer key</param>
        /// <param name="computerID">Computer ID</param>
        /// <param name="needsActivation">Needs activation?</param>
        /// <param name="returnMsg">Message</param>
        /// <returns>True if license is valid, otherwise false</returns>
        public virtual bool ValidateLicense(string activationKey, string computerKey, string computerID,
            bool needServerCheck,
            ref bool needsActivation, ref string returnMsg)
        {
            bool result = false;
            // Outputs are reset before anything can fail, so the properties never carry results
            // from an earlier call.
            needsActivation = false;
            isEvaluation = false;
            evaluationExpired = false;
            evaluationRemainingDays = -1;

            string key = computerKey;

            try
            {
                // The computer key is preferred and the activation key used only when it is empty;
                // with neither, the method returns false without calling the license library.
                if (String.IsNullOrEmpty(key))
                {
                    key = activationKey;
                    if (String.IsNullOrEmpty(key))
                        return false;
                }

                // ValidateLicenseEx fills returnMsg; GetStatus then gives a bit set of
                // ELicenseStatus flags tested below in order: failure flags, then evaluation, then
                // plain valid. If none matches, result stays false.
                returnMsg = license.ValidateLicenseEx(key, computerID);

                // Get status
                int iStatus = (int)license.GetStatus();

                // isn't valid because of these situations:
                if (IsTrue(iStatus, (int)ELicenseStatus.eInvalidLicense)
                    || IsTrue(iStatus, (int)ELicenseStatus.eLicenseBlackListed)
                    || IsTrue(iStatus, (int)ELicenseStatus.eInvalidComputer)
                    || IsTrue(iStatus, (int)ELicenseStatus.eLicenseRevoked)
                    || IsTrue(iStatus, (int)ELicenseStatus.eRevokationServerError)
                    || IsTrue(iStatus, (int)ELicenseStatus.eInvalidEnvironmentType))
                {
                    result = false;
                }
                // evaluation check
                else if (IsTrue(iStatus, (int)ELicenseStatus.eEvaluation))
                {
                    isEvaluation = true;

                    // expired?
                    if (IsTrue(iStatus, (int)ELicenseStatus.eLicenseExpired))
                    {
                        result = false;
                        evaluationExpired = true;
                    }
                    else
                    {
                        result = true;
                        evaluationRemainingDays = license.DaysLeft;
                    }
                }
                // is valid license in other cases
                else if (IsTrue(iStatus, (int)ELicenseStatus.eValidLicense))
                {
                    result = true;
                }

                // Not activated or revoked
                if(needServerCheck)
                {
                    if (!license.IsLicenseKeyActivated(license.DefaultWebServiceUrl, activationKey, computerID, ref returnMsg)
                    || license.IsLicenseKeyRevoked(license.DefaultWebServiceUrl, activationKey))
                    {
                        needsActivation = true;
                        result = false;

                        license.DeleteKeys();
                    }
                }

                if (result)
                {
                    // Is valid license must be perpetual
                    if (license.LicenseType == (ELicenseType.eTimeBased | ELicenseType.eFloatingTimeBased))
                    {
                        needsActivation = true;
                        result = false;
                    }
                    // store keys in registry if license is valid
                    else
                    {
                        license.StoreKeys(activationKey, computerKey);
                    }
                }

                // The timestamp moves only after a successful server check, so offline passes
                // inside the window do not extend it and the next server check is due 24 hours
                // after the last one.
                if(result && needServerCheck)
                {
                    SaveValidationDate(activationKey, computerKey, computerID);
                }

                return result;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception carrying only the original message,
                // without its type or stack trace.
                throw new Exception("Error in ValidateLicense: " + ex.Message);
            }
        }


        /// <summary>
        /// Deletes license keys placed in registry
        /// </summary>
        public virtual void DeleteKeys()
        {
            license.DeleteKeys();
        }

        /// <summary>
        /// Returns true if nVal1 includes nVal2
        /// </summary>
        /// <param name="nVal1">nVal1</param>
        /// <param name="nVal2">nVal2</param>
        private bool IsTrue(int nVal1, int nVal2)
        {
            // True when the masked value equals either operand: 6 and 2 give 2, equal to nVal2, so
            // true; 4 and 2 give 0, so false; an nVal1 of 0 gives 0, equal to nVal1, so true for
            // any nVal2.
            return (((nVal1 & nVal2) == nVal1) || ((nVal1 & nVal2) == nVal2)) ? true : false;
        }

        /// <summary>
        /// Returns activation and computer keys stored in registry
        /// </summary>
        /// <param name="actKey">Activation key</param>
        /// <param name="compKey">Computer key</param>
        private void GetActivationAndComputerKeys(ref string actKey, ref string compKey)
        {
            string activKey = string.Empty;
            string computeKey = string.Empty;
            // Registry values replace the arguments only when non-empty; if both end up empty, the
            // activation key becomes defaultTrialKey.
            license.ReadKeys(ref activKey, ref computeKey);
            if (!String.IsNullOrEmpty(activKey))
                actKey = activKey;
            if (!String.IsNullOrEmpty(computeKey))
                compKey = computeKey;

            if(string.IsNullOrEmpty(actKey) && string.IsNullOrEmpty(compKey))
            {
                actKey = defaultTrialKey;
            }
        }

        private void SaveValidationDate(string activationKey, string computerKey, string computerID)
        {
            DateTime date = DateTime.Now;
            // en-US is used here and in GetValidationDate so the date text round-trips whatever
            // the user's regional settings.
            CultureInfo enUsCulture = new CultureInfo("en-US");

            string dateString = date.ToString(enUsCulture);

            // Four comma-separated fields (date, activation key, computer key, computer ID),
            // encrypted to a hex string before it goes to the registry.
            string rawValue = string.Format("{0},{1},{2},{3}", dateString, activationKey, computerKey, computerID);

            string registerValue = TeaCryptoHelper.EncryptStringToHexString(rawValue, ENCRYPTING_KEY);

            WriteRegistryValue(registerValue);
        }

        private bool GetValidationDate(ref DateTime date, ref string activationKey, ref string computerKey, ref string computerID)
        {
            try
            {
                string registerValueCrypted = ReadRegistryValue();

                string registerValue = TeaCryptoHelper.DecryptHexStringToString(registerValueCrypted, ENCRYPTING_KEY);

                List<string> valueElements = new List<string>(registerValue.Split(','));

                CultureInfo enUsCulture = new CultureInfo("en-US");

                // Exactly four fields are required, so a comma inside any key or ID breaks the
                // split and the record counts as absent; the en-US date text itself has no comma.
                if (valueElements.Count != 4)
                    return false;

                date = DateTime.Parse(valueElements[0], enUsCulture);
                activationKey = valueElements[1];
                computerKey = valueElements[2];
                computerID = valueElements[3];

                return true;
            }
            catch (Exception)
            {
                // Any failure, from reading through decryption to date parsing, counts as no
                // record.
                return false;
            }
        }

        private void WriteRegistryValue(string registerValueCrypted)
        {
            // Opens the per-user key for writing and creates it when absent; each save overwrites
            // the single value.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(VALIDATION_KEY_PATH, true);

            if (regKey == null)
            {
                regKey = Registry.CurrentUser.CreateSubKey(VALIDATION_KEY_PATH);
            }

            regKey.SetValue(VALIDATION_DATE_KEY_NAME, registerValueCrypted);
            regKey.Close();
           
        }

        private string ReadRegistryValue()
        {
            // Returns null when the key or the value is missing, otherwise the stored text.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(VALIDATION_KEY_PATH);

            if (regKey == null)
            {
                return null;
            }

            var val = regKey.GetValue(VALIDATION_DATE_KEY_NAME);

            regKey.Close();

            if(val == null)
            {
                return null;
            }

            return val.ToString();
        }
        #region Properties

        /// <summary>
        /// Results of the last ValidateLicenseAtStartup or ValidateLicense call; within this class
        /// the two key properties change only through ValidateLicenseAtStartup.
        /// </summary>
        public string ActivationKey { get { return activationKey; } }
        public string ComputerKey { get { return computerKey; } }
        public bool IsEvaluation { get { return isEvaluation; } }
        public bool EvaluationExpired { get { return evaluationExpired; } }
        public int EvaluationRemainingDays { get { return evaluationRemainingDays; } }
        public QlmLicense QlmLicense { get { return license; } }

        #endregion
    }
}
