/*
 * Builds settings file paths under the per-user or machine-wide application data folder, inside
 * the subfolder named by APPDATA_FOLDER_NAME, and adds a default extension to file names that have
 * none. The two public Attach methods differ only in which special folder they pass to the shared
 * private combiner.
 */
using System;
using System.IO;

namespace SOLRETOR.Common.Helpers
{
    public class AppDataPathHelper
    {
        public const string MAP_FILE_EXTENSION = ".xml";
        public const string RESULTS_FILE_EXTENSION = ".rml";
        /// <summary>
        /// Both CSV constants hold the same extension.
        /// </summary>
        public const string UNPROCESSED_FILE_EXTENSION = ".csv";
        public const string OVERLAPPED_FILE_EXTENSION = ".csv";
        private const string APPDATA_FOLDER_NAME = "SelvoTia";

        public static string AttachLocalAppDataFolderToSettings(string relativeFileName)
        {
            return AttachAppDataFolderToSettings(relativeFileName, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
        }

        public static string AttachCommonAppDataFolderToSettings(string relativeFileName)
        {
            return AttachAppDataFolderToSettings(relativeFileName, Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
        }

        private static string AttachAppDataFolderToSettings(string relativeFileName, string appDataFolder)
        {
            // Example: "ConfigurationShared.xml" with the local folder gives
            // <LocalAppData>\<APPDATA_FOLDER_NAME>\ConfigurationShared.xml; a rooted
            // relativeFileName is returned by Path.Combine unchanged.
            return Path.Combine(Path.Combine(appDataFolder, APPDATA_FOLDER_NAME), relativeFileName);
        }

        /// <summary>
        /// Appends default extension if no extension present.
        /// </summary>
        /// <param name="fileName">A filename to be appended an extension.</param>
        /// <param name="defaultExtension">The default extensions. Must be of form ".extension".</param>
        /// <returns></returns>
        public static string AppendDefaultExtensionIfNeeded(string fileName, string defaultExtension)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            // Example: "report" with ".rml" gives "report.rml", while "report.txt" comes back as
            // is.
            if(string.IsNullOrEmpty(Path.GetExtension(fileName)))
            {
                return fileName + defaultExtension;
            }

            return fileName;
        }
    }
}
