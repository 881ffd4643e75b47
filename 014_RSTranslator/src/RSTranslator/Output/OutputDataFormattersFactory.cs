/*
 * Maps each supported output format to a formatter class and creates a new formatter on request,
 * through one lazily created shared factory. GetInstance builds the factory once, and its private
 * constructor fills the format-to-type table; GetOutputDataFormatter then creates the mapped type
 * by reflection, passing the file name and exe path.
 */
using System;
using System.Collections.Generic;
using SOLRETOR.Data.Enums;
using RSTranslator.Output.Concretes;

namespace RSTranslator.Output
{
    public class OutputDataFormattersFactory
    {
        private static OutputDataFormattersFactory instance;

        /// <summary>
        /// Filled once in the constructor; a format missing from it makes GetOutputDataFormatter
        /// return null rather than throw.
        /// </summary>
        private Dictionary<GeneratorOutputFormatType, Type> supportedFormatters;

        public static OutputDataFormattersFactory GetInstance()
        {
            if (instance == null)
            {
                instance = new OutputDataFormattersFactory();
            }

            return instance;
        }

        public BaseOutputDataFormatter GetOutputDataFormatter(GeneratorOutputFormatType formatType, string fileName, string exepath)
        {
            if (supportedFormatters != null && supportedFormatters.ContainsKey(formatType))
            {
                // Each call creates a fresh formatter, so the mapped type needs a constructor
                // taking two strings, the file name first and then the exe path.
                return Activator.CreateInstance(supportedFormatters[formatType], new object[] {fileName, exepath}) as
                    BaseOutputDataFormatter;
            }
            return null;
        }

        private OutputDataFormattersFactory()
        {
            BuildOutputDataFormattersList();
        }

        private void BuildOutputDataFormattersList()
        {
            supportedFormatters = new Dictionary<GeneratorOutputFormatType, Type>();
            supportedFormatters.Add(GeneratorOutputFormatType.Rml3, typeof(RML3DataFormatter));
            supportedFormatters.Add(GeneratorOutputFormatType.Rml3DPlain, typeof(RM3DPlainDataFormatter));
            supportedFormatters.Add(GeneratorOutputFormatType.Rml4Holdings, typeof(RML4HoldingsDataFormatter));
            supportedFormatters.Add(GeneratorOutputFormatType.Rml4Securities, typeof(RML4SecuritiesDataFormatter));
        }
    }
}
