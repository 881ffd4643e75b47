/*
 * Writes holdings output grouped by a distinct field. For each distinct value it gathers the
 * matching allData rows and lets the root node's rule pick the first row that is not skipped. It
 * then writes one holding group from that row by walking the template tree, where each node's rule
 * may handle its whole subtree. Rules are looked up by a node's XSLT path and fall back to the
 * default rule. AddOutputDataRule must be called before Process, and a second call with the same
 * path replaces the earlier rule.
 */
using SOLRETOR.Business.Query;
using SOLRETOR.Data.Enums;
using RSTranslator.Output;
using RSTranslator.Output.Concretes;
using RSTranslator.src.Output.LayersConnector;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace RSTranslator.src.Output.RML4HoldingsOutput
{
	class RML4HoldingsDataWriter
	{
		QueryInfo queryInfo;
		RML4HoldingsDataFormatter formatter;
		Dictionary<XmlNode, int> dataIndices;
		Dictionary<string, BaseRML4HoldingsDataWritingRule> writingRules;
		BaseRML4HoldingsDataWritingRule defaultRule;

		public RML4HoldingsDataWriter(RML4HoldingsDataFormatter formatter, QueryInfo queryInfo, Dictionary<XmlNode, int> dataIndices, BaseRML4HoldingsDataWritingRule defaultRule)
		{
			this.formatter = formatter;
			this.queryInfo = queryInfo;
			this.dataIndices = dataIndices;
			this.defaultRule = defaultRule;
			this.writingRules = new Dictionary<string, BaseRML4HoldingsDataWritingRule>();
		}

		public void AddOutputDataRule(string rulePath, BaseRML4HoldingsDataWritingRule outputDataRule)
		{
			writingRules[rulePath] = outputDataRule;
		}

		public void Process(LayerType layerType, DataTable distinctData, DataTable allData, XmlNode rootNode, string distinctFieldName,
			LayersConnector.LayersConnector layersConnector, int indexForIDColumn)
		{
			// The distinct value of each group is read from column 0 of distinctData.
			foreach (DataRow distinctRow in distinctData.Rows)
			{
				// A concurrent bag because rows are added from parallel threads. Its order is not
				// stable, so the rows are put back in their allData order below.
				ConcurrentBag<DataRow> holdingsRows = new ConcurrentBag<DataRow>();
				bool isDistinctRowNull = distinctRow[0] is DBNull;
				// Rows are tested in parallel; holdingsRows is a ConcurrentBag because it is
				// filled from several threads at once.
				Parallel.ForEach(allData.AsEnumerable(), (sampleRow) =>
				{
					object sampleField = sampleRow[distinctFieldName];
					if (isDistinctRowNull && sampleField == null)
					{
						holdingsRows.Add(sampleRow);
						return;
					}
					// Values are compared as strings, so the number 5 and the text "5" match.
					if (sampleField != null && sampleField.ToString() == distinctRow[0].ToString())
						holdingsRows.Add(sampleRow);
				});

				// A distinct value with no matching rows writes nothing.
				if (holdingsRows.Count() == 0)
					continue;

				// The bag's order is not stable, so rows are put back in their allData order;
				// IndexOf is a linear scan, so the cost grows with table size times group size.
				var orderedRows = holdingsRows.OrderBy(r => allData.Rows.IndexOf(r)).ToList();
				var currentRow = orderedRows.First();

				// This starts as true so that an empty loop or a fully skipped group takes the
				// unprocessed path.
				bool needSkipRow = true;
				var outputRule = GetOutputRule(rootNode);
				foreach (DataRow sampleRow in orderedRows)
				{
					needSkipRow = outputRule.NeedSkipDataRow(formatter, queryInfo, queryInfo.Name, rootNode, sampleRow, allData, dataIndices, distinctFieldName, layersConnector, indexForIDColumn);
					if (!needSkipRow)
					{
						currentRow = sampleRow;
						break;
					}
				}
				if (needSkipRow)
				{
					// If every row of the group is skipped, all its rows are tagged unprocessed
					// and no group element is written; order does not matter for tagging, so the
					// unordered bag is used.
					foreach (DataRow sampleRow in holdingsRows)
						BaseOutputDataFormatter.TagDataRowAsUnProcessed(sampleRow);

					continue;
				}

				formatter.WriteStartHoldingGroupElement();
				ProcessRecursive(layerType, currentRow, allData, rootNode, distinctFieldName, layersConnector, indexForIDColumn);
				formatter.WriteEndElement();
			}
		}

		protected BaseRML4HoldingsDataWritingRule GetOutputRule(XmlNode node)
		{
			string nodePath = BaseOutputDataFormatter.GetXSLTNodePath(node);
			if (writingRules.ContainsKey(nodePath))
				return writingRules[nodePath];
			return defaultRule;
		}

		/// <summary>
		/// Each node's rule gets the first chance. When WriteFieldList returns true, the rule has
		/// handled the node and its subtree, so neither the children nor EndWritingFieldList run.
		/// Otherwise every element child is processed with the same row, skipping text and comment
		/// nodes, and then the rule closes.
		/// </summary>
		protected void ProcessRecursive(LayerType layerType, DataRow currentRow, DataTable allData, XmlNode parentNode, string distinctFieldName, LayersConnector.LayersConnector layersConnector, int indexForIDColumn)
		{
			var rule = GetOutputRule(parentNode);

			rule.StartWritingFieldList(formatter);
			if (rule.WriteFieldList(layerType, formatter, queryInfo, queryInfo.Name, parentNode, currentRow, allData, dataIndices, distinctFieldName, layersConnector, indexForIDColumn))
				return;

			XmlNodeList subfieldNodes = parentNode.ChildNodes;
			foreach (XmlNode fieldNode in subfieldNodes)
			{
				if (fieldNode is XmlElement)
				{
					ProcessRecursive(layerType, currentRow, allData, fieldNode, distinctFieldName, layersConnector, indexForIDColumn);
				}
			}

			rule.EndWritingFieldList(formatter);
		}
	}
}
