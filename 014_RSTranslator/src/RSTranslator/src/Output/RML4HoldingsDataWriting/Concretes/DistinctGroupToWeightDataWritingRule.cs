/*
 * Writing rule that, given a row's holdingGroupName value, writes one field list per distinct
 * groupName among all rows whose distinct column holds that value. When either mapped node is
 * missing, or the value is empty, it falls back to the formatter's non-recursive write. It returns
 * true when it did the writing itself; on fallback it returns the inverse of the out flag from
 * that write.
 */
using SOLRETOR.Data.Enums;
using RSTranslator.Output.Concretes;
using RSTranslator.src.Output.LayersConnector;
using RSTranslator.src.Output.RML4HoldingsOutput;
using RSTranslator.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Data;
using SOLRETOR.Business.Query;

namespace RSTranslator.src.Output.RML4HoldingsDataWriting.Concretes
{
    class DistinctGroupToWeightDataWritingRule : BaseRML4HoldingsDataWritingRule
    {
        private const string GROUP_NAME_FIELD = "groupName";
        private const string HOLDING_GROUP_NAME = "holdingGroupName";

        public DistinctGroupToWeightDataWritingRule(bool constrainHoldings)
            : base(constrainHoldings)
        {
        }

        public override bool WriteFieldList(LayerType layerType, RML4HoldingsDataFormatter formatter, QueryInfo queryInfo, string positionType, XmlNode fieldNode, DataRow currentRow, DataTable allData, Dictionary<XmlNode, int> dataIndices, string distinctFieldName, LayersConnector.LayersConnector layersConnector, int indexForIDColumn)
        {
            // Both nodes are looked up by element name among the mapped field nodes; a missing one
            // is logged and comes back null.
            XmlNode fgrNode = GetNodeFromDataIndecesByName(dataIndices, HOLDING_GROUP_NAME);
            XmlNode groupNameNode = GetNodeFromDataIndecesByName(dataIndices, GROUP_NAME_FIELD);

            if (groupNameNode == null || fgrNode == null)
            {
                bool ignoreSkipRule = true;
                // Fallback: the result is false when WriteFieldListNonRecursive sets
                // ignoreSkipRule to true and true otherwise.
                formatter.WriteFieldListNonRecursive(layerType, queryInfo, fieldNode, currentRow, dataIndices, layersConnector, out ignoreSkipRule);
                if (ignoreSkipRule)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            // The value read comes from the column mapped to holdingGroupName, while groupNameNode
            // is used later for grouping.
            int groupNameIndex = dataIndices[fgrNode];
            string groupName = currentRow[groupNameIndex].ToString();

            // An empty or DBNull value, since DBNull converts to an empty string, is logged and
            // written as-is through the same fallback.
            if (string.IsNullOrEmpty(groupName))
            {
                ConsoleLogBuilder consoleLogBuilder = new ConsoleLogBuilder();
                consoleLogBuilder.WriteLine(SOLRETOR.Business.LogCategory.Output, string.Format("{0} item mapping isn't found, processing as-is.", GROUP_NAME_FIELD));

                bool ignoreSkipRule = true;
                formatter.WriteFieldListNonRecursive(layerType, queryInfo, fieldNode, currentRow, dataIndices, layersConnector, out ignoreSkipRule);
                if (ignoreSkipRule)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            // Doubling single quotes keeps the value inside the quoted DataTable.Select literal,
            // e.g. A'B becomes 'A''B'; distinctFieldName is placed unquoted as the column name.
            DataRow[] someRows = allData.Select(string.Format("{0} = '{1}'", distinctFieldName, groupName.Replace("'", "''")));

            int groupNameIndex1 = dataIndices[groupNameNode];

            // Grouping by the groupName column and keeping each group's first row writes one list
            // per distinct groupName in first-seen order: names X, Y, X give writes for X then Y.
            foreach (DataRow item in someRows.GroupBy((t) => t[groupNameIndex1]).Select((grp) => grp.First()))
            {
                formatter.WriteFieldList(layerType,queryInfo, fieldNode, item, dataIndices, layersConnector);
            }

            // True is returned even when the select matched no rows and nothing was written.
            return true;
        }

        private XmlNode GetNodeFromDataIndecesByName(Dictionary<XmlNode, int> dataIndices, string name)
        {
            // Returns the first key whose element name matches, in the dictionary's enumeration
            // order.
            XmlNode result = dataIndices.Keys.Where(x => x.Name == name).FirstOrDefault();

            if (result == null)
            {
                ConsoleLogBuilder consoleLogBuilder = new ConsoleLogBuilder();
                consoleLogBuilder.WriteLine(SOLRETOR.Business.LogCategory.Output, string.Format("{0} item mapping isn't found, processing as-is.", name));
            }

            return result;
        }
    }
}
