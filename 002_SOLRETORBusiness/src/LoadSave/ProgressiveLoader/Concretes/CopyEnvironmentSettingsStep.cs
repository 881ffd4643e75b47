/*
 * General loading step that copies the environment settings held in StateDO into the controller
 * state and then validates them against the controller's reference path.
 */
using System;
using System.Linq;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader.Concretes
{
    /// <summary>
    /// CopyEnvironmentSettingsStep copies the environment settings from the state DO
    /// and validates them.
    /// </summary>
    public class CopyEnvironmentSettingsStep : BaseGeneralProgressiveLoaderStep
    {
        public override ProgressiveLoaderStepType GetProgressiveLoaderStepType()
        {
            return ProgressiveLoaderStepType.CopyEnvironmentSettings;
        }
        public override bool Load(RSTranslatorControllerState controllerState, RSTranslatorLayerManager layerManager)
        {
            try
            {
                controllerState.CopyEnvironmentSettingsFromStateDO();

                // A failed validation returns false without setting ErrorDescription or
                // OccuredException.
                if (!controllerState.EnvironmentManager.ValidateEnvironmentSettings(controllerState.GetReferencePath()))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the copy or the validation is kept for the loader and
                // reported as a failed step, not rethrown.
                OccuredException = ex;
                return false;
            }
        }
    }
}
