using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace MidaDor
{
    public partial class Rml4Helper
    {
        private const string HOLDINGS_CSV_GROUP_COLUMN = "holdingGroupName";
        private const string HOLDINGS_CSV_TYPE_COLUMN = "holdingType";
        private const string HOLDINGS_CSV_CUSTOM_BUCKET_PREFIX = "CB_";

        /// <summary>
        /// Writes the holdings of an RML4 position file as CSV, one record per holding of
        /// positionInformation/holdingGroupList/holdingGroup/holdingList: holdingGroupName, the
        /// holding's element name as holdingType, then a column per simple child element (by its
        /// name) and per custom bucket (CB_ and its dimension name), in the order first met.
        /// </summary>
        public void RML4toCSVHoldings(string rmlSource, string csvDestination)
        {
            XDocument xDoc = XDocument.Load(rmlSource);
            DataTable holdings = new DataTable();
            holdings.Columns.Add(HOLDINGS_CSV_GROUP_COLUMN);
            holdings.Columns.Add(HOLDINGS_CSV_TYPE_COLUMN);

            foreach (XElement hg in xDoc.Elements("positionInformation").Elements("holdingGroupList").Elements(HOLDING_GROUP_ELEM_NAME))
            {
                foreach (XElement holding in hg.Elements("holdingList").Elements())
                {
                    DataRow row = holdings.NewRow();
                    row[HOLDINGS_CSV_GROUP_COLUMN] = (string)hg.Element("holdingGroupName");
                    row[HOLDINGS_CSV_TYPE_COLUMN] = holding.Name.LocalName;
                    foreach (XElement field in holding.Elements())
                    {
                        if (field.Name.LocalName == CUSTOM_BUCKET_LIST_ELEM_NAME)
                        {
                            foreach (XElement cb in field.Elements(CUSTOM_BUCKET_ELEM_NAME))
                                SetHoldingValue(row, HOLDINGS_CSV_CUSTOM_BUCKET_PREFIX + (string)cb.Element("customDimensionName"), (string)cb.Element("customBucketValue"));
                        }
                        else if (!field.HasElements)
                        {
                            SetHoldingValue(row, field.Name.LocalName, field.Value);
                        }
                    }
                    holdings.Rows.Add(row);
                }
            }

            RSCSVHelper.DataTableToCSV(holdings, csvDestination);
        }

        private static void SetHoldingValue(DataRow row, string column, string value)
        {
            if (!row.Table.Columns.Contains(column))
                row.Table.Columns.Add(column);
            row[column] = value;
        }

        /// <summary>
        /// Builds an RML4 position file from a holdings CSV laid out as RML4toCSVHoldings writes
        /// it: records are grouped into holding groups by holdingGroupName, each becomes an
        /// element named by holdingType ("holding" when empty) with a child element per other
        /// non-empty column, and the CB_ columns become its custom buckets. The security list
        /// is left empty.
        /// </summary>
        public void CSVtoRML4(string csvSource, string rmlDestination)
        {
            DataTable holdings = new RSCSVHelper(CSVProcessingType.ExternalLibraryProcessing).CSVtoDataTable(csvSource);
            XElement hgl = new XElement("holdingGroupList");
            Dictionary<string, XElement> holdingLists = new Dictionary<string, XElement>();

            foreach (DataRow row in holdings.Rows)
            {
                string groupName = row[HOLDINGS_CSV_GROUP_COLUMN].ToString();
                XElement holdingList;
                if (!holdingLists.TryGetValue(groupName, out holdingList))
                {
                    holdingList = new XElement("holdingList");
                    hgl.Add(new XElement(HOLDING_GROUP_ELEM_NAME, new XElement("holdingGroupName", groupName), holdingList));
                    holdingLists.Add(groupName, holdingList);
                }

                string holdingType = holdings.Columns.Contains(HOLDINGS_CSV_TYPE_COLUMN) ? row[HOLDINGS_CSV_TYPE_COLUMN].ToString() : string.Empty;
                XElement holding = new XElement(holdingType.Length > 0 ? holdingType : "holding");
                XElement customBuckets = new XElement(CUSTOM_BUCKET_LIST_ELEM_NAME);
                foreach (DataColumn column in holdings.Columns.Cast<DataColumn>().Where(c => c.ColumnName != HOLDINGS_CSV_GROUP_COLUMN && c.ColumnName != HOLDINGS_CSV_TYPE_COLUMN))
                {
                    string value = row[column].ToString();
                    if (value.Length == 0)
                        continue;
                    if (column.ColumnName.StartsWith(HOLDINGS_CSV_CUSTOM_BUCKET_PREFIX))
                        customBuckets.Add(new XElement(CUSTOM_BUCKET_ELEM_NAME,
                                              new XElement("customDimensionName", column.ColumnName.Substring(HOLDINGS_CSV_CUSTOM_BUCKET_PREFIX.Length)),
                                              new XElement("customBucketValue", value)));
                    else
                        holding.Add(new XElement(column.ColumnName, value));
                }
                if (customBuckets.HasElements)
                    holding.Add(customBuckets);
                holdingList.Add(holding);
            }

            new XDocument(new XElement("positionInformation", new XElement("securityList"), hgl)).Save(rmlDestination);
        }
    }
}
