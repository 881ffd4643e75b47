/*
 * Moves a project's mapping state and environment between streams or project files and the
 * controller state. LoadMapping reads an XML fragment into StateDO and then repairs the loaded
 * rows in a fixed order. It first drops filter expressions whose working position no longer exists
 * in its layer. Next it gives untyped filter expression items the type "AND". Last it fills in a
 * ProcessingType for each position that has none. SaveMapping empties the Configuration and
 * CommonConfiguration tables before writing, so those tables are not part of the written mapping;
 * the environment travels separately through SaveEnvironment and LoadEnvironment.
 */
using System;
using System.Linq;
using SOLRETOR.Data;
using System.Data;
using System.IO;
using SOLRETOR.Business.EnvironmentSettings;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.LoadSave.Concretes
{
    public class LoadSaveMappingController : BaseLoadSaveMappingController
    {
        public override void LoadMapping(Stream inputStream, RSTranslatorControllerState controllerState)
        {
            // Fragment mode loads the rows into the existing typed dataset, and the repairs below
            // then run on those rows.
            controllerState.StateDO.ReadXml(inputStream, XmlReadMode.Fragment);

            UpdateFilterExpressions(controllerState);
            UpdateFilterExpressionItems(controllerState);

            UpdatePositionsForCorrectProcessingType(controllerState);
        }

        /// <summary>
        /// Loads the environment configured in a project file
        /// </summary>
        /// <param name="projectFileName">file name of a project</param>
        /// <param name="controllerState">controller state to work with</param>
        public override void LoadEnvironment(string projectFileName, RSTranslatorControllerState controllerState)
        {
            controllerState.EnvironmentManager.LoadFromProjectFile(projectFileName);
        }

        public override void SaveEnvironment(string projectFileName, RSTranslatorControllerState controllerState)
        {
            controllerState.EnvironmentManager.Save(projectFileName);
        }

        public override void SaveMapping(Stream outputStream, RSTranslatorControllerState controllerState)
        {
            // These tables are cleared on the live StateDO, not on a copy, so they are empty in
            // memory after saving as well.
            controllerState.StateDO.Configuration.Clear();
            controllerState.StateDO.CommonConfiguration.Clear();

            controllerState.StateDO.WriteXml(outputStream);
        }

        protected void UpdateFilterExpressionItems(RSTranslatorControllerState controllerState)
        {
            // Deleted rows are excluded because reading a deleted DataRow's columns throws; only
            // rows whose FilterExpressionType is null are selected.
            EnumerableRowCollection<SOLRETOR.Data.RSTranslatorControllerStateDO.FilterExpressionItemsRow> expressionItems = controllerState.StateDO.FilterExpressionItems.Where(expressionItem => expressionItem.RowState != DataRowState.Deleted && expressionItem.IsFilterExpressionTypeNull());

            // With nothing to default, the method returns without touching any row.
            if (expressionItems == null || expressionItems.Count() == 0)
            {
                return;
            }

            foreach (SOLRETOR.Data.RSTranslatorControllerStateDO.FilterExpressionItemsRow item in expressionItems)
            {
                // Each selected item gets "AND"; an item that already has a type, such as "OR",
                // was filtered out above and keeps it.
                string type = "AND";
                item.FilterExpressionType = type;
            }
        }

        /// <summary>
        /// Updates the filter expressions.
        /// </summary>
        /// <param name="controllerState">State of the controller.</param>
        private void UpdateFilterExpressions(RSTranslatorControllerState controllerState)
        {
            // Only layers that still have working positions are visited, so filter expressions of
            // a layer with no positions are left as they are.
            foreach (int layer in controllerState.StateDO.WorkingPositions
                                                  .Select(postion => postion.LayerType)
                                                  .Distinct().ToList())
            {
                // Expressions with a null WorkingPositionID are never candidates for removal.
                var exists = controllerState.StateDO.FilterExpressions
                    .Where(o => o.LayerType == layer && !o.IsWorkingPositionIDNull());
                var workingPositionIDs = controllerState.StateDO.WorkingPositions
                    .Where(o => o.LayerType == layer).Select(o => o.ID);
                // ToList materializes the orphans before removal, so removing rows does not change
                // the sequence being enumerated. For example, if a layer has positions 1 and 2, an
                // expression pointing to position 5 is removed.
                var foundButNotExist = exists.Where(expr => !workingPositionIDs.Contains(expr.WorkingPositionID)).ToList();
                foreach (var element in foundButNotExist)
                    controllerState.StateDO.FilterExpressions.RemoveFilterExpressionsRow(element);
                // AcceptChanges commits every pending change in the FilterExpressions table, so
                // all remaining rows become Unchanged; it runs only when something was removed.
                if (foundButNotExist.Count > 0)
                    controllerState.StateDO.FilterExpressions.AcceptChanges();
            }
        }

        private void UpdatePositionsForCorrectProcessingType(RSTranslatorControllerState controllerState)
        {
            foreach(var position in controllerState.StateDO.WorkingPositions)
            {
                // Positions that already have a ProcessingType keep it; only null values are
                // computed from the position's layer type.
                if(position.IsProcessingTypeNull())
                {
                    ProcessingType processingType = ProcessingTypeHelper.CalculateProcessingType((LayerType)position.LayerType, false);
                    position.ProcessingType = (int)processingType;
                }
            }
            
        }
    }
}
