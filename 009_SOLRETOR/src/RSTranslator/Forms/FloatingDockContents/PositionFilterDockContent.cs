/*
 * Supplies the filter dock's data hooks for the expressions and criteria of the active mapping
 * rule. Every hook goes to the state layer active at call time. Writes use the same layer methods
 * as the global dock but pass false as the last argument. An expression is ours only if its layer
 * type matches and its working position equals the active one. Adding needs no feature check, and
 * the criteria under an expression are gathered recursively.
 */
using System.Collections.Generic;
using System.Linq;
using SOLRETOR.Business;
using SOLRETOR.Data.Enums;
using SOLRETOR.Presentation.SynoLin.Forms;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>
    /// The Filter Criteria dock: the filter expressions and criteria of the active mapping rule of
    /// the active layer.
    /// </summary>
    class PositionFilterDockContent : FilterDockContent
    {
        public PositionFilterDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager)
            : base(childForm, layerManager)
        {
        }

        protected override List<FilterExpressionsRow> ControlGetFilterExpressions()
        {
            // Only the active rule's expressions come back, so selecting another rule changes what
            // every hook sees.
            return GetActiveStateLayer().GetFilterExpressionsForActivePosition();
        }

        protected override List<FilterExpressionItemsRow> ControlGetFilterExpressionItems()
        {
            return GetActiveStateLayer().GetFilterExpressionItems();
        }

        protected override List<FilterExpressionItemsRow> ControlGetFilterExpressionItemByFilterExpressionID(int filterExpressionID)
        {
            return GetActiveStateLayer().GetFilterExpressionItemByFilterExpressionID(filterExpressionID);
        }

        protected override FilterExpressionsRow ControlGetFilterExpressionFromActiveWorkingPosition(int filterExpressionID)
        {
            return GetActiveStateLayer().GetFilterExpressionFromActiveWorkingPosition(filterExpressionID);
        }

        protected override FilterExpressionItemsRow ControlGetFilterExpressionItem(int selectedFilterExpressionID, int selectedFilterItemID)
        {
            return GetActiveStateLayer().GetFilterExpressionItem(selectedFilterExpressionID, selectedFilterItemID);
        }

        protected override void ControlAddFilterExpression(string ruleName, string ruleType, int? parentItemID, bool needNotify, bool needRememberUndoState)
        {
            // False as the last argument is the one difference from the global dock's call.
            GetActiveStateLayer().AddFilterExpression(ruleName, ruleType, parentItemID, needNotify, needRememberUndoState, false);
        }

        protected override void ControlUpdateFilterExpression(FilterExpressionsRow expression, string ruleName, string ruleType)
        {
            GetActiveStateLayer().UpdateFilterExpression(expression, ruleName, ruleType, false);
        }

        protected override void ControlDeleteFilterExpression(int expressionID)
        {
            GetActiveStateLayer().DeleteFilterExpression(expressionID, false);
        }

        /// <summary>
        /// Ours are the expressions of the active mapping rule in the active layer.
        /// </summary>
        public override bool ControlIsFilterExpressionBelongToUs(FilterExpressionsRow expression)
        {
            // IsWorkingPositionIDNull comes before the comparison because reading a null typed-row
            // column throws. With active position 7, an expression of this layer at 7 is ours and
            // one at 9 is not. One with no position belongs to the global dock.
            return expression != null
                && expression.LayerType == (int)GetActiveStateLayer().LayerType
                && !expression.IsWorkingPositionIDNull()
                && expression.WorkingPositionID == GetActiveStateLayer().GetActivePositionID();
        }

        protected override bool ControlIsAddFilterExceptionAllowed()
        {
            // There is no licence check, unlike the global dock, so an add always proceeds.
            return true;
        }

        public override void ControlAddFilterExpressionItem(int inputDataSetColumnID, PositionDataFilterMappingType filterType,
            string filterOperation, string filterValue, bool needNotify, int filterExpressionID)
        {
            GetActiveStateLayer().AddFilterExpressionItem(inputDataSetColumnID, filterType, filterOperation, filterValue, needNotify, filterExpressionID, false);
        }

        /// <summary>
        /// The criteria of the expression and of all expressions below it.
        /// </summary>
        protected override List<FilterExpressionItemsRow> GetExpressionItemsByRootExpressionID(int id)
        {
            List<FilterExpressionItemsRow> items = ControlGetFilterExpressionItemByFilterExpressionID(id);
            // Children are looked for only among the active rule's expressions, so the walk never
            // leaves that rule. Root 1 with child 2 gives the criteria of 1, then 2.
            foreach (FilterExpressionsRow child in ControlGetFilterExpressions().Where(expression => !expression.IsGroupParentIDNull() && expression.GroupParentID == id))
            {
                items.AddRange(GetExpressionItemsByRootExpressionID(child.ID));
            }

            return items;
        }
    }
}
