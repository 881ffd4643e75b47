/*
 * Base class for rules that decide how one template node of holdings output is written. The writer
 * first calls StartWritingFieldList and then WriteFieldList. If that returns false, the writer
 * handles the element children itself and then calls EndWritingFieldList, which by default closes
 * one formatter element. The priced-security helpers find the template node named
 * pricedSecurityName among the dataIndices keys and read the row cell at that node's column index.
 */
using SOLRETOR.Business.Query;
using SOLRETOR.Data.Enums;
using RSTranslator.Output;
using RSTranslator.Output.Concretes;
using RSTranslator.src.Output.LayersConnector;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

namespace RSTranslator.src.Output.RML4HoldingsOutput
{
	public abstract class BaseRML4HoldingsDataWritingRule
	{
		/// <summary>
		/// When false, NeedSkipMissedPricedSecurtyNameRow returns false at once, so no row is
		/// skipped on priced-security grounds.
		/// </summary>
		protected bool constrainHoldings;

		//Method implements writing custom data 
		//Returns true if list writing hadled inside the method
		public abstract bool WriteFieldList(LayerType layerType, RML4HoldingsDataFormatter formatter, QueryInfo queryInfo, string positionType, XmlNode fieldNode, DataRow currentRow, DataTable allData, Dictionary<XmlNode, int> dataIndices, string distinctFieldName,
			LayersConnector.LayersConnector layersConnector, int indexForIDColumn);

		public BaseRML4HoldingsDataWritingRule(bool constrainHoldings)
		{
			this.constrainHoldings = constrainHoldings;
		}

		/// <summary>
		/// The default lets every row through; the writer uses this check to choose the first row
		/// of a group that will be written.
		/// </summary>
		public virtual bool NeedSkipDataRow(RML4HoldingsDataFormatter formatter, QueryInfo queryInfo, string positionType, XmlNode fieldNode, DataRow currentRow, DataTable allData, Dictionary<XmlNode, int> dataIndices, string distinctFieldName, LayersConnector.LayersConnector layersConnector, int indexForIDColumn)
		{
			return false;
		}

		public virtual void StartWritingFieldList(RML4HoldingsDataFormatter formatter)
		{
		}

		/// <summary>
		/// This is reached only when WriteFieldList returned false, after the node's children have
		/// been written.
		/// </summary>
		public virtual void EndWritingFieldList(RML4HoldingsDataFormatter formatter)
		{
			formatter.WriteEndElement();
		}

        private static string pricedSecurityName = "pricedSecurityName";

        /// <summary>
        /// With the constraint on, a row is skipped when no template node is named
        /// pricedSecurityName, or when its value, such as "ABC Corp", is not registered with
        /// layersConnector under that element name.
        /// </summary>
        public bool NeedSkipMissedPricedSecurtyNameRow(RML4HoldingsDataFormatter formatter, QueryInfo queryInfo, string positionType, XmlNode fieldNode, DataRow currentRow, DataTable allData, Dictionary<XmlNode, int> dataIndices, string distinctFieldName, LayersConnector.LayersConnector layersConnector)
        {
            if (!constrainHoldings) return false;

            // FirstOrDefault on a dictionary returns a default pair with a null Key when nothing
            // matches, which is what the null checks below test.
            var pricedSecurityNameEntry = dataIndices.Where(element => element.Key.Name == pricedSecurityName).FirstOrDefault();
            if (pricedSecurityNameEntry.Key == null) return true;
            string key = GetPricedSecurityNameValueInner(currentRow, dataIndices, pricedSecurityNameEntry);
            if (!layersConnector.IsXMLElementRegistered(pricedSecurityNameEntry.Key.Name, key)) return true;
            return false;
        }

        public string GetPricedSecurityNameValue(DataRow currentRow, Dictionary<XmlNode, int> dataIndices)
        {
            var pricedSecurityNameEntry = dataIndices.Where(element => element.Key.Name == pricedSecurityName).FirstOrDefault();
            if (pricedSecurityNameEntry.Key == null) return string.Empty;
            return GetPricedSecurityNameValueInner(currentRow, dataIndices, pricedSecurityNameEntry);
        }

        protected string GetPricedSecurityNameValueInner(DataRow currentRow, Dictionary<XmlNode, int> dataIndices, KeyValuePair<XmlNode, int> pricedSecurityNameEntry)
        {
            int indexInDatarow = pricedSecurityNameEntry.Value;
            // DBNull.ToString gives an empty string, so a null cell is looked up or returned as
            // "".
            return currentRow[indexInDatarow].ToString();
        }
	}
}
