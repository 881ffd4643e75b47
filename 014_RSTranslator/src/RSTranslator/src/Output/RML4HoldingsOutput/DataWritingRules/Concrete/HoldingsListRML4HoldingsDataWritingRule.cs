/*
 * For non-reporting queries, writes one holdingList element holding a holding entry per row that
 * shares the current row's distinct-column value. Rows that fail the priced security name checks
 * are tagged unprocessed through RowError. Names already written are kept on the instance, so each
 * priced security name is written at most once across all calls on that instance, not only within
 * one list. Reporting queries take the base list behaviour instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RSTranslator.Output.Concretes;
using SOLRETOR.Data.Enums;
using RSTranslator.src.Output.RML4HoldingsDataWriting.Concretes;
using System.Data;
using System.Xml;
using SOLRETOR.Business.Query;
using RSTranslator.src.Output.LayersConnector;
using RSTranslator.Output;

namespace RSTranslator.src.Output.RML4HoldingsOutput.DataWritingRules.Concrete
{
    public class HoldingsListRML4HoldingsDataWritingRule : BaseListOrganizedDataWritingRule
    {
        /// <summary>
        /// Grows for the life of the instance and is never cleared here.
        /// </summary>
        List<string> processedPricedSecNames = new List<string>();

        public HoldingsListRML4HoldingsDataWritingRule(bool constrainHoldings) 
            : base(constrainHoldings)
        {
        }

        public override bool WriteFieldList(LayerType layerType, RML4HoldingsDataFormatter formatter, QueryInfo queryInfo, string positionType, XmlNode fieldNode, DataRow currentRow, DataTable allData, Dictionary<XmlNode, int> dataIndices, string distinctFieldName, LayersConnector.LayersConnector layersConnector, int indexForIDColumn)
        {
            // Reporting queries bypass the grouping and take the base list behaviour.
            if (queryInfo.ProcessingType == ProcessingType.Reporting)
            {
                return base.WriteFieldList(layerType, formatter, queryInfo, positionType, fieldNode, currentRow, allData, dataIndices, distinctFieldName, layersConnector, indexForIDColumn);
            }

            // Rows are written against the holding child of fieldNode, while the missing-name
            // check still receives fieldNode itself.
            XmlNode fieldNodeToWrite = fieldNode.SelectSingleNode(GetNodeName());

            // Matches every row whose distinct column equals the current row's value, current row
            // included, with single quotes doubled to stay inside the literal.
            DataRow[] rowsToProcess = allData.Select(string.Format("{0}='{1}'", allData.Columns[distinctFieldName].ToString(), currentRow[distinctFieldName].ToString().Replace("'", "''")));
            // The start written here is closed by WriteEndElement below, even when every row is
            // skipped, which leaves an empty holdingList.
            formatter.WriteStartHoldingListElement(GetListName());
            foreach (var currentRowToProccess in rowsToProcess)
            {
                // Because && short-circuits, the uniqueness check runs only after the missing-name
                // check passes, so a name is recorded only for a row that is then written.
                if (!NeedSkipMissedPricedSecurtyNameRow(formatter, queryInfo, positionType, fieldNode, currentRowToProccess, allData, dataIndices, distinctFieldName, layersConnector)
                    && !NeedSkipUniqueHoldingsRow(formatter, queryInfo, positionType, fieldNodeToWrite, currentRowToProccess, allData, dataIndices, distinctFieldName, layersConnector))
                {
                    formatter.WriteFieldList(layerType, queryInfo, fieldNodeToWrite, currentRowToProccess, dataIndices, layersConnector);
                }
                else
                {
                    // Sets RowError to the unprocessed tag, which IsDataRowTagedAsUnprocessed
                    // detects later.
                    BaseOutputDataFormatter.TagDataRowAsUnProcessed(currentRowToProccess);
                }
            }

            formatter.WriteEndElement();
            return true;
        }

        public override string GetListName()
        {
            return "holdingList";
        }

        public override string GetNodeName()
        {
            return "holding";
        }

        public bool NeedSkipUniqueHoldingsRow(RML4HoldingsDataFormatter formatter, QueryInfo queryInfo, string positionType, XmlNode fieldNode, DataRow currentRow, DataTable allData, Dictionary<XmlNode, int> dataIndices, string distinctFieldName, LayersConnector.LayersConnector layersConnector)
        {
            // FirstOrDefault on KeyValuePair yields a default pair with a null Key when nothing
            // matches, so if no pricedSecurityName field is mapped every row is skipped.
            KeyValuePair<XmlNode, int> pricedSecurityNameNode = dataIndices.Where(element => element.Key.Name == "pricedSecurityName").FirstOrDefault();
            if (pricedSecurityNameNode.Key == null)
            {
                return true;
            }

            string pricedSecurityName = GetPricedSecurityNameValueInner(currentRow, dataIndices, pricedSecurityNameNode);
            // Names A, B, A across rows give writes for A and B; the second A is skipped.
            if (processedPricedSecNames.Contains(pricedSecurityName))
            {
                return true;
            }

            processedPricedSecNames.Add(pricedSecurityName);
            return false;
        }
    }
}
