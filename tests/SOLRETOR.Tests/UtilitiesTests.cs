/*
 * Runs three console utilities end to end from xUnit tests and checks the files they leave behind.
 * Each test gets a fresh temporary folder seeded with fixture files; the constructor creates it
 * and Dispose removes it. Tests go through Text, Rml or Log into Run, which makes the folder the
 * process's current directory, calls Runner.InDomain, asserts the exit code and then restores the
 * directory. The tests then read the produced CSV or XML back and compare it with expected lines
 * or XPath values.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// The console utilities RSTextUtility, RSRmlUtility and RSLogUtility, each run through its
    /// Program.Run (the work after the licence check) in an application domain of its own that reads
    /// the program's .exe.config and starts with its statics fresh, as a new process would. The
    /// working folder is a copy of Data/MidaDor and Data/Utilities.
    /// </summary>
    public class UtilitiesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so the Guid gives each test its own
        /// folder; the "N" format is 32 hex digits with no hyphens.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "solretor-utilities-" + Guid.NewGuid().ToString("N"));

        public UtilitiesTests()
        {
            Directory.CreateDirectory(folder);
            // Only top-level files are copied, taken from Data under the test binaries' base
            // directory. File.Copy does not overwrite, so a name present in both data folders
            // would throw here.
            foreach (string data in new[] { "MidaDor", "Utilities" })
                foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", data)))
                    File.Copy(file, F(Path.GetFileName(file)));
        }

        public void Dispose()
        {
            // The delete is recursive, so it also removes the subfolders and the appdata tree that
            // some tests create.
            Directory.Delete(folder, true);
        }

        private string F(string name)
        {
            return Path.Combine(folder, name);
        }

        /// <summary>
        /// ReadAllLines does not return an empty element for a trailing newline, so expected arrays
        /// list only real rows.
        /// </summary>
        private string[] Lines(string name)
        {
            return File.ReadAllLines(F(name));
        }

        /// <summary>
        /// Runs the program in the working folder, asserts its exit code and returns what it printed.
        /// </summary>
        private string Run(string program, int exitCode, params string[] args)
        {
            string output;
            string currentDirectory = Environment.CurrentDirectory;
            // The current directory belongs to the whole process, so the utility in the other
            // domain also sees the folder; this is how files it finds by relative path, such as
            // XHolidays.csv or the issue map, resolve to the copies.
            Environment.CurrentDirectory = folder;
            try
            {
                // What the program printed becomes the failure message, so a wrong exit code shows
                // the program's own output.
                Assert.True(Runner.InDomain(program, args, out output) == exitCode, output);
            }
            finally
            {
                // Restored in finally so a failed assertion does not leave the process inside a
                // folder that Dispose is about to delete.
                Environment.CurrentDirectory = currentDirectory;
            }
            return output;
        }

        #region RSTextUtility

        private string Text(int exitCode, params string[] args)
        {
            return Run("RSTextUtility", exitCode, args);
        }

        [Fact]
        public void TextBatchConfigurationRunsItsStepsOverTheCsv()
        {
            Text(0, "BatchConfiguration", F("batch.xml"));

            Assert.Equal(new[] { "Region,Count", "AMER,2", "EMEA,1" }, Lines("batch.csv"));
        }

        [Fact]
        public void TextLookupDataAddsThePrefixedLookupColumn()
        {
            // Arguments are the main file's format and path, the lookup file's format and path,
            // the output, the key column, the looked-up column and the prefix. Delta's FR has no
            // match, so its row is kept with an empty last field.
            Text(0, "LookupData", "csv", F("people.csv"), "csv", F("countries.csv"), F("joined.csv"), "Country", "CountryName", "lk_");

            string[] lines = Lines("joined.csv");
            Assert.Equal("Id,Name,Country,Amount,lk_CountryName", lines[0]);
            Assert.Equal("1,Alpha,US,100,United States", lines[1]);
            Assert.Equal("4,Delta,FR,7,", lines[4]);
        }

        [Fact]
        public void TextLookupDataWithAllArgumentsReadsTheGivenDelimiter()
        {
            File.WriteAllText(F("people-semicolon.csv"), "Id;Country\n1;US\n");
            File.WriteAllText(F("countries-semicolon.csv"), "Country;CountryName\nUS;United States\n");
            // Two extra arguments follow the prefix, ";" and an empty string; the ";" delimiter is
            // used both to read the files and to write the output.
            Text(0, "LookupData", "csv", F("people-semicolon.csv"), "csv", F("countries-semicolon.csv"), F("joined.csv"), "Country", "CountryName", "lk_", ";", "");

            Assert.Equal(new[] { "Id;Country;lk_CountryName", "1;US;United States" }, Lines("joined.csv"));
        }

        [Fact]
        public void TextFilterDataKeepsTheMatchingRows()
        {
            Text(0, "FilterData", F("people.csv"), "Country", "US", F("filtered.csv"));

            Assert.Equal(new[] { "Id,Name,Country,Amount", "1,Alpha,US,100", "3,Gamma,US,5" }, Lines("filtered.csv"));
        }

        [Fact]
        public void TextSelectDataKeepsTheListedColumns()
        {
            // The column list is split on the "|" given as the last argument, and the output
            // follows the list's order, Country then Id, not the file's.
            Text(0, "SelectData", F("people.csv"), F("selected.csv"), "Country|Id", "|");

            Assert.Equal(new[] { "Country,Id", "US,1", "GB,2", "US,3", "FR,4" }, Lines("selected.csv"));
        }

        [Fact]
        public void TextGroupDataCountsPerValue()
        {
            Text(0, "GroupData", F("people.csv"), F("grouped.csv"), "Country");

            // Groups come out in first-seen order: the rows read US, GB, US, FR, which gives US 2,
            // GB 1, FR 1.
            Assert.Equal(new[] { "Country,Count", "US,2", "GB,1", "FR,1" }, Lines("grouped.csv"));
        }

        [Fact]
        public void TextUnionAppendsTheSecondFile()
        {
            Text(0, "Union", F("people.csv"), F("people2.csv"), F("union.csv"));

            // people.csv has a header and four rows and people2.csv a header and one row; six
            // lines means the second header is not repeated.
            Assert.Equal(6, Lines("union.csv").Length);
            Assert.Equal("5,Epsilon,US,1", Lines("union.csv")[5]);
        }

        [Fact]
        public void TextConcatenateColsAddsTheJoinedColumnInPlace()
        {
            // The file is rewritten in place, and the values are joined in the listed order with
            // "-": row 3 has Country US and Name Gamma, giving US-Gamma.
            Text(0, "ConcatenateCols", F("people.csv"), "Country,Name", "Key", "-");

            Assert.Equal("Id,Name,Country,Amount,Key", Lines("people.csv")[0]);
            Assert.Equal("3,Gamma,US,5,US-Gamma", Lines("people.csv")[3]);
        }

        [Fact]
        public void TextAddColWithT1SkipsTheWeekendAndTheWorkingFolderHolidays()
        {
            Func<DateTime, DateTime> weekdayBefore = day =>
            {
                // Steps back at least one day and keeps going past Saturday and Sunday, so a
                // Monday yields the previous Friday.
                do day = day.AddDays(-1); while (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday);
                return day;
            };
            DateTime holiday = weekdayBefore(DateTime.Today);
            // The previous weekday is declared a holiday in the working folder, so T_1 must skip
            // it as well. If today is Tuesday, the holiday is Monday and the expected date is the
            // Friday before.
            File.WriteAllText(F("XHolidays.csv"), "Date,Holiday\n" + holiday.ToString("yyyyMMdd") + ",Test holiday\n");

            Text(0, "AddCol", F("people2.csv"), "Date", "T_1");

            Assert.Equal(new[] { "Id,Name,Country,Amount,Date", "5,Epsilon,US,1," + weekdayBefore(holiday).ToString("yyyyMMdd") }, Lines("people2.csv"));
        }

        [Fact]
        public void TextMissingArgumentPrintsTheUsageAndFails()
        {
            // FilterData takes four arguments and only three are given, so the run must return -1
            // and print the usage.
            string output = Text(-1, "FilterData", F("people.csv"), "Country");

            Assert.Contains("Wrong number of arguments", output);
            Assert.Contains("Usage: RSTextUtility.exe FilterData", output);
        }

        #endregion

        #region RSRmlUtility

        private string Rml(int exitCode, params string[] args)
        {
            return Run("RSRmlUtility", exitCode, args);
        }

        private string Value(string file, string xpath)
        {
            // The explicit string cast yields the element's text, or null when the XPath matches
            // nothing, so a missing node shows up as an inequality rather than an exception.
            return (string)XDocument.Load(F(file)).XPathSelectElement(xpath);
        }

        [Fact]
        public void RmlModifyAppliesTheCsvOverridesToRml3SecuritiesAndHoldings()
        {
            Rml(0, "modifyRML3", "Default", "SecId", F("positions3.rml"), F("overrides.csv"));
            Rml(0, "modifyRML4Sec", "Default", "SecId", F("positions4a.rml"), F("overrides.csv"));
            // This step runs on the file that modifyRML4Sec has just updated, keying holdings by
            // Desk with the holding overrides. The expected 5.25 and 250 are the values from the
            // override files.
            Rml(0, "modifyRML4Hld", "Default", "Desk", F("positions4a.rml"), F("hldoverrides.csv"));

            Assert.Equal("5.25", Value("positions3.rml", "/positions/bond[positionName='Bond A']/coupon"));
            Assert.Equal("5.25", Value("positions4a.rml", "//securityList/bond/calibratedModel/bondModel/coupon"));
            Assert.Equal("250", Value("positions4a.rml", "//holdingList/holding/quantity"));
        }

        [Fact]
        public void RmlModifyPassesOverAPositionWithoutCustomBuckets()
        {
            XDocument rml3 = XDocument.Load(F("positions3.rml"));
            // An empty cash element is put ahead of the bonds in both files, so the commands must
            // pass over an element with no children and still reach the bond after it.
            rml3.Root.AddFirst(new XElement("cash"));
            rml3.Save(F("positions3.rml"));
            XDocument rml4 = XDocument.Load(F("positions4a.rml"));
            rml4.Root.Element("securityList").AddFirst(new XElement("cash"));
            rml4.Save(F("positions4a.rml"));

            Rml(0, "modifyRML3", "Default", "SecId", F("positions3.rml"), F("overrides.csv"));
            Rml(0, "modifyRML4Sec", "Default", "SecId", F("positions4a.rml"), F("overrides.csv"));

            Assert.Equal("5.25", Value("positions3.rml", "/positions/bond[positionName='Bond A']/coupon"));
            Assert.Equal("5.25", Value("positions4a.rml", "//securityList/bond/calibratedModel/bondModel/coupon"));
        }

        [Fact]
        public void RmlCombinePositionsJoinsTheMatchingFiles()
        {
            // The copy makes positions3*.rml match two identical files; four bonds in the combined
            // file means each contributes its two. The output names begin with "combined", so they
            // do not match the patterns.
            File.Copy(F("positions3.rml"), F("positions3b.rml"));
            Rml(0, "CombinePositions_RML3", folder, "positions3*.rml", F("combined3.xml"));
            Rml(0, "CombinePositions_RML4", folder, "positions4*.rml", F("combined4.xml"));

            Assert.Equal(4, XDocument.Load(F("combined3.xml")).Root.Elements("bond").Count());
            XDocument rml4 = XDocument.Load(F("combined4.xml"));
            // positions4a and positions4b together yield the groups Fund A and Fund B, with Fund A
            // holding two holdings.
            Assert.Equal(new[] { "Fund A", "Fund B" }, rml4.XPathSelectElements("//holdingGroup/holdingGroupName").Select(e => e.Value));
            Assert.Equal(2, rml4.XPathSelectElements("//holdingGroup[holdingGroupName='Fund A']/holdingList/holding").Count());
        }

        [Fact]
        public void RmlRiskResultsPnLAndStatsGoToCsv()
        {
            Rml(0, "ProcessRiskResultsPnL", F("riskresults.xml"), F("pnl.csv"));
            Rml(0, "ProcessRiskResultsStats", F("riskresults.xml"), F("stats.csv"));

            // Every field in both outputs is double-quoted. Index 2 is the second data row, after
            // the header.
            Assert.Equal("\"Base\",\"AAA\",\"S2\",\"-0.2\"", Lines("pnl.csv")[2]);
            Assert.Equal("\"Base\",\"Fund A\",\"VaR\",\"Total\",\"Bond A\",\"AAA\",\"12.5\",\"\",\"\",\"\"", Lines("stats.csv")[2]);
        }

        [Fact]
        public void RmlDeleteHoldingGroupRemovesOnlyThatGroup()
        {
            Rml(0, "deleteHoldingGroup", F("holdinggroups4.rml"), "Fund A");

            // The file is changed in place, and the groups that remain keep their original order.
            Assert.Equal(new[] { "Fund B", "Fund C" }, XDocument.Load(F("holdinggroups4.rml")).XPathSelectElements("//holdingGroupName").Select(e => e.Value));
        }

        [Fact]
        public void RmlHelpPrintsTheUsageAndRunsNothing()
        {
            string before = File.ReadAllText(F("positions4b.rml"));

            // "/H" follows otherwise valid arguments; the run still exits with 0, and the
            // unchanged text proves that the delete did not run.
            string output = Rml(0, "deleteHoldingGroup", F("positions4b.rml"), "Fund A", "/H");

            Assert.Contains("Usage: RSRmlUtility.exe commandName", output);
            Assert.Equal(before, File.ReadAllText(F("positions4b.rml")));
        }

        [Fact]
        public void RmlMissingArgumentPrintsTheUsageAndFails()
        {
            string output = Rml(-1, "modifyRML3", "Default", "SecId", F("positions3.rml"));

            Assert.Contains("Wrong number of arguments", output);
            Assert.Contains("Usage: RSRmlUtility.exe modifyRML3", output);
        }

        #endregion

        #region RSLogUtility

        private string Log(int exitCode, params string[] args)
        {
            return Run("RSLogUtility", exitCode, args);
        }

        [Fact]
        public void LogPositionLogCsvIsEnrichedFromTheWorkingFolderIssueMap()
        {
            Log(0, "LoadPositionLog_CSV", F("positionlog3.csv"), F("log3.csv"));

            // The code 101 and its message come from the issue map copied into the working folder,
            // which the utility finds through the current directory.
            Assert.Equal("ERROR,Security not found,,Bond B,FAILURE,101,Security not found,0,Security not found,,,,", Lines("log3.csv")[1]);
        }

        [Fact]
        public void LogPositionLogsOfAFolderAreAllEnrichedFromTheEditorsIssueMap()
        {
            // -d4: the issue map that the editor's settings name, under the user's application data;
            // the working folder has none.
            string appData = F("appdata");
            Directory.CreateDirectory(Path.Combine(appData, "SelvoTia", "Settings"));
            new XElement("SynoLinSettings", new XElement("CommonConfiguration", new XElement("SOLRETORIssuesMapPath", F("map.csv"))))
                .Save(Path.Combine(appData, "SelvoTia", "Settings", "SynoLinSettingsRML4.xml"));
            // After the rename, no issue map has its usual name, so enrichment can succeed only by
            // following the path in the settings file.
            File.Move(F("SOLRETORIssuesMap.csv"), F("map.csv"));
            foreach (string sub in new[] { "day1", "day2" })
            {
                Directory.CreateDirectory(F(sub));
                // The same log goes into two subfolders. Five lines are a header plus the two rows
                // per copy, and the 101 code appears once per copy.
                File.Copy(F("positionlog.xml"), Path.Combine(F(sub), "positionlog.xml"));
            }

            string xdgDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // Environment variables are process-wide, so the utility in the other domain resolves
            // the user's data folder under appData; the old value is restored in finally even if
            // the run fails.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", appData);
            string output;
            try
            {
                output = Log(0, "LoadPositionLogs_XML", folder, F("logs.csv"), "-d4");
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", xdgDataHome);
            }

            // Checking the printed text as well as the exit code makes a file that was not
            // processed fail the test.
            Assert.DoesNotContain("Unable to process file", output);
            string[] lines = Lines("logs.csv");
            Assert.Equal(5, lines.Length);
            Assert.Equal(2, lines.Count(line => line.Contains(",101,Security not found")));
        }

        [Fact]
        public void LogPositionLogXmlBecomesAnEnrichedCsv()
        {
            Log(0, "LoadPositionLog_XML", F("positionlog.xml"), F("log.csv"));

            string[] lines = Lines("log.csv");
            Assert.Equal(3, lines.Length);
            // Unlike the CSV-sourced log, this output quotes its fields, so ERROR appears with
            // quotes.
            Assert.Contains("\"ERROR\"", lines[2]);
            Assert.Contains(",101,Security not found", lines[2]);
        }

        [Fact]
        public void LogMSPositionLogXmlBecomesAnEnrichedCsv()
        {
            Log(0, "LoadMSPositionLog_XML", F("positionlogms.xml"), F("logms.csv"));

            string[] lines = Lines("logms.csv");
            // A header and one row; the row names Fund B with a FAILURE status.
            Assert.Equal(2, lines.Length);
            Assert.Contains("\"Fund B\"", lines[1]);
            Assert.Contains("FAILURE", lines[1]);
        }

        [Fact]
        public void LogMissingArgumentPrintsTheUsageAndFails()
        {
            // LoadPositionLog_CSV needs an output path as well, so this call must fail with -1.
            string output = Log(-1, "LoadPositionLog_CSV", F("positionlog3.csv"));

            Assert.Contains("Wrong number of arguments", output);
            Assert.Contains("Usage: RSLogUtility.exe LoadPositionLog_CSV", output);
        }

        #endregion

        /// <summary>
        /// Calls a utility's Program.Run inside a fresh application domain configured by its
        /// .exe.config, catching what it writes to the console.
        /// </summary>
        public sealed class Runner : MarshalByRefObject
        {
            /// <summary>
            /// Runs in the new domain because the instance was created there. Console is static per
            /// domain, so redirecting it here does not touch the test runner's console.
            /// </summary>
            public int Call(string program, string[] args, out string output)
            {
                StringWriter console = new StringWriter();
                Console.SetOut(console);
                // Any program name other than the first two goes to RSLogUtility.
                int exitCode = program == "RSTextUtility" ? RSTextUtility.Program.Run(args)
                    : program == "RSRmlUtility" ? RSRmlUtility.Program.Run(args)
                    : RSLogUtility.Program.Run(args);
                output = console.ToString();
                return exitCode;
            }

            public static int InDomain(string program, string[] args, out string output)
            {
                string bin = AppDomain.CurrentDomain.BaseDirectory;
                // ApplicationBase points to the test binaries so the utility assemblies load from
                // there, and ConfigurationFile makes that program's .exe.config the domain's
                // configuration.
                AppDomain domain = AppDomain.CreateDomain(program, null,
                    new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = Path.Combine(bin, program + ".exe.config") });
                try
                {
                    // Runner derives from MarshalByRefObject, so this returns a proxy: Call
                    // executes in the new domain and the output string is copied back.
                    Runner runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
                    return runner.Call(program, args, out output);
                }
                finally
                {
                    // Unloading in finally discards the utility's statics even when Run throws;
                    // the exception still reaches the test.
                    AppDomain.Unload(domain);
                }
            }
        }
    }
}
