/*
 * Final loading check that compares, for every layer, the input dataset columns recorded in the
 * project with the column names found in the loaded input data. Once any layer fails, the whole
 * check fails, and the error message asks the user to review the detected changes. With no layers
 * at all, the check passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader.Concretes
{
    internal class ValidateInputSourceConsistency : BaseGeneralProgressiveLoaderStep
    {
        public override ProgressiveLoaderStepType GetProgressiveLoaderStepType()
        {
            return ProgressiveLoaderStepType.ValidateInputSourceConsistency;
        }

        public override bool Load(RSTranslatorControllerState controllerState, RSTranslatorLayerManager layerManager)
        {
            return Validate(layerManager);
        }

        /// <summary>
        /// Validates the values against the chart exists inside the state layers
        /// </summary>
        /// <param name="layerManager">The Layer Manager </param>
        /// <returns>True if the state layers validated as expected, otherwise false.</returns>
        private bool Validate(RSTranslatorLayerManager layerManager)
        {
            bool columnsValid = true;

            foreach (StateLayer layer in layerManager)
            {
                List<InputDatasetColumnsRow> inputColumnsList = layer.GetInputDatasetColumns();
                List<string> inputTableColumns = layer.InputDataStorage.GetColumnNames();

                // Counts must match first; names are then checked from the table side only, with
                // case-sensitive string equality. For example, recorded {A, B} and found {A, C}
                // have equal counts, but C is missing, so the check fails.
                if (inputColumnsList.Count() == inputTableColumns.Count)
                {
                    string[] inputTableColumnsArray = inputTableColumns.ToArray();
                    List<string> inputColumnNames = (from InputDatasetColumnsRow column in inputColumnsList select column.ColumnName).ToList();


                    foreach (string column in inputTableColumnsArray)
                    {
                        if (!inputColumnNames.Contains(column))
                        {
                            columnsValid = false;
                            break;
                        }
                    }

                    // A layer that passes moves on to the next; once columnsValid is false it is
                    // never reset, so the loop ends at the next chance.
                    if (columnsValid)
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                
                // Reached only when the column counts differ, such as 3 recorded columns against 4
                // found.
                columnsValid = false;
            }

            if (!columnsValid)
            {
                ErrorDescription = "Changes in the source data columns have been detected. Please review the changes below and export the detailed report with save or copy buttons below.";
            }
 
            return columnsValid;
        }
    }
}
