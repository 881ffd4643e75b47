using SOLRETOR.Business.Query;
using SOLRETOR.Data.Enums;

namespace RSTranslator
{
    /// <summary>
    /// Describes data about processed module instance
    /// </summary>
    public class ProcessLayerDataParams
    {
        public DBConnectionType connectionType;
        public QueryData queryData; 
        // to avoid wrong code logic possibility
        public int errorCode = ReturnValues.PROCESSINGERROR;
        /// <summary>
        /// Empty rather than null, so callers can concatenate or compare these paths without a null
        /// check.
        /// </summary>
        public string innerConnectionToDB = string.Empty;
        public string exePath = string.Empty; 
    }
}
