using SOLRETOR.Business.StateLayers;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Business.RMLSchema;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader
{
    /// <summary>
    /// BaseStateLayerProgressiveLoaderStep
    /// </summary>
    public abstract class BaseStateLayerProgressiveLoaderStep : BaseProgressiveLoaderStep
    {
        /// <summary>
        /// Loads the specified state layer.
        /// </summary>
        /// <param name="stateLayer">The state layer.</param>
        /// <returns></returns>
        public abstract bool Load(StateLayer stateLayer);
        
    }
}
