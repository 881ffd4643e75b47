/*
 * Lazily created singleton that holds one prebuilt schema loader for each of the Hardcode and
 * Custom loader types. CreateRMLSchemeLoader returns the registered instance rather than a new
 * one, so all callers share each loader, including CustomRMLSchemeLoader's node-ID counter.
 */
using SOLRETOR.Business.RMLSchema.Concretes;
using SOLRETOR.Data.Enums;
using System;
using System.Collections.Generic;

namespace SOLRETOR.Business.RMLSchema
{
	public class RMLSchemeLoaderFactory
    {
        #region Singleton

        /// <summary>
        /// Null until Instance is first read; that read runs the private constructor, which
        /// registers both loaders.
        /// </summary>
        private static RMLSchemeLoaderFactory instance = null;
        public static RMLSchemeLoaderFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RMLSchemeLoaderFactory();
                }

                return instance;
            }
        }

        #endregion




        /// <summary>
        /// Keyed by loader type; any type not added in RegisterSupportedRMLSchemeLoaders makes
        /// CreateRMLSchemeLoader throw.
        /// </summary>
        private Dictionary<RMLSchemaLoaderType, BaseRMLSchemaLoader> supportedLoaders;




        /// <summary>
        /// Creates a RMLScheme loader.
        /// </summary>
        /// <exception cref="Exception">No RML Scheme Loader exists for the Loader Type {loaderType}</exception>
        public BaseRMLSchemaLoader CreateRMLSchemeLoader(RMLSchemaLoaderType loaderType)
        {
            if (supportedLoaders.ContainsKey(loaderType) == false)
            {
                throw new Exception(string.Format("No RML Scheme Loader exists for the Loader Type {0}", loaderType));
            }

            return supportedLoaders[loaderType];
        }


        private RMLSchemeLoaderFactory()
        {
            RegisterSupportedRMLSchemeLoaders();
        }

        private void RegisterSupportedRMLSchemeLoaders()
        {
            supportedLoaders = new Dictionary<RMLSchemaLoaderType, BaseRMLSchemaLoader>();

            supportedLoaders.Add(RMLSchemaLoaderType.Hardcode, new HardcodeRMLSchemeLoader());
            supportedLoaders.Add(RMLSchemaLoaderType.Custom, new CustomRMLSchemeLoader());
        }
    }
}
