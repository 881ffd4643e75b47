/*
 * Flattens an XML log into delimited text by reading holding summaries into one DataTable and
 * security summaries into another, while numbering holding and security custom buckets by first
 * appearance across the whole document. When any security rows exist the two tables are
 * inner-joined on the priced security name; otherwise the holdings are projected alone, with
 * constant placeholders for the security fields. The resulting table is passed to RMMonitor's
 * enrichPositionLogDataTable and then written into the caller's body and header strings, and the
 * header is passed through ReplaceHeadersLine with the recorded bucket names. The date, holding,
 * security and merge stages each wrap a failure in an Exception whose message names the stage.
 */
using System;
using System.Collections;
using System.Xml.Linq;
using System.Data;
using System.Linq;
using System.IO;
using SOLRETOR.Data;
using ExcelLibrary;
using ExcelLibrary.SpreadSheet;


namespace MidaDor
{
    public partial class Rml4Helper
    {
        /// <summary>
        /// Reads the whole log from rmlSourceStream and produces its delimited form in body and
        /// header, which are handed by ref to RSCSVHelper.LINQResultsToString. issueMapStream may
        /// be null, in which case enrichment runs without an issue map. Every table and bucket
        /// index is local to the call, so bucket numbering starts again at 1 for each log
        /// processed.
        /// </summary>
        private void ProcessPositionLogToString(Stream rmlSourceStream, Stream issueMapStream, ref String body, ref String header)
        {

            #region :: Local Variables ::
            // These per-row strings are declared once and reset at the top of the holding or
            // security loop before each element is read. A field missing from one element
            // therefore yields an empty string, not the previous element's value.
            String remapIssueDescription = "";
            String issueDescription = "";
            String validationIssueDescription = "";
            String enrichIssueDescription = "";
            String warningIssueDescription = "";
            String errorIssueDescription = "";
            String mappingIssueDescription = "";
            String securityIssueDescription = "";
            // Set once per holding group and deliberately not reset inside the holding loop,
            // because every holding in the group shares it.
            String holdingGroupName = "";
            String holdingName = "";
            // Read once from the log summary and copied into every holding row. It stays empty
            // when the root element is not the logs element checked below.
            String dateKey = "";
            String secCustomBucketList = "";
            String statusLevel = "";
            String clientMarketValue = "";
            String clientMarketCurrency = "";
            String quantity = "";
            String quantityType = "";
            String proxyMessage = "";
            String positionDescription = "";
            String isProxied = "";
            String positionStatus = "";
            String pricedSecurityName = "";
            String extModMap = "";
            String extModMapVersion = "";
            String secStatus = "";
            String inputModelName = "";
            String outputModelName = "";
            String inputPrice = "";
            String priceDate = "";
            String currency = "";
            String region = "";
            String gicsSector = "";
            String gicsIndustryGroup = "";
            String gicsIndustry = "";
            String gicsSubIndustry = "";
            String positionType = "";
            String securityType = "";
            String yieldCurveFamily = "";
            String longShort = "";
            String maturityDate = "";



            // Passed only to ReplaceHeadersLine; nothing else in this method uses it.
            String delimiter = ",";
            // Loads the entire stream into memory before any parsing. Malformed XML throws here,
            // outside the try blocks, so it reaches the caller without a stage message.
            XDocument doc = XDocument.Load(rmlSourceStream);

            DataTable dtHoldings = new DataTable();
            DataTable dtSecurities = new DataTable();
            // hldCBNameMap maps a holding bucket name to its number, and hldCustomBuckets maps the
            // number back to the name. Both are always added to together, so each number from 1 to
            // Count has one name in both directions. They live for the whole document, so one name
            // keeps the same column in every holding row.
            Hashtable hldCBNameMap = new Hashtable();
            Hashtable secCBNameMap = new Hashtable();
            // secIndex holds one security's bucket values by number and is replaced for each
            // security. secCustomBuckets and secCBNameMap are the document-wide number-to-name and
            // name-to-number maps for security buckets and engine tags, built the same way as the
            // holding pair.
            Hashtable secIndex = new Hashtable();
            Hashtable secCustomBuckets = new Hashtable();
            Hashtable hldCustomBuckets = new Hashtable();

            // Number of the bucket currently being stored, looked up from the matching name map.
            int keyIndex;

            // Created up front but used only after the join, to enrich the merged table.
            RMMonitor rrg = new RMMonitor();

            #endregion

            #region :: Create data tables for holdings and securities ::
            // The join projection reads these columns by name through Field<String>, so renaming
            // or adding one needs the same change there. Holdings get ten numbered bucket columns,
            // and the projection copies all ten.
            dtHoldings.Columns.Add("DateKey");
            dtHoldings.Columns.Add(NS_PRICED_SECURITY_NAME_ELEM_NAME);
            dtHoldings.Columns.Add("StatusLevel");
            dtHoldings.Columns.Add("IssueMessage");
            dtHoldings.Columns.Add("ProxyMessage");
            dtHoldings.Columns.Add("HldStatus");
            dtHoldings.Columns.Add("SecResolutionMessage");
            dtHoldings.Columns.Add("HoldingName");
            dtHoldings.Columns.Add("HoldingGroupName");
            dtHoldings.Columns.Add(CLIENT_MARKET_VALUE_ELEM_NAME);
            dtHoldings.Columns.Add(CB_CLIENT_MARKET_VALUE_CCY);
            dtHoldings.Columns.Add("Quantity");
            dtHoldings.Columns.Add("QuantityType");
            dtHoldings.Columns.Add(CB_RMG_SECURITY_DESCRIPTION);
            dtHoldings.Columns.Add(CB_RMG_POSITION_IS_PROXIED);
            dtHoldings.Columns.Add(CB_RMG_POSITION_STATUS);
            dtHoldings.Columns.Add("HldCustomBucketList");
            dtHoldings.Columns.Add("HldCustomBucket1");
            dtHoldings.Columns.Add("HldCustomBucket2");
            dtHoldings.Columns.Add("HldCustomBucket3");
            dtHoldings.Columns.Add("HldCustomBucket4");
            dtHoldings.Columns.Add("HldCustomBucket5");
            dtHoldings.Columns.Add("HldCustomBucket6");
            dtHoldings.Columns.Add("HldCustomBucket7");
            dtHoldings.Columns.Add("HldCustomBucket8");
            dtHoldings.Columns.Add("HldCustomBucket9");
            dtHoldings.Columns.Add("HldCustomBucket10");

            // Securities carry thirty numbered bucket columns, shared by custom buckets and engine
            // tags. The priced security name column is the join key, matched against the holding
            // column of the same name.
            dtSecurities.Columns.Add("PriceDate");
            dtSecurities.Columns.Add(NS_PRICED_SECURITY_NAME_ELEM_NAME);
            dtSecurities.Columns.Add("SecStatus");
            dtSecurities.Columns.Add("ValidationMessage");
            dtSecurities.Columns.Add(ENRICHMENT_MSG_ELEM_NAME);
            dtSecurities.Columns.Add("WarningMessage");
            dtSecurities.Columns.Add("ErrorMessage");
            dtSecurities.Columns.Add("MappingMessage");
            dtSecurities.Columns.Add("SecurityMessages");
            dtSecurities.Columns.Add("InputModel");
            dtSecurities.Columns.Add("OutputModel");
            dtSecurities.Columns.Add(ET_SOLRETOR_MAPPING_RULE);
            dtSecurities.Columns.Add(CB_SOLRETOR_MAP_VERSION);
            dtSecurities.Columns.Add("Currency");
            dtSecurities.Columns.Add("PresentValue");
            dtSecurities.Columns.Add("PresentValueLocal");
            dtSecurities.Columns.Add("InputPrice");
            dtSecurities.Columns.Add("YieldCurveFamily");
            dtSecurities.Columns.Add("LongShort");
            dtSecurities.Columns.Add("MaturityDate");
            dtSecurities.Columns.Add("SecurityType");
            dtSecurities.Columns.Add("Region");
            dtSecurities.Columns.Add(ET_GICS_SECTOR);
            dtSecurities.Columns.Add(ET_GICS_INDUSTRY_GROUP);
            dtSecurities.Columns.Add(ET_GICS_INDUSTRY);
            dtSecurities.Columns.Add(ET_GICS_SUB_INDUSTRY);
            dtSecurities.Columns.Add("SecCustomBucketList");
            dtSecurities.Columns.Add("SecCustomBucket1");
            dtSecurities.Columns.Add("SecCustomBucket2");
            dtSecurities.Columns.Add("SecCustomBucket3");
            dtSecurities.Columns.Add("SecCustomBucket4");
            dtSecurities.Columns.Add("SecCustomBucket5");
            dtSecurities.Columns.Add("SecCustomBucket6");
            dtSecurities.Columns.Add("SecCustomBucket7");
            dtSecurities.Columns.Add("SecCustomBucket8");
            dtSecurities.Columns.Add("SecCustomBucket9");
            dtSecurities.Columns.Add("SecCustomBucket10");
            dtSecurities.Columns.Add("SecCustomBucket11");
            dtSecurities.Columns.Add("SecCustomBucket12");
            dtSecurities.Columns.Add("SecCustomBucket13");
            dtSecurities.Columns.Add("SecCustomBucket14");
            dtSecurities.Columns.Add("SecCustomBucket15");
            dtSecurities.Columns.Add("SecCustomBucket16");
            dtSecurities.Columns.Add("SecCustomBucket17");
            dtSecurities.Columns.Add("SecCustomBucket18");
            dtSecurities.Columns.Add("SecCustomBucket19");
            dtSecurities.Columns.Add("SecCustomBucket20");
            dtSecurities.Columns.Add("SecCustomBucket21");
            dtSecurities.Columns.Add("SecCustomBucket22");
            dtSecurities.Columns.Add("SecCustomBucket23");
            dtSecurities.Columns.Add("SecCustomBucket24");
            dtSecurities.Columns.Add("SecCustomBucket25");
            dtSecurities.Columns.Add("SecCustomBucket26");
            dtSecurities.Columns.Add("SecCustomBucket27");
            dtSecurities.Columns.Add("SecCustomBucket28");
            dtSecurities.Columns.Add("SecCustomBucket29");
            dtSecurities.Columns.Add("SecCustomBucket30");

            #endregion

            try
            {
                // Elements on an XDocument looks only at the root, so this is true only when the
                // root element has that name. The summary and process date under it must then
                // exist, or the null dereference is rethrown below as a log reading error.
                if (doc.Elements(TRANSLATION_LOGS_ELEM_NAME).Any())
                {
                    // Carriage returns become the character '0' and line feeds the NUL character.
                    // The same pair of replacements is applied to most values read from the log.
                    dateKey = doc.Element(TRANSLATION_LOGS_ELEM_NAME).Element(SUMMARY_INFO_ELEM_NAME).Element(PROCESS_DATE_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\0');
                }
                else
                {
                    dateKey = String.Empty;
                }
            }
            catch (Exception e)
            {
                dateKey = String.Empty;
                // Wraps the failure with a stage message and keeps the original as the inner
                // exception. The method ends here, so no tables are built.
                throw new Exception("Error reading transaction Logs: " + e.Message, e);
            }
            // ********** xml to string operations **********
            try
            {
                // ********** read from holdings **********
                Console.WriteLine("Processing Holdings");
                // Descendants finds holding groups at any depth in document order, so rows come
                // out grouped by holding group. A group without a name attribute throws and ends
                // the whole holding stage.
                foreach (XElement hg in from hg in doc.Descendants(HOLDING_GROUP_ELEM_NAME) select hg)
                {
                    // Only whole CR LF pairs are removed from the group name. A lone CR or LF
                    // stays, unlike with the character replacements used for other fields.
                    holdingGroupName = (hg.Attribute("name").Value).Replace("\r\n", String.Empty);

                    foreach (XElement h in from h in hg.Elements(HOLDING_SUMMARY_ELEM_NAME) select h)
                    {
                        remapIssueDescription = String.Empty;
                        issueDescription = String.Empty;
                        // Holding name, status and priced security name are required, so a holding
                        // lacking any of them throws and aborts the holding stage. The priced
                        // security name later becomes the join key.
                        holdingName = h.Element(HOLDING_NAME_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\0');
                        statusLevel = h.Element(STATUS_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\0');
                        clientMarketCurrency = String.Empty;
                        // The test is case-sensitive. A status such as "Proxy to cash" is copied
                        // into the proxy message, but one containing only a lower-case "proxy" is
                        // not.
                        proxyMessage = statusLevel.Contains("Proxy") ? statusLevel : String.Empty;
                        isProxied = String.Empty;
                        positionStatus = String.Empty;
                        positionDescription = String.Empty;
                        pricedSecurityName = h.Element(PRICED_SECURITY_NAME_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\0');
                        quantityType = String.Empty;
                        quantity = String.Empty;
                        clientMarketValue = String.Empty;



                        // Holds this holding's bucket values keyed by document-wide bucket number.
                        // A new table is created for each holding, so values never carry over from
                        // one holding to the next.
                        Hashtable cbRemapIssueTable = new Hashtable();

                        // Quantity and its type are read only together: when the amount info
                        // element is present, both child elements must exist.
                        if (h.Elements(AMOUNT_INFO_ELEM_NAME).Any())
                        {
                            quantity = h.Element(AMOUNT_INFO_ELEM_NAME).Element(AMOUNT_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\0');
                            quantityType = h.Element(AMOUNT_INFO_ELEM_NAME).Element(AMOUNT_TYPE_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\0');
                        }

                        // Optional; a holding without it gets an empty client market value.
                        if (h.Elements(CLIENT_MARKET_VALUE_ELEM_NAME).Any())
                        {
                            clientMarketValue = h.Element(CLIENT_MARKET_VALUE_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\0');
                        }

                        // ********** Holding custom buckets **********

                        if (h.Element(CUSTOM_BUCKET_LIST_ELEM_NAME).Elements(CUSTOM_BUCKET_ELEM_NAME).Any())
                        {
                            // Buckets are processed in document order, and that position decides
                            // the number a new name receives.
                            foreach (XElement cb in from cb in h.Element(CUSTOM_BUCKET_LIST_ELEM_NAME).Elements(CUSTOM_BUCKET_ELEM_NAME) select cb)
                            {
                                // Mapping rule and client market value buckets are skipped
                                // entirely. The currency and MIRINO buckets fill their own
                                // columns and stay out of both the numbered buckets and the bucket
                                // list text.
                                if (cb.Attribute("name").Value.Equals(CB_SOLRETOR_HLD_MAPPING_RULE) || cb.Attribute("name").Value.Equals(CLIENT_MARKET_VALUE_ELEM_NAME))
                                    continue;
                                else
                                    if (cb.Attribute("name").Value.Equals(CB_CLIENT_MARKET_VALUE_CCY))
                                    {
                                        // If several currency buckets appear on one holding, only
                                        // the last one's value is kept.
                                        clientMarketCurrency = cb.Value.Replace('\r', '0').Replace('\n', '\0');
                                        continue;
                                    }
                                    else if (cb.Attribute("name").Value.Equals(CB_RMG_SECURITY_DESCRIPTION))
                                    {
                                        positionDescription = cb.Value.Replace('\r', '0').Replace('\n', '\0');
                                        continue;
                                    }
                                    else if (cb.Attribute("name").Value.Equals(CB_RMG_POSITION_IS_PROXIED))
                                    {
                                        isProxied = cb.Value.Replace('\r', '0').Replace('\n', '\0');
                                        continue;
                                    }
                                    else if (cb.Attribute("name").Value.Equals(CB_RMG_POSITION_STATUS))
                                    {
                                        positionStatus = cb.Value.Replace('\r', '0').Replace('\n', '\0');
                                        continue;
                                    }
                                    else
                                        if (hldCustomBuckets.ContainsValue(cb.Attribute("name").Value) == false || hldCustomBuckets.Count == 0)
                                        {
                                            hldCustomBuckets.Add(hldCustomBuckets.Keys.Count + 1, cb.Attribute("name").Value);
                                            hldCBNameMap.Add(cb.Attribute("name").Value, hldCBNameMap.Keys.Count + 1);
                                        }
                                // Reached by every bucket not skipped by a continue above. By this
                                // point the name is always in the map, so the unboxing cast
                                // succeeds.
                                keyIndex = (int)hldCBNameMap[cb.Attribute("name").Value];
                                // A name repeated within one holding overwrites the earlier value
                                // here, while the list text below keeps both entries.
                                cbRemapIssueTable[keyIndex] = cb.Value;
                                // Builds name~value pairs separated by '|'. Example: buckets A=1
                                // and B=2 give "A~1|B~2|", which is trimmed below to "A~1|B~2".
                                remapIssueDescription = remapIssueDescription + cb.Attribute("name").Value + "~" + cb.Value + "|";

                            }
                            // Drops the final '|' only when at least one bucket was added, so an
                            // empty list stays empty instead of failing in Substring.
                            if (remapIssueDescription.Length > 0)
                                remapIssueDescription = remapIssueDescription.Substring(0, remapIssueDescription.Length - 1).Replace('\r', '0').Replace('\n', '\0');
                        }
                        // ********** Holding issues **********
                        if (h.Elements(SECURITY_RESOLUTION_MSG_LIST_ELEM_NAME).Any())
                        {
                            foreach (XElement msgie in from msgie in h.Element(SECURITY_RESOLUTION_MSG_LIST_ELEM_NAME).Elements(SECURITY_RESOLUTION_MSG_ELEM_NAME) select msgie)
                            {
                                // Each resolution message needs both a code child and a
                                // description child, or the holding stage aborts.
                                issueDescription = issueDescription + msgie.Element(CODE_ELEM_NAME).Value + "~" + msgie.Element(DESCRIPTION_ELEM_NAME).Value + "|";
                            }
                        }
                        // After the last '|' is trimmed, double quotes are removed and every '~'
                        // becomes '-', including any inside a description. Example: code C1 with
                        // description Bad gives "C1-Bad". Holding messages therefore never contain
                        // '~', the separator used between security message groups.
                        if (issueDescription.Length > 0)
                            issueDescription = issueDescription.Substring(0, issueDescription.Length - 1).Replace('\r', '0').Replace('\n', '\0').Replace("\"", "").Replace("~", "-");


                        // StatusLevel and HldStatus receive the same status, and IssueMessage and
                        // SecResolutionMessage the same issue text. The projections read HldStatus
                        // and SecResolutionMessage.
                        DataRow rowHolding;
                        rowHolding = dtHoldings.NewRow();
                        rowHolding["DateKey"] = dateKey;
                        rowHolding[NS_PRICED_SECURITY_NAME_ELEM_NAME] = pricedSecurityName;
                        rowHolding["StatusLevel"] = statusLevel;
                        rowHolding["HldStatus"] = statusLevel;
                        rowHolding["IssueMessage"] = issueDescription;
                        rowHolding["ProxyMessage"] = proxyMessage;
                        rowHolding["SecResolutionMessage"] = issueDescription;
                        rowHolding["HoldingName"] = holdingName;
                        rowHolding["HoldingGroupName"] = holdingGroupName;
                        rowHolding[CLIENT_MARKET_VALUE_ELEM_NAME] = clientMarketValue;
                        rowHolding[CB_CLIENT_MARKET_VALUE_CCY] = clientMarketCurrency;
                        rowHolding["Quantity"] = quantity;
                        rowHolding["QuantityType"] = quantityType;
                        rowHolding[CB_RMG_SECURITY_DESCRIPTION] = positionDescription;
                        rowHolding[CB_RMG_POSITION_IS_PROXIED] = isProxied;
                        rowHolding[CB_RMG_POSITION_STATUS] = positionStatus;
                        rowHolding["HldCustomBucketList"] = remapIssueDescription;
                        // Only numbers up to both the document-wide bucket count so far and
                        // nofHldCustomBucket are written. A number known to the document but
                        // absent on this holding looks up a missing key in cbRemapIssueTable, and
                        // a Hashtable returns null for that.
                        for (int i = 1; i <= Math.Min(hldCustomBuckets.Keys.Count, nofHldCustomBucket); i++)
                        {
                            rowHolding["HldCustomBucket" + i.ToString()] = cbRemapIssueTable[i];
                        }

                        // Added even when the holding has no buckets or issues; only an exception
                        // earlier in the iteration prevents it.
                        dtHoldings.Rows.Add(rowHolding);
                    }
                }
            }
            catch (Exception e)
            {
                // A missing required element or attribute on any holding stops the whole stage,
                // and no partial set of holdings goes on to the merge.
                throw new Exception("Error processing holdings: " + e.Message, e);
            }


            try
            {
                // ********** read from securities **********
                Console.WriteLine("Processing Securities");
                // Every security summary found at any depth gives one row, whether or not any
                // holding refers to it.
                foreach (XElement s in from s in doc.Descendants(SECURITY_SUMMARY_ELEM_NAME) select s)
                {
                    validationIssueDescription = String.Empty;
                    enrichIssueDescription = String.Empty;
                    warningIssueDescription = String.Empty;
                    errorIssueDescription = String.Empty;
                    mappingIssueDescription = String.Empty;
                    securityIssueDescription = String.Empty;
                    // Priced security name and status are required; a missing one aborts the
                    // security stage.
                    pricedSecurityName = s.Element(PRICED_SECURITY_NAME_ELEM_NAME).Value.Replace('\r', '0').Replace('\n', '\0');
                    extModMap = String.Empty;
                    extModMapVersion = String.Empty;
                    secCustomBucketList = String.Empty;
                    secStatus = s.Element(STATUS_ELEM_NAME).Value;
                    inputModelName = String.Empty;
                    outputModelName = String.Empty;
                    inputPrice = String.Empty;
                    priceDate = String.Empty;
                    positionType = String.Empty;
                    currency = String.Empty;
                    yieldCurveFamily = String.Empty;
                    longShort = String.Empty;
                    maturityDate = String.Empty;
                    securityType = String.Empty;
                    region = String.Empty;
                    gicsSector = String.Empty;
                    gicsIndustryGroup = String.Empty;
                    gicsIndustry = String.Empty;
                    gicsSubIndustry = String.Empty;

                    // A new table for each security, so bucket numbers that this security lacks
                    // stay unset on its row.
                    secIndex = new Hashtable();

                    // ********** status **********
                    if (s.Elements(STATUS_ELEM_NAME).Any())
                    {
                        secStatus = s.Element(STATUS_ELEM_NAME).Value;
                    }

                    // ********** model info **********
                    if (s.Elements(SECURITY_MODEL_INFO_ELEM_NAME).Any())
                    {
                        // Both model paths run through input or output, then model list,
                        // calibrated model and name, and a partial path throws. With no output
                        // section the output model repeats the input model, which is itself empty
                        // when there is no input section.
                        if (s.Element(SECURITY_MODEL_INFO_ELEM_NAME).Elements("input").Any())
                        {
                            inputModelName = s.Element(SECURITY_MODEL_INFO_ELEM_NAME).Element("input").Element(MODEL_LIST_ELEM_NAME).Element(CALIBRATED_MODEL_ELEM_NAME).Element("name").Value;
                        }
                        if (s.Element(SECURITY_MODEL_INFO_ELEM_NAME).Elements("output").Any())
                        {
                            outputModelName = s.Element(SECURITY_MODEL_INFO_ELEM_NAME).Element("output").Element(MODEL_LIST_ELEM_NAME).Element(CALIBRATED_MODEL_ELEM_NAME).Element("name").Value;
                        }
                        else
                        {
                            outputModelName = inputModelName;
                        }
                    }

                    // ********** valuation **********
                    if (s.Elements(VALUATION_ELEM_NAME).Any())
                    {
                        // The test searches every valuation element, but the read takes only the
                        // first one. Both refer to the same element when a security has one
                        // valuation.
                        if (s.Elements(VALUATION_ELEM_NAME).Elements(INPUT_PRICE_ELEM_NAME).Any())
                        {
                            inputPrice = s.Element(VALUATION_ELEM_NAME).Element(INPUT_PRICE_ELEM_NAME).Value;
                        }

                        if (s.Elements(VALUATION_ELEM_NAME).Elements(INPUT_PRICE_DATE_ELEM_NAME).Any())
                        {
                            priceDate = s.Element(VALUATION_ELEM_NAME).Element(INPUT_PRICE_DATE_ELEM_NAME).Value;
                        }

                    }
                    // ********** Security Issues **********
                    if (s.Elements(VALIDATION_MSG_LIST_ELEM_NAME).Any())
                    {
                        foreach (XElement smsg in from smsg in s.Element(VALIDATION_MSG_LIST_ELEM_NAME).Elements(VALIDATION_MSG_ELEM_NAME) select smsg)
                        {
                            // Validation messages read the child names Code and Description as
                            // literals and keep '~' between them, unlike holding messages. Only
                            // quotes and line breaks are cleaned, after the final '|' is trimmed.
                            validationIssueDescription = validationIssueDescription + smsg.Element("Code").Value + "~" + smsg.Element("Description").Value + "|";
                        }
                        if (validationIssueDescription.Length > 0)
                        {
                            validationIssueDescription = validationIssueDescription.Substring(0, validationIssueDescription.Length - 1).Replace('\r', '0').Replace('\n', '\0').Replace("\"", "");
                        }
                    }

                    if (s.Elements(ENRICHMENT_MSG_LIST_ELEM_NAME).Any())
                    {
                        foreach (XElement smsg in from smsg in s.Element(ENRICHMENT_MSG_LIST_ELEM_NAME).Elements(ENRICHMENT_MSG_ELEM_NAME) select smsg)
                        {
                            // Each enrichment message is taken as a whole element value and
                            // cleaned on its own before the messages are joined with '|'.
                            enrichIssueDescription = enrichIssueDescription + smsg.Value.Replace('\r', '0').Replace('\n', '\0').Replace("\"", "") + "|";
                        }
                        if (enrichIssueDescription.Length > 0)
                        {
                            enrichIssueDescription = enrichIssueDescription.Substring(0, enrichIssueDescription.Length - 1);
                        }
                    }

                    if (s.Elements(RISK_SERVER_NOTICES_ELEM_NAME).Any())
                    {
                        // Warning and error lists are each optional inside the notices element.
                        // Each list's text loses its last '|' only when it is non-empty.
                        if (s.Element(RISK_SERVER_NOTICES_ELEM_NAME).Elements(WARNING_LIST_ELEM_NAME).Any())
                        {
                            foreach (XElement smsg in from smsg in s.Element(RISK_SERVER_NOTICES_ELEM_NAME).Element(WARNING_LIST_ELEM_NAME).Elements(WARNING_ELEM_NAME) select smsg)
                            {
                                warningIssueDescription = warningIssueDescription + smsg.Value.Replace('\r', '0').Replace('\n', '\0').Replace("\"", "") + "|";
                            }
                        }
                        if (warningIssueDescription.Length > 0)
                        {
                            warningIssueDescription = warningIssueDescription.Substring(0, warningIssueDescription.Length - 1);
                        }

                        if (s.Element(RISK_SERVER_NOTICES_ELEM_NAME).Elements(ERROR_LIST_ELEM_NAME).Any())
                        {
                            foreach (XElement smsg in from smsg in s.Element(RISK_SERVER_NOTICES_ELEM_NAME).Element(ERROR_LIST_ELEM_NAME).Elements(ERROR_ELEM_NAME) select smsg)
                            {
                                errorIssueDescription = errorIssueDescription + smsg.Value.Replace('\r', '0').Replace('\n', '\0').Replace("\"", "") + "|";
                            }
                        }
                        if (errorIssueDescription.Length > 0)
                        {
                            errorIssueDescription = errorIssueDescription.Substring(0, errorIssueDescription.Length - 1);
                        }
                    }

                    // Mapping notices use literal element names and are joined the same way as
                    // warnings and errors.
                    if (s.Elements("mappingNotices").Any())
                    {
                        if (s.Element("mappingNotices").Elements("messageList").Any())
                        {
                            foreach (XElement smsg in from smsg in s.Element("mappingNotices").Element("messageList").Elements("message") select smsg)
                            {
                                mappingIssueDescription = mappingIssueDescription + smsg.Value.Replace('\r', '0').Replace('\n', '\0').Replace("\"", "") + "|";
                            }
                        }
                        if (mappingIssueDescription.Length > 0)
                        {
                            mappingIssueDescription = mappingIssueDescription.Substring(0, mappingIssueDescription.Length - 1);
                        }
                    }
                    // ********** Index validation messages **********
                    if (errorIssueDescription.Length > 0)
                        securityIssueDescription = errorIssueDescription + "~";
                    // SecurityMessages joins the non-empty groups in a fixed order (error,
                    // warning, enrichment, validation, mapping), with '~' after every group except
                    // mapping. Example: error "E1", warning "W1" and mapping "M1" give "E1~W1~M1".
                    if (warningIssueDescription.Length > 0)
                        securityIssueDescription = securityIssueDescription + warningIssueDescription + "~";
                    if (enrichIssueDescription.Length > 0)
                        securityIssueDescription = securityIssueDescription + enrichIssueDescription + "~";
                    if (validationIssueDescription.Length > 0)
                        securityIssueDescription = securityIssueDescription + validationIssueDescription + "~";
                    if (mappingIssueDescription.Length > 0)
                        securityIssueDescription += mappingIssueDescription;


                    // ********** Security custom buckets **********
                    if (s.Elements(CUSTOM_BUCKET_LIST_ELEM_NAME).Any())
                    {
                        // Recognised names fill their own columns and stay out of both the
                        // numbered buckets and the bucket list. Any other name is numbered in the
                        // document-wide security map.
                        foreach (XElement cb in from cb in s.Element(CUSTOM_BUCKET_LIST_ELEM_NAME).Elements(CUSTOM_BUCKET_ELEM_NAME) select cb)
                        {
                            if (cb.Attribute("name").Value.Equals(CB_SOLRETOR_SEC_MAPPING_RULE))
                            {
                                extModMap = cb.Value.Replace('\r', '0').Replace('\n', '\0');
                            }
                            else if (cb.Attribute("name").Value.Equals(CB_SOLRETOR_MAP_VERSION))
                            {
                                extModMapVersion = cb.Value.Replace('\r', '0').Replace('\n', '\0');
                            }

                            else if (cb.Attribute("name").Value.Equals("MaturityDate"))
                            {
                                // A MaturityDate bucket is only a fallback: a maturity date engine
                                // tag read later for the same security replaces it.
                                maturityDate = cb.Value.Replace('\r', '0').Replace('\n', '\0');
                            }

                            else if (cb.Attribute("name").Value.Equals("Region"))
                            {
                                region = cb.Value.Replace('\r', '0').Replace('\n', '\0');
                            }
                            else if (cb.Attribute("name").Value.Equals(ET_GICS_SECTOR))
                            {
                                gicsSector = cb.Value.Replace('\r', '0').Replace('\n', '\0');
                            }
                            else if (cb.Attribute("name").Value.Equals(ET_GICS_INDUSTRY_GROUP))
                            {
                                gicsIndustryGroup = cb.Value.Replace('\r', '0').Replace('\n', '\0');
                            }
                            else if (cb.Attribute("name").Value.Equals(ET_GICS_INDUSTRY))
                            {
                                gicsIndustry = cb.Value.Replace('\r', '0').Replace('\n', '\0');
                            }
                            else if (cb.Attribute("name").Value.Equals(ET_GICS_SUB_INDUSTRY))
                            {
                                gicsSubIndustry = cb.Value.Replace('\r', '0').Replace('\n', '\0');
                            }
                            else
                            {
                                // A name seen for the first time gets Count + 1, so numbers follow
                                // first appearance across all securities. Custom buckets and
                                // engine tags share this one numbering.
                                if (secCustomBuckets.ContainsValue(cb.Attribute("name").Value) == false)
                                {
                                    secCustomBuckets.Add(secCustomBuckets.Keys.Count + 1, cb.Attribute("name").Value);
                                    secCBNameMap.Add(cb.Attribute("name").Value, secCBNameMap.Keys.Count + 1);
                                }
                                keyIndex = (int)secCBNameMap[cb.Attribute("name").Value];
                                secIndex[keyIndex] = cb.Value;
                                // Only custom buckets go into the list text; engine tags get
                                // numbered columns but no list entry.
                                secCustomBucketList = secCustomBucketList + cb.Attribute("name").Value + "~" + cb.Value + "|";
                            }
                        }
                        // Trims the trailing '|' and strips quotes from the whole list, from names
                        // and values alike.
                        if (secCustomBucketList.Length > 0)
                            secCustomBucketList = secCustomBucketList.Substring(0, secCustomBucketList.Length - 1).Replace('\r', '0').Replace('\n', '\0').Replace("\"", "");
                    }


                    if (s.Elements("engineTagList").Any())
                    {
                        // Engine tags use the same child element name as custom buckets. A tag
                        // name already numbered as a custom bucket reuses that number, and because
                        // tags are read second, its value overwrites the bucket's value in
                        // secIndex.
                        foreach (XElement et in s.Element("engineTagList").Elements(CUSTOM_BUCKET_ELEM_NAME))
                        {

                            if (et.Attribute("name").Value.Equals(ET_POSITION_TYPE))
                            {
                                positionType = et.Value;
                            }
                            else if (et.Attribute("name").Value.Equals(ET_CURRENCY))
                            {
                                currency = et.Value;
                            }
                            else if (et.Attribute("name").Value.Equals(ET_YIELD_CURVE_FAMILY))
                            {
                                yieldCurveFamily = et.Value;
                            }
                            else if (et.Attribute("name").Value.Equals(ET_LONG_SHORT))
                            {
                                longShort = et.Value;
                            }
                            else if (et.Attribute("name").Value.Equals(ET_MATURITY_DATE))
                            {
                                // Overrides any maturity date taken from a MaturityDate custom
                                // bucket.
                                maturityDate = et.Value;
                            }
                            else if (et.Attribute("name").Value.Equals(ET_SECURITY_TYPE))
                            {
                                securityType = et.Value;
                            }
                            else
                            {
                                if (secCustomBuckets.ContainsValue(et.Attribute("name").Value) == false)
                                {
                                    secCustomBuckets.Add(secCustomBuckets.Keys.Count + 1, et.Attribute("name").Value);
                                    secCBNameMap.Add(et.Attribute("name").Value, secCBNameMap.Keys.Count + 1);
                                }
                                keyIndex = (int)secCBNameMap[et.Attribute("name").Value];
                                secIndex[keyIndex] = et.Value;
                            }
                        }
                    }


                    DataRow rowSecurity;
                    rowSecurity = dtSecurities.NewRow();
                    // Every field gets the line-break replacements again here, including fields
                    // already cleaned when they were read.
                    rowSecurity["PriceDate"] = priceDate.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity[NS_PRICED_SECURITY_NAME_ELEM_NAME] = pricedSecurityName.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity["SecStatus"] = secStatus.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity["ValidationMessage"] = validationIssueDescription;
                    rowSecurity[ENRICHMENT_MSG_ELEM_NAME] = enrichIssueDescription;
                    rowSecurity["WarningMessage"] = warningIssueDescription;
                    rowSecurity["ErrorMessage"] = errorIssueDescription;
                    rowSecurity["MappingMessage"] = mappingIssueDescription;
                    // The join places SecurityMessages, not the individual groups, in front of the
                    // holding text in ResolutionMessage.
                    rowSecurity["SecurityMessages"] = securityIssueDescription;
                    rowSecurity["InputModel"] = inputModelName.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity["OutputModel"] = outputModelName.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity[ET_SOLRETOR_MAPPING_RULE] = extModMap.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity[CB_SOLRETOR_MAP_VERSION] = extModMapVersion.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity["Currency"] = currency.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity["InputPrice"] = inputPrice.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity["YieldCurveFamily"] = yieldCurveFamily.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity["LongShort"] = longShort.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity["MaturityDate"] = maturityDate.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity["SecurityType"] = securityType.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity["Region"] = region.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity[ET_GICS_SECTOR] = gicsSector.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity[ET_GICS_INDUSTRY_GROUP] = gicsIndustryGroup.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity[ET_GICS_INDUSTRY] = gicsIndustry.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity[ET_GICS_SUB_INDUSTRY] = gicsSubIndustry.Replace('\r', '0').Replace('\n', '\0');
                    rowSecurity["SecCustomBucketList"] = secCustomBucketList;
                    // Numbers beyond nofSecCustomBucket are not written. Any error while setting
                    // one bucket column is swallowed, so the row is still added with that column
                    // left unset.
                    for (int i = 1; i <= Math.Min(secCustomBuckets.Keys.Count, nofSecCustomBucket); i++)
                    {
                        try
                        {
                            rowSecurity["SecCustomBucket" + i.ToString()] = secIndex[i];
                        }
                        catch
                        {
                        }
                    }
                    // Added even when the security has no messages or buckets; only an exception
                    // earlier in the iteration prevents it.
                    dtSecurities.Rows.Add(rowSecurity);
                }

            }
            catch (Exception e)
            {
                // Any missing required element on any security ends the whole stage before the
                // merge runs.
                throw new Exception("Error processing securities: " + e.Message, e);
            }

            try
            {
                //join the table and enrich.
                Console.WriteLine("Enriching Log File");

                // With no security rows an inner join would drop every holding, so this test
                // switches to the holdings-only projection instead.
                if (dtSecurities.Rows.Count > 0)
                {
                    // This is an inner join on the priced security name. A holding whose name
                    // matches no security row is left out of the output, and a name found on
                    // several security rows gives one output row per match. HldStatus is
                    // ERROR when either side's status is exactly "Error"; otherwise it is the
                    // security status upper-cased, so holding "Warning" with security "Ok" gives
                    // "OK". ResolutionMessage puts the security messages first, then "~", then
                    // the holding resolution messages, so "E1~M1" and "C1-Bad" give
                    // "E1~M1~C1-Bad". With no security messages it is only the holding text.
                    // ClientMarketValue, Quantity, InputPrice and securityMaturityDate are the
                    // only fields not wrapped in qualifier. The HldCustomBucketN and
                    // SecCustomBucketN members keep those prefixes because the header renaming
                    // below matches on them.
                    DataTable jsonData = CustomLINQtoDataSetMethods.CopyToDataTable(dtHoldings.AsEnumerable().Join(dtSecurities.AsEnumerable(),
                                h => h.Field<String>(NS_PRICED_SECURITY_NAME_ELEM_NAME), s => s.Field<String>(NS_PRICED_SECURITY_NAME_ELEM_NAME), (h, s) => new
                                {
                                    DateKey = h.Field<String>("DateKey"),
                                    HldStatus = qualifier + (h.Field<String>("HldStatus") == "Error" || s.Field<String>("SecStatus") == "Error" ? "ERROR" : s.Field<String>("SecStatus").ToUpper()) + qualifier,
                                    HoldingGroupName = qualifier + h.Field<String>("HoldingGroupName") + qualifier,
                                    HoldingName = qualifier + h.Field<String>("HoldingName") + qualifier,
                                    pName = qualifier + h.Field<String>(NS_PRICED_SECURITY_NAME_ELEM_NAME) + qualifier,
                                    ResolutionMessage = qualifier + (s.Field<String>("SecurityMessages").Length > 0 ? s.Field<String>("SecurityMessages") + "~" + h.Field<String>("SecResolutionMessage") : h.Field<String>("SecResolutionMessage")) + qualifier,
                                    HoldingStatus = qualifier + h.Field<String>("HldStatus") + qualifier,
                                    HoldingIssueMessage = qualifier + h.Field<String>("SecResolutionMessage") + qualifier,
                                    ClientMarketValue = h.Field<String>(CLIENT_MARKET_VALUE_ELEM_NAME),
                                    CB_ClientMarketValueCcy = qualifier + h.Field<String>(CB_CLIENT_MARKET_VALUE_CCY) + qualifier,
                                    Quantity = h.Field<String>("Quantity"),
                                    QuantityType = qualifier + h.Field<String>("QuantityType") + qualifier,
                                    ProxyMessage = qualifier + h.Field<String>("ProxyMessage") + qualifier,
                                    CB_MIRINOPositionDescription = qualifier + h.Field<String>(CB_RMG_SECURITY_DESCRIPTION) + qualifier,
                                    CB_MIRINOPositionIsProxied = qualifier + h.Field<String>(CB_RMG_POSITION_IS_PROXIED) + qualifier,
                                    CB_MIRINOPositionStatus = qualifier + h.Field<String>(CB_RMG_POSITION_STATUS) + qualifier,
                                    HldCustomBucketList = qualifier + h.Field<String>("HldCustomBucketList") + qualifier,
                                    HldCustomBucket1 = qualifier + h.Field<String>("HldCustomBucket1") + qualifier,
                                    HldCustomBucket2 = qualifier + h.Field<String>("HldCustomBucket2") + qualifier,
                                    HldCustomBucket3 = qualifier + h.Field<String>("HldCustomBucket3") + qualifier,
                                    HldCustomBucket4 = qualifier + h.Field<String>("HldCustomBucket4") + qualifier,
                                    HldCustomBucket5 = qualifier + h.Field<String>("HldCustomBucket5") + qualifier,
                                    HldCustomBucket6 = qualifier + h.Field<String>("HldCustomBucket6") + qualifier,
                                    HldCustomBucket7 = qualifier + h.Field<String>("HldCustomBucket7") + qualifier,
                                    HldCustomBucket8 = qualifier + h.Field<String>("HldCustomBucket8") + qualifier,
                                    HldCustomBucket9 = qualifier + h.Field<String>("HldCustomBucket9") + qualifier,
                                    HldCustomBucket10 = qualifier + h.Field<String>("HldCustomBucket10") + qualifier,
                                    CB_SOLRETORSecMappingRule = qualifier + s.Field<String>(ET_SOLRETOR_MAPPING_RULE) + qualifier,
                                    CB_SOLRETORMapVersion = qualifier + s.Field<String>(CB_SOLRETOR_MAP_VERSION) + qualifier,
                                    SecurityStatus = qualifier + s.Field<String>("SecStatus") + qualifier,
                                    valMessage = qualifier + RSCSVHelper.NullToString(s.Field<String>("ValidationMessage")) + qualifier,
                                    enrichMessage = qualifier + RSCSVHelper.NullToString(s.Field<String>(ENRICHMENT_MSG_ELEM_NAME)) + qualifier,
                                    warningMessage = qualifier + RSCSVHelper.NullToString(s.Field<String>("WarningMessage")) + qualifier,
                                    errorMessage = qualifier + RSCSVHelper.NullToString(s.Field<String>("ErrorMessage")) + qualifier,
                                    mappingMessage = qualifier + RSCSVHelper.NullToString(s.Field<String>("MappingMessage")) + qualifier,
                                    inputModelName = qualifier + RSCSVHelper.NullToString(s.Field<String>("InputModel")) + qualifier,
                                    outputModelName = qualifier + RSCSVHelper.NullToString(s.Field<String>("OutputModel")) + qualifier,
                                    securityCurrency = qualifier + RSCSVHelper.NullToString(s.Field<String>("Currency")) + qualifier,
                                    presentValue = qualifier + RSCSVHelper.NullToString(s.Field<String>("PresentValue")) + qualifier,
                                    presentValueLocal = qualifier + RSCSVHelper.NullToString(s.Field<String>("PresentValue")) + qualifier,
                                    InputPrice = RSCSVHelper.NullToString(s.Field<String>("InputPrice")),
                                    yieldCurveFamily = qualifier + RSCSVHelper.NullToString(s.Field<String>("YieldCurveFamily")) + qualifier,
                                    securityLongShort = qualifier + RSCSVHelper.NullToString(s.Field<String>("LongShort")) + qualifier,
                                    securityMaturityDate = RSCSVHelper.NullToString(s.Field<String>("MaturityDate")),
                                    securityType = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecurityType")) + qualifier,
                                    region = qualifier + RSCSVHelper.NullToString(s.Field<String>("Region")) + qualifier,
                                    gicsSector = qualifier + RSCSVHelper.NullToString(s.Field<String>(ET_GICS_SECTOR)) + qualifier,
                                    gicsIndustryGroup = qualifier + RSCSVHelper.NullToString(s.Field<String>(ET_GICS_INDUSTRY_GROUP)) + qualifier,
                                    gicsIndustry = qualifier + RSCSVHelper.NullToString(s.Field<String>(ET_GICS_INDUSTRY)) + qualifier,
                                    gicsSubIndustry = qualifier + RSCSVHelper.NullToString(s.Field<String>(ET_GICS_SUB_INDUSTRY)) + qualifier,
                                    SecCustomBucketList = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucketList")) + qualifier,
                                    SecCustomBucket1 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket1")) + qualifier,
                                    SecCustomBucket2 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket2")) + qualifier,
                                    SecCustomBucket3 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket3")) + qualifier,
                                    SecCustomBucket4 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket4")) + qualifier,
                                    SecCustomBucket5 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket5")) + qualifier,
                                    SecCustomBucket6 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket6")) + qualifier,
                                    SecCustomBucket7 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket7")) + qualifier,
                                    SecCustomBucket8 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket8")) + qualifier,
                                    SecCustomBucket9 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket9")) + qualifier,
                                    SecCustomBucket10 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket10")) + qualifier,
                                    SecCustomBucket11 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket11")) + qualifier,
                                    SecCustomBucket12 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket12")) + qualifier,
                                    SecCustomBucket13 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket13")) + qualifier,
                                    SecCustomBucket14 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket14")) + qualifier,
                                    SecCustomBucket15 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket15")) + qualifier,
                                    SecCustomBucket16 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket16")) + qualifier,
                                    SecCustomBucket17 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket17")) + qualifier,
                                    SecCustomBucket18 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket18")) + qualifier,
                                    SecCustomBucket19 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket19")) + qualifier,
                                    SecCustomBucket20 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket20")) + qualifier,
                                    SecCustomBucket21 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket21")) + qualifier,
                                    SecCustomBucket22 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket22")) + qualifier,
                                    SecCustomBucket23 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket23")) + qualifier,
                                    SecCustomBucket24 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket24")) + qualifier,
                                    SecCustomBucket25 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket25")) + qualifier,
                                    SecCustomBucket26 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket26")) + qualifier,
                                    SecCustomBucket27 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket27")) + qualifier,
                                    SecCustomBucket28 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket28")) + qualifier,
                                    SecCustomBucket29 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket29")) + qualifier,
                                    SecCustomBucket30 = qualifier + RSCSVHelper.NullToString(s.Field<String>("SecCustomBucket30")) + qualifier
                                }));

                    // The call's result is not assigned, so any effect on the output must come
                    // through changes made to jsonData itself. The issue map is passed only when
                    // the caller supplied one.
                    if (issueMapStream == null)
                    {
                        rrg.enrichPositionLogDataTable(jsonData, "RML4");
                    }
                    else
                    {
                        rrg.enrichPositionLogDataTable(jsonData, "RML4", issueMapStream);
                    }

                    // Header replacement must follow LINQResultsToString because it edits the
                    // header that call produced. The maps passed in give the bucket names in their
                    // first-seen numbering.
                    RSCSVHelper.LINQResultsToString(jsonData.AsEnumerable().Select(ft => ft).AsQueryable(), ref body, ref header, "", true);
                    RSCSVHelper.ReplaceHeadersLine(ref header, "HldCustomBucket", hldCustomBuckets, delimiter);
                    RSCSVHelper.ReplaceHeadersLine(ref header, "SecCustomBucket", secCustomBuckets, delimiter);
                }
                else
                {
                    // In the holdings-only projection every holding gives exactly one row.
                    // HldStatus maps exactly "Proxy to cash" to WARN and upper-cases anything
                    // else, so "Ok" gives "OK". The security fields become the constants 0 and
                    // "NA", not wrapped in qualifier, and ResolutionMessage is only the holding
                    // resolution text.
                    DataTable jsonData = CustomLINQtoDataSetMethods.CopyToDataTable(dtHoldings.AsEnumerable().Select(h => new
                    {
                        DateKey = h.Field<String>("DateKey"),
                        HldStatus = qualifier + (h.Field<String>("HldStatus") == "Proxy to cash" ? "WARN" : h.Field<String>("HldStatus").ToUpper()) + qualifier,
                        HoldingGroupName = qualifier + h.Field<String>("HoldingGroupName") + qualifier,
                        HoldingName = qualifier + h.Field<String>("HoldingName") + qualifier,
                        pName = qualifier + h.Field<String>(NS_PRICED_SECURITY_NAME_ELEM_NAME) + qualifier,
                        ResolutionMessage = qualifier + h.Field<String>("SecResolutionMessage") + qualifier,
                        HoldingStatus = qualifier + h.Field<String>("HldStatus") + qualifier,
                        HoldingIssueMessage = qualifier + h.Field<String>("SecResolutionMessage") + qualifier,
                        ClientMarketValue = h.Field<String>(CLIENT_MARKET_VALUE_ELEM_NAME),
                        CB_ClientMarketValueCcy = qualifier + h.Field<String>(CB_CLIENT_MARKET_VALUE_CCY) + qualifier,
                        Quantity = h.Field<String>("Quantity"),
                        QuantityType = qualifier + h.Field<String>("QuantityType") + qualifier,
                        extModMap = 0,
                        extModMapVersion = 0,
                        secStatus = 0,
                        valMessage = "NA",
                        enrichMessage = "NA",
                        ProxyMessage = qualifier + h.Field<String>("ProxyMessage") + qualifier,
                        CB_MIRINOPositionDescription = qualifier + h.Field<String>(CB_RMG_SECURITY_DESCRIPTION) + qualifier,
                        CB_MIRINOPositionIsProxied = qualifier + h.Field<String>(CB_RMG_POSITION_IS_PROXIED) + qualifier,
                        CB_MIRINOPositionStatus = qualifier + h.Field<String>(CB_RMG_POSITION_STATUS) + qualifier,
                        HldCustomBucketList = qualifier + h.Field<String>("HldCustomBucketList") + qualifier,
                        HldCustomBucket1 = qualifier + h.Field<String>("HldCustomBucket1") + qualifier,
                        HldCustomBucket2 = qualifier + h.Field<String>("HldCustomBucket2") + qualifier,
                        HldCustomBucket3 = qualifier + h.Field<String>("HldCustomBucket3") + qualifier,
                        HldCustomBucket4 = qualifier + h.Field<String>("HldCustomBucket4") + qualifier,
                        HldCustomBucket5 = qualifier + h.Field<String>("HldCustomBucket5") + qualifier,
                        HldCustomBucket6 = qualifier + h.Field<String>("HldCustomBucket6") + qualifier,
                        HldCustomBucket7 = qualifier + h.Field<String>("HldCustomBucket7") + qualifier,
                        HldCustomBucket8 = qualifier + h.Field<String>("HldCustomBucket8") + qualifier,
                        HldCustomBucket9 = qualifier + h.Field<String>("HldCustomBucket9") + qualifier,
                        HldCustomBucket10 = qualifier + h.Field<String>("HldCustomBucket10") + qualifier
                    }));

                    // Same enrichment call as in the joined case, applied to the holdings-only
                    // table.
                    if (issueMapStream == null)
                    {
                        rrg.enrichPositionLogDataTable(jsonData, "RML4");
                    }
                    else
                    {
                        rrg.enrichPositionLogDataTable(jsonData, "RML4", issueMapStream);
                    }


                    RSCSVHelper.LINQResultsToString(jsonData.AsEnumerable().Select(ft => ft).AsQueryable(), ref body, ref header, "", true);
                    // Only the holding bucket headers are replaced, since this table has no
                    // security bucket columns.
                    RSCSVHelper.ReplaceHeadersLine(ref header, "HldCustomBucket", hldCustomBuckets, delimiter);
                }

            }
            catch (Exception e)
            {
                // Any failure in the join, enrichment or serialization is reported under this one
                // message, with the original as the inner exception.
                throw new Exception("Error merging holdings and securities: " + e.Message, e);
            }
        }
    }
}
