using System.Collections.Generic;
using System.Linq;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Business.LoadSave.ProgressiveLoader.Concretes;
using SOLRETOR.Business.LoadSave.ProgressiveLoader;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.LoadSave
{
    /// <summary>
    /// RSTranslatorProgressiveLoader  
    /// </summary>
    public class RSTranslatorProgressiveLoader
    {
        /// <summary>
        /// Steps that run once per load against the controller state and layer manager; they run in
        /// list order before any per-layer step.
        /// </summary>
        List<BaseGeneralProgressiveLoaderStep> generalLoadingSteps;

        /// <summary>
        /// Steps that run once for every layer, in list order; the full list finishes for one layer
        /// before the next layer starts.
        /// </summary>
        List<BaseStateLayerProgressiveLoaderStep> layerDependedLoadingSteps;

        /// <summary>
        /// Occurs when any problem while loading occurred. 
        /// </summary>
        public event ProgressiveLoaderEvents.LoadingFailed OnLoadingFailed;

        /// <summary>
        /// The step lists are built once per instance, so the same step objects are reused across
        /// calls to Load.
        /// </summary>
        public RSTranslatorProgressiveLoader()
        {
            BuildProgressiveLoadingStepsList();
        }

        /// <summary>
        /// Loads the specified controller state.
        /// </summary>
        /// <param name="controllerState">State of the controller.</param>
        /// <param name="layerManager">The layer manager.</param>
        /// <returns></returns>
        public bool Load(RSTranslatorControllerState controllerState, RSTranslatorLayerManager layerManager)
        {
            // General steps pass a null layer, which makes ProcessLoader call the controller-state
            // overload of Load.
            if (!ProcessLoadersSet(generalLoadingSteps, controllerState, null, layerManager))
            {
                return false;
            }

            // Per-layer steps need the mapping data, environment and layout from the general
            // steps, so they must run after them.
            foreach (StateLayer layer in layerManager)
            {
                // A null layer manager is passed because per-layer steps only receive the layer
                // itself.
                if (!ProcessLoadersSet(layerDependedLoadingSteps, controllerState, layer, null))
                {
                    return false;
                }

            }
            // The column consistency check runs last because it needs every layer's input data to
            // be loaded already.
            if (!ProcessLoader(new ValidateInputSourceConsistency(), controllerState,null, layerManager))
            {
                return false;
            }

            return true;
        }

        #region ProcessLoader

        /// <summary>
        /// Processes a set of loaders.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="controllerState">State of the controller.</param>
        /// <param name="layer">The layer.</param>
        /// <param name="layerManager">The layer manager.</param>
        /// <returns></returns>
        private bool ProcessLoadersSet(IEnumerable<BaseProgressiveLoaderStep> list, RSTranslatorControllerState controllerState, StateLayer layer, RSTranslatorLayerManager layerManager)
        {
            foreach (BaseProgressiveLoaderStep loadingStep in list)
            {
                if (!ProcessLoader(loadingStep, controllerState, layer, layerManager))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Processes a loader.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="controllerState">State of the controller.</param>
        /// <param name="layer">The layer.</param>
        /// <param name="layerManager">The layer manager.</param>
        /// <returns></returns>
        private bool ProcessLoader(BaseProgressiveLoaderStep step, RSTranslatorControllerState controllerState, StateLayer layer, RSTranslatorLayerManager layerManager)
        {
            // Starts true so the first attempt always runs; after that only the failure handler's
            // answer decides whether to try again.
            bool retryLoading = true;
            bool stepPassed = false;

            while (retryLoading)
            {
                bool ruleFeedback = false;

                if (layer == null)
                {
                    // The cast assumes a step passed with a null layer is a general step; a
                    // per-layer step here would give a null reference.
                    ruleFeedback = (step as BaseGeneralProgressiveLoaderStep).Load(controllerState, layerManager);
                }
                else
                {
                    ruleFeedback = (step as BaseStateLayerProgressiveLoaderStep).Load(layer);
                }

                // A passing step leaves the loop at once, without raising the failure event.
                if (ruleFeedback)
                {
                    stepPassed = true;
                    break;
                }

                // If nobody handles the event, the arguments keep their own default retry value,
                // so whether the loop ends depends on that default.
                retryLoading = RaiseLoadingFailedEvent(step, controllerState, layer, layerManager);
            }

            // When the handler declines a retry, the step counts as failed and the whole load
            // stops.
            if (!stepPassed)
            {
                return false;
            }

            return retryLoading;
        }

        /// <summary>
        /// Builds the progressive loading steps list.
        /// </summary>
        private void BuildProgressiveLoadingStepsList()
        {
            // Order matters: the mapping step chooses its loader from the header's file version,
            // so the header must be read first.
            generalLoadingSteps = new List<BaseGeneralProgressiveLoaderStep>();

            //when loading from the file
            generalLoadingSteps.Add(new LoadFileHeaderStep());
            generalLoadingSteps.Add(new LoadMappingDOStep());
            // Environment settings are copied from the mapping data, so this step must follow the
            // mapping step.
            generalLoadingSteps.Add(new CopyEnvironmentSettingsStep());
            generalLoadingSteps.Add(new LoadLayoutStep());

            layerDependedLoadingSteps = new List<BaseStateLayerProgressiveLoaderStep>();

            // The lock check comes before the data load so that a file held open by another
            // process is reported before the read is tried.
            layerDependedLoadingSteps.Add(new ValidateInputSourceLockedStep());
            layerDependedLoadingSteps.Add(new LoadDataFromInputSourceStep());
            // Rule clean-up and licence counting rely on the loaded layer data, so they come after
            // the data and schema steps.
            layerDependedLoadingSteps.Add(new LoadRMLSchemaConfigurationStep());
            layerDependedLoadingSteps.Add(new FixPostProcessRulesConfigurationStep());
            layerDependedLoadingSteps.Add(new CheckLicenseFeatureRulesStep());
        }

        /// <summary>
        /// Raises the loading failed event.
        /// </summary>
        /// <param name="faliedRule">The falied rule.</param>
        /// <param name="controllerState">State of the controller.</param>
        /// <param name="stateLayer">The state layer.</param>
        /// <param name="layerManager">The layer manager.</param>
        /// <returns></returns>
        private bool RaiseLoadingFailedEvent(BaseProgressiveLoaderStep faliedRule, RSTranslatorControllerState controllerState, StateLayer stateLayer, RSTranslatorLayerManager layerManager)
        {
            // The message comes from the failed step; steps that only set OccuredException leave
            // it empty.
            ProgressiveLoaderLoadingFailedEventArgs eventArgs = new ProgressiveLoaderLoadingFailedEventArgs(faliedRule, controllerState, stateLayer, layerManager, faliedRule.ErrorDescription);
            if (OnLoadingFailed != null)
            {
                OnLoadingFailed(eventArgs);
            }
            // The handler may change RetryLoading on the arguments, and that value is read back
            // after the handler returns.
            return eventArgs.RetryLoading;
        }
        #endregion

    }
}
