/*
 * Writes one holdings query result into the shared RML4 XML stream, grouped by distinct holding
 * group name, or sends it to a separate CSV file when the query names one. WriteQueryResult loads
 * the rows into a keyed table and builds a data writer with a default rule plus four rules whose
 * XPath lists come from the holdings layer settings. It then hands that writer the distinct group
 * names and all rows. The writer receives this formatter and can call the internal start and end
 * methods here; groupNodeName must be set by WriteQueryResult before WriteStartHoldingGroupElement
 * runs.
 */
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.Query;
using SOLRETOR.Data.Enums;
using RSTranslator.src.Output.LayersConnector;
using RSTranslator.src.Output.LayersConnector.Data;
using RSTranslator.src.Output.RML4HoldingsDataWriting.Concretes;
using RSTranslator.src.Output.RML4HoldingsOutput;
using RSTranslator.src.Output.RML4HoldingsOutput.DataWritingRules.Concrete;
using RSTranslator.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;


namespace RSTranslator.Output.Concretes
{
    /// <summary>
    /// Data formatter for RML4 Holdings Output format
    /// </summary>
    public class RML4HoldingsDataFormatter : RML4BaseDataFormatter
    {
        /// <summary>
        /// Field that must be present in the query's field list; its unique column drives the
        /// grouping.
        /// </summary>
        private const string HOLDINGGROUPNAME = "holdingGroupName";

        public RML4HoldingsDataFormatter(string filename, string exePath)
            : base(filename, exePath)
        {
            this.groupNodeName = string.Empty;
        }

        private string groupNodeName;

        #region "synchronize from here to ... block"
        public override List<string> WriteQueryResult(LayerType layerType, QueryInfo queryInfo, IDataReader dataReader, string idColumnName, LayersConnector layersConnector)
        {
            // The separated writer runs first because it reads the data reader only when a
            // separate destination is set, and then the early return keeps the reader from being
            // loaded a second time. Otherwise it returns an empty list without reading.
            List<string> processedIdList = SeparatedPositionTypeWriter.Process(queryInfo, dataReader, idColumnName);
            if (!string.IsNullOrEmpty(queryInfo.SeparatedFileDestination))
            {
                this.StreamWriter.Flush();
                return processedIdList;
            }

            // Kept so that every group element opened by WriteStartHoldingGroupElement is named
            // after the current query.
            this.groupNodeName = queryInfo.Name;
            base.WriteQueryResult(layerType, queryInfo, dataReader, idColumnName, layersConnector);
            Dictionary<XmlNode, int> dataIndices = base.PrepareDataIndices(queryInfo, dataReader);

            processedIdList = new List<string>();

            DataTable dt = new DataTable();
            dt.Load(dataReader);
            foreach (DataColumn item in dt.Columns)
                item.ReadOnly = false;
            DataColumn tempCol = dt.Columns[idColumnName];
            // Setting the primary key throws if the id column holds duplicate values, so ids must
            // be unique within one result.
            dt.PrimaryKey = new DataColumn[] { tempCol };
            this.PreprocessTableForLookUp(dt, queryInfo);

            //Check this field handle carefully
            QueryFieldClause holdingGroupNameField = queryInfo.FieldList.Where(clause => clause.FieldName == RML4HoldingsDataFormatter.HOLDINGGROUPNAME).FirstOrDefault();
            if (holdingGroupNameField == null)
                throw new InvalidDataException("No \"" + RML4HoldingsDataFormatter.HOLDINGGROUPNAME + "\" is defined for the mapping rule!");

            // Distinct view over only the group-name column: rows with names A, A, B give a
            // two-row table, and that row count is what gets logged.
            DataTable distinctHoldingGroupNameTable = dt.DefaultView.ToTable(true, new string[1] { holdingGroupNameField.FieldNameUnique });

            ConsoleLogBuilder mylog = new ConsoleLogBuilder();
            mylog.WriteLine(SOLRETOR.Business.LogCategory.Output, string.Format("{0} Holding Groups found", distinctHoldingGroupNameTable.Rows.Count));

            // Each added rule is paired with the XPath list stored under the settings key named in
            // the call.
            RML4HoldingsDataWriter rml4HoldingDataWriter = new RML4HoldingsDataWriter(this, queryInfo, dataIndices, new DefaultRML4HoldingsDataWritingRule(base.UseConstrainedHoldings));

            ConfigurationHelper configurationHelper = base.configurationHelper;
            string skippedNodeList = configurationHelper.LayerSettings(LayerType.Holdings, "SkipFieldMapListRule_XPath");
            rml4HoldingDataWriter.AddOutputDataRule(skippedNodeList, new SkipRML4HoldingDataWritingRule(base.UseConstrainedHoldings));

            string skippedNodeList2 = configurationHelper.LayerSettings(LayerType.Holdings, "MultiplyHoldingsListRule_XPath");
            rml4HoldingDataWriter.AddOutputDataRule(skippedNodeList2, new HoldingsListRML4HoldingsDataWritingRule(base.UseConstrainedHoldings));

            string skippedNodeList3 = configurationHelper.LayerSettings(LayerType.Holdings, "MultiplyWeightedHoldingsListRule_XPath");
            rml4HoldingDataWriter.AddOutputDataRule(skippedNodeList3, new WeightedHoldingsListRML4HoldingsDataWritingRule(base.UseConstrainedHoldings));

            string skippedNodeList4 = configurationHelper.LayerSettings(LayerType.Holdings, "DistinctGroupToWeightRule_XPath");
            rml4HoldingDataWriter.AddOutputDataRule(skippedNodeList4, new DistinctGroupToWeightDataWritingRule(base.UseConstrainedHoldings));

            rml4HoldingDataWriter.Process(layerType, distinctHoldingGroupNameTable, dt, queryInfo.FieldMapNode, holdingGroupNameField.FieldNameUnique, layersConnector, base.indexForIDColumn);

            // One entry is added per row, so the list stays aligned with the table: a row tagged
            // as unprocessed adds an empty string instead of being dropped.
            foreach (DataRow row in dt.Rows)
            {
                //Set it as ProcessedID only it is not set as dataIgnored
                string myValue = (BaseOutputDataFormatter.IsDataRowTagedAsUnprocessed(row)) ? string.Empty : row[indexForIDColumn].ToString();
                processedIdList.Add(myValue);
            }

            // Flushes once all groups are written, so this query's output reaches the file before
            // the next query or Close.
            this.StreamWriter.Flush();

            return processedIdList;
        }

        #endregion "synchronize from here to ... block"


        public override void RegisterXMLElement(XMLElementData elementData, LayersConnector layersConnector)
        {
            //Don't register any XML Element
        }

        /// <summary>
        /// Scans only the direct children of the field map node and returns the first one named
        /// holdingGroupName, or null if there is none.
        /// </summary>
        private XmlNode FindHoldingGroupNameNode(QueryInfo queryInfo)
        {
            foreach (XmlNode node in queryInfo.FieldMapNode.ChildNodes)
            {
                if (node.Name == HOLDINGGROUPNAME)
                    return node;
            }
            return null;
        }

        internal void WriteStartHoldingGroupElement()
        {
            this.StreamWriter.WriteStartElement(this.groupNodeName);
        }

        internal void WriteStartHoldingListElement(string listName)
        {
            this.StreamWriter.WriteStartElement(listName);
        }

        /// <summary>
        /// Closes whatever element is currently open, so callers must balance group and list starts
        /// in reverse order.
        /// </summary>
        internal void WriteEndElement()
        {
            this.StreamWriter.WriteEndElement();
        }
    }
}
