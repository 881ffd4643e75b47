/*
 * Per-layer loading step that loads the layer's RML schema data. The loader kind comes from the
 * layer's configuration, and the two file paths come from the global configuration entry for the
 * layer's type.
 */
using System;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Business.RMLSchema;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Business.StateLayers;

namespace SOLRETOR.Business.LoadSave.ProgressiveLoader.Concretes
{
    internal class LoadRMLSchemaConfigurationStep : BaseStateLayerProgressiveLoaderStep
    {
        public override ProgressiveLoaderStepType GetProgressiveLoaderStepType()
        {
            return ProgressiveLoaderStepType.LoadRMLSchemaConfiguration;
        }

        public override bool Load(SOLRETOR.Business.StateLayers.StateLayer stateLayer)
        {
            try
            {


                // The stored integer is cast to RMLSchemaLoaderType, and the factory returns the
                // matching loader.
                BaseRMLSchemaLoader loader = RMLSchemeLoaderFactory.Instance.CreateRMLSchemeLoader(
                    (RMLSchemaLoaderType)stateLayer.LayerConfiguration.RMLSchemaLoaderType);

                // The result replaces the layer's RMLSchemaData; if loading throws, the old value
                // is kept and the exception is recorded.
                stateLayer.RMLSchemaData =
                    loader.LoadRMLSchema
                    (
                        RSTranslatorConfiguration.Instance[stateLayer.LayerType].RMLSchemaConfigurationFileFullPath,
                        RSTranslatorConfiguration.Instance[stateLayer.LayerType].RMLSchemaFileFullPath
                    );

                return true;
            }
            catch (Exception ex)
            {
                OccuredException = ex;
                return false;
            }
        }
    }
}
