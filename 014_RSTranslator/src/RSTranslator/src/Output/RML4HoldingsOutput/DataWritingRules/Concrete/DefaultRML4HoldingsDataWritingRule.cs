/*
 * Fallback rule that writes the current row through the formatter's non-recursive writer and
 * inverts its out flag: false when ignoreSkipRule comes back true, true otherwise.
 */
using RSTranslator.Output.Concretes;
using System.Xml;
using System.Data;
using System.Collections.Generic;
using SOLRETOR.Data.Enums;
using SOLRETOR.Business.Query;
using RSTranslator.src.Output.LayersConnector;

namespace RSTranslator.src.Output.RML4HoldingsOutput.DataWritingRules.Concrete
{
    public class DefaultRML4HoldingsDataWritingRule : BaseRML4HoldingsDataWritingRule
    {
        public DefaultRML4HoldingsDataWritingRule(bool constrainHoldings) : base(constrainHoldings)
        {
        }

        public override bool WriteFieldList(LayerType layerType, RML4HoldingsDataFormatter formatter, QueryInfo queryInfo, string positionType, XmlNode fieldNode, DataRow currentRow, DataTable allData, Dictionary<XmlNode, int> dataIndices, string distinctFieldName, LayersConnector.LayersConnector layersConnector, int indexForIDColumn)
        {
            // The initial true never matters, because an out argument must be assigned by the
            // callee before it returns.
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
    }
}
