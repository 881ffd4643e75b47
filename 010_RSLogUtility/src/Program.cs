/*
 * Command-line entry point that checks a feature licence, then runs one position-log command named
 * by the first argument through the shared Rml3Helper or Rml4Helper instances. Main runs the
 * licence check and hands the arguments to Run. Run may open an issue-map stream chosen by a
 * fourth flag, runs the command and then closes the stream. The map path is found by reading a
 * settings XML under the local application data folder and taking the path it names. The outcome
 * is reported through the shared static ERROR_CODE, which stays 0 unless a failure is caught and
 * then becomes -1.
 */
using System;
using System.Linq;
using MidaDor;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using SOLRETOR.FeatureManager;

namespace RSLogUtility
{
    class Program
    {
        /// <summary>
        /// Shared exit code. It starts at 0 and is only ever set to -1, by Main or Run, so a run
        /// that finishes without a caught exception reports 0.
        /// </summary>
        static int ERROR_CODE = 0;
        /// <summary>
        /// Appended straight to the local application data folder path, so the leading backslash
        /// supplies the separator. The RML3 path below works the same way.
        /// </summary>
        static string RML4_ISSUE_RELATIVE_MAP_PATH = "\\SelvoTia\\Settings\\SynoLinSettingsRML4.xml";
        static string RML3_ISSUE_RELATIVE_MAP_PATH = "\\SelvoTia\\Settings\\SynoLinSettings.xml";
        /// <summary>
        /// Four arguments means command, input, output and the -d4/-d3 map flag. Any count of at
        /// least this many triggers loading the issue map.
        /// </summary>
        static int CORRECT_ARGS_COUNT = 4;
        /// <summary>
        /// Both helpers are built once, when the class is first used, and are shared by every
        /// command.
        /// </summary>
        static Rml4Helper rh4 = new Rml4Helper();
        static Rml3Helper rh3 = new Rml3Helper(CSVProcessingType.ExternalLibraryProcessing);

        static int Main(string[] args)
        {
            try
            {
                // The licence check is skipped while a debugger is attached.
                if (!Debugger.IsAttached)
                {
                    CheckTalsaVelLicense();
                }
            }
            catch (Exception ex)
            {
                // A licence refusal, or any exception other than an access violation from the
                // check, ends here and Run is never reached.
                Console.WriteLine(ex.Message);
                ERROR_CODE = -1;
                return ERROR_CODE;
            }
            return Run(args);
        }

        /// <summary>
        /// The work after the licence check: runs the command named by the first argument and
        /// returns the exit code.
        /// </summary>
        internal static int Run(string[] args)
        {
            try
            {
                string help = "\r\nUsage: RSLogUtility.exe commandName\r\n\r\ncommandName (one of the following)\r\n" +
                    "--RM Log processing commands\r\n" +
                    "LoadPositionLog_CSV        : Enrich CSV formatted RML3 Position Log file from CIB, WS or RM4\r\n" +
                    "LoadPositionLog_XML        : Transform XML formatted RML4 Position Log file from RM4\r\n" +
                    "LoadPositionLogs_XML       : Transform multiple XML formatted RML4 Position Log file from CIB\r\n" +
                    "LoadMSPositionLog_XML      : Transform XML formatted RML4 Position Log file from WS and Managed Services\r\n" +
                    "[-d4/-d3]                  : Load SOLRETORIssuesMap.csv from RML4/3 settings file\r\n\r\n";
                // "/H" prints help and carries on. With no arguments at all, the exit code is set
                // to -1.
                if (args.Contains("/H") || args.Length == 0)
                {
                    // Testing for no arguments here also keeps args[0] from being read on an empty
                    // array. With "/H" present, help is printed and dispatch still runs, so "/H"
                    // alone matches no command and returns 0.
                    if (args.Length == 0)
                    {
                        ERROR_CODE = -1;
                        throw new Exception("RSLogUtility: Invalid number of arguments\n" + help);
                    }
                    Console.Write(help);
                }

                string inputFile = string.Empty;
                string outputFile = string.Empty;
                string inputDirectory = string.Empty;
                Stream issueMap = null;

                // A fourth argument must be -d4 or -d3. Any other value throws
                // NotImplementedException, which ends in Run's catch.
                if (args.Count() >= CORRECT_ARGS_COUNT)
                {
                    // The map is opened before any command's own argument checks, so a bad flag
                    // fails here even when the command name is unknown.
                    issueMap = LoadIssuesMap(args[3]);
                }

                if (args[0] == "LoadPositionLog_CSV")
                {
                    string usage_UP = "Usage: RSLogUtility.exe " + args[0] + "  <inputFile> <outputFile>";
                    // Accepts three arguments (no map) or four (with map). Any other count is
                    // rejected.
                    if (args.Length != 3 && args.Length != CORRECT_ARGS_COUNT)
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage_UP);
                        throw new ArgumentException("Wrong number of arguments. " + usage_UP);
                    }

                    inputFile = args[1];
                    outputFile = args[2];

                    rh3.processPositionLogCSV(inputFile, outputFile, issueMap);
                }
                else if (args[0] == "LoadPositionLogs_XML")
                {
                    string usage_UPs = "Usage: RSLogUtility.exe " + args[0] + "  <inputDirectory> <outputFile>";
                    if (args.Length != 3 && args.Length != CORRECT_ARGS_COUNT)
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage_UPs);
                        throw new ArgumentException("Wrong number of arguments. " + usage_UPs);
                    }

                    inputDirectory = args[1];
                    outputFile = args[2];

                    // The output is removed before the input directory is checked, so an existing
                    // output file is deleted even when the directory is missing.
                    if (File.Exists(outputFile))
                    {
                        File.Delete(outputFile);
                    }
                    if (Directory.Exists(inputDirectory))
                    {
                        var dir = new DirectoryInfo(inputDirectory);
                        var subDirs = dir.GetDirectories();
                        // Only files directly inside each immediate subdirectory are processed.
                        // Files at the top of inputDirectory and in deeper folders are not
                        // visited.
                        foreach (var subDir in subDirs)
                        {
                            var fi = subDir.GetFiles();
                            foreach (var innerFile in fi)
                            {
                                try
                                {
                                    Console.WriteLine();
                                    Console.WriteLine("-- Processing File: " + innerFile.Name);
                                    // The issue map's reader closes the stream after each file, so
                                    // it is opened again for the next one.
                                    if (issueMap != null && !issueMap.CanRead)
                                    {
                                        issueMap = LoadIssuesMap(args[3]);
                                    }
                                    rh4.ProcessPositionLog(innerFile.FullName.ToString(), outputFile, issueMap, true);
                                }
                                catch
                                {
                                    // A failure on one file is swallowed so the remaining files
                                    // still run, and it does not change the exit code.
                                    Console.WriteLine("Unable to process file " + innerFile.FullName.ToString() + ". Skipping to the next file.");
                                }
                            }
                        }
                    }
                    else
                    {
                        // A missing input directory is only reported. ERROR_CODE stays unchanged,
                        // so the run can still exit with 0.
                        Console.WriteLine("Input directory does not exist: " + inputDirectory);
                    }
                }
                else if (args[0] == "LoadPositionLog_XML")
                {
                    string usage_UPxmls = "Usage: RSLogUtility.exe " + args[0] + "  <inputFile> <outputFile>";

                    // With fewer than three arguments, reading args[2] throws
                    // IndexOutOfRangeException, which Run's catch turns into -1. The next branch
                    // behaves the same way.
                    inputFile = args[1];
                    outputFile = args[2];

                    rh4.ProcessPositionLog(inputFile, outputFile, issueMap, false);
                }
                else if (args[0] == "LoadMSPositionLog_XML")
                {
                    string usage_UPxmlss = "Usage: RSLogUtility.exe " + args[0] + "  <inputFile> <outputFile>";

                    string inputFileMS = args[1];
                    string outputFileMS = args[2];

                    rh4.ProcessPositionLogMS(inputFileMS, outputFileMS, issueMap, false);
                }
                // Run owns the stream returned by LoadIssuesMap and closes it once the command is
                // done.
                if (issueMap != null)
                {
                    issueMap.Close();
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here. The message is printed and the exit code becomes -1.
                Console.WriteLine(ex.Message);
                ERROR_CODE = -1;
            }
            return ERROR_CODE;
        }

        /// <summary>
        /// Maps the flag to an open read-only stream for the issue map, or to null when the
        /// settings file or its map path is absent. The caller owns and closes the stream.
        /// </summary>
        private static Stream LoadIssuesMap(string consoleKey)
        {
            if (consoleKey == null)
            {
                return null;
            }
            switch (consoleKey)
            {
                case "-d4":
                    {
                        var mapPathRML4 = DetectIssuesMap(true);
                        if (string.IsNullOrEmpty(mapPathRML4))
                        {
                            return null;
                        }
                        // FileShare.ReadWrite lets other handles keep the file open for reading or
                        // writing. A relative path is resolved against the current directory, and
                        // a path that does not exist makes the constructor throw, which ends in
                        // Run's catch.
                        return new FileStream(mapPathRML4, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    }
                case "-d3":
                    {
                        var mapPathRML3 = DetectIssuesMap(false);
                        if (string.IsNullOrEmpty(mapPathRML3))
                        {
                            return null;
                        }
                        return new FileStream(mapPathRML3, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    }
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Builds the settings path from the local application data folder; for example, with
        /// detectRML4 true it is &lt;LocalAppData&gt;\SelvoTia\Settings\SynoLinSettingsRML4.xml.
        /// That path is returned only if the file exists, otherwise an empty string.
        /// </summary>
        private static string DetectSynoLinSettings(bool detectRML4)
        {
            string filePath = string.Empty;

            var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (detectRML4)
            {
                filePath = appData + RML4_ISSUE_RELATIVE_MAP_PATH;
            }
            else
            {
                filePath = appData + RML3_ISSUE_RELATIVE_MAP_PATH;
            }

            if (File.Exists(filePath))
            {
                return filePath;
            }
            return string.Empty;
        }

        /// <summary>
        /// Chains the settings lookup with reading the map path from that file. An empty result
        /// from either step becomes an empty result here.
        /// </summary>
        private static string DetectIssuesMap(bool detectRML4)
        {
            var settings = DetectSynoLinSettings(detectRML4);

            if (string.IsNullOrEmpty(settings))
            {
                return string.Empty;
            }

            // Malformed XML throws here and ends in Run's catch with exit code -1.
            XDocument doc = XDocument.Load(settings);
            // The first SOLRETORIssuesMapPath element at any depth is used, and its text is taken as
            // the path unchanged. If that text is empty, no map is loaded.
            var issueMapPath = doc.Root.Descendants("SOLRETORIssuesMapPath");
            // Descendants excludes the root itself, so a root element with this name would not be
            // found.
            if (issueMapPath.Count() == 0)
            {
                return string.Empty;
            }
            return issueMapPath.First().Value;
        }

        /// <summary>
        /// This attribute lets the catch below receive an access violation, which .NET Framework
        /// otherwise treats as a corrupted-state exception that ordinary catch blocks do not see.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        static void CheckTalsaVelLicense()
        {
            try
            {
                // Check license
                FeatureValidator featureValidator;
                featureValidator = new FeatureValidator(FeatureSet.Utilities);
                // A false result becomes an exception that Main reports before returning -1.
                if (featureValidator.IsFeatureAvailable(UtilityType.LogUtility, null) == false)
                {
                    throw new Exception("The current license key does not support this utility. Please contact TalsaVel.");
                }
            }
            catch (AccessViolationException aex)
            {
                // Only an access violation is swallowed here. Its message is printed and the
                // program goes on as if the check had passed.
                Console.WriteLine("Exception while checking license, continuing execution... " + aex.Message);
            }
        }
    }
}
