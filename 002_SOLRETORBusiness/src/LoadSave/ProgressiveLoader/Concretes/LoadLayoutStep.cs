using System;
using SOLRETOR.Data.Enums;
using XmlHelper;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader.Concretes
{
    /// <summary>
    /// This step allows to load the layout
    /// </summary>
    public class LoadLayoutStep: BaseGeneralProgressiveLoaderStep
    {

        /// <summary>
        /// This method returns ProgressiveLoaderStepType 
        /// </summary>
        /// <returns></returns>
        public override ProgressiveLoaderStepType GetProgressiveLoaderStepType()
        {
            // Only copies the raw layout section into the state; the layout is not parsed here.
            return ProgressiveLoaderStepType.LoadLayout;
        }

        /// <summary>
        /// This method allows to  load the layout
        /// </summary>
        /// <param name="controllerState">The state of the controller</param>
        /// <param name="manager"></param>
        /// <returns></returns>
        public override bool Load(SOLRETOR.Business.RSTranslatorControllerState controllerState, SOLRETOR.Business.RSTranslatorLayerManager manager)
        {
            try
            {
                using (StorageController storage = new StorageController(controllerState.MappingFileName))
                {
                    // The section text is stored exactly as read, so an empty or absent section
                    // stays whatever the storage returns.
                    string layout = storage.GetSectionValue("Layout", false);
                    controllerState.LayoutConfiguration = layout;
                }

                // Any exception is kept in OccuredException and reported as a failed step.
                return true;
            }
            catch(Exception ex)
            {
                OccuredException = ex;
                return false;
            }
        }
    }
}
