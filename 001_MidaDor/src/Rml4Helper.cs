/*
 * Converts RML4 position-log XML into CSV-style text. File-based entry points open the source file
 * and pass it to a FileProcessingAction, which is one of the four-argument
 * ProcessPositionLogToString or ProcessPositionLogMSToString overloads. That action fills two
 * strings, riskOut and content, and ProcessLogToCSV writes them out. The stream-based
 * ProcessPositionLog checks for HoldingInfo elements to choose between the single-position and
 * multi-securities layouts, then rewinds the stream before parsing it again. The constants name
 * the elements of both layouts: camelCase for single-position cells and PascalCase, prefixed NS_,
 * for multi-securities cells.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace MidaDor
{
    public partial class Rml4Helper
    {
        #region private consts
        
        #region element names

        // result cell element
        private const string RESULT_CELL_ELEM_NAME = "resultCell";

        // rml namespace
        private const string XML_NAMESPACE = "urn:RiskMetricsDirect:1.0:logtransform-types";

        // result cell elements
        private const string TRANSLATION_LOGS_ELEM_NAME = "translationLogs";
        private const string SUMMARY_INFO_ELEM_NAME = "summaryInfo";
        private const string PROCESS_DATE_ELEM_NAME = "processDate";
        private const string HOLDING_GROUP_ELEM_NAME = "holdingGroup";
        private const string HOLDING_SUMMARY_ELEM_NAME = "holdingSummary";
        private const string HOLDING_NAME_ELEM_NAME = "holdingName";
        private const string PRICED_SECURITY_NAME_ELEM_NAME = "pricedSecurityName";
        private const string STATUS_ELEM_NAME = "status";
        private const string AMOUNT_INFO_ELEM_NAME = "amountInfo";
        private const string AMOUNT_ELEM_NAME = "amount";
        private const string AMOUNT_TYPE_ELEM_NAME = "amountType";
        private const string CLIENT_MARKET_VALUE_ELEM_NAME = "clientMarketValue";
        private const string CUSTOM_BUCKET_LIST_ELEM_NAME = "customBucketList";
        private const string CUSTOM_BUCKET_ELEM_NAME = "customBucket";

        private const string SECURITY_RESOLUTION_MSG_LIST_ELEM_NAME = "securityResolutionMessageList";
        private const string SECURITY_RESOLUTION_MSG_ELEM_NAME = "securityResolutionMessage";

        // security node elements
        private const string SECURITY_SUMMARY_ELEM_NAME = "securitySummary";
        private const string SECURITY_MODEL_INFO_ELEM_NAME = "securityModelInfo";
        
        private const string VALUATION_ELEM_NAME = "valuation";
        private const string INPUT_PRICE_ELEM_NAME = "inputPrice";
        private const string INPUT_PRICE_DATE_ELEM_NAME = "inputPriceDate";

        private const string CALIBRATED_MODEL_ELEM_NAME = "calibratedModel";

        private const string MODEL_LIST_ELEM_NAME = "modelList";
        private const string VALIDATION_MSG_LIST_ELEM_NAME = "validationMessageList";
        private const string VALIDATION_MSG_ELEM_NAME = "validationMessage";

        /// <summary>
        /// These two names are PascalCase, unlike their camelCase neighbours, and XML names are
        /// case-sensitive, so they must be spelled exactly as shown to match.
        /// </summary>
        private const string ENRICHMENT_MSG_LIST_ELEM_NAME = "EnrichmentMessageList";
        private const string ENRICHMENT_MSG_ELEM_NAME = "EnrichmentMessage";

        // error messages
        private const string RISK_SERVER_NOTICES_ELEM_NAME = "riskServerNotices";

        private const string WARNING_LIST_ELEM_NAME = "warningList";
        private const string WARNING_ELEM_NAME = "warning";

        private const string ERROR_LIST_ELEM_NAME = "errorList";
        private const string ERROR_ELEM_NAME = "error";

        // message elements
        private const string CODE_ELEM_NAME = "code";
        private const string DESCRIPTION_ELEM_NAME = "description";
        /// <summary>
        /// NAME_ELEM_NAME and NAME_ATTR share the value "name" but are separate constants: one
        /// names an element, the other an attribute.
        /// </summary>
        private const string NAME_ELEM_NAME = "name";

        // common attributes
        private const string NAME_ATTR = "name";

        #endregion element names

        #region consts used to access data in multi-securities RML4 Cell structure
        // security element names
        private const string NS_HOLDING_INFO_ELEM_NAME = "HoldingInfo";
        /// <summary>
        /// The multi-securities names differ from the single-position names above only in case, so
        /// they match different elements. HoldingInfo is also the marker that
        /// ProcessPositionLog(Stream, Stream) counts to detect this layout.
        /// </summary>
        private const string NS_HOLDING_GROUP_ELEM_NAME = "HoldingGroup";
        private const string NS_HOLDING_DETAIL_ELEM_NAME = "HoldingDetail";

        private const string NS_PRICED_SECURITY_NAME_ELEM_NAME = "PricedSecurityName";

        private const string NS_AMOUNT_INFO_ELEM_NAME = "AmountInfo";

        private const string NS_CLIENT_MARKET_VALUE_ELEM_NAME = "ClientMarketValue";

        private const string NS_CUSTOM_BUCKET_LIST_ELEM_NAME = "CustomBucketList";
        private const string NS_CUSTOM_BUCKET_ELEM_NAME = "CustomBucket";
        
        private const string NS_ENGINE_TAG_LIST_ELEM_NAME = "EngineTagList";

        private const string NS_SECURITY_DETAIL_ELEM_NAME = "SecurityDetail";

        private const string NS_SUMMARY_INFO_ELEM_NAME = "SummaryInfo";
        private const string NS_PROCESS_DATE_ELEM_NAME = "ProcessDate";
        private const string NS_POSITION_TRANSLATION_STATUS_ELEM_NAME = "PositionTranslationStatus";
        
        #endregion consts used to access data in multi-securities RML4 Cell structure

        #region repeatable element names

        // holding summary custom bucket names
        private const string CB_SOLRETOR_HLD_MAPPING_RULE = "SOLRETOR_HldMappingRule";
        private const string CB_CLIENT_MARKET_VALUE_CCY = "clientMarketValueCCY";
        private const string CB_RMG_SECURITY_DESCRIPTION = "RMG_SecurityDescription";
        private const string CB_RMG_POSITION_IS_PROXIED = "RMG_PositionIsProxied";
        private const string CB_RMG_POSITION_STATUS = "RMG_PositionStatus";
        
        // security summary custom bucket names
        private const string CB_SOLRETOR_SEC_MAPPING_RULE = "SOLRETOR_SecMappingRule";
        private const string CB_SOLRETOR_MAP_VERSION = "SOLRETOR_Map_Version";
        
        // security model type element names
        private const string ET_POSITION_TYPE = "positionType";
        private const string ET_CURRENCY = "currency";
        private const string ET_PRESENT_VALUE = "presentValue";
        private const string ET_PRESENT_VALUE_LOCAL = "presentValueLocal";
        private const string ET_YIELD_CURVE_FAMILY = "yieldCurveFamily";
        private const string ET_LONG_SHORT = "longShort";
        private const string ET_MATURITY_DATE = "maturityDate";
        private const string ET_SECURITY_TYPE = "securityType";
        private const string ET_REGION = "region";
        private const string ET_GICS_SECTOR = "gicsSector";
        private const string ET_GICS_INDUSTRY_GROUP = "gicsIndustryGroup";
        private const string ET_GICS_INDUSTRY = "gicsIndustry";
        private const string ET_GICS_SUB_INDUSTRY = "gicsSubIndustry";

        private const string ET_SOLRETOR_MAPPING_RULE = "SOLRETOR_MappingRule";

        #endregion repeatable element names

        #endregion private consts

        #region private vars

        private string rmlDestination;
        
        private RMModel[] rmModels;

        /// <summary>
        /// A plain pass-through to rmlDestination; ProcessLogToCSV takes its destination as a
        /// parameter and does not read this property.
        /// </summary>
        public string RmlDestination
        {
            get { return rmlDestination; }
            set { rmlDestination = value; }
        }

        private int nofHldCustomBucket = 10;
        private int nofSecCustomBucket = 30;
        
        #endregion private vars

        /// <summary>
        /// Public mutable fields that default to a comma and a double quote, so a caller can change
        /// them on an instance before running a conversion.
        /// </summary>
        public string delimeter = ",";
        public string qualifier = "\"";

        public Rml4Helper()
        {
            // Builds the model table in the constructor, so every instance has it filled before
            // any processing method runs.
            initModels();
        }

        private void initModels()
        {
            // The array length of 15 must equal the number of assignments below. Writing to index
            // 15 would throw IndexOutOfRangeException, and a slot left unassigned would stay null.
            // Each entry pairs a model element name with the same number, 3.
            rmModels = new RMModel[15];
            rmModels[0] = new RMModel("cashModel", 3);
            rmModels[1] = new RMModel("equityModel", 3);
            rmModels[2] = new RMModel("equityOptionModel", 3);
            rmModels[3] = new RMModel("equityFutureModel", 3);
            rmModels[4] = new RMModel("moneyMarketModel", 3);
            rmModels[5] = new RMModel("fxOptionModel", 3);
            rmModels[6] = new RMModel("fxForwardModel", 3);
            rmModels[7] = new RMModel("genericBondModel", 3);
            rmModels[8] = new RMModel("bondFutureModel", 3);
            rmModels[9] = new RMModel("bondFutureOptionModel", 3);
            rmModels[10] = new RMModel("ConvertibleBondModel", 3);
            rmModels[11] = new RMModel("creditDefaultSwapModel", 3);
            rmModels[12] = new RMModel("mortgageBackedSecurityModel", 3);
            rmModels[13] = new RMModel("interestRateFutureModel", 3);
            rmModels[14] = new RMModel("commodityFutureModel", 3);
        }

        public void ProcessPositionLog(string rmlSource, string csvDestination
                                       , Stream issueMapStream = null
                                       , bool append = false)
        {
            // Uses the single-position parser without inspecting the file; the caller chooses the
            // layout. ProcessPositionLog(Stream, Stream) detects it instead.
            ProcessLogToCSV(rmlSource, csvDestination, ProcessPositionLogToString, issueMapStream, append);
        }

        public void ProcessPositionLogMS(string rmlSource, string csvDestination
                                         , Stream issueMapStream = null
                                         , bool append = false)
        {
            // Same as ProcessPositionLog, but passes the multi-securities parser as the action.
            ProcessLogToCSV(rmlSource, csvDestination, ProcessPositionLogMSToString, issueMapStream, append);
        }

        public void ProcessLogToCSV(string rmlSource, string csvDestination
                              , FileProcessingAction action
                              , Stream issueMapStream
                              , bool append = false)
        {
            // Both strings start empty and are filled by the action through ref; if the action
            // assigns neither, the empty-content branch below runs.
            var content = string.Empty;
            var riskOut = string.Empty;
            using (Stream rmlSourceStream = new FileStream(rmlSource, FileMode.Open, FileAccess.Read))
            {
                action(rmlSourceStream, issueMapStream, ref content, ref riskOut);
                // The source stream stays open while the destination is written, and both are
                // disposed at the end. issueMapStream belongs to the caller and is not disposed
                // here.
                using (TextWriter output = new StreamWriter(csvDestination, append))
                {
                    // StreamWriter has already opened the file at this point. With append false it
                    // has truncated the file, so the length read below is 0. With append true, the
                    // length is the existing size, because nothing is flushed before the check.
                    var fi = new FileInfo(csvDestination);
                    if (!string.IsNullOrEmpty(content))
                    {
                        // File.Exists is always true once the writer has opened the file, so the
                        // branch depends on the length. For example, appending to an existing
                        // 120-byte file writes only content. With append false, or with a new
                        // file, the length is 0 and riskOut is written before content.
                        if (File.Exists(csvDestination) && fi.Length > 0)
                        {
                            output.Write(content);
                        }
                        else
                        {
                            // Concatenating riskOut and content here gives the same order as the
                            // string overloads, which put riskOut before content.
                            riskOut += content;
                            output.Write(riskOut);
                        }
                    }
                    else
                    {
                        // Writing an empty string adds nothing, but the destination has still been
                        // created or truncated. With append false, an empty result therefore
                        // leaves an empty file.
                        output.Write(string.Empty);
                    }
                }
            }
        }

        public string ProcessPositionLog(Stream rmlSourceStream, Stream issueMapStream)
        {
            // XDocument.Load reads the stream to its end, which is why the position is reset
            // before the stream is parsed a second time.
            var doc = XDocument.Load(rmlSourceStream);
            // The element is looked up in XML_NAMESPACE. A HoldingInfo element with no namespace
            // or a different one is not counted and sends the input to the single-position path.
            var holdingInfoNodesCount = doc.Descendants(XName.Get(NS_HOLDING_INFO_ELEM_NAME, XML_NAMESPACE)).Count();

            if (holdingInfoNodesCount == 0)
            {
                // Setting Position requires a seekable stream; a non-seekable stream throws
                // NotSupportedException here, after the detection step has already run.
                rmlSourceStream.Position = 0;
                return ProcessPositionLogToString(rmlSourceStream, issueMapStream);
            }

            // Any count of one or more selects the multi-securities parser, so a document with a
            // single HoldingInfo element is treated the same as one with many.
            rmlSourceStream.Position = 0;
            return ProcessPositionLogMSToString(rmlSourceStream, issueMapStream);
        }


        /// <summary>
        /// Read RML of single positions and translate to string.
        /// </summary>
        /// <param name="rmlSourceStream">Stream of RML Source</param>
        /// <param name="issueMapStream">Issue Map Stream</param>
        /// <returns>RML to string</returns>
        private string ProcessPositionLogToString(Stream rmlSourceStream, Stream issueMapStream)
        {
            var content = string.Empty;
            var riskOut = string.Empty;
            // Calls the four-argument overload, which has the same shape as FileProcessingAction.
            // Only this wrapper differs, in returning one string instead of writing to a file.
            ProcessPositionLogToString(rmlSourceStream, issueMapStream, ref content, ref riskOut);

            var sb = new StringBuilder();
            // riskOut comes first and content second. This matches what ProcessLogToCSV writes to
            // an empty destination, but here the string is always returned in full, with no check
            // for existing output.
            sb.Append(riskOut);
            sb.Append(content);
            return sb.ToString();
        }

        /// <summary>
        /// Read RML of multi-securities position and translate to string.
        /// </summary>
        /// <param name="rmlSourceStream">Stream of RML Source</param>
        /// <param name="issueMapStream">Issue Map Stream</param>
        /// <returns>RML to string</returns>
        private string ProcessPositionLogMSToString(Stream rmlSourceStream, Stream issueMapStream)
        {
            var content = string.Empty;
            var riskOut = string.Empty;
            // Mirrors the single-position wrapper, using the multi-securities overload to fill the
            // same pair of strings.
            ProcessPositionLogMSToString(rmlSourceStream, issueMapStream, ref content, ref riskOut);

            var sb = new StringBuilder();
            // Uses the same riskOut-then-content order as the single-position wrapper, so both
            // layouts produce output with the same structure.
            sb.Append(riskOut);
            sb.Append(content);
            return sb.ToString();
        }
    }
}
