using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Xml;
using SOLRETOR.Business.Query;
using SOLRETOR.Data.Enums;
using RSTranslator.Utils;
using RSTranslator.src.Output.LayersConnector;

namespace RSTranslator.Output
{
    /// <summary>
    /// Base for the XML output formatters. It holds the ID column index, the columns to skip and
    /// the static row-tagging helpers.
    /// </summary>
    public abstract class BaseOutputDataFormatter
    {
        /// <summary>
        /// The same text is written and compared by the tag helpers below, so both rely on this
        /// single value.
        /// </summary>
        private static string UNPROCESSED_TAG = "unprocessed";
        protected int indexForIDColumn;

        /// <summary>
        /// Closes the output.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// The unique position_id
        /// </summary>
        public int IndexForIDColumn
        {
            get
            {
                return this.indexForIDColumn;
            }
        }

        /// <summary>
        /// list of columns to skip
        /// </summary>
        public List<string> ColumnsToSkip
        {
            get;
            set;
        }

        /// <summary>
        /// should constrained holdings be shown.
        /// </summary>
        public bool UseConstrainedHoldings
        {
            get;
            set;
        }

        /// <summary>
        /// Denotes the type of layer being exported
        /// </summary>
        public LayerType LayerType
        {
            get;
            protected set;
        }

        /// <summary>
        /// Opens the output file for writing. This method must be called before others.
        /// </summary>
        public virtual void Open(LayerType layerType)
        {
            LayerType = layerType;
        }        

        #region Virtual members

        /// <summary>
        /// Generates the header for output file. This method must be called before others.
        /// </summary>
        public virtual void GenerateHeader()
        {
        }  

        protected virtual string GetQueryInfoOpenTag(QueryInfo queryInfo)
        {
            return queryInfo.Name;
        }

        /// <summary>
        /// Records the position of the ID column. If no column matches, the previous index is kept.
        /// The base implementation returns an empty list.
        /// </summary>
        public virtual List<string> WriteQueryResult(LayerType layerType, QueryInfo queryInfo, IDataReader dataReader, string idColumnName, RSTranslator.src.Output.LayersConnector.LayersConnector layersConnector)
        {
            #region get indexForIDColumn
            for (int i = 0; i < dataReader.FieldCount; i++)
            {
                if (dataReader.GetName(i) == idColumnName)
                {
                    indexForIDColumn = i;
                    break;
                }
            }
            #endregion
            return new List<string> { };
        }
        #endregion

        #region static members

        /// <summary>
        /// returns some kind of XSLT node Path
        /// </summary>
        /// <param name="node">any node</param>
        /// <returns>kind of Xslt node path</returns>
        public static string GetXSLTNodePath(XmlNode node)
        {
            // Builds a path from the root element down to this node, for example
            // positionInformation/holding/name. The document node itself is excluded.
            string path = node.Name;

            while (node.ParentNode != null && !(node.ParentNode is XmlDocument))
            {
                path = string.Format("{0}/{1}", node.ParentNode.Name, path);
                node = node.ParentNode;
            }

            return path;
        }

        /// <summary>
        /// Tags the data row as unprocessed
        /// </summary>
        /// <param name="row">data row</param>
        public static void TagDataRowAsUnProcessed(DataRow row)
        {
            // Overwrites any existing RowError text on the row.
            row.RowError = UNPROCESSED_TAG;
        }

        /// <summary>
        /// returns true if data row is tagged as unprocessed
        /// </summary>
        /// <param name="row">data row</param>
        /// <returns>true if data row is tagged as unprocessed</returns>
        public static bool IsDataRowTagedAsUnprocessed(DataRow row)
        {
            return row.RowError == UNPROCESSED_TAG;
        }
        #endregion

        #region protected members
        /// <summary>
        /// Prepares the indices.
        /// </summary>
        protected Dictionary<XmlNode, int> PrepareDataIndices(QueryInfo queryInfo, IDataReader dataReader)
        {
            //create list for data indices
            var dataIndices = new Dictionary<XmlNode, int>();

            //fill the dictionare with all fields from query
            for (int fieldsIndex = 0; fieldsIndex < dataReader.FieldCount; fieldsIndex++)
            {
                string fieldName = dataReader.GetName(fieldsIndex);
                // ColumnsToSkip must be set before this call, otherwise it throws.
                if (ColumnsToSkip.Exists(n => n == fieldName))
                    continue;
                // The name match ignores case. If no field clause matches, First throws. When
                // several clauses share a format node, the later column index overwrites the
                // earlier one.
                var queryFieldClause = queryInfo.FieldList.
                                       AsEnumerable().
                                       Where(s => s.FieldNameUnique.ToLower() == fieldName.ToLower()).
                                       OrderBy(s => s).
                                       First();
                dataIndices[queryFieldClause.FieldFormatNode] = fieldsIndex;
            }

            return dataIndices;
        }

        protected XmlWriter CreateWriterForStream(Stream stm)
        {
            //create xmlwriter with settings
            var setttings = new XmlWriterSettings();
            // Tab indentation with no XML declaration lets these fragments be inserted line by
            // line into the merged document.
            setttings.Indent = true;
            setttings.IndentChars = "\t";
            setttings.OmitXmlDeclaration = true;
            return XmlWriter.Create(stm, setttings);
        }

        /// <summary>
        /// Gets all children for node recursively
        /// </summary>
        /// <param name="node">xml node</param>
        /// <param name="nodeToStopXSLTPathBuilding">root node</param>
        protected List<KeyValuePair<String,XmlNode>> GetChildrenWithPath(XmlNode node, string nodeToStopXSLTPathBuilding)
        {
            List<KeyValuePair<String, XmlNode>> children = new List<KeyValuePair<String, XmlNode>>();

            // Depth-first and pre-order. Only element nodes are collected, so text and comment
            // nodes are left out.
            foreach (XmlNode currentNode in node.ChildNodes)
            {
                if(currentNode.NodeType == XmlNodeType.Element)
                {
                  children.Add(new KeyValuePair<string,XmlNode>(PathHelper.BuildXSLTPathForNode(currentNode, nodeToStopXSLTPathBuilding), currentNode));
                  children.AddRange(GetChildrenWithPath(currentNode, nodeToStopXSLTPathBuilding));
                }
            }
            return children;
        }
        #endregion
    }
}
