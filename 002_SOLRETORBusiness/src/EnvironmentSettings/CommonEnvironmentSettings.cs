/*
 * Exposes the common-settings row of the environment data as typed string properties. Every getter
 * and setter calls EnvironmentManager.GetCommonSettings again and works on that row directly, so
 * nothing is cached here and writes reach the row at once. The output file format falls back to a
 * fixed default when its column is null.
 */
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Common.Helpers;

namespace SOLRETOR.Business.EnvironmentSettings
{
    public class CommonEnvironmentSettings : BaseEnvironmentSettings
    {
        
        private const string DEFAULT_OUTPUT_FILE_FORMAT_TYPE = "RML3";

        public CommonEnvironmentSettings(EnvironmentManager environmentManager) : base(environmentManager)
        {
        }

        public string IntermediateFilePath
        {
            get { return GetCommonSettings().IntermediateFilePath; }
            set { GetCommonSettings().IntermediateFilePath = value; }
        }
        public string ReportFilePath
        {
            get { return GetCommonSettings().ReportFilePath; }
            private set { GetCommonSettings().ReportFilePath = value; }
        }
        public string ResultsFilePath
        {
            get { return GetCommonSettings().ResultsFilePath; }
            set { GetCommonSettings().ResultsFilePath = value; }
        }
        public string MissingRecordsFilePath
        {
            get { return GetCommonSettings().MissingRecordsFilePath; }
            set { GetCommonSettings().MissingRecordsFilePath = value; }
        }
        public string OverlappedRecordsFilePath
        {
            get { return GetCommonSettings().OverlappedRecordsFilePath; }
            set { GetCommonSettings().OverlappedRecordsFilePath = value; }
        }
        public string OutputFileFormatType
        {
            get
            {
                var commonSettings = GetCommonSettings();
                // A null column reads as RML3, but nothing is written back, so the row stays null
                // until the setter runs.
                if (commonSettings.IsOutputFileFormatTypeNull())
                    return DEFAULT_OUTPUT_FILE_FORMAT_TYPE;

                return commonSettings.OutputFileFormatType;
            }
            set { GetCommonSettings().OutputFileFormatType = value; }
        }

        /// <summary>
        /// Both paths are stored relative to referencePath by RelativePathHelper. This is the only
        /// public way to set ReportFilePath, because its setter is private.
        /// </summary>
        public void UpdateIntermediateAndReportFilePath(string outputFileName, string reportFileName, string referencePath)
        {
            IntermediateFilePath = RelativePathHelper.AbsoluteToRelative(outputFileName, referencePath);
            ReportFilePath = RelativePathHelper.AbsoluteToRelative(reportFileName, referencePath);
        }

        private SOLRETOR.Data.RSTranslatorEnvironmentDO.CommonSettingsRow GetCommonSettings()
        {
            return environmentManager.GetCommonSettings();
        }
    }
}
