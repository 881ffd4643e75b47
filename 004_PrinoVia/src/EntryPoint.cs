/*
 * Command-line transfer tool. After a feature-licence check, Run parses slash switches into static
 * fields, loads settings, creates the remote client and dispatches on /ACT. UPLOAD, DOWNLOAD,
 * LIST, CHECK, POLL and DELETE each open their own WinSCP session from the switches and normally
 * return 0 or 1. REGULAR and BACKTEST use the settings-driven SftpRenci or Ftp client to clear the
 * remote incoming folder and upload. These two and DOWNLOAD_MS then wait for control files before
 * downloading results; DOWNLOAD_MS over FTP skips the wait. All state lives in static fields, so
 * InitSettings must run after the switches are read and before any client call, and the final
 * ERROR_CODE is printed and returned as the exit code.
 */
using System;
using System.Text;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Text.RegularExpressions;
using PrinoVia.Properties;
using WinSCP;

namespace PrinoVia
{
    public static class EntryPoint
    {
        /// <summary>
        /// Process result returned by Main and Run: 0 on success, 1 from a failed WinSCP action,
        /// and -1 after a licence failure or an exception that reaches Run's outer catch.
        /// </summary>
        private static int ERROR_CODE = 0;
        /// <summary>
        /// Value of /DT, inserted as given into the control and meta file names; it stays empty
        /// when /DT is absent.
        /// </summary>
        private static string _positionDate = string.Empty;
        /// <summary>
        /// Today's date as yyyyMMdd, set in InitSettings and used for the output control file name.
        /// </summary>
        private static string _processDate = string.Empty;
        /// <summary>
        /// Host and credentials from /USR, /PWD, /SVR and /PORT feed both the WinSCP session
        /// options and the SftpRenci or Ftp client built in InitSettings; a port of 0 means the
        /// protocol default.
        /// </summary>
        private static string _userName = string.Empty;
        private static string _password = string.Empty;
        private static string _server = string.Empty;
        private static int _portNumber = 0;
        /// <summary>
        /// /PR and /SSH values: the protocol must be exactly "SFTP" or "FTP", and both are read
        /// only by createSessionOptions.
        /// </summary>
        private static string _protocol = string.Empty;
        private static string _sshKey = string.Empty;
        /// <summary>
        /// Only "N" or "NO", in any case, keeps source files on UPLOAD and DOWNLOAD; any other
        /// value, including this default, removes them after transfer.
        /// </summary>
        private static string _deleteFiles = "Y";
        /// <summary>
        /// /RMT, /LCL and /MASK values for the single-step actions; the mask is used as a regular
        /// expression, not a shell wildcard.
        /// </summary>
        private static string _remotePath = string.Empty;
        private static string _localPath = string.Empty;
        private static string _mask = string.Empty;
        /// <summary>
        /// POLL limits in milliseconds from /TMOUT and /INT; by default 300000 ms (5 minutes) in
        /// all, with one check every 5000 ms.
        /// </summary>
        private static int _timeout = 300000;
        private static int _interval = 5000;
        /// <summary>
        /// Settings-driven values filled by InitSettings; the two remote folders get
        /// remoteEnvironment and "/" in front.
        /// </summary>
        private static string clientCode = "";
        private static string remoteEnvironment = "";
        private static string remoteConnectionMode = "";
        private static string remoteIncomingDir = "";
        private static string remoteOutgoingDir = "";
        private static string localIncomingDir = "";
        private static string localOutgoingDir = "";
        /// <summary>
        /// Destination prefix used by backupOutgoingFiles when it renames moved files.
        /// </summary>
        private static string rmlPositionsBackup = "";
        private static string enrichedPositionsDir = "";
        private static string controlFileMask = "";
        private static string metaFileMask = "";
        private static string outputControlFileMask = "";
        /// <summary>
        /// Limits for isMSProcessCompleted: 600000 ms (10 minutes) in all, with one check every
        /// 60000 ms.
        /// </summary>
        private static int processTimeout = 600000;
        private static int remoteFilesCheckInterval = 60000;
        /// <summary>
        /// InitSettings creates at most one of these, matching remoteConnectionMode; the other
        /// stays null.
        /// </summary>
        private static SftpRenci sftp = null;
        private static Ftp ftp = null;
        /// <summary>
        /// Names derived in Run. _cntlx is the control name plus "x" and is waited for in the
        /// remote incoming folder; _cntlOut is waited for in the remote outgoing folder.
        /// </summary>
        private static string _cntl = "";
        private static string _cntlx = "";
        private static string _cntlOut = "";
        private static string _meta = "";
        /// <summary>
        /// Throws when the FTPConnect utility feature is not available, and Main turns that into
        /// exit code -1. An AccessViolationException from the check is only logged and the run goes
        /// on; any other exception propagates to Main.
        /// </summary>
        private static void CheckTalsaVelLicense()
        {
            try
            {
                var licenseCheckResult = new SOLRETOR.FeatureManager.FeatureValidator(SOLRETOR.FeatureManager.FeatureSet.Utilities)
                    .IsFeatureAvailable(SOLRETOR.FeatureManager.UtilityType.FTPConnect, null);
                if (!licenseCheckResult)
                {
                    throw new Exception($"The current license key does not support this utility. Please contact Northwind Software.");
                }
            }
            catch (AccessViolationException e)
            {
                Console.WriteLine("Exception while checking license, continuing execution... " + e.Message);
            }
        }
        /// <summary>
        /// Loads settings and creates the remote client, so it must run after the switches are
        /// parsed, because the client receives _server, _portNumber, _userName and _password when
        /// it is constructed.
        /// </summary>
        private static void InitSettings()
        {
            _processDate = DateTime.Today.ToString("yyyyMMdd");

            clientCode = Settings.Default.clientCode;
            remoteEnvironment = Settings.Default.remoteEnvironment;
            remoteConnectionMode = Settings.Default.remoteConnectionMode;
            // Joined with a single "/"; for example environment "env" and folder "in" give
            // "env/in".
            remoteIncomingDir = remoteEnvironment + "/" + Settings.Default.remoteIncomingDir;
            remoteOutgoingDir = remoteEnvironment + "/" + Settings.Default.remoteOutgoingDir;
            localIncomingDir = Settings.Default.localIncomingDir;
            localOutgoingDir = Settings.Default.localOutgoingDir;

            // This is used to determine a position date
            enrichedPositionsDir = @"D:\ZALLERIA\EVTANIX\MSCI_PositionImport\downloads\";
            // locations of control,metafiles and control file masks
            controlFileMask = Settings.Default.controlFileMask.Replace("clnt", clientCode);
            // The control mask has "clnt" replaced, while the output control and meta masks have
            // "clientCode" replaced; all three keep their "yyyymmdd" token for Run to fill.
            outputControlFileMask = Settings.Default.outputControlFileMask.Replace("clientCode", clientCode);
            metaFileMask = Settings.Default.metaFileMask.Replace("clientCode", clientCode);

            // The mode is compared case-insensitively here; any value other than SFTP or FTP
            // leaves both clients null.
            if (remoteConnectionMode.ToUpper() == "SFTP")
            {
                sftp = new SftpRenci(_server, _portNumber, _userName, _password);
            }
            else if (remoteConnectionMode.ToUpper() == "FTP")
            {
                // A nonzero port is appended as host:port, so "host" with port 2121 gives
                // "host:2121"; with port 0 the bare host is used.
                ftp = new Ftp(_portNumber != 0 ? _server + ":" + _portNumber : _server, _userName, _password);
            }
        }
        /// <summary>
        /// Skips the licence check while a debugger is attached. A failed check prints the message
        /// and -1, then exits with -1 without running any action.
        /// </summary>
        static int Main(string[] args)
        {
            try
            {
                if (!Debugger.IsAttached)
                {
                    CheckTalsaVelLicense();
                }
            } catch (Exception e)
            {
                Console.WriteLine(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + ":" + e.Message);
                ERROR_CODE = -1;
                Console.WriteLine((ERROR_CODE));
                return ERROR_CODE;
            }
            return Run(args);
        }

        /// <summary>
        /// The work after the licence check: parses the switches and runs the action.
        /// </summary>
        internal static int Run(string[] args)
        {
            
            const string helpString = @"
            Usage: PrinoVia.exe /USR username /PWD password /ACT action /DT positionDate /SVR server /[PORT port] /SSH sshkey /PR protocol /NTF notify /LCL localDir /RMT remoteDir /DEL deleteChoice /TMOUT timeMs /INT timeMS

            -- optional arguments
            positionDate  : TODAY | T1 | T2 | FILEDATE (default)
            action        : REGULAR (default) | BACKTEST | UPLOAD | DOWNLOAD | CHECK | DELETE | LIST | POLL
            notify        : Y | N (default)  
            deleteChoice  : Y (default) | N 

            /PORT argument is also optional - if it is not specified, default FTP/SFTP one is used.

            ";

            string[] outgoingFiles = null;
            int totalElapsed = 0;
            bool useGraddon = false;
            string action = string.Empty;
            string toDir = string.Empty;
            string fromDir = string.Empty;

            // Any exception in here ends in the outer catch with -1. That includes a switch given
            // as the last argument, which has no value to read, and a non-numeric /PORT, /TMOUT or
            // /INT.
            try
            {
                // /H only prints the usage text; parsing and the chosen action still follow.
                if (args.Contains("/H"))
                {
                    Console.Write(helpString);
                }
                // Each switch is matched exactly and case-sensitively, and its value is the next
                // argument; if a switch is repeated, FindIndex returns its first occurrence.
                if (args.Contains("/DT"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/DT"));
                    _positionDate = args[index + 1];
                }
                if (args.Contains("/SVR"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/SVR"));
                    _server = args[index + 1];
                }
                if (args.Contains("/PORT"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/PORT"));
                    _portNumber = int.Parse(args[index + 1]);
                }
                if (args.Contains("/SSH"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/SSH"));
                    _sshKey = args[index + 1];
                }
                if (args.Contains("/ACT"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/ACT"));
                    action = args[index + 1];
                }
                if (args.Contains("/USR"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/USR"));
                    _userName = args[index + 1];
                }
                if (args.Contains("/PWD"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/PWD"));
                    _password = args[index + 1];
                }
                if (args.Contains("/DEL"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/DEL"));
                    _deleteFiles = args[index + 1];
                }
                if (args.Contains("/PR"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/PR"));
                    _protocol = args[index + 1];
                }
                if (args.Contains("/LCL"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/LCL"));
                    _localPath = args[index + 1];
                }
                if (args.Contains("/TMOUT"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/TMOUT"));
                    _timeout = int.Parse(args[index + 1]);
                }
                if (args.Contains("/INT"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/INT"));
                    _interval = int.Parse(args[index + 1]);
                }
                if (args.Contains("/RMT"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/RMT"));
                    _remotePath = args[index + 1];
                }
                if (args.Contains("/MASK"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/MASK"));
                    _mask = args[index + 1];
                }
                // /NTF takes no value of its own; its presence only sets useGraddon.
                if (args.Contains("/NTF"))
                {
                    int index = Array.FindIndex(args, argument => argument.Equals("/NTF"));
                    useGraddon = true;
                }

                // Must follow the switch parsing above so the client is built with the parsed host
                // and credentials.
                InitSettings();

                // "yyyymmdd" becomes the /DT value as given. For example, mask
                // "clnt_yyyymmdd.cntl" with client "AB" and /DT "D" gives "AB_D.cntl", and _cntlx
                // becomes "AB_D.cntlx".
                _cntl = controlFileMask.Replace("clnt", clientCode).Replace("yyyymmdd", _positionDate);
                _cntlx = _cntl + "x";
                // The output control file is named from today's date, not from the position date.
                _cntlOut = outputControlFileMask.Replace("yyyymmdd", _processDate);
                _meta = metaFileMask.Replace("clnt", clientCode).Replace("yyyymmdd", _positionDate);

                try
                {

                    // Action names are compared case-sensitively; an unrecognised action runs
                    // nothing and leaves ERROR_CODE at 0.
                    if (action == "" || action == "REGULAR")
                    {
                        if (action == "")
                        {
                            action = "REGULAR";
                        }

                        // REGULAR does nothing when the local outgoing folder is empty. Otherwise
                        // it clears and fills the remote incoming folder, waits for the "x"
                        // control file there, then for the output control file in the outgoing
                        // folder, and downloads. A timed-out wait skips the remaining steps
                        // without changing ERROR_CODE.
                        outgoingFiles = Directory.GetFiles(localOutgoingDir);

                        if (outgoingFiles.Length > 0)
                        {
                            uploadFiles(outgoingFiles, remoteIncomingDir);
                            if (isMSProcessCompleted(remoteIncomingDir, _cntlx))
                            {
                                Console.WriteLine("Waiting for processed files");
                                if (isMSProcessCompleted(remoteOutgoingDir, _cntlOut))
                                {
                                    downloadFiles(remoteOutgoingDir, localIncomingDir);
                                }
                            }
                        }
                    }
                    else if (action == "BACKTEST")
                    {
                        // BACKTEST pauses 5 seconds and then runs the REGULAR steps even when the
                        // local folder is empty.
                        Thread.Sleep(5000);
                        outgoingFiles = Directory.GetFiles(localOutgoingDir);
                        uploadFiles(outgoingFiles, remoteIncomingDir);
                        if (isMSProcessCompleted(remoteIncomingDir, _cntlx))
                        {
                            Console.WriteLine("Waiting for processed files");
                            if (isMSProcessCompleted(remoteOutgoingDir, _cntlOut))
                            {
                                downloadFiles(remoteOutgoingDir, localIncomingDir);
                            }
                        }
                    }
                    else if (action == "UPLOAD")
                    {
                        // UPLOAD, LIST, CHECK, POLL, DELETE and DOWNLOAD use a separate WinSCP
                        // session built from the switches, not the settings-driven client.
                        if (_deleteFiles.ToUpper() == "N" || _deleteFiles.ToUpper() == "NO")
                        {
                            ERROR_CODE = putFiles(_localPath, _remotePath, false);
                        }
                        else
                        {
                            ERROR_CODE = putFiles(_localPath, _remotePath, true);
                        } 
                    }
                    else if (action == "LIST")
                    {
                        ERROR_CODE = listFiles(_remotePath);
                    }
                    else if (action == "CHECK")
                    {
                        // CHECK always lists the folder and matches /MASK as a regular expression
                        // rather than testing one exact path.
                        ERROR_CODE = fileExists(_remotePath, _mask, false);
                    }
                    else if (action == "POLL")
                    {
                        ERROR_CODE = pollFiles(_remotePath, _mask, _timeout, _interval, false);
                    }
                    else if (action == "DELETE")
                    {
                        ERROR_CODE = deleteFiles(_remotePath);
                    }
                    else if (action == "DOWNLOAD")
                    {
                        if (_deleteFiles.ToUpper() == "N" || _deleteFiles.ToUpper() == "NO")
                        {
                            ERROR_CODE = getFiles(_remotePath, _localPath, false);
                        }
                        else
                        {
                            ERROR_CODE = getFiles(_remotePath, _localPath, true);
                        }
                    }
                    else if (action == "DOWNLOAD_MS")
                    {
                        // fromDir and toDir come from /RMT and /LCL, else the configured folders.
                        // Only the FTP branch uses them; the SFTP branch uses the configured folders.
                        if (_remotePath != "")
                        {
                            fromDir = _remotePath;
                        }
                        else
                        {
                            fromDir = remoteOutgoingDir;
                        }

                        if (_localPath != "")
                        {
                            toDir = _localPath;
                        }
                        else
                        {
                            toDir = localIncomingDir;
                        }

                        if (remoteConnectionMode.ToUpper() == "SFTP")
                        {
                            if (isMSProcessCompleted(remoteIncomingDir, _cntlx))
                            {
                                Console.WriteLine("Waiting for processed files");
                                if (isMSProcessCompleted(remoteOutgoingDir, _cntlOut))
                                {
                                    downloadFiles(remoteOutgoingDir, localIncomingDir);
                                }
                            }
                        }
                        else if (remoteConnectionMode.ToUpper() == "FTP")
                        {
                            downloadFiles(fromDir, toDir);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Adds elapsed-time text to the message and rethrows it to the outer catch,
                    // which prints it.
                    throw new Exception(e.Message + ". Elapsed time " + (totalElapsed / 60000));
                }

            } catch (Exception e)
            {
                Console.WriteLine(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + ":" + e.Message);
                // A 1 that is already set is kept; any other value becomes -1.
                if (ERROR_CODE != 1)
                {
                    ERROR_CODE = -1;
                }
            }

            if (useGraddon)
            {
                useGraddon = false;
            }
            // The code is printed to the console before it is returned as the exit code.
            Console.WriteLine((ERROR_CODE));
            return ERROR_CODE;
        }

        /// <summary>
        /// Takes the 8 characters after the last underscore in the first file path found in
        /// enrichedPositionsDir, so "...\pos_12345678.csv" gives "12345678". With no files it uses
        /// yesterday as yyyyMMdd. A name with fewer than 8 characters after its last underscore
        /// makes Substring throw.
        /// </summary>
        private static string getPositionDate()
        {
            string posDate = string.Empty;
            string[] files = Directory.GetFiles(enrichedPositionsDir);
            if (files.Length > 0) // there had been enriched positions files downloaded from MSCI
            {
                posDate = files[0].Substring(files[0].LastIndexOf("_") + 1, 8); // YYYYMMDD
                string filename = files[0].Replace(enrichedPositionsDir, "");
            }
            else // first time, yesterday
            {
                DateTime yesterday = DateTime.Now;
                yesterday = yesterday.AddDays(-1);
                posDate = yesterday.ToString("yyyyMMdd");
            }
            return posDate;
        }

        /// <summary>
        /// Deletes the files in the remote folder through the client for the current mode. Here the
        /// mode must match "SFTP" or "FTP" exactly, including case; otherwise nothing is deleted
        /// and false is returned. A delete failure is logged and then rethrown with the folder
        /// name.
        /// </summary>
        private static bool clearRemoteDirectory(string directory)
        {
            bool completed = false;
            if (remoteConnectionMode == "SFTP")
            {
                try
                {
                    sftp.DeleteFiles(directory);
                    completed = true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + ":" + e.Message);
                    throw new Exception("Error deleting remote files - " + directory);
                }
            }
            else if (remoteConnectionMode == "FTP")
            {
                try
                {
                    ftp.DeleteFiles(directory);
                    completed = true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + ":" + e.Message);
                    throw new Exception("Error deleting remote files - " + directory);
                }
            }
            return completed;
        }

        /// <summary>
        /// Downloads every file in the remote folder through the current mode's client; if the mode
        /// is neither SFTP nor FTP, nothing happens.
        /// </summary>
        private static void downloadFiles(string remoteDir, string localDir)
        {
            if (remoteConnectionMode.ToUpper() == "SFTP")
            {
                sftp.Get(remoteDir, localDir);
            }
            else if (remoteConnectionMode.ToUpper() == "FTP")
            {
                ftp.Get(remoteDir, localDir);
            }
        }

        /// <summary>
        /// Creates an empty control file in localOutgoingDir and uploads it after the data files.
        /// The folder is joined without a separator, so it must end in one. The files array was
        /// listed before the control file existed, so the control file is not sent twice. This uses
        /// the SFTP client only.
        /// </summary>
        private static void sendFiles(string[] files, string remoteDir)
        {
            //create control file
            string cntlFile = localOutgoingDir + controlFileMask.Replace("yyyymmdd", _positionDate);
            StreamWriter control = new StreamWriter(cntlFile);
            control.Close();
            sftp.Put(files, remoteDir);
            sftp.Put(cntlFile, remoteDir);
        }
        /// <summary>
        /// Clears the remote folder first, so a failed clear throws before anything is uploaded.
        /// The FTP branch sends the files without any control file.
        /// </summary>
        private static void uploadFiles(string[] files, string to)
        {
            clearRemoteDirectory(to);
            if (remoteConnectionMode == "SFTP")
            {
                sendFiles(files, to);
            }
            else if (remoteConnectionMode == "FTP")
            {
                ftp.Put(files, to);
            }
        }
        /// <summary>
        /// Returns true once dir + file exists and false on timeout. The two are joined with no
        /// separator, so dir must end with "/"; in FTP mode file must be among the names listed in
        /// dir. Any check error is rethrown, not retried.
        /// </summary>
        private static bool isMSProcessCompleted(string dir, string file)
        {
            int totalElapsed = 0;
            bool done = false;
            // The first check comes only after one full interval. With the default 60000 ms
            // interval and 600000 ms timeout, checks run at 1, 2, … 9 minutes. After the ninth
            // miss totalElapsed reaches 600000, the loop ends and false is returned.
            Thread.Sleep(remoteFilesCheckInterval);
            totalElapsed += remoteFilesCheckInterval;
            while (!done && totalElapsed < processTimeout)
            {
                try
                {
                    // FTP mode looks for the exact name in the directory listing, while SFTP mode
                    // asks whether the joined path exists.
                    if (remoteConnectionMode.ToUpper() == "FTP" ? ftp.List(dir).Contains(file) : sftp.FileExists(dir + file))
                    {
                        done = true;
                    }
                    else if (totalElapsed >= processTimeout)
                    {
                        Console.WriteLine("Connection to remote server timed out. Elapsed time " + (totalElapsed / 60000) + " min");
                    }
                    else
                    {
                        Console.WriteLine("Waiting for incoming file processing. Elapsed time " + (totalElapsed / 60000) + " min");
                        Thread.Sleep(remoteFilesCheckInterval);
                        totalElapsed += remoteFilesCheckInterval;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " Error checking for files to be picked up :" + e.Message
                    + ". Elapsed time " + (totalElapsed / 60000));
                    throw new Exception("Error checking for files to be picked up :" + e.Message
                    + ". Elapsed time " + (totalElapsed / 60000));
                }
            }
            return done;
        }
        /// <summary>
        /// Deletes every file whose name ends in "cntl". Each other file is moved to the path
        /// formed by replacing localOutgoingDir with rmlPositionsBackup, plus a "." and a
        /// yyyyMMdd_HHmmss timestamp, so "a.csv" is stored as "a.csv." followed by that stamp.
        /// </summary>
        private static void backupOutgoingFiles()
        {

            string[] files = Directory.GetFiles(localOutgoingDir);
            foreach (string file in files)
            {
                if (file.EndsWith("cntl"))
                {
                    File.Delete(file);
                }
                else
                {
                    File.Move(file, file.Replace(localOutgoingDir, rmlPositionsBackup) +
                        "." + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                }
            }
        }

        /// <summary>
        /// Downloads the files matching remote into local in ASCII mode; with delete true, WinSCP
        /// removes each remote source after transfer. Check throws if any transfer failed, and
        /// every error is printed and returned as 1.
        /// </summary>
        public static int getFiles(string remote, string local, bool delete = false)
        {
            try
            {
                SessionOptions sessionOptions = createSessionOptions();

                using (Session session = new Session())
                {
                    // Connect
                    session.Open(sessionOptions);

                    TransferOptions transferOptions = new TransferOptions();
                    // ASCII mode, unlike the binary mode used by putFiles, allows line endings to
                    // be converted during transfer.
                    transferOptions.TransferMode = TransferMode.Ascii;

                    TransferOperationResult transferResult;
                    transferResult = session.GetFiles(remote, local, delete, transferOptions);

                    // Throw on any error
                    transferResult.Check();

                    // Print results
                    foreach (TransferEventArgs transfer in transferResult.Transfers)
                    {
                        Console.WriteLine("Download of {0} succeeded", transfer.FileName);
                    }
                }

                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
                return 1;
            }
        }

        /// <summary>
        /// Removes the remote files matching the given path or mask; returns 0 once RemoveFiles
        /// returns and 1 on any exception.
        /// </summary>
        public static int deleteFiles(string remote)
        {
            try
            {
                SessionOptions sessionOptions = createSessionOptions();
                using (Session session = new Session())
                {
                    // Connect
                    session.Open(sessionOptions);
                    session.RemoveFiles(remote);
                }

                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
                return 1;
            }
        }

        /// <summary>
        /// Prints the name, size, permissions and modification time of each entry WinSCP lists in
        /// the folder; returns 1 on any error.
        /// </summary>
        public static int listFiles(string remote)
        {
            try
            {
                SessionOptions sessionOptions = createSessionOptions();

                using (Session session = new Session())
                {
                    // Connect
                    session.Open(sessionOptions);
                    RemoteDirectoryInfo directory = session.ListDirectory(remote);

                    foreach (RemoteFileInfo fileInfo in directory.Files)
                    {
                        Console.WriteLine(@"{0} with size {1}, permissions {2} and last modification at {3}",
                                                  fileInfo.Name, fileInfo.Length, fileInfo.FilePermissions, fileInfo.LastWriteTime);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
                return 1;
            }
        }

        /// <summary>
        /// 0 or 1
        /// 1 being not found
        /// 0  being found
        /// </summary>
        public static int fileExists(string remote, string wildcard, bool isExact = false)
        {
            RemoteDirectoryInfo directory = null;
            int returnCode = 1;
            // The mask is a case-insensitive regular expression matched anywhere in the name, so
            // "cntl" also matches "a.cntlx". The Regex is built outside the try, so an invalid
            // pattern throws to the caller instead of returning 1.
            Regex regex = new Regex(wildcard, RegexOptions.IgnoreCase);

            try
            {
                SessionOptions sessionOptions = createSessionOptions();

                using (Session session = new Session())
                {
                    // Connect
                    session.Open(sessionOptions);

                    if (!isExact)
                    {
                        directory = session.ListDirectory(remote); //remote
                    }

                   
                    // With isExact false, the listing is scanned and the first non-directory entry
                    // whose name matches sets the result to 0.
                    if (isExact && session.FileExists(remote))
                    {
                        returnCode = 0;
                    }
                    else
                    {
                        foreach (RemoteFileInfo fileInfo in directory.Files)
                        {
                            if (!fileInfo.IsDirectory && regex.IsMatch(fileInfo.Name))
                            {
                                returnCode = 0;
                                break;
                            }
                            returnCode = 1;
                        }
                    }

                }
                return returnCode;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
                return 1;
            }
        }

        /// <summary>
        /// Works like fileExists but repeats the check. It sleeps one interval before the first
        /// check, then relists and rechecks after each interval until a match or the timeout,
        /// returning 0 on a match and 1 otherwise. With the defaults of 5000 ms and 300000 ms,
        /// checks run at 5, 10, … 295 seconds, 59 in all.
        /// </summary>
        public static int pollFiles(string remote, string wildcard, int timeout, int interval, bool isExact = false)
        {
            int totalElapsed = 0;
            int returnCode = 1;
            RemoteDirectoryInfo directory = null;
            Regex regex = new Regex(wildcard, RegexOptions.IgnoreCase);

            try
            {
                SessionOptions sessionOptions = createSessionOptions();

                using (Session session = new Session())
                {
                    // Connect
                    session.Open(sessionOptions);

                    // This first listing is replaced inside the loop before it is ever scanned.
                    if (!isExact)
                    {
                        directory = session.ListDirectory(remote); //remote
                    }

                    Thread.Sleep(interval);
                    totalElapsed += interval;
                    while (returnCode == 1 && totalElapsed < timeout)
                    {
                        // recheck everytime
                        if (isExact && session.FileExists(remote))
                        {
                            returnCode = 0;
                        }
                        else
                        { 
                            if (!isExact)
                            {
                                directory = session.ListDirectory(remote);
                            }
                            foreach (RemoteFileInfo fileInfo in directory.Files)
                            {
                                if (!fileInfo.IsDirectory && regex.IsMatch(fileInfo.Name))
                                {
                                    returnCode = 0;
                                    break;
                                }
                                returnCode = 1;
                            }
                        }

                        // This step also runs after a match, so a found file still costs one more
                        // interval before the loop condition ends the loop.
                        if (totalElapsed >= timeout)
                        {
                            Console.WriteLine("Connection to remote server timed out. Elapsed time " + (totalElapsed / 60000) + " min");
                        }
                        else
                        {
                            Console.WriteLine("Waiting for incoming file processing. Elapsed time " + (totalElapsed / 60000) + " min");
                            Thread.Sleep(interval);
                            totalElapsed += interval;
                        }
                    }
                }
                return returnCode;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
                return 1;
            }
        }
        /// <summary>
        /// Uploads the files matching local to remote in binary mode; with delete true, WinSCP
        /// removes each local source after transfer. Returns 0 on success and 1 after printing any
        /// error.
        /// </summary>
        public static int putFiles(string local, string remote, bool delete = false)
        {
            try
            {
                SessionOptions sessionOptions = createSessionOptions();

                using (Session session = new Session())
                {
                    // Connect
                    session.Open(sessionOptions);

                    TransferOptions transferOptions = new TransferOptions();
                    transferOptions.TransferMode = TransferMode.Binary;

                    TransferOperationResult transferResult;
                    transferResult = session.PutFiles(local, remote, delete, transferOptions);

                    // Throw on any error
                    transferResult.Check();

                    // Print results
                    foreach (TransferEventArgs transfer in transferResult.Transfers)
                    {
                        Console.WriteLine("Upload of {0} succeeded", transfer.FileName);
                    }
                }
                return 0;  
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e);
                return 1;
            }
        }
        /// <summary>
        /// Builds WinSCP options from the switches. /PR must be exactly "SFTP" or "FTP" to set
        /// Protocol; otherwise Protocol keeps its WinSCP default. Only SFTP receives the /SSH host
        /// key fingerprint, and a port of 0 leaves the protocol's default port.
        /// </summary>
        private static SessionOptions createSessionOptions()
        {
            SessionOptions sessionOptions = new SessionOptions();
            sessionOptions.HostName = _server;
            sessionOptions.UserName = _userName;
            sessionOptions.Password = _password;

            if (_protocol == "SFTP")
            {
                sessionOptions.Protocol = Protocol.Sftp;
                sessionOptions.SshHostKeyFingerprint = _sshKey;
            }
            else if (_protocol == "FTP")
            {
                sessionOptions.Protocol = Protocol.Ftp;
            }

            if (_portNumber != 0)
            { 
                sessionOptions.PortNumber = _portNumber;
            }

            return sessionOptions;
        }
    }
}
