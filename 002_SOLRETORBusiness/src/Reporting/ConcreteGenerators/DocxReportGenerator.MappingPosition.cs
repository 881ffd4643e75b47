/*
 * Renders one mapping position into a Word document body with the Open XML SDK: a Heading2 title,
 * a model type and rule name table, the position filter table, a model tag map table and a
 * post-process rules table, then a page break. WriteMappingPosition drives this sequence, and
 * every step appends directly to the shared Body, so content lands in call order. Table cells come
 * from CreateCellWithContent, built on CreateEmptyCell. WriteFilterExpression writes one block of
 * a filter table, using vertically merged leading columns to show nesting depth.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SOLRETOR.Business.Reporting.ConcreteGenerators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
	public partial class DocxReportGenerator : BaseReportGenerator
	{
		private void WriteMappingPosition(Body body, ReportingPositionDataModel position)
		{
			body.Append(new Paragraph(new ParagraphProperties(new ParagraphStyleId { Val = "Heading2" }), new Run(new Text(position.RuleName))));
			
			body.Append(new Paragraph());
			
			Table tablePositionInfo = CreateTableWithColumns(new List<string>()
			{
				MODEL_TYPE,
				RULE_NAME,
			});
			
			tablePositionInfo.Append(CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new List<string>()
			{
				position.ModelType,
				position.RuleName,
			}));
			
			body.Append(tablePositionInfo);
			// The empty paragraph keeps this table apart from the filter table that follows, since
			// Word joins tables that directly follow one another.
			body.Append(new Paragraph());
			
			WritePositionFilterTable(body, position.PositionFilterModel, false);
			
			body.Append(new Paragraph());
			
			body.Append(new Paragraph(new ParagraphProperties(new ParagraphStyleId { Val = "SpecialHeader3" }), new Run(new Text("Model Tag Map"))));
			
			// With no mapping items, a plain sentence replaces the table.
			if(position.MappingRuleItems.Count > 0)
			{
				Table tableMapping = CreateTableWithColumns(new List<string>()
				{
					"Model Tag (full path)",
					"Map Type",
					"Value",
				});
				
				foreach(ReportingMappingRuleDataModel rule in position.MappingRuleItems)
				{
					// A rule named "Lookup" with value "X" shows as "(Lookup) X"; a null or empty
					// name leaves the value unchanged.
					String ruleValue = rule.RuleValue;
					if(!String.IsNullOrEmpty(rule.RuleName)) {
						ruleValue = $"({rule.RuleName}) {rule.RuleValue}";
					}
					
					tableMapping.Append(CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new List<string>()
					{
						rule.RulePath,
						rule.RuleType,
						ruleValue
					}));
				}
				
				body.Append(tableMapping);
			}
			else
			{
				body.Append(new Paragraph(
					new Run(new Text("No Model Tags mapped for this Position Item"))
				));
			}
			
			// The post-process section goes after the tag map, and the page break closes the
			// position so the next one starts on a new page.
			WritePostProcessRulesForPosition(body, position);
			
			InsertPageBreak(body);
		}
		
		private void WritePostProcessRulesForPosition(Body body, ReportingPositionDataModel position)
		{
			body.Append(new Paragraph());
			
			body.Append(new Paragraph(
				new ParagraphProperties(new ParagraphStyleId { Val = "SpecialHeader3" }),
				new Run(new Text("Post-process Rules"))
			));
			
			if(position.PostProcessRules.Count == 0)
			{
				body.Append(new Paragraph(
					new Run(new Text("No postprocess rules mapped for this Position Item"))
				));
				
				// Returning early skips building the table, so only the sentence appears under the
				// header.
				return;
			}
			
			Table tablePosition = CreateTableWithColumns(new List<string>()
			{
				"Node path",
				"Rule Type",
				"Condition node name",
				"Expression",
			});
			
			foreach(ReportingPostProcessDataModel rule in position.PostProcessRules)
			{
				tablePosition.Append(CreateTableRowWithContent(TABLE_COMMON_FONT_SIZE, new List<string>()
				{
					rule.ParentNode,
					rule.PostProcessRuleType,
					rule.ConditionNode,
					rule.Expression
				}));
			}
			
			body.Append(tablePosition);
		}
		
		/// <summary>
		/// Leading cells get Name in the currentDephLevel column and Operation in the last leading
		/// column. With filtersColumnNumber 3 and depth 1 the cells are "", Name, Operation. At
		/// depth 2 Operation overwrites Name, because the second check runs after the first.
		/// </summary>
		private void WriteFilterExpression(Table tablePositionFilter, ReportingFilterExpressionDataModel parentModel, int filtersColumnNumber, int currentDephLevel)
		{
			TableRow rowPositionFilter = CreateEmptyTableRow();
			
			for(int i = 0; i < filtersColumnNumber; i++)
			{
				String dataColum = "";
				if(i == currentDephLevel) {
					dataColum = parentModel.Name;
				}
				
				if(i == filtersColumnNumber - 1) {
					dataColum = parentModel.Operation;
				}
				
				TableCell dataCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, dataColum);
				// Restart opens a vertical merge that the item rows below continue, so these cells
				// span the whole block.
				dataCell.TableCellProperties.Append(new VerticalMerge()
				{
					Val = MergedCellValues.Restart
				});
				
				rowPositionFilter.Append(dataCell);
			}
			
			// The same row then carries a coloured sub-header for the four item columns.
			rowPositionFilter.Append(CreateColoredCellWithContent(TABLE_HEADER_FONT_SIZE, "Operator", "FFFFFF", TABLE_HEADER_COLOUR, 100));
			rowPositionFilter.Append(CreateColoredCellWithContent(TABLE_HEADER_FONT_SIZE, "Source Field", "FFFFFF", TABLE_HEADER_COLOUR, 100));
			rowPositionFilter.Append(CreateColoredCellWithContent(TABLE_HEADER_FONT_SIZE, "Operation", "FFFFFF", TABLE_HEADER_COLOUR, 100));
			rowPositionFilter.Append(CreateColoredCellWithContent(TABLE_HEADER_FONT_SIZE, "Value", "FFFFFF", TABLE_HEADER_COLOUR, 100));
			tablePositionFilter.Append(rowPositionFilter);

			foreach(ReportingFilterExpressionItemDataModel expressionItem in parentModel.ExpressionItems)
			{
				TableRow dataRow = CreateEmptyTableRow();
				
				for(int i = 0; i < filtersColumnNumber; i++)
				{
					// Each item row repeats the leading columns as empty cells, so its four values
					// line up under the sub-header.
					TableCell dataCell = CreateCellWithContent(TABLE_COMMON_FONT_SIZE, "");
					// A VerticalMerge with no Val continues the merge started in the block's first
					// row.
					dataCell.TableCellProperties.Append(new VerticalMerge());
					dataRow.Append(dataCell);
				}
				
				dataRow.Append(CreateColoredCellWithContent(TABLE_COMMON_FONT_SIZE, expressionItem.Operator, "000000", TABLE_OPERATOR_COLUMN_CLOUR, TABLE_OPERATOR_COLUMN_ALPHA));
				dataRow.Append(CreateCellWithContent(TABLE_COMMON_FONT_SIZE, expressionItem.SourceField));
				dataRow.Append(CreateCellWithContent(TABLE_COMMON_FONT_SIZE, expressionItem.Operation));
				dataRow.Append(CreateCellWithContent(TABLE_COMMON_FONT_SIZE, expressionItem.Value));
				tablePositionFilter.Append(dataRow);
			}
		}
		
		private void InsertPageBreak(Body body)
		{
			body.Append(new Paragraph(new Run(new Break() { Type = BreakValues.Page })));
		}
		
		private TableCell CreateEmptyCell()
		{
			// TableCellProperties is always created here, because callers append VerticalMerge to
			// it without checking for null.
			return new TableCell(
				new TableCellProperties(
					new ConditionalFormatStyle()
					{
						FirstRow = false,
						LastRow = false,
						FirstColumn = true,
						LastColumn = false,
						OddVerticalBand = false,
						EvenVerticalBand = false,
						OddHorizontalBand = false,
						EvenHorizontalBand = false,
						FirstRowFirstColumn = false,
						FirstRowLastColumn = false,
						LastRowFirstColumn = false,
						LastRowLastColumn = false
					}
				)
			);
		}
		
		private TableCell CreateCellWithContent(int fontSize, String contentText)
		{
			// FontSize values are in half-points, so a size of 20 renders as 10 pt.
			String fontSizeAsString = fontSize.ToString() ?? "";
			TableCell cell = CreateEmptyCell();
			Paragraph paragraph = new Paragraph();

			// The size is set on both the paragraph mark and the run, so a cell whose text is
			// empty still takes the size.
			ParagraphProperties paragraphProperties = new ParagraphProperties(
				new ParagraphMarkRunProperties(
					new FontSize() { Val = fontSizeAsString },
					new FontSizeComplexScript() { Val = fontSizeAsString}
				)
			);
			paragraph.Append(paragraphProperties);

			Run run = new Run(
				new RunProperties(
					new FontSize() { Val = fontSizeAsString },
					new FontSizeComplexScript() { Val = fontSizeAsString }
				)
			);
			
			// Text is split only on Environment.NewLine. On Windows "a\r\nb" becomes Text "a",
			// Break, Text "b", with no Break after the last part.
			List<String> textAsList = contentText.Split(new[] { Environment.NewLine }, StringSplitOptions.None).ToList();
			
			if(textAsList.Count > 1)
			{
				for(int i = 0; i < textAsList.Count; i++)
				{
					run.Append(new Text(textAsList[i]));
					if(i != textAsList.Count - 1) {
						run.Append(new Break());
					}
				}
			}
			else
			{
				// Split never returns an empty array, so First finds an element even when
				// contentText is empty.
				run.Append(new Text(textAsList.First()));
			}

			paragraph.Append(run);

			cell.Append(paragraph);
			
			return cell;
		}
	}
}
