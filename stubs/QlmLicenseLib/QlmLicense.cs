// Stand-in for the commercial QLM licence library (QlmLicenseLib), which no package registry serves.
// Only the members that SOLRETOR calls. As a licence-server stand-in it always refuses: no key is
// valid, no feature is enabled, no key is activated and every key counts as revoked.
using System;

namespace QlmLicenseLib
{
    [Flags]
    public enum ELicenseStatus
    {
        eValidLicense = 2,
        eEvaluation = 4,
        eInvalidLicense = 8,
        eLicenseBlackListed = 16,
        eInvalidComputer = 32,
        eLicenseExpired = 64,
        eLicenseRevoked = 128,
        eRevokationServerError = 256,
        EKeyVersionInvalid = 512,
        eInvalidEnvironmentType = 1024
    }

    [Flags]
    public enum ELicenseType
    {
        eTimeBased = 1,
        eFloatingTimeBased = 2,
        NODE_USE_LIMIT = 4,
        COMPUTER_LOCK = 8
    }

    public enum EStoreKeysTo
    {
        eRegistry,
        // The activation form (QlmControls) spells it so.
        ERegistry = eRegistry,
        // The licence manager (003) spells it so.
        QSTORE_REGISTRY = eRegistry
    }

    [Flags]
    public enum EStoreKeysOptions
    {
        EStoreKeysPerUser = 1,
        EStoreKeysPerMachine = 2
    }

    public class QlmLicense
    {
        private string activationKey = string.Empty;
        private string computerKey = string.Empty;

        public EStoreKeysTo StoreKeysLocation { get; set; }
        public bool BackwardCompatible { get; set; }
        public string PublicKey { get; set; }
        public string CommunicationEncryptionKey { get; set; }
        public string DefaultWebServiceUrl { get; set; }
        public int DaysLeft { get { return 0; } }
        public ELicenseType LicenseType { get; private set; }

        public void DefineProduct(int productId, string productName, int majorVersion, int minorVersion, string encryptionKey, string guid)
        {
        }

        /// <summary>
        /// The key and computer ID are ignored, and every key gets this fixed refusal.
        /// </summary>
        public string ValidateLicenseEx(string licenseKey, string computerId)
        {
            return "The license key is invalid.";
        }

        public ELicenseStatus GetStatus()
        {
            return ELicenseStatus.eInvalidLicense;
        }

        public bool IsLicenseKeyActivated(string webServiceUrl, string licenseKey, string computerId, ref string message)
        {
            message = "The license key is not activated.";
            return false;
        }

        public bool IsLicenseKeyRevoked(string webServiceUrl, string licenseKey)
        {
            return true;
        }

        public int[] GetFeatures()
        {
            return new int[0];
        }

        public bool IsFeatureEnabledEx(int featureSet, int feature)
        {
            return false;
        }

        /// <summary>
        /// Keys stay in this instance only and StoreKeysLocation is ignored, so a new QlmLicense
        /// reads back empty keys. QLM saves them to the registry.
        /// </summary>
        public void StoreKeys(string activationKey, string computerKey)
        {
            this.activationKey = activationKey ?? string.Empty;
            this.computerKey = computerKey ?? string.Empty;
        }

        public void ReadKeys(ref string activationKey, ref string computerKey)
        {
            activationKey = this.activationKey;
            computerKey = this.computerKey;
        }

        public void DeleteKeys()
        {
            activationKey = string.Empty;
            computerKey = string.Empty;
        }
    }
}
