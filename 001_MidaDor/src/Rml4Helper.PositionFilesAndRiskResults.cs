/*
 * Reads and rewrites RML4 XML documents with LINQ to XML, and flattens RML result documents into
 * CSV. On the position side, one method builds a small sample file from a larger one, one merges
 * several files into one, one applies overrides in place to securities or holdings, and one
 * deletes holding groups. applyRMLOverrides relies on buildTagPath to turn each tag into a path
 * relative to a security or holding. It then hands that path, with the matching overrides from
 * RmlOverrideHelper, to that helper's add methods. On the results side, a loaded rmlResults
 * document is turned into DataTable rows through extractStatValue or extractReturnValues, and
 * RSCSVHelper.DataTableToCSV writes the table out. For statistics, the table's extra columns are
 * first derived from the element names found under the result cells.
 */
using SOLRETOR.Common;
using CsvHelper;
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.IO;

namespace MidaDor
{
    public partial class Rml4Helper

    {
        /// <summary>
        /// Generate RMServer input File from a collateral file
        /// </summary>
        public void CSVtoRML4PositionFile(string fileIn, string fileOut)
        {
            string fn = fileIn;
            string destFile = fileOut;

            // Models whose securities are added after the exchange-traded pass; each entry's model
            // name is matched against element names under a security's calibrated model.
            RMModel[] rm = {
                new RMModel("exchangeTraded", 3)
            };

            // Priced security names of every security taken so far, in order. It keeps the model
            // pass from taking a security twice and later decides which holdings are copied.
            ArrayList rnsl = new ArrayList();

            // The input is loaded as an XML document, whatever its extension; its securityList and
            // holdingList entries feed the new document, and the loaded document is not saved
            // back.
            XDocument allPos = XDocument.Load(fn);
            XDocument secList = new XDocument();
            XElement pi01 = new XElement("positionInformation");
            XElement sl = new XElement("securityList");
            XElement hgl = new XElement("holdingGroupList");

            // create the holding group
            XElement hg1 = new XElement(HOLDING_GROUP_ELEM_NAME,
                                      new XElement("holdingGroupName", "Sample Fund"),
                                      new XElement(CUSTOM_BUCKET_LIST_ELEM_NAME,
                                          new XElement(CUSTOM_BUCKET_ELEM_NAME,
                                            new XElement("customDimensionName", "RMG_ImportMode"),
                                            new XElement("customBucketValue", "Batch")),
                                          new XElement(CUSTOM_BUCKET_ELEM_NAME,
                                            new XElement("customDimensionName", "RMG_Owner"),
                                            new XElement("customBucketValue", "risk.user01@client.example")),
                                          new XElement(CUSTOM_BUCKET_ELEM_NAME,
                                            new XElement("customDimensionName", "clientPortfolioID"),
                                            new XElement("customBucketValue", "Sample Fund")),
                                          new XElement(CUSTOM_BUCKET_ELEM_NAME,
                                            new XElement("customDimensionName", "Permission"),
                                            new XElement("customBucketValue", "Shared")),
                                          new XElement(CUSTOM_BUCKET_ELEM_NAME,
                                            new XElement("customDimensionName", "Owner"),
                                            new XElement("customBucketValue", "risk.user01@client.example"))));
            // Collects the holdings copied into the single fixed holding group built above.
            XElement hl = new XElement("holdingList");
            // loop on th exchanged traded 
            IEnumerable<XElement> testSecurityList =
                   from el in allPos.Descendants("securityList").Elements() select el;

            // First pass: the first three securities with an ET_SECURITY_TYPE descendant are
            // taken; the loop keeps scanning after that but adds nothing once the counter reaches
            // three.
            int i = 0;
            foreach (XElement pos in testSecurityList)
            {
                if ((pos.Descendants(ET_SECURITY_TYPE).Count() > 0) && (i < 3))
                {
                    sl.Add(pos);
                    // The name is read from the first pricingData of the first pricingDataList, so
                    // every taken security must have that path.
                    rnsl.Add(pos.Element("pricingDataList").Element("pricingData").Element(PRICED_SECURITY_NAME_ELEM_NAME).Value);
                    i++;
                }
            }
            foreach (RMModel rs in rm){
                // add securities for run
                i = 0;
                // For each model, at most three securities whose calibratedModel contains an
                // element named after the model, and that are not taken yet, are added. The counter
                // is reset per model.
                foreach (XElement pos in testSecurityList){
                    if (pos.Element(CALIBRATED_MODEL_ELEM_NAME).Descendants(rs.model).Count() > 0){
                        // The limit is checked only when a further matching security is met, so
                        // the loop ends on the fourth match rather than right after the third add.
                        if (i >= 3) break;
                        // A security already taken, in the first pass or for an earlier model, is
                        // skipped without counting toward this model's limit.
                        if (rnsl.Contains(pos.Element("pricingDataList").Element("pricingData").Element(PRICED_SECURITY_NAME_ELEM_NAME).Value)) continue;
                        sl.Add(pos);
                        rnsl.Add(pos.Element("pricingDataList").Element("pricingData").Element(PRICED_SECURITY_NAME_ELEM_NAME).Value);
                        i++;
                    }
                }
            }

            // Holdings are picked by matching positionKey to a chosen name, grouped in selection
            // order. Example: names A then B, with holdings keyed B, A, A, give A, A, B. A name
            // with no holding adds nothing.
            foreach (var pr in rnsl)
                foreach (XElement pos in allPos.Descendants("holdingList").Elements().Where(tl => tl.Element("positionKey").Value.Equals(pr)))
                {
                    hl.Add(pos);
                }

            

            // The result is positionInformation holding the chosen securities, then a holding
            // group list with only the one fixed group.
            hg1.Add(hl);
            hgl.Add(hg1);
            pi01.Add(sl);
            pi01.Add(hgl);
            secList.Add(pi01);
            secList.Save(destFile);
        }

        /// <summary>
        /// For each matching file, writes one tab-separated line per child of a positions element:
        /// the element name, positionName and positionId, plus discountCurve for bond elements.
        /// </summary>
        private static void ListPositionInfo()
        {
            string Destination = "";
            string Source = "";
            string WildCardString = "P.rml";
            foreach (string fileName in Directory.GetFiles(Source, WildCardString))
            {
                string axisValue = string.Empty;
                string tcntValue = string.Empty;
                XDocument allPos = XDocument.Load(fileName);
                XDocument secList = new XDocument();
                XElement pi01 = new XElement("positions");
                // Only children of positions elements are listed; a file without any still gets
                // its output writer created, but no lines.
                IEnumerable<XElement> testSecurityList = from pos in allPos.Descendants("positions").Elements()
                                                         select pos;

                int i = 0;
                TextWriter pFile = new StreamWriter(Destination + "MC.txt");


                foreach (XElement pos in testSecurityList)
                {
                    try
                    {

                        // Bond detection is a case-insensitive substring test on the element name,
                        // so any name containing bond gets the extra discountCurve column.
                        if (pos.Name.ToString().ToLower().Contains("bond"))
                        {
                            pFile.WriteLine( pos.Name.ToString() + "\t" + pos.Element("positionName").Value + "\t" + pos.Element("positionId").Value + "\t" + pos.Element("discountCurve").Value);

                        }
                        else
                        {
                            pFile.WriteLine(pos.Name.ToString() + "\t" + pos.Element("positionName").Value + "\t" + pos.Element("positionId").Value);

                        }
                    }
                    catch (NullReferenceException ex)
                    {
                        // A position missing one of the read children throws when its value is
                        // read. The message is printed and that position is skipped, with no
                        // partial line, because the string is built before WriteLine runs.
                        Console.WriteLine(ex.Message);
                    }
                    i++;

                }
                // The writer is closed after each source file.
                pFile.Close();
            }

        }

        /// <summary>
        /// Combine RML positon files into a single file to be used for run
        /// </summary>
        /// <param name="dir">Source directory</param>
        /// <param name="pattern">Matching pattern ex. *.rml</param>
        /// <param name="xmlDest">Destination RML file</param>
        public void combineRMLPositions(string dir, string pattern, string xmlDest)
        {
            XDocument xmlRmlDest = new XDocument();
            XDocument xmlRmlSource = new XDocument();
            XElement pi = new XElement("positionInformation");
            XElement sl = new XElement("securityList");
            XElement hgl = new XElement("holdingGroupList");
            Hashtable hg = new Hashtable();  // key = holdingGroup, Value = XElement
            string hgName = string.Empty;
            try
            {
                // Files are processed in the order Directory.GetFiles returns them, and every
                // security from every file is appended with no check for duplicates.
                foreach (string fileName in Directory.GetFiles(dir, pattern))
                {
                    xmlRmlSource = XDocument.Load(fileName);
                    foreach (XElement positions in xmlRmlSource.Descendants("securityList").Elements())
                    {
                        sl.Add(positions);
                    }
                   
                    foreach (XElement holding in xmlRmlSource.Descendants("holdingGroupList").Elements())
                    {
                        hgName = holding.Element("holdingGroupName").Value;

                        // The first group with a given holdingGroupName is added whole; later
                        // groups of that name contribute only their holdings. Example: files A and
                        // B both holding group G, with holdings h1 and h2, give one G listing h1
                        // then h2.
                        if (!hg.ContainsKey(hgName))
                        {
                            hg.Add(hgName, holding);
                            hgl.Add(holding);

                        }
                        else
                        {
                            // The merge target is found by scanning hgl by name; the hashtable
                            // only records which names are already present.
                            foreach (XElement hl in hgl.Elements())
                            {
                                if (hl.Element("holdingGroupName").Value == hgName)
                                {
                                    {

                                        // Descendants is used, so holdings under any holdingList
                                        // inside the later group are appended to the first
                                        // holdingList of the kept group.
                                        foreach (XElement holding2 in holding.Descendants("holdingList").Elements())
                                        {
                                            hl.Element("holdingList").Add(holding2);
                                        }
                                    }
                                }
                            }
                        }
                    }


                }
                // The combined securities come before the holding group list in the output.
                pi.Add(sl);
                pi.Add(hgl);
                xmlRmlDest.Add(pi);
                xmlRmlDest.Save(xmlDest);
            }
            catch (XmlException ex)
            {
                // An error before the save leaves the destination unwritten. XML errors are
                // rethrown with the message and the document's source URI; any other error is
                // rethrown with its message only.
                throw new Exception("Error combining XML positions: " + ex.Message + " from " + ex.SourceUri);
            }
            catch (Exception err)
            {
                throw new Exception("Error combining XML positions: " + err.Message);
            }
        }

        /// <summary>
        /// Override RML4 Securities tags and values
        /// </summary>
        /// <param name="RMLType">RML4Sec or RML4Hld </param>
        /// <param name="sourceFile">Source RML4 file</param>
        /// <param name="overridBy">what securities to override</param>
        /// <param name="ro">Override RML Array</param>
        public void applyRMLOverrides(string RMLType, string sourceFile, string overridBy, RMLOverride[] ro)
        {
            //Loop on securities in the RML source
            //Get all the overrides for matching securities - by dims
            //for each security apply overrides 

            RmlOverrideHelper rh = new RmlOverrideHelper();
            string securityDim = string.Empty;
            string xpath = string.Empty;

            // RML4Sec works on each child of securityList and RML4Hld on each holding in every
            // group's holdingList; the same RMLType later decides how buildTagPath forms paths.
            if (RMLType == "RML4Sec")
            {
                 xpath = "/positionInformation/securityList/*";
            }
            else if (RMLType == "RML4Hld")
            {
                xpath = "/positionInformation/holdingGroupList/holdingGroup/holdingList/*";
            }

            XDocument xDoc = XDocument.Load(sourceFile);

            foreach (XElement sl in xDoc.XPathSelectElements(xpath))
            {
                // The key is reset for each element, so an element without the dimension gets an
                // empty key rather than the previous element's value.
                securityDim = "";
                foreach (XElement dims in sl.Elements(CUSTOM_BUCKET_LIST_ELEM_NAME).Elements(CUSTOM_BUCKET_ELEM_NAME))
                {
                    if (dims.Element("customDimensionName").Value.Equals(overridBy))
                    {
                        securityDim = dims.Element("customBucketValue").Value;
                    }

                    // The first bucket whose dimension matches with a non-empty value ends the
                    // search.
                    if (securityDim != "")
                        break;
                }
                // Only the overrides the helper returns for this key are applied, in the order
                // they are returned.
                foreach (RMLOverride ovr in rh.filterRMLOverrides(securityDim, ro))
                {
                    // Each override runs in its own try, so one that fails is logged and the rest
                    // still apply to this element and later ones.
                    try
                    {
                        string elementXpath;
                        switch (ovr.TagGroup)
                        {
                            case "rmlFieldList":
                                 // Field list paths are relative to the element; for securities
                                 // they pass through the first model under calibratedModel.
                                 elementXpath = buildTagPath(RMLType, ovr.TagGroup, sl);
                                rh.addRmlFieldList(sl, ovr, elementXpath);
                                Console.WriteLine("Override Rml tag: Instrument Key = " + securityDim + ": Tag = " + ovr.overridePairs[0].tagValue);
                                break;
                            case "rmlFieldListCollat":
                                // The collateral variant targets the same rmlFieldList path as the
                                // plain field list and differs only in the helper method it calls.
                                elementXpath = buildTagPath(RMLType, "rmlFieldList", sl);
                                rh.addRmlFieldListCollat(sl, ovr, elementXpath);
                                Console.WriteLine("Override Rml tag: Instrument Key = " + securityDim + ": Tag = " + ovr.overridePairs[0].tagValue);
                                break;
                            case "cashFlows":
                                // Cash flow overrides use a fixed path under cashFlowModel,
                                // whatever RMLType is.
                                elementXpath = "calibratedModel/cashFlowModel/cashFlows";
                                rh.addRmlCashflows(sl, ovr, elementXpath);
                                Console.WriteLine("Override CasFlow: Instrument Key = " + securityDim + ": Tag = " + ovr.overridePairs[0].tagValue);
                                break;
                            case "cashFlowsNotional":
                                elementXpath = "calibratedModel/cashFlowModel/cashFlows";
                                rh.addRmlCashFlowsNotional(sl, ovr, elementXpath);
                                Console.WriteLine("Override CasFlow: Instrument Key = " + securityDim + ": Tag = " + ovr.overridePairs[0].tagValue);
                                break;
                            case "syntheticCdoCollat":
                                elementXpath = "calibratedModel/cashFlowModel/cashFlows";
                                // The synthetic CDO cases pass no path to the helper; the two
                                // differ only by the boolean, which is true for the issuer
                                // variant.
                                rh.addRmlSynthticCdoCollat(sl, ovr,false);
                                Console.WriteLine("Override CasFlow: Instrument Key = " + securityDim + ": Tag = " + ovr.overridePairs[0].tagValue);
                                break;
                            case "syntheticCdoCollatIssuer":
                                elementXpath = "calibratedModel/cashFlowModel/cashFlows";
                                rh.addRmlSynthticCdoCollat(sl, ovr, true);
                                Console.WriteLine("Override CasFlow: Instrument Key = " + securityDim + ": Tag = " + ovr.overridePairs[0].tagValue);
                                break;
                            default:
                                // A non-empty TagGroup names a group element under the built path;
                                // an empty one means a single tag whose name and value come from
                                // the first override pair.
                                if (ovr.TagGroup.Length > 0)
                                {
                                    elementXpath = buildTagPath(RMLType, ovr.TagGroup, sl);
                                    rh.addRmlTagGroupElement(sl, ovr, elementXpath);
                                    Console.WriteLine($"{ovr.TagGroup}" + " Added: Instrument Key = " + securityDim + ": Date = " + ovr.overridePairs[0].tagValue);
                                }
                                else
                                {
                                    elementXpath = buildTagPath(RMLType, ovr.overridePairs[0].tagKey, sl);
                                    rh.addRmlTag(sl, ovr.overridePairs[0].tagValue, elementXpath);
                                    Console.WriteLine($"{ovr.overridePairs[0].tagKey}" + " Added: Instrument Key = " + securityDim + ": Date = " + ovr.overridePairs[0].tagValue);
                                }
                                break;
                        }
                    }catch (Exception e)
                    {
                        // The failure line names the first override pair's tag key, whichever pair
                        // caused the error.
                        Console.WriteLine("Override Failed: Instrument Key = " + securityDim + ": Tag = " + ovr.overridePairs[0].tagKey + ": " + e.Message);
                               
                    }
                }
            }
            // The source file is overwritten with every change that was applied, including on
            // elements where some overrides failed.
            xDoc.Save(sourceFile);

        }

        /// <summary>
        /// Returns a path relative to a security or holding: for RML4Hld the tag as given, for
        /// RML4Sec the tag under calibratedModel and its first child. Example: if that child is
        /// cashFlowModel, rmlFieldList becomes calibratedModel/cashFlowModel/rmlFieldList. With no
        /// calibratedModel, or another RMLType, the result is empty.
        /// </summary>
        public string buildTagPath(string RMLType, string tagPathIn, XElement node)
        {
            string tagPath = string.Empty;

            if (RMLType == "RML4Hld")
            {
                tagPath = tagPathIn;
            }
            else if (RMLType == "RML4Sec")
            {
                foreach (XElement calibratedModel in node.XPathSelectElements("./calibratedModel"))
                {
                    // The cast requires the first child node to be an element; with several
                    // calibratedModel children, the last one sets the path.
                    XElement firstModel = (XElement)calibratedModel.FirstNode;
                    tagPath = "calibratedModel/"+firstModel.Name.ToString() + "/" + tagPathIn;
                }
            }

            return tagPath;
        }

        /// <summary>
        /// Removes the holding groups with the given name from an RML4 file
        /// </summary>
        /// <param name="sourceFile">RML4 file to update</param>
        /// <param name="holdingGroupName">name of the holding group to remove</param>

        public void deleteHoldingGroup(string sourceFile, string holdingGroupName)
        {
            string xpath = string.Empty;
            xpath = "/positionInformation/holdingGroupList/*";


            XDocument xDoc = XDocument.Load(sourceFile);
            // ToList takes a snapshot, so removing groups does not disturb the enumeration. Every
            // group with the exact name is removed, and the file is rewritten even when none
            // matched.
            foreach (XElement hg in xDoc.XPathSelectElements(xpath).ToList())
            {
                if (hg.Element("holdingGroupName").Value.Equals(holdingGroupName))
                {
                    hg.Remove();

                }


            }
            xDoc.Save(sourceFile);
        }
        /// <summary>
        /// Writes one CSV row per statistic result whose result cell has content: text results
        /// first, then numeric ones. Each row carries the identifying names, the value, and a
        /// position or custom bucket key.
        /// </summary>
        public void ProcessRiskResultsStatistics(string rmlSource, string csvDestination, bool includeTotals)

        {
            XDocument xDoc = XDocument.Load(rmlSource);
           
            DataTable statdata = new DataTable();

            statdata.Columns.Add("valuationSpecName");
            statdata.Columns.Add("baseBenchmarkPairName");
            statdata.Columns.Add("statisticName");
            statdata.Columns.Add("drilldownName");
            statdata.Columns.Add("positionName");
            statdata.Columns.Add("positionId");
            statdata.Columns.Add("resultValue");
           
            try
            {
                // Results are read from rmlResults/runAnalysis/statResults; a missing level makes
                // the access throw, and the catch below wraps that.
                XElement statResultsXE = xDoc.Element("rmlResults").Element("runAnalysis").Element("statResults");
                IEnumerable<XElement> statResults = ExtractStatResults(statResultsXE);
                IEnumerable<XElement> textStatResults = ExtractTextStatResults(statResultsXE);

                // The extra columns are added here, before any row is created, so every row has
                // them.
                HashSet<string> extraDimensionColumns = PrepareExtraDimensionColumns(statResults, textStatResults, statdata);

                //extract resultValue==TEXT statResults
                foreach (XElement sr in textStatResults)
                {
                    if (sr.Elements(RESULT_CELL_ELEM_NAME).Descendants().Any())
                    {
                        DataRow dr = statdata.NewRow();
                        dr["valuationSpecName"] = sr.Element("valuationSpecName").Value;
                        dr["baseBenchmarkPairName"] = sr.Element("baseBenchmarkPairName").Value;
                        dr["statisticName"] = sr.Element("statisticName").Value;
                        // A positionDetailName is appended to the statistic name after a colon;
                        // statistic A with detail B gives A:B.
                        if (sr.Elements("positionDetailName").Any())
                        {
                            string statisticName = sr.Element("statisticName").Value;
                            string positionDetailName = sr.Element("positionDetailName").Value;
                            dr["statisticName"] = statisticName + ":" + positionDetailName;
                        }
                        dr["drilldownName"] = sr.Element("drilldownName").Value;
                        // Text results take their value from textResultValue and, unlike numeric
                        // ones, fill no extra dimension columns.
                        dr["resultValue"] = sr.Element("textResultValue").Value;
                        if (sr.Element(RESULT_CELL_ELEM_NAME).Elements("position").Any())
                        {
                            XElement position = sr.Element(RESULT_CELL_ELEM_NAME).Element("position");
                            dr["positionName"] = position.Element("positionName").Value;
                            dr["positionId"] = position.Element("positionId").Value;
                        }
                        else if (sr.Element(RESULT_CELL_ELEM_NAME).Elements(CUSTOM_BUCKET_ELEM_NAME).Any())
                        {
                            // With no position child, the custom bucket's dimension name and value
                            // go into positionName and positionId.
                            XElement customBucket = sr.Element(RESULT_CELL_ELEM_NAME).Element(CUSTOM_BUCKET_ELEM_NAME);
                            dr["positionName"] = customBucket.Element("customDimensionName").Value;
                            dr["positionId"] = customBucket.Element("customBucketValue").Value;
                        }
                        statdata.Rows.Add(dr);
                    }
                }
                foreach (XElement sr in statResults)
                {
                    // A result whose cell has neither a position nor a custom bucket child adds no
                    // row.
                    if (sr.Elements(RESULT_CELL_ELEM_NAME).Descendants().Any())
                    {
                        if (sr.Element(RESULT_CELL_ELEM_NAME).Elements("position").Any())
                        {
                            extractStatValue(statdata, sr, "position", "positionName", "positionId", extraDimensionColumns);
                        }
                        else if (sr.Element(RESULT_CELL_ELEM_NAME).Elements(CUSTOM_BUCKET_ELEM_NAME).Any())
                        {
                            extractStatValue(statdata, sr, CUSTOM_BUCKET_ELEM_NAME, "customDimensionName", "customBucketValue", extraDimensionColumns);
                        }
                    }
                }

                RSCSVHelper.DataTableToCSV(statdata, csvDestination, true);
            }
            catch (Exception e)
            {
                // Any failure, including the CSV write, is rethrown with the original as inner
                // exception.
                throw new Exception("Error reading statResults: " + e.Message, e);
            }
        }
        /// <summary>
        /// Every element name found at any depth under a result cell of either kind becomes a
        /// column, except position, positionName and positionId. The HashSet keeps each name once.
        /// Nested names such as a custom bucket's children are kept too, though extractStatValue
        /// fills only direct children of the cell.
        /// </summary>
        private HashSet<string> PrepareExtraDimensionColumns(IEnumerable<XElement> statResults, IEnumerable<XElement> textStatResults, DataTable dtStatResults)
        {
            List<string> predefinedDimensionColumns = new() { "position", "positionName", "positionId" };
            HashSet<string> extraDimensionColumns = new();
            ExtractDimensionColumns(statResults, extraDimensionColumns);
            ExtractDimensionColumns(textStatResults, extraDimensionColumns);
            extraDimensionColumns = FilterOutPredefinedColumns(extraDimensionColumns, predefinedDimensionColumns);
            foreach (string dimension in extraDimensionColumns)
            {
                dtStatResults.Columns.Add(dimension);
            }
            return extraDimensionColumns;
        }

        private HashSet<string> FilterOutPredefinedColumns(HashSet<string> extraDimensionColumns, List<string> predefinedDimensionColumns)
        {
            return extraDimensionColumns.Where(col => !predefinedDimensionColumns.Contains(col)).ToHashSet();
        }

        private void ExtractDimensionColumns(IEnumerable<XElement> statResults, HashSet<string> colNames)
        {
            foreach (XElement statResult in statResults)
            {
                // The input sequences are lazy queries, so they are evaluated here and again when
                // the rows are built.
                statResult.Element(RESULT_CELL_ELEM_NAME).Descendants().ToList().Select(item => item.Name.ToString()).ToList().ForEach(itemName => colNames.Add(itemName));
            }
        }

        //extract resultValue statResults
        private IEnumerable<XElement> ExtractStatResults(XElement statResultsXE)
        {
            return statResultsXE.Elements("statResult").Where(s => !s.Element("statisticName").Name.ToString().Contains("simulatedReturnsStatResult"));
        }
        /// <summary>
        /// Same selection as ExtractStatResults, but for textStatResult elements.
        /// </summary>
        private IEnumerable<XElement> ExtractTextStatResults(XElement statResultsXE)
        {
            return statResultsXE.Elements("textStatResult").Where(s => !s.Element("statisticName").Name.ToString().Contains("simulatedReturnsStatResult"));
        }

        /// <summary>
        /// Writes one CSV row per simulated return value, pairing each value with the return name
        /// at the same index; nothing is written when statResults has no simulatedReturnsStatResult
        /// child.
        /// </summary>
        public void ProcessRiskResultsPnL(string rmlSource, string csvDestination, bool includeTotals)
        {
            XDocument xDoc = XDocument.Load(rmlSource);

            DataTable statdata = new DataTable();

            statdata.Columns.Add("valuationSpecName");
            statdata.Columns.Add("positionId");
            statdata.Columns.Add("simulatedReturnsName");
            statdata.Columns.Add("simulatedReturnsValue");

            string[] returnNames = null;

            XElement statResultsXE = xDoc.Element("rmlResults").Element("runAnalysis").Element("statResults");
            XElement runAnalysisXE = xDoc.Element("rmlResults").Element("runAnalysis");

            try
            {
                if (statResultsXE.Elements("simulatedReturnsStatResult").Any())
                {
                    // Without the names element returnNames stays null, and the first value
                    // extracted then throws, ending in the wrapped exception below.
                    if (runAnalysisXE.Elements("simulatedReturnsNamesForStatistics").Any())
                    {
                        int counter = 0;
                        // Names come from the first simulatedReturnsNames as a tab-separated list,
                        // and the array has two spare slots beyond them. Example: S1, S2 and S3
                        // give a five-slot array whose last two entries stay null.
                        string[] names = runAnalysisXE.Element("simulatedReturnsNamesForStatistics").Element("simulatedReturnsNamesForStatistic").Element("simulatedReturnsNames").Value.ToString().Split('\t');
                        returnNames = new string[names.Count() + 2];
                        foreach (var item in names)
                        {
                            returnNames[counter] = item;
                            counter++;
                        }
                    }

                    // Rows come from simulatedReturnsStatResult elements anywhere in the document,
                    // not just under statResults; a result with an empty value list is skipped.
                    foreach (XElement sr in from s in xDoc.Descendants("simulatedReturnsStatResult") select s)
                    {
                        if (sr.Element("simulatedReturnsValues").Value.ToString().Length > 0)
                        {
                            if (sr.Element(RESULT_CELL_ELEM_NAME).Elements("position").Any())
                            {
                                extractReturnValues(statdata, returnNames, sr, "position", "positionName", "positionId");
                            }
                            else if (sr.Element(RESULT_CELL_ELEM_NAME).Elements(CUSTOM_BUCKET_ELEM_NAME).Any())
                            {
                                extractReturnValues(statdata, returnNames, sr, CUSTOM_BUCKET_ELEM_NAME, "customDimensionName", "customBucketValue");
                            }
                        }
                    }

                    RSCSVHelper.DataTableToCSV(statdata, csvDestination, true);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw new Exception("Error reading statResults", e);
            }
        }

        /// <summary>
        /// Splits the tab-separated values and adds one row for each, named by the same index in
        /// the names array. Example: values 0.1, -0.2 and 0.3 with names S1, S2, S3 give rows
        /// S1=0.1, S2=-0.2, S3=0.3. More values than the array holds throw.
        /// </summary>
        private static void extractReturnValues(DataTable dtStatResults, string[] arSimulatedReturnsNames, XElement sr, string elemName, string posName, string posId)
        {
            string[] returns = sr.Element("simulatedReturnsValues").Value.ToString().Split('\t');
            int i = 0;
            foreach (var item in returns)
            {
                DataRow dr = dtStatResults.NewRow();
                dr["valuationSpecName"] = sr.Element("valuationSpecName").Value;
                var position = sr.Element(RESULT_CELL_ELEM_NAME).Element(elemName);
                // Only the id child is written; for a custom bucket, the positionId column holds
                // customBucketValue.
                dr["positionId"] = position.Element(posId).Value;
                dr["simulatedReturnsName"] = arSimulatedReturnsNames[i];
                dr["simulatedReturnsValue"] = item;
                dtStatResults.Rows.Add(dr);
                i++;
            }
        }

        /// <summary>
        /// Fills one row from a numeric result; elemName, posName and posId choose whether the key
        /// comes from the position child or the custom bucket child.
        /// </summary>
        private void extractStatValue(DataTable dtStatResults, XElement sr, string elemName, string posName, string posId, HashSet<string> extraDimensionColumns)
        {
            DataRow dr = dtStatResults.NewRow();
            dr["valuationSpecName"] = sr.Element("valuationSpecName").Value;
            dr["baseBenchmarkPairName"] = sr.Element("baseBenchmarkPairName").Value;
            dr["statisticName"] = sr.Element("statisticName").Value;
            dr["drilldownName"] = sr.Element("drilldownName").Value;
            dr["resultValue"] = sr.Element("resultValue").Value;
            var position = sr.Element(RESULT_CELL_ELEM_NAME).Element(elemName);
            dr["positionName"] = position.Element(posName).Value;
            dr["positionId"] = position.Element(posId).Value;
            // Extra dimensions are read only from direct children of the result cell; a column
            // with no such child stays empty in this row.
            foreach (string dimension in extraDimensionColumns)
            {
                XElement dimElem = sr.Element(RESULT_CELL_ELEM_NAME).Element(dimension);
                if (dimElem != null) dr[dimension] = dimElem.Value;
            }
            dtStatResults.Rows.Add(dr);
        }

        public List<string> ListHoldingGroups()
        {
            List<string> holdingGroups = new();
            return holdingGroups;
        }
        public List<string> ListSecurities()
        {
            List<string> securities = new();
            return securities;
        }
        public List<string> ListHoldings(string holdingGroup)
        {
            List<string> holdings = new();
            return holdings;
        }

        class customBucket
        {
            public string customDimensionName { get; set; }
            public string customBucketValue { get; set; }
        }

    }
}
