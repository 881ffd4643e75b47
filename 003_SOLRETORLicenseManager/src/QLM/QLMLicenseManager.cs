using QlmLicenseLib;
using SOLRETOR.LicenseManager.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using System.Security.AccessControl;

namespace SOLRETOR.LicenseManager.QLM
{
    /// <summary>
    /// Responsible for handling all methods in the appplication pertaining to QLM
    /// licensing.
    ///
    /// Implements the <see cref="SOLRETOR.LicenseManager.ILicenseManager" />
    /// </summary>
    /// <seealso cref="SOLRETOR.LicenseManager.ILicenseManager" />
    public class QLMLicenseManager : ILicenseManager
    {
        protected QlmLicense license;
        protected string activationKey;
        protected string computerKey;
        protected bool isEvaluation;
        protected bool evaluationExpired;

        /// <summary>
        /// Gets the default trial key.
        /// </summary>
        protected string defaultTrialKey = string.Empty;

        protected int evaluationRemainingDays = -1;

        // Encrypting key for ValidationDate constructing.
        private const string ENCRYPTING_KEY = @"ENCRYPTING_KEY_PLACEHOLDER";

        /// <summary>
        /// key path in registry for validation date and keys
        /// </summary>
        private const string VALIDATION_KEY_PATH = @"SOFTWARE\SelvoTia\LicenseManagement";

        /// <summary>
        /// registry key for validation date
        /// </summary>
        private const string VALIDATION_DATE_KEY_NAME = "FeatureManager";

        /// <summary>
        /// registry key for QLM response
        /// </summary>
        private const string QLM_RESPONSE_KEY_NAME = "QLMResponse";

        // License validation interval.
        private TimeSpan LICENSE_VALIDATION_TIME = new TimeSpan(24, 0, 0);

        // The lowest possible license tier value. Used when validation fails.
        private const LicenseTier THE_LOWEST_POSSIBLE_LICENSE_TIER = LicenseTier.Free;

        // Holds the QLM part of License Manager response.
        private QLMResponse qlmResponse = null;

        // Used for locking in the double-checked locking pattern.
        private static object syncRoot = new Object();

        // Holds the instance of the license manager (singleton pattern).
        private static volatile QLMLicenseManager instance;

        /// <summary>
        /// Gets the QLM License Manager instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static QLMLicenseManager Instance
        {
            get
            {
                // lazy instantiant
                if (instance == null)
                {
                    // The volatile field plus the second null check inside the lock ensure only
                    // one instance is built when threads race on first access.
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new QLMLicenseManager();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets the QLM license.
        /// </summary>
        /// <value>
        /// The QLM license.
        /// </value>
        public QlmLicense QlmLicense
        {
            get { return license; }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="QLMLicenseManager"/> class from being created.
        /// </summary>
        private QLMLicenseManager()
        {
            license = new QlmLicense();
            license.StoreKeysLocation = EStoreKeysTo.QSTORE_REGISTRY;

            // set backward compatibility for older licenses
            license.BackwardCompatible = true;

            license.DefineProduct(5, "RS Software Tiers 1",
                                  2, 7,
                                  "", "{00000000-0000-0000-0000-000000000000}");

            license.PublicKey = @"PUBLIC_KEY_PLACEHOLDER";
            license.CommunicationEncryptionKey = @"COMMUNICATION_ENCRYPTION_KEY_PLACEHOLDER";
            license.DefaultWebServiceUrl = @"http://quicklicensemanager.com/selvotia/qlm/qlmservice.asmx";
        }

        #region SOLRETOR.LicenseManager.ILicenseManager methods

        /// <summary>
        /// Active the application at the license tier level.
        /// </summary>
        /// <param name="licenseSet">Specify the part of application to be active / licensed.</param>
        [HandleProcessCorruptedStateExceptions]
        public LicenseTier GetActiveTier(LicenseSet licenseSet)
        {
            try
            {
                // The stored response can be null when nothing was saved or it failed to load.
                // That case is treated the same as an invalid license.
                if (!PerformValidation() || qlmResponse == null)
                    return LicenseTier.Free;

                if (qlmResponse.AllowedRMLModes.Contains(licenseSet))
                    return qlmResponse.AllowedLicenseTier;
                else
                    return LicenseTier.Free;
            }
            catch (Exception)
            {
                return LicenseTier.Free;
            }
        }

        /// <summary>
        /// Active the application's utilities at the license level.
        /// </summary>
        /// <returns>List of valid utitilities on the current License.</returns>
        public List<UtitilitiesLicenseType> GetAllowedUtilities()
        {
            List<UtitilitiesLicenseType> res = new List<UtitilitiesLicenseType>();
            try
            {
                if (!PerformValidation() || qlmResponse == null)
                    return res;
                return qlmResponse.AllowedUtilities;
            }
            catch (Exception)
            {
                return res;
            }
        }

        private bool PerformValidation()
        {
            bool needActivation = false;
            string returnMsg = string.Empty;

            // Validate License
            if (!ValidateLicenseWithTimeCheck(Environment.MachineName, ref needActivation, ref returnMsg))
                return false;

            return true;
        }

        #endregion SOLRETOR.LicenseManager.ILicenseManager methods

        /// <summary>
        /// Validates License with cheking needed for server access.
        /// </summary>
        /// <param name="computerID">The computer ID.</param>
        /// <param name="needsActivation">if set to <c>true</c> [needs activation].</param>
        /// <param name="returnMsg">The return MSG.</param>
        /// <returns>
        /// <c>true</c> - license is valid, <c>false</c> - license is invalid
        /// </returns>
        public virtual bool ValidateLicenseWithTimeCheck(string computerID, ref bool needsActivation, ref string returnMsg)
        {
            returnMsg = string.Empty;
            needsActivation = false;

            // The fields are passed by ref, so the stored keys replace the cached ones on every
            // call.
            GetActivationAndComputerKeys(ref activationKey, ref computerKey);

            bool needServerCheck = true;
            if (GetTimeSinceLastValidation(computerID) < LICENSE_VALIDATION_TIME)
                needServerCheck = false;

            return ValidateLicense(activationKey, computerKey, computerID, needServerCheck, ref needsActivation, ref returnMsg);
        }

        /// <summary>
        /// Gets the time since last license validation.
        /// </summary>
        /// <param name="computerID">
        /// The computer ID.
        /// </param>
        /// <returns>
        /// Returns TimeSpan value.
        /// </returns>
        public TimeSpan GetTimeSinceLastValidation(string computerID)
        {
            string actKey = string.Empty;
            string compKey = string.Empty;
            GetActivationAndComputerKeys(ref actKey, ref compKey);

            DateTime validationDate = DateTime.Now;
            string validationComputerID = string.Empty;
            string valActKey = string.Empty;
            string valCompKey = string.Empty;
            // Any mismatch with the stored keys or computer ID counts as never validated.
            // TimeSpan.MaxValue is then always at least the 24-hour interval, so the caller goes
            // to the server.
            if (!GetValidationDate(ref validationDate, ref valActKey, ref valCompKey, ref validationComputerID)
                || valActKey != actKey || valCompKey != compKey || validationComputerID != computerID)
            {
                return TimeSpan.MaxValue;
            }

            // Both dates are local time from DateTime.Now, so a clock moved back makes this
            // smaller or negative and delays the next server check.
            return DateTime.Now - validationDate;
        }

        /// <summary>
        /// Validates License.
        /// </summary>
        /// <param name="activationKey">The license activation key.</param>
        /// <param name="computerKey">The license computer key.</param>
        /// <param name="computerID">The computer ID.</param>
        /// <param name="needServerCheck">
        /// if set to <c>true</c> [need server check].
        /// </param>
        /// <param name="needsActivation">
        /// if set to <c>true</c> [needs activation].
        /// </param>
        /// <param name="returnMsg">The return message.</param>
        /// <returns>
        /// <c>true</c> - license is valid, <c>false</c> - license is invalid.
        /// </returns>
        public virtual bool ValidateLicense(string activationKey,
                                            string computerKey,
                                            string computerID,
                                            bool needServerCheck,
                                            ref bool needsActivation,
                                            ref string returnMsg)
        {
            bool ret = false;
            // All state is reset first, so an early return or an exception leaves no response or
            // evaluation data from an earlier call.
            qlmResponse = null;
            needsActivation = false;
            isEvaluation = false;
            evaluationExpired = false;
            evaluationRemainingDays = -1;

            string validationKey = computerKey;
            try
            {
                // The computer key is preferred. The activation key is used only when no computer
                // key exists, and with neither the license is invalid.
                if (String.IsNullOrEmpty(validationKey))
                {
                    validationKey = activationKey;
                    if (string.IsNullOrEmpty(validationKey))
                        return false;
                }

                returnMsg = license.ValidateLicenseEx(validationKey, computerID);
                int nStatus = (int)license.GetStatus();
                // These status bits make the result invalid whatever else is set, so they are
                // tested before the evaluation bit (4) and the valid bit (2).
                if (IsTrue(nStatus, 8) || IsTrue(nStatus, 16) || IsTrue(nStatus, 32) || IsTrue(nStatus, 256) || IsTrue(nStatus, 1024) || IsTrue(nStatus, 128))
                    ret = false;
                else if (IsTrue(nStatus, 4))
                {
                    isEvaluation = true;
                    if (IsTrue(nStatus, 64))
                    {
                        ret = false;
                        evaluationExpired = true;
                    }
                    else
                    {
                        ret = true;
                        evaluationRemainingDays = license.DaysLeft;
                    }
                }
                else if (IsTrue(nStatus, 2))
                    ret = true;

                if (needServerCheck)
                {
                    // The server check always uses the activation key, even when local validation
                    // used the computer key.
                    if (!license.IsLicenseKeyActivated(license.DefaultWebServiceUrl, activationKey, computerID, ref returnMsg) ||
                        license.IsLicenseKeyRevoked(license.DefaultWebServiceUrl, activationKey))
                    {
                        //if license server is not available
                        if (returnMsg.Contains("Error contacting the license server"))
                        {
                            // throw an exception to show that the license server is not available
                            throw new Exception("Error contacting the license server...");
                        }

                        needsActivation = true;
                        ret = false;
                        license.DeleteKeys();
                    }
                    else
                    {
                        qlmResponse = new QLMResponse(license.GetFeatures());
                    }
                }
                else
                {
                    // No server check needed, so the last stored response is loaded
                    LoadQLMResponse();
                }

                if (ret)
                {
                    // A node use limit and computer lock license type requires activation
                    if (license.LicenseType == (ELicenseType.NODE_USE_LIMIT | ELicenseType.COMPUTER_LOCK))
                    {
                        needsActivation = true;
                        ret = false;
                    }
                    else
                        license.StoreKeys(activationKey, computerKey);
                }

                // Save validation date
                if (ret && needServerCheck)
                {
                    SaveValidationDate(activationKey, computerKey, computerID);

                    SaveQLMResponse();
                }

                return ret;
            }
            catch (Exception ex)
            {
                // Every failure, including the server-unreachable case, reaches callers as a plain
                // Exception carrying only the message text.
                throw new Exception("Error in ValidateLicense: " + ex.Message);
            }
        }

        #region QLM response save & load

        private void LoadQLMResponse()
        {
            string encryptedQLMResponse = ReadRegistryValue(QLM_RESPONSE_KEY_NAME);
            string xmlQLMResponse = TeaCryptoHelper.DecryptHexStringToString(encryptedQLMResponse, ENCRYPTING_KEY);

            qlmResponse = QLMResponse.DeserializeFromString(xmlQLMResponse);
        }

        private void SaveQLMResponse()
        {
            // Nothing is written when there is no response, so the previous stored value stays in
            // place.
            if (qlmResponse == null) return;

            string xmlQLMResponse = qlmResponse.SerializeToString();
            string encryptedQLMResponse = TeaCryptoHelper.EncryptStringToHexString(xmlQLMResponse, ENCRYPTING_KEY);

            WriteRegistryValue(encryptedQLMResponse, QLM_RESPONSE_KEY_NAME);
        }

        #endregion QLM response save & load

        /// <summary>
        /// dels the license key.
        /// </summary>
        public virtual void DeleteKeys()
        {
            license.DeleteKeys();
        }

        #region Properties

        public string ActivationKey
        {
            get { return activationKey; }
        }

        public string ComputerKey
        {
            get { return computerKey; }
        }

        public bool IsEvaluation
        {
            get { return isEvaluation; }
        }

        public bool EvaluationExpired
        {
            get { return evaluationExpired; }
        }

        public int EvaluationRemainingDays
        {
            get { return evaluationRemainingDays; }
        }

        #endregion Properties

        #region SetMask tests

        /// <summary>
        /// True when every bit of nVal2 is set in nVal1, or every bit of nVal1 lies within nVal2.
        /// Example: nVal1 = 6, nVal2 = 2 gives 6 &amp; 2 = 2, which equals nVal2, so the result is
        /// true.
        /// </summary>
        private bool IsTrue(int nVal1, int nVal2)
        {
            if ((nVal1 & nVal2) == nVal1 || (nVal1 & nVal2) == nVal2)
                return true;

            return false;
        }

        #endregion SetMask tests

        #region Helpers

        /// <summary>
        /// get activation and computer keys from storage
        /// </summary>
        private void GetActivationAndComputerKeys(ref string actKey, ref string compKey)
        {
            string actKeyFromStorage = string.Empty;
            string compKeyFromStorage = string.Empty;

            license.ReadKeys(ref actKeyFromStorage, ref compKeyFromStorage);

            // Stored values override the incoming ones only when non-empty. If both keys end up
            // empty, the trial key is used as the activation key.
            if (!string.IsNullOrEmpty(actKeyFromStorage))
                actKey = actKeyFromStorage;

            if (!string.IsNullOrEmpty(compKeyFromStorage))
                compKey = compKeyFromStorage;

            if (string.IsNullOrEmpty(actKey) && string.IsNullOrEmpty(compKey))
            {
                actKey = defaultTrialKey;
            }
        }

        /// <summary>
        /// Saves the validation date.
        /// </summary>
        /// <param name="activationKey">The license activation key.</param>
        /// <param name="computerKey">The license computer key.</param>
        /// <param name="computerID">The computer ID.</param>
        private void SaveValidationDate(string activationKey, string computerKey, string computerID)
        {
            DateTime now = DateTime.Now;
            CultureInfo provider = new CultureInfo("en-US");
            string dateStr = now.ToString(provider);
            // The field order (date, activation key, computer key, computer ID) must match the
            // indexes read back in GetValidationDate.
            string valDate = TeaCryptoHelper.EncryptStringToHexString(string.Format("{0},{1},{2},{3}", dateStr, activationKey, computerKey, computerID), ENCRYPTING_KEY);

            WriteRegistryValue(valDate, VALIDATION_DATE_KEY_NAME);
        }

        /// <summary>
        /// Gets the validation date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="activationKey">The license activation key.</param>
        /// <param name="computerKey">The license computer key.</param>
        /// <param name="computerID">The computer ID.</param>
        /// <returns>
        /// <c>true</c> - success, <c>false</c> - failure.
        /// </returns>
        private bool GetValidationDate(ref DateTime date, ref string activationKey, ref string computerKey, ref string computerID)
        {
            try
            {
                string registerValueCrypted = ReadRegistryValue(VALIDATION_DATE_KEY_NAME);
                List<string> valKeys = new List<string>(TeaCryptoHelper.DecryptHexStringToString(registerValueCrypted, ENCRYPTING_KEY).Split(new char[] { ',' }));
                if (valKeys.Count != 4)
                    return false;

                // The date was written with the en-US format, whose default pattern has no comma,
                // for example "7/1/2022 1:00:00 PM". That keeps the four-way split in step. A key
                // containing a comma changes the count, and the method returns false.
                date = DateTime.Parse(valKeys[0], new CultureInfo("en-US"));
                activationKey = valKeys[1];
                computerKey = valKeys[2];
                computerID = valKeys[3];

                return true;
            }
            catch (Exception)
            {
                // Any read, decrypt or parse failure counts as "no stored validation", which
                // forces a server check.
                return false;
            }
        }

        private void WriteRegistryValue(string registerValueCrypted, string keyName)
        {
            // The keys live under HKEY_CURRENT_USER, so each Windows user has their own validation
            // date and cached response. The subkey is created on first write.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(VALIDATION_KEY_PATH, true);
            if (rk == null)
                rk = Registry.CurrentUser.CreateSubKey(VALIDATION_KEY_PATH);

            rk.SetValue(keyName, registerValueCrypted);
            rk.Close();
        }

        private string ReadRegistryValue(string keyName)
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(VALIDATION_KEY_PATH);
            // A missing subkey or value returns null instead of throwing.
            if (rk == null)
                return null;

            var val = rk.GetValue(keyName);
            rk.Close();

            if (val == null)
                return null;

            return val.ToString();
        }
    }

    #endregion Helpers
}
