/*
 * Tests that run PrinoVia's work through EntryPoint.Run against a real SFTP server and a real FTP
 * server, each started as a Python child process. xUnit builds the PrinoViaServers fixture once
 * for the test class. The fixture creates a folder tree, starts both servers on free ports and
 * waits until they are ready. It also points PrinoVia's settings at the local folders and shortens
 * its polling intervals through private static fields. Before each test, every test folder is
 * emptied. Run resets PrinoVia's static state before every call, so one run's protocol wrapper or
 * error code cannot carry over to the next. Each test checks the exit code and the files the run
 * leaves behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using PrinoVia;
using PrinoVia.Properties;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// An SFTP server (Debian's python3-asyncssh, Data/PrinoVia/sftp_server.py) and an FTP server
    /// (python3-pyftpdlib) on free loopback ports, both serving one temporary folder as "/" to
    /// tester/secret; stopped at the end. PrinoVia's settings point at that folder.
    /// </summary>
    public sealed class PrinoViaServers : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps each fixture's folder separate from any other run's.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "solretor-prinovia-" + Guid.NewGuid().ToString("N"));
        public readonly int SftpPort = FreePort();
        public readonly int FtpPort = FreePort();
        /// <summary>
        /// The SFTP server's host key, read from its first line of output. Run passes it with /SSH.
        /// </summary>
        public readonly string HostKey;
        private readonly Process sftp;
        private readonly Process ftp;

        public PrinoViaServers()
        {
            // The servers serve Root/remote as "/", so a remote path such as "/uat/incoming/"
            // resolves to Root/remote/uat/incoming. The local folders sit beside that tree.
            foreach (string folder in new[] { "remote/uat/incoming", "remote/uat/outgoing", "local/outgoing", "local/incoming" })
            {
                Directory.CreateDirectory(Path.Combine(Root, folder));
            }
            // The script receives the port, user name, password and served folder as separate
            // arguments.
            sftp = Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "PrinoVia", "sftp_server.py") + " " + SftpPort + " tester secret " + Root + "/remote");
            // ReadLine blocks until the server prints its first line. It returns null only when
            // the output closes without a line, which means the process ended before it was ready.
            string ready = sftp.StandardOutput.ReadLine() ?? throw new InvalidOperationException("the SFTP server did not start (python3-asyncssh missing?)");
            // The host key is the text after the "ready " prefix of that first line.
            HostKey = ready.Substring("ready ".Length);
            // pyftpdlib's options: bind to loopback (-i), port (-p), allow writes (-w), folder to
            // serve (-d), and the user and password (-u, -P).
            ftp = Start("-m pyftpdlib -i 127.0.0.1 -p " + FtpPort + " -w -d " + Root + "/remote -u tester -P secret");
            // Output is drained asynchronously so that the child process does not block once its
            // redirected output pipe fills.
            ftp.BeginOutputReadLine();
            // Polls at most 100 times, 100 ms apart, which gives the FTP server about ten seconds
            // to start listening before the assertion fails.
            for (int tries = 0; !Accepts(FtpPort); tries++)
            {
                Assert.True(tries < 100, "the FTP server did not start (python3-pyftpdlib missing?)");
                Thread.Sleep(100);
            }

            Settings.Default["remoteEnvironment"] = "/uat";
            Settings.Default["localOutgoingDir"] = Root + "/local/outgoing/";
            Settings.Default["localIncomingDir"] = Root + "/local/incoming/";
            // isMSProcessCompleted checks every 0.3 s for up to 15 s instead of every minute for ten.
            Field("remoteFilesCheckInterval").SetValue(null, 300);
            Field("processTimeout").SetValue(null, 15000);
        }

        /// <summary>
        /// Looks up a non-public static field of EntryPoint. GetField returns null for an unknown
        /// name, and the SetValue that follows would then throw.
        /// </summary>
        public static FieldInfo Field(string name)
        {
            return typeof(EntryPoint).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
        }

        /// <summary>
        /// Binding to port 0 makes the operating system pick a free port. The listener is stopped
        /// right away, so that a server can bind to the same port.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A completed TCP connection means something is listening on the port. A refused
        /// connection raises SocketException and gives false.
        /// </summary>
        private static bool Accepts(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static Process Start(string arguments)
        {
            // Runs python3 directly, without a shell, so its output can be redirected. "-W ignore"
            // silences Python's warnings.
            Process process = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-W ignore " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Standard error is redirected as well, and it is drained for the same reason as the
            // output.
            process.BeginErrorReadLine();
            return process;
        }

        public void Dispose()
        {
            foreach (Process process in new[] { sftp, ftp })
            {
                // Each server is killed and awaited before the folder is deleted, so no server
                // still has a file open under Root when the recursive delete runs.
                process.Kill();
                process.WaitForExit();
            }
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Every /ACT action of PrinoVia through EntryPoint.Run, the work after the licence check.
    /// </summary>
    public class PrinoViaTests : IClassFixture<PrinoViaServers>
    {
        private readonly PrinoViaServers servers;
        private readonly string incoming;
        private readonly string outgoing;
        private readonly string localOut;
        private readonly string localIn;

        /// <summary>
        /// Runs before every test. It deletes only the files directly inside the four folders,
        /// because Directory.GetFiles does not recurse into subfolders.
        /// </summary>
        public PrinoViaTests(PrinoViaServers servers)
        {
            this.servers = servers;
            incoming = servers.Root + "/remote/uat/incoming/";
            outgoing = servers.Root + "/remote/uat/outgoing/";
            localOut = servers.Root + "/local/outgoing/";
            localIn = servers.Root + "/local/incoming/";
            foreach (string file in new[] { incoming, outgoing, localOut, localIn }.SelectMany(Directory.GetFiles))
            {
                File.Delete(file);
            }
        }

        /// <summary>Runs PrinoVia with the given switches first (the first of a repeated switch wins), then the server's.</summary>
        private int Run(string protocol, params string[] args)
        {
            // PrinoVia reads the connection mode from its settings, so the protocol is set both
            // there and through /PR.
            Settings.Default["remoteConnectionMode"] = protocol;
            // Resets the error code that a failed earlier run may have left behind.
            PrinoViaServers.Field("ERROR_CODE").SetValue(null, 0);
            // A new process starts without the wrapper of the other protocol.
            PrinoViaServers.Field("sftp").SetValue(null, null);
            PrinoViaServers.Field("ftp").SetValue(null, null);
            // The port is chosen to match the protocol, so an SFTP run never reaches the FTP
            // server and an FTP run never reaches the SFTP server.
            string port = (protocol == "SFTP" ? servers.SftpPort : servers.FtpPort).ToString();
            return EntryPoint.Run(args.Concat(new[] { "/SVR", "127.0.0.1", "/PORT", port, "/PR", protocol, "/SSH", servers.HostKey,
                "/USR", "tester", "/PWD", "secret" }).ToArray());
        }

        [Fact]
        public void UploadSendsTheMaskedFilesAndRemovesTheLocalOnes()
        {
            File.WriteAllText(localOut + "a.csv", "x,y\n1,2\n");
            File.WriteAllText(localOut + "a.txt", "kept");

            // The local mask *.csv selects only a.csv, and "/DEL Y" removes it locally after the
            // upload. a.txt is not matched and stays.
            Assert.Equal(0, Run("SFTP", "/ACT", "UPLOAD", "/LCL", localOut + "*.csv", "/RMT", "/uat/incoming/", "/DEL", "Y"));

            Assert.Equal("x,y\n1,2\n", File.ReadAllText(incoming + "a.csv"));
            Assert.False(File.Exists(localOut + "a.csv"));
            Assert.True(File.Exists(localOut + "a.txt"));
        }

        [Fact]
        public void DownloadRemovesTheRemoteFilesUnlessTold()
        {
            File.WriteAllText(outgoing + "r.csv", "r");
            // With "/DEL Y" the downloaded remote file is removed. The FTP run that follows uses
            // "/DEL NO" and a bare "*" mask, and it leaves the remote file in place.
            Assert.Equal(0, Run("SFTP", "/ACT", "DOWNLOAD", "/RMT", "/uat/outgoing/*.csv", "/LCL", localIn, "/DEL", "Y"));
            Assert.Equal("r", File.ReadAllText(localIn + "r.csv"));
            Assert.False(File.Exists(outgoing + "r.csv"));

            File.WriteAllText(outgoing + "s.csv", "s");
            Assert.Equal(0, Run("FTP", "/ACT", "DOWNLOAD", "/RMT", "/uat/outgoing/*", "/LCL", localIn, "/DEL", "NO"));
            Assert.Equal("s", File.ReadAllText(localIn + "s.csv"));
            Assert.True(File.Exists(outgoing + "s.csv"));
        }

        [Fact]
        public void ListPrintsEachRemoteFile()
        {
            File.WriteAllText(outgoing + "x.csv", "12345");
            // Console output is captured to read the listing. The original writer is restored in
            // finally, so a failing run does not leave the capture in place for the next test.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, Run("FTP", "/ACT", "LIST", "/RMT", "/uat/outgoing"));
            }
            finally
            {
                Console.SetOut(console);
            }
            // The size in the listing is the byte length of the five-character content written
            // above.
            Assert.Contains("x.csv with size 5, permissions rw-", output.ToString());
        }

        [Fact]
        public void CheckGivesZeroWhenTheMaskMatchesAndOneWhenNot()
        {
            File.WriteAllText(outgoing + "AB_20240102.csv", "");

            // The file name starts with upper-case AB_ and the mask with lower-case ab_, yet CHECK
            // returns 0, so the match ignores case. The .txt mask matches nothing and gives 1.
            Assert.Equal(0, Run("SFTP", "/ACT", "CHECK", "/RMT", "/uat/outgoing", "/MASK", "^ab_\\d{8}\\.csv$"));
            Assert.Equal(1, Run("FTP", "/ACT", "CHECK", "/RMT", "/uat/outgoing", "/MASK", "^ab_\\d{8}\\.txt$"));
        }

        [Fact]
        public async Task PollWaitsForAFileToAppearOrTimesOut()
        {
            // The file appears after about 700 ms, while POLL checks every 200 ms for up to 10 s,
            // so the first run finds it. The second run has a 600 ms timeout and a mask that never
            // matches, so it gives 1.
            Task appears = Task.Run(() =>
            {
                Thread.Sleep(700);
                File.WriteAllText(outgoing + "late.csv", "");
            });
            Assert.Equal(0, Run("SFTP", "/ACT", "POLL", "/RMT", "/uat/outgoing", "/MASK", "late", "/TMOUT", "10000", "/INT", "200"));
            await appears;

            Assert.Equal(1, Run("FTP", "/ACT", "POLL", "/RMT", "/uat/outgoing", "/MASK", "never", "/TMOUT", "600", "/INT", "200"));
        }

        [Fact]
        public void DeleteRemovesTheMaskedRemoteFiles()
        {
            File.WriteAllText(outgoing + "d.csv", "");
            File.WriteAllText(outgoing + "d.txt", "");

            Assert.Equal(0, Run("FTP", "/ACT", "DELETE", "/RMT", "/uat/outgoing/*.csv"));

            // Only the .csv file matched the mask, so the .txt file is the one left in the folder.
            Assert.Equal(new[] { "d.txt" }, Directory.GetFiles(outgoing).Select(Path.GetFileName));
        }

        [Fact]
        public void DownloadMsOverFtpFetchesTheRemoteFolderNamedByRmt()
        {
            File.WriteAllText(outgoing + "ms.csv", "ms");

            // No mask is given. /RMT names the remote folder itself, and the file inside it is
            // downloaded.
            Assert.Equal(0, Run("FTP", "/ACT", "DOWNLOAD_MS", "/RMT", "/uat/outgoing", "/LCL", localIn));

            Assert.Equal("ms", File.ReadAllText(localIn + "ms.csv"));
        }

        /// <summary>
        /// Plays the remote side: once the control file follows the upload into incoming, it marks
        /// it processed (.cntlx); the processed files and the output control file wait in outgoing.
        /// </summary>
        [Theory]
        [InlineData("REGULAR", "SFTP")]
        [InlineData("BACKTEST", "SFTP")]
        [InlineData("REGULAR", "FTP")]
        public async Task BatchUploadsWaitsForTheControlFilesAndDownloads(string action, string protocol)
        {
            File.WriteAllText(localOut + "p.csv", "p");
            File.WriteAllText(outgoing + "result.csv", "result");
            // The output control file's name carries today's date in yyyyMMdd form.
            File.WriteAllText(outgoing + "AB_" + DateTime.Today.ToString("yyyyMMdd") + "_out.cntl", "");
            // Over SFTP the control file follows the data files; over FTP the data files go alone.
            string uploaded = incoming + (protocol == "SFTP" ? "AB_20240102.cntl" : "p.csv");
            Task remote = Task.Run(() =>
            {
                // Waits up to 300 × 50 ms, about 15 s, for the uploaded file to appear. It then
                // writes the processed marker, whose name carries the same digits that the run
                // receives through /DT.
                for (int tries = 0; !File.Exists(uploaded) && tries < 300; tries++)
                {
                    Thread.Sleep(50);
                }
                File.WriteAllText(incoming + "AB_20240102.cntlx", "");
            });

            Assert.Equal(0, Run(protocol, "/ACT", action, "/DT", "20240102"));
            await remote;

            // The upload reached incoming, and the file that waited in outgoing was downloaded to
            // the local incoming folder.
            Assert.Equal("p", File.ReadAllText(incoming + "p.csv"));
            Assert.Equal("result", File.ReadAllText(localIn + "result.csv"));
        }

        [Fact]
        public void WrongPasswordEndsInTheErrorCodes()
        {
            // The test's /PWD comes before the correct one that Run appends, so the wrong password
            // is the one used. LIST over FTP then exits with 1, while REGULAR over SFTP exits with
            // -1.
            Assert.Equal(1, Run("FTP", "/PWD", "wrong", "/ACT", "LIST", "/RMT", "/uat/outgoing"));

            File.WriteAllText(localOut + "p.csv", "p");
            Assert.Equal(-1, Run("SFTP", "/PWD", "wrong", "/ACT", "REGULAR"));
        }
    }
}
