using System;
using System.Text;
using System.Windows.Forms;
using SOLRETOR.Presentation.SynoLin.Forms;
using System.IO;
using System.Configuration;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.Collections.Generic;

namespace RSRMapper
{
    // Now a Winforms application is expected to be launched as a console application
    // N.B.: a console application cannot be launched as a winforms application, otherwise we just get a command window displayed
    static class Program
    {
        private static string RUNMODE_FLAG_NAME = "-runmode";
        private static string RUNMODE_CONSOLE_FLAG_VALUE = "console";
        private static string RUNMODE_GUI_FLAG_VALUE = "gui";

        private static string RSRGENERATOR_FILENAME_KEY = "RSRGeneratorFileName";
        private static string RSRGENERATOR_FILENAME_DEFAULT_VALUE = "RSTranslator.exe";
        private static string RSRGENERATOR_WAITFORUSERINPUT_FLAG = "-waitforuserinput";

        internal static RunModeType runModeType = RunModeType.Defaut;
        internal static string rsrGeneratorCommandLine = string.Empty;
        // The arguments without the run mode pair: the editor opens the first as a project.
        internal static string[] passedOnArgs = new string[0];

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Japanese culture languages uses "," as decimal point but we do need to use "." as decimal point...
            // quick and dirty fix: Forcing "." as decimal poin at application level.
            CultureInfo customCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            // Only the decimal separator is overridden; group separator, dates and other culture
            // settings stay as the user's culture has them.
            customCulture.NumberFormat.NumberDecimalSeparator = ".";
            // Application.CurrentCulture sets the culture of the current thread, which is the
            // thread that runs the GUI or starts the translator.
            Application.CurrentCulture = customCulture;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Must run before the mode check, because it is the only place runModeType and the
            // translator command line get set.
            ProcessCommandLine(args);

            // Default and Gui both fall through to the editor; only an explicit "-runmode console"
            // starts the translator.
            if (runModeType == RunModeType.Console)
            {
                RunAsConsoleApplication();
            }
            else
            {
                RunAsGUIApplication(passedOnArgs);
            }
        }

        internal static void ProcessCommandLine(string[] args)
        {
            // With no arguments the mode stays Defaut and the command line stays empty.
            if (args.Length < 1) return;

            //file path strings must be preserved, contains spaces...
            StringBuilder sbCommandLine = new StringBuilder();
            List<string> passedOn = new List<string>();
            // Every argument except the run mode pair is passed on to the translator, or to the
            // editor, in its original order.
            for (int i = 0; i < args.Length; i++)
            {
                string argLoop = args[i];
                if (string.IsNullOrEmpty(argLoop))
                {
                    // An empty argument aborts start-up with an exception instead of being
                    // silently dropped.
                    throw new InvalidDataException("argument can't be null or empty");
                }
                //"-runmode gui|console" --> default value: "gui"
                if ((argLoop.ToLower().CompareTo(RUNMODE_FLAG_NAME) == 0) &&
                    (i < (args.Length - 1)))
                {
                    // Skips the value so it is not copied to the translator's command line.
                    i++;
                    string nextArg = args[i];
                    if (nextArg.ToLower().CompareTo(RUNMODE_CONSOLE_FLAG_VALUE) == 0)
                    {
                        runModeType = RunModeType.Console;
                        continue;
                    }
                    else if (nextArg.ToLower().CompareTo(RUNMODE_GUI_FLAG_VALUE) == 0)
                    {
                        runModeType = RunModeType.Gui;
                        continue;
                    }
                }
                // A "-runmode" that is the last argument, or is followed by a value other than gui
                // or console, is passed on as an ordinary argument together with that value.
                // Arguments are joined with single spaces; an argument containing spaces or quotes
                // is quoted so that it reaches the translator as a single argument.
                sbCommandLine.Append(string.Format("{0} ", QuoteArgument(argLoop)));
                passedOn.Add(argLoop);
            }

            // Example: "-runmode console a b" yields "-waitforuserinput a b " (with a trailing
            // space).
            rsrGeneratorCommandLine = string.Format("{0} {1}", RSRGENERATOR_WAITFORUSERINPUT_FLAG, sbCommandLine.ToString());
            passedOnArgs = passedOn.ToArray();
        }

        private static string QuoteArgument(string arg)
        {
            if (arg.IndexOfAny(new char[] { ' ', '\t', '"' }) < 0) return arg;
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                sb.Append(c);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        private static void RunAsGUIApplication(string[] args)
        {
            Application.Run(new SynoLinMainForm(args));
        }

        internal static void RunAsConsoleApplication()
        {
            // The translator executable can be overridden in app settings; a missing or empty key
            // falls back to the default name.
            string processFileName = System.Configuration.ConfigurationManager.AppSettings[RSRGENERATOR_FILENAME_KEY];
            if (string.IsNullOrEmpty(processFileName))
            {
                processFileName = RSRGENERATOR_FILENAME_DEFAULT_VALUE;
            }
            // A name without a folder is the translator beside RSRMapper.exe, where Windows looks
            // first; Mono looks only in the current folder and the PATH, for files marked executable.
            processFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, processFileName);

            Process rsrGenConsoleProcess = new Process();
            rsrGenConsoleProcess.StartInfo.FileName = processFileName; //calls RSTranslator.exe
            rsrGenConsoleProcess.StartInfo.Arguments = rsrGeneratorCommandLine;
            // Without the shell the file name is resolved as an executable, and no stream is
            // redirected, so the translator uses its own console window.
            rsrGenConsoleProcess.StartInfo.UseShellExecute = false;
            rsrGenConsoleProcess.StartInfo.RedirectStandardInput = false;
            rsrGenConsoleProcess.StartInfo.RedirectStandardOutput = false;
            rsrGenConsoleProcess.StartInfo.RedirectStandardError = false;
            rsrGenConsoleProcess.StartInfo.CreateNoWindow = false;
            rsrGenConsoleProcess.EnableRaisingEvents = true;
            
            rsrGenConsoleProcess.Start();
            // Blocks until the translator exits, so the editor process lives as long as the
            // translator; the exit code is not read.
            rsrGenConsoleProcess.WaitForExit();
            return;
        }
    }
}
