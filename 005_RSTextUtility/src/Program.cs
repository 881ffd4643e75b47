/*
 * Checks the license, reads the first command-line argument as a command name and runs the
 * matching CSV or Excel operation through one shared RSCSVHelper instance, returning 0 or -1 as
 * the process exit code. Main runs the license check and then hands the arguments to Run, which
 * first locates the holidays CSV with InitSettings and then checks each command's argument count
 * before calling the helper. The static ERROR_CODE, the helper instance and holidaysPath are
 * shared by all of these methods. Some commands also set static fields on RSCSVHelper itself
 * (delim, embraceCommaContent) before calling the instance methods. Any exception is caught, its
 * message is printed to the console and the exit code becomes -1.
 */
using MidaDor;
using System;
using System.Collections; // Hashtable
using System.Data;
using System.Linq;
using System.Diagnostics; // Debugger
using System.Configuration; // ConfigurationManager
using SOLRETOR.FeatureManager;
using SOLRETOR.Common.Helpers; // AppDataPathHelper

namespace RSTextUtility
{
  /// <summary>
  /// Static command dispatcher with no instance state. All shared state is in static fields, so
  /// values set by one step, such as ERROR_CODE or holidaysPath, stay visible for the rest of the
  /// process.
  /// </summary>
  class Program
  {

    /// <summary>
    /// The process exit code: 0 on success, -1 once any exception reaches Main's or Run's catch block.
    /// </summary>
    private static int ERROR_CODE = 0;
    /// <summary>
    /// Single helper used by every command branch and handed to the batch configuration through
    /// Init, so batch commands and one-off commands use the same processing mode.
    /// </summary>
    private static RSCSVHelper ch = new RSCSVHelper(CSVProcessingType.ExternalLibraryProcessing);
    /// <summary>
    /// Stays String.Empty until InitSettings runs. AddCol and BatchConfiguration read it to load
    /// business holidays.
    /// </summary>
    private static String holidaysPath = String.Empty;
    private const String HOLIDAY_CONFIG_FILE = "XHolidays.csv";
    private const string CONFIGURATION_DIR = "Configuration";


    /// <summary>
    /// Throws when the utilities feature set does not report the text utility as available. Main
    /// turns that exception into a printed message and exit code -1.
    /// </summary>
    private static void CheckTalsaVelLicense()
    {
      var quickCheckUtil = new FeatureValidator(FeatureSet.Utilities);
      if (!quickCheckUtil.IsFeatureAvailable(UtilityType.TextUtility))
      {
        throw new Exception("The current license key does not support this utility. Please contact TalsaVel."); ;
      }
    }
   


    /// <summary>
    /// Returns true when the app setting for key is missing or empty, and false when it has a
    /// value.
    /// </summary>
    private static bool ConfigSettingExists(string key)
    {
      var item = string.Empty;
      var noConfigValue = false;
      if (string.IsNullOrEmpty(ConfigurationManager.AppSettings[key]))
      {
        noConfigValue = true;
      }
      return noConfigValue;
    }

    /// <summary>
    /// Sets holidaysPath, trying the common app-data location first and the working directory
    /// second.
    /// </summary>
    private static void InitSettings()
    {
      var item = string.Empty;
      // Locate holidays CSV
      try
      {
        // The relative path Configuration\XHolidays.csv is handed to the app-data helper. If that
        // path does not exist, the file name alone is joined to the current directory, and that
        // second path is not checked for existence.
        holidaysPath = AppDataPathHelper.AttachCommonAppDataFolderToSettings(System.IO.Path.Combine(CONFIGURATION_DIR, HOLIDAY_CONFIG_FILE));
        if (!System.IO.File.Exists(holidaysPath)) 
        {
          //check current directory
          holidaysPath = System.IO.Path.Combine(System.Environment.CurrentDirectory, HOLIDAY_CONFIG_FILE);
        }
      } catch (Exception e){
        // If the helper throws, only the message is printed. holidaysPath then keeps its earlier
        // value, String.Empty on the first call, and Run goes on.
        System.Console.WriteLine(e.Message);
      }
    }

    /// <summary>
    /// This is the main entry method for dispatching calls to specific text processing functions.
    /// </summary>
    /// <param name="args">first one is the name of the command</param>
    static int Main(string[] args)
    {
      try
      {
        // The license check is skipped while a debugger is attached, so debug sessions run without
        // a license.
        if (!Debugger.IsAttached)
        {
          CheckTalsaVelLicense();
        }
      }
      catch (Exception ex)
      {
        System.Console.WriteLine(ex.Message);
        ERROR_CODE = -1;
        // Returns before Run, so no settings are read and no command runs when the license check
        // fails.
        return ERROR_CODE;
      }
      return Run(args);
    }

    /// <summary>
    /// The work after the licence check: reads the settings and runs the command named by the
    /// first argument. Returns the exit code.
    /// </summary>
    internal static int Run(string[] args)
    {
      try
      {
        var usage = @"
Usage: RSTextUtility.exe commandName

commandName (one of the following)
--CSV or Excel commands
LookupData                 : add columns of data from CSV to file based on Key
AddCol                     : add a column using supplied contant value or business date
SelectData                 : add columns of data from CSV based on column name
GroupData                  : perform aggregate operation on input data and add to output data
FilterData                 : removes rows from text file not matching the filter criteria
Union                      : combine multiple CSV files of same format
ConcatentateCols           : merge a list of columns
TransformExcelSource       : extract a range of data from Excel workbook
BatchConfiguration         : processing pipeline of commands from specified config file

";
        // Runs before argument validation, so holidaysPath is set even for calls that then fail on
        // their arguments.
        InitSettings();
        // "/H" anywhere in the arguments prints the usage text but does not return. Dispatch still
        // goes on with args[0].
        if (args.Contains("/H") || args.Length == 0)
        {
          if (args.Length == 0) {
            ERROR_CODE = -1;
            // The exception is caught at the end of Run, which prints the message and returns -1.
            // That keeps args[0] from being read on an empty array.
            throw new Exception("RSTextUtlitiy: Invalid number of arguments\n" + usage); // we exit so it can report non zero exit code as well
          }
          System.Console.Write(usage);
        }

        var uploadFile = string.Empty;
        var joinEntityFile = string.Empty;
        var outputFile = string.Empty;
        var columnList = string.Empty;

        var rsKeyColumn = string.Empty;
        var groupColumn = string.Empty;
        var groupOperation = string.Empty;
        var outputColumnName = string.Empty;
        var columnValue = string.Empty;
        var delim = string.Empty;
        var sourceSheet = string.Empty;

        var filterColumn = string.Empty;
        var filterCriteria = string.Empty;


        var uploadTable = new DataTable();
        var lookupTable = new DataTable();
        var updatedTable = new DataTable();

        // The batch pipeline needs exactly two arguments. The loaded configuration is initialised
        // with the shared helper and the holidays path, and its input CSV is read once into a
        // DataTable.
        if (args[0] == "BatchConfiguration")
        {
          var batchUsage = "Usage: RSTextUtility.exe " + args[0] + " <path to batch xml config>";
          if (args.Length != 2)
          {
            Console.WriteLine("Wrong number of arguments");
            Console.WriteLine(batchUsage);
            throw new ArgumentException("Wrong number of arguments. " + batchUsage);
          }
          BatchConfiguration btchConfig = null;
          btchConfig = BatchConfiguration.Load(args[1]);
          btchConfig.Init(ch, holidaysPath);
          DataTable dt = ch.CSVtoDataTable(btchConfig.InputFile);
          // The table is named after the input file name without its folder, for example
          // "trades.csv".
          dt.TableName = System.IO.Path.GetFileName(btchConfig.InputFile);
          foreach (BatchCommandBase cmd in btchConfig.Configuration)
          {
            // Each command receives the table returned by the one before it, so the order of
            // commands in the configuration file is the processing order.
            dt = cmd.Invoke(dt);
          }
          RSCSVHelper.DataTableToCSV(dt, btchConfig.OutputFile, false, false, null);
        }
        else if (args[0] == "LookupData")
        {
          var usageLocal = "Usage: RSTextUtility.exe " + args[0] + " <inputFileSourceType(oledb | csv)> <inputSource> <lookupSourceType(oledb | csv)> <lookupSource> <outputFile> <lookupCol (default none)> <column Name> <prefix> <delim (default ,)> <path to configuration>";
          // Accepts 7 to 11 arguments. The count decides which optional values are passed, and
          // values that are not supplied are sent as empty strings.
          if (args.Length < 7 || args.Length > 11)
          {
            Console.WriteLine("Wrong number of arguments");
            Console.WriteLine(usageLocal);
            throw new ArgumentException("Wrong number of arguments. " + usageLocal);
          }

          string inputFormat = args[1];
          uploadFile = args[2];
          string lookupSourceType = args[3];
          joinEntityFile = args[4];
          outputFile = args[5];
          rsKeyColumn = args[6];

          // A static flag on RSCSVHelper, so it stays set for every later helper call in this
          // process.
          RSCSVHelper.embraceCommaContent = false;


          Console.WriteLine(string.Format("Input source: {0} ({1}) ", uploadFile, inputFormat));
          Console.WriteLine(string.Format("Lookup source: {0} ({1}) ", joinEntityFile, lookupSourceType));
          Console.WriteLine(string.Format("Output path: {0}", outputFile));
          Console.WriteLine(string.Format("Lookup column: {0}", rsKeyColumn));

        
          // With 9 arguments, for example, args[7] becomes the column list and args[8] the output
          // column name, while the delimiter and configuration path stay unset.
          if (args.Length == 8)
          {
            columnList = args[7];

            ch.lookupDataByCol(uploadFile, inputFormat, joinEntityFile, lookupSourceType, rsKeyColumn, outputFile, columnList, "", "");
          }
          else if (args.Length == 9)
          {
            columnList = args[7];
            outputColumnName = args[8];
            ch.lookupDataByCol(uploadFile, inputFormat, joinEntityFile, lookupSourceType, rsKeyColumn, outputFile, columnList, outputColumnName, "");
          }
          else if (args.Length == 10)
          {
            columnList = args[7];
            outputColumnName = args[8];
            delim = args[9];
            // The delimiter is stored in a static field, not passed as a parameter, so the lookup
            // call picks it up from the class.
            RSCSVHelper.delim = delim;
            ch.lookupDataByCol(uploadFile, inputFormat, joinEntityFile, lookupSourceType, rsKeyColumn, outputFile, columnList, outputColumnName, "");
          }
          else if (args.Length == 11)
          {
            columnList = args[7];
            outputColumnName = args[8];
            delim = args[9];
            RSCSVHelper.delim = delim;
            var configPath = args[10];
            ch.lookupDataByCol(uploadFile, inputFormat, joinEntityFile, lookupSourceType, rsKeyColumn, outputFile, columnList, outputColumnName, configPath);
          }
          else
          {
            // The 7-argument form passes empty strings for the column list, output column name and
            // configuration path.
            ch.lookupDataByCol(uploadFile, inputFormat, joinEntityFile, lookupSourceType, rsKeyColumn, outputFile, "", "","");
          }

          Console.WriteLine("Finished");
        }
        else if (args[0] == "FilterData")
        {
          var usageLocal = "Usage: RSTextUtility.exe " + args[0] + "  <inputFile> <filterCol (default none)> <filterCriteria> <outputFile (default inputFile)> <delim (default ,)>";
          // Accepts 4 to 6 arguments. With 4, the output path is empty and the delimiter is a
          // comma. With 5, args[4] is the output path. With 6, args[5] is also the delimiter.
          if (args.Length < 4 || args.Length > 6)
          {
            Console.WriteLine("Wrong number of arguments");
            Console.WriteLine(usageLocal);
            throw new ArgumentException("Wrong number of arguments. " + usageLocal);
          }

          uploadFile = args[1];
          filterColumn = args[2];
          filterCriteria = args[3];

          if (args.Length == 5)
          {
            outputFile = args[4];
            ch.filterDataByCol(uploadFile, filterColumn, filterCriteria, outputFile, ",");
          }
          else if (args.Length == 6)
          {
            outputFile = args[4];
            delim = args[5];
            ch.filterDataByCol(uploadFile, filterColumn, filterCriteria, outputFile, delim);
          }
          else
          {
            ch.filterDataByCol(uploadFile, filterColumn, filterCriteria, "", ",");
          }
        }
        else if (args[0] == "SelectData")
        {

          var usageLocal = "Usage: RSTextUtility.exe " + args[0] + "  <inputFile> <outputFile> <fieldList> <delim (default ,)>";
          // Needs either 4 or 5 arguments. The fifth, when present, replaces the default comma
          // delimiter.
          if (args.Length != 4 && args.Length != 5)
          {
            Console.WriteLine("Wrong number of arguments");
            Console.WriteLine(usageLocal);
            throw new ArgumentException("Wrong number of arguments. " + usageLocal);
          }

          uploadFile = args[1];
          outputFile = args[2];
          columnList = args[3];

          if (args.Length > 4)
          {
            delim = args[4];
            ch.selectCols(uploadFile, outputFile, columnList, delim);
          }
          else
          {
            ch.selectCols(uploadFile, outputFile, columnList, ",");
          }

        }
        else if (args[0] == "GroupData")
        {
          var usageLocal = "Usage: RSTextUtility.exe " + args[0] + " <inputFile> <outputFile> <groupBy> <Operation(count default)> <delim(, default)>";
          if (args.Length < 4 || args.Length > 6)
          {
            Console.WriteLine("Wrong number of arguments");
            Console.WriteLine(usageLocal);
            throw new ArgumentException("Wrong number of arguments. " + usageLocal);
          }

          uploadFile = args[1];
          outputFile = args[2];
          columnList = args[3];

          // The delimiter defaults to a comma and is replaced by args[5] only when 6 arguments are
          // given.
          delim = ",";
          if (args.Length > 4)
          {
            var aggregationMethod = args[4];
          }
          if (args.Length > 5)
          {
            delim = args[5];
          }
          // The helper is always called with the operation "Count".
          ch.groupDataByCol(uploadFile, outputFile, columnList, "Count", delim);
        }
        else if (args[0] == "Union")
        {
          var usageLocal = "Usage: RSTextUtility.exe " + args[0] + " <inputFile> <unionFile> <outputFile(default inputFile>)";
          // Accepts 3 or 4 arguments. With 3, outputFile stays String.Empty when the helper is
          // called.
          if (args.Length < 3 || args.Length > 4)
          {
            Console.WriteLine("Wrong number of arguments");
            Console.WriteLine(usageLocal);
            throw new ArgumentException("Wrong number of arguments. " + usageLocal);
          }

          uploadFile = args[1];
          joinEntityFile = args[2];

          if (args.Length > 3)
          {
            outputFile = args[3];
          }


          ch.unionFiles(uploadFile, joinEntityFile, outputFile);

        }
        else if (args[0] == "ConcatenateCols")
        {
          var usageLocal = "Usage: RSTextUtility.exe " + args[0] + "  <inputFile> <columnList> <columnName> <columnDelimeter>";
          // Needs exactly 5 arguments. args[4] is passed as the fourth helper argument, and a
          // comma is always passed as the fifth.
          if (args.Length != 5)
          {
            Console.WriteLine("Wrong number of arguments");
            Console.WriteLine(usageLocal);
            throw new ArgumentException("Wrong number of arguments. " + usageLocal);
          }

          uploadFile = args[1];
          columnList = args[2];
          outputColumnName = args[3];
          columnValue = args[4];

          ch.concatenateCols(uploadFile, columnList, outputColumnName, columnValue,",");

        }
        else if (args[0] == "AddCol")
        {
          var usageLocal = "Usage: RSTextUtility.exe " + args[0] + " <inputFile> <columnName> <columnValue>||T_0||T_1||T_2||T_LBD";
          // Needs exactly 4 arguments. The value in args[3] is either written as given or, for the
          // tokens T_0, T_1, T_2 and T_LBD, replaced by a business date.
          if (args.Length != 4)
          {
            Console.WriteLine("Wrong number of arguments");
            Console.WriteLine(usageLocal);
            throw new ArgumentException("Wrong number of arguments. " + usageLocal);
          }

          uploadFile = args[1];
          outputColumnName = args[2];
          columnValue = args[3];
          // Only these four tokens are turned into dates. Any other value, for example "T_3", is
          // written unchanged.
          if (columnValue == "T_0" || columnValue == "T_1" || columnValue == "T_2" || columnValue == "T_LBD")
          {
            // Starts from the current local time as a business-type date, using the holidays read
            // from holidaysPath.
            var xd = new XDateTime(DateTime.Now.ToString(), XDateTimeType.Business);
            Hashtable holidays = null;
            holidays = ch.CSVtoHashtable(holidaysPath);
            xd.Holidays = holidays;
            if (columnValue != "T_LBD")
            {
              short n=0;
              // The digits after "T_" give the number of days. For example, "T_2" gives
              // Substring(2) = "2", so n = 2 and AddBusinessDays is called with -2. "T_0" calls it
              // with 0.
              short.TryParse(columnValue.Substring(2), out n);
              xd.AddBusinessDays((short)-n);
            } else {
              xd.LatestBusinessDay();
            }
            // The computed date is formatted as yyyyMMdd, for example 20240105, before the helper
            // adds the column.
            columnValue = xd.Date.ToString("yyyyMMdd");
          }
          ch.addCol(uploadFile, outputColumnName, columnValue);
        }
        else
        {
          // Any other first argument ends up in the catch below, which prints the full usage text
          // and sets exit code -1.
          throw new ArgumentException("Unknown Mode. " + usage);
        }

      }
      catch (Exception ex)
      {
        System.Console.WriteLine(ex.Message);
        // ERROR_CODE is static and is never reset in this code, so once it is -1 it stays -1 for
        // the process.
        ERROR_CODE = -1;
      }
      return ERROR_CODE;
    }
  }
}
