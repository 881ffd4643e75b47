/*
 * Builds Word table parts with the Open XML SDK: a styled table with a grid and header row, rows
 * of plain text cells, and a shaded cell with colored text. CreateTableWithColumns sizes the grid
 * from the column names, then adds a header row through CreateTableRowWithContent. That method
 * starts from CreateEmptyTableRow and appends one CreateCellWithContent cell per string.
 * CreateColoredCellWithContent builds on CreateEmptyCell separately.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Collections.Generic;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;

using SOLRETOR.Common.Helpers;
using System.ComponentModel.Design;
using d = DocumentFormat.OpenXml.Drawing;
using pic = DocumentFormat.OpenXml.Drawing.Pictures;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
    public partial class DocxReportGenerator : BaseReportGenerator
    {        
        private TableCell CreateColoredCellWithContent(int fontSize, string contentText, string fontColor, string fillColor, int fillTint)
        {
            // Open XML font sizes count half-points, so a fontSize of 20 shows as 10 pt.
            var fontSizeStr = fontSize + "";
            var fillTintStr = fillTint + "";
            
            Shading shading = new Shading
            {
                Val = ShadingPatternValues.Clear,
                Color = "auto",
                Fill = fillColor,
                ThemeFill = ThemeColorValues.Accent2,
                ThemeFillTint = fillTintStr
            };

            var tableCell = CreateEmptyCell();

            // Relies on CreateEmptyCell returning a cell whose TableCellProperties already exists;
            // otherwise this call fails on null.
            tableCell.TableCellProperties.Append(shading);
            tableCell.Append
            (
                new Paragraph
                (
                    new ParagraphProperties
                    (
                        new ParagraphMarkRunProperties
                        (
                            new Color { Val = fontColor, ThemeColor = ThemeColorValues.Background1 }, 
                            new FontSize { Val = fontSizeStr}, 
                            new FontSizeComplexScript { Val = fontSizeStr }
                        )
                    ),
                    new Run
                    (
                        new RunProperties
                        (
                            new Color { Val = fontColor, ThemeColor = ThemeColorValues.Background1 },
                            new FontSize { Val = fontSizeStr },
                            new FontSizeComplexScript { Val = fontSizeStr }
                        ),
                        new Text(contentText)
                    )
                )
            );

            return tableCell;
        }

        private TableRow CreateEmptyTableRow()
        {
            // FirstRow is set on the conditional format, and every row built here carries it, data
            // rows included.
            return new TableRow
            (
                new TableRowProperties
                (
                    new ConditionalFormatStyle()
                    {
                        FirstRow = true,
                        LastRow = false,
                        FirstColumn = false,
                        LastColumn = false,
                        OddVerticalBand = false,
                        EvenVerticalBand = false,
                        OddHorizontalBand = false,
                        EvenHorizontalBand = false,
                        FirstRowFirstColumn = false,
                        FirstRowLastColumn = false,
                        LastRowFirstColumn = false,
                        LastRowLastColumn = false,
                    }
                )
            );
        }

        private TableRow CreateTableRowWithContent(int fontSize, IEnumerable<string> columnContents)
        {
            TableRow tableRow = CreateEmptyTableRow();

            // Cells follow the order of columnContents; an empty sequence gives a row with only
            // its properties.
            foreach (var cellContent in columnContents)
            {                
                tableRow.Append(CreateCellWithContent(fontSize, cellContent));            }

            return tableRow;
        }

        private Table CreateTableWithColumns(IEnumerable<string> columnNames)
        {
            // Auto width with value 0 lets Word size the table from its content; TableLook turns
            // on first-row and first-column style formatting and leaves banding enabled.
            var t = new Table(
                new TableProperties(
                    new TableStyle() { Val = "LightList-Accent2" },
                    new TableWidth() { Width = "0", Type = TableWidthUnitValues.Auto },
                    new TableLook() { Val = "00A0", FirstRow = true, LastRow = false, FirstColumn = true, LastColumn = false, NoHorizontalBand = false, NoVerticalBand = false }
                )
            );

            TableGrid tableGrid = new TableGrid();
            // Count() walks columnNames once here, and the header row walks it again, so the
            // sequence must give the same items twice.
            int columnCount = columnNames.Count();

            // One width-less GridColumn per name: three names give three grid columns and a
            // three-cell header row.
            for (int idx = 0; idx < columnCount; idx++)
                tableGrid.Append(new GridColumn());

            t.Append(tableGrid);

            //This table row should always be shown as the header.
            t.Append(CreateTableRowWithContent(TABLE_HEADER_FONT_SIZE, columnNames));

            return t;
        }
    }
}
