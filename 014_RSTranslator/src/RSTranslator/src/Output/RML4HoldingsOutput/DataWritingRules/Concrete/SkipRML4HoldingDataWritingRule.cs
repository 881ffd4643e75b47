/*
 * Rule that writes nothing: WriteFieldList always returns false, EndWritingFieldList does nothing,
 * and NeedSkipDataRow takes its answer from the base check for a missing priced security name.
 */
using RSTranslator.Output.Concretes;
using System.Data;
using System.Xml;
using SOLRETOR.Data.Enums;
using SOLRETOR.Business.Query;
using RSTranslator.src.Output.LayersConnector;

namespace RSTranslator.src.Output.RML4HoldingsOutput.DataWritingRules.Concrete
{
    class SkipRML4HoldingDataWritingRule : BaseRML4HoldingsDataWritingRule
    {
        public SkipRML4HoldingDataWritingRule(bool constrainHoldings) : base(constrainHoldings)
        {
        }

        public override bool NeedSkipDataRow(RML4HoldingsDataFormatter formatter, QueryInfo queryInfo, string positionType, XmlNode fieldNode, DataRow currentRow, DataTable allData, System.Collections.Generic.Dictionary<XmlNode, int> dataIndices, string distinctFieldName, LayersConnector.LayersConnector layersConnector, int indexForIDColumn)
        {
            // The skip decision comes entirely from the base helper; indexForIDColumn and
            // layerType play no part.
            return NeedSkipMissedPricedSecurtyNameRow(formatter, queryInfo, positionType, fieldNode, currentRow, allData, dataIndices, distinctFieldName, layersConnector);
        }

        public override bool WriteFieldList(LayerType layerType, RML4HoldingsDataFormatter formatter, QueryInfo queryInfo, string positionType, XmlNode fieldNode, DataRow currentRow, DataTable allData, System.Collections.Generic.Dictionary<XmlNode, int> dataIndices, string distinctFieldName, LayersConnector.LayersConnector layersConnector, int indexForIDColumn)
        {
            return false;
        }

        /// <summary>
        /// Overridden with an empty body so this rule produces no end-of-list output.
        /// </summary>
        public override void EndWritingFieldList(RML4HoldingsDataFormatter formatter)
        {
            //do nothing;
        }
    }
}
