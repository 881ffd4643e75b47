/*
 * A writing rule that outputs, as one list element, every row that shares the current row's
 * distinct-field value. Subclasses supply the list element name and the child template node. It
 * opens the list, writes each matching row using that child node as its template, tags rows that
 * fail the priced-security check as unprocessed, and closes the list. It then returns true so the
 * caller neither walks the children nor calls EndWritingFieldList.
 */
using SOLRETOR.Data.Enums;
using System.Data;
using System.Xml;
using RSTranslator.Output;
using RSTranslator.Output.Concretes;
using SOLRETOR.Business.Query;
using RSTranslator.src.Output.RML4HoldingsOutput;
using RSTranslator.src.Output.LayersConnector;
using System.Collections.Generic;

namespace RSTranslator.src.Output.RML4HoldingsDataWriting.Concretes
{
	public abstract class BaseListOrganizedDataWritingRule : BaseRML4HoldingsDataWritingRule
	{
		public abstract string GetListName();
		public abstract string GetNodeName();

		public BaseListOrganizedDataWritingRule(bool constrainHoldings):base(constrainHoldings)
		{ }

		public override bool WriteFieldList(LayerType layerType, RML4HoldingsDataFormatter formatter, QueryInfo queryInfo, string positionType, XmlNode fieldNode,
			DataRow currentRow, DataTable allData, Dictionary<XmlNode, int> dataIndices, string distinctFieldName, LayersConnector.LayersConnector layersConnector, int indexForIDColumn)
		{
			XmlNode holdingListNode = fieldNode.SelectSingleNode(GetNodeName());
			// Single quotes are doubled so that a value such as O'Neil stays a valid string
			// literal inside the DataTable.Select filter.
			DataRow[] rows = allData.Select(string.Format("{0}='{1}'", allData.Columns[distinctFieldName], currentRow[distinctFieldName].ToString().Replace("'", "''")));

			formatter.WriteStartHoldingListElement(GetListName());
			foreach (DataRow row in rows)
			{
				// When the rule is built with constrainHoldings false this never skips, so every
				// matching row is written.
				if (NeedSkipMissedPricedSecurtyNameRow(formatter, queryInfo, positionType, fieldNode, row, allData, dataIndices, distinctFieldName, layersConnector))
				{
					BaseOutputDataFormatter.TagDataRowAsUnProcessed(row);
					continue;
				}

				formatter.WriteFieldList(layerType, queryInfo, holdingListNode, row, dataIndices, layersConnector);
			}
			formatter.WriteEndElement();

			return true;
		}
	}
}
