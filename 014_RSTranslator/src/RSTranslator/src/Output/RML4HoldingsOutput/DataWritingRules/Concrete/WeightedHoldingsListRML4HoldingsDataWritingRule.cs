/*
 * List rule that only overrides GetListName and GetNodeName, naming the list weightedHoldingList
 * and each item weightedHolding; all writing comes from the base list rule.
 */
using RSTranslator.Output.Concretes;
using SOLRETOR.Data.Enums;
using RSTranslator.src.Output.RML4HoldingsDataWriting.Concretes;
using SOLRETOR.Business.Query;
using RSTranslator.src.Output.LayersConnector;

namespace RSTranslator.src.Output.RML4HoldingsOutput.DataWritingRules.Concrete
{
    public class WeightedHoldingsListRML4HoldingsDataWritingRule : BaseListOrganizedDataWritingRule
    {
        public WeightedHoldingsListRML4HoldingsDataWritingRule(bool constrainHoldings) 
            : base(constrainHoldings)
        {
        }

        public override string GetListName()
        {
            return "weightedHoldingList";
        }

        public override string GetNodeName()
        {
            return "weightedHolding";
        }
    }
}
