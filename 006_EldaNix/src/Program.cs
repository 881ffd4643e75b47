/*
 * Checks a feature licence, then runs one command named by the first argument: business-date
 * arithmetic, CSV edits, Excel extraction, risk-result and RML conversion, XSD and Tableau edits,
 * or position-log loading. Main does the licence check and hands off to Run. Run first resolves
 * the holidays path through InitSettings, then matches args[0] against its own chain of commands;
 * when none matches, it tries RSLogUtils and then RSRmlUtils. Most commands check their argument
 * count, copy the arguments into locals and call one of the static helper objects shared across
 * the class. Failures reach the caller through the static ERROR_CODE, with -1 on failure, while
 * the two date commands end the process at once with their result as the exit code.
 */
using System;
using System.IO;
using MidaDor;
using System.Data;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using SOLRETOR.Common.Helpers;
using SOLRETOR.FeatureManager;

namespace EldaNix
{
    /// <summary>
    /// Keeps all state in statics (the helper objects, the resolved holidays path and the exit
    /// code), so every command in one process run uses the same instances.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Default configuration file names. Each is joined with CONFIGURATION_DIR and passed to
        /// AppDataPathHelper.AttachCommonAppDataFolderToSettings when the arguments don't name a
        /// file of their own.
        /// </summary>
        const string MARKETDATATA_CONFIG_FILE = "MarketData.config.xml";
        const string EXCEL_CONFIG_FILE = "RSExcel.Config.xml";
        const string META_CONFIG_FILE = "Meta.Config.xml";
        const string GDF_CONFIG_FILE = "GDF.Config.xml";
        const string HOLIDAY_CONFIG_FILE = "XHolidays.csv";
        const string CONFIGURATION_DIR = "Configuration";
        /// <summary>
        /// The helpers are built once by the static initializer before Main runs, and whichever
        /// command runs reuses them. The RML 3 and CSV helpers are constructed with
        /// CSVProcessingType.ExternalLibraryProcessing.
        /// </summary>
        private static RmlOverrideHelper rh = new RmlOverrideHelper();
        private static Rml3Helper rh3 = new Rml3Helper(CSVProcessingType.ExternalLibraryProcessing);
        private static Rml4Helper rh4 = new Rml4Helper();
        private static RSCSVHelper ch = new RSCSVHelper(CSVProcessingType.ExternalLibraryProcessing);
        private static TableauXMLHelper th = new TableauXMLHelper();
        private static XsdHelper xh = new XsdHelper();
        /// <summary>
        /// Both Excel commands replace this with a new ExcelHelper built from their input and
        /// config files before using it.
        /// </summary>
        private static ExcelHelper eh = new ExcelHelper();
        private static MetaHelper mh = new MetaHelper();
        public static GdfHelper gh = new GdfHelper();
        /// <summary>
        /// Exit code shared by Main and Run. It starts at 0 and is set to -1 on failure; Run
        /// returns it, so a command that catches and only prints its own error leaves it at 0.
        /// </summary>
        private static int ERROR_CODE = 0;
        /// <summary>
        /// Filled by InitSettings and read by GetPriorBusinessDate and AddCol when they load the
        /// holiday table.
        /// </summary>
        private static string holidaysPath = String.Empty;
        private static string FundName = String.Empty;

        /// <summary>
        /// Treats a key as present only when appSettings holds a non-empty value. A missing key
        /// (null) and an empty string both give false, while a value of spaces counts as present.
        /// </summary>
        private static bool ConfigSettingExists(string key)
        {
            string appSettingValue = String.Empty;
            bool isEmptyConfigSetting = false;
            if (String.IsNullOrEmpty(ConfigurationManager.AppSettings[key]))
            {
                isEmptyConfigSetting = true;
            }
            return !isEmptyConfigSetting;
        }

        /// <summary>
        /// Must run before any command that loads holidays, since it sets holidaysPath and the CSV
        /// helper's backup folder.
        /// </summary>
        private static void InitSettings()
        {
            string appSettingValue = String.Empty;
            try
            {
                // The presence check reads appSettings directly, while the value itself is taken
                // from the typed Properties.Settings.Default.
                if (ConfigSettingExists("CSVBackup"))
                {
                    ch.BackupDir = EldaNix.Properties.Settings.Default.CSVBackup;
                }

                // Resolution order: a configured holidays path that exists; otherwise the
                // Configuration file under common app data. Without the key, it uses the file in
                // the current directory if one exists, else the same app-data file.
                if (ConfigSettingExists("HolidaysConfigFile"))
                {
                    holidaysPath = EldaNix.Properties.Settings.Default.HolidaysConfigFile;
                    // A configured path that is missing on disk falls back to the app-data file,
                    // never to the current directory.
                    if (!File.Exists(holidaysPath))
                    {
                        holidaysPath = 
                            AppDataPathHelper.AttachCommonAppDataFolderToSettings(Path.Combine(CONFIGURATION_DIR, HOLIDAY_CONFIG_FILE));
                    }
                }
                else if (File.Exists(Path.Combine(Environment.CurrentDirectory, HOLIDAY_CONFIG_FILE)))
                {
                    holidaysPath = Path.Combine(Environment.CurrentDirectory, HOLIDAY_CONFIG_FILE);
                }
                else
                {
                    holidaysPath =
                        AppDataPathHelper.AttachCommonAppDataFolderToSettings(Path.Combine(CONFIGURATION_DIR, HOLIDAY_CONFIG_FILE));
                }

            }
            catch (Exception e)
            {
                // Failures are only printed. holidaysPath keeps whatever was assigned before the
                // exception, possibly still the empty string.
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Returns the process exit code: -1 when the licence check throws, otherwise whatever Run
        /// returns.
        /// </summary>
        static int Main(string[] args)
        {

            try
            {
                // The check is skipped while a debugger is attached. GetExcelReportDate is skipped
                // here too, because that branch checks the ExcelUtility licence itself after
                // validating its arguments.
                if (!Debugger.IsAttached && args[0] != "GetExcelReportDate")
                {
                    CheckTalsaVelLicense();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                ERROR_CODE = -1;
                return ERROR_CODE;
            }

            return Run(args);
        }

        /// <summary>
        /// The work after the licence check: runs the command named by args[0] and returns the
        /// exit code (GetPriorBusinessDate and GetExcelReportDate end the process with the date as
        /// the exit code).
        /// </summary>
        internal static int Run(string[] args)
        {
            try
            {
                // Runs before the dispatch so that holidaysPath is resolved before
                // GetPriorBusinessDate or AddCol reads it.
                InitSettings();

                string validUsage = @"
Usage: RS_Utility.exe commandName

commandName (one of the following)
--RS Utility Commands
CreateMetaFileFromTemplate : create RM Meta file based on template
GenerateCustomSeries       : generate custom series based on the configuration file 
GetPriorBusinessDate       : calculate prior business date

--CSV or Text commands (deprecated use RSTextUtility)
LookupData                 : add columns of data from CSV to file based on Key
AddCol                     : add a column using supplied contant value or business date
SelectData                 : add columns of data from CSV based on column name
GroupData                  : perform aggregate operation on input data and add to output data
Union                      : combine multiple CSV files of same format
ConcatentateCols           : merge a list of columns

--Excel commands (deprecated use RSExcelUtility)
TransformExcelSource       : extract a range of data from Excel workbook
GetExcelReportDate         : extract a single cell and convert to date

--MSCI RM Result commands (deprecated use RSRmlUtility)
ProcessRiskResults         : convert RM XML Report Result to CSV
ProcessRiskResultsPnL      : convert RM XML Report Result of Simulated PnL to CSV

";

                // args.Contains is the LINQ extension, so "/H" is found at any position. An empty
                // array throws with the usage text and sets -1; otherwise the usage is printed and
                // the dispatch below still runs on args[0].
                if (args.Contains("/H") || args.Length == 0)
                {
                    if (0 == args.Length)
                    {
                        ERROR_CODE = -1;
                        throw new Exception("RSUtlitiy: Invalid number of arguments" + "\n" + validUsage);
                    }

                    Console.Write(validUsage);
                }
                //Utility functions are not full blown MSCIReporting commands
                string inputFile = string.Empty;
                string unionFile = string.Empty;
                // Every local starts empty and each branch fills only what it needs;
                // GenerateCustomSeries relies on configFile still being empty to choose its
                // default map file.
                string configFile = string.Empty;
                string outputFile = string.Empty;
                string outputDir = string.Empty;
                string inputDir = string.Empty;
                string lookupDataSourceType = string.Empty;
                string lookupDataSource = string.Empty;
                string lookupColName = string.Empty;
                string inputDataSourceType = string.Empty;
                string groupBy = string.Empty;
                string columnList = string.Empty;
                string columnDelim = string.Empty;
                string columnName = string.Empty;
                string columnValue = string.Empty;
                string delim = string.Empty;
                string prefix = string.Empty;
                string factorName = string.Empty;
                string moveStartPoint = string.Empty;
                string moveEndPoint = string.Empty;
                string settings = string.Empty;
                Hashtable holidays = null;
                DataTable csv1 = new DataTable();
                DataTable csv2 = new DataTable();
                DataTable csv4 = new DataTable();
                string filterCol = string.Empty;
                string filterCriteria = string.Empty;

                //Get Business Date

                if (args[0] == "GetPriorBusinessDate")
                {
                    string usage1 = "Usage: EldaNix.exe " + args[0] + "  [YYYYMMDD] [\"T[+|-]\"N|\"T_LBD]\"";
                    try
                    {
                        DateTime date;
                        XDateTime xdate = new XDateTime();

                        // With only the command name the base date is today. Otherwise args[1]
                        // must be exactly yyyyMMdd, or ParseExact throws and the catch below
                        // rewraps the error with the usage text.
                        if (args.Length == 1)
                        {
                            date = DateTime.Today;
                        }
                        else
                        {
                            date = DateTime.ParseExact(args[1], "yyyyMMdd", null);
                        }

                        // Holidays are loaded from the path InitSettings resolved and given to
                        // XDateTime before any business-day shift, so the shift skips them.
                        holidays = ch.CSVtoHashtable(holidaysPath);
                        xdate.Holidays = holidays;
                        // Only a count of three arguments takes the shift from args[2]; two
                        // arguments, or more than three, shift back one business day.
                        if (args.Length == 3)
                        {
                            if (args[2] == "T_LBD")
                            {
                                xdate.Date = date;
                                xdate.DateType = XDateTimeType.Business;
                                xdate.LatestBusinessDay();
                            }
                            else
                            {
                                xdate.Date = date;
                                xdate.DateType = XDateTimeType.Business;
                                short days = 0;
                                // The first character is dropped and the rest parsed: "T+3" leaves
                                // "+3", giving 3 business days forward, and "T-2" gives -2. A
                                // remainder that doesn't parse as Int16 leaves days at 0.
                                Int16.TryParse(args[2].Substring(1), out days);
                                xdate.AddBusinessDays(days);
                            }
                        }
                        else
                        {
                            xdate.Date = date;
                            xdate.DateType = XDateTimeType.Business;
                            xdate.AddBusinessDays(-1);
                        }
                        // The result formatted as yyyyMMdd is an eight-digit number, which fits an
                        // Int32 exit code. Environment.Exit ends the process at once, so on
                        // success neither this catch nor Run's return is reached.
                        Environment.ExitCode = Int32.Parse(xdate.Date.ToString("yyyyMMdd"));
                        Environment.Exit(Environment.ExitCode); //kycker out immediately
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Problem in GetPriorBusinessDate: usage: " + usage1 + ":" + e.Message);
                    }
                }
                else if (args[0] == "GetExcelReportDate")
                {
                    string usage1 = "Usage: EldaNix.exe " + args[0] + "  <inputFile> <configFile>";

                    if (args.Length < 3)
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }

                    if (!Debugger.IsAttached && args[0] == "GetExcelReportDate")
                    {
                        // The licence check comes after argument validation. A failure throws to
                        // Run's outer catch, which gives -1.
                        CheckTalsaVelLicense(UtilityType.ExcelUtility);
                    }

                    inputFile = args[1];
                    configFile = args[2];


                    eh = new ExcelHelper(inputFile, configFile);
                    // The exit code is the integer GetReportDate returns, and Exit ends the
                    // process right after it.
                    Environment.ExitCode = eh.GetReportDate();
                    Environment.Exit(Environment.ExitCode); //kycker out immediately
                }
                else if (args[0] == "ProcessRiskResultsPnL")
                {
                    string usage1 = "Usage: EldaNix.exe " + args[0] + "  <inputFile> <outputFile>";

                    if (args.Length < 3)
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }
                    inputFile = args[1];
                    outputFile = args[2];
                    rh4.ProcessRiskResultsPnL(inputFile, outputFile, true);
                }
                else if (args[0] == "ProcessRiskResultsStats")
                {
                    string usage1 = "Usage: EldaNix.exe " + args[0] + "  <inputFile> <outputFile>";

                    if (args.Length < 3)
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }
                    inputFile = args[1];
                    outputFile = args[2];
                    // Same argument layout as ProcessRiskResultsPnL, but calls the statistics
                    // conversion; both pass true as the third argument.
                    rh4.ProcessRiskResultsStatistics(inputFile, outputFile, true);
                }

                else if (args[0] == "LookupData")
                {
                    //EldaNix.exe LookupData <inputFileSourceType(oledb | csv)> <inputSource> 
                    //          <lookupSourceType(oledb | csv)> <lookupSource> <outputFile> <lookupCol (default none)> <column Name> <prefix> <delim (default ,)>
                    string usage1 = "Usage: RSTextUtility.exe " + args[0] + " <inputFileSourceType(oledb | csv)> <inputSource> <lookupSourceType(oledb | csv)> <lookupSource> <outputFile> <lookupCol (default none)> <column Name> <prefix> <delim (default ,)> <path to configuration>";

                    // Accepts 7 to 11 arguments, each extra argument filling one more optional
                    // parameter. With exactly 7, the column name, prefix and timestamp value are
                    // all passed as empty strings.
                    if ((args.Length < 7) || (args.Length > 11))
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }
                    inputDataSourceType = args[1];
                    inputFile = args[2];
                    lookupDataSourceType = args[3];
                    lookupDataSource = args[4];
                    outputFile = args[5];
                    lookupColName = args[6];
                    // This is a static flag, so it stays false for any later CSV work in the same
                    // process.
                    RSCSVHelper.embraceCommaContent = false;
                    Console.WriteLine(String.Format("Input source: {0} ({1}) ", inputFile, inputDataSourceType));
                    Console.WriteLine(String.Format("Lookup source: {0} ({1}) ", lookupDataSource, lookupDataSourceType));
                    Console.WriteLine(String.Format("Output path: {0}", outputFile));
                    Console.WriteLine(String.Format("Lookup column: {0}", lookupColName));

                    // Example: with 9 arguments, columnName comes from args[7] and prefix from
                    // args[8], the delimiter keeps the helper's static value, and the timestamp
                    // argument is an empty string.
                    if (args.Length == 8)
                    {
                        columnName = args[7];
                        ch.lookupDataByCol(inputFile, inputDataSourceType, lookupDataSource, lookupDataSourceType, lookupColName, outputFile, columnName, "", "");
                    }
                    else if (args.Length == 9)
                    {
                        columnName = args[7];
                        prefix = args[8];
                        ch.lookupDataByCol(inputFile, inputDataSourceType, lookupDataSource, lookupDataSourceType, lookupColName, outputFile, columnName, prefix, "");
                    }
                    else if (args.Length == 10)
                    {
                        columnName = args[7];
                        prefix = args[8];
                        delim = args[9];
                        // The delimiter is also static; the 11-argument form sets it the same way.
                        MidaDor.RSCSVHelper.delim = delim;
                        ch.lookupDataByCol(inputFile, inputDataSourceType, lookupDataSource, lookupDataSourceType, lookupColName, outputFile, columnName, prefix, "");
                    }
                    else if (args.Length == 11)
                    {
                        columnName = args[7];
                        prefix = args[8];
                        delim = args[9];
                        MidaDor.RSCSVHelper.delim = delim;
                        // Only the 11-argument form forwards args[10] as the timestamp-change
                        // value; every shorter form passes an empty string.
                        string applyTimeStampChange = args[10];
                        ch.lookupDataByCol(inputFile, inputDataSourceType, lookupDataSource, lookupDataSourceType, lookupColName, outputFile, columnName, prefix, applyTimeStampChange);
                    }
                    else
                    {
                        ch.lookupDataByCol(inputFile, inputDataSourceType, lookupDataSource, lookupDataSourceType, lookupColName, outputFile, "", "", "");
                    }
                    Console.WriteLine("Finished");

                }
                else if (args[0] == "FilterData")
                {
                    //EldaNix.exe FilterData    <inputFile> <filterCol (default none)> <filterCriteria> <outputFile (default inputFile)> <delim (default ,)>";
                    string usage1 = "Usage: EldaNix.exe " + args[0] + "  <inputFile> <filterCol (default none)> <filterCriteria> <outputFile (default inputFile)> <delim (default ,)>";

                    // Accepts 4 to 6 arguments. With 4, the output is passed as an empty string;
                    // with 6, args[5] is added to the call as the delimiter.
                    if ((args.Length < 4) || (args.Length > 6))
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }

                    inputFile = args[1];
                    filterCol = args[2];
                    filterCriteria = args[3];

                    if (args.Length == 5)
                    {
                        outputFile = args[4];
                        ch.filterDataByCol(inputFile, filterCol, filterCriteria, outputFile);
                    }
                    else if (args.Length == 6)
                    {
                        outputFile = args[4];
                        delim = args[5];
                        ch.filterDataByCol(inputFile, filterCol, filterCriteria, outputFile, delim);

                    }
                    else
                    {
                        ch.filterDataByCol(inputFile, filterCol, filterCriteria, "");
                    }
                }
                else if (args[0] == "SelectData")
                {
                    //EldaNix.exe SelectData    <inputFile> <outputFile> <fieldList> <delim (default ,)>";
                    string usage1 = "Usage: EldaNix.exe " + args[0] + "  <inputFile> <outputFile> <fieldList> <delim (default ,)>";

                    // Exactly 4 or 5 arguments; without a fifth, "," is passed as the delimiter.
                    if ((args.Length != 4) && (args.Length != 5))
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }

                    inputFile = args[1];
                    outputFile = args[2];
                    columnList = args[3];

                    if (args.Length > 4)
                    {
                        delim = args[4];
                        ch.selectCols(inputFile, outputFile, columnList, delim);
                    }
                    else
                    {
                        ch.selectCols(inputFile, outputFile, columnList, ",");
                    }
                }
                else if (args[0] == "GroupData")
                {
                    //EldaNix.exe GroupData    <inputFile> <outputFile> <groupBy> <Operation(count default)> <delim(, default)>";
                    string usage1 = "Usage: EldaNix.exe " + args[0] + " <inputFile> <outputFile> <groupBy> <Operation(count default)> <delim(, default)>";

                    // Accepts 4 to 6 arguments, with the input file, output file and group-by
                    // column in args[1] to args[3].
                    if ((args.Length < 4) || (args.Length > 6))
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }

                    inputFile = args[1];
                    outputFile = args[2];
                    groupBy = args[3];

                    if (args.Length > 4)
                    {
                        factorName = args[4];
                    }

                    if (args.Length > 5)
                    {
                        delim = args[5];
                    }
                    ch.groupDataByCol(inputFile, outputFile, groupBy, "Count", ",");

                }
                else if (args[0] == "Union")
                {
                    //EldaNix.exe Union <inputFile> <unionFile> <outputFile(default inputFile>)";
                    string usage1 = "Usage: EldaNix.exe " + args[0] + " <inputFile> <unionFile> <outputFile(default inputFile>)";

                    // Accepts 3 or 4 arguments; with 3, outputFile is still empty when passed to
                    // unionFiles.
                    if ((args.Length < 3) || (args.Length > 4))
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }

                    inputFile = args[1];
                    unionFile = args[2];

                    if (args.Length > 3)
                    {
                        outputFile = args[3];
                    }

                    ch.unionFiles(inputFile, unionFile, outputFile);
                }
                else if (args[0] == "ConcatenateCols")
                {
                    //EldaNix.exe ConcatenateCols  <inputFile> <columnList> <columnName> <columnDelimeter>";
                    string usage1 = "Usage: EldaNix.exe " + args[0] + "  <inputFile> <columnList> <columnName> <columnDelimeter>";

                    // Exactly 5 arguments. The column delimiter comes from args[4], and a fixed
                    // "," is passed as the last argument.
                    if (args.Length != 5)
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }

                    inputFile = args[1];
                    columnList = args[2];
                    columnName = args[3];
                    columnDelim = args[4];
                    ch.concatenateCols(inputFile, columnList, columnName, columnDelim, ",");
                }
                else if (args[0] == "AddCol")
                {
                    //EldaNix.exe AddCol  <inputFile> <columnName> <columnValue>||T_0||T_1||T_2||T_LBD";
                    string usage1 = "Usage: EldaNix.exe " + args[0] + " <inputFile> <columnName> <columnValue>||T_0||T_1||T_2||T_LBD";

                    if (args.Length != 4)
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }

                    inputFile = args[1];
                    columnName = args[2];
                    columnValue = args[3];

                    // Only the four tokens T_0, T_1, T_2 and T_LBD are turned into dates; any
                    // other value is added as the literal column value.
                    if ((columnValue == "T_0") || (columnValue == "T_1") || (columnValue == "T_2") || (columnValue == "T_LBD"))
                    {
                        // The base date is now, passed in as DateTime.Now.ToString(), which uses
                        // the current culture's format.
                        XDateTime xdate = new XDateTime(DateTime.Now.ToString(), XDateTimeType.Business);
                        holidays = ch.CSVtoHashtable(holidaysPath);
                        xdate.Holidays = holidays;
                        if (columnValue == "T_LBD")
                        {
                            xdate.LatestBusinessDay();
                        }
                        else
                        {
                            short lags = 0;
                            // Substring(2) drops the "T_" prefix: "T_2" gives 2 and a shift of -2
                            // business days, and "T_0" gives a shift of 0.
                            Int16.TryParse(columnValue.Substring(2), out lags);
                            xdate.AddBusinessDays((short)(-lags));
                        }
                        // The token is replaced by the shifted date in yyyyMMdd form before the
                        // column is added.
                        columnValue = xdate.Date.ToString("yyyyMMdd");
                    }
                    ch.addCol(inputFile, columnName, columnValue);

                }
                else if (args[0] == "TransformExcelSource")
                {
                    string usage1 = "Usage: EldaNix.exe " + args[0] + "  <inputFile> <configFile> <outputDir> or EldaNix.exe " + args[0] + "  <inputFile> <outputDir>";

                    // Accepts 3 or 4 arguments. With 3, args[2] is the output folder and the
                    // config defaults to the RSExcel file under common app data.
                    if ((args.Length > 4) || (args.Length < 3))
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }

                    if (args.Length == 4)
                    {
                        inputFile = args[1];
                        configFile = args[2];
                        outputDir = args[3];
                    }
                    else if (args.Length == 3)
                    {
                        inputFile = args[1];
                        outputDir = args[2];
                        configFile = AppDataPathHelper.AttachCommonAppDataFolderToSettings(Path.Combine(CONFIGURATION_DIR, EXCEL_CONFIG_FILE));
                    }

                    // Checked before the workbook is read, so a missing folder fails without
                    // reading the input.
                    if (!Directory.Exists(outputDir))
                    {
                        throw new DirectoryNotFoundException("Error transforming Excel File: Output Directory does not exist");
                    }

                    eh = new ExcelHelper(inputFile, configFile);
                    DataSet ds = eh.ReadExcelFile();
                    // Each table in the returned DataSet is written to outputDir as TableName.csv,
                    // so the table names decide the file names.
                    foreach (DataTable t in ds.Tables)
                    {
                        RSCSVHelper.DataTableToCSV(t, Path.Combine(outputDir, t.TableName + ".csv"), true);
                    }

                }
                else if (args[0] == "CreateMetaFileFromTemplate")
                {
                    // Here and in the next three commands, errors are caught and only printed,
                    // including wrong argument counts; ERROR_CODE keeps its value and Run returns
                    // it.
                    try
                    {
                        //EldaNix.exe CreateMetaFileFromTemplate MetaTemplate MetaDestination MetaConfig(default configuration setting)";
                        string usage1 = "Usage: SOLRETOR_Utility.exe " + args[0] + " MetaTemplate MetaDestination MetaConfig(default configuration setting)";

                        if ((args.Length < 3) || (args.Length > 4))
                        {
                            Console.WriteLine("Wrong number of arguments");
                            Console.WriteLine(usage1);
                            throw new ArgumentException("Wrong number of arguments. " + usage1);
                        }
                        inputFile = args[1];
                        outputFile = args[2];

                        // GetConfiguration must run before UpdateMetaFilePlaceholders. The config
                        // path comes from args[3] when given, else from the default Meta config
                        // under app data.
                        if (args.Length > 3)
                        {
                            configFile = args[3];
                            mh.GetConfiguration(configFile);
                        }
                        else
                        {
                            configFile = AppDataPathHelper.AttachCommonAppDataFolderToSettings(Path.Combine(CONFIGURATION_DIR, META_CONFIG_FILE));
                            mh.GetConfiguration(configFile);
                        }

                        // Fills the placeholders of the template in args[1] and writes the result
                        // to args[2].
                        mh.UpdateMetaFilePlaceholders(inputFile, outputFile);
                        ch.CSVtoDataTable(mh.ReplaceValuesSource);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                else if (args[0] == "GenerateCustomSeries")
                {
                    try
                    {
                        //EldaNix.exe GenerateCustomSeries Date [InputFile] OutputDir [MapFile]";
                        string usage1 = "Usage: SOLRETOR_Utility.exe " + args[0] + " Date [InputFile] OutputDir [MapFile]";

                        // Accepts 3 to 5 arguments, and args[1] always becomes inputDir.
                        if ((args.Length < 3) || (args.Length > 5))
                        {
                            Console.WriteLine("Wrong number of arguments");
                            Console.WriteLine(usage1);
                            throw new ArgumentException("Wrong number of arguments. " + usage1);
                        }

                        inputDir = args[1];
                        if (args.Length == 3)
                        {
                            outputDir = args[2];
                        }
                        else if (args.Length == 4)
                        {
                            // With four arguments, args[3] counts as the map file only if it
                            // contains ".xml" (a case-sensitive match), which makes args[2] the
                            // output folder. Otherwise args[2] is the input file and args[3] the
                            // output folder. So "d out map.xml" and "d in.csv out" both work, but
                            // "map.XML" is taken as a folder.
                            if (args[3].Contains(".xml"))
                            {
                                outputDir = args[2];
                                configFile = args[3];
                            }
                            else
                            {
                                inputFile = args[2];
                                outputDir = args[3];
                            }
                        }
                        else if (args.Length == 5)
                        {
                            inputFile = args[2];
                            outputDir = args[3];
                            configFile = args[4];
                        }
                        if (configFile.Length == 0)
                        {
                            // This default path is used when the arguments name no map file.
                            configFile = AppDataPathHelper.AttachCommonAppDataFolderToSettings(Path.Combine(CONFIGURATION_DIR, MARKETDATATA_CONFIG_FILE));
                        }

                        // Checked after the default is applied, so a missing default map file
                        // raises the same error.
                        if (!File.Exists(configFile))
                        {
                            throw new System.IO.FileNotFoundException("Custom Market Data configuration file was not found");
                        }

                        // The map is loaded into gh before GenerateCustomSeries runs with it.
                        gh.GetMapConfig(configFile);
                        gh.GenerateCustomSeries(inputDir, inputFile, outputDir);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                else if (args[0] == "UpdateDateParam_Tableau")
                {
                    try
                    {
                        //EldaNix.exe UpdateDateParam <analysisDate> <XML Element> <Attribute tomodify> <path to Tableau File> 
                        //analaysisDate Format is YYYYMMDD, file is expected to be a Tableau extract";
                        string usage1 = "Usage: SOLRETOR_Utility.exe " + args[0] + " analysisDate" +
                            " XMLElementToModify AttributeToModify FileToModify";

                        const string DEFAULT_LEFTDELIM = "#";
                        const string DEFAULT_RIGHTDELIM = "#";
                        const string DEFAULT_SEPERATOR = "-";

                        // Exactly 5 arguments: the date, the element, the attribute and the
                        // Tableau file.
                        if (args.Length != 5)
                        {
                            Console.WriteLine("Wrong number of arguments");
                            Console.WriteLine(usage1);
                            throw new ArgumentException("Wrong number of arguments. " + usage1);
                        }

                        string analysisDate = args[1];
                        string xmlElementType = args[2];
                        string attributeType = args[3];
                        string tableauFile = args[4];
                        // An eight-character analysisDate YYYYMMDD becomes "#YYYY-MM-DD#". A
                        // shorter value makes Substring throw, and the local catch prints the
                        // error.
                        string dateValue = DEFAULT_LEFTDELIM + analysisDate.Substring(0, 4) + DEFAULT_SEPERATOR + analysisDate.Substring(4, 2) +
                                    DEFAULT_SEPERATOR + analysisDate.Substring(6, 2) + DEFAULT_RIGHTDELIM;

                        th.UpdateTableauParameter(tableauFile, xmlElementType, attributeType, dateValue);

                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                else if (args[0] == "ModifyCDMLXSD")
                {
                    try
                    {
                        string usage1 = "Usage: SOLRETOR_Utility.exe " + args[0] + " <inputFile> <inputXSD> <outputXSD>";
                        if (args.Length != 4)
                        {
                            Console.WriteLine("Wrong number of arguments");
                            Console.WriteLine(usage1);
                            throw new ArgumentException("Wrong number of arguments. " + usage1);
                        }

                        string overrideFile = args[1];
                        string inputXSD = args[2];
                        string outputXSD = args[3];


                        XsdOverride[] xsdOverrides = null;
                        // Reads the overrides from the CSV in args[1], applies them to the XSD in
                        // args[2] and writes the result to args[3].
                        xsdOverrides = xh.getXsdOverridesFromCSV_Default(overrideFile);

                        xh.applyXsdOverrides(inputXSD, outputXSD, xsdOverrides);


                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                else
                {
                    // Unmatched commands go to the log commands first, then the RML commands, and
                    // "Unknown Mode" is thrown only when both return false. RSRmlUtils also
                    // returns false when a command it knows fails inside its own catch, so that
                    // failure is followed by the Unknown Mode message.
                    if (!RSLogUtils(args))
                    {
                        if (!RSRmlUtils(args))
                        {
                            throw new System.ArgumentException("Unknown Mode. " + validUsage);
                        }
                    }
                }
                // Reached by every branch that neither exited nor threw, including commands whose
                // errors were caught locally.
                return ERROR_CODE;
            }
            catch (Exception e)
            {
                // Any exception thrown by a branch or helper and not caught earlier is printed
                // here, and the run returns -1.
                Console.WriteLine(e.Message);
                ERROR_CODE = -1;
                return ERROR_CODE;
            }
        }

        /// <summary>
        /// Returns true only for a known RML command that completes. In the first three groups, a
        /// wrong argument count or helper failure is printed and gives false; the last three groups
        /// have no catch, so their exceptions reach Run's outer catch.
        /// </summary>
        static bool RSRmlUtils(string[] args)
        {
            bool RSRmlUtilsValid = false;

            if ((args[0] == "modifyRML3") || (args[0] == "modifyRML4Sec") || (args[0] == "modifyRML4Hld"))
            {
                RMLOverride[] rmlOverrides = null;
                //EldaNix.exe modifyRML3  <overrideFileType> <overrideKey> <RMLfilename> <overrideCSVfilename>";
                string usage1 = "Usage: SOLRETOR_Utility.exe " + args[0] +
                    " [Default|SinkSchedule|CashFlow|CashFlowNotional|PutCallSchedule] <overrideKey> <RMLfilename> <overrideCSVfilename>";

                try
                {

                    if (args.Length != 5)
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }

                    string overrideFileType = args[1];
                    string overrideKey = args[2];
                    string inputFile = args[3];
                    string overrideFile = args[4];

                    // Maps the text argument to MidaDor.overrideFileType. An unknown value prints
                    // the expected list, leaves rmlOverrides null, and the apply step below still
                    // runs.
                    switch (overrideFileType)
                    {
                        case "Default":
                            rmlOverrides = rh.getRMLOverridesFromCSV(ofType: MidaDor.overrideFileType.Default, path: overrideFile);
                            break;
                        case "SinkSchedule":
                            rmlOverrides = rh.getRMLOverridesFromCSV(ofType: MidaDor.overrideFileType.SinkSchedule, path: overrideFile);
                            break;
                        case "CashFlow":
                            rmlOverrides = rh.getRMLOverridesFromCSV(ofType: MidaDor.overrideFileType.CashFlow, path: overrideFile);
                            break;
                        case "CashFlowNotional":
                            rmlOverrides = rh.getRMLOverridesFromCSV(ofType: MidaDor.overrideFileType.CashFlowNotional, path: overrideFile);
                            break;
                        case "PutCallSchedule":
                            rmlOverrides = rh.getRMLOverridesFromCSV(ofType: MidaDor.overrideFileType.PutCallSchedule, path: overrideFile);
                            break;
                        default:
                            Console.WriteLine("Unknown fileFormat(" + overrideFileType + "): Expected [Default|SinkSchedule|CashFlow|CashFlowNotional|PutCallSchedule]");
                            Console.WriteLine(usage1);
                            break;
                    }

                    // modifyRML3 goes to the RML 3 helper. The two RML4 commands go to the RML 4
                    // helper with RMLType "RML4Sec" or "RML4Hld".
                    if (args[0] == "modifyRML3")
                    {
                        rh3.applyRMLOverrides(sourceFile: inputFile, overridBy: overrideKey, ro: rmlOverrides);
                    }
                    else
                    {
                        string customFileName = String.Empty;
                        if (args[0] == "modifyRML4Sec") customFileName = "RML4Sec";
                        if (args[0] == "modifyRML4Hld") customFileName = "RML4Hld";
                        rh4.applyRMLOverrides(RMLType: customFileName, sourceFile: inputFile, overridBy: overrideKey, ro: rmlOverrides);
                    }

                    RSRmlUtilsValid = true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            else if (args[0] == "CombinePositions_RML3")
            {
                string usage1 = "Usage: RSRmlUtility.exe " + args[0] + "  <inputDir> <searchPattern> <outputFile>";
                try
                {
                    if (args.Length != 4)
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }
                    string outputFile = args[3];
                    string inputDir = args[1];
                    string searchPattern = args[2];

                    // Passes the folder, search pattern and destination file as named arguments to
                    // the RML 3 helper.
                    rh3.combineRMLPositions(dir: inputDir, pattern: searchPattern, xmlDest: outputFile);
                    RSRmlUtilsValid = true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            else if (args[0] == "CombinePositions_RML4")
            {
                string usage1 = "Usage: RSRmlUtility.exe " + args[0] + "  <inputDir> <searchPattern> <outputFile>";
                try
                {
                    if (args.Length != 4)
                    {
                        Console.WriteLine("Wrong number of arguments");
                        Console.WriteLine(usage1);
                        throw new ArgumentException("Wrong number of arguments. " + usage1);
                    }

                    string inputDir = args[1];
                    string searchPattern = args[2];
                    string outputFile = args[3];

                    // Same argument layout as CombinePositions_RML3, but uses the RML 4 helper.
                    rh4.combineRMLPositions(dir: inputDir, pattern: searchPattern, xmlDest: outputFile);
                    RSRmlUtilsValid = true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            else if (args[0] == "ReadPositions_RML4")
            {
                // Ignores further arguments and works on fixed paths. The holdings output path
                // replaces every "File" in the whole path string with "FileHoldings", so
                // "OutputFile_x.csv" becomes "OutputFileHoldings_x.csv".
                string inputFile = @"D:\TalsaVel\Clients\Client1\Implementation\Client1_PositionRML\OutputFile_20130503.xml";
                string outputFile = @"D:\TalsaVel\Clients\Client1\Implementation\Client1_PositionCSV\OutputFile_20130503.csv";
                rh4.RML4toCSVHoldings(inputFile, outputFile.Replace("File", "FileHoldings"));
                RSRmlUtilsValid = true;
            }
            else if (args[0] == "ComparePositions_RML3")
            {
                string rml1 = @"D:\TalsaVel\Clients\ClientX\RSTranslator2.0\20130325\Client10.20130325_old_translator.positions.rml";
                string rml2 = @"D:\TalsaVel\Clients\ClientX\RSTranslator2.0\20130325\Client10.20130325_newTranslator.positions.rml";
                string outputFile = @"D:\TalsaVel\Clients\ClientX\RSTranslator2.0\20130325\Client10.20130325.diff.csv";
                string outputFile2 = @"D:\TalsaVel\Clients\ClientX\RSTranslator2.0\20130325\Client10.20130325.exceptions.csv";

                // Prints the node counts first. Each RML is then converted to a CSV beside it
                // (".rml" replaced by ".csv") before both comparison methods run, and both are
                // given the same diff path.
                compareNodeCounts(rml1, rml2);

                rh3.transformRMLtoCSVinput(rml1, rml1.Replace(".rml", ".csv"));
                rh3.transformRMLtoCSVinput(rml2, rml2.Replace(".rml", ".csv"));
                rh3.compareRMLPositions(rml1, rml2, outputFile, outputFile2);
                rh3.compareRMLPositionsTake1(rml1, rml2, outputFile);
                RSRmlUtilsValid = true;
            }
            else if (args[0] == "WritePositions_RML4")
            {
                string csvFile = @"D:\TalsaVel\Clients\Ixbevel\RML4\IxbevelPhase1.csv";
                string rmlFile = @"D:\TalsaVel\Clients\Ixbevel\RML4\IxbevelPhase4.rml";
                // Converts the fixed CSV path to the fixed RML 4 path and ignores any further
                // arguments.
                rh4.CSVtoRML4(csvFile, rmlFile);
                RSRmlUtilsValid = true;
            }

            return RSRmlUtilsValid;

        }

        /// <summary>
        /// Returns true for a known log command. Unlike RSRmlUtils, a wrong argument count here
        /// throws ArgumentException out to Run's outer catch, giving -1.
        /// </summary>
        static bool RSLogUtils(string[] args)
        {
            bool RSLogValid = false;

            if (args[0] == "LoadPositionLog_CSV")
            {
                string usage1 = "Usage: SOLRETOR_Utility.exe " + args[0] + "  <inputFile> <outputFile>";

                RMMonitor rm = new RMMonitor();

                if (args.Length != 3)
                {
                    Console.WriteLine("Wrong number of arguments");
                    Console.WriteLine(usage1);
                    throw new ArgumentException("Wrong number of arguments. " + usage1);
                }

                string inputFile = args[1];
                string outputFile = args[2];
                // inputFile is passed by ref, so CSVtoDataTable reads whatever path
                // cleanupProcessLog leaves in it.
                ch.cleanupProcessLog(ref inputFile);
                Console.WriteLine("Completed cleanupProcessLog");
                DataTable dt = ch.CSVtoDataTable(inputFile);
                Console.WriteLine("Completed CSVtoDataTable");
                // The table is enriched with the "RML3" type before being written to outputFile.
                rm.enrichPositionLogDataTable(dt, "RML3");
                Console.WriteLine("Completed enrichPositionLogDataTable");
                RSCSVHelper.DataTableToCSV(dt, outputFile);
                Console.WriteLine("Completed DataTableToCSV");
                RSLogValid = true;
            }
            else if (args[0] == "LoadPositionLogs_XML")
            {
                string usage1 = "Usage: SOLRETOR_Utility.exe " + args[0] + "  <inputDirectory> <outputFile>";

                if (args.Length != 3)
                {
                    Console.WriteLine("Wrong number of arguments");
                    Console.WriteLine(usage1);
                    throw new ArgumentException("Wrong number of arguments. " + usage1);
                }
                string inputDirectory = args[1];
                string outputFile = args[2];
                // Any existing output file is deleted first, so the run doesn't start from an
                // earlier file's contents.
                if (File.Exists(outputFile))
                {
                    File.Delete(outputFile);
                }
                // Only files in the immediate subfolders are processed; files directly in
                // inputDirectory, or in deeper folders, are not read.
                if (Directory.Exists(inputDirectory))
                {
                    DirectoryInfo directory = new DirectoryInfo(inputDirectory);
                    DirectoryInfo[] directories = directory.GetDirectories();
                    foreach (DirectoryInfo dir in directories)
                    {
                        FileInfo[] files = dir.GetFiles();
                        foreach (FileInfo file in files)
                        {
                            // Each file has its own catch, so a failing file is reported and
                            // skipped. The command returns true even then, and also when the input
                            // directory is missing.
                            try
                            {
                                // Passes true as the last argument, where the single-file
                                // LoadPositionLog_XML passes false.
                                rh4.ProcessPositionLog(file.FullName.ToString(), outputFile, null, true);

                            }
                            catch
                            {
                                Console.WriteLine("Unable to process file " + file.FullName.ToString() + ". Skipping to the next file.");
                            }
                        }
                    }
                }
                else
                {
                    Console.WriteLine("Input directory does not exist: " + inputDirectory);
                }
                RSLogValid = true;
            }
            else if (args[0] == "LoadPositionLog_XML")
            {
                string usage1 = "Usage: SOLRETOR_Utility.exe " + args[0] + "  <inputFile> <outputFile>";

                if (args.Length != 3)
                {
                    Console.WriteLine("Wrong number of arguments");
                    Console.WriteLine(usage1);
                    throw new ArgumentException("Wrong number of arguments. " + usage1);
                }

                string inputFile = args[1];
                string outputFile = args[2];
                rh4.ProcessPositionLog(inputFile, outputFile, null, false);
                RSLogValid = true;
            }
            else if (args[0] == "LoadMSPositionLog_XML")
            {
                string usage1 = "Usage: SOLRETOR_Utility.exe " + args[0] + "  <inputFile> <outputFile>";

                if (args.Length != 3)
                {
                    Console.WriteLine("Wrong number of arguments");
                    Console.WriteLine(usage1);
                    throw new ArgumentException("Wrong number of arguments. " + usage1);
                }

                string inputFile = args[1];
                string outputFile = args[2];
                // Same layout as LoadPositionLog_XML, but calls the ProcessPositionLogMS variant.
                rh4.ProcessPositionLogMS(inputFile, outputFile, null, false);
                RSLogValid = true;
            }

            return RSLogValid;

        }

        /// <summary>
        /// Prints the position counts of two RML 3 files, labelling the first Prod and the second
        /// UAT.
        /// </summary>
        static private void compareNodeCounts(string rml1, string rml2)
        {
            int nodesCount1 = rh3.RML3PositionCount(rml1);
            int nodesCount2 = rh3.RML3PositionCount(rml2);

            Console.WriteLine("Prod RML nodes count: " + nodesCount1);
            Console.WriteLine("UAT RML nodes count: " + nodesCount2);

        }

        /// <summary>
        /// On .NET Framework 4 and later, a catch block receives an AccessViolationException (a
        /// corrupted-state exception) only when the method has this attribute. With it, such a
        /// failure during the check is printed and execution continues.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private static void CheckTalsaVelLicense(UtilityType utilType = UtilityType.EldaNix)
        {
            try
            {
                // Each call creates its own validator for the Utilities feature set.
                FeatureValidator ftrMngr = new FeatureValidator(FeatureSet.Utilities);
                // Any other exception, including the one thrown for an unsupported utility,
                // propagates. Main then returns -1, and for GetExcelReportDate Run's outer catch
                // does the same.
                if (!ftrMngr.IsFeatureAvailable(utilType, null))
                {
                    throw new Exception("The current license key does not support this utility. Please contact TalsaVel.");
                }
            }
            catch (AccessViolationException ex)
            {
                Console.WriteLine(@"Exception while checking license, continuing execution... " + ex.Message);
            }
        }
    }
}
