/*
 * Picks a report generator from the file extension of the target path. It looks the extension up
 * in a fixed table that the private constructor builds once, for a single lazily created instance.
 */
using System;
using System.Collections.Generic;
using SOLRETOR.Business.Reporting.ConcreteGenerators;
using System.IO;

namespace SOLRETOR.Business.Reporting
{
    public class ReportGeneratorFactory
    {
        /// <summary>
        /// Keys include the leading dot. The table is filled once, so every call for the same
        /// extension returns the same generator object.
        /// </summary>
        private Dictionary<string, BaseReportGenerator> supportedGenerators;
        private static ReportGeneratorFactory instance;
        public static ReportGeneratorFactory Instance
        {
            get
            {
                if (instance == null)
                    instance = new ReportGeneratorFactory();

                return instance;
            }
        }

        public BaseReportGenerator CreateReportGenerator(string reportFilePath)
        {
            // For example, "out/report.docx" gives ".docx".
            string extension = Path.GetExtension(reportFilePath);

            // The default comparer is case-sensitive, so ".TXT" is not found and this throws. A
            // path with no extension also throws.
            if (supportedGenerators.ContainsKey(extension) == false)
                throw new Exception(String.Format("The Report Generator Type '{0}' is not supported!", extension));
            
            return supportedGenerators[extension];
        }


        #region Private methods
        private ReportGeneratorFactory()
        {
            RegisterReportGenerators();
        }

        private void RegisterReportGenerators()
        {
            supportedGenerators = new Dictionary<string, BaseReportGenerator>();
            supportedGenerators.Add(".txt", new PlainTextReportGenerator());
            supportedGenerators.Add(".docx", new DocxReportGenerator());
        }
        #endregion Private methods
    }
}
