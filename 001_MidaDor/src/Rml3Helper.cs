/*
 * Converts risk-model RML position files, which are XML, into delimited text. It also counts and
 * merges their positions, compares two files position by position, applies caller-supplied
 * overrides in place, and reads portfolio rows from CSV. Most methods load a whole document with
 * XDocument, walk the children of each positions element, read named child elements and
 * customBucket name/value pairs, and write one line per position. The position-log methods instead
 * pass a CSV through RSCSVHelper and RMMonitor in a fixed order: clean up, parse to a DataTable,
 * enrich, then write or return it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Collections;

namespace MidaDor
{
    /// <summary>
    /// Each conversion method opens its own inputs and output writers, so calls share only the
    /// paths and the ProcessingType held by the instance.
    /// </summary>
    public class Rml3Helper
    {
        /// <summary>
        /// Set through the property or by the constructors that take a source path, and overwritten
        /// by ProcessPositionLog; the conversion methods take their own path parameters, which hide
        /// this field.
        /// </summary>
        private string rmlSource;
        private string rmlDestination;
        /// <summary>
        /// Overwritten by ProcessPositionLog before it writes; processPositionLogCSV has a
        /// parameter of the same name that hides this field.
        /// </summary>
        private string csvDestination;
        /// <summary>
        /// Directory scanned by UpdateRiskSettings. Only the one-argument constructor fills it;
        /// after the other constructors it stays null, and Directory.GetFiles then throws
        /// ArgumentNullException.
        /// </summary>
        private string pathRiskSettingsExplicitDate;
        /// <summary>
        /// Fifteen entries, filled by initModels in every constructor.
        /// </summary>
        RMModel[] rmModels;
        /// <summary>
        /// Shared by the static findMatchingTag, which cannot see the per-method sDelim and
        /// sQualifier locals; changing these changes the row format of the exceptions file written
        /// by compareRMLPositions.
        /// </summary>
        private static string delim = ",";
        private static string qualifier = "\"";

        public string RmlSource
        {
            get { return rmlSource; }
            set { rmlSource = value; }
        }

        public string RmlDestination
        {
            get { return rmlDestination; }
            set { rmlDestination = value; }
        }

        public string CsvDestination
        {
            get { return csvDestination; }
            set { csvDestination = value; }
        }

        /// <summary>
        /// Set only in the constructors and handed to each RSCSVHelper that the position-log
        /// methods create.
        /// </summary>
        public CSVProcessingType ProcessingType { get; private set; }

        /// <summary>
        /// The only constructor that sets the risk-settings directory, so only objects built this
        /// way can run UpdateRiskSettings.
        /// </summary>
        public Rml3Helper(CSVProcessingType processingType)
        {
            ProcessingType = processingType;
            initModels();
            initRiskSettingsPath();
        }

        /// <summary>
        /// Stores the source path in RmlSource and builds the model table; RmlDestination and the
        /// risk-settings path stay unset.
        /// </summary>
        public Rml3Helper(CSVProcessingType processingType, string pathSourceRml, string pathDestRml)
        {
            ProcessingType = processingType;
            this.RmlSource = pathSourceRml;
            initModels();
        }

        /// <summary>
        /// Same steps as the three-argument constructor.
        /// </summary>
        public Rml3Helper(CSVProcessingType processingType, string pathSourceRml, string pathDestRml, string outputType)
        {
            ProcessingType = processingType;
            this.RmlSource = pathSourceRml;
            initModels();
        }

        private void initModels()
        {
            // The size is fixed at fifteen, so adding a model means raising this size as well, or
            // the new index assignment throws IndexOutOfRangeException.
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
            rmModels[10] = new RMModel("convertibleBondModel", 3);
            rmModels[11] = new RMModel("creditDefaultSwapModel", 3);
            rmModels[12] = new RMModel("mortgageBackedSecurityModel", 3);
            rmModels[13] = new RMModel("interestRateFutureModel", 3);
            rmModels[14] = new RMModel("commodityFutureModel", 3);

        }

        private void initRiskSettingsPath()
        {
            pathRiskSettingsExplicitDate = @"\\fileserver.example\risk$\Automated\Production\RiskSettings\ExplicitDate";
        }

        /// <summary>
        /// Writes analysisDate exactly as given into each .rml file of the risk-settings directory;
        /// the string is stored without being parsed or checked.
        /// </summary>
        public void UpdateRiskSettings(string analysisDate)
        {
            // Only files directly in the directory with the .rml extension are changed;
            // subdirectories are not searched.
            foreach (string file in Directory.GetFiles(pathRiskSettingsExplicitDate, "*.rml"))
            {
                // Each file needs the root valuationSpecList and the chain valuationSpec,
                // analysisDateType, analysisDate. Element returns null at the first missing step,
                // and SetValue then throws NullReferenceException; files already saved in this
                // loop keep the change and the rest stay untouched. Where there are several
                // valuationSpec elements, only the first is updated.
                XDocument rmlDoc = XDocument.Load(file);
                rmlDoc.Element("valuationSpecList")
                            .Element("valuationSpec")
                            .Element("analysisDateType")
                            .Element("analysisDate")
                            .SetValue(analysisDate);
                // Saves over the same file, so the edit is made in place and no copy is kept.
                rmlDoc.Save(file);
            }
        }

        /// <summary>
        /// Reads and writes fixed local paths and ignores RmlSource and CsvDestination as set by
        /// the caller. It writes one pipe-separated line for each child of every modelList.
        /// </summary>
        public void ProcessPositionLog()
        {
            // These assignments write the fields behind the RmlSource and CsvDestination
            // properties, so after this call the properties return these fixed paths.
            rmlSource = @"C:\RiskData\Portfolio\CDS\error logn Portfolio - YY - 80 CDS sprd.rml";
            csvDestination = @"C:\RiskData\Portfolio\CDS\error logn Portfolio - YY - 80 CDS sprd.csv";

            // Loads the whole file into memory; a missing file throws here, before the output file
            // is created.
            XDocument rmlDoc = XDocument.Load(rmlSource);

            // StreamWriter replaces any existing output file.
            TextWriter tr = new StreamWriter(csvDestination);
            tr.WriteLine("pricedSecurityName|status|model|RiskServerNoticeType|RiskServerNoticeType");

            // Descendants finds securitySummary at any depth, and Elements then takes each of its
            // children. Each child must therefore hold securityModelInfo/input/modelList, status
            // and pricedSecurityName, or a NullReferenceException ends the method.
            foreach (XElement ss in rmlDoc.Descendants("securitySummary").Elements().Select(s => s))
            {
                foreach (XElement m in ss.Element("securityModelInfo").Element("input").Element("modelList").Elements() )
                {
                    // Writes status, then security name, then the calibrated model name, joined by
                    // pipes. A security with three models gives three lines that repeat its status
                    // and name.
                    tr.WriteLine(ss.Element("status").Value + "|" +
                        ss.Element("pricedSecurityName").Value + "|" +
                        m.Element("calibratedModel").Element("Name").Value);
                }
            }
            tr.Close();
           }

        /// <summary>
        /// Each child of any positions element becomes one CSV row. The element's own name becomes
        /// positionType, and the client fields come from customBucket name/value pairs.
        /// </summary>
        public void RMLtoCSV(string rmlSource, string csvDest)
        {
            string sDelim = ",";
            string sQualifier = "\"";

            string positionID = string.Empty;
            string positionName = string.Empty;
            string positionType = string.Empty;
            string clientPositionID = string.Empty;
            string clientPortfolioID = string.Empty;
            string clientMarketValue = string.Empty;
            string clientMarketValueCurrency = string.Empty;
            string clientSecurityType = string.Empty;
            string rsMappingRule = string.Empty;

            int rowCount = 0;

            XDocument rmlDoc = XDocument.Load(rmlSource);
            TextWriter tr = new StreamWriter(csvDest);
            tr.WriteLine("positionID" + sDelim + "positionName" + sDelim + "positionType" + sDelim + "clientPositionID" +
                sDelim + "clientPortfolioID" + sDelim + "clientMarketValue" + sDelim + "clientMarketValueCurrency" +
                sDelim + "clientSecurityType" + sDelim + "RSMappingRule");

            // Descendants reaches positions elements at any depth, so positions nested under
            // different parents all end up in one flat output.
            foreach (XElement prl in rmlDoc.Descendants("positions").Elements().Select(pos => pos))
            {
                // The reset keeps a value from an earlier position out of a row whose buckets lack
                // that dimension; missing values come out as empty quoted fields.
                positionID = string.Empty;
                positionName = string.Empty;
                positionType = string.Empty;
                clientPositionID = string.Empty;
                clientPortfolioID = string.Empty;
                clientMarketValue = string.Empty;
                clientMarketValueCurrency = string.Empty;
                clientSecurityType = string.Empty;
                rsMappingRule = string.Empty;

                // Element alone returns null when the child is absent, so the Any check makes
                // positionId optional and leaves the field empty instead of throwing.
                if (prl.Elements("positionId").Any())
                {
                    positionID = prl.Element("positionId").Value;
                }

                if (prl.Elements("positionName").Any())
                {
                    positionName = prl.Element("positionName").Value;
                }

                // Example: an element named cashPosition gives positionType cashPosition; a name
                // in a namespace would include that namespace in braces.
                positionType = prl.Name.ToString();

                // Unlike positionId, customBucketList is required. For a position without it,
                // Element returns null and the enumeration throws NullReferenceException, which
                // stops the whole conversion. Each customBucket also needs customDimensionName and
                // customBucketValue.
                foreach (XElement cb in prl.Element("customBucketList").Elements("customBucket"))
                {
                    // Matches are exact and case-sensitive, so a dimension such as
                    // clientpositionid is ignored. If a dimension occurs twice, the later bucket's
                    // value wins.
                    if (cb.Element("customDimensionName").Value.Equals("clientPositionID"))
                    {
                        clientPositionID = cb.Element("customBucketValue").Value;
                    }

                    if (cb.Element("customDimensionName").Value.Equals("clientPortfolioID"))
                    {
                        clientPortfolioID = cb.Element("customBucketValue").Value;
                    }

                    if (cb.Element("customDimensionName").Value.Equals("clientMarketValue"))
                    {
                        clientMarketValue = cb.Element("customBucketValue").Value;
                    }

                    if (cb.Element("customDimensionName").Value.Equals("clientMarketValueCurrency"))
                    {
                        clientMarketValueCurrency = cb.Element("customBucketValue").Value;
                    }

                    if (cb.Element("customDimensionName").Value.Equals("clientSecurityType"))
                    {
                        clientSecurityType = cb.Element("customBucketValue").Value;
                    }

                    // Unlike the others, this dimension name contains a space; its value fills the
                    // RSMappingRule column.
                    if (cb.Element("customDimensionName").Value.Equals("Mapping Rule"))
                    {
                        rsMappingRule = cb.Element("customBucketValue").Value;
                    }

                }

                rowCount++;

                // Example: positionId 42, positionName Cash USD and element cashPosition with no
                // buckets give "42","Cash USD","cashPosition","","","","","","", which is nine
                // quoted fields in header order.
                tr.WriteLine(sQualifier + positionID + sQualifier + sDelim + sQualifier + positionName + sQualifier + sDelim + sQualifier + positionType + sQualifier + sDelim + sQualifier +
                        clientPositionID + sQualifier + sDelim +
                        sQualifier + clientPortfolioID + sQualifier + sDelim +
                        sQualifier + clientMarketValue + sQualifier + sDelim +
                        sQualifier + clientMarketValueCurrency + sQualifier + sDelim +
                        sQualifier + clientSecurityType + sQualifier + sDelim +
                        sQualifier + rsMappingRule + sQualifier);
            }

            // Closing flushes the buffered rows, so the file is incomplete until this line runs.
            tr.Close();
        }

        /// <summary>
        /// Same walk as RMLtoCSV with two more dimensions, Fund and Strategy, written between
        /// clientSecurityType and RSMappingRule, for eleven columns in all.
        /// </summary>
        public void transformRMLtoCSVinput(string rmlSource, string csvDest)
        {
            string sDelim = ",";
            string sQualifier = "\"";

            string positionID = string.Empty;
            string positionName = string.Empty;
            string positionType = string.Empty;
            string clientPositionID = string.Empty;
            string clientPortfolioID = string.Empty;
            string clientMarketValue = string.Empty;
            string clientMarketValueCurrency = string.Empty;
            string clientSecurityType = string.Empty;
            string clientFund = string.Empty;
            string clientStrategy = string.Empty;
            string rsMappingRule = string.Empty;

            int rowCount = 0;

            XDocument rmlDoc = XDocument.Load(rmlSource);
            TextWriter tr = new StreamWriter(csvDest);
            tr.WriteLine("positionID" + sDelim + "positionName" + sDelim + "positionType" + sDelim + "clientPositionID" +
                sDelim + "clientPortfolioID" + sDelim + "clientMarketValue" + sDelim + "clientMarketValueCurrency" +
                sDelim + "clientSecurityType" + sDelim + "Fund"
                + sDelim + "Strategy"
                + sDelim + "RSMappingRule");

            foreach (XElement prl in rmlDoc.Descendants("positions").Elements().Select(pos => pos))
            {
                positionID = string.Empty;
                positionName = string.Empty;
                positionType = string.Empty;
                clientPositionID = string.Empty;
                clientPortfolioID = string.Empty;
                clientMarketValue = string.Empty;
                clientMarketValueCurrency = string.Empty;
                clientSecurityType = string.Empty;
                clientFund = string.Empty;
                clientStrategy = string.Empty;
                rsMappingRule = string.Empty;

                if (prl.Elements("positionId").Any())
                {
                    positionID = prl.Element("positionId").Value;
                }

                if (prl.Elements("positionName").Any())
                {
                    positionName = prl.Element("positionName").Value;
                }

                positionType = prl.Name.ToString();

                // As in RMLtoCSV, every position must hold customBucketList, and every bucket must
                // hold both name and value children, or the loop throws.
                foreach (XElement cb in prl.Element("customBucketList").Elements("customBucket"))
                {
                    if (cb.Element("customDimensionName").Value.Equals("clientPositionID"))
                    {
                        clientPositionID = cb.Element("customBucketValue").Value;
                    }

                    if (cb.Element("customDimensionName").Value.Equals("clientPortfolioID"))
                    {
                        clientPortfolioID = cb.Element("customBucketValue").Value;
                    }

                    if (cb.Element("customDimensionName").Value.Equals("clientMarketValue"))
                    {
                        clientMarketValue = cb.Element("customBucketValue").Value;
                    }

                    if (cb.Element("customDimensionName").Value.Equals("clientMarketValueCurrency"))
                    {
                        clientMarketValueCurrency = cb.Element("customBucketValue").Value;
                    }

                    if (cb.Element("customDimensionName").Value.Equals("clientSecurityType"))
                    {
                        clientSecurityType = cb.Element("customBucketValue").Value;
                    }

                    // Fund and Strategy are matched under these exact names, without the client
                    // prefix that the other dimensions carry.
                    if (cb.Element("customDimensionName").Value.Equals("Fund"))
                    {
                        clientFund = cb.Element("customBucketValue").Value;
                    }

                    if (cb.Element("customDimensionName").Value.Equals("Strategy"))
                    {
                        clientStrategy = cb.Element("customBucketValue").Value;
                    }

                    if (cb.Element("customDimensionName").Value.Equals("Mapping Rule"))
                    {
                        rsMappingRule = cb.Element("customBucketValue").Value;
                    }

                }

                rowCount++;

                // The column order here must follow the eleven-name header above; reordering one
                // without the other puts every later value under the wrong heading.
                tr.WriteLine(sQualifier + positionID + sQualifier + sDelim +
                        sQualifier + positionName + sQualifier + sDelim +
                        sQualifier + positionType + sQualifier + sDelim +
                        sQualifier + clientPositionID + sQualifier + sDelim +
                        sQualifier + clientPortfolioID + sQualifier + sDelim +
                        sQualifier + clientMarketValue + sQualifier + sDelim +
                        sQualifier + clientMarketValueCurrency + sQualifier + sDelim +
                        sQualifier + clientSecurityType + sQualifier + sDelim +
                        sQualifier + clientFund + sQualifier + sDelim +
                        sQualifier + clientStrategy + sQualifier + sDelim +
                        sQualifier + rsMappingRule + sQualifier);
            }

            tr.Close();
        }

        /// <summary>
        /// Counts every child element of every positions element, whatever its name. This equals
        /// the number of data rows that RMLtoCSV or transformRMLtoCSVinput writes for the same
        /// file.
        /// </summary>
        public int RML3PositionCount(string rmlSource)
        {
            int rowCount = 0;

            XDocument rmlDoc = XDocument.Load(rmlSource);

            // An RML with no positions element returns zero; a missing or malformed file throws
            // from XDocument.Load.
            foreach (XElement prl in rmlDoc.Descendants("positions").Elements().Select(pos => pos))
            {
                rowCount++;
            }

            return rowCount;
        }

        /// <summary>
        /// The steps run in a fixed order: the log is cleaned, then parsed, then enriched with the
        /// RM3 tag, then written, each step working on the previous step's output.
        /// </summary>
        public void processPositionLogCSV(string csvSource, string csvDestination, Stream issueMapStream = null)
        {
            RSCSVHelper rsCsvHlpr = new RSCSVHelper(this.ProcessingType);
            DataTable rMCSVProcessedAsDataTable = new DataTable();

            RMMonitor rmMonitor = new RMMonitor();

            // csvSource is passed by reference, so cleanupProcessLog can replace the path that
            // CSVtoDataTable reads next.
            rsCsvHlpr.cleanupProcessLog(ref csvSource);
            Console.WriteLine("Completed cleanupProcessLog");

            string outputMsg = null;
            // A parse message is only printed and does not stop the run, so enrichment still runs
            // on whatever table comes back.
            rMCSVProcessedAsDataTable = rsCsvHlpr.CSVtoDataTable(csvSource, out outputMsg);

            if (!string.IsNullOrEmpty(outputMsg))
            { Console.WriteLine(outputMsg); }

            Console.WriteLine("Completed CSVtoDataTable");

            // With no issue map the two-argument overload runs; otherwise the stream is handed on
            // as it is.
            if (issueMapStream == null)
            {
                rmMonitor.enrichPositionLogDataTable(rMCSVProcessedAsDataTable, "RM3");
            }
            else
            {
                rmMonitor.enrichPositionLogDataTable(rMCSVProcessedAsDataTable, "RM3", issueMapStream);
            }

            Console.WriteLine("Completed enrichPositionLogDataTable");

            // Writes to csvDestination, which here is the parameter, not the instance field of the
            // same name.
            RSCSVHelper.DataTableToCSV(rMCSVProcessedAsDataTable, csvDestination, false, false, null);
            Console.WriteLine("Completed DataTableToCSV");
        }

        /// <summary>
        /// Same steps as processPositionLogCSV, except that the parse message goes back through
        /// outputMsg and the enriched table is returned instead of written.
        /// </summary>
        public DataTable processPositionLogToDataTable(string csvSource, out string outputMsg, Stream issueMapStream = null)
        {
            RSCSVHelper rsCsvHlpr = new RSCSVHelper(this.ProcessingType);
            DataTable rMCSVProcessedAsDataTable = new DataTable();

            RMMonitor rmMonitor = new RMMonitor();

            rsCsvHlpr.cleanupProcessLog(ref csvSource);
            Console.WriteLine("Completed cleanupProcessLog");

            rMCSVProcessedAsDataTable = rsCsvHlpr.CSVtoDataTable(csvSource, out outputMsg);
            Console.WriteLine("Completed CSVtoDataTable");

            if (issueMapStream == null)
            {
                rmMonitor.enrichPositionLogDataTable(rMCSVProcessedAsDataTable, "RM3");
            }
            else
            {
                rmMonitor.enrichPositionLogDataTable(rMCSVProcessedAsDataTable, "RM3", issueMapStream);
            }

            return rMCSVProcessedAsDataTable;
        }

        /// <summary>
        /// Edits sourceFile in place. For each position it reads the value of the customBucket
        /// named by overridBy, asks RmlOverrideHelper which overrides apply to that key, and
        /// applies each one according to its TagGroup.
        /// </summary>
        public void applyRMLOverrides(string sourceFile, string overridBy, RMLOverride[] ro)
        {
            string OverrideTypeKeyName;
            RmlOverrideHelper rorh = new RmlOverrideHelper();
            string cashPositionXpath = string.Empty;
            // This absolute path only reaches children of a root element named positions, so
            // positions nested deeper, which the other methods find through Descendants, are not
            // touched here.
            cashPositionXpath = @"/positions/*";
            string modelName = string.Empty;

            XDocument doc = XDocument.Load(sourceFile);

            foreach (XElement position in doc.XPathSelectElements(cashPositionXpath))
            {
                // Reset per position, so a position without the overridBy bucket gets an empty key
                // rather than the key of the previous position.
                OverrideTypeKeyName = string.Empty;

                //Get the matching custom name and value from the bucket.
                foreach (XElement ex in position.Elements("customBucketList").Elements("customBucket"))
                {
                    // A bucket missing customDimensionName or customBucketValue throws outside the
                    // try below; the method then ends before the save and the file is left
                    // unchanged.
                    if (ex.Element("customDimensionName").Value.Equals(overridBy))
                    {
                        OverrideTypeKeyName = ex.Element("customBucketValue").Value;
                    }

                    // The search stops at the first bucket that gives a non-empty value; a
                    // matching bucket with an empty value does not end it.
                    if (OverrideTypeKeyName != "")
                        break;
                }

                //Get the type override requested
                foreach (RMLOverride rmlOverride in rorh.filterRMLOverrides(OverrideTypeKeyName, ro))
                {
                    // A failing override is printed and the loop moves on, so the other overrides
                    // for this position and the rest of the file still apply and the file is still
                    // saved.
                    try
                    {
                        // TagGroup is compared exactly and case-sensitively. Four names have their
                        // own handlers, any other non-empty name goes to addRmlTagGroupElement,
                        // and an empty name adds a single tag built from the first override pair.
                        if (rmlOverride.TagGroup.Equals("rmlFieldList"))
                        {
                            rorh.addRmlFieldList(position, rmlOverride, rmlOverride.TagGroup);
                            Console.WriteLine("Override Rml tag: Instrument Key = " + OverrideTypeKeyName + ": Tag = " + rmlOverride.overridePairs[0].tagValue);
                        }
                        else if (rmlOverride.TagGroup.Equals("rmlFieldListCollat"))
                        {
                            rorh.addRmlFieldListCollat(position, rmlOverride, rmlOverride.TagGroup);
                            Console.WriteLine("Override Rml tag: Instrument Key = " + OverrideTypeKeyName + ": Tag = " + rmlOverride.overridePairs[0].tagValue);
                        }
                        else if (rmlOverride.TagGroup.Equals("cashFlows"))
                        {
                            rorh.addRmlCashflows(position, rmlOverride, rmlOverride.TagGroup);
                            Console.WriteLine("Override CashFlow: Instrument Key = " + OverrideTypeKeyName + ": Tag = " + rmlOverride.overridePairs[0].tagValue);
                        }
                        else if (rmlOverride.TagGroup.Equals("cashFlowsNotional"))
                        {
                            // This group passes the literal cashFlows as the third argument, where
                            // the other branches pass TagGroup itself.
                            modelName = "cashFlows";
                            rorh.addRmlCashFlowsNotional(position, rmlOverride, modelName);
                            Console.WriteLine("Override CashFlowNotional: Instrument Key = " + OverrideTypeKeyName + ": Tag = " + rmlOverride.overridePairs[0].tagValue);
                        }
                        else if (rmlOverride.TagGroup.Length > 0)
                        {
                            rorh.addRmlTagGroupElement(position, rmlOverride, rmlOverride.TagGroup);
                            Console.WriteLine(rmlOverride.TagGroup + " Added: Instrument Key = " + OverrideTypeKeyName + ": Date = " + rmlOverride.overridePairs[0].tagValue);
                        }
                        else
                        {
                            // Only overridePairs[0] is used for a plain tag, so further pairs in
                            // the same override are not applied by this branch.
                            rorh.addRmlTag(position, rmlOverride.overridePairs[0].tagValue, rmlOverride.overridePairs[0].tagKey);
                            Console.WriteLine(rmlOverride.overridePairs[0].tagKey + " Added: Instrument Key = " + OverrideTypeKeyName + ": Date = " + rmlOverride.overridePairs[0].tagValue);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Override Failed: Instrument Key = " + OverrideTypeKeyName + ": Tag = " + rmlOverride.overridePairs[0].tagKey + ": " + e.Message);
                    }
                }
            }

            // Saved once, after every position has been processed, over sourceFile.
            doc.Save(sourceFile);
        }

        /// <summary>
        /// Reads a CSV with six comma-separated fields per line into PortfolioInfo objects, in file
        /// order: portfolio name, blend, currency, benchmark name, benchmark ID, NAV.
        /// </summary>
        public PortfolioInfo[] getPortfolioInfoFromCSV(string path)
        {
            string line;
            int lSize = 6;
            ArrayList pInfoList = new ArrayList();
            TextReader re = new StreamReader(path);
            try
            {
                // Skips the first line as a header. In an empty file this returns null, the loop
                // is skipped, and an empty array is returned.
                re.ReadLine();
                while ((line = re.ReadLine()) != null)
                {
                    // Plain Split on commas with no quote handling, so a quoted value that
                    // contains a comma adds a field and fails the count check.
                    String[] strArr = line.Split(new char[] { ',' });
                    // Example: Fund A,Blend1,USD,Index X,123,1000000 splits into six parts and is
                    // kept. A line with five or seven parts, or a blank line, which splits into
                    // one part, throws and discards every record read so far.
                    if (strArr.Length == lSize)
                    {
                        PortfolioInfo p = new PortfolioInfo();
                        p.portfolioName = strArr[0].ToString();
                        p.blendName = strArr[1].ToString();
                        p.currency = strArr[2].ToString();
                        p.benchmarkName = strArr[3].ToString();
                        p.benchmarkID = strArr[4].ToString();
                        p.NAV = strArr[5].ToString();
                        pInfoList.Add(p);
                    }
                    else
                    {
                        Console.WriteLine("Warning: getPortfolioInfoFromCSV - wrong number of fields if Override record: " + line);
                        throw new System.Exception("Warning: getPortfolioInfoFromCSV - wrong number of fields if Override record: " + line);
                    }
                }
            }
            finally
            {
                // Runs on the throw as well, so the file is closed on both paths.
                re?.Dispose();
            }
            // ToArray with the element type builds a typed array; only PortfolioInfo objects are
            // ever added, so the cast holds.
            return (PortfolioInfo[])pInfoList.ToArray(typeof(PortfolioInfo));
        }

        /// <summary>
        /// Five-field variant: the first field is a date, the second is skipped, then come
        /// portfolio name, currency and NAV. The blend and benchmark fields stay unset.
        /// </summary>
        public PortfolioInfo[] getPortfolioInfoMELREVANFromCSV(string path)
        {
            string line;
            int lSize = 5;
            ArrayList pInfoList = new ArrayList();
            TextReader re = new StreamReader(path);
            try
            {
                re.ReadLine();
                while ((line = re.ReadLine()) != null)
                {
                    String[] strArr = line.Split(new char[] { ',' });
                    if (strArr.Length == lSize)
                    {
                        PortfolioInfo p = new PortfolioInfo();
                        // DateTime.Parse uses the current culture, so the same text can read as
                        // different days under different settings, and unparseable text throws
                        // FormatException. The result is rewritten as a four-digit year followed
                        // by a two-digit month and day, with no separators.
                        p.AsOfDate = DateTime.Parse(strArr[0]).ToString("yyyyMMdd");
                        p.portfolioName = strArr[2];
                        p.currency = strArr[3];
                        p.NAV = strArr[4];
                        pInfoList.Add(p);
                    }
                    else
                    {
                        Console.WriteLine("Warning: getPortfolioInfoFromCSV - wrong number of fields if Override record: " + line);
                        throw new System.Exception("Warning: getPortfolioInfoFromCSV - wrong number of fields if Override record: " + line);
                    }
                }
            }
            finally
            {
                re?.Dispose();
            }
            return (PortfolioInfo[])pInfoList.ToArray(typeof(PortfolioInfo));
        }

        /// <summary>
        /// Appends the stress-test names of each .XML file directly in dirIn to one output, in the
        /// order Directory.GetFiles returns the files, which may not be sorted.
        /// </summary>
        public void GetStressTestNamesDir(string dirIn, string fileOut)
        {
            string[] files = Directory.GetFiles(dirIn, "*.XML");
            foreach (string fileIn in files)
            {
                GetStressTestNamesFile(fileIn, fileOut);
            }
        }

        /// <summary>
        /// Opens fileOut for appending, so repeated calls add to one file, and running again
        /// against the same output repeats its lines.
        /// </summary>
        public void GetStressTestNamesFile(string fileIn, string fileOut)
        {
            XDocument doc = XDocument.Load(fileIn);
            TextWriter tr = new StreamWriter(fileOut, true);

            string sDelim = "|";

            // Each child of a stressTests element gives one line with the file path, element name
            // and stressTestName, then one longer line per child of its stressList with that
            // child's name and timeSeriesName.
            foreach (XElement stress in doc.Descendants("stressTests").Elements().Select(s => s))
            {
                tr.WriteLine(fileIn + sDelim + stress.Name.ToString() + sDelim + stress.Element("stressTestName").Value);

                // stressList is optional, but stressTestName and, for list items, timeSeriesName
                // are required; without them Value throws NullReferenceException.
                if (stress.Elements("stressList").Any())
                {
                    foreach (XElement slst in stress.Element("stressList").Elements())
                    {
                        tr.WriteLine(fileIn + sDelim + stress.Name.ToString() + sDelim + stress.Element("stressTestName").Value + sDelim + slst.Name.ToString() + sDelim + slst.Element("timeSeriesName").Value);
                    }
                }
            }

            tr.Close();
            tr.Dispose();
        }

        /// <summary>
        /// The positions of doc whose element name and positionId no position of other has. The
        /// other file's positions are read once.
        /// </summary>
        private static IEnumerable<XElement> PositionsMissingFrom(XDocument doc, XDocument other)
        {
            List<XElement> otherPositions = other.Descendants("positions").Elements().ToList();
            // The string cast on Element gives null instead of throwing when positionId is absent,
            // so two positions with the same element name that both lack it count as the same.
            // Each position scans the whole other list, so the cost grows with the product of the
            // two position counts.
            return doc.Descendants("positions").Elements().Where(p => !otherPositions.Any(o => o.Name == p.Name && (string)o.Element("positionId") == (string)p.Element("positionId")));
        }

        /// <summary>
        /// Compares two RML files. Positions present in only one file go to fileDiff as diffin1 or
        /// diffin2. Positions paired by element name and positionId get a MatchedPositions row with
        /// notes per tag. Tags outside the two lists that have no partner are also written to a
        /// separate exceptions file.
        /// </summary>
        public void compareRMLPositionsTake1(string file1, string file2, string fileDiff)
        {
            // The exceptions file path is fixed here and the file is overwritten on every call, so
            // callers cannot choose where it goes.
            string fileNotClean = "D:\\RiskData\\Clients\\Client\\RSTranslator2.0\\user.20130304.exception.csv";
            XDocument doc1 = XDocument.Load(file1);
            XDocument doc2 = XDocument.Load(file2);
            TextWriter tr = new StreamWriter(fileDiff);
            TextWriter trnc = new StreamWriter(fileNotClean);

            string sDelim = ",";
            string sQualifier = @"""";

            tr.WriteLine("DiffDescription" + sDelim + "File1.PositionId" + sDelim + sQualifier + "File1.PositionName" + sQualifier + sDelim + "File1.PositionType" + sDelim + "File2.PositionId" + sDelim + sQualifier + "File2.PositionName" + sQualifier + sDelim + "File2.PositionType" + sDelim + "Comment");
            trnc.WriteLine("File1.PositionId" + sDelim + sQualifier + "File1.PositionName" + sQualifier + sDelim + "File1.PositionType" + sDelim + "Tag" + sDelim + "TagValue1" + sDelim + "TagValue2");

            IEnumerable<XElement> rml1Not2Positions = PositionsMissingFrom(doc1, doc2);
            foreach (XElement p1n2 in rml1Not2Positions)
            {
                // Every unmatched position needs positionId and positionName here, or Value
                // throws; the two trailing commas pad the row out toward the header width.
                tr.WriteLine("diffin1" + sDelim + p1n2.Element("positionId").Value + sDelim + sQualifier + p1n2.Element("positionName").Value + sQualifier + sDelim + p1n2.Name.ToString() + sDelim + sDelim);
            }

            IEnumerable<XElement> rml2Not1Positions = PositionsMissingFrom(doc2, doc1);
            foreach (XElement p2n1 in rml2Not1Positions)
            {
                // Leaves the leading columns empty so that the file-2 values sit to the right of
                // the description.
                tr.WriteLine("diffin2" + sDelim + sDelim + sDelim + p2n1.Element("positionId").Value + sDelim + sQualifier + p2n1.Element("positionName").Value + sQualifier + sDelim + p2n1.Name.ToString());
            }

            // Join pairs positions whose positionId text and element name are both equal;
            // anonymous types compare by value, so the pair works as one composite key. Duplicates
            // multiply: two file-1 and three file-2 positions with the same key give six pairs.
            // Unlike PositionsMissingFrom, a position without positionId throws here.
            var rml1PosMatch2 = doc1.Descendants("positions").Elements().
                               Join(doc2.Descendants("positions").Elements(),
                                    positions1 => new { Lvl1 = positions1.Element("positionId").Value, Lvl2 = positions1.Name },
                                    positions2 => new { Lvl1 = positions2.Element("positionId").Value, Lvl2 = positions2.Name },
                                    (positions1, positions2) => new { position1 = positions1, position2 = positions2 });

            foreach (var rml1PosMatch in rml1PosMatch2)
            {
                bool tagMatch = false;
                string tagMatchNotes = string.Empty;
                string tagMatchNotesCumulative = string.Empty;
                // The two lists are kept out of the tag loop and checked separately below. Except
                // compares elements by reference, so it removes exactly these nodes, and the null
                // entry for an absent list removes nothing.
                XElement[] positions1Elements = { rml1PosMatch.position1.Element("customBucketList"), rml1PosMatch.position1.Element("rmlFieldList") };

                // For each remaining tag of position 1, the inner scan stops at the first
                // deep-equal tag of position 2; otherwise the flag and note keep the result of the
                // last tag compared.
                foreach (XElement xp1 in rml1PosMatch.position1.Elements().Except(positions1Elements))
                {
                    tagMatchNotes = string.Empty;
                    foreach (XElement xp2 in rml1PosMatch.position2.Elements())
                    {
                        // DeepEquals compares names, attributes and the full content including
                        // descendants, so a difference anywhere below the tag makes it unmatched.
                        if (XNode.DeepEquals(xp1, xp2))
                        {
                            tagMatch = true;
                            tagMatchNotes = xp1.Name.ToString() + " matched:";
                            break;
                        }
                        else
                        {
                            tagMatch = false;
                            tagMatchNotes = xp1.Name.ToString() + " unmatched:";
                        }
                    }
                    tagMatchNotesCumulative = tagMatchNotesCumulative + tagMatchNotes;
                    if (!tagMatch)
                    {
                        // Writes one exceptions row for each tag of position 1 that has no
                        // deep-equal partner in position 2.
                        trnc.WriteLine(rml1PosMatch.position1.Element("positionId").Value + sDelim + sQualifier + rml1PosMatch.position1.Element("positionName").Value + sQualifier + sDelim + rml1PosMatch.position1.Name.ToString() + sDelim + xp1.Name.ToString() + sDelim + xp1.Value + sDelim + xp1.Value);
                    }
                }

                XElement customBucketList1 = rml1PosMatch.position1.Element("customBucketList");
                XElement customBucketList2 = rml1PosMatch.position2.Element("customBucketList");
                tagMatch = false;

                // Checks one direction only: each bucket of position 1 must deep-equal some bucket
                // of position 2, and the first bucket without a partner ends the check, so extra
                // buckets in position 2 still count as matched. If position 1 has no buckets, the
                // flag stays false and the note says unmatched. Both positions need a
                // customBucketList, or the loop throws.
                foreach (XElement cb1 in customBucketList1.Elements("customBucket"))
                {
                    foreach (XElement cb2 in customBucketList2.Elements("customBucket"))
                    {
                        if (XNode.DeepEquals(cb1, cb2))
                        {
                            tagMatch = true;
                            break;
                        }
                        else
                        {
                            tagMatch = false;
                        }
                    }
                    if (!tagMatch)
                        break;
                }

                if (tagMatch)
                {
                    tagMatchNotes = "customBucketList matched:";
                }
                else
                {
                    tagMatchNotes = "customBucketList unmatched:";
                }
                tagMatchNotesCumulative = tagMatchNotesCumulative + tagMatchNotes;

                // The field lists are compared only when at least one position has one, so
                // positions that have neither add no note.
                if (rml1PosMatch.position1.Elements("rmlFieldList").Any() ||
                    rml1PosMatch.position2.Elements("rmlFieldList").Any())
                {
                    XElement rmlFieldList1 = rml1PosMatch.position1.Element("rmlFieldList");
                    XElement rmlFieldList2 = rml1PosMatch.position2.Element("rmlFieldList");
                    tagMatch = false;
                    // A list present in only one of the two positions is reported unmatched.
                    if (rmlFieldList1 == null)
                    {
                        tagMatch = false;
                    }
                    else
                    {
                        // Same one-way rule as the buckets: each rmlField of position 1 needs a
                        // deep-equal rmlField in position 2, and the first miss ends the check.
                        foreach (XElement rf1 in rmlFieldList1.Elements("rmlField"))
                        {
                            if (rmlFieldList2 != null)
                            {
                                foreach (XElement rf2 in rmlFieldList2.Elements("rmlField"))
                                {
                                    if (XNode.DeepEquals(rf1, rf2))
                                    {
                                        tagMatch = true;
                                        break;
                                    }
                                    else
                                    {
                                        tagMatch = false;
                                    }
                                }
                            }
                            else
                            {
                                tagMatch = false;
                            }
                            if (!tagMatch)
                                break;
                        }
                    }

                    if (tagMatch)
                    {
                        tagMatchNotes = "rmlFieldList matched:";
                    }
                    else
                    {
                        tagMatchNotes = "rmlFieldList unmatched:";
                    }
                    tagMatchNotesCumulative = tagMatchNotesCumulative + tagMatchNotes;
                }

                // The last column is the chain of notes, each ending in a colon, for example
                // positionName matched:quantity unmatched:customBucketList matched:.
                tr.WriteLine("MatchedPositions" + sDelim + rml1PosMatch.position1.Element("positionId").Value + sDelim + sQualifier + rml1PosMatch.position1.Element("positionName").Value + sQualifier + sDelim + rml1PosMatch.position1.Name.ToString()
                + sDelim + rml1PosMatch.position2.Element("positionId").Value + sDelim + sQualifier + rml1PosMatch.position2.Element("positionName").Value + sQualifier + sDelim + rml1PosMatch.position2.Name.ToString() + sDelim + tagMatchNotesCumulative);
            }

            tr.Close();
            trnc.Close();
        }

        /// <summary>
        /// Copies the children of every positions element in every file that matches pattern in dir
        /// into one new positions root, then saves it to xmlDest.
        /// </summary>
        public void combineRMLPositions(string dir, string pattern, string xmlDest)
        {
            var doc = new XDocument();
            var doc2 = new XDocument();
            XElement positions = null;

            positions = new XElement("positions");
            try
            {
                // Files are read in Directory.GetFiles order, and positions repeated across files
                // are all kept.
                foreach (string f in Directory.GetFiles(dir, pattern))
                {
                    foreach (var p in XDocument.Load(f).Descendants("positions").Elements())
                    {
                        // The source element still has its parent in the loaded document, so Add
                        // places a copy in the new root instead of moving it.
                        positions.Add(p);
                    }
                }
                doc.Add(positions);
                doc.Save(xmlDest);
            }
            catch (XmlException xmlex)
            {
                // A parse error is rethrown as a plain Exception that carries the message text and
                // the source URI of the failing file; nothing is saved.
                throw new Exception("Error combining XML positions: " + xmlex.Message + " from " + xmlex.SourceUri);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing directory or a destination that cannot be
                // written, is rethrown with its message text.
                throw new Exception("Error combining XML positions: " + ex.Message);
            }
        }

        /// <summary>
        /// Same diffin1, diffin2 and join steps as compareRMLPositionsTake1, but every tag of
        /// position 1, buckets included, goes through findMatchingTag, which writes detailed
        /// mismatch rows to fileExcpt as it finds them.
        /// </summary>
        public void compareRMLPositions(string file1, string file2, string fileDiff, string fileExcpt)
        {
            XDocument doc1 = XDocument.Load(file1);
            XDocument doc2 = XDocument.Load(file2);
            TextWriter tr = new StreamWriter(fileDiff);
            TextWriter trex = new StreamWriter(fileExcpt);

            string sDelim = ",";
            string sQualifier = @"""";

            tr.WriteLine("DiffDescription" + sDelim + "File1.PositionId" + sDelim + sQualifier + "File1.PositionName" + sQualifier + sDelim + "File1.PositionType" + sDelim + "File2.PositionId" + sDelim + sQualifier + "File2.PositionName" + sQualifier + sDelim + "File2.PositionType" + sDelim + "Comment");
            trex.WriteLine("File1.PositionId" + sDelim + sQualifier + "File1.PositionName" + sQualifier + sDelim + "File1.PositionType" + sDelim + "Tag" + sDelim + "TagComment");

            IEnumerable<XElement> rml1Not2Positions = PositionsMissingFrom(doc1, doc2);
            foreach (XElement p1n2 in rml1Not2Positions)
            {
                tr.WriteLine("diffin1" + sDelim + p1n2.Element("positionId").Value + sDelim + sQualifier + p1n2.Element("positionName").Value + sQualifier + sDelim + p1n2.Name.ToString() + sDelim + sDelim);
            }

            IEnumerable<XElement> rml2Not1Positions = PositionsMissingFrom(doc2, doc1);
            foreach (XElement p2n1 in rml2Not1Positions)
            {
                tr.WriteLine("diffin2" + sDelim + sDelim + sDelim + p2n1.Element("positionId").Value + sDelim + sQualifier + p2n1.Element("positionName").Value + sQualifier + sDelim + p2n1.Name.ToString());
            }

            var rml1PosMatch2 = doc1.Descendants("positions").Elements().
                               Join(doc2.Descendants("positions").Elements(),
                                    positions1 => new { Lvl1 = positions1.Element("positionId").Value, Lvl2 = positions1.Name },
                                    positions2 => new { Lvl1 = positions2.Element("positionId").Value, Lvl2 = positions2.Name },
                                    (positions1, positions2) => new { position1 = positions1, position2 = positions2 });

            foreach (var rml1PosMatch in rml1PosMatch2)
            {
                string strMatchNotes = string.Empty;
                string strMatchNotesBase = string.Empty;

                foreach (XElement xp1 in rml1PosMatch.position1.Elements())
                {
                    strMatchNotesBase = string.Empty;

                    // findMatchingTag writes to trex itself, so its rows and the missing-tag row
                    // below appear interleaved in tag order.
                    XElement node2Match = findMatchingTag(rml1PosMatch.position2, xp1, out strMatchNotesBase, trex);

                    // Empty notes with no node means the scan of position 2 ended on a child with
                    // a different name and found no match, which covers the case where position 2
                    // has no such tag at all.
                    if (strMatchNotesBase == string.Empty && node2Match == null)
                    {
                        trex.WriteLine(rml1PosMatch.position1.Element("positionId").Value + sDelim + sQualifier + rml1PosMatch.position1.Element("positionName").Value + sQualifier + sDelim + rml1PosMatch.position1.Name.ToString() + sDelim + xp1.Name.ToString() + sDelim + "missing Tag");
                    }

                    // Each tag adds its note and a colon, so a tag with empty notes still leaves a
                    // lone colon that marks its place.
                    strMatchNotes = strMatchNotes + strMatchNotesBase + ":";
                }

                tr.WriteLine("MatchedPositions" + sDelim + rml1PosMatch.position1.Element("positionId").Value + sDelim + sQualifier + rml1PosMatch.position1.Element("positionName").Value + sQualifier + sDelim + rml1PosMatch.position1.Name.ToString()
                + sDelim + rml1PosMatch.position2.Element("positionId").Value + sDelim + sQualifier + rml1PosMatch.position2.Element("positionName").Value + sQualifier + sDelim + rml1PosMatch.position2.Name.ToString() + sDelim + strMatchNotes);
            }
            tr.Close();
            trex.Close();
        }

        /// <summary>
        /// Searches the children of parent for a partner to inputTag. A deep-equal child wins at
        /// once. A child of the same name with sub-elements matches when each sub-element of
        /// inputTag deep-equals one of its sub-elements. A leaf of the same name matches on equal
        /// value and, where inputTag has attributes, on each attribute. Mismatches go to ew as
        /// found, using the positionId and positionName of parent, which must exist.
        /// </summary>
        private static XElement findMatchingTag(XElement parent, XElement inputTag, out string matchNotes, TextWriter ew)
        {
            XElement nodeMatched = null;
            bool tagMatch = false;
            bool nodeMatched2 = false;
            string strMatchNotes = string.Empty;
            string strMatchNotes2 = string.Empty;

            // The notes are reset for each child, so the returned notes describe only the child
            // where the loop stopped, or the last child scanned; a last child with a different
            // name leaves them empty.
            foreach (XElement node in parent.Elements())
            {
                tagMatch = false;
                strMatchNotes = string.Empty;
                if (XNode.DeepEquals(inputTag, node))
                {
                    tagMatch = true;
                    nodeMatched = node;
                    strMatchNotes = inputTag.Name.ToString() + " matched";
                    break;
                }
                else if (inputTag.Name.Equals(node.Name))
                {
                    // In this structural case only the child elements of inputTag are compared,
                    // not its own attributes or text.
                    if (inputTag.HasElements)
                    {
                        tagMatch = true;
                        // tagMatch starts true and is combined with each sub-element's result, so
                        // one sub-element without a partner leaves the whole child unmatched. The
                        // loop still continues and logs every other unmatched sub-element too.
                        foreach (XElement nodeTag2 in inputTag.Elements())
                        {
                            strMatchNotes2 = string.Empty;
                            nodeMatched2 = false;
                            foreach (XElement nodeNtag2 in node.Elements())
                            {
                                if (XNode.DeepEquals(nodeTag2, nodeNtag2))
                                {
                                    nodeMatched2 = true;
                                    strMatchNotes2 = nodeTag2.Name.ToString() + " matched";
                                    break;
                                }
                                else
                                {
                                    nodeMatched2 = false;
                                }
                            }
                            if (!nodeMatched2)
                            {
                                // Example row: 42,"Cash USD",cashPosition,cashFlows,amount
                                // unmatched|100.
                                strMatchNotes2 = nodeTag2.Name.ToString() + " unmatched|" + nodeTag2.Value;
                                ew.WriteLine(parent.Element("positionId").Value + delim + qualifier + parent.Element("positionName").Value + qualifier + delim + parent.Name.ToString() + delim + inputTag.Name.ToString() + delim + strMatchNotes2);
                            }
                            tagMatch = tagMatch & nodeMatched2;
                        }


                        // This partial note is overwritten on both paths just below, so only the
                        // matched or unmatched label survives.
                        strMatchNotes = strMatchNotes + "|" + strMatchNotes2;
                        if (tagMatch)
                        {
                            nodeMatched = node;
                            strMatchNotes = inputTag.Name.ToString() + " matched";

                            break;
                        }
                        else
                        {
                            strMatchNotes = inputTag.Name.ToString() + " unmatched";
                        }
                    }

                    else
                    {
                        //Go for a match on the Value and Attributes
                        if (inputTag.Name == node.Name && inputTag.Value == node.Value)
                        {
                            // Each attribute of inputTag is checked against the attributes of node
                            // in order. The scan stops at the first attribute of node that shares
                            // the name or the value: sharing both means matched, sharing one means
                            // mismatched, with the differing pair noted. Attributes that share
                            // neither are passed over.
                            if (inputTag.HasAttributes)
                            {
                                tagMatch = true;
                                foreach (XAttribute attTag in inputTag.Attributes())
                                {
                                    strMatchNotes2 = string.Empty;
                                    nodeMatched2 = false;
                                    foreach (XAttribute attnTag in node.Attributes())
                                    {
                                        if (attTag.Name == attnTag.Name && attTag.Value == attnTag.Value)
                                        {
                                            nodeMatched2 = true;
                                            strMatchNotes2 = attTag.Name.ToString() + " matched";
                                            break;
                                        }
                                        else if (attTag.Name != attnTag.Name && attTag.Value == attnTag.Value)
                                        {
                                            nodeMatched2 = false;
                                            strMatchNotes2 = attTag.Name.ToString() + " mismatched|" + attTag.Name.ToString() + "|" + attnTag.Name.ToString();
                                            break;
                                        }
                                        else if (attTag.Name == attnTag.Name && attTag.Value != attnTag.Value)
                                        {
                                            // Example: currency="USD" against currency="EUR" gives
                                            // the note currency mismatched|USD|EUR.
                                            nodeMatched2 = false;
                                            strMatchNotes2 = attTag.Name.ToString() + " mismatched|" + attTag.Value + "|" + attnTag.Value;
                                            break;
                                        }

                                        else
                                        {
                                            nodeMatched2 = false;
                                            strMatchNotes2 = attTag.Name.ToString() + " unmatched";
                                        }
                                    }
                                    if (!nodeMatched2)
                                    {
                                        ew.WriteLine(parent.Element("positionId").Value + delim + qualifier + parent.Element("positionName").Value + qualifier + delim + parent.Name.ToString() + delim + inputTag.Name.ToString() + delim + strMatchNotes2);
                                    }
                                    tagMatch = tagMatch & nodeMatched2;
                                    strMatchNotes = strMatchNotes + "|" + strMatchNotes2;
                                }

                                if (tagMatch)
                                {
                                    nodeMatched = node;
                                    strMatchNotes = inputTag.Name.ToString() + " matched";
                                    break;
                                }
                                else
                                {
                                    strMatchNotes = inputTag.Name.ToString() + " unmatched";
                                }
                            }
                            else
                            {
                                // A same-valued leaf with no attributes ends the search with a
                                // matched note, but nodeMatched is not set here, so in this case
                                // the method returns null and callers see the match only in the
                                // notes.
                                tagMatch = true;
                                strMatchNotes = inputTag.Name.ToString() + " matched";
                                break;
                            }
                        }
                        else
                        {
                            // Each same-named leaf with a different value logs its own
                            // unmatchedValue row, so a tag that repeats in parent can produce
                            // several rows for one inputTag.
                            tagMatch = false;
                            strMatchNotes = inputTag.Name.ToString() + " unmatched";

                            ew.WriteLine(parent.Element("positionId").Value + delim + qualifier + parent.Element("positionName").Value + qualifier + delim + parent.Name.ToString() + delim + inputTag.Name.ToString() + delim + "unmatchedValue|" + inputTag.Value);
                        }
                    }
                }
            }

            // The out parameter is assigned on every path, including when parent has no children.
            matchNotes = strMatchNotes;
            return nodeMatched;
        }

        /// <summary>
        /// For each file named from reportDate, writes a tab-separated line for each position whose
        /// Fund bucket equals fund and whose InstrumentSubType bucket is Nat Gas, classified by the
        /// elements the position holds.
        /// </summary>
        private static void ReadPositionFile(string reportDate, string fund)
        {
            string dir = @"D:\RiskData\Clients\Client\NightlyRunData\";
            // No wildcard is added, so unless reportDate contains one, this matches at most the
            // one file with that exact name.
            string pattern = "verm." + reportDate + ".output.rml";

            foreach (string f in Directory.GetFiles(dir, pattern))
            {
                string positionname = string.Empty;

                XDocument doc = XDocument.Load(f);
                var doc2 = new XDocument();
                XElement positions = new XElement("positions");

                var rml1pos = doc.Descendants("positions").Elements().Select(pos => pos);

                int row = 0;
                // The output name depends only on reportDate and the writer overwrites, so if
                // several files matched, only the lines from the last one would remain.
                TextWriter tw = new StreamWriter(@"C:\RiskReporting\MarketData\NG_" + reportDate + ".txt");
                foreach (XElement p in rml1pos)
                {
                    // Every position needs customBucketList; without it the code throws outside
                    // the try below and the method ends.
                    foreach(XElement cdb in p.Element("customBucketList").Elements("customBucket"))
                        {
                        // The bucket value is upper-cased but fund is not, so fund must be passed
                        // in upper case to match anything; dimension names are compared exactly.
                        if (cdb.Element("customDimensionName").Value.Equals("Fund") &&
                            cdb.Element("customBucketValue").Value.ToUpper() == fund)
                            {
                            foreach (XElement cdb2 in p.Element("customBucketList").Elements("customBucket"))
                            {
                                if (cdb2.Element("customDimensionName").Value.Equals("InstrumentSubType") &&
                                   cdb2.Element("customBucketValue").Value.Equals("Nat Gas"))
                                {
                                    try
                                    {
                                        // The order of the tests matters: commodityName is checked
                                        // first, and within it optionType comes before
                                        // futuresExpiryDate, so a position that has both is
                                        // reported as commodityFutureOption.
                                        if (p.Element("commodityName") != null)
                                        {
                                            string psType = string.Empty;
                                            if (p.Element("optionType") != null)
                                            {
                                                 psType = "commodityFutureOption";
                                            }
                                            else if (p.Element("futuresExpiryDate") != null)
                                            {
                                                psType = "commodityFuture";
                                            }
                                            else
                                            {
                                                psType = "commodity";
                                            }
                                            tw.WriteLine(psType + "\t" + p.Element("commodityName").Value + "\t" + p.Element("positionName").Value + "\t" + p.Element("positionId").Value);
                                        }
                                        else if (p.Element("commodityBasisCurve")!=null)
                                        {
                                            tw.WriteLine("commodityBasisSwap" + "\t" + p.Element("commodityBasisCurve").Value + "\t" + p.Element("positionName").Value + "\t" + p.Element("positionId").Value);
                                        }
                                        else if((p.Element("longLeg").Element("commodityName"))!=null)
                                        {
                                            tw.WriteLine("commodityFutureSpreadOption" + "\t" + p.Element("longLeg").Element("commodityName").Value + "\t" + p.Element("positionName").Value + "\t" + p.Element("positionId").Value);
                                        }  
                                        else if((p.Element("equity"))!=null)
                                        {
                                            tw.WriteLine("equity" + "\t" + p.Element("equityName").Value + "\t" + p.Element("positionName").Value + "\t" + p.Element("positionId").Value);
                                        }
                                        else if ((p.Element("equityOption")) != null)
                                        {
                                            tw.WriteLine("equityOption" + "\t" + p.Element("equityName").Value + "\t" + p.Element("positionName").Value + "\t" + p.Element("positionId").Value);
                                        }
                                        else
                                        {
                                            tw.WriteLine("" + "\t" + "" + "\t" + p.Element("positionName").Value + "\t" + p.Element("positionId").Value);
                                        }
                                    }
                                    catch (NullReferenceException ex)
                                    {
                                        // The fallback line has three fields, one fewer than the
                                        // normal lines, and an empty first column.
                                        tw.WriteLine("" + "\t" + p.Element("positionName").Value + "\t" + p.Element("positionId").Value);
                                        Console.WriteLine(ex.Message);
                                    }
                                    // row counts the lines written, fallback lines included; the
                                    // break ends the subtype scan, so a single matching Fund
                                    // bucket writes the position once.
                                    row++;
                                    break;
                                 }
                            }
                        }
                    }
                }
                tw.Close();
                Console.WriteLine(row.ToString());
            }
        }

        /// <summary>
        /// For each file matching P.rml in sourceDir, writes one tab-separated line per position to
        /// MC.txt in destDir: element name, positionName, positionId, and discountCurve for
        /// positions whose element name contains bond in any case.
        /// </summary>
        private static void ListPositionInfo()
        {
            string destDir = @"";
            string sourceDir = @"";
            string pattern = "P.rml";

            foreach (string f in Directory.GetFiles(sourceDir, pattern))
            {
                string fdir = string.Empty;
                string fname = string.Empty;
                XDocument doc = XDocument.Load(f);
                var doc2 = new XDocument();
                XElement positions = new XElement("positions");

                var rml1pos = doc.Descendants("positions").Elements().Select(pos => pos);

                int row = 0;
                // MC.txt is overwritten for each source file, so if several files matched, only
                // the lines from the last one would remain.
                TextWriter tw = new StreamWriter(destDir + "MC.txt");
                foreach (XElement p in rml1pos)
                {
                    try
                    {
                        // Example: genericBondPosition contains bond after lower-casing, so its
                        // line includes the discount curve; a bond position without discountCurve
                        // throws and is skipped.
                        if (p.Name.ToString().ToLower().Contains("bond"))
                        {
                            tw.WriteLine(p.Name.ToString() + "\t" + p.Element("positionName").Value + "\t" + p.Element("positionId").Value + "\t" + p.Element("discountCurve").Value);
                        }
                        else
                        {
                            tw.WriteLine(p.Name.ToString() + "\t" + p.Element("positionName").Value + "\t" + p.Element("positionId").Value);
                        }
                    }
                    catch (NullReferenceException ex)
                    {
                        // A missing element only skips that position after printing the message;
                        // row still counts it, so the printed total is the number of positions
                        // seen, not lines written.
                        Console.WriteLine(ex.Message);
                    }

                    row++;
                }
                tw.Close();

                Console.WriteLine(row.ToString());
            }
        }

    }
}
