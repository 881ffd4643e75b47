using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using XmlHelper;
using SOLRETOR.Business.StateLayers;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader
{
    /// <summary>
    /// This module allows to perform validation for the given controllerState and  layerManager values
    /// </summary>
    public abstract class BaseGeneralProgressiveLoaderStep : BaseProgressiveLoaderStep
    {        
        /// <summary>
        /// This method allows to perform validation for the given controllerState and layerManager values
        /// </summary>
        /// <param name="controllerState"></param>
        /// <param name="layerManager"></param>
        /// <returns></returns>
        public abstract bool Load(RSTranslatorControllerState controllerState, RSTranslatorLayerManager layerManager);
    }
}
