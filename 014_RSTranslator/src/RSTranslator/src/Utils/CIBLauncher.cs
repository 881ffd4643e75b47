/*
 * Runs an external batch file for a report batch and, when the batch ends with a non-zero exit
 * code, runs EldaNix.exe to load position logs. Launch builds the batch command line twice, once
 * for real use and once with the password masked for logging. It stores the arguments, result file
 * name and date in static fields, starts the process and waits for it. The Exited handler reads
 * those static fields to build the EldaNix arguments, so every caller of Launch shares that state.
 * ValidateArguments checks the common named arguments first and then those of the chosen launch
 * mode.
 */
using SOLRETOR.Business.Helpers;
using RSTranslator.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace RSTranslator.src.Utils
{
    public static class CIBLauncher
    {
        #region MS private variables

        const string ARGNAME_BATCHFILEPATH = "batchfilepath";
        const string ARGNAME_CIBFOLDERLOCATION = "cibfolderlocation";
        const string ARGNAME_USERNAME = "username";
        const string ARGNAME_USERPASSWORD = "userpassword";
        const string ARGNAME_DESIRABLEENVIRONMENT = "desirableenvironment";
        const string ARGNAME_LOCATIONFOROUTPUTFILES = "locationforoutputfiles";
        const string ARGNAME_BATCHNAMEVALUE = "batchnamevalue";
        const string ARGNAME_DATEVALUE = "datevalue";
        /// <summary>
        /// Inserted between the output folder and the batch name when BuildEldaNixArgs forms the
        /// import-log path.
        /// </summary>
        const string IMPORTLOGS_SUBPATH = "\\importLogs\\";
        const string CSV_EXTENSION = ".csv";
        const string ARGNAME_RML_TYPE = "rmltype";
        const string ARGNAME_LAUNCH_MODE = "launchmode";
        /// <summary>
        /// Default date for the batch command line when datevalue is absent; in that case EldaNix
        /// uses today's date in yyyyMMdd form instead.
        /// </summary>
        const string HARDCODED_DATE_VALUE = "TODAY";
        /// <summary>
        /// Polling interval in milliseconds while Launch waits for the Exited handler to finish.
        /// </summary>
        const int SLEEP_AMOUNT = 100;
        const string CIB_LAUNCH_MODE = "CIB";
        const string WS_LAUNCH_MODE = "WS";
        const string MASKED_PASSWORD = "****";

        /// <summary>
        /// Set by Launch and read by BuildEldaNixArgs, which runs from the Exited handler on
        /// another thread.
        /// </summary>
        static Dictionary<string, string> _appNamedArgs;
        /// <summary>
        /// Set in the Exited handler's finally block, so Launch stops polling even if starting
        /// EldaNix throws.
        /// </summary>
        static bool cibLauncherProcessExitedEventHandled = false;
        static string rmlFileName;
        static string date;
        #endregion MS private variables

        #region MS Public methods

        public static void Launch(Dictionary<string, string> appNamedArgs, string resultFileName)
        {
            _appNamedArgs = new Dictionary<string, string>();
            var cibBatchFilePath      = GetArgumentValue(ARGNAME_BATCHFILEPATH, appNamedArgs);
            var cibBatchFileArguments = BuildCIBCommandLine(appNamedArgs, resultFileName);
            // The logged copy puts **** in place of the password so the real value never reaches
            // the console.
            var loggedBatchFileArguments = BuildCIBCommandLine(appNamedArgs, resultFileName, true);

            _appNamedArgs = appNamedArgs;
            rmlFileName = resultFileName;
            // An empty default here lets BuildEldaNixArgs fall back to today's date.
            date = GetArgumentValue(ARGNAME_DATEVALUE, appNamedArgs, string.Empty);
            // Reset on each launch so that a flag left over from an earlier run cannot end the
            // wait loop early.
            cibLauncherProcessExitedEventHandled = false;

            var consoleLogBuilder = new ConsoleLogBuilder();
            // A missing launchmode argument becomes an empty string, which GetLaunchModeName
            // reports as the unknown mode.
            string launchModeName = GetLaunchModeName(GetArgumentValue(ARGNAME_LAUNCH_MODE, appNamedArgs));
            consoleLogBuilder.WriteLine(SOLRETOR.Business.LogCategory.Output, string.Format("{0} Launcher Batch File: {1}", launchModeName, cibBatchFilePath));
            consoleLogBuilder.WriteLine(SOLRETOR.Business.LogCategory.Output, string.Format("{0} Launcher Command Line: {1}", launchModeName, loggedBatchFileArguments));
            // With UseShellExecute false, the batch file is started directly and shares this
            // process's console.
            var cibBatchProcess = Process.Start(new ProcessStartInfo() { FileName = cibBatchFilePath, Arguments = cibBatchFileArguments, UseShellExecute = false });
            // Exited fires only when EnableRaisingEvents is true, so this must be set for the
            // EldaNix fallback to run.
            cibBatchProcess.EnableRaisingEvents = true;
            cibBatchProcess.Exited += CIBLauncher_Exited;
            cibBatchProcess.WaitForExit();
            // The Exited handler runs on another thread and may still be running EldaNix after
            // WaitForExit returns. For a non-zero exit code the loop polls every 100 ms until the
            // handler sets the flag; for exit code 0 it returns at once.
            while (cibBatchProcess.ExitCode != 0 && !cibLauncherProcessExitedEventHandled)
            {
                Thread.Sleep(SLEEP_AMOUNT);
            }
        }

        /// <summary>
        /// Comparison ignores case: "cib" gives "CIB", "Ws" gives "Web Services", and anything
        /// else, including an empty string, gives the unknown-mode text. A null argument would
        /// throw on ToLower.
        /// </summary>
        public static string GetLaunchModeName(string launchModeKey)
        {
            var result = launchModeKey.ToLower();
            if (result == CIB_LAUNCH_MODE.ToLower()) return CIB_LAUNCH_MODE;
            if (result == WS_LAUNCH_MODE.ToLower()) return "Web Services";
            return "CIB Processing - Unknown Mode";
        }

        #endregion MS Public methods

        #region MS Private methods

        /// <summary>
        /// The flag is set whatever the exit code is, so the wait loop in Launch always ends once
        /// this handler completes.
        /// </summary>
        private static void CIBLauncher_Exited(object sender, EventArgs e)
        {
            try
            {
                if (((Process)sender).ExitCode != 0)
                    LaunchEldaNix();
            }
            finally
            {
                CIBLauncher.cibLauncherProcessExitedEventHandled = true;
            }
        }

        private static void LaunchEldaNix()
        {
            string eldaNixArgs = BuildEldaNixArgs();
            // The handler waits for EldaNix to finish, so the flag is set only after it exits.
            var eldaNixProcess = Process.Start(new ProcessStartInfo() { FileName = "EldaNix.exe", Arguments = eldaNixArgs, UseShellExecute = false });
            eldaNixProcess.WaitForExit();
        }

        /// <summary>
        /// Example: output folder Out, batch name Daily, no date and result file C:\r\pos.xml give
        /// LoadPositionLogs_XML "Out\importLogs\Daily.yyyyMMdd" "C:\r\pos.csv", with today's date
        /// in place of yyyyMMdd. The result path keeps its folder and name, and its extension
        /// becomes .csv.
        /// </summary>
        private static string BuildEldaNixArgs()
        {
            var result = string.Empty;

            var batchPositionReportFileDate = string.IsNullOrEmpty(date) ? DateTime.Today.ToString("yyyyMMdd") : date;
            result = "LoadPositionLogs_XML ";
            result += "\"" + GetArgumentValue(ARGNAME_LOCATIONFOROUTPUTFILES, _appNamedArgs) + IMPORTLOGS_SUBPATH + GetArgumentValue(ARGNAME_BATCHNAMEVALUE, _appNamedArgs) + "." + batchPositionReportFileDate + "\" \"" + Path.GetDirectoryName(rmlFileName) + "\\" + Path.GetFileNameWithoutExtension(rmlFileName) + CSV_EXTENSION + "\"";
            var consoleLogBuilder = new ConsoleLogBuilder();
            consoleLogBuilder.WriteLine(SOLRETOR.Business.LogCategory.Output, string.Format("EldaNix Command Line: {0}", result));
            
            return result;
        }

        /// <summary>
        /// The arguments are positional and always appear in this order: CIB folder, environment,
        /// batch name, date (TODAY if absent), user name, password, output location, result file,
        /// RML type and launch mode. Each value is followed by a space, so the result ends with
        /// one. A missing argument still takes its slot as an empty value.
        /// </summary>
        private static string BuildCIBCommandLine(Dictionary<string, string> appNamedArgs, string resultFileName, bool maskPassword = false)
        {
            var result = new StringBuilder();

            AppendArgument(result, GetArgumentValue(ARGNAME_CIBFOLDERLOCATION, appNamedArgs), true);
            AppendArgument(result, GetArgumentValue(ARGNAME_DESIRABLEENVIRONMENT, appNamedArgs)); 
            AppendArgument(result, GetArgumentValue(ARGNAME_BATCHNAMEVALUE, appNamedArgs), true);
            AppendArgument(result, GetArgumentValue(ARGNAME_DATEVALUE, appNamedArgs, HARDCODED_DATE_VALUE));
            string userNameValue     = GetArgumentValue(ARGNAME_USERNAME, appNamedArgs);
            string userPasswordValue = maskPassword ? MASKED_PASSWORD : GetArgumentValue(ARGNAME_USERPASSWORD, appNamedArgs);
            // User name and password go through StringHelper.EnquoteString rather than the
            // needEnquote flag.
            AppendArgument(result, StringHelper.EnquoteString(userNameValue));
            AppendArgument(result, StringHelper.EnquoteString(userPasswordValue));
            AppendArgument(result, GetArgumentValue(ARGNAME_LOCATIONFOROUTPUTFILES, appNamedArgs), true);
            AppendArgument(result, resultFileName, true);
            AppendArgument(result, GetArgumentValue(ARGNAME_RML_TYPE, appNamedArgs));
            AppendArgument(result, GetArgumentValue(ARGNAME_LAUNCH_MODE, appNamedArgs));

            return result.ToString();
        }

        /// <summary>
        /// Example: "C:\a b" with needEnquote gives "C:\a b" in double quotes followed by a space;
        /// without it the value is appended bare.
        /// </summary>
        private static void AppendArgument(StringBuilder commandLine, string argValue, bool needEnquote = false)
        {
            if (needEnquote)
            {
                commandLine.AppendFormat("\"{0}\" ", argValue);
            }
            else
            {
                commandLine.AppendFormat("{0} ", argValue);
            }
        }

        private static string GetArgumentValue(string argName, Dictionary<string, string> appNamedArgs)
        {
            return GetArgumentValue(argName, appNamedArgs, string.Empty);
        }

        /// <summary>
        /// The default is used only when the key is absent; a key with an empty value returns
        /// empty, so datevalue="" does not become TODAY.
        /// </summary>
        private static string GetArgumentValue(string argName, Dictionary<string, string> appNamedArgs, string defaultValue)
        {
            string result = defaultValue;
            if (appNamedArgs.ContainsKey(argName))
                result = appNamedArgs[argName];
            return result;
        }

        #endregion MS Private methods

        #region MS Public Methods

        /// <summary>
        /// Validation stops at the first missing argument, so errorMessage describes only that one.
        /// The launch mode is compared ignoring case, and an empty or unrecognised mode fails with
        /// the launch-mode message.
        /// </summary>
        public static bool ValidateArguments(Dictionary<string, string> appNamedArgs, ref string errorMessage)
        {
            if (!ValidateCommonArguments(appNamedArgs, ref errorMessage)) return false;
            var result = GetArgumentValue(ARGNAME_LAUNCH_MODE, appNamedArgs).ToLower();
            if (result == CIB_LAUNCH_MODE.ToLower()) return ValidateCIBArguments(appNamedArgs, ref errorMessage);
            if (result == WS_LAUNCH_MODE.ToLower()) return ValudateWSArguments(appNamedArgs, ref errorMessage);
            errorMessage = string.Format("Error: parameter -{0} (Launch Mode, supported ones are CIB|WS) is missed", ARGNAME_LAUNCH_MODE);
            return false;
        }

        /// <summary>
        /// WS mode requires nothing beyond the common arguments.
        /// </summary>
        private static bool ValudateWSArguments(Dictionary<string, string> appNamedArgs, ref string errorMessage)
        {
            return true;
        }

        /// <summary>
        /// CIB mode also needs the folder, batch name and output location, which
        /// BuildCIBCommandLine places in quotes.
        /// </summary>
        private static bool ValidateCIBArguments(Dictionary<string, string> appNamedArgs, ref string errorMessage)
        {
            ReportBatchValidationItem[] validationItems = new ReportBatchValidationItem[] { 
                                                            new ReportBatchValidationItem(ARGNAME_CIBFOLDERLOCATION, "Error: parameter -{0} (CIB Folder Location) is missed"),
                                                            new ReportBatchValidationItem(ARGNAME_BATCHNAMEVALUE, "Error: parameter -{0} (Batch Name) is missed"),
                                                            new ReportBatchValidationItem(ARGNAME_LOCATIONFOROUTPUTFILES, "Error: parameter -{0} (Output Location for CIB Files) is missed")
                                                        };
            return ValidateArgumentsInternal(appNamedArgs, ref errorMessage, validationItems);
        }

        private static bool ValidateCommonArguments(Dictionary<string, string> appNamedArgs, ref string errorMessage)
        {
            ReportBatchValidationItem[] validationItems = new ReportBatchValidationItem[] { 
                                                            new ReportBatchValidationItem(ARGNAME_DATEVALUE, "Error: parameter -{0} (Run Date) is missed"),
                                                            new ReportBatchValidationItem(ARGNAME_USERNAME, "Error: parameter -{0} (User Name) is missed"),
                                                            new ReportBatchValidationItem(ARGNAME_USERPASSWORD, "Error: parameter -{0} (Password) is missed"),
                                                            new ReportBatchValidationItem(ARGNAME_RML_TYPE, "Error: parameter -{0} (RML Type, supported ones are RML3|RML4) is missed"),
                                                            new ReportBatchValidationItem(ARGNAME_DESIRABLEENVIRONMENT, "Error: parameter -{0} (Environment, supported ones are UAT|PROD) is missed")
                                                        };
            return ValidateArgumentsInternal(appNamedArgs, ref errorMessage, validationItems);
        }

        /// <summary>
        /// An empty value counts as missing, the same as an absent one. The item's {0} is filled
        /// with the argument name, e.g. "Report Batch Parameters validation : Error: parameter
        /// -username (User Name) is missed".
        /// </summary>
        private static bool ValidateArgumentsInternal(Dictionary<string, string> appNamedArgs, ref string errorMessage, ReportBatchValidationItem[] validationItems)
        {
            foreach (var validationItem in validationItems)
            {
                var arg = GetArgumentValue(validationItem.argumentName, appNamedArgs);
                if (string.IsNullOrEmpty(arg))
                {
                    var errorText = string.Format(validationItem.errorMessage, validationItem.argumentName);
                    errorMessage = string.Format("Report Batch Parameters validation : {0}", errorText);
                    return false;
                }
            }
            return true;
        }
        #endregion

    }
}
