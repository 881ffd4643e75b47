/*
 * Hands out mapping generators by MappingGeneratorType from one lazily created factory instance.
 * The private constructor fills the dictionary once, so each registered type maps to a single
 * generator object. CreateMappingGenerator returns that stored object to every caller rather than
 * building a new one.
 */
using System;
using System.Collections.Generic;
using SOLRETOR.Business.OutputFileGeneration.Concretes;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.OutputFileGeneration
{
    public class MappingGeneratorFactory
    {
        //Singleton Instance Implementation
        ////////////////////////////////////////////////////////////////////////////////
        private static MappingGeneratorFactory instance;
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
        ////////////////////////////////////////////////////////////////////////////////
        private Dictionary<MappingGeneratorType, BaseMappingGenerator> supportedGenerators;

        public BaseMappingGenerator CreateMappingGenerator(MappingGeneratorType generatorType)
        {
            // Only RSTranslator is registered, so any other enum value ends here with a plain
            // Exception naming the type.
            if (!this.supportedGenerators.ContainsKey(generatorType))
            {
                throw new Exception(string.Format("The Generator Type {0} is not supported!", generatorType));
            }

            return supportedGenerators[generatorType];
        }
        #region  Private methods

        private MappingGeneratorFactory()
        {
            this.RegisterMappingGenerators();
        }

        private void RegisterMappingGenerators()
        {
            this.supportedGenerators = new Dictionary<MappingGeneratorType, BaseMappingGenerator>();
            // Each entry holds one generator instance that is reused for every request of that
            // type.
            this.supportedGenerators.Add(MappingGeneratorType.RSTranslator, new RSTranslatorMappingGenerator());
        }

        #endregion
    }
}
