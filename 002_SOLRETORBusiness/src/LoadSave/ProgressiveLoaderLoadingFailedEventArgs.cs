/*
 * Carries the context of a failed progressive-loading step. The step, controller state, state
 * layer and layer manager are fixed at construction, while RetryLoading has a public setter so a
 * handler can change it.
 */
using SOLRETOR.Business.LoadSave.ProgressiveLoader;
using SOLRETOR.Business.StateLayers;

namespace SOLRETOR.Business.LoadSave
{
	public class ProgressiveLoaderLoadingFailedEventArgs
    {
        public BaseProgressiveLoaderStep LoaderStep { get; private set; }
        public RSTranslatorControllerState ControllerState { get; private set; }
        public StateLayer StateLayer { get; private set; }
        public RSTranslatorLayerManager LayerManager { get; private set; }
        public bool RetryLoading { get; set; }



        public ProgressiveLoaderLoadingFailedEventArgs(BaseProgressiveLoaderStep rule, RSTranslatorControllerState state, StateLayer stateLayer, RSTranslatorLayerManager layerManager, string errorDescription)
        {
            this.LoaderStep = rule;
            this.ControllerState = state;
            // Starts false; it becomes true only if a handler sets it.
            this.RetryLoading = false;
            this.StateLayer = stateLayer;
            this.LayerManager = layerManager;
        }
    }
}
