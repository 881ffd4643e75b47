/*
 * Lazily created singleton that maps a mapping-file format version to the controller that handles
 * it. The registry is built once in the private constructor. CreateLoadSaveController only looks
 * up a version and never constructs anything, so every caller asking for the same version gets the
 * same shared controller object.
 */
using SOLRETOR.Business.LoadSave.Concretes;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Common;
using SOLRETOR.Data.Enums;
using System.Collections.Generic;

namespace SOLRETOR.Business.LoadSave
{
	internal class LoadSaveMappingControllerFactory
    {
        #region Singleton

        /// <summary>
        /// Stays null until the first read of Instance, which then creates and caches the single
        /// factory.
        /// </summary>
        private static LoadSaveMappingControllerFactory instance = null;
        public static LoadSaveMappingControllerFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LoadSaveMappingControllerFactory();
                }

                return instance;
            }
        }

        #endregion




        /// <summary>
        /// Filled once by RegisterSupportedLoadSaveControllers; keys are format versions and values
        /// are ready-made controller instances.
        /// </summary>
        private Dictionary<MappingFileFormatVersionID, BaseLoadSaveMappingController> supportedControllers;




        public BaseLoadSaveMappingController CreateLoadSaveController(MappingFileFormatVersionID versionType)
        {
            // Only Version_1 is registered. Any other version throws with its numeric value.
            if(supportedControllers.ContainsKey(versionType) == false)
            {
                throw new RSTranslatorControllerProjectVersionUnsupportedException((int)versionType);
            }

            return supportedControllers[versionType];
        }


        private LoadSaveMappingControllerFactory()
        {
            RegisterSupportedLoadSaveControllers();
        }

        private void RegisterSupportedLoadSaveControllers()
        {
            supportedControllers = new Dictionary<MappingFileFormatVersionID, BaseLoadSaveMappingController>();

            supportedControllers.Add(MappingFileFormatVersionID.Version_1, new LoadSaveMappingController());
        }
    }
}
