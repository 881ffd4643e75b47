/*
 * Builds a trimmed copy of a controller state data set that holds a single working position and
 * its filter expressions. CreateMappingRuleCopy copies the whole state and checks that the rule
 * exists among the layer's positions. It then clears global custom buckets and configuration and
 * removes every other working position. CleanExtraWorkingPositionsRelations then drops filter
 * expressions not tied to the remaining position. AcceptChanges runs last so the copy carries no
 * pending row changes.
 */
using System.Data;
using System.Linq;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Presentation.SynoLin.Helpers.CopyPasteHelpers
{
    public class CommonCopyPasteHelper
    {
        public static RSTranslatorControllerStateDO CreateMappingRuleCopy(StateLayer stateLayer, int ruleID)
        {
            // The full copy is taken before the existence check and is simply discarded when the
            // rule is not found.
            var result = (RSTranslatorControllerStateDO)stateLayer.ControllerState.StateDO.Copy();

            //check if position ID do not exists
            var workingPosition = stateLayer.GetPositions().Where(workingPositionRow => workingPositionRow.RowState != DataRowState.Deleted && workingPositionRow.ID == ruleID);
            // Where never yields null, so the Count() test does the real work: a missing or
            // deleted rule ID gives a null result.
            if (workingPosition == null || workingPosition.Count() == 0)
            {
                return null;
            }

            result.GlobalCustomBuckets.Clear();
            result.Configuration.Clear();

            // Rows are collected first and removed afterwards, because removing rows while
            // enumerating the table would change the collection during enumeration.
            var workingPositionsToRemove = new System.Collections.Generic.List<WorkingPositionsRow>();
            //foreach working position
            foreach (var workingPositionRow in result.WorkingPositions)
            {
                if (workingPositionRow.RowState != DataRowState.Deleted)
                {
                    // A position is kept only when both its ID and its LayerType match, so a
                    // position with the same ID on another layer is removed too.
                    if(workingPositionRow.ID != ruleID || workingPositionRow.LayerType != (int)stateLayer.LayerType)
                    {
                        //removing working position and all filter expression
                        workingPositionsToRemove.Add(workingPositionRow as WorkingPositionsRow);
                    }
                }
            }
            foreach (var row in workingPositionsToRemove)
            {
                result.WorkingPositions.RemoveWorkingPositionsRow(row);
            }
            
            CleanExtraWorkingPositionsRelations(result);

            // Deleted rows carried over from the original by Copy are dropped, and the remaining
            // rows become Unchanged.
            result.AcceptChanges();

            return result;
        }

        private static void CleanExtraWorkingPositionsRelations(RSTranslatorControllerStateDO resultDO)
        {
            // After the removals in CreateMappingRuleCopy, the first non-deleted position is the
            // kept rule.
            WorkingPositionsRow workingPositionFromResult = resultDO.WorkingPositions.FirstOrDefault(workingPositionRow => workingPositionRow.RowState != DataRowState.Deleted);
            // Expressions with a null WorkingPositionID are removed as well; ToList materialises
            // the matches before any row is removed.
            foreach (FilterExpressionsRow filterExpresion in resultDO.FilterExpressions.Where(filterExpresion => filterExpresion.RowState != DataRowState.Deleted && ((!filterExpresion.IsWorkingPositionIDNull() && filterExpresion.WorkingPositionID != workingPositionFromResult.ID) || filterExpresion.IsWorkingPositionIDNull())).ToList())
            {
                resultDO.FilterExpressions.RemoveFilterExpressionsRow(filterExpresion);
            }
        }
    }
}
