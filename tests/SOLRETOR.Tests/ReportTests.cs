/*
 * Tests the text and Word reports built from the reporting model of a mapping with one equity rule
 * and its filter. Generate first runs mapping file generation with a report path and checks that
 * no report file is written. It then builds the report separately, through the generator the
 * factory returns for that path, from the model the generation left in ReportingProxy.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SOLRETOR.Business.Reporting;
using SOLRETOR.Data.Enums;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// Reports describe the mapping that the last generation of the output mapping file saw.
    /// </summary>
    public class ReportTests : IDisposable
    {
        /// <summary>
        /// A new mapping for each test. The constructor gives it the equity rule and the equity
        /// filter that both reports describe.
        /// </summary>
        private readonly BusinessMapping mapping = new BusinessMapping();

        public ReportTests()
        {
            mapping.AddEquityRule();
            mapping.AddEquityFilter();
        }

        public void Dispose()
        {
            mapping.Dispose();
        }

        private string Generate(string reportName)
        {
            string report = Path.Combine(mapping.Folder, reportName);
            Assert.True(mapping.State.GenerateMappingFile(mapping.LayerManager, Path.Combine(mapping.Folder, "map.xml"), report, MappingGeneratorType.RSTranslator));
            // The Free tier leaves reports out of the generation.
            Assert.False(File.Exists(report));

            // The factory receives only the report path, and the .txt and .docx names used below
            // lead to the text and Word formats the tests read.
            Assert.True(ReportGeneratorFactory.Instance.CreateReportGenerator(report).GenerateReport(mapping.State.ReportingProxy.ReportingModel, report));
            return report;
        }

        [Fact]
        public void TextReportListsRulesFiltersAndColumnUsage()
        {
            string text = File.ReadAllText(Generate("report.txt"));

            // The rule's name, its position filter and the two source columns it uses must all
            // appear in the text.
            Assert.Contains("MAPPING RULE: Equities", text);
            Assert.Contains("POSITION FILTER:", text);
            Assert.Contains("AssetType", text);
            Assert.Contains("SecurityName", text);
            // The global custom buckets and source field usage cover both layers, once.
            Assert.Single(Regex.Matches(text, "GLOBAL CUSTOM BUCKETS"));
            Assert.Single(Regex.Matches(text, "SOURCE FIELD USAGE"));
        }

        [Fact]
        public void DocxReportHoldsTheMappingRulesTableAndItsMarkdownCopy()
        {
            string report = Generate("report.docx");

            using (WordprocessingDocument document = WordprocessingDocument.Open(report, false))
            {
                // Collects the inner text of every cell in the document's first table, which must
                // hold the "Rule Name" heading and the rule itself.
                var cells = document.MainDocumentPart.Document.Body.Descendants<Table>().First().Descendants<TableCell>().Select(cell => cell.InnerText).ToList();
                Assert.Contains("Rule Name", cells);
                Assert.Contains("Equities", cells);
            }

            // The Markdown copy is written next to the .docx file under the same name with the .md
            // extension.
            string markdown = File.ReadAllText(Path.ChangeExtension(report, ".md"));
            Assert.Contains("# Mapping Rules", markdown);
            Assert.Contains("Equities", markdown);
        }
    }
}
