/*
 * Builds a Word (.docx) translation report from a ReportingDataModel with the Open XML SDK, then
 * writes a Markdown copy of it next to the .docx. GenerateReport creates the package and fills the
 * main document part first. It then adds the theme, style, font table, footer and header parts
 * under fixed relationship ids, and the body's section properties refer to two of those ids. The
 * body is assembled top to bottom by appending paragraphs and tables: an introduction, then for
 * each state layer a title, a mapping-rules table, per-position sections, global filter and bucket
 * tables, and source-field usage tables, separated by page breaks. Any exception during generation
 * or conversion deletes the .docx and turns into a false result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SOLRETOR.Business.StateLayers;
using BookmarkEnd = DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd;
using BookmarkStart = DocumentFormat.OpenXml.Wordprocessing.BookmarkStart;
using Shape = DocumentFormat.OpenXml.Vml.Shape;
using Stroke = DocumentFormat.OpenXml.Vml.Stroke;
using StrokeJoinStyleValues = DocumentFormat.OpenXml.Vml.StrokeJoinStyleValues;
using Underline = DocumentFormat.OpenXml.Wordprocessing.Underline;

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
		/// Column headers of the mapping rules table built in WriteMappingRulesTable.
		/// </summary>
		private const string MODEL_TYPE = "Model Type";
		private const string RULE_NAME = "Rule Name";

		/// <summary>
		/// Returns true only when both the .docx and its Markdown copy were written without an
		/// exception.
		/// </summary>
		public override bool GenerateReport(ReportingDataModel model, string reportFileName)
		{
			try
			{

				// Disposing the package at the end of this using block saves it to disk, so
				// ConvertToMarkdown must run after the block closes to read a complete file.
				using (WordprocessingDocument wordDocument = WordprocessingDocument.Create(reportFileName, WordprocessingDocumentType.Document))
				{
					MainDocumentPart mainDocumentPart = wordDocument.AddMainDocumentPart();
					GenerateMainDocumentPartContent(mainDocumentPart, model);

					// Header and footer ids must stay "rId9" and "rId10", because the
					// HeaderReference and FooterReference in the body point at those ids; the
					// other ids only need to be unique within the main part.
					ThemePart themePart = mainDocumentPart.AddNewPart<ThemePart>("rId12");
					GenerateThemePartContent(themePart);

					StyleDefinitionsPart styleDefinitionsPart = mainDocumentPart.AddNewPart<StyleDefinitionsPart>("rId2");
					GenerateStyleDefinitionsPartContent(styleDefinitionsPart);

					FontTablePart fontTablePart = mainDocumentPart.AddNewPart<FontTablePart>("rId11");
					GenerateFontTablePartContent(fontTablePart);

					FooterPart footerPart = mainDocumentPart.AddNewPart<FooterPart>("rId10");
					GenerateFooterPartContent(footerPart);

					HeaderPart headerPart = mainDocumentPart.AddNewPart<HeaderPart>("rId9");
					GenerateHeaderPartContent(headerPart);
				}

				ConvertToMarkdown(reportFileName);
			}
			catch (Exception)
			{
				// Removes the partially written .docx, so a failed run leaves no half-built report
				// behind.
				if (File.Exists(reportFileName))
				{
					File.Delete(reportFileName);
				}
				return false;
			}

			return true;

		}
		/// <summary>
		/// Writes the Markdown next to the report with the extension swapped, e.g.
		/// "out/report.docx" becomes "out/report.md"; Encoding.UTF8 makes File.WriteAllText emit a
		/// byte order mark.
		/// </summary>
		private void ConvertToMarkdown(string reportFileName)
		{
			if (File.Exists(reportFileName) == false)
			{
				return;
			}

			var converter = new DocxToMarkdownConverter
			{
				EmitColorSpans = true,
				EmitUnderline = true
			};

			var mdPath = Path.ChangeExtension(reportFileName, ".md");
			var markdown = converter.Convert(reportFileName);

			File.WriteAllText(mdPath, markdown, Encoding.UTF8);
		}

		// Generates content of mainDocumentPart.
		private void GenerateMainDocumentPartContent(MainDocumentPart mainDocumentPart, ReportingDataModel model)
		{
			// Marking w14 and wp14 as ignorable lets readers that do not know those namespaces
			// skip their content instead of rejecting the document.
			Document document1 = new Document() { MCAttributes = new MarkupCompatibilityAttributes() { Ignorable = "w14 wp14" } };
			document1.AddNamespaceDeclaration("wpc", "http://schemas.microsoft.com/office/word/2010/wordprocessingCanvas");
			document1.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
			document1.AddNamespaceDeclaration("o", "urn:schemas-microsoft-com:office:office");
			document1.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			document1.AddNamespaceDeclaration("m", "http://schemas.openxmlformats.org/officeDocument/2006/math");
			document1.AddNamespaceDeclaration("v", "urn:schemas-microsoft-com:vml");
			document1.AddNamespaceDeclaration("wp14", "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing");
			document1.AddNamespaceDeclaration("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
			document1.AddNamespaceDeclaration("w10", "urn:schemas-microsoft-com:office:word");
			document1.AddNamespaceDeclaration("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			document1.AddNamespaceDeclaration("w14", "http://schemas.microsoft.com/office/word/2010/wordml");
			document1.AddNamespaceDeclaration("wpg", "http://schemas.microsoft.com/office/word/2010/wordprocessingGroup");
			document1.AddNamespaceDeclaration("wpi", "http://schemas.microsoft.com/office/word/2010/wordprocessingInk");
			document1.AddNamespaceDeclaration("wne", "http://schemas.microsoft.com/office/word/2006/wordml");
			document1.AddNamespaceDeclaration("wps", "http://schemas.microsoft.com/office/word/2010/wordprocessingShape");

			// Page size is in twips: 12240 x 15840 is 8.5 x 11 inches, the margins of 1440 are one
			// inch, and header and footer distances of 720 are half an inch. The section
			// properties are created first and moved to the end further down.
			Body body1 =
				new Body(
					new SectionProperties(
						new HeaderReference() { Type = HeaderFooterValues.Default, Id = "rId9" },
						new FooterReference() { Type = HeaderFooterValues.Default, Id = "rId10" },
					new PageSize() { Width = 12240U, Height = 15840U },
					new PageMargin() { Top = 1440, Right = 1440U, Bottom = 1440, Left = 1440U, Header = 720U, Footer = 720U, Gutter = 0U },
					new Columns() { Space = "720" },
					new DocGrid() { LinePitch = 360 }));

			WriteReportIntroduction(body1, model);

			// Each entry pairs a layer key, which supplies the display name, with that layer's
			// reporting data.
			foreach (var model1 in model.LayersReportingDataModels)
			{
				// Starts every layer on a new page, so the introduction and each layer stay on
				// separate pages.
				InsertPageBreak(body1);

				body1.Append(new Paragraph(
					new ParagraphProperties(new ParagraphStyleId() { Val = "Title" }),
					new Run(new Text(model1.Key.GetLayerDisplayName()))));

				WriteMappingRulesTable(body1, model1.Value);

				foreach (var reportingPosition in model1.Value.Positions)
				{
					WriteMappingPosition(body1, reportingPosition);
				}

				WriteGlobalPositionFilterTable(body1, model1.Value.GlobalPositionFilter);
				WriteGlobalCustomBucketsTable(body1, model1.Value);
				WriteGlobalCustomBucketsPostProcessRules(body1, model1.Value);

				InsertPageBreak(body1);

				WriteSourceFieldUsageCommonTable(body1, model1.Value);

				InsertPageBreak(body1);

				WriteSourceFieldUsageInCalculatedFieldsTable(body1, model1.Value);

				InsertPageBreak(body1);

				WriteSourceFieldUsageInLookUpFieldsTable(body1, model1.Value);

				InsertPageBreak(body1);

				WriteSourceFieldUsageCounters(body1, model1.Value);
			}


			// The section properties (page size, header and footer) must be the body's last child.
			body1.Append(body1.RemoveChild(body1.GetFirstChild<SectionProperties>()));
			// The body is attached only after the section properties have been moved to its end.
			document1.Append(body1);
			mainDocumentPart.Document = document1;
		}

		private void WriteReportIntroduction(Body body, ReportingDataModel model)
		{
			body.Append(new Paragraph(
				new ParagraphProperties(new ParagraphStyleId() { Val = "Title" }),
				new Run(new Text("Translation Report"))));

			body.Append(new Paragraph(
					new Run(new Text("This document describes mapping rules used to transform source data sets into fully formatted MSCI Risk Manager input files."))));

			body.Append(new Paragraph(
				new Run(new Text("Each mapping rule in this document describes how to map source fields to MSCI model tags of a specified MSCI model."))));

			body.Append(new Paragraph(
				new Run(new Text("Position Filters describe the specific conditions that must be met for a position to be mapped by the associated rule."))));

			body.Append(new Paragraph(
				new ParagraphProperties(new ParagraphStyleId() { Val = "SpecialHeading1" }),
				new Run(new Text("Project Files"))));

			body.Append(new Paragraph(
				new Run(new Text("This document is based on the Bluefin Translator Project file and source data files:"))));

			// Text and Break elements alternate inside a single run, so the project file and each
			// source file appear on their own line within one paragraph.
			var items = new List<OpenXmlLeafElement>();

			// ToString() with no format uses the current culture, so the date layout depends on
			// the machine that generates the report.
			items.Add(new Text($"Project File: {model.ProjectFile} with modification date {model.ProjectFileDateTime.ToString()}"));
			items.Add(new Break());

			foreach (var layer in model.LayersReportingDataModels)
			{
				items.Add(new Text($"Source Data File for {layer.Key.GetLayerDisplayName()}: {layer.Value.SourceFile} with modification date {layer.Value.SourceFileDateTime.ToString()}"));
				items.Add(new Break());
			}

			body.Append(new Paragraph(
				new Run(items.ToArray())));


			body.Append(new Paragraph(
				new Run(new Text("The following mapping rules specified in the above mentioned project file are described in the following pages.  Links to each report are provided."))));

		}

		/// <summary>
		/// Lists one row per position, in the order of model.Positions, and ends with a page break
		/// so the per-position sections start on a fresh page.
		/// </summary>
		private void WriteMappingRulesTable(Body body, StateLayerReportingDataModel model)
		{
			body.Append(new Paragraph(
				new ParagraphProperties(new ParagraphStyleId() { Val = "SpecialHeading1" }),
				new Run(new Text("Mapping Rules"))));

			body.Append(new Paragraph(
				new Run(new Text($"The following mapping rules are described in this document:"))));

			var t = CreateTableWithColumns(new List<string>() { MODEL_TYPE, RULE_NAME });

			foreach (var position in model.Positions)
			{
				t.Append(CreateTableRowWithContent(
							TABLE_COMMON_FONT_SIZE,
							new List<string>() { position.ModelType, position.RuleName }));
			}

			body.Append(t);

			InsertPageBreak(body);
		}

		/// <summary>
		/// Each bucket adds two rows, first its key path, type and key, then its value path, type
		/// and value; for example three buckets give a header plus six data rows. With no buckets a
		/// sentence is written instead of an empty table.
		/// </summary>
		private void WriteGlobalCustomBucketsTable(Body body, StateLayerReportingDataModel model)
		{
			body.Append(new Paragraph(
				new ParagraphProperties(new ParagraphStyleId() { Val = "Heading2" }),
				new Run(new Text("Global Custom Buckets"))));

			// An empty paragraph adds vertical space between the heading and the text.
			body.Append(new Paragraph());

			body.Append(new Paragraph(
				new Run(new Text($"The following customBucket tags are to be applied to all positions mapped:"))));

			if (model.GlobalCustomBuckets.Count > 0)
			{
				var t = CreateTableWithColumns(new List<string>() { "Model Tag (full path)", "Map Type", "Value" });

				foreach (var globalCustomBuckets in model.GlobalCustomBuckets)
				{
					t.Append(CreateTableRowWithContent(
							TABLE_COMMON_FONT_SIZE,
							new List<string>() { globalCustomBuckets.Value.BucketKeyPath, globalCustomBuckets.Value.BucketKeyType, globalCustomBuckets.Value.BucketKey }));

					t.Append(CreateTableRowWithContent(
								TABLE_COMMON_FONT_SIZE,
								new List<string>() { globalCustomBuckets.Value.BucketValuePath, globalCustomBuckets.Value.BucketValueType, globalCustomBuckets.Value.BucketValue }));
				}

				body.Append(t);
			}
			else
			{
				body.Append(new Paragraph(
					new Run(new Text($"No customBucket tags to list."))));
			}
		}

	}
}
