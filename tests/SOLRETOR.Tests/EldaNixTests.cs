/*
 * Runs EldaNix's commands against copies of sample files and checks the files and console output
 * they produce. The constructor gathers the sample files into a temporary folder unique to the
 * test instance, and Dispose deletes it; F and Lines resolve names inside that folder. Most tests
 * go through Run, which has Runner call Program.Run in a new domain, returns its captured output
 * and compares its exit code with the one expected. RunInProcess covers what a domain cannot: it
 * compiles a small host once per folder and starts it under mono. MainStopsAtTheLicenceCheck
 * starts EldaNix.exe itself.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.CSharp;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// EldaNix's commands through Program.Run, the work after the licence check, on copies of the
    /// files of Data/MidaDor and Data/EldaNix. Each run has an application domain of its own that
    /// reads EldaNix.exe.config and starts with the program's statics fresh, in the folder of the
    /// copies (XHolidays.csv, GDF.Config.xml and SOLRETORIssuesMap.csv are read from there).
    /// </summary>
    public class EldaNixTests : IDisposable
    {
        /// <summary>
        /// The test binaries folder, holding EldaNix.exe, its .config and the Data sample folders.
        /// </summary>
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// A new name per test instance, so tests never share files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "EldaNixTests_" + Guid.NewGuid().ToString("N"));

        public EldaNixTests()
        {
            Directory.CreateDirectory(dir);
            // Both sample sets land in one flat folder; a name present in both would make
            // File.Copy throw, as it does not overwrite.
            foreach (string file in Directory.GetFiles(Path.Combine(Bin, "Data", "MidaDor")).Concat(Directory.GetFiles(Path.Combine(Bin, "Data", "EldaNix"))))
                File.Copy(file, F(Path.GetFileName(file)));
        }

        public void Dispose()
        {
            // Recursive, so the subfolders and outputs the tests create go too.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void MainStopsAtTheLicenceCheck()
        {
            // Started under mono, EldaNix.exe goes through Main and its licence check rather than
            // straight to Program.Run.
            Process exe = Start(dir, Path.Combine(Bin, "EldaNix.exe"), "GetPriorBusinessDate");
            // Output is read to the end before WaitForExit, so a full pipe cannot block the child
            // while the test waits.
            Assert.Equal("The current license key does not support this utility. Please contact TalsaVel.", exe.StandardOutput.ReadToEnd().Trim());
            exe.WaitForExit();
            // The process-level exit code is a single byte, checked here as 255.
            Assert.Equal(255, exe.ExitCode);
        }

        [Fact]
        public void GetPriorBusinessDateEndsTheProcessWithTheDate()
        {
            // Monday 1 January 2024 and Monday 25 December 2023 are holidays in XHolidays.csv.
            Assert.Equal(20231229, RunInProcess("GetPriorBusinessDate", "20240102", "T-1"));
            // T_LBD from Monday 25 December 2023, a holiday, goes back to Friday 22 December.
            Assert.Equal(20231222, RunInProcess("GetPriorBusinessDate", "20231225", "T_LBD"));
            // With no offset argument, 4 January 2024 gives the business day before, 3 January.
            Assert.Equal(20240103, RunInProcess("GetPriorBusinessDate", "20240104"));
        }

        [Fact]
        public void GetExcelReportDateChecksTheExcelLicence()
        {
            // MidaDorTests.WriteWorkbook writes the workbook the Excel commands read.
            MidaDorTests.WriteWorkbook(F("report.xlsx"));

            // The command stops with -1 and the licence message, even though the workbook and its
            // configuration are present.
            Assert.Contains("The current license key does not support this utility.", Run(-1, "GetExcelReportDate", F("report.xlsx"), F("RSExcel.Config.xml")));
        }

        [Fact]
        public void ProcessRiskResultsPnLWritesTheSimulatedReturns()
        {
            // "Unknown Mode" in the output would mean the command name was not recognised.
            Assert.DoesNotContain("Unknown Mode", Run(0, "ProcessRiskResultsPnL", F("riskresults.xml"), F("pnl.csv")));
            // Index 2 is the third line of pnl.csv; every value is written in quotes.
            Assert.Equal("\"Base\",\"AAA\",\"S2\",\"-0.2\"", Lines("pnl.csv")[2]);
        }

        [Fact]
        public void ProcessRiskResultsStatsWritesTheStatistics()
        {
            Assert.DoesNotContain("Unknown Mode", Run(0, "ProcessRiskResultsStats", F("riskresults.xml"), F("stats.csv")));
            Assert.Equal("\"Base\",\"Fund A\",\"VaR\",\"Total\",\"Bond A\",\"AAA\",\"12.5\",\"\",\"\",\"\"", Lines("stats.csv")[2]);
        }

        [Fact]
        public void LookupDataAddsThePrefixedColumn()
        {
            // Source type and file, look-up type and file, output, key column, value column and
            // prefix; a row whose key has no match, Delta with FR, gets an empty lk_Region.
            Run(0, "LookupData", "csv", F("people.csv"), "csv", F("countries.csv"), F("joined.csv"), "Country", "Region", "lk_");

            // LookupData turns the quoting of values holding the delimiter off.
            Assert.Equal(new[] { "Id,Name,Country,Amount,lk_Region", "1,Alpha,US,100,AMER", "2,Beta, Ltd,GB,20,EMEA", "3,Gamma,US,5,AMER", "4,Delta,FR,7," }, Lines("joined.csv"));
        }

        [Fact]
        public void FilterDataWritesOverTheInputAndKeepsACopyInTheBackupFolder()
        {
            // Created before the run; it is outside the test folder, so Dispose does not remove
            // it.
            string backup = "/tmp/EldaNix/Backup";
            Directory.CreateDirectory(backup);
            // The original lines, read before the filter overwrites the file, to compare with the
            // backup copy.
            string[] people = Lines("people.csv");

            // In a process of its own, where the settings are read from EldaNix.exe.config.
            Assert.Equal(0, RunInProcess("FilterData", F("people.csv"), "Country", "US"));

            // Only the US rows remain, written back over people.csv itself.
            Assert.Equal(new[] { "Id,Name,Country,Amount", "1,Alpha,US,100", "3,Gamma,US,5" }, Lines("people.csv"));
            Assert.Equal(people, File.ReadAllLines(Path.Combine(backup, "people.csv")));
        }

        [Fact]
        public void SelectDataKeepsTheListedColumns()
        {
            // The column list uses the separator given last, |, and the output keeps the listed
            // order, Country before Id.
            Run(0, "SelectData", F("people.csv"), F("selected.csv"), "Country|Id", "|");

            Assert.Equal(new[] { "Country,Id", "US,1", "GB,2", "US,3", "FR,4" }, Lines("selected.csv"));
        }

        [Fact]
        public void GroupDataCountsTheRecordsPerValue()
        {
            // Group column, name of the count column and delimiter; groups appear in order of
            // first occurrence: US, GB, FR.
            Run(0, "GroupData", F("people.csv"), F("grouped.csv"), "Country", "Count", ",");

            Assert.Equal(new[] { "Country,Count", "US,2", "GB,1", "FR,1" }, Lines("grouped.csv"));
        }

        [Fact]
        public void UnionAppendsTheSecondFile()
        {
            Run(0, "Union", F("people.csv"), F("people2.csv"), F("union.csv"));

            Assert.Equal(6, Lines("union.csv").Length);
            // Index 5 is the sixth and last line, the record from people2.csv.
            Assert.Equal("5,Epsilon,US,1", Lines("union.csv")[5]);
        }

        [Fact]
        public void ConcatenateColsAddsTheJoinedColumn()
        {
            // Key joins Country and Name with "-" in the listed order, e.g. US-Alpha, and is
            // written into people.csv in place.
            Run(0, "ConcatenateCols", F("people.csv"), "Country,Name", "Key", "-");

            Assert.Equal("Id,Name,Country,Amount,Key", Lines("people.csv")[0]);
            Assert.Equal("1,Alpha,US,100,US-Alpha", Lines("people.csv")[1]);
        }

        [Fact]
        public void AddColAddsTheValueToEveryRecord()
        {
            // In place as well; the header is skipped because only records carry the value.
            Run(0, "AddCol", F("people.csv"), "Source", "EldaNix");

            Assert.All(Lines("people.csv").Skip(1), line => Assert.EndsWith(",EldaNix", line));
        }

        [Fact]
        public void TransformExcelSourceWritesEachSheetToCsv()
        {
            MidaDorTests.WriteWorkbook(F("report.xlsx"));
            // The output folder has to exist before the command writes into it.
            Directory.CreateDirectory(F("out"));

            // Each sheet is written to out as its sheet name with $ and .csv appended, every value
            // quoted.
            Run(0, "TransformExcelSource", F("report.xlsx"), F("RSExcel.Config.xml"), F("out"));

            Assert.Equal(new[] { "\"Name\",\"Amount\"", "\"Alpha\",\"10\"", "\"Beta\",\"20.5\"" }, File.ReadAllLines(Path.Combine(F("out"), "Sheet1$.csv")));
        }

        [Fact]
        public void CreateMetaFileFromTemplateFillsThePlaceholders()
        {
            // Reads the template and Meta.Config.xml and writes meta.xml with the placeholders
            // filled.
            Run(0, "CreateMetaFileFromTemplate", F("metatemplate.xml"), F("meta.xml"), F("Meta.Config.xml"));

            XElement meta = XDocument.Load(F("meta.xml")).Root;
            Assert.Equal("Fund B", (string)meta.Element("fundName"));
            Assert.Equal("20240105", (string)meta.Element("asOfDate"));
            Assert.Equal("SOLRETOR", (string)meta.Element("source"));
        }

        [Fact]
        public void GenerateCustomSeriesWritesTheGdfFileOfTheMap()
        {
            // The output folder has to exist before the command writes into it.
            Directory.CreateDirectory(F("out"));

            // Date, output folder and map; the map names the source, market.csv in this folder.
            Run(0, "GenerateCustomSeries", "20240105", F("out"), F("MarketData.config.xml"));

            // The file name is built from the date; lines are tab-separated, one Meta line
            // followed by one Obs line per tenor.
            Assert.Equal(new[]
            {
                "Meta\tIRCurve\tUSD_Curve\tCurrency\tUSD",
                "Obs\tIRCurve\tUSD_Curve\tRate\t1Y\t20240105\t4.5",
                "Obs\tIRCurve\tUSD_Curve\tRate\t2Y\t20240105\t4.2",
            }, File.ReadAllLines(Path.Combine(F("out"), "20240105.acme.ircurve.gdf")));
        }

        [Fact]
        public void UpdateDateParamTableauSetsTheDelimitedDate()
        {
            // The date becomes the value attribute of the column the path selects, written as
            // #yyyy-MM-dd#, e.g. 20240105 gives #2024-01-05#.
            Run(0, "UpdateDateParam_Tableau", "20240105", "datasources/datasource/column[@name='[Report Date]']", "value", F("workbook.twb"));

            Assert.Equal("#2024-01-05#", (string)XDocument.Load(F("workbook.twb")).XPathSelectElement("//column").Attribute("value"));
        }

        [Fact]
        public void ModifyCDMLXSDAppliesTheOverrides()
        {
            // The overrides in the CSV are applied to cdml.xsd and the result is written to a
            // separate file.
            Run(0, "ModifyCDMLXSD", F("xsdoverrides.csv"), F("cdml.xsd"), F("cdml.out.xsd"));

            XNamespace xsd = "http://www.w3.org/2001/XMLSchema";
            XDocument schema = XDocument.Load(F("cdml.out.xsd"));
            Assert.Equal("desk", (string)schema.Descendants(xsd + "element").Last().Attribute("name"));
            Assert.Equal("CHF", (string)schema.Descendants(xsd + "enumeration").Single().Attribute("value"));
        }

        [Fact]
        public void LoadPositionLogCsvEnrichesTheCleanedLog()
        {
            Run(0, "LoadPositionLog_CSV", F("positionlog3.csv"), F("log3.csv"));

            string[] lines = Lines("log3.csv");
            // A header plus two records.
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("Status Level,Issue Message,Proxy Message,Position,SOLRETOR_Status,SOLRETOR_IssueID,SOLRETOR_Issue,", lines[0]);
            Assert.StartsWith("ERROR,Security not found,,Bond B,FAILURE,101,Security not found,", lines[1]);
        }

        [Fact]
        public void LoadPositionLogsXmlReadsTheLogsOfTheSubfolders()
        {
            // Two subfolders, each with a copy of the same log, and a truncated XML that cannot be
            // parsed.
            Directory.CreateDirectory(F("logs/day1"));
            Directory.CreateDirectory(F("logs/day2"));
            File.Copy(F("positionlog.xml"), F("logs/day1/log.xml"));
            File.Copy(F("positionlog.xml"), F("logs/day2/log.xml"));
            File.WriteAllText(F("logs/day2/broken.xml"), "<translationLogs>");

            string output = Run(0, "LoadPositionLogs_XML", F("logs"), F("logs.csv"));

            // The broken file is reported and skipped, and the run still ends with 0.
            Assert.Contains("Unable to process file " + F("logs/day2/broken.xml"), output);
            // A header plus two records from each of the two good logs gives 1 + 2 × 2 = 5 lines.
            Assert.Equal(5, Lines("logs.csv").Length);
            Assert.Equal(2, Lines("logs.csv").Count(line => line.Contains(",FAILURE,101,Security not found,")));
        }

        [Fact]
        public void LoadPositionLogXmlWritesTheEnrichedLog()
        {
            Run(0, "LoadPositionLog_XML", F("positionlog.xml"), F("log.csv"));

            string[] lines = Lines("log.csv");
            // A header and two records, the second of them the failure.
            Assert.Equal(3, lines.Length);
            Assert.Contains(",FAILURE,101,Security not found,", lines[2]);
        }

        [Fact]
        public void LoadMSPositionLogXmlWritesTheEnrichedLog()
        {
            Run(0, "LoadMSPositionLog_XML", F("positionlogms.xml"), F("logms.csv"));

            string[] lines = Lines("logms.csv");
            // A header and one record.
            Assert.Equal(2, lines.Length);
            Assert.Contains("\"Fund B\"", lines[1]);
            Assert.Contains(",FAILURE,", lines[1]);
        }

        [Fact]
        public void ModifyRmlCommandsApplyTheOverridesInPlace()
        {
            // After the command: "Default", the key field, the RML file rewritten in place, and
            // the overrides CSV.
            Run(0, "modifyRML3", "Default", "SecId", F("positions3.rml"), F("overrides.csv"));
            Run(0, "modifyRML4Sec", "Default", "SecId", F("positions4a.rml"), F("overrides.csv"));
            // A second run on the same RML4 file, this time keyed by Desk with the holding
            // overrides, so both sets of changes must survive.
            Run(0, "modifyRML4Hld", "Default", "Desk", F("positions4a.rml"), F("hldoverrides.csv"));

            Assert.Equal("5.25", (string)XDocument.Load(F("positions3.rml")).Root.Element("bond").Element("coupon"));
            XDocument rml4 = XDocument.Load(F("positions4a.rml"));
            Assert.Equal("5.25", (string)rml4.XPathSelectElement("//securityList/bond/calibratedModel/bondModel/coupon"));
            Assert.Equal("200", (string)rml4.XPathSelectElement("//holdingList/holding/quantity"));
        }

        [Fact]
        public void CombinePositionsJoinTheRmlFiles()
        {
            // A folder and a file pattern; the combined file is written in the same folder under a
            // name the pattern does not match.
            Run(0, "CombinePositions_RML3", dir, "positions3*.rml", F("combined3.xml"));
            Run(0, "CombinePositions_RML4", dir, "positions4*.rml", F("combined4.xml"));

            Assert.Equal(2, XDocument.Load(F("combined3.xml")).Root.Elements("bond").Count());
            XDocument rml4 = XDocument.Load(F("combined4.xml"));
            Assert.Equal(2, rml4.XPathSelectElements("/positionInformation/securityList/*").Count());
            // Holding groups follow the order of the combined input files.
            Assert.Equal(new[] { "Fund A", "Fund B" }, rml4.XPathSelectElements("//holdingGroup/holdingGroupName").Select(e => e.Value));
        }

        [Fact]
        public void UnknownCommandEndsWithMinusOne()
        {
            // An unrecognised command prints "Unknown Mode." and returns -1.
            Assert.Contains("Unknown Mode.", Run(-1, "NoSuchCommand"));
        }

        private string F(string name)
        {
            return Path.Combine(dir, name);
        }

        private string[] Lines(string name)
        {
            return File.ReadAllLines(F(name));
        }

        private string Run(int exitCode, params string[] args)
        {
            string output;
            // A wrong exit code fails the test with the captured console output as the message.
            Assert.True(Runner.InDomain(dir, args, out output) == exitCode, output);
            return output;
        }

        private static Process Start(string folder, string exe, string arguments)
        {
            // UseShellExecute has to be false for standard output to be redirected for the caller
            // to read.
            return Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true });
        }

        /// <summary>
        /// Runs Program.Run in a process of its own, for GetPriorBusinessDate, which ends its
        /// process with Environment.Exit, and for the settings (Mono reads them from the entry
        /// assembly's .config, which an application domain of the tests lacks): a small host,
        /// reading a copy of EldaNix.exe.config, that prints the exit code when the process ends
        /// (the system keeps only its lowest byte) and returns it.
        /// </summary>
        private int RunInProcess(params string[] args)
        {
            // Compiled once per test folder; later calls in the same test reuse it.
            string host = F("EldaNixHost.exe");
            if (!File.Exists(host))
            {
                // The host loads EldaNix.exe from its first argument, invokes the non-public
                // static Program.Run with the rest and stores the result in ExitCode; the
                // ProcessExit handler prints ExitCode, so a code set by Environment.Exit is
                // printed as well.
                CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters(new[] { "System.Core.dll" }, host) { GenerateExecutable = true },
                    "using System; using System.Linq; using System.Reflection; static class Host { static void Main(string[] args) {" +
                    " AppDomain.CurrentDomain.ProcessExit += delegate { Console.WriteLine(Environment.ExitCode); };" +
                    " Environment.ExitCode = (int)Assembly.LoadFrom(args[0]).GetType(\"EldaNix.Program\").GetMethod(\"Run\", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args.Skip(1).ToArray() }); } }");
                Assert.False(compiled.Errors.HasErrors);
                // The host reads its settings from its own .config, so EldaNix.exe.config is
                // copied beside it under that name.
                File.Copy(Path.Combine(Bin, "EldaNix.exe.config"), host + ".config");
            }

            // Each argument is quoted, so one containing spaces stays a single argument.
            Process process = Start(dir, host, "\"" + Path.Combine(Bin, "EldaNix.exe") + "\" " + string.Join(" ", args.Select(arg => "\"" + arg + "\"")));
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // The last printed line is the full exit code, e.g. 20231229 for GetPriorBusinessDate.
            int exitCode = int.Parse(output.Trim().Split('\n').Last());
            // The process-level code keeps only the lowest byte, e.g. 20231229 & 0xFF is 61.
            Assert.Equal(exitCode & 0xFF, process.ExitCode);
            return exitCode;
        }

        /// <summary>
        /// Calls EldaNix's Program.Run inside a fresh application domain configured by
        /// EldaNix.exe.config, in the given folder, catching what it writes to the console.
        /// </summary>
        public sealed class Runner : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the new domain, so redirecting the console there leaves the test
            /// domain's console untouched.
            /// </summary>
            public int Call(string[] args, out string output)
            {
                StringWriter console = new StringWriter();
                Console.SetOut(console);
                int exitCode = EldaNix.Program.Run(args);
                output = console.ToString();
                return exitCode;
            }

            /// <summary>
            /// Runs the command in a domain created for this call and unloaded after it, so
            /// Program's statics never carry over between runs.
            /// </summary>
            public static int InDomain(string folder, string[] args, out string output)
            {
                AppDomain domain = AppDomain.CreateDomain("EldaNix", null,
                    new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = Path.Combine(Bin, "EldaNix.exe.config") });
                string currentDirectory = Environment.CurrentDirectory;
                // The current directory is process-wide; it is set for the run and restored in
                // finally.
                Environment.CurrentDirectory = folder;
                try
                {
                    // Runner derives from MarshalByRefObject, so this is a proxy: Call executes in
                    // the new domain and its output string comes back across.
                    Runner runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
                    return runner.Call(args, out output);
                }
                finally
                {
                    // Restored before unloading, so the directory is back even when Run throws.
                    Environment.CurrentDirectory = currentDirectory;
                    AppDomain.Unload(domain);
                }
            }
        }
    }
}
