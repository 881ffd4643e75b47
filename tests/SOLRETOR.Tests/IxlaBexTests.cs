/*
 * Runs the IxlaBex command-line program against a local WSGateway process and checks the console
 * output, exit code and written files for each action switch. A class fixture starts the gateway
 * once for all tests and kills it afterwards, so data uploaded in one run stays visible to later
 * runs, and distinct portfolio names and dates keep the tests apart. Each run creates a fresh
 * application domain configured with IxlaBex.exe.config, calls Program.Run or Main through a
 * Runner proxy with the console redirected to a string, then unloads the domain. Each test gets
 * its own temporary folder for logs and results, which is deleted on dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// IxlaBex's actions against the WSGateway stand-in (stubs/WSGateway, built to bin/WSGateway.exe at the
    /// repository root), which listens on the address that IxlaBex.exe.config names. Each run goes through
    /// Program.Run, the work after the licence check, in an application domain of its own that reads
    /// IxlaBex.exe.config and starts with the program's statics fresh, as a new process would.
    /// </summary>
    public class IxlaBexTests : IClassFixture<IxlaBexTests.WSGatewayStandIn>, IDisposable
    {
        /// <summary>
        /// Test data is read from the Data/IxlaBex folder beside the test binaries.
        /// </summary>
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "IxlaBex");
        private static readonly string Positions = Path.Combine(Data, "positions.rml");
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder name and
        /// files from different tests can't collide.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "IxlaBexTests_" + Guid.NewGuid().ToString("N"));

        public IxlaBexTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // A recursive delete removes every log and result file the test wrote.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PingAnswersTheCaller()
        {
            Assert.Contains("[Ping] Pong to Caller", Run(0, "/PING"));
        }

        [Fact]
        public void EnrichPositionsWritesTheLogAndTheEnrichedPositions()
        {
            // /WE takes a date, the positions input, a log path after /L and an output path after
            // /O, and both files must reflect the three positions of positions.rml.
            string output = Run(0, "/WE", "/D", "20240628", "/I", Positions, "/L", File("log.xml"), "/O", File("enriched.xml"));

            Assert.Contains("[EnrichPositions] Result length:", output);
            Assert.Contains("positionCount=\"3\"", System.IO.File.ReadAllText(File("log.xml")));
            Assert.Contains("enrichedPositions=\"3\"", System.IO.File.ReadAllText(File("enriched.xml")));
        }

        [Fact]
        public void UploadPortfolioPrintsTheRml3StatusAndWritesThePositionLog()
        {
            string output = Run(0, "/WU", "/P", "WU_PF", "/D", "20240628", "/I", Positions, "/L", File("log.xml"));

            Assert.Contains("[UploadPortfolio] SUCCESS", output);
            // The synchronous upload prints its status without any polling lines.
            Assert.DoesNotContain("Poll", output);
            Assert.Contains("positionCount=\"3\"", System.IO.File.ReadAllText(File("log.xml")));
        }

        [Fact]
        public void AsyncUploadPollsThenPrintsTheRml4PositionCount()
        {
            // /PI and /MaxPoll drive the polling of the async call; with /RT rml4 the result is
            // reported as a count of loaded positions, 2 for holdings.xml.
            string output = Run(0, "/WU_async", "/PI", "1", "/MaxPoll", "2", "/RT", "rml4", "/P", "WUA_PF",
                "/I", Path.Combine(Data, "holdings.xml"), "/L", File("log.xml"));

            Assert.Contains("AsyncUploadPortfolio Poll ID is ", output);
            Assert.Contains("Polling result is COMPLETED", output);
            Assert.Contains("[UploadPortfolio] 2 Positions Loaded", output);
        }

        [Fact]
        public void UploadPortfoliosPrintsThePositionCount()
        {
            string output = Run(0, "/UPLOAD_PORTFOLIOS", "/D", "20240101", "/I", Positions, "/L", File("log.xml"));

            // Matching the CRLF right after the count pins the whole number, so a count such as 30
            // would not pass.
            Assert.Contains("[UploadPortfolio] 3\r\n", output);
            Assert.True(System.IO.File.Exists(File("log.xml")));
        }

        [Fact]
        public void AsyncUploadPortfoliosPollsThenPrintsThePositionCount()
        {
            // /RT is given in upper case here, and the result is still reported as loaded
            // positions.
            string output = Run(0, "/UPLOAD_PORTFOLIOS_async", "/PI", "1", "/MaxPoll", "1", "/RT", "RML4", "/D", "20240102",
                "/I", Positions, "/L", File("log.xml"));

            Assert.Contains("AsyncUploadPortfolios Poll ID is ", output);
            Assert.Contains("[UploadPortfolio] 3 Positions Loaded", output);
        }

        [Fact]
        public void AnalyzeRiskOfAnUploadedPortfolioWritesTheResults()
        {
            // The analysis reads the portfolio back from the gateway, so it must first be uploaded
            // in its own run.
            Run(0, "/WU", "/P", "ARO_PF", "/D", "20240628", "/I", Positions, "/L", File("log.xml"));

            string output = Run(0, "/AROPF", "/P", "ARO_PF", "/D", "20240628", "/I", Path.Combine(Data, "template.xml"), "/R", File("results.xml"));

            string results = System.IO.File.ReadAllText(File("results.xml"));
            // The printed length is compared with the character length of the file written after
            // /R.
            Assert.Contains("[AnalyzeRiskOfPortfolios] Result length: " + results.Length, output);
            Assert.Contains("<portfolio id=\"ARO_PF\" alias=\"IxlaBexPortfolio\" positionCount=\"3\" />", results);
        }

        [Fact]
        public void AsyncAnalyzeRiskSendsTheReferencePortfolioSecond()
        {
            // Uploading these positions on this date creates PF_A and PF_B, which hold 2 and 1
            // positions, as the assertions below show.
            Run(0, "/UPLOAD_PORTFOLIOS", "/D", "20240103", "/I", Positions, "/L", File("log.xml"));

            string output = Run(0, "/AROPF_async", "/PI", "1", "/MaxPoll", "1", "/LTR", "/P", "PF_A", "/RP", "PF_B", "/D", "20240103",
                "/I", Path.Combine(Data, "template.xml"), "/R", File("results.xml"));

            string results = System.IO.File.ReadAllText(File("results.xml"));
            Assert.Contains("AsyncAnalyzeRiskOfPortfolios Poll ID is ", output);
            Assert.Contains("<portfolio id=\"PF_A\" alias=\"IxlaBexPortfolio\" positionCount=\"2\" />", results);
            // PF_A, given by /P, must appear before PF_B, given by /RP, whose entry carries the
            // reference alias.
            Assert.True(results.IndexOf("PF_A") < results.IndexOf("<portfolio id=\"PF_B\" alias=\"IxlaBexRefPortfolio\" positionCount=\"1\" />"));
        }

        [Fact]
        public void ListPortfoliosShowsAnUploadedPortfolioWithItsDate()
        {
            Run(0, "/WU", "/P", "LIST_PF", "/D", "20240628", "/I", Positions, "/L", File("log.xml"));

            string output = Run(0, "/LIST_PORTFOLIOS");

            Assert.Contains("[ListPortfolios] Number of portfolios: ", output);
            // The listing joins the name, the name again and the upload date with underscores, and
            // ends the entry with a line feed.
            Assert.Contains("LIST_PF_LIST_PF_20240628\n", output);
        }

        [Fact]
        public void AddPositionsPrintsThePositionCount()
        {
            string output = Run(0, "/ADD_POSITIONS", "/D", "20240104", "/I", Positions, "/L", File("log.xml"));

            Assert.Contains("[AddPositions] 3\r\n", output);
            Assert.True(System.IO.File.Exists(File("log.xml")));
        }

        [Fact]
        public void DeletePortfolioRemovesOnlyTheGivenDate()
        {
            // Uploading the same portfolio on two dates lets the delete below show that it removes
            // only the date it names.
            Run(0, "/WU", "/P", "DEL_PF", "/D", "20240627", "/I", Positions, "/L", File("log.xml"));
            Run(0, "/WU", "/P", "DEL_PF", "/D", "20240628", "/I", Positions, "/L", File("log.xml"));

            Assert.Contains("[DeletePortfolio] Deleted portfolio: DEL_PF", Run(0, "/DELETE_PORTFOLIO", "/P", "DEL_PF", "/D", "20240628"));

            string list = Run(0, "/LIST_PORTFOLIOS");
            Assert.Contains("DEL_PF_DEL_PF_20240627", list);
            Assert.DoesNotContain("DEL_PF_DEL_PF_20240628", list);
        }

        [Fact]
        public void ManagedQueryWritesTheQueryResults()
        {
            string output = Run(0, "/MQ", "/I", Path.Combine(Data, "query.xml"), "/R", File("results.xml"));

            Assert.Contains("[ManagedQuery] Successful", output);
            Assert.Contains("query=\"managedQuery\"", System.IO.File.ReadAllText(File("results.xml")));
        }

        [Fact]
        public void SoapFaultEndsTheRunWithMinusOne()
        {
            // The gateway answers the delete of an unknown portfolio with a fault; the run prints
            // the fault text and ends with -1.
            string output = Run(-1, "/DELETE_PORTFOLIO", "/P", "NO_SUCH_PF");

            Assert.Contains("Portfolio NO_SUCH_PF has no holdings as of 20150911", output);
            Assert.Contains("Request completed with errors", output);
        }

        [Fact]
        public void SwitchWithoutValueEndsTheRunBeforeAnyCall()
        {
            // /P is the last argument and has no value, so argument parsing fails and no request
            // is begun.
            string output = Run(-1, "/PING", "/P");

            Assert.DoesNotContain("Begin Request", output);
            Assert.Contains("Request completed with errors", output);
        }

        [Fact]
        public void AsyncActionWithoutPollIntervalIsRefusedBeforeAnyCall()
        {
            // Without /PI the async upload is refused before any request, so no poll ID is
            // printed.
            string output = Run(-1, "/WU_async", "/MaxPoll", "1", "/I", Positions);

            Assert.Contains("ERROR: Poll Interval param should be defined", output);
            Assert.DoesNotContain("Poll ID", output);
        }

        [Fact]
        public void MainStopsAtTheLicenceCheck()
        {
            string output;
            // Main runs the licence check first; without a licence it prints the refusal and
            // returns -1 before Run starts any request.
            Assert.Equal(-1, Runner.InDomain(true, new[] { "/PING" }, out output));
            Assert.StartsWith("The current license key does not support this utility. Please contact TalsaVel.", output);
            Assert.DoesNotContain("Begin Request", output);
        }

        /// <summary>
        /// Gives a path inside this test's temporary folder.
        /// </summary>
        private string File(string name)
        {
            return Path.Combine(dir, name);
        }

        private static string Run(int exitCode, params string[] args)
        {
            string output;
            // The console output is passed as the assertion message, so a wrong exit code shows
            // what the program printed.
            Assert.True(Runner.InDomain(false, args, out output) == exitCode, output);
            return output;
        }

        /// <summary>
        /// Calls IxlaBex's Program.Run (or Main) inside a fresh application domain configured by
        /// IxlaBex.exe.config, catching what it writes to the console.
        /// </summary>
        public sealed class Runner : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the new domain because InDomain calls it through a proxy; Console.SetOut
            /// there redirects only that domain's console and leaves the test runner's output
            /// alone.
            /// </summary>
            public int Call(bool main, string[] args, out string output)
            {
                StringWriter console = new StringWriter();
                Console.SetOut(console);
                int exitCode = main ? IxlaBex.Program.Main(args) : IxlaBex.Program.Run(args);
                output = console.ToString();
                return exitCode;
            }

            public static int InDomain(bool main, string[] args, out string output)
            {
                // ApplicationBase is the test bin folder, so the new domain loads the IxlaBex and
                // test assemblies from there, and ConfigurationFile makes its configuration reads
                // use IxlaBex.exe.config.
                string bin = AppDomain.CurrentDomain.BaseDirectory;
                AppDomain domain = AppDomain.CreateDomain("IxlaBex", null,
                    new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = Path.Combine(bin, "IxlaBex.exe.config") });
                try
                {
                    // Runner derives from MarshalByRefObject, so creating it in the new domain
                    // returns a proxy and calls on it cross the domain boundary.
                    Runner runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
                    return runner.Call(main, args, out output);
                }
                finally
                {
                    // Unloading in finally discards the domain's statics and console redirect even
                    // when the call throws, so the next run starts fresh.
                    AppDomain.Unload(domain);
                }
            }
        }

        /// <summary>
        /// Starts bin/WSGateway.exe on its default address (the one IxlaBex.exe.config names) and stops it after
        /// the tests.
        /// </summary>
        public sealed class WSGatewayStandIn : IDisposable
        {
            private readonly Process process;

            public WSGatewayStandIn()
            {
                // Three levels up from the test bin folder is taken as the repository root that
                // holds bin/WSGateway.exe.
                string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin", "WSGateway.exe"));
                // The executable runs under mono with its path quoted, and its standard output is
                // redirected so the listening message can be watched.
                process = new Process { StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true } };
                ManualResetEventSlim listening = new ManualResetEventSlim();
                // Data is null when the output stream ends; any line containing listening releases
                // the waiting constructor.
                process.OutputDataReceived += (sender, e) => { if (e.Data != null && e.Data.Contains("listening")) listening.Set(); };
                process.Start();
                process.BeginOutputReadLine();
                // Waits up to 30000 ms; if the gateway never reports listening, the exception
                // fails the fixture and with it every test in the class.
                if (!listening.Wait(30000))
                {
                    throw new InvalidOperationException("The WSGateway stand-in did not start: " + exe);
                }
            }

            public void Dispose()
            {
                // Waiting for exit after the kill ensures the process is gone before its handle is
                // disposed.
                process.Kill();
                process.WaitForExit();
                process.Dispose();
            }
        }
    }
}
