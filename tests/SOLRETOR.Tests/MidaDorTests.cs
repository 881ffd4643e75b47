/*
 * Exercises the MidaDor helpers directly: CSV reading and writing with both processing types,
 * reporting of ragged records, a batch of table commands loaded from XML, grouping, RML4 holdings
 * round trips, and reading a report date from a generated Excel workbook. Each test instance
 * copies the Data/MidaDor files into its own temporary folder, so helpers can write output beside
 * their inputs, and deletes that folder on dispose. One RSCSVHelper using external-library
 * processing is shared by the CSV tests and is handed to batch commands through Init.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using MidaDor;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// The MidaDor helpers as the utilities (RSTextUtility, EldaNix, RSRmlUtility, RSLogUtility)
    /// call them, on copies of the files of Data/MidaDor: the rules and commands that no test of
    /// the programs takes (UtilitiesTests and EldaNixTests run the rest through the programs).
    /// </summary>
    public class MidaDorTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "solretor-midador-" + Guid.NewGuid().ToString("N"));
        private readonly RSCSVHelper ch = new RSCSVHelper(CSVProcessingType.ExternalLibraryProcessing);

        public MidaDorTests()
        {
            Directory.CreateDirectory(folder);
            // Only files at the top of the data folder are copied, not subfolders.
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "MidaDor")))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string F(string name)
        {
            return Path.Combine(folder, name);
        }

        private string[] Lines(string name)
        {
            return File.ReadAllLines(F(name));
        }

        [Fact]
        public void CsvReadsIntoATableAndWritesBackWithTheQuotedComma()
        {
            DataTable dt = ch.CSVtoDataTable(F("people.csv"));

            // The table is named after the file it came from.
            Assert.Equal("people.csv", dt.TableName);
            Assert.Equal(new[] { "Id", "Name", "Country", "Amount" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The quoted field keeps its comma as part of the name instead of splitting into
            // another column.
            Assert.Equal("Beta, Ltd", dt.Rows[1]["Name"]);

            // Written without quoting, the table reproduces the source file line for line.
            RSCSVHelper.DataTableToCSV(dt, F("out.csv"), false, false, null);
            Assert.Equal(File.ReadAllLines(F("people.csv")), Lines("out.csv"));

            // With quoting on, every field is wrapped in quotes; the third output line, after the
            // header and the first row, is the record with Id 2.
            RSCSVHelper.DataTableToCSV(dt, F("quoted.csv"), true);
            Assert.Equal("\"2\",\"Beta, Ltd\",\"GB\",\"20\"", Lines("quoted.csv")[2]);
        }

        [Fact]
        public void RaggedRecordsAreReadAndReported()
        {
            // A header of 3 fields, then a short record, a long record and a full one.
            File.WriteAllText(F("ragged.csv"), "A,B,C\n1,2\n3,4,5,6\n7,8,9\n");

            string msg;
            DataTable dt = ch.CSVtoDataTable(F("ragged.csv"), out msg);

            // The short record is padded with an empty string and the long one loses its extra
            // field, so both fit the 3 header columns; the message counts these 2 records.
            Assert.Equal(3, dt.Rows.Count);
            Assert.Equal(new object[] { "1", "2", "" }, dt.Rows[0].ItemArray);
            Assert.Equal(new object[] { "3", "4", "5" }, dt.Rows[1].ItemArray);
            Assert.Equal("2 record(s) of " + F("ragged.csv") + " do not have 3 fields", msg);
        }

        [Fact]
        public void OleDbReadingGivesTheSameTable()
        {
            // OLEDB processing gives the same 4 rows and keeps the quoted comma.
            DataTable dt = new RSCSVHelper(CSVProcessingType.OLEDBProcessing).CSVtoDataTable(F("people.csv"));

            Assert.Equal(4, dt.Rows.Count);
            Assert.Equal("Beta, Ltd", dt.Rows[1]["Name"]);
        }

        [Fact]
        public void BatchConfigurationRunsEachCommandOnThePreviousTable()
        {
            // The xsi:type of each Configuration element picks the command class it is read into,
            // and the commands run in document order.
            File.WriteAllText(F("batch.xml"),
                "<BatchConfiguration xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" InputFile=\"" + F("people.csv") + "\" OutputFile=\"" + F("batch.csv") + "\">" +
                "<Configuration xsi:type=\"UnionFilesCommand\" FileToMerge=\"" + F("people2.csv") + "\"/>" +
                "<Configuration xsi:type=\"FilterDataCommand\" FilterColumn=\"Country\" FilterCriteria=\"US\"/>" +
                "<Configuration xsi:type=\"LookUpCommand\" LookupFile=\"" + F("countries.csv") + "\" LookupCol=\"Country\" ColumnName=\"Region\"/>" +
                "<Configuration xsi:type=\"ConcatenateColumnsCommand\" ColumnList=\"Name,Region\" ColumnName=\"Label\" ColumnDelimeter=\"/\"/>" +
                "<Configuration xsi:type=\"AddColumnCommand\" ColumnName=\"Source\" ColumnValue=\"batch\"/>" +
                "<Configuration xsi:type=\"SelectDataCommand\" FieldList=\"Id|Label|Source\" Delimeter=\"|\"/>" +
                "</BatchConfiguration>");

            // As RSTextUtility's BatchConfiguration command runs it.
            BatchConfiguration batch = BatchConfiguration.Load(F("batch.xml"));
            // Init gives the batch the shared CSV helper and the XHolidays.csv path before any
            // command is invoked.
            batch.Init(ch, F("XHolidays.csv"));
            DataTable dt = ch.CSVtoDataTable(batch.InputFile);
            foreach (BatchCommandBase cmd in batch.Configuration)
                dt = cmd.Invoke(dt);
            RSCSVHelper.DataTableToCSV(dt, batch.OutputFile, false, false, null);

            // Ids 1, 3 and 5 are the US rows left from both files, each with the AMER region taken
            // from countries.csv.
            Assert.Equal(new[] { "Id,Label,Source", "1,Alpha/AMER,batch", "3,Gamma/AMER,batch", "5,Epsilon/AMER,batch" }, Lines("batch.csv"));

            // A group command built in code needs the same Init; it counts rows per Country,
            // giving US 2, GB 1 and FR 1 in that order.
            GroupDataCommand group = new GroupDataCommand { ColumnName = "Country" };
            group.Init(ch, F("XHolidays.csv"));
            DataTable grouped = group.Invoke(ch.CSVtoDataTable(F("people.csv")));
            Assert.Equal(new[] { "US:2", "GB:1", "FR:1" }, grouped.Rows.Cast<DataRow>().Select(r => r["Country"] + ":" + r["Count"]));
        }

        [Fact]
        public void Rml4HoldingsGoToCsvAndBack()
        {
            Rml4Helper rh4 = new Rml4Helper();
            // Each holding becomes one row under a header that ends with the CB_Desk field.
            rh4.RML4toCSVHoldings(F("positions4a.rml"), F("holdings.csv"));
            Assert.Equal(new[] { "holdingGroupName,holdingType,positionName,positionId,quantity,CB_Desk", "Fund A,holding,Bond A,AAA,100,Rates" }, Lines("holdings.csv"));

            // Converting back to RML4 and out again must give identical CSV lines.
            rh4.CSVtoRML4(F("holdings.csv"), F("holdings.rml"));
            rh4.RML4toCSVHoldings(F("holdings.rml"), F("holdings2.csv"));
            Assert.Equal(Lines("holdings.csv"), Lines("holdings2.csv"));
        }

        /// <summary>
        /// A one-sheet workbook: Name/Amount in A1:B3 and the report date's Excel serial number in
        /// D1.
        /// </summary>
        internal static void WriteWorkbook(string path)
        {
            // Text cells are inline strings, so the workbook needs no shared string table; number
            // cells carry no DataType and are read as numbers.
            using (SpreadsheetDocument document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();
                WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                Func<string, string, Cell> text = (reference, value) => new Cell(new InlineString(new Text(value))) { CellReference = reference, DataType = CellValues.InlineString };
                Func<string, string, Cell> number = (reference, value) => new Cell(new CellValue(value)) { CellReference = reference };
                worksheetPart.Worksheet = new Worksheet(new SheetData(
                    new Row(text("A1", "Name"), text("B1", "Amount"), number("D1", "45296")) { RowIndex = 1 },
                    new Row(text("A2", "Alpha"), number("B2", "10")) { RowIndex = 2 },
                    new Row(text("A3", "Beta"), number("B3", "20.5")) { RowIndex = 3 }));
                // The sheet is registered in the workbook by the relationship id of its worksheet
                // part, and disposing the document saves the package.
                workbookPart.Workbook.AppendChild(new Sheets(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Sheet1" }));
            }
        }

        [Fact]
        public void ExcelReportDateComesFromTheConfiguredCell()
        {
            // GetReportDate reads the cell that RSExcel.Config.xml names and returns the date as
            // an eight-digit integer.
            WriteWorkbook(F("report.xlsx"));

            // As EldaNix's GetExcelReportDate runs it.
            Assert.Equal(20240105, new ExcelHelper(F("report.xlsx"), F("RSExcel.Config.xml")).GetReportDate());
        }
    }
}
