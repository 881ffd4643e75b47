/*
 * Keeps one RunBatchConfiguration in static memory, read from an XML file in the user's local
 * application data folder the first time the helper class is touched, and exposes its values as
 * read-only static properties. Passwords are stored encrypted in the file and decrypted on load;
 * SaveConfiguration overwrites every field, encrypts the passwords only for the write, then puts
 * the plain values back in memory. Missing optional values get defaults on load, and any load
 * failure leaves an empty configuration with only the batch file path set.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using SOLRETOR.LicenseManager.Helpers;

namespace SOLRETOR.Common.Helpers
{
    /// <summary>
    /// XML shape of the shared configuration file; each property is one child element, and
    /// XmlSerializer fills them through the public setters and the implicit parameterless
    /// constructor.
    /// </summary>
    [XmlRootAttribute("RunBatchConfiguration")]
    public class RunBatchConfiguration
    {
        #region Properties

        [XmlElement]
        public string CIBFolderLocation { get; set; }

        [XmlElement]
        public string UserName { get; set; }

        /// <summary>
        /// Encrypted in the file but plain in memory; CIBConfigurationHelper converts in both
        /// directions, as it does for WebUserPassword.
        /// </summary>
        [XmlElement]
        public string UserPassword { get; set; }

        [XmlElement]
        public string DesirableEnvironment { get; set; }

        [XmlElement]
        public string LocationForOutputFiles { get; set; }

        [XmlElement]
        public string BatchNameValue { get; set; }

        [XmlElement]
        public string BatchFilePath { get; set; }

        [XmlElement]
        public string LaunchMode { get; set; }

        [XmlElement]
        public string WebUserName { get; set; }

        [XmlElement]
        public string WebUserPassword { get; set; }
        #endregion
    }

    public static class CIBConfigurationHelper
    {
        #region Constants

        private const string SHARED_CONFIG_FILE_NAME = "ConfigurationShared.xml";
        /// <summary>
        /// Encrypts and decrypts both password fields, so load and save must use the same key.
        /// </summary>
        private const string ENCRYPTING_KEY = "<ENCRYPTING_KEY>";

        private const string DEFAULT_BATCH_NAME_VALUE = "RS_UploadPortfolio";
        private const string DEFAULT_BATCH_FILE_PATH = @"ReferenceFiles\runReportBatch.bat";
        private const string DEFAULT_LAUNCH_MODE = "CIB";

        #endregion

        #region Static fields

        /// <summary>
        /// Not null once the static constructor has run, because both branches of LoadConfiguration
        /// assign it; every property getter relies on that.
        /// </summary>
        private static RunBatchConfiguration configuration;

        #endregion

        #region Public properties

        /// <summary>
        /// Getters return what the last load or save left in memory, so the passwords come back as
        /// plain text, not the encrypted file form.
        /// </summary>
        public static string CIBFolderLocation { get { return configuration.CIBFolderLocation; } }
        public static string UserName { get { return configuration.UserName; } }
        public static string WebUserName { get { return configuration.WebUserName; } }
        public static string UserPassword { get { return configuration.UserPassword; } }
        public static string WebUserPassword { get { return configuration.WebUserPassword; } }
        public static string DesirableEnvironment { get { return configuration.DesirableEnvironment; } }
        public static string LocationForOutputFiles { get { return configuration.LocationForOutputFiles; } }
        public static string BatchNameValue { get { return configuration.BatchNameValue; } }
        public static string BatchFilePath { get { return configuration.BatchFilePath; } }
        public static string LaunchMode { get { return configuration.LaunchMode; } }

        #region Initialize

        /// <summary>
        /// Runs once, on first access to any member, so the file is read before any getter
        /// executes.
        /// </summary>
        static CIBConfigurationHelper()
        {
            LoadConfiguration();
        }
        #endregion
        #endregion

        #region Public methods

        public static void LoadConfiguration()
        {
            try
            {
                using (TextReader reader = new StreamReader(GetConfigFilePath()))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(RunBatchConfiguration));
                    configuration = serializer.Deserialize(reader) as RunBatchConfiguration;


                    // Empty passwords become String.Empty instead of going to the decryptor.
                    if (String.IsNullOrEmpty(configuration.UserPassword))
                        configuration.UserPassword = String.Empty;
                    else
                        configuration.UserPassword = TeaCryptoHelper.DecryptHexStringToString(configuration.UserPassword, ENCRYPTING_KEY);

                    if (String.IsNullOrEmpty(configuration.WebUserName))
                        configuration.WebUserName = String.Empty;

                    if (String.IsNullOrEmpty(configuration.WebUserPassword))
                        configuration.WebUserPassword = String.Empty;
                    else
                        configuration.WebUserPassword = TeaCryptoHelper.DecryptHexStringToString(configuration.WebUserPassword, ENCRYPTING_KEY);

                    if (String.IsNullOrEmpty(configuration.LaunchMode))
                        configuration.LaunchMode = DEFAULT_LAUNCH_MODE;

                    if (String.IsNullOrEmpty(configuration.BatchNameValue))
                        configuration.BatchNameValue = DEFAULT_BATCH_NAME_VALUE;

                    if (String.IsNullOrEmpty(configuration.BatchFilePath))
                        configuration.BatchFilePath = GetBatchFilePath();

                    reader.Close();

                    // Spaces are removed from LaunchMode and DesirableEnvironment is lowercased on
                    // every load; a missing DesirableEnvironment element makes ToLower throw,
                    // which sends control to the catch and drops every value read.
                    configuration.LaunchMode = configuration.LaunchMode.Replace(" ", "");
                    configuration.DesirableEnvironment = configuration.DesirableEnvironment.ToLower();
                }
            }
            catch
            {
                // Fallback for a missing, unreadable or malformed file: every value is null except
                // BatchFilePath.
                configuration = new RunBatchConfiguration();
                configuration.BatchFilePath = GetBatchFilePath();
            }
        }

        /// <summary>
        /// Replaces every stored value with the arguments; desirableEnvironment must be non-null
        /// because ToLower runs on it before anything is written. launchMode is kept as given, with
        /// spaces removed only on the next load.
        /// </summary>
        public static void SaveConfiguration(string cibFolderLocationstring, string userName, string userPassword, 
            string desirableEnvironment, string locationForOutputFiles,
            string batchNameValue, string batchFilePath,
            string launchMode, string webUserName, string webUserPassword)
        {
            configuration.CIBFolderLocation = cibFolderLocationstring;
            configuration.UserName = userName;
            configuration.UserPassword = userPassword;
            configuration.DesirableEnvironment = desirableEnvironment.ToLower();
            configuration.LocationForOutputFiles = locationForOutputFiles;
            configuration.BatchNameValue = batchNameValue;
            configuration.BatchFilePath = batchFilePath;

            if (!String.IsNullOrEmpty(configuration.UserPassword))
            {
                configuration.UserPassword = TeaCryptoHelper.EncryptStringToHexString(configuration.UserPassword, ENCRYPTING_KEY);
            }

            configuration.LaunchMode = launchMode;
            configuration.WebUserName = webUserName;
            configuration.WebUserPassword = webUserPassword;

            if (!String.IsNullOrEmpty(configuration.WebUserPassword))
            {
                configuration.WebUserPassword = TeaCryptoHelper.EncryptStringToHexString(configuration.WebUserPassword, ENCRYPTING_KEY);
            }

            // Write errors are swallowed, so the in-memory values change even when the file is not
            // updated.
            try
            {
                using (TextWriter writer = new StreamWriter(GetConfigFilePath()))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(RunBatchConfiguration));
                    serializer.Serialize(writer, configuration);
                    writer.Close();
                }
            }
            catch
            {
            }

            // Restores the plain passwords after serialising so the getters keep returning
            // unencrypted text, as after LoadConfiguration.
            configuration.UserPassword = userPassword;
            configuration.WebUserPassword = webUserPassword;
        }

        public static string GetConfigFilePath()
        {
            return AppDataPathHelper.AttachLocalAppDataFolderToSettings(SHARED_CONFIG_FILE_NAME);
        }

        #endregion

        #region Private methods

        private static string GetBatchFilePath()
        {
            // Example: with the executing assembly in <assembly folder>, this yields <assembly
            // folder>\ReferenceFiles\runReportBatch.bat.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), DEFAULT_BATCH_FILE_PATH);
        }
        #endregion
    }
}
