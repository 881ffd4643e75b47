using System;
using System.Linq;
using SOLRETOR.FeatureManager;
using SOLRETOR.Business.StateLayers;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader.Concretes
{
    /// <summary>
    /// This class is a concrete class that main motivation is to check the given license feature rules 
    /// on the input Layer manager to  detect if the the layer project exceeds the limit that is given to the
    /// feature.
    /// </summary>
    internal class CheckLicenseFeatureRulesStep : BaseStateLayerProgressiveLoaderStep
    {
        /// <summary>
        /// Returns the type of this loading step
        /// </summary>
        /// <returns></returns>
        public override SOLRETOR.Data.Enums.ProgressiveLoaderStepType GetProgressiveLoaderStepType()
        {
            // Runs after data and rule clean-up, so the counts fed to the validator describe the
            // loaded project.
            return SOLRETOR.Data.Enums.ProgressiveLoaderStepType.CheckLicenseFeatures;
        }
        /// <summary>
        /// Loads the specified state layer.
        /// </summary>
        /// <param name="stateLayer">The state layer.</param>
        /// <returns></returns>
        public override bool Load(StateLayer stateLayer)
        {
            // The validator must know the current counts before checking, or limits would be
            // judged against stale values.
            SynchronizeProjectStatusWithFeatureValidator(stateLayer);

            return CheckAllowedFeatures(stateLayer);
        }

        private bool CheckAllowedFeatures(StateLayer stateLayer)
        {
            // Stops at the first feature that is not allowed; later features are not checked.
            foreach (FeatureType featureType in stateLayer.FeatureValidator.GetFeatureTypesForActiveTier())
            {
                // Loading mode checks the counts fed above without recording a use of the feature.
                Response response = stateLayer.FeatureValidator.IsFeatureAvailable(featureType, null, FeatureRuleExecutionMode.Loading);

                if (!response.IsAllowed)
                {
                    ErrorDescription = string.Format("The project could not be opened because of the Contoso License limitations.{0}Details are : {1}", System.Environment.NewLine,  response.Message);
                    return false;
                }
            }

            return true;
        }



        /// <summary>
        /// Feeds each counted project item to the validator; these counts are taken after rule
        /// clean-up.
        /// </summary>
        private void SynchronizeProjectStatusWithFeatureValidator(StateLayer layer)
        {
            layer.FeatureValidator.HandleFeatureAction(FeatureAction.OnPositionTypeAdded, layer.GetPositions().Count);
            layer.FeatureValidator.HandleFeatureAction(FeatureAction.OnCalculatedFieldsAdded, layer.GetCalculatedFields().Count);
            layer.FeatureValidator.HandleFeatureAction(FeatureAction.OnLookUpFieldsFieldsAdded, layer.GetLookUpRuleRows().Count);
            layer.FeatureValidator.HandleFeatureAction(FeatureAction.ConnectionStringChanged, layer.LayerConfiguration.InputSourceDataType);
            layer.FeatureValidator.HandleFeatureAction(FeatureAction.OnGlobalFilterAdded, layer.GetGlobalFilterExpressions().Count);
            layer.FeatureValidator.HandleFeatureAction(FeatureAction.OnGlobalCustomBucketAdded, layer.GetGlobalCustomBucketsMappingCount());
            layer.FeatureValidator.HandleFeatureAction(FeatureAction.OnPostProcessingSwitched, layer.ControllerState.PostProcessingEnabled);
            // Passes whether any position uses unique processing, not how many do.
            layer.FeatureValidator.HandleFeatureAction(FeatureAction.UniqHoldingsModeForLayerEnabled, layer.ContainsPositionsWithUniqProcessing());
        }
    }
}
