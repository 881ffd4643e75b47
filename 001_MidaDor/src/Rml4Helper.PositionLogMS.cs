/*
 * Turns the XML read from rmlSourceStream into delimited position-log text. It reads a process
 * date, builds one DataTable row per holding detail and one per security detail, and joins the two
 * tables on the priced security name. RMMonitor enriches the joined rows, with an issue map when
 * one is given, and RSCSVHelper writes them into the caller's body and header strings. Custom
 * bucket names found anywhere in the document are numbered in first-seen order in two shared
 * tables, one for holdings and one for securities, and these tables later drive the header
 * rewrite. The stages run in a fixed order, and most failures inside a stage come back wrapped in
 * an exception that names that stage.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MidaDor {
    public partial class Rml4Helper {
        /// <summary>
        /// Reads the whole source stream, fills the holding and security tables, and then writes
        /// the generated text through the body and header ref parameters. Neither ref string is
        /// touched until the final stage. issueMapStream may be null, and then enrichment runs
        /// without an issue map. When the document yields no security rows, the output carries
        /// holding columns only.
        /// </summary>
        private void ProcessPositionLogMSToString(Stream rmlSourceStream, Stream issueMapStream, ref string body, ref string header)
        {
            // Scratch values for the holding or security being read. The loops reset the values
            // they use at the start of every element, so text from one row does not leak into the
            // next. The exceptions are dateKey, which is set once per document, and
            // holdingGroupName, which is set once per group.
            string resMessage = "";
            string securityMessage = "";
            // Holds the current element's bucket list as Name~Value pairs joined by pipes. The
            // holding loop and the security loop both reuse it.
            string secCustomBucketList = "";
            string holdingGroupName = "";
            string holdingName = "";
            string proxyMessage = "";
            string dateKey = "";
            string status = "";
            string inputModel = "";
            string outputModel = "";
            string solretorSecurityMappingRule = "";
            string solretorMappingVersion = "";
            string presentValue = "";
            string presentValueLocal = "";
            string currency = "";
            string inputPrice = "";
            string priceDate = "";
            string pricedSecName = "";
            string clientMktVal = "";
            string clientMktValCcy = "";
            string quantity = "";
            string quantityType = "";
            string engPositionType = "";
            string engLongShort = "";
            string engMaturity = "";
            string engRegion = "";
            string engSecType = "";
            string engYieldCurveFamily = "";
            string gicsSector = "";
            string gicsIndustryGroup = "";
            string gicsIndustry = "";
            string gicsSubIndustry = "";
            string rmgDescript = "";
            string rmgProxied = "";
            string rmgStatus = "";
            string validationMessage = "";
            string ehrichmentMessage = "";
            string warningMessage = "";
            string errorMessage = "";
            string mappingMessage = "";
            // Used only by the header rewrite calls at the end. The body text is produced by
            // RSCSVHelper.LINQResultsToString.
            string delimiter = ",";
            // Loads the entire document into memory. This line sits outside every try block, so a
            // malformed stream reaches the caller as the original exception, not a wrapped one.
            XDocument xmlDoc = XDocument.Load(rmlSourceStream);
            // Every element lookup below is qualified with this namespace, so elements in any
            // other namespace are not found.
            XNamespace nsV885 = XNamespace.Get(XML_NAMESPACE);

            // One all-string row per holding detail. The column names here must match the
            // assignments in the holding loop and the fields read in the join.
            DataTable holdingDataTable = new DataTable();
            // One all-string row per security detail, keyed for the join by the same priced
            // security name column as the holding table.
            DataTable securityDataTable = new DataTable();
            // Holding bucket numbering shared across the whole document. hldBucketTags maps number
            // to name and hldBucketValues maps name to number, and both are always added to
            // together, so they hold the same pairs. The first new name seen gets 1, the next gets
            // 2, and so on, in whichever holding each name first appears.
            Hashtable hldBucketTags = new Hashtable();
            Hashtable hldBucketValues = new Hashtable();
            // The same numbering for securities, kept apart from the holding numbering. Both
            // security custom buckets and unrecognised engine tags draw their numbers from these
            // two tables.
            Hashtable secBucketTags = new Hashtable();
            Hashtable secBucketValues = new Hashtable();
            // Per-row tables from bucket number to value. A new one is created for each holding
            // and each security, so a bucket that a row lacks leaves its number unset.
            Hashtable hldCustomBucketValues = new Hashtable();
            Hashtable secCustomBucketValues = new Hashtable();
            // Holds the bucket number looked up for the bucket being stored, not a count.
            int tagCount = 0;
            // Used once, after the join, to enrich the merged table.
            RMMonitor rmmonitor = new RMMonitor();

            //setup the output datatables
            //remember to update the select clause in the LINQ join below as well if adding one or more columns to the column list
            #region Define Columns in Tables

            holdingDataTable.Columns.Add("DateKey");

            // Join key column. The security table defines a column under the same constant.
            holdingDataTable.Columns.Add(NS_PRICED_SECURITY_NAME_ELEM_NAME);
            // StatusLevel and HldStatus both receive the holding status, and IssueMessage and
            // SecResolutionMessage both receive the resolution messages. The join reads only
            // HldStatus and SecResolutionMessage of these four.
            holdingDataTable.Columns.Add("StatusLevel");
            holdingDataTable.Columns.Add("IssueMessage");
            holdingDataTable.Columns.Add("ProxyMessage");
            holdingDataTable.Columns.Add("HldStatus");
            holdingDataTable.Columns.Add("SecResolutionMessage");
            holdingDataTable.Columns.Add("HoldingName");
            holdingDataTable.Columns.Add("HoldingGroupName");
            // The value comes from its own element, while the currency column next to it is filled
            // from a custom bucket of that name.
            holdingDataTable.Columns.Add(CLIENT_MARKET_VALUE_ELEM_NAME);
            holdingDataTable.Columns.Add(CB_CLIENT_MARKET_VALUE_CCY);
            holdingDataTable.Columns.Add("Quantity");
            holdingDataTable.Columns.Add("QuantityType");

            // These three columns are filled from custom buckets with these names, which then stay
            // out of the numbered bucket columns.
            holdingDataTable.Columns.Add(CB_RMG_SECURITY_DESCRIPTION);
            holdingDataTable.Columns.Add(CB_RMG_POSITION_IS_PROXIED);
            holdingDataTable.Columns.Add(CB_RMG_POSITION_STATUS);

            //define columns for all holding level custom buckets
            holdingDataTable.Columns.Add("HldCustomBucketList");
            // Ten numbered holding bucket columns, indexed by the numbers in hldBucketValues. The
            // fill loop writes from 1 up to the smaller of the known name count and
            // nofHldCustomBucket.
            holdingDataTable.Columns.Add("HldCustomBucket1");
            holdingDataTable.Columns.Add("HldCustomBucket2");
            holdingDataTable.Columns.Add("HldCustomBucket3");
            holdingDataTable.Columns.Add("HldCustomBucket4");
            holdingDataTable.Columns.Add("HldCustomBucket5");
            holdingDataTable.Columns.Add("HldCustomBucket6");
            holdingDataTable.Columns.Add("HldCustomBucket7");
            holdingDataTable.Columns.Add("HldCustomBucket8");
            holdingDataTable.Columns.Add("HldCustomBucket9");
            holdingDataTable.Columns.Add("HldCustomBucket10");

            // Price date and input price are read from inside the Valuation element.
            securityDataTable.Columns.Add("PriceDate");
            securityDataTable.Columns.Add(NS_PRICED_SECURITY_NAME_ELEM_NAME);
            securityDataTable.Columns.Add("SecStatus");
            securityDataTable.Columns.Add("ValidationMessage");
            // Named by the enrichment message element constant. The join reads it back through the
            // same constant.
            securityDataTable.Columns.Add(ENRICHMENT_MSG_ELEM_NAME);
            securityDataTable.Columns.Add("WarningMessage");
            securityDataTable.Columns.Add("ErrorMessage");
            securityDataTable.Columns.Add("MappingMessage");
            // Receives the combined text of the error, warning, enrichment, validation and mapping
            // messages, built in the security loop.
            securityDataTable.Columns.Add("SecurityMessages");
            securityDataTable.Columns.Add("InputModel");
            securityDataTable.Columns.Add("OutputModel");
            // Keyed by ET_SOLRETOR_MAPPING_RULE but filled from the custom bucket named
            // CB_SOLRETOR_SEC_MAPPING_RULE.
            securityDataTable.Columns.Add(ET_SOLRETOR_MAPPING_RULE);
            securityDataTable.Columns.Add(CB_SOLRETOR_MAP_VERSION);
            securityDataTable.Columns.Add("Currency");
            securityDataTable.Columns.Add("PresentValue");
            securityDataTable.Columns.Add("PresentValueLocal");
            securityDataTable.Columns.Add("InputPrice");
            // These columns are filled from engine tags. MaturityDate and Region can also come
            // from custom buckets of those names.
            securityDataTable.Columns.Add("YieldCurveFamily");
            securityDataTable.Columns.Add("LongShort");
            securityDataTable.Columns.Add("MaturityDate");
            securityDataTable.Columns.Add("SecurityType");
            securityDataTable.Columns.Add("Region");
            // The four GICS columns are filled from custom buckets carrying these names.
            securityDataTable.Columns.Add(ET_GICS_SECTOR);
            securityDataTable.Columns.Add(ET_GICS_INDUSTRY_GROUP);
            securityDataTable.Columns.Add(ET_GICS_INDUSTRY);
            securityDataTable.Columns.Add(ET_GICS_SUB_INDUSTRY);

            //define columns for all security level custom buckets
            securityDataTable.Columns.Add("SecCustomBucketList");
            // Thirty numbered security bucket columns shared by custom buckets and unrecognised
            // engine tags. The fill loop stops at nofSecCustomBucket and ignores any column it
            // fails to write.
            securityDataTable.Columns.Add("SecCustomBucket1");
            securityDataTable.Columns.Add("SecCustomBucket2");
            securityDataTable.Columns.Add("SecCustomBucket3");
            securityDataTable.Columns.Add("SecCustomBucket4");
            securityDataTable.Columns.Add("SecCustomBucket5");
            securityDataTable.Columns.Add("SecCustomBucket6");
            securityDataTable.Columns.Add("SecCustomBucket7");
            securityDataTable.Columns.Add("SecCustomBucket8");
            securityDataTable.Columns.Add("SecCustomBucket9");
            securityDataTable.Columns.Add("SecCustomBucket10");
            securityDataTable.Columns.Add("SecCustomBucket11");
            securityDataTable.Columns.Add("SecCustomBucket12");
            securityDataTable.Columns.Add("SecCustomBucket13");
            securityDataTable.Columns.Add("SecCustomBucket14");
            securityDataTable.Columns.Add("SecCustomBucket15");
            securityDataTable.Columns.Add("SecCustomBucket16");
            securityDataTable.Columns.Add("SecCustomBucket17");
            securityDataTable.Columns.Add("SecCustomBucket18");
            securityDataTable.Columns.Add("SecCustomBucket19");
            securityDataTable.Columns.Add("SecCustomBucket20");
            securityDataTable.Columns.Add("SecCustomBucket21");
            securityDataTable.Columns.Add("SecCustomBucket22");
            securityDataTable.Columns.Add("SecCustomBucket23");
            securityDataTable.Columns.Add("SecCustomBucket24");
            securityDataTable.Columns.Add("SecCustomBucket25");
            securityDataTable.Columns.Add("SecCustomBucket26");
            securityDataTable.Columns.Add("SecCustomBucket27");
            securityDataTable.Columns.Add("SecCustomBucket28");
            securityDataTable.Columns.Add("SecCustomBucket29");
            securityDataTable.Columns.Add("SecCustomBucket30");


            #endregion

            //get the process level information from the top element
            try
            {
                // The document root must be the position translation status element. If it is not,
                // posTranslStatus is null, the next line throws, and the catch reports it as a
                // Summary Info error.
                XElement posTranslStatus = xmlDoc.Element(nsV885 + NS_POSITION_TRANSLATION_STATUS_ELEM_NAME);
                // A missing summary info or process date is not an error. The date key becomes
                // empty, and every holding row then carries an empty key.
                if (posTranslStatus.Elements(nsV885 + NS_SUMMARY_INFO_ELEM_NAME).Elements(nsV885 + NS_PROCESS_DATE_ELEM_NAME).Any())
                {
                    // The process date is copied into every holding row. Carriage returns and line
                    // feeds are replaced with other characters here, the same way as in the other
                    // text fields below.
                    dateKey = posTranslStatus.Element(nsV885 + NS_SUMMARY_INFO_ELEM_NAME).Element(nsV885 + NS_PROCESS_DATE_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\u0000');
                }
                else
                {
                    dateKey = string.Empty;
                }
            }
            catch (Exception ex)
            {
                dateKey = string.Empty;
                // Keeps the original exception as the inner exception and ends the method before
                // any holding is read.
                throw new Exception("Error reading Summary Info: " + ex.Message, ex);
            }

            //get one record for each holding info
            try
            {
                // Console progress line written at the start of each stage.
                Console.WriteLine("Processing Holdings");

                // Visits holding groups at any depth in the document. Each group must carry a Name
                // attribute and a HoldingInfoList child, or a null reference ends the holdings
                // stage.
                foreach (XElement holding in xmlDoc.Descendants(nsV885 + NS_HOLDING_GROUP_ELEM_NAME).Select(hg => hg))
                {

                    // Only the CR LF pair is removed from the group name. A lone carriage return
                    // or line feed stays in it.
                    holdingGroupName = holding.Attribute("Name").Value.Replace("\r\n", string.Empty);

                    //for each holding in this group ...
                    foreach (XElement holdingInfo in holding.Element(nsV885 + "HoldingInfoList").Elements(nsV885 + NS_HOLDING_INFO_ELEM_NAME).Elements(nsV885 + NS_HOLDING_DETAIL_ELEM_NAME).Select(h => h))
                    {
                        // Cleared for each holding so the previous holding's messages do not carry
                        // over.
                        resMessage = string.Empty;

                        // HoldingName, the status element and the priced security name are
                        // required. A missing one throws and ends the holdings stage.
                        holdingName = holdingInfo.Element(nsV885 + "HoldingName").Value.Replace('\r', '0').Replace('\n', '\u0000');
                        status = holdingInfo.Element(nsV885 + STATUS_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\u0000');
                        clientMktValCcy = string.Empty;
                        secCustomBucketList = string.Empty;
                        // A status containing Proxy, compared case-sensitively, is also copied as
                        // the proxy message; for example, Proxy to cash is copied unchanged. Any
                        // other status leaves the proxy message empty.
                        proxyMessage = (status.Contains("Proxy")) ? status : string.Empty;
                        rmgProxied = string.Empty;
                        rmgStatus = string.Empty;
                        rmgDescript = string.Empty;
                        pricedSecName = holdingInfo.Element(nsV885 + NS_PRICED_SECURITY_NAME_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\u0000');
                        quantityType = string.Empty;
                        quantity = string.Empty;
                        clientMktVal = string.Empty;
                        // A fresh value table for this holding only. The shared hldBucketTags
                        // numbering is not reset.
                        hldCustomBucketValues = new Hashtable();
                        // AmountInfo is optional, but when present both its Amount and AmountType
                        // children are required.
                        if (holdingInfo.Elements(nsV885 + NS_AMOUNT_INFO_ELEM_NAME).Any())
                        {
                            quantity = holdingInfo.Element(nsV885 + NS_AMOUNT_INFO_ELEM_NAME).Element(nsV885 + "Amount").Value.Replace('\r', '0').Replace('\n', '\u0000');
                            quantityType = holdingInfo.Element(nsV885 + NS_AMOUNT_INFO_ELEM_NAME).Element(nsV885 + "AmountType").Value.Replace('\r', '0').Replace('\n', '\u0000');
                        }
                        // The client market value is optional and stays empty when its element is
                        // absent.
                        if (holdingInfo.Elements(nsV885 + NS_CLIENT_MARKET_VALUE_ELEM_NAME).Any())
                        {
                            clientMktVal = holdingInfo.Element(nsV885 + NS_CLIENT_MARKET_VALUE_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\u0000');
                        }

                        #region Holding Custom Buckets
                        // The custom bucket list element itself is required on every holding, even
                        // when it is empty. Only the bucket children inside it are optional.
                        if (holdingInfo.Element(nsV885 + NS_CUSTOM_BUCKET_LIST_ELEM_NAME).Elements(nsV885 + NS_CUSTOM_BUCKET_ELEM_NAME).Any())
                        {
                            foreach (XElement customBucket in holdingInfo.Element(nsV885 + NS_CUSTOM_BUCKET_LIST_ELEM_NAME).Elements(nsV885 + NS_CUSTOM_BUCKET_ELEM_NAME))
                            {
                                // A bucket named like the holding mapping rule or the client
                                // market value is skipped entirely. It fills no column and is not
                                // listed.
                                if (!customBucket.Attribute("Name").Value.Equals(CB_SOLRETOR_HLD_MAPPING_RULE) && !customBucket.Attribute("Name").Value.Equals(CLIENT_MARKET_VALUE_ELEM_NAME))
                                {

                                    // Four names go to fixed columns. Every other bucket gets a
                                    // number and is also appended to the list text.
                                    if (customBucket.Attribute("Name").Value.Equals(CB_CLIENT_MARKET_VALUE_CCY))
                                    {
                                        clientMktValCcy = customBucket.Value.Replace('\r', '0').Replace('\n', '\u0000');
                                    }
                                    else if (customBucket.Attribute("Name").Value.Equals(CB_RMG_SECURITY_DESCRIPTION))
                                    {
                                        rmgDescript = customBucket.Value.Replace('\r', '0').Replace('\n', '\u0000');
                                    }
                                    else if (customBucket.Attribute("Name").Value.Equals(CB_RMG_POSITION_IS_PROXIED))
                                    {
                                        rmgProxied = customBucket.Value.Replace('\r', '0').Replace('\n', '\u0000');
                                    }
                                    else if (customBucket.Attribute("Name").Value.Equals(CB_RMG_POSITION_STATUS))
                                    {
                                        rmgStatus = customBucket.Value.Replace('\r', '0').Replace('\n', '\u0000');
                                    }
                                    else
                                    {
                                        // Numbering example: holding A has buckets X and Y, so X
                                        // gets 1 and Y gets 2. Holding B then has Y and Z, so Y
                                        // keeps 2 and Z gets 3. ContainsValue scans every entry,
                                        // so this check costs more as the number of distinct names
                                        // grows.
                                        if (!hldBucketTags.ContainsValue(customBucket.Attribute("Name").Value))
                                        {
                                            // Both tables grow in step, so Keys.Count + 1 yields
                                            // the same new number in each.
                                            hldBucketTags.Add(hldBucketTags.Keys.Count + 1, customBucket.Attribute("Name").Value);
                                            hldBucketValues.Add(customBucket.Attribute("Name").Value, hldBucketValues.Keys.Count + 1);
                                        }
                                        // Unboxes the name's number, which becomes the key for
                                        // this holding's value.
                                        tagCount = (int)hldBucketValues[customBucket.Attribute("Name").Value];
                                        // Stores the raw bucket value, without the character
                                        // replacement applied to the fixed columns.
                                        hldCustomBucketValues[tagCount] = customBucket.Value;
                                        // Appends Name~Value and a pipe. A name repeated within
                                        // one holding is listed twice, while its numbered column
                                        // keeps the later value.
                                        secCustomBucketList = (secCustomBucketList += customBucket.Attribute("Name").Value + "~" + customBucket.Value + "|");

                                    }
                                }
                            }
                            // Drops the final pipe, so buckets X=1 and Y=2 give X~1|Y~2. An empty
                            // list stays empty.
                            if (secCustomBucketList.Length > 0)
                            {
                                secCustomBucketList = secCustomBucketList.Substring(0, (secCustomBucketList.Length - 1)).Replace('\r', '0').Replace('\n', '\u0000');
                            }
                        }
                        #endregion Holding Custom Buckets

                        //collect the security resolution messages of this holding
                        if (holdingInfo.Elements(nsV885 + "SecurityResolutionMessageList").Any())
                        {
                            // Each message becomes Code~Description followed by a pipe. Both Code
                            // and Description are required children.
                            foreach (XElement resMes in holdingInfo.Element(nsV885 + "SecurityResolutionMessageList").Elements(nsV885 + "SecurityResolutionMessage"))
                            {
                                resMessage = resMessage + resMes.Element(nsV885 + "Code").Value + "~" + resMes.Element(nsV885 + "Description").Value + "|";
                            }
                        }
                        // Trims the last pipe, removes double quotes and turns every tilde into a
                        // hyphen. For example, codes E1 and W2 with descriptions Bad and Odd
                        // become E1-Bad|W2-Odd. After this step, any tilde in the joined
                        // ResolutionMessage comes from the security messages or from the separator
                        // the join adds.
                        if (resMessage.Length > 0)
                        {
                            resMessage = resMessage.Substring(0, (resMessage.Length - 1));
                            resMessage = resMessage.Replace('\r', '0').Replace('\n', '\u0000').Replace("\"", "").Replace("~", "-");
                        }

                        //hand over the record for output file  
                        DataRow dataRow = holdingDataTable.NewRow();

                        // Columns are set by name. A name missing from holdingDataTable throws and
                        // ends the holdings stage.
                        dataRow["DateKey"] = dateKey;
                        dataRow[NS_PRICED_SECURITY_NAME_ELEM_NAME] = pricedSecName;
                        dataRow["StatusLevel"] = status;
                        dataRow["HldStatus"] = status;
                        dataRow["IssueMessage"] = resMessage;
                        dataRow["ProxyMessage"] = proxyMessage;
                        dataRow["SecResolutionMessage"] = resMessage;
                        dataRow["HoldingName"] = holdingName;
                        dataRow["HoldingGroupName"] = holdingGroupName;
                        dataRow[CLIENT_MARKET_VALUE_ELEM_NAME] = clientMktVal;
                        dataRow[CB_CLIENT_MARKET_VALUE_CCY] = clientMktValCcy;
                        dataRow["Quantity"] = quantity;
                        dataRow["QuantityType"] = quantityType;

                        dataRow[CB_RMG_SECURITY_DESCRIPTION] = rmgDescript;
                        dataRow[CB_RMG_POSITION_IS_PROXIED] = rmgProxied;
                        dataRow[CB_RMG_POSITION_STATUS] = rmgStatus;
                        // The holding's bucket list is stored from the variable the security loop
                        // also uses.
                        dataRow["HldCustomBucketList"] = secCustomBucketList;
                        // Writes numbered columns up to the count of names known at this point,
                        // capped by nofHldCustomBucket. A number this holding lacks reads null
                        // from its table. Rows built before a later name first appeared never get
                        // that name's column filled.
                        for (int i = 1; i <= Math.Min(hldBucketTags.Keys.Count, nofHldCustomBucket); i++)
                        {
                            dataRow["HldCustomBucket" + i.ToString()] = hldCustomBucketValues[i];
                        }

                        // The row is added only after every column assignment has succeeded.
                        holdingDataTable.Rows.Add(dataRow);
                    }
                }
            } catch (Exception ex) {
                // Any failure in any holding ends the whole stage. No partial output is produced.
                throw new Exception("Error processing holdings: " + ex.Message, ex);
            }
            //get one record for each security info
            try
            {
                Console.WriteLine("Processing Securities");

                // Security details are found under SecurityInfoList elements at any depth. Each
                // becomes one row, whether or not any holding refers to it.
                foreach (XElement security in xmlDoc.Descendants(nsV885 + "SecurityInfoList").Elements(nsV885 + "SecurityInfo").Elements(nsV885 + NS_SECURITY_DETAIL_ELEM_NAME).Select(s => s))
                {
                    // Every field is cleared for each security so values from the previous
                    // security do not carry over.
                    validationMessage = string.Empty;
                    ehrichmentMessage = string.Empty;
                    warningMessage = string.Empty;
                    errorMessage = string.Empty;
                    mappingMessage = string.Empty;
                    // The priced security name and the status element are required. A missing one
                    // throws and ends the securities stage.
                    pricedSecName = security.Element(nsV885 + NS_PRICED_SECURITY_NAME_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\u0000');
                    inputModel = string.Empty;
                    outputModel = string.Empty;
                    status = security.Element(nsV885 + STATUS_ELEM_NAME).Value;
                    solretorSecurityMappingRule = string.Empty;
                    solretorMappingVersion = string.Empty;
                    secCustomBucketList = string.Empty;
                    gicsSector = string.Empty;
                    gicsIndustryGroup = string.Empty;
                    gicsIndustry = string.Empty;
                    gicsSubIndustry = string.Empty;
                    currency = string.Empty;
                    presentValue = string.Empty;
                    presentValueLocal = string.Empty;
                    inputPrice = string.Empty;
                    priceDate = string.Empty;
                    securityMessage = string.Empty;
                    status = security.Element(nsV885 + STATUS_ELEM_NAME).Value;
                    inputModel = string.Empty;
                    outputModel = string.Empty;
                    engPositionType = string.Empty;
                    engLongShort = string.Empty;
                    engMaturity = string.Empty;
                    engRegion = string.Empty;
                    engSecType = string.Empty;
                    engYieldCurveFamily = string.Empty;
                    engMaturity = string.Empty;
                    engRegion = string.Empty;
                    gicsSector = string.Empty;
                    gicsIndustryGroup = string.Empty;
                    gicsIndustry = string.Empty;
                    gicsSubIndustry = string.Empty;
                    secCustomBucketValues = new Hashtable();
                    if (security.Elements(nsV885 + STATUS_ELEM_NAME).Any())
                    {
                        status = security.Element(nsV885 + STATUS_ELEM_NAME).Value;
                    }
                    // Optional elements default to empty. OutputModel falls back to InputModel, so
                    // a security with only InputModel X reports X for both.
                    if (security.Elements(nsV885 + "InputModel").Any())
                    {
                        inputModel = security.Element(nsV885 + "InputModel").Value;
                    }
                    if (security.Elements(nsV885 + "OutputModel").Any())
                    {
                        outputModel = security.Element(nsV885 + "OutputModel").Value;
                    }
                    else
                    {
                        outputModel = inputModel;
                    }
                    // Currency and the two present values read here are replaced by engine tags of
                    // the matching names further down, when such tags exist.
                    if (security.Elements(nsV885 + "Currency").Any())
                    {
                        currency = security.Element(nsV885 + "Currency").Value;
                    }
                    if (security.Elements(nsV885 + "PresentValue").Any())
                    {
                        presentValue = security.Element(nsV885 + "PresentValue").Value;
                    }
                    if (security.Elements(nsV885 + "PresentValueLocal").Any())
                    {
                        presentValueLocal = security.Element(nsV885 + "PresentValueLocal").Value;
                    }
                    // Price and price date are read only from inside Valuation, and each one is
                    // optional.
                    if (security.Elements(nsV885 + "Valuation").Any())
                    {
                        if (security.Elements(nsV885 + "Valuation").Elements(nsV885 + "InputPrice").Any())
                        {
                            inputPrice = security.Element(nsV885 + "Valuation").Element(nsV885 + "InputPrice").Value;
                        }
                        if (security.Elements(nsV885 + "Valuation").Elements(nsV885 + "InputPriceDate").Any())
                        {
                            priceDate = security.Element(nsV885 + "Valuation").Element(nsV885 + "InputPriceDate").Value;
                        }
                    }


                    //ValidationMessageList
                    if (security.Elements(nsV885 + "ValidationMessageList").Any())
                    {
                        // Each message has double quotes removed and its line breaks replaced, and
                        // messages are joined with pipes, so A and B give A|B.
                        foreach (XElement valMes in security.Element(nsV885 + "ValidationMessageList").Elements(nsV885 + "ValidationMessage"))
                        {
                            validationMessage = validationMessage + valMes.Value.Replace('\r', '0').Replace('\n', '\u0000').Replace("\"", "") + "|";
                        }
                        if (validationMessage.Length > 0)
                        {
                            validationMessage = validationMessage.Substring(0, (validationMessage.Length - 1));
                        }
                    }
                    //EnrichmentMessageList
                    if (security.Elements(nsV885 + ENRICHMENT_MSG_LIST_ELEM_NAME).Any())
                    {
                        // Enrichment messages follow the same joining rule as the validation
                        // messages.
                        foreach (XElement enrMes in security.Element(nsV885 + ENRICHMENT_MSG_LIST_ELEM_NAME).Elements(nsV885 + ENRICHMENT_MSG_ELEM_NAME))
                        {
                            ehrichmentMessage = ehrichmentMessage + enrMes.Value.Replace('\r', '0').Replace('\n', '\u0000').Replace("\"", "") + "|";
                        }
                        if (ehrichmentMessage.Length > 0)
                        {
                            ehrichmentMessage = ehrichmentMessage.Substring(0, (ehrichmentMessage.Length - 1));
                        }
                    }
                    //RiskServerNotices  
                    if (security.Elements(nsV885 + "RiskServerNotices").Any())
                    {
                        // Warnings and errors each sit in their own optional list under
                        // RiskServerNotices, and both are joined with pipes like the other
                        // messages.
                        if (security.Element(nsV885 + "RiskServerNotices").Elements(nsV885 + "WarningList").Any())
                        {
                            foreach (XElement warn in security.Element(nsV885 + "RiskServerNotices").Element(nsV885 + "WarningList").Elements(nsV885 + "Warning"))
                            {
                                warningMessage = warningMessage + warn.Value.Replace('\r', '0').Replace('\n', '\u0000').Replace("\"", "") + "|";
                            }
                        }
                        if (warningMessage.Length > 0)
                        {
                            warningMessage = warningMessage.Substring(0, (warningMessage.Length - 1));
                        }
                        if (security.Element(nsV885 + "RiskServerNotices").Elements(nsV885 + "ErrorList").Any())
                        {
                            foreach (XElement e in security.Element(nsV885 + "RiskServerNotices").Element(nsV885 + "ErrorList").Elements(nsV885 + "Error"))
                            {
                                errorMessage = errorMessage + e.Value.Replace('\r', '0').Replace('\n', '\u0000').Replace("\"", "") + "|";
                            }
                        }
                        if (errorMessage.Length > 0)
                        {
                            errorMessage = errorMessage.Substring(0, (errorMessage.Length - 1));
                        }
                    }

                    //MappingNotices
                    if (security.Elements(nsV885 + "MappingNotices").Any())
                    {
                        // Mapping messages come from MessageList under MappingNotices and are
                        // joined the same way.
                        if (security.Element(nsV885 + "MappingNotices").Elements(nsV885 + "MessageList").Any())
                        {
                            foreach (XElement mes in security.Element(nsV885 + "MappingNotices").Element(nsV885 + "MessageList").Elements(nsV885 + "Message"))
                            {
                                mappingMessage = mappingMessage + mes.Value.Replace('\r', '0').Replace('\n', '\u0000').Replace("\"", "") + "|";
                            }
                        }
                        if (mappingMessage.Length > 0)
                        {
                            mappingMessage = mappingMessage.Substring(0, (mappingMessage.Length - 1));
                        }
                    }
                    // Builds SecurityMessages in a fixed order: errors, warnings, enrichment,
                    // validation, then mapping. A tilde follows each of the first four that is
                    // present. With errors E and warnings W only, the result is E~W~. With mapping
                    // M only, it is M. With no messages it stays empty.
                    if (errorMessage.Length > 0)
                    {
                        securityMessage = errorMessage + "~";
                    }
                    if (warningMessage.Length > 0)
                    {
                        securityMessage = securityMessage + warningMessage + "~";
                    }
                    if (ehrichmentMessage.Length > 0)
                    {
                        securityMessage = securityMessage + ehrichmentMessage + "~";
                    }
                    if (validationMessage.Length > 0)
                    {
                        securityMessage = securityMessage + validationMessage + "~";
                    }
                    if (mappingMessage.Length > 0)
                    {
                        securityMessage += mappingMessage;
                    }

                    //Load Security Custom Buckets
                    if (security.Elements(nsV885 + NS_CUSTOM_BUCKET_LIST_ELEM_NAME).Any())
                    {
                        foreach (XElement customBucket in security.Element(nsV885 + NS_CUSTOM_BUCKET_LIST_ELEM_NAME).Elements(nsV885 + NS_CUSTOM_BUCKET_ELEM_NAME))
                        {
                            // Eight names go to fixed columns. Only the remaining names get
                            // numbers in secBucketTags and appear in the list text.
                            if (customBucket.Attribute("Name").Value.Equals(CB_SOLRETOR_SEC_MAPPING_RULE))
                            {
                                solretorSecurityMappingRule = customBucket.Value.Replace('\r', '0').Replace('\n', '\u0000');
                            }
                            else if (customBucket.Attribute("Name").Value.Equals(CB_SOLRETOR_MAP_VERSION))
                            {
                                solretorMappingVersion = customBucket.Value.Replace('\r', '0').Replace('\n', '\u0000');
                            }
                            else if (customBucket.Attribute("Name").Value.Equals("MaturityDate"))
                            {
                                engMaturity = customBucket.Value.Replace('\r', '0').Replace('\n', '\u0000');
                            }
                            else if (customBucket.Attribute("Name").Value.Equals("Region"))
                            {
                                engRegion = customBucket.Value.Replace('\r', '0').Replace('\n', '\u0000');
                            }
                            else if (customBucket.Attribute("Name").Value.Equals(ET_GICS_SECTOR))
                            {
                                gicsSector = customBucket.Value.Replace('\r', '0').Replace('\n', '\u0000');
                            }
                            else if (customBucket.Attribute("Name").Value.Equals(ET_GICS_INDUSTRY_GROUP))
                            {
                                gicsIndustryGroup = customBucket.Value.Replace('\r', '0').Replace('\n', '\u0000');
                            }
                            else if (customBucket.Attribute("Name").Value.Equals(ET_GICS_INDUSTRY))
                            {
                                gicsIndustry = customBucket.Value.Replace('\r', '0').Replace('\n', '\u0000');
                            }
                            else if (customBucket.Attribute("Name").Value.Equals(ET_GICS_SUB_INDUSTRY))
                            {
                                gicsSubIndustry = customBucket.Value.Replace('\r', '0').Replace('\n', '\u0000');
                            }
                            else
                            {
                                // Same first-seen numbering as for holdings, but in the separate
                                // security tables. Engine tags below draw their numbers from these
                                // tables too.
                                if (!secBucketTags.ContainsValue(customBucket.Attribute("Name").Value))
                                {
                                    secBucketTags.Add(secBucketTags.Keys.Count + 1, customBucket.Attribute("Name").Value);
                                    secBucketValues.Add(customBucket.Attribute("Name").Value, secBucketValues.Keys.Count + 1);
                                }
                                tagCount = (int)secBucketValues[customBucket.Attribute("Name").Value];
                                secCustomBucketValues[tagCount] = customBucket.Value;
                                // Appends Name~Value and a pipe. Characters are cleaned once the
                                // whole list is built.
                                secCustomBucketList = secCustomBucketList + customBucket.Attribute("Name").Value + "~" + customBucket.Value + "|";
                            }
                        }
                        if (secCustomBucketList.Length > 0)
                        {
                            // Removes the final pipe, then replaces line breaks and strips double
                            // quotes across the whole list.
                            secCustomBucketList = secCustomBucketList.Substring(0, (secCustomBucketList.Length - 1)).Replace('\r', '0').Replace('\n', '\u0000').Replace("\"", "");
                        }
                    }

                    //Load Engine Buckets
                    if (security.Elements(nsV885 + NS_ENGINE_TAG_LIST_ELEM_NAME).Any())
                    {
                        // Engine tags use the same child element name as custom buckets. They are
                        // read last, so a tag for currency, present value, local present value or
                        // maturity date overrides the value found earlier.
                        foreach (XElement engineTag in security.Element(nsV885 + NS_ENGINE_TAG_LIST_ELEM_NAME).Elements(nsV885 + NS_CUSTOM_BUCKET_ELEM_NAME))
                        {
                            if (engineTag.Attribute("Name").Value.Equals(ET_POSITION_TYPE))
                            {
                                engPositionType = engineTag.Value;
                            }
                            else if (engineTag.Attribute("Name").Value.Equals(ET_CURRENCY))
                            {
                                currency = engineTag.Value;
                            }
                            else if (engineTag.Attribute("Name").Value.Equals(ET_PRESENT_VALUE))
                            {
                                presentValue = engineTag.Value;
                            }
                            else if (engineTag.Attribute("Name").Value.Equals(ET_PRESENT_VALUE_LOCAL))
                            {
                                presentValueLocal = engineTag.Value;
                            }
                            else if (engineTag.Attribute("Name").Value.Equals(ET_YIELD_CURVE_FAMILY))
                            {
                                engYieldCurveFamily = engineTag.Value;
                            }
                            else if (engineTag.Attribute("Name").Value.Equals(ET_LONG_SHORT))
                            {
                                engLongShort = engineTag.Value;
                            }
                            else if (engineTag.Attribute("Name").Value.Equals(ET_MATURITY_DATE))
                            {
                                engMaturity = engineTag.Value;
                            }
                            else if (engineTag.Attribute("Name").Value.Equals(ET_SECURITY_TYPE))
                            {
                                engSecType = engineTag.Value;
                            }
                            else
                            {
                                // Other engine tags take numbers from the same tables as security
                                // custom buckets, so a name used both ways shares one column.
                                // Engine tag values are not added to the list text.
                                if (!secBucketTags.ContainsValue(engineTag.Attribute("Name").Value))
                                {
                                    secBucketTags.Add(secBucketTags.Keys.Count + 1, engineTag.Attribute("Name").Value);
                                    secBucketValues.Add(engineTag.Attribute("Name").Value, secBucketValues.Keys.Count + 1);
                                }
                                tagCount = (int)secBucketValues[engineTag.Attribute("Name").Value];
                                secCustomBucketValues[tagCount] = engineTag.Value;
                            }
                        }
                    }

                    //hand over the record for output file   

                    DataRow dataRow = securityDataTable.NewRow();

                    // Line breaks are replaced here for the values that were read without that
                    // step.
                    dataRow["PriceDate"] = priceDate.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow[NS_PRICED_SECURITY_NAME_ELEM_NAME] = pricedSecName.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["SecStatus"] = status.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["ValidationMessage"] = validationMessage;
                    dataRow[ENRICHMENT_MSG_ELEM_NAME] = ehrichmentMessage;
                    dataRow["WarningMessage"] = warningMessage;
                    dataRow["ErrorMessage"] = errorMessage;
                    dataRow["MappingMessage"] = mappingMessage;
                    // The combined message text built above, stored alongside the five separate
                    // message columns.
                    dataRow["SecurityMessages"] = securityMessage;
                    dataRow["InputModel"] = inputModel.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["OutputModel"] = outputModel.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow[ET_SOLRETOR_MAPPING_RULE] = solretorSecurityMappingRule.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow[CB_SOLRETOR_MAP_VERSION] = solretorMappingVersion.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["Currency"] = currency.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["PresentValue"] = presentValue.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["PresentValueLocal"] = presentValueLocal.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["InputPrice"] = inputPrice.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["YieldCurveFamily"] = engYieldCurveFamily.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["LongShort"] = engLongShort.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["MaturityDate"] = engMaturity.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["SecurityType"] = engSecType.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["Region"] = engRegion.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow[ET_GICS_SECTOR] = gicsSector.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow[ET_GICS_INDUSTRY_GROUP] = gicsIndustryGroup.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow[ET_GICS_INDUSTRY] = gicsIndustry.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow[ET_GICS_SUB_INDUSTRY] = gicsSubIndustry.Replace('\r', '0').Replace('\n', '\u0000');
                    dataRow["SecCustomBucketList"] = secCustomBucketList;

                    // Writes numbered columns up to the count of names known so far, capped by
                    // nofSecCustomBucket. Any failure writing one column is ignored, and that
                    // column stays empty.
                    for (int i = 1; i <= Math.Min(secBucketTags.Keys.Count, nofSecCustomBucket); i++)
                    {
                        try
                        {
                            dataRow["SecCustomBucket" + i.ToString()] = secCustomBucketValues[i];
                        }
                        catch
                        {

                        }
                    }
                    // One row per security detail. Duplicate priced security names are kept as
                    // separate rows.
                    securityDataTable.Rows.Add(dataRow);
                }
            } catch (Exception ex) {
                // Any failure in any security ends the stage.
                throw new Exception("Error processing securities: " + ex.Message, ex);
            }

            //hand over result as string
            //join the Holding and the Security Dataset

            try
            {
                Console.WriteLine("Enriching Log File");
                // With at least one security row, holdings are joined to securities. Otherwise
                // only holding columns are written.
                if (securityDataTable.Rows.Count > 0)
                {
                    // Inner join on the priced security name. A holding whose name matches no
                    // security row is dropped, and a name carried by two security rows yields two
                    // output rows for that holding. HldStatus becomes ERROR when either status is
                    // exactly Error; otherwise it is the security status uppercased, so holding OK
                    // with security Warning gives WARNING. Every column read here must exist under
                    // these names, or Field throws.
                    var query = CustomLINQtoDataSetMethods.CopyToDataTable(from hold in holdingDataTable.AsEnumerable()
                                                                           join sec in securityDataTable.AsEnumerable()

                                                                               on hold.Field<string>(NS_PRICED_SECURITY_NAME_ELEM_NAME) equals sec.Field<string>(NS_PRICED_SECURITY_NAME_ELEM_NAME)

                                                                           select new
                                                                           {

                                                                               // DateKey, ClientMktVal, Quantity, InputPrice and
                                                                               // InputPriceDate are written without qualifier
                                                                               // around them; the other values are wrapped in
                                                                               // qualifier. An unset holding bucket reads as null
                                                                               // and concatenates as empty, giving just two
                                                                               // qualifiers. ResolutionMessage puts the security
                                                                               // messages, a tilde, then the holding messages, so
                                                                               // E~W~ and C-D give E~W~~C-D.
                                                                               DateKey = hold.Field<string>("DateKey"),

                                                                               HldStatus = qualifier
                                                                                  + ((hold.Field<string>("HldStatus") == "Error" || sec.Field<string>("SecStatus") == "Error") ? "ERROR" : sec.Field<string>("SecStatus").ToUpper())
                                                                                  + qualifier,
                                                                               HoldingGroupName = qualifier + hold.Field<string>("HoldingGroupName") + qualifier,
                                                                               HoldingName = qualifier + hold.Field<string>("HoldingName") + qualifier,
                                                                               PricedSecName = qualifier + hold.Field<string>(NS_PRICED_SECURITY_NAME_ELEM_NAME) + qualifier,
                                                                               ResolutionMessage = qualifier +
                                                                                            (sec.Field<string>("SecurityMessages").Length > 0 ?
                                                                                                sec.Field<string>("SecurityMessages")
                                                                                                    + "~" + hold.Field<string>("SecResolutionMessage") :
                                                                                                hold.Field<string>("SecResolutionMessage"))
                                                                                            + qualifier,
                                                                               HoldingStatus = qualifier + hold.Field<string>("HldStatus") + qualifier,
                                                                               SecResolutionMessage = qualifier + hold.Field<string>("SecResolutionMessage") + qualifier,
                                                                               ClientMktVal = hold.Field<string>(CLIENT_MARKET_VALUE_ELEM_NAME),
                                                                               ClientMktValCcy = qualifier + hold.Field<string>(CB_CLIENT_MARKET_VALUE_CCY) + qualifier,
                                                                               Quantity = hold.Field<string>("Quantity"),
                                                                               QuantityType = qualifier + hold.Field<string>("QuantityType") + qualifier,
                                                                               ProxyMessage = qualifier + hold.Field<string>("ProxyMessage") + qualifier,
                                                                               rmgSecDesc = qualifier + hold.Field<string>(CB_RMG_SECURITY_DESCRIPTION) + qualifier,
                                                                               rmgProxied = qualifier + hold.Field<string>(CB_RMG_POSITION_IS_PROXIED) + qualifier,
                                                                               rmgStatus = qualifier + hold.Field<string>(CB_RMG_POSITION_STATUS) + qualifier,
                                                                               HldCustomBucketList = qualifier + hold.Field<string>("HldCustomBucketList") + qualifier,
                                                                               HldCustomBucket1 = qualifier + hold.Field<string>("HldCustomBucket1") + qualifier,
                                                                               HldCustomBucket2 = qualifier + hold.Field<string>("HldCustomBucket2") + qualifier,
                                                                               HldCustomBucket3 = qualifier + hold.Field<string>("HldCustomBucket3") + qualifier,
                                                                               HldCustomBucket4 = qualifier + hold.Field<string>("HldCustomBucket4") + qualifier,
                                                                               HldCustomBucket5 = qualifier + hold.Field<string>("HldCustomBucket5") + qualifier,
                                                                               HldCustomBucket6 = qualifier + hold.Field<string>("HldCustomBucket6") + qualifier,
                                                                               HldCustomBucket7 = qualifier + hold.Field<string>("HldCustomBucket7") + qualifier,
                                                                               HldCustomBucket8 = qualifier + hold.Field<string>("HldCustomBucket8") + qualifier,
                                                                               HldCustomBucket9 = qualifier + hold.Field<string>("HldCustomBucket9") + qualifier,
                                                                               HldCustomBucket10 = qualifier + hold.Field<string>("HldCustomBucket10") + qualifier,
                                                                               SecSolretorMapRule = qualifier + sec.Field<string>(ET_SOLRETOR_MAPPING_RULE) + qualifier,
                                                                               SecSolretorMapVer = qualifier + sec.Field<string>(CB_SOLRETOR_MAP_VERSION) + qualifier,
                                                                               SecStatus = qualifier + sec.Field<string>("SecStatus") + qualifier,
                                                                               ValidationMessage = qualifier + RSCSVHelper.NullToString(sec.Field<string>("ValidationMessage")) + qualifier,
                                                                               EnrichmentMessage = qualifier + RSCSVHelper.NullToString(sec.Field<string>(ENRICHMENT_MSG_ELEM_NAME)) + qualifier,
                                                                               WarningMessage = qualifier + RSCSVHelper.NullToString(sec.Field<string>("WarningMessage")) + qualifier,
                                                                               ErrorMessage = qualifier + RSCSVHelper.NullToString(sec.Field<string>("ErrorMessage")) + qualifier,
                                                                               MappingMessage = qualifier + RSCSVHelper.NullToString(sec.Field<string>("MappingMessage")) + qualifier,
                                                                               InputModel = qualifier + RSCSVHelper.NullToString(sec.Field<string>("InputModel")) + qualifier,
                                                                               OutputModel = qualifier + RSCSVHelper.NullToString(sec.Field<string>("OutputModel")) + qualifier,
                                                                               Currency = qualifier + RSCSVHelper.NullToString(sec.Field<string>("Currency")) + qualifier,
                                                                               PresentValue = qualifier + RSCSVHelper.NullToString(sec.Field<string>("PresentValue")) + qualifier,
                                                                               PresentValueLocal = qualifier + RSCSVHelper.NullToString(sec.Field<string>("PresentValueLocal")) + qualifier,
                                                                               InputPrice = RSCSVHelper.NullToString(sec.Field<string>("InputPrice")),
                                                                               YieldCurveFamily = qualifier + RSCSVHelper.NullToString(sec.Field<string>("YieldCurveFamily")) + qualifier,
                                                                               LongShort = qualifier + RSCSVHelper.NullToString(sec.Field<string>("LongShort")) + qualifier,
                                                                               InputPriceDate = RSCSVHelper.NullToString(sec.Field<string>("PriceDate")),
                                                                               SecurityType = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecurityType")) + qualifier,
                                                                               Region = qualifier + RSCSVHelper.NullToString(sec.Field<string>("Region")) + qualifier,
                                                                               GicsSector = qualifier + RSCSVHelper.NullToString(sec.Field<string>(ET_GICS_SECTOR)) + qualifier,
                                                                               GicsIndustryGroup = qualifier + RSCSVHelper.NullToString(sec.Field<string>(ET_GICS_INDUSTRY_GROUP)) + qualifier,
                                                                               GicsIndustry = qualifier + RSCSVHelper.NullToString(sec.Field<string>(ET_GICS_INDUSTRY)) + qualifier,
                                                                               GicsSubIndustry = qualifier + RSCSVHelper.NullToString(sec.Field<string>(ET_GICS_SUB_INDUSTRY)) + qualifier,
                                                                               SecCustomBucketList = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucketList")) + qualifier,
                                                                               SecCustomBucket1 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket1")) + qualifier,
                                                                               SecCustomBucket2 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket2")) + qualifier,
                                                                               SecCustomBucket3 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket3")) + qualifier,
                                                                               SecCustomBucket4 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket4")) + qualifier,
                                                                               SecCustomBucket5 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket5")) + qualifier,
                                                                               SecCustomBucket6 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket6")) + qualifier,
                                                                               SecCustomBucket7 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket7")) + qualifier,
                                                                               SecCustomBucket8 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket8")) + qualifier,
                                                                               SecCustomBucket9 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket9")) + qualifier,
                                                                               SecCustomBucket10 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket10")) + qualifier,
                                                                               SecCustomBucket11 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket11")) + qualifier,
                                                                               SecCustomBucket12 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket12")) + qualifier,
                                                                               SecCustomBucket13 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket13")) + qualifier,
                                                                               SecCustomBucket14 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket14")) + qualifier,
                                                                               SecCustomBucket15 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket15")) + qualifier,
                                                                               SecCustomBucket16 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket16")) + qualifier,
                                                                               SecCustomBucket17 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket17")) + qualifier,
                                                                               SecCustomBucket18 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket18")) + qualifier,
                                                                               SecCustomBucket19 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket19")) + qualifier,
                                                                               SecCustomBucket20 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket20")) + qualifier,
                                                                               SecCustomBucket21 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket21")) + qualifier,
                                                                               SecCustomBucket22 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket22")) + qualifier,
                                                                               SecCustomBucket23 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket23")) + qualifier,
                                                                               SecCustomBucket24 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket24")) + qualifier,
                                                                               SecCustomBucket25 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket25")) + qualifier,
                                                                               SecCustomBucket26 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket26")) + qualifier,
                                                                               SecCustomBucket27 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket27")) + qualifier,
                                                                               SecCustomBucket28 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket28")) + qualifier,
                                                                               SecCustomBucket29 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket29")) + qualifier,
                                                                               SecCustomBucket30 = qualifier + RSCSVHelper.NullToString(sec.Field<string>("SecCustomBucket30")) + qualifier
                                                                           });
                    // Enrichment runs on the joined table before it becomes text, and the issue
                    // map is passed only when one was supplied.
                    if (issueMapStream == null)
                    {
                        rmmonitor.enrichPositionLogDataTable(query, "RML4");
                    }
                    else
                    {
                        rmmonitor.enrichPositionLogDataTable(query, "RML4", issueMapStream);
                    }                    
                    // Writes the rows into body and header through the ref parameters.
                    RSCSVHelper.LINQResultsToString(query.AsEnumerable().Select(ft => ft).AsQueryable<DataRow>(), ref body, ref header, "", true);
                    // Passes each bucket prefix and its number-to-name table, built during both
                    // scans, together with the delimiter, to rewrite the header line.
                    RSCSVHelper.ReplaceHeadersLine(ref header, "HldCustomBucket", hldBucketTags, delimiter);
                    RSCSVHelper.ReplaceHeadersLine(ref header, "SecCustomBucket", secBucketTags, delimiter);
                }
                else
                {
                    // Without securities, every holding row is kept. A status of exactly Proxy to
                    // cash becomes WARN, any other holding status is uppercased, and
                    // ResolutionMessage holds only the holding's resolution messages.
                    var query = CustomLINQtoDataSetMethods.CopyToDataTable(from hold in holdingDataTable.AsEnumerable()
                                                                           select new
                                                                           {

                                                                               // Same holding columns and the same qualifier
                                                                               // wrapping as the joined output, with no security
                                                                               // columns.
                                                                               DateKey = hold.Field<string>("DateKey"),
                                                                               HldStatus = qualifier + ((hold.Field<string>("HldStatus") == "Proxy to cash") ? "WARN"
                                                                                            : hold.Field<string>("HldStatus").ToUpper()) + qualifier,
                                                                               HoldingGroupName = qualifier + hold.Field<string>("HoldingGroupName") + qualifier,
                                                                               HoldingName = qualifier + hold.Field<string>("HoldingName") + qualifier,
                                                                               PricedSecName = qualifier + hold.Field<string>(NS_PRICED_SECURITY_NAME_ELEM_NAME) + qualifier,
                                                                               ResolutionMessage = qualifier + hold.Field<string>("SecResolutionMessage") + qualifier,
                                                                               HoldingStatus = qualifier + hold.Field<string>("HldStatus") + qualifier,
                                                                               SecResolutionMessage = qualifier + hold.Field<string>("SecResolutionMessage") + qualifier,
                                                                               ClientMktVal = hold.Field<string>(CLIENT_MARKET_VALUE_ELEM_NAME),
                                                                               ClientMktValCcy = qualifier + hold.Field<string>(CB_CLIENT_MARKET_VALUE_CCY) + qualifier,
                                                                               Quantity = hold.Field<string>("Quantity"),
                                                                               QuantityType = qualifier + hold.Field<string>("QuantityType") + qualifier,
                                                                               ProxyMessage = qualifier + hold.Field<string>("ProxyMessage") + qualifier,
                                                                               rmgSecDesc = qualifier + hold.Field<string>(CB_RMG_SECURITY_DESCRIPTION) + qualifier,
                                                                               rmgProxied = qualifier + hold.Field<string>(CB_RMG_POSITION_IS_PROXIED) + qualifier,
                                                                               rmgStatus = qualifier + hold.Field<string>(CB_RMG_POSITION_STATUS) + qualifier,
                                                                               HldCustomBucketList = qualifier + hold.Field<string>("HldCustomBucketList") + qualifier,
                                                                               HldCustomBucket1 = qualifier + hold.Field<string>("HldCustomBucket1") + qualifier,
                                                                               HldCustomBucket2 = qualifier + hold.Field<string>("HldCustomBucket2") + qualifier,
                                                                               HldCustomBucket3 = qualifier + hold.Field<string>("HldCustomBucket3") + qualifier,
                                                                               HldCustomBucket4 = qualifier + hold.Field<string>("HldCustomBucket4") + qualifier,
                                                                               HldCustomBucket5 = qualifier + hold.Field<string>("HldCustomBucket5") + qualifier,
                                                                               HldCustomBucket6 = qualifier + hold.Field<string>("HldCustomBucket6") + qualifier,
                                                                               HldCustomBucket7 = qualifier + hold.Field<string>("HldCustomBucket7") + qualifier,
                                                                               HldCustomBucket8 = qualifier + hold.Field<string>("HldCustomBucket8") + qualifier,
                                                                               HldCustomBucket9 = qualifier + hold.Field<string>("HldCustomBucket9") + qualifier,
                                                                               HldCustomBucket10 = qualifier + hold.Field<string>("HldCustomBucket10") + qualifier
                                                                           });
                    // Same enrichment step as the joined output.
                    if (issueMapStream == null)
                    {
                        rmmonitor.enrichPositionLogDataTable(query, "RML4");
                    }
                    else
                    {
                        rmmonitor.enrichPositionLogDataTable(query, "RML4", issueMapStream);
                    }
                    // Writes the holding-only rows into body and header.
                    RSCSVHelper.LINQResultsToString(query.AsEnumerable().Select(ft => ft).AsQueryable<DataRow>(), ref body, ref header, "", true);
                    // Only the holding bucket header is rewritten, since this output has no
                    // security bucket columns.
                    RSCSVHelper.ReplaceHeadersLine(ref header, "HldCustomBucket", hldBucketTags, delimiter);
                }
            } catch (Exception ex) {
                // Failures in the join, the enrichment or the text output all come back under this
                // one message.
                throw new Exception("Error merging holdings and securities: " + ex.Message, ex);
            }
        }
    }
}
