/*
 * Holds file-dialog filter strings, each a run of description|pattern pairs joined by '|' and
 * ending with an All Files entry.
 */
namespace SOLRETOR.Common.Helpers
{
    public class ExtensionsListHelper
    {

        #region Public fields

        public const string MAP_FILE_EXTENSIONS = "XML Files(*.xml)|*.xml|All Files(*.*)|*.*";
        public const string RESULTS_FILE_EXTENSIONS = "RML Files (*.rml)|*.rml|RM3D Files (*.rm3d)|*.rm3d|All Files (*.*)|*.*";
        public const string REPORT_FILE_EXTENSIONS = "Word Files (*.docx)|*.docx|Text files (*.txt)|*.txt|All Files (*.*)|*.*";
        public const string MISSED_RECORDS_EXTENSIONS = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
        public const string OVERLAPPED_RECORDS_EXTENSIONS = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";

        /// <summary>
        /// Parts must stay in description|pattern pairs; an odd count of '|'-separated parts is
        /// rejected when assigned to a file dialog's Filter.
        /// </summary>
        public const string ENVIRONMENT_FILE_EXTENSIONS = "Environment Files (*.environment)|*.environment|All Files (*.*)|*.*";

        #endregion
    }
}
