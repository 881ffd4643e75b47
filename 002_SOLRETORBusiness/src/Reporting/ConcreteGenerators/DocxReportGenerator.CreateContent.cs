/*
 * Builds Open XML table parts for the DOCX report: a table with a styled header row, rows of plain
 * cells, and cells with shaded backgrounds and coloured text. CreateTableWithColumns sets the
 * table style and a grid sized to the column count. It then adds a header row through
 * CreateTableRowWithContent, which fills a row from CreateEmptyTableRow with one cell per string.
 * Font sizes are integers written as Open XML size values, which count half-points.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using SOLRETOR.Business.Documents.Objects.Reporting.Core;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators {
    public partial class DocxReportGenerator {
        /// <summary>
        /// Returns a cell whose background and text colour are set explicitly, alongside theme
        /// references: an Accent2 fill and Background1 text. fontSize is in half-points, so 24
        /// gives 12-point text.
        /// </summary>
        private TableCell CreateColoredCellWithContent(
            int    fontSize,
            string contentText,
            string fontColor,
            string fillColor,
            int    fillTint
        ) {
            var fontSizeString = fontSize.ToString() ?? "";
            var fillTintString = fillTint.ToString() ?? "";

            var shading = new Shading {
                Val            = ShadingPatternValues.Clear,
                Color          = "auto",
                Fill           = fillColor,
                ThemeFill      = ThemeColorValues.Accent2,
                ThemeFillTint  = fillTintString
            };

            // The shading goes into the properties of the cell from CreateEmptyCell, so it colours
            // the whole cell and not just the text.
            var cell = CreateEmptyCell();
            cell.TableCellProperties.Append(shading);

            // Colour and size are set on both the paragraph mark and the run, so the mark matches
            // the visible text. contentText goes into a single run.
            cell.Append(
                new Paragraph(
                    new ParagraphProperties(
                        new ParagraphMarkRunProperties(
                            new Color {
                                Val        = fontColor,
                                ThemeColor = ThemeColorValues.Background1
                            },
                            new FontSize           { Val = fontSizeString },
                            new FontSizeComplexScript { Val = fontSizeString }
                        )
                    ),
                    new Run(
                        new RunProperties(
                            new Color {
                                 Val        = fontColor,
                                 ThemeColor = ThemeColorValues.Background1
                             },
                            new FontSize { Val = fontSizeString },
                            new FontSizeComplexScript { Val = fontSizeString }
                        ),
                        new Text {
                            Text = contentText
                        }
                    )
                )
            );

            return cell;
        }


        private TableRow CreateEmptyTableRow() {
            // Every row built here carries a conditional format flagged as the first row,
            // including body rows made through CreateTableRowWithContent.
            return new TableRow(
                new TableRowProperties(
                    new ConditionalFormatStyle() {
                        FirstRow               = true,
                        LastRow                = false,
                        FirstColumn            = false,
                        LastColumn             = false,
                        OddVerticalBand        = false,
                        EvenVerticalBand       = false,
                        OddHorizontalBand      = false,
                        EvenHorizontalBand     = false,
                        FirstRowFirstColumn    = false,
                        FirstRowLastColumn     = false,
                        LastRowFirstColumn     = false,
                        LastRowLastColumn      = false
                    }
                )
            );
        }


        private TableRow CreateTableRowWithContent(
            int fontSize,
            IEnumerable<string> columnContents
        ) {
            var row = CreateEmptyTableRow();

            // Cells are appended in enumeration order, one per string. An empty sequence yields a
            // row with no cells.
            foreach (var columnContent in columnContents) {
                row.Append(CreateCellWithContent(fontSize, columnContent));
            }

            return row;
        }


        private Table CreateTableWithColumns(
            IEnumerable<string> columnNames
        ) {
            // The table width is automatic, so Word sizes the columns from their content.
            var table = new Table(
                new TableProperties(
                    new TableStyle { Val   = "LightList-Accent2" },
                    new TableWidth { Width = "0", Type = TableWidthUnitValues.Auto },

                    // ключ таблицы, содержит информацию о том, какие части 
                    // табличного стиля применить для этой таблицы. В нашем
                    // случае применяется форматирование первого ряда и первой колонки
                    new TableLook {
                        Val            = "00A0",
                        FirstRow       = true,
                        LastRow        = false,
                        FirstColumn    = true,
                        LastColumn     = false,
                        NoHorizontalBand = false,
                        NoVerticalBand     = false
                    }
                )
            );

            var grid = new TableGrid();
            // columnNames is enumerated here and again for the header row. It must yield the same
            // sequence both times, or the grid and the header will differ in column count. The
            // grid columns carry no widths.
            for (int column = 0; column < columnNames.Count(); column++) {
                grid.Append(new GridColumn());
            }
            table.Append(grid);

            // The header row is the only row added here.
            table.Append(CreateTableRowWithContent(TABLE_HEADER_FONT_SIZE, columnNames));

            return table;
        }
    }
}
