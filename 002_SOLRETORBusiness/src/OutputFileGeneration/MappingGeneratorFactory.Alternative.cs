using System;
using System.Collections.Generic;
using SOLRETOR.Business.OutputFileGeneration.Concretes;

using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.OutputFileGeneration
{
    /// <summary>
    /// Instantiates an output type specific concretion of <see cref="BaseMappingGenerator"/> based on an enum.
    /// </summary>
    public class MappingGeneratorFactory
    {
        #region Fields

        private static MappingGeneratorFactory instance;

        private Dictionary<MappingGeneratorType, BaseMappingGenerator> supportedGenerators;

        #endregion

        #region Properties

        /// <summary>
        /// Created on first access, then the same factory is returned on every later call.
        /// </summary>
        public static MappingGeneratorFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MappingGeneratorFactory();
                }
                return instance;
            }
        }

        #endregion
        
        /// <summary>
        /// Returns the single generator registered for the type, so every caller shares that
        /// instance and any state it holds. Unregistered types throw.
        /// </summary>
        public BaseMappingGenerator CreateMappingGenerator(MappingGeneratorType generatorType)
        {
            if (!supportedGenerators.ContainsKey(generatorType))
            {
                throw new Exception(string.Format("The Generator Type {0} is not supported!", generatorType));
            }

            return supportedGenerators[generatorType];
        }

        #region Constructor

        /// <summary>
        /// Private, so Instance is the only way to obtain a factory.
        /// </summary>
        private MappingGeneratorFactory()
        {
            RegisterMappingGenerators();
        }

        #endregion

        #region Registration

        private void RegisterMappingGenerators()
        {
            supportedGenerators = new Dictionary<MappingGeneratorType, BaseMappingGenerator>();
            // RSTranslator is the only type registered. Dictionary.Add throws on a duplicate key, so each
            // type can be registered only once.
            supportedGenerators.Add(MappingGeneratorType.RSTranslator, new RSTranslatorMappingGenerator());
        }

        #endregion
    }
}
