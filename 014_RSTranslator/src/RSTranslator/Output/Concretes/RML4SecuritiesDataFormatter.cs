/*
 * Writes one query's rows as RML4 securities output and returns the IDs of the rows it handled. A
 * query with a separated file destination goes only through SeparatedPositionTypeWriter, and that
 * writer's ID list is returned. Otherwise the base formatter's steps run first, and each row of
 * the ID-keyed table becomes one element named after the query.
 */
using SOLRETOR.Business.Query;
using SOLRETOR.Data.Enums;
using RSTranslator.src.Output.LayersConnector;
using System.Collections.Generic;
using System.Data;
using System.Xml;


namespace RSTranslator.Output.Concretes
{
    /// <summary>
    /// Data formatter for RML4 Securities Output format
    /// </summary>
    public class RML4SecuritiesDataFormatter : RML4BaseDataFormatter
    {
        public RML4SecuritiesDataFormatter(string filename, string exePath)
            : base(filename, exePath)
        {
        }

        #region "synchronize from here to ... block"
        public override List<string> WriteQueryResult(LayerType layerType, QueryInfo queryInfo, IDataReader dataReader, string idColumnName, LayersConnector layersConnector)
        {
            List<string> processedIdList = SeparatedPositionTypeWriter.Process(queryInfo, dataReader, idColumnName);
            // With a separated destination the method returns after the flush, so none of the
            // per-row elements below are written.
            if (!string.IsNullOrEmpty(queryInfo.SeparatedFileDestination))
            {
                this.StreamWriter.Flush();
                return processedIdList;
            }

            base.WriteQueryResult(layerType, queryInfo, dataReader, idColumnName, layersConnector);
            Dictionary<XmlNode, int> dataIndices = base.PrepareDataIndices(queryInfo, dataReader);

            processedIdList = new List<string>();

            DataTable dt = new DataTable();
            dt.Load(dataReader);
            // DataTable.Load can mark columns read-only from the reader's schema, so every column
            // is made writable before the look-up preprocessing.
            foreach (DataColumn item in dt.Columns)
                item.ReadOnly = false;
            DataColumn tempCol = dt.Columns[idColumnName];
            // Setting the key fails if the ID column holds duplicate or null values.
            dt.PrimaryKey = new DataColumn[] { tempCol };
            this.PreprocessTableForLookUp(dt, queryInfo);

            // One element per row, named after the query; the field list under it registers its
            // elements with the layers connector, so holdings can be constrained to them.
            foreach (DataRow row in dt.Rows)
            {
                this.StreamWriter.WriteStartElement(queryInfo.Name);
                foreach (XmlNode fieldNode in queryInfo.FieldMapNode.ChildNodes)
                {
                    // Only element children become fields; text, comment and other nodes of the
                    // field map are skipped.
                    if (fieldNode is XmlElement)
                        this.WriteFieldList(layerType, queryInfo, fieldNode, row, dataIndices, layersConnector);
                }
                this.StreamWriter.WriteEndElement();

                processedIdList.Add(row[indexForIDColumn].ToString());
            }

            this.StreamWriter.Flush();

            return processedIdList;
        }

        #endregion "synchronize from here to ... block"
    }
}
