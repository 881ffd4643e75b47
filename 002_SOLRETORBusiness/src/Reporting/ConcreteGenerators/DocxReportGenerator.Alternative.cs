/*
 * Builds a Word (.docx) translation report from a ReportingDataModel using the Open XML SDK.
 * GenerateReport creates the package and fills the main document part first. It then adds theme,
 * style, font table, footer and header parts under fixed relationship ids, and the main part's
 * section properties point at the header and footer ids. The body holds an introduction, then for
 * each layer a title, a mapping rules table, its positions, global filter and custom bucket
 * sections, and source field usage tables, split by page breaks. Any exception deletes the partly
 * written file and returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SOLRETOR.Common.Mapper;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
    public partial class DocxReportGenerator : BaseReportGenerator
    {
        private const int FILTER_CRITERIA_COLUMN_NUMBER = 4;
        private const int FILTERS_COLUMN_BASIC_NUMBER = 2;
        private const int TABLE_HEADER_FONT_SIZE = 20;
        private const int TABLE_COMMON_FONT_SIZE = 16;
        private const string TABLE_HEADER_COLOUR = "C96C6F";
        private const string TABLE_OPERATOR_COLUMN_CLOUR = "E9C4C5";
        private const int TABLE_OPERATOR_COLUMN_ALPHA = 66;

        /// <summary>
        /// Column headers of the mapping rules table written by WriteMappingRulesTable.
        /// </summary>
        private const string MODEL_TYPE = "Model Type";
        private const string RULE_NAME = "Rule Name";

        /// <summary>
        /// Returns true only when every part was generated and the package was disposed without
        /// error. Disposing the package at the end of the using block is what flushes it to
        /// reportFileName.
        /// </summary>
        public override bool GenerateReport(ReportingDataModel model, string reportFileName)
        {
            try
            {
                // Create a Wordprocessing document.
                using (WordprocessingDocument package = WordprocessingDocument.Create(reportFileName, WordprocessingDocumentType.Document))
                {
                    // Add a new main document.
                    MainDocumentPart mainDocumentPart = package.AddMainDocumentPart();
                    // The main part is filled before its related parts exist; this works because
                    // the HeaderReference and FooterReference elements hold only relationship id
                    // strings, which the parts added below then claim.
                    GenerateMainDocumentPartContent(mainDocumentPart, model);

                    // add theme part
                    ThemePart themePart1 = mainDocumentPart.AddNewPart<ThemePart>("rId12");
                    GenerateThemePartContent(themePart1);

                    // add document styles
                    StyleDefinitionsPart styleDefinitionsPart1 = mainDocumentPart.AddNewPart<StyleDefinitionsPart>("rId2");
                    GenerateStyleDefinitionsPartContent(styleDefinitionsPart1);

                    // add font table
                    FontTablePart fontTablePart1 = mainDocumentPart.AddNewPart<FontTablePart>("rId11");
                    GenerateFontTablePartContent(fontTablePart1);

                    // add page footer
                    FooterPart footerPart1 = mainDocumentPart.AddNewPart<FooterPart>("rId10");
                    GenerateFooterPartContent(footerPart1);

                    // add page header
                    HeaderPart headerPart1 = mainDocumentPart.AddNewPart<HeaderPart>("rId9");
                    GenerateHeaderPartContent(headerPart1);
                }
            }
            catch (Exception)
            {
                // WordprocessingDocument.Create may already have created the file before the
                // failure, so it is removed to avoid leaving a half-written report; an exception
                // from File.Delete itself is not caught here.
                if (File.Exists(reportFileName))
                {
                    File.Delete(reportFileName);
                }

                return false;
            }

            return true;
        }

        // Generates content of mainDocumentPart.
        private void GenerateMainDocumentPartContent(MainDocumentPart mainDocumentPart, ReportingDataModel model)
        {
            // Marking w14 and wp14 as ignorable lets consumers that do not understand those Word
            // 2010 namespaces skip them; both prefixes must also be declared, which the w14 and
            // wp14 declarations below do.
            Document document = new Document()
            {
                MCAttributes = new MarkupCompatibilityAttributes() { Ignorable = "w14 wp14" }
            };

            document.AddNamespaceDeclaration("wpc", "http://schemas.microsoft.com/office/word/2010/wordprocessingCanvas");
            document.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            document.AddNamespaceDeclaration("o", "urn:schemas-microsoft-com:office:office");
            document.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            document.AddNamespaceDeclaration("m", "http://schemas.openxmlformats.org/officeDocument/2006/math");
            document.AddNamespaceDeclaration("v", "urn:schemas-microsoft-com:vml");
            document.AddNamespaceDeclaration("wp14", "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");
            document.AddNamespaceDeclaration("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            document.AddNamespaceDeclaration("w10", "urn:schemas-microsoft-com:office:word");
            document.AddNamespaceDeclaration("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            document.AddNamespaceDeclaration("w14", "http://schemas.microsoft.com/office/word/2010/wordml");
            document.AddNamespaceDeclaration("wpg", "http://schemas.microsoft.com/office/word/2010/wordprocessingGroup");
            document.AddNamespaceDeclaration("wpi", "http://schemas.microsoft.com/office/word/2010/wordprocessingInk");
            document.AddNamespaceDeclaration("wne", "http://schemas.microsoft.com/office/word/2006/wordml");
            document.AddNamespaceDeclaration("wps", "http://schemas.microsoft.com/office/word/2010/wordprocessingShape");

            // Sizes are in twentieths of a point: 12240 x 15840 is 8.5 x 11 inches, 1440 is a
            // one-inch margin, and 720 places the header and footer half an inch from the page
            // edge.
            Body body = new Body(
              new SectionProperties(
                  new HeaderReference() { Type = HeaderFooterValues.Default, Id = "rId9" },
                  new FooterReference() { Type = HeaderFooterValues.Default, Id = "rId10" },
                  new PageSize() { Width = (UInt32Value)12240U, Height = (UInt32Value)15840U },
                  new PageMargin() { Top = 1440, Right = (UInt32Value)1440U, Bottom = 1440, Left = (UInt32Value)1440U, Header = (UInt32Value)720U, Footer = (UInt32Value)720U, Gutter = (UInt32Value)0U },
                  new Columns() { Space = "720" },
                  new DocGrid() { LinePitch = 360 })
            );
            // The introduction is written once, before any layer, so it always starts the
            // document.
            WriteReportIntroduction(body, model);

            // Every layer begins with a page break, which also separates the first layer from the
            // introduction; layers appear in the enumeration order of LayersReportingDataModels.
            foreach (var layerKeyValuePair in model.LayersReportingDataModels)
            {
                InsertPageBreak(body);

                body.Append(new Paragraph(new ParagraphProperties(new ParagraphStyleId() { Val = "Title" }), new Run(new Text(layerKeyValuePair.Key.GetLayerDisplayName()))));

                // WriteMappingRulesTable ends with its own page break, so the per-position
                // sections start on a fresh page.
                WriteMappingRulesTable(body, layerKeyValuePair.Value);

                foreach (var position in layerKeyValuePair.Value.Positions)
                {
                    WriteMappingPosition(body, position);
                }

                WriteGlobalPositionFilterTable(body, layerKeyValuePair.Value.GlobalPositionFilter);
                WriteGlobalCustomBucketsTable(body, layerKeyValuePair.Value);
                WriteGlobalCustomBucketsPostProcessRules(body, layerKeyValuePair.Value);

                // Each source field usage section gets its own page; the page break comes before
                // the table rather than after it.
                InsertPageBreak(body);
                WriteSourceFieldUsageCommonTable(body, layerKeyValuePair.Value);

                InsertPageBreak(body);
                WriteSourceFieldUsageInCalculatedFieldsTable(body, layerKeyValuePair.Value);

                InsertPageBreak(body);
                WriteSourceFieldUsageInLookUpFieldsTable(body, layerKeyValuePair.Value);

                InsertPageBreak(body);
                WriteSourceFieldUsageCounters(body, layerKeyValuePair.Value);
            }

            // The body is attached and the document is assigned as the part's root only after all
            // content is built.
            document.Append(body);
            mainDocumentPart.Document = document;
        }

        /// <summary>
        /// Writes the fixed explanatory text and one line per input file, with each file's
        /// modification date formatted by DateTime.ToString in the current culture.
        /// </summary>
        private void WriteReportIntroduction(Body body, ReportingDataModel model)
        {
            body.Append(new Paragraph(new ParagraphProperties(new ParagraphStyleId() { Val = "Title" }), new Run(new Text("Translation Report"))));
            body.Append(new Paragraph(new Run(new Text("This document describes mapping rules used to transform source data sets into fully formatted MSCI Risk Manager input files."))));
            body.Append(new Paragraph(new Run(new Text("Each mapping rule in this document describes how to map source fields to MSCI model tags of a specified MSCI model."))));
            body.Append(new Paragraph(new Run(new Text("Position Filters describe the specific conditions that must be met for a position to be mapped by the associated rule."))));
            body.Append(new Paragraph(new ParagraphProperties(new ParagraphStyleId() { Val = "SpecialHeading1" }), new Run(new Text("Project Files"))));

            body.Append(new Paragraph(new Run(new Text("This document is based on the TalsaVel Translator Project file and source data files:"))));

            // All file lines share one run, and Break elements force a line break between them
            // inside a single paragraph. For example, with two layers the run is: project line,
            // break, layer 1 line, break, layer 2 line, break, so the run ends with a trailing
            // break.
            var runElements = new List<OpenXmlLeafElement>
            {
                new Text($"Project File: {model.ProjectFile} with modification date {model.ProjectFileDateTime.ToString()}"),
                new DocumentFormat.OpenXml.Wordprocessing.Break()
            };

            foreach (var layerKeyValuePair in model.LayersReportingDataModels)
            {
                runElements.Add(new Text($"Source Data File for {layerKeyValuePair.Key.GetLayerDisplayName()}: {layerKeyValuePair.Value.SourceFile} with modification date {layerKeyValuePair.Value.SourceFileDateTime.ToString()}"));
                runElements.Add(new DocumentFormat.OpenXml.Wordprocessing.Break());
            }

            body.Append(new Paragraph(new Run(runElements.ToArray())));

            body.Append(new Paragraph(new Run(new Text("The following mapping rules specified in the above mentioned project file are described in the following pages.  Links to each report are provided."))));
        }

        /// <summary>
        /// Adds a heading, an intro sentence and a two-column table with one row per position, in
        /// the order of model.Positions. With no positions the table has only its header row.
        /// </summary>
        private void WriteMappingRulesTable(Body body, StateLayerReportingDataModel model)
        {
            body.Append(new Paragraph(new ParagraphProperties(new ParagraphStyleId() { Val = "SpecialHeading1" }), new Run(new Text("Mapping Rules"))));

            body.Append(new Paragraph(new Run(new Text("The following mapping rules are described in this document:"))));

            Table table = CreateTableWithColumns(new List<string>
                {
                    MODEL_TYPE,
                    RULE_NAME
                });

            foreach (var position in model.Positions)
            {
                table.Append(CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new List<string>
                {
                    position.ModelType,
                    position.RuleName
                }));
            }

            body.Append(table);
            // The page break is part of this method, so callers must not add another one after it.
            InsertPageBreak(body);
        }

        /// <summary>
        /// Writes the Global Custom Buckets heading and then either a table or a fallback sentence.
        /// </summary>
        private void WriteGlobalCustomBucketsTable(Body body, StateLayerReportingDataModel model)
        {
            body.Append(new Paragraph(new ParagraphProperties(new ParagraphStyleId() { Val = "Heading2" }), new Run(new Text("Global Custom Buckets"))));

            // The empty paragraph adds vertical space between the heading and the introductory
            // sentence.
            body.Append(new Paragraph());
            body.Append(new Paragraph(new Run(new Text("The following customBucket tags are to be applied to all positions mapped:"))));

            // With an empty collection no table is built at all, and the "No customBucket tags"
            // sentence takes its place.
            if (model.GlobalCustomBuckets.Count != 0)
            {
                Table table = CreateTableWithColumns(new List<string>
                {
                    "Model Tag (full path)",
                    "Map Type",
                    "Value"
                });

                // Each bucket produces two rows, a key row followed by a value row, so three
                // buckets yield six data rows under the header.
                foreach (var globalCustomBucket in model.GlobalCustomBuckets)
                {
                    table.Append(CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new List<string>
                    {
                        globalCustomBucket.Value.BucketKeyPath,
                        globalCustomBucket.Value.BucketKeyType,
                        globalCustomBucket.Value.BucketKey
                    }));

                    table.Append(CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new List<string>
                    {
                        globalCustomBucket.Value.BucketValuePath,
                        globalCustomBucket.Value.BucketValueType,
                        globalCustomBucket.Value.BucketValue
                    }));
                }

                body.Append(table);
            }
            else
            {
                body.Append(new Paragraph(new Run(new Text("No customBucket tags to list."))));
            }
        }
    }
}
