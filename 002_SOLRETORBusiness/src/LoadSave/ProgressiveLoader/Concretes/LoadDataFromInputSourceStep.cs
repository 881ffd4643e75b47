/*
 * Per-layer loading step that checks the layer's connection string with a validator matched to its
 * input source type and, only if that check passes, loads the layer's data from the input source.
 */
using System;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Business.EnvironmentSettings;
using SOLRETOR.Business.StateLayers;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader.Concretes
{
    /// <summary>
    /// LoadDataFromInputSourceStep class 
    /// </summary>
    public class LoadDataFromInputSourceStep : BaseStateLayerProgressiveLoaderStep
    {
        public override ProgressiveLoaderStepType GetProgressiveLoaderStepType()
        {
            return ProgressiveLoaderStepType.LoadDataFromInputSource;
        }

        public override bool Load(SOLRETOR.Business.StateLayers.StateLayer stateLayer)
        {
            try
            {
                LayerSpecificEnvironmentSettings layerConfiguration = stateLayer.LayerConfiguration;

                // The input source data type is mapped to a connection type, which selects the
                // validator; relative paths are resolved against the controller's reference path.
                ConnectionStringValidationResult validationResult = ConnectionStringValidatorsFactory
                    .GetValidatorByDBConnectionType(ConnectionParams
                        .GetConnectionType(stateLayer.LayerConfiguration
                            .InputSourceDataType))
                    .Validate(layerConfiguration.ConnectionString, stateLayer.ControllerState.GetReferencePath());

                if (!validationResult.Succeeded)
                {
                    // A failed check is reported as an exception carrying the validator's message,
                    // not through ErrorDescription.
                    OccuredException = new Exception(validationResult.Message);

                    return false;
                }
                else
                {
                    stateLayer.LoadDataFromInputSource();
                }

                return true;
            }
            catch(Exception ex)
            {
                // Failures thrown while validating or loading data are kept and turned into a
                // false result.
                OccuredException = ex;
                return false;
            }
        }
    }
}
