using System;
using System.Text;
using SOLRETOR.Data.Enums;
using XmlHelper;
using System.IO;
using SOLRETOR.Business.EnvironmentSettings;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader.Concretes
{
    /// <summary>
    /// This step allows to load the mapping DO
    /// </summary>
    public class LoadMappingDOStep : BaseGeneralProgressiveLoaderStep
    {

        /// <summary>
        /// This method returns ProgressiveLoaderStepType 
        /// </summary>
        /// <returns></returns>
        public override ProgressiveLoaderStepType GetProgressiveLoaderStepType()
        {
            // Relies on the header step having set FileVersionID; it selects which loader class is
            // used.
            return ProgressiveLoaderStepType.LoadMappingDO;
        }

        /// <summary>
        /// This method allows to  load the mapping DO
        /// </summary>
        /// <param name="controllerState">The state of the controller</param>
        /// <param name="layerManager">The layer manager</param>
        /// <returns></returns>
        public override bool Load(SOLRETOR.Business.RSTranslatorControllerState controllerState, SOLRETOR.Business.RSTranslatorLayerManager layerManager)
        {
            try
            {
                using (StorageController storage = new StorageController(controllerState.MappingFileName))
                {
                    string mappingString = storage.GetSectionValue("Body", false);

                    // The body was written as UTF-8, so it is read back as UTF-8.
                    MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(mappingString));

                    // The factory selects the load/save implementation by file format version.
                    BaseLoadSaveMappingController loadSaveController = LoadSaveMappingControllerFactory.Instance.CreateLoadSaveController(
                        controllerState.FileHeader.FileVersionID);

                    // The environment is read from the project file before the mapping body, so
                    // the environment manager is filled before the mapping is loaded.
                    loadSaveController.LoadEnvironment(controllerState.MappingFileName, controllerState);
                    loadSaveController.LoadMapping(stream, controllerState);

                    stream.Close();
                }

                // The stream is closed only on success; on an exception the storage is still
                // disposed by using.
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
