using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using MidaDor;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// The MidaDor helpers as the utilities (RSTextUtility, EldaNix, RSRmlUtility, RSLogUtility)
    /// call them, on copies of the files of Data/MidaDor.
    /// </summary>
    public class MidaDorTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "solretor-midador-" + Guid.NewGuid().ToString("N"));
        private readonly RSCSVHelper ch = new RSCSVHelper(CSVProcessingType.ExternalLibraryProcessing);

        public MidaDorTests()
        {
            Directory.CreateDirectory(folder);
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

            Assert.Equal("people.csv", dt.TableName);
            Assert.Equal(new[] { "Id", "Name", "Country", "Amount" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("Beta, Ltd", dt.Rows[1]["Name"]);

            RSCSVHelper.DataTableToCSV(dt, F("out.csv"), false, false, null);
            Assert.Equal(File.ReadAllLines(F("people.csv")), Lines("out.csv"));

            RSCSVHelper.DataTableToCSV(dt, F("quoted.csv"), true);
            Assert.Equal("\"2\",\"Beta, Ltd\",\"GB\",\"20\"", Lines("quoted.csv")[2]);
        }

        [Fact]
        public void RaggedRecordsAreReadAndReported()
        {
            File.WriteAllText(F("ragged.csv"), "A,B,C\n1,2\n3,4,5,6\n7,8,9\n");

            string msg;
            DataTable dt = ch.CSVtoDataTable(F("ragged.csv"), out msg);

            Assert.Equal(3, dt.Rows.Count);
            Assert.Equal(new object[] { "1", "2", "" }, dt.Rows[0].ItemArray);
            Assert.Equal(new object[] { "3", "4", "5" }, dt.Rows[1].ItemArray);
            Assert.Equal("2 record(s) of " + F("ragged.csv") + " do not have 3 fields", msg);
        }

        [Fact]
        public void OleDbReadingGivesTheSameTable()
        {
            DataTable dt = new RSCSVHelper(CSVProcessingType.OLEDBProcessing).CSVtoDataTable(F("people.csv"));

            Assert.Equal(4, dt.Rows.Count);
            Assert.Equal("Beta, Ltd", dt.Rows[1]["Name"]);
        }

        [Fact]
        public void LookupJoinsTheLookupColumnsByKey()
        {
            ch.lookupDataByCol(F("people.csv"), "csv", F("countries.csv"), "csv", "Country", F("joined.csv"), "CountryName,Region", "lk_", "");

            Assert.Equal(new[]
            {
                "Id,Name,Country,Amount,lk_CountryName,lk_Region",
                "1,Alpha,US,100,United States,AMER",
                "2,\"Beta, Ltd\",GB,20,United Kingdom,EMEA",
                "3,Gamma,US,5,United States,AMER",
                "4,Delta,FR,7,,",
            }, Lines("joined.csv"));
        }

        [Fact]
        public void BatchConfigurationRunsEachCommandOnThePreviousTable()
        {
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
            batch.Init(ch, F("XHolidays.csv"));
            DataTable dt = ch.CSVtoDataTable(batch.InputFile);
            foreach (BatchCommandBase cmd in batch.Configuration)
                dt = cmd.Invoke(dt);
            RSCSVHelper.DataTableToCSV(dt, batch.OutputFile, false, false, null);

            Assert.Equal(new[] { "Id,Label,Source", "1,Alpha/AMER,batch", "3,Gamma/AMER,batch", "5,Epsilon/AMER,batch" }, Lines("batch.csv"));

            GroupDataCommand group = new GroupDataCommand { ColumnName = "Country" };
            group.Init(ch, F("XHolidays.csv"));
            DataTable grouped = group.Invoke(ch.CSVtoDataTable(F("people.csv")));
            Assert.Equal(new[] { "US:2", "GB:1", "FR:1" }, grouped.Rows.Cast<DataRow>().Select(r => r["Country"] + ":" + r["Count"]));
        }

        [Fact]
        public void FileCommandsWriteTheirResults()
        {
            // As RSTextUtility and EldaNix call them, each on a file.
            ch.filterDataByCol(F("people.csv"), "Country", "US,FR", F("filtered.csv"), ",");
            Assert.Equal(new[] { "Id,Name,Country,Amount", "1,Alpha,US,100", "3,Gamma,US,5", "4,Delta,FR,7" }, Lines("filtered.csv"));

            ch.unionFiles(F("filtered.csv"), F("people2.csv"), "");
            ch.selectCols(F("filtered.csv"), F("selected.csv"), "Name,Country", ",");
            Assert.Equal(new[] { "Name,Country", "Alpha,US", "Gamma,US", "Delta,FR", "Epsilon,US" }, Lines("selected.csv"));

            ch.groupDataByCol(F("selected.csv"), F("grouped.csv"), "Country", "Count", ",");
            Assert.Equal(new[] { "Country,Count", "US,3", "FR,1" }, Lines("grouped.csv"));

            ch.concatenateCols(F("selected.csv"), "Country,Name", "Key", "-", ",");
            ch.addCol(F("selected.csv"), "Date", "20240105");
            Assert.Equal("Gamma,US,US-Gamma,20240105", Lines("selected.csv")[2]);
        }

        [Fact]
        public void BusinessDaysSkipWeekendsAndHolidays()
        {
            Hashtable holidays = ch.CSVtoHashtable(F("XHolidays.csv"));
            Assert.Equal("New Year", holidays["20240101"]);

            // As EldaNix's GetPriorBusinessDate runs T-1: from Tuesday 2 January 2024, Monday is
            // New Year and the weekend is skipped, giving Friday 29 December 2023.
            XDateTime xdate = new XDateTime();
            xdate.Holidays = holidays;
            xdate.Date = new DateTime(2024, 1, 2);
            xdate.DateType = XDateTimeType.Business;
            xdate.AddBusinessDays(-1);
            Assert.Equal(new DateTime(2023, 12, 29), xdate.Date);

            xdate.AddBusinessDays(1);
            Assert.Equal(new DateTime(2024, 1, 2), xdate.Date);

            XDateTime lbd = new XDateTime(new DateTime(2023, 12, 25).ToString(), XDateTimeType.Business);
            lbd.Holidays = holidays;
            lbd.LatestBusinessDay();
            Assert.Equal(new DateTime(2023, 12, 22), lbd.Date);
        }

        [Fact]
        public void Rml3AndRml4OverridesApplyFromTheCsv()
        {
            RMLOverride[] ro = new RmlOverrideHelper().getRMLOverridesFromCSV(overrideFileType.Default, F("overrides.csv"));
            Assert.Equal(2, ro.Length);

            new Rml3Helper(CSVProcessingType.ExternalLibraryProcessing).applyRMLOverrides(F("positions3.rml"), "SecId", ro);
            XDocument rml3 = XDocument.Load(F("positions3.rml"));
            XElement bondA = rml3.Root.Elements("bond").First();
            Assert.Equal("5.25", (string)bondA.Element("coupon"));
            Assert.Equal("rating", (string)bondA.XPathSelectElement("rmlFieldList/rmlField[@op='add']/rmlFieldName"));
            Assert.Equal("AA", (string)bondA.XPathSelectElement("rmlFieldList/rmlField/rmlFieldValue"));
            Assert.Null(rml3.Root.Elements("bond").Last().Element("coupon"));

            new Rml4Helper().applyRMLOverrides("RML4Sec", F("positions4a.rml"), "SecId", ro);
            XDocument rml4 = XDocument.Load(F("positions4a.rml"));
            Assert.Equal("5.25", (string)rml4.XPathSelectElement("/positionInformation/securityList/bond/calibratedModel/bondModel/coupon"));
            Assert.Equal("AA", (string)rml4.XPathSelectElement("//calibratedModel/bondModel/rmlFieldList/rmlField/rmlFieldValue"));
        }

        [Fact]
        public void Rml4PositionFilesCombineByHoldingGroup()
        {
            new Rml4Helper().combineRMLPositions(folder, "positions4*.rml", F("combined.xml"));

            XDocument combined = XDocument.Load(F("combined.xml"));
            Assert.Equal(2, combined.XPathSelectElements("/positionInformation/securityList/*").Count());
            Assert.Equal(new[] { "Fund A", "Fund B" }, combined.XPathSelectElements("//holdingGroup/holdingGroupName").Select(e => e.Value));
            Assert.Equal(new[] { "AAA", "CCC" }, combined.XPathSelectElements("//holdingGroup[holdingGroupName='Fund A']/holdingList/holding/positionId").Select(e => e.Value).OrderBy(v => v));
        }

        [Fact]
        public void Rml4HoldingsGoToCsvAndBack()
        {
            Rml4Helper rh4 = new Rml4Helper();
            rh4.RML4toCSVHoldings(F("positions4a.rml"), F("holdings.csv"));
            Assert.Equal(new[] { "holdingGroupName,holdingType,positionName,positionId,quantity,CB_Desk", "Fund A,holding,Bond A,AAA,100,Rates" }, Lines("holdings.csv"));

            rh4.CSVtoRML4(F("holdings.csv"), F("holdings.rml"));
            rh4.RML4toCSVHoldings(F("holdings.rml"), F("holdings2.csv"));
            Assert.Equal(Lines("holdings.csv"), Lines("holdings2.csv"));
        }

        [Fact]
        public void Rml4PositionLogBecomesAnEnrichedCsv()
        {
            // As RSLogUtility's LoadPositionLog_XML with an issue map runs it.
            using (Stream issueMap = File.OpenRead(F("SOLRETORIssuesMap.csv")))
                new Rml4Helper().ProcessPositionLog(F("positionlog.xml"), F("positionlog.csv"), issueMap, false);

            string[] lines = Lines("positionlog.csv");
            string[] header = lines[0].Split(',');
            Assert.Equal(3, lines.Length);
            Assert.Contains("Desk", header);
            Assert.DoesNotContain("HldCustomBucket1", header);
            Func<int, string, string> field = (line, column) => lines[line].Split(',')[Array.IndexOf(header, column)];

            Assert.Equal("\"OK\"", field(1, "HldStatus"));
            Assert.Equal("\"Bond A 4% 2030\"", field(1, "CB_MIRINOPositionDescription"));
            Assert.Equal("\"Rates\"", field(1, "Desk"));
            Assert.Equal("\"USD\"", field(1, "securityCurrency"));
            Assert.Equal("SUCCESS", field(1, "SOLRETOR_Status"));
            Assert.Equal("\"ERROR\"", field(2, "HldStatus"));
            Assert.Equal("FAILURE", field(2, "SOLRETOR_Status"));
            Assert.Equal("101", field(2, "SOLRETOR_IssueID"));
            Assert.Equal("Security not found", field(2, "SOLRETOR_Issue"));
        }

        [Fact]
        public void MultiSecurityPositionLogIsDetectedAndProxyToCashFails()
        {
            string csv;
            using (Stream log = new MemoryStream(File.ReadAllBytes(F("positionlogms.xml"))))
            using (Stream issueMap = File.OpenRead(F("SOLRETORIssuesMap.csv")))
                csv = new Rml4Helper().ProcessPositionLog(log, issueMap);

            string[] lines = csv.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            string[] header = lines[0].Split(',');
            string[] row = lines[1].Split(',');
            Assert.Equal("\"WARN\"", row[Array.IndexOf(header, "HldStatus")]);
            Assert.Equal("\"Fund B\"", row[Array.IndexOf(header, "HoldingGroupName")]);
            Assert.Equal("FAILURE", row[Array.IndexOf(header, "SOLRETOR_Status")]);
            Assert.Equal("0.2", row[Array.IndexOf(header, "SOLRETOR_ConfLevel_RMTranslate")]);
        }

        [Fact]
        public void Rml3PositionLogCsvIsCleanedAndEnriched()
        {
            // As RSLogUtility's LoadPositionLog_CSV runs it.
            using (Stream issueMap = File.OpenRead(F("SOLRETORIssuesMap.csv")))
                new Rml3Helper(CSVProcessingType.ExternalLibraryProcessing).processPositionLogCSV(F("positionlog3.csv"), F("log3.csv"), issueMap);

            Assert.Equal(new[]
            {
                "Status Level,Issue Message,Proxy Message,Position,SOLRETOR_Status,SOLRETOR_IssueID,SOLRETOR_Issue,SOLRETOR_ConfLevel_RMTranslate,SOLRETOR_IssueDetail1,SOLRETOR_IssueDetail2,SOLRETOR_IssueDetail3,SOLRETOR_IssueDetail4,SOLRETOR_IssueDetail5",
                "ERROR,Security not found,,Bond B,FAILURE,101,Security not found,0,Security not found,,,,",
                "WARN,,Proxied to cash,Equity C,FAILURE,-1,Unkown Issue Type,0.2,,,,,",
            }, Lines("log3.csv"));
        }

        [Fact]
        public void RiskResultsPnLAndStatisticsGoToCsv()
        {
            Rml4Helper rh4 = new Rml4Helper();
            rh4.ProcessRiskResultsPnL(F("riskresults.xml"), F("pnl.csv"), true);
            Assert.Equal(new[]
            {
                "\"valuationSpecName\",\"positionId\",\"simulatedReturnsName\",\"simulatedReturnsValue\"",
                "\"Base\",\"AAA\",\"S1\",\"0.1\"",
                "\"Base\",\"AAA\",\"S2\",\"-0.2\"",
            }, Lines("pnl.csv"));

            rh4.ProcessRiskResultsStatistics(F("riskresults.xml"), F("stats.csv"), true);
            string[] stats = Lines("stats.csv");
            Assert.Equal("\"valuationSpecName\",\"baseBenchmarkPairName\",\"statisticName\",\"drilldownName\",\"positionName\",\"positionId\",\"resultValue\",\"customBucket\",\"customDimensionName\",\"customBucketValue\"", stats[0]);
            Assert.Equal("\"Base\",\"Fund A\",\"Rating:Moody\",\"Total\",\"Desk\",\"Rates\",\"Aa1\",\"\",\"\",\"\"", stats[1]);
            Assert.Equal("\"Base\",\"Fund A\",\"VaR\",\"Total\",\"Bond A\",\"AAA\",\"12.5\",\"\",\"\",\"\"", stats[2]);
        }

        /// <summary>
        /// A one-sheet workbook: Name/Amount in A1:B3 and the report date's Excel serial number in
        /// D1.
        /// </summary>
        internal static void WriteWorkbook(string path)
        {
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
                workbookPart.Workbook.AppendChild(new Sheets(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Sheet1" }));
            }
        }

        [Fact]
        public void ExcelReportDateComesFromTheConfiguredCell()
        {
            WriteWorkbook(F("report.xlsx"));

            // As EldaNix's GetExcelReportDate runs it.
            Assert.Equal(20240105, new ExcelHelper(F("report.xlsx"), F("RSExcel.Config.xml")).GetReportDate());
        }

        [Fact]
        public void ExcelSheetsAreReadThroughOleDbIntoCsv()
        {
            WriteWorkbook(F("report.xlsx"));

            // As EldaNix's TransformExcelSource runs it: each sheet over its configured range.
            DataSet ds = new ExcelHelper(F("report.xlsx"), F("RSExcel.Config.xml")).ReadExcelFile();
            foreach (DataTable t in ds.Tables)
                RSCSVHelper.DataTableToCSV(t, Path.Combine(folder, t.TableName + ".csv"), true);

            Assert.Equal(new[] { "\"Name\",\"Amount\"", "\"Alpha\",\"10\"", "\"Beta\",\"20.5\"" }, Lines("Sheet1$.csv"));
            Assert.Equal(typeof(double), ds.Tables["Sheet1$"].Columns["Amount"].DataType);
        }

        [Fact]
        public void TableauParameterIsUpdated()
        {
            new TableauXMLHelper().UpdateTableauParameter(F("workbook.twb"), "datasources/datasource/column[@name='[Report Date]']", "value", "#2024-01-05#");

            Assert.Equal("#2024-01-05#", (string)XDocument.Load(F("workbook.twb")).XPathSelectElement("//column").Attribute("value"));
        }

        [Fact]
        public void XsdOverridesApplyFromTheCsv()
        {
            XsdHelper xh = new XsdHelper();
            xh.applyXsdOverrides(F("cdml.xsd"), F("cdml.out.xsd"), xh.getXsdOverridesFromCSV_Default(F("xsdoverrides.csv")));

            XNamespace xsd = "http://www.w3.org/2001/XMLSchema";
            XElement sequence = XDocument.Load(F("cdml.out.xsd")).Root.Element(xsd + "complexType").Element(xsd + "sequence");
            Assert.Equal("5", (string)sequence.Elements().First().Attribute("maxOccurs"));
            Assert.Equal("desk", (string)sequence.Elements().Last().Attribute("name"));
            Assert.Equal("CHF", (string)XDocument.Load(F("cdml.out.xsd")).Descendants(xsd + "enumeration").Single().Attribute("value"));
        }

        [Fact]
        public void GdfSeriesAreGeneratedFromTheMap()
        {
            // GDFConfiguration reads GDF.Config.xml from the current directory when the common
            // application-data folder has none.
            string config = Path.Combine(Directory.GetCurrentDirectory(), "GDF.Config.xml");
            File.Copy(F("GDF.Config.xml"), config, true);
            try
            {
                // As EldaNix's GenerateCustomSeries runs it.
                GdfHelper gh = new GdfHelper();
                gh.GetMapConfig(F("MarketData.config.xml"));
                gh.GenerateCustomSeries("20240105", F("market.csv"), folder);
            }
            finally
            {
                File.Delete(config);
            }

            Assert.Equal(new[]
            {
                "Meta\tIRCurve\tUSD_Curve\tCurrency\tUSD",
                "Obs\tIRCurve\tUSD_Curve\tRate\t1Y\t20240105\t4.5",
                "Obs\tIRCurve\tUSD_Curve\tRate\t2Y\t20240105\t4.2",
            }, Lines("20240105.acme.ircurve.gdf"));
        }
    }
}
