/*
 * Supplies the filter dock's data hooks for filters that cover the whole active layer rather than
 * one mapping rule. Reads go to the layer's global getters. Add, update and delete go to the same
 * layer methods the position dock uses, with true as the last argument where that dock passes
 * false. Adding an expression first asks the layer's feature validator, and the criteria under an
 * expression are gathered by walking its child expressions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;
using SOLRETOR.Presentation.SynoLin.Forms;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>
    /// The Global Filter dock: the filter expressions and criteria of the active layer that apply
    /// to every mapping rule (expressions with no mapping rule).
    /// </summary>
    class GlobalFilterDockContent : FilterDockContent
    {
        public GlobalFilterDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager)
            : base(childForm, layerManager)
        {
            // The tab title is set here; the position dock's constructor sets none.
            this.Text = "Global Filter";
        }

        protected override List<FilterExpressionsRow> ControlGetFilterExpressions()
        {
            // Each hook asks for the layer that is active at call time, so after a layer switch
            // the same dock reads and writes the new layer.
            return GetActiveStateLayer().GetGlobalFilterExpressions();
        }

        protected override List<FilterExpressionItemsRow> ControlGetFilterExpressionItems()
        {
            return GetActiveStateLayer().GetGlobalFilterExpressionItems();
        }

        protected override List<FilterExpressionItemsRow> ControlGetFilterExpressionItemByFilterExpressionID(int filterExpressionID)
        {
            return GetActiveStateLayer().GetGlobalFilterExpressionItemByFilterExpressionID(filterExpressionID);
        }

        protected override FilterExpressionsRow ControlGetFilterExpressionFromActiveWorkingPosition(int filterExpressionID)
        {
            return GetActiveStateLayer().GetGlobalFilterExpressionFromActiveWorkingPosition(filterExpressionID);
        }

        protected override FilterExpressionItemsRow ControlGetFilterExpressionItem(int selectedFilterExpressionID, int selectedFilterItemID)
        {
            return GetActiveStateLayer().GetGlobalFilterExpressionItem(selectedFilterExpressionID, selectedFilterItemID);
        }

        protected override void ControlAddFilterExpression(string ruleName, string ruleType, int? parentItemID, bool needNotify, bool needRememberUndoState)
        {
            // The trailing true is the one difference from the position dock's call, which passes
            // false.
            GetActiveStateLayer().AddFilterExpression(ruleName, ruleType, parentItemID, needNotify, needRememberUndoState, true);
        }

        protected override void ControlUpdateFilterExpression(FilterExpressionsRow expression, string ruleName, string ruleType)
        {
            GetActiveStateLayer().UpdateFilterExpression(expression, ruleName, ruleType, true);
        }

        protected override void ControlDeleteFilterExpression(int expressionID)
        {
            GetActiveStateLayer().DeleteFilterExpression(expressionID, true);
        }

        /// <summary>
        /// Ours are the expressions of the active layer that belong to no mapping rule.
        /// </summary>
        public override bool ControlIsFilterExpressionBelongToUs(FilterExpressionsRow expression)
        {
            // A null row is never ours. The layer-type test keeps out expressions of other layers,
            // and a null WorkingPositionID is what separates these expressions from per-rule ones.
            return expression != null
                && expression.LayerType == (int)GetActiveStateLayer().LayerType
                && expression.IsWorkingPositionIDNull();
        }

        /// <summary>
        /// The licence tier decides; a refusal is shown with the tier's message.
        /// </summary>
        protected override bool ControlIsAddFilterExceptionAllowed()
        {
            // Availability is checked every time an add is tried, against the active layer's
            // validator.
            Response response = GetActiveStateLayer().FeatureValidator.IsFeatureAvailable(FeatureType.GlobalFilter);
            if (!response.IsAllowed)
            {
                MessageBox.Show(response.Message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // False is returned only after the warning is dismissed, and nothing is added.
                return false;
            }

            return true;
        }

        public override void ControlAddFilterExpressionItem(int inputDataSetColumnID, PositionDataFilterMappingType filterType,
            string filterOperation, string filterValue, bool needNotify, int filterExpressionID)
        {
            GetActiveStateLayer().AddFilterExpressionItem(inputDataSetColumnID, filterType, filterOperation, filterValue, needNotify, filterExpressionID, true);
        }

        /// <summary>
        /// The criteria of the expression and of all expressions below it.
        /// </summary>
        protected override List<FilterExpressionItemsRow> GetExpressionItemsByRootExpressionID(int id)
        {
            // The walk is depth-first. Take root 1 with children 2 and 3, and 4 under 3: the list
            // holds the criteria of 1, then 2, then 3, then 4, with children taken in the order
            // the layer lists them.
            List<FilterExpressionItemsRow> items = ControlGetFilterExpressionItemByFilterExpressionID(id);
            // GroupParentID is tested for null first because reading a null typed-row column
            // throws. Top-level expressions are never picked as children.
            foreach (FilterExpressionsRow child in ControlGetFilterExpressions().Where(expression => !expression.IsGroupParentIDNull() && expression.GroupParentID == id))
            {
                items.AddRange(GetExpressionItemsByRootExpressionID(child.ID));
            }

            return items;
        }
    }
}
