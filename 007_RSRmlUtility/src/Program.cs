/*
 * Runs a command-line tool that checks a feature licence and then dispatches on the first argument
 * to one of three helper objects for RML file work. The commands apply overrides read from a CSV
 * file, concatenate position files, process risk result files into CSV, delete a holding group, or
 * run a few commands whose file paths are written into the code. Main runs the licence check and
 * calls Run only if the check does not throw; Run picks a branch through an if-else chain on
 * args[0]. Failures are printed to the console and set the static ERROR_CODE to -1, which becomes
 * the exit code, while success leaves it at 0.
 */
using SOLRETOR.FeatureManager;
using MidaDor;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
namespace RSRmlUtility
{
    class Program
    {
        /// <summary>
        /// Created once in the static constructor and used only by the modify commands, to turn an
        /// override CSV file into an RMLOverride array.
        /// </summary>
        private static RmlOverrideHelper rh;

        /// <summary>
        /// Shared by every RML3 command: override application, combining, node counting, conversion
        /// to CSV and comparison.
        /// </summary>
        private static Rml3Helper rh3;

        /// <summary>
        /// Shared by every RML4 command and by the risk result and holding group commands.
        /// </summary>
        private static Rml4Helper rh4;

        /// <summary>
        /// Exit code shared by Main and Run; it starts at 0 and is only ever set to -1, so once any
        /// branch fails it stays -1 for the rest of the process.
        /// </summary>
        private static int ERROR_CODE;

        /// <summary>
        /// Builds the three helpers before Main runs, so every branch of Run can use them without
        /// creating its own.
        /// </summary>
        static Program()
        {
            Program.rh = new RmlOverrideHelper();
            Program.rh3 = new Rml3Helper(CSVProcessingType.ExternalLibraryProcessing);
            Program.rh4 = new Rml4Helper();
            Program.ERROR_CODE = 0;
        }

        public Program()
        {
        }

        /// <summary>
        /// The attribute lets the catch below receive an AccessViolationException, which the .NET
        /// Framework otherwise does not hand to managed catch blocks.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private static void CheckTalsaVelLicense()
        {
            try
            {
                // A missing feature throws a plain Exception, which this method does not catch; it
                // reaches the handler in Main, which prints the message and exits with -1.
                if (!(new FeatureValidator(SOLRETOR.FeatureManager.FeatureSet.Utilities)).IsFeatureAvailable(UtilityType.RMLUtility, null))
                {
                    throw new Exception("The current license key does not support this utility. Please contact TalsaVel.");
                }
            }
            catch (AccessViolationException accessViolationException)
            {
                // An access violation raised during validation is only reported, and the method
                // returns normally, so Run still executes.
                Console.WriteLine(string.Concat("Exception while checking license, continuing execution... ", accessViolationException.Message));
            }
        }

        /// <summary>
        /// Counts the positions in each of two RML3 files and prints both counts; the first file is
        /// labelled Prod and the second UAT.
        /// </summary>
        private static void compareNodeCounts(string rml1, string rml2)
        {
            int prodCount = Program.rh3.RML3PositionCount(rml1);
            int uatCount = Program.rh3.RML3PositionCount(rml2);
            Console.WriteLine(string.Concat("Prod RML nodes count: ", prodCount));
            Console.WriteLine(string.Concat("UAT RML nodes count: ", uatCount));
        }

        /// <summary>
        /// Entry point whose return value is the process exit code: -1 if the licence check throws,
        /// otherwise whatever Run returns.
        /// </summary>
        private static int Main(string[] args)
        {
            try
            {
                // The licence check is skipped entirely while a debugger is attached.
                if (!Debugger.IsAttached)
                {
                    Program.CheckTalsaVelLicense();
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                Program.ERROR_CODE = -1;
                return Program.ERROR_CODE;
            }
            // Only reached when the licence check did not throw.
            return Program.Run(args);
        }

        /// <summary>
        /// The work after the licence check: runs the command named by the first argument and
        /// returns the exit code.
        /// </summary>
        internal static int Run(string[] args)
        {
            // Help text printed for /H and appended to the errors for no arguments and unknown
            // commands; it lists the modify, combine, delete and risk result commands but not
            // ReadPositions_RML4, ComparePositions_RML3 or WritePositions_RML4.
            string usage = string.Concat(new string[] { "\r\n\r\nUsage: RSRmlUtility.exe commandName\r\n\r\n", "commandName ", "(one of the following)", "\r\n", "--Modify RML commands", "\r\n", "modifyRML3", "                 ", ": post process RML3 file", "\r\n", "modifyRML4Sec", "              ", ": post process Securities of RML4 file", "\r\n", "modifyRML4Hld", "              ", ": post process Holdings of RML4 file", "\r\n", "CombinePositions_RML3", "      ", ": concatenate multiple RML3 files", "\r\n", "CombinePositions_RML4", "      ", ": concatenate multiple RML4 files", "\r\n", "deleteHoldingGroup", "         ", ": delete holding group from RML4 file", "\r\n", "\r\n", "--MSCI RM Result commands", "\r\n", "ProcessRiskResultsStats", "    ", ": convert RM XML Report Result to CSV", "\r\n", "ProcessRiskResultsPnL", "      ", ": convert RM XML Report Result of Simulated PnL to CSV", "\r\n", "\r\n" });
            try
            {
                // Three cases: no arguments throws below and yields -1; "/H" anywhere in the
                // arguments (exact, case-sensitive match) prints the usage and returns 0; anything
                // else is dispatched on args[0].
                if (!args.Contains<string>("/H", null) && args.Length != 0)
                {
                    // The three modify commands share one parser and differ only in which helper
                    // applies the overrides and, for RML4, which part of the file is targeted.
                    if (args[0] == "modifyRML3" || args[0] == "modifyRML4Sec" || args[0] == "modifyRML4Hld")
                    {
                        RMLOverride[] rmlOverrides = null;
                        // Each command builds its own usage line with its name in it, so error
                        // messages repeat the exact command the user typed.
                        string modifyUsage = string.Concat("Usage: RSRmlUtility.exe ", args[0], " [Default|SinkSchedule|CashFlow|CashFlowNotional|PutCallSchedule|SecTrancheCollat|SyntheticCDO|SyntheticCDOIssuer] <overrideKey> <RMLfilename> <overrideCSVfilename>");
                        try
                        {
                            // The modify commands need exactly five arguments. For example,
                            // "modifyRML3 CashFlow KEY in.rml over.csv" reads over.csv as a
                            // CashFlow override file and applies it to in.rml under the key KEY.
                            if (args.Length == 5)
                            {
                                string fileFormat = args[1];
                                string overrideKey = args[2];
                                string rmlFileName = args[3];
                                string overrideCsvFileName = args[4];
                                // The format word picks the overrideFileType passed to
                                // getRMLOverridesFromCSV; each accepted word matches an enum
                                // member of the same name.
                                switch (fileFormat)
                                {
                                    case "Default":
                                        {
                                            rmlOverrides = Program.rh.getRMLOverridesFromCSV(overrideFileType.Default, overrideCsvFileName);
                                            break;
                                        }
                                    case "SinkSchedule":
                                        {
                                            rmlOverrides = Program.rh.getRMLOverridesFromCSV(overrideFileType.SinkSchedule, overrideCsvFileName);
                                            break;
                                        }
                                    case "CashFlow":
                                        {
                                            rmlOverrides = Program.rh.getRMLOverridesFromCSV(overrideFileType.CashFlow, overrideCsvFileName);
                                            break;
                                        }
                                    case "CashFlowNotional":
                                        {
                                            rmlOverrides = Program.rh.getRMLOverridesFromCSV(overrideFileType.CashFlowNotional, overrideCsvFileName);
                                            break;
                                        }
                                    case "PutCallSchedule":
                                        {
                                            rmlOverrides = Program.rh.getRMLOverridesFromCSV(overrideFileType.PutCallSchedule, overrideCsvFileName);
                                            break;
                                        }
                                    case "SecTrancheCollat":
                                        {
                                            rmlOverrides = Program.rh.getRMLOverridesFromCSV(overrideFileType.SecTrancheCollat, overrideCsvFileName);
                                            break;
                                        }
                                    case "SyntheticCDO":
                                        {
                                            rmlOverrides = Program.rh.getRMLOverridesFromCSV(overrideFileType.SyntheticCDO, overrideCsvFileName);
                                            break;
                                        }
                                    case "SyntheticCDOIssuer":
                                        {
                                            rmlOverrides = Program.rh.getRMLOverridesFromCSV(overrideFileType.SyntheticCDOIssuer, overrideCsvFileName);
                                            break;
                                        }
                                    default:
                                        {
                                            Console.WriteLine(string.Concat("Unknown fileFormat(", fileFormat, "): Expected [Default|SinkSchedule|CashFlow|CashFlowNotional|PutCallSchedule|SecTrancheCollat|SyntheticCDO]"));
                                            Console.WriteLine(modifyUsage);
                                            break;
                                        }
                                }
                                // Only the three modify commands reach this point, so the else
                                // branch covers exactly modifyRML4Sec and modifyRML4Hld.
                                if (args[0] == "modifyRML3")
                                {
                                    Program.rh3.applyRMLOverrides(rmlFileName, overrideKey, rmlOverrides);
                                }
                                else
                                {
                                    // Maps the command name to the type string the RML4 helper
                                    // expects: modifyRML4Sec gives "RML4Sec" and modifyRML4Hld
                                    // gives "RML4Hld".
                                    string rmlType = string.Empty;
                                    if (args[0] == "modifyRML4Sec")
                                    {
                                        rmlType = "RML4Sec";
                                    }
                                    if (args[0] == "modifyRML4Hld")
                                    {
                                        rmlType = "RML4Hld";
                                    }
                                    Program.rh4.applyRMLOverrides(rmlType, rmlFileName, overrideKey, rmlOverrides);
                                }
                            }
                            else
                            {
                                Console.WriteLine("Wrong number of arguments");
                                Console.WriteLine(modifyUsage);
                                throw new ArgumentException(string.Concat("Wrong number of arguments. ", modifyUsage));
                            }
                        }
                        catch (Exception exception)
                        {
                            // Errors in this branch, including the argument-count exception thrown
                            // just above, stop here. They are printed and the exit code becomes
                            // -1, as in the outer handler.
                            Console.WriteLine(exception.Message);
                            Program.ERROR_CODE = -1;
                        }
                    }
                    else if (args[0] == "CombinePositions_RML3")
                    {
                        string combineUsage = string.Concat("Usage: RSRmlUtility.exe ", args[0], "  <inputDir> <searchPattern> <outputFile>");
                        try
                        {
                            // The combine commands need exactly four arguments: the command, the
                            // directory to scan, the file search pattern and the output file.
                            if (args.Length == 4)
                            {
                                string inputDir = args[1];
                                string searchPattern = args[2];
                                string outputFile = args[3];
                                // The RML3 and RML4 combine branches match apart from this call,
                                // which goes to the helper for the chosen format.
                                Program.rh3.combineRMLPositions(inputDir, searchPattern, outputFile);
                            }
                            else
                            {
                                Console.WriteLine("Wrong number of arguments");
                                Console.WriteLine(combineUsage);
                                throw new ArgumentException(string.Concat("Wrong number of arguments. ", combineUsage));
                            }
                        }
                        catch (Exception exception)
                        {
                            Console.WriteLine(exception.Message);
                            Program.ERROR_CODE = -1;
                        }
                    }
                    else if (args[0] == "CombinePositions_RML4")
                    {
                        string combineUsage = string.Concat("Usage: RSRmlUtility.exe ", args[0], "  <inputDir> <searchPattern> <outputFile>");
                        try
                        {
                            if (args.Length == 4)
                            {
                                string inputDir = args[1];
                                string searchPattern = args[2];
                                string outputFile = args[3];
                                Program.rh4.combineRMLPositions(inputDir, searchPattern, outputFile);
                            }
                            else
                            {
                                Console.WriteLine("Wrong number of arguments");
                                Console.WriteLine(combineUsage);
                                throw new ArgumentException(string.Concat("Wrong number of arguments. ", combineUsage));
                            }
                        }
                        catch (Exception exception)
                        {
                            Console.WriteLine(exception.Message);
                            Program.ERROR_CODE = -1;
                        }
                    }
                    else if (args[0] == "ProcessRiskResultsPnL")
                    {
                        string pnlUsage = string.Concat("Usage: RSRmlUtility.exe ", args[0], "  <inputFile> <outputFile>");
                        // Unlike the modify and combine commands, the risk result and delete
                        // commands check only for a minimum of three arguments, so extra arguments
                        // are ignored; they also have no inner catch, so errors go to the outer
                        // handler.
                        if (args.Length < 3)
                        {
                            Console.WriteLine("Wrong number of arguments");
                            Console.WriteLine(pnlUsage);
                            throw new ArgumentException(string.Concat("Wrong number of arguments. ", pnlUsage));
                        }
                        string inputFile = args[1];
                        string outputFile = args[2];
                        // The PnL and statistics commands take the same input and output arguments
                        // and differ only in the RML4 helper method called; both pass true as the
                        // third argument.
                        Program.rh4.ProcessRiskResultsPnL(inputFile, outputFile, true);
                    }
                    else if (args[0] == "ProcessRiskResultsStats")
                    {
                        string statsUsage = string.Concat("Usage: RSRmlUtility.exe ", args[0], "  <inputFile> <outputFile>");
                        if (args.Length < 3)
                        {
                            Console.WriteLine("Wrong number of arguments");
                            Console.WriteLine(statsUsage);
                            throw new ArgumentException(string.Concat("Wrong number of arguments. ", statsUsage));
                        }
                        string inputFile = args[1];
                        string outputFile = args[2];
                        // Writes the statistics CSV from the given input file.
                        Program.rh4.ProcessRiskResultsStatistics(inputFile, outputFile, true);
                    }
                    else if (args[0] == "deleteHoldingGroup")
                    {
                        string deleteUsage = string.Concat("Usage: RSRmlUtility.exe ", args[0], "  <inputFile> <holdingGroupName>");
                        // Needs the RML4 file and the name of the holding group to remove from it.
                        if (args.Length < 3)
                        {
                            Console.WriteLine("Wrong number of arguments");
                            Console.WriteLine(deleteUsage);
                            throw new ArgumentException(string.Concat("Wrong number of arguments. ", deleteUsage));
                        }
                        string inputFile = args[1];
                        string holdingGroupName = args[2];
                        Program.rh4.deleteHoldingGroup(inputFile, holdingGroupName);
                    }
                    else if (args[0] == "ReadPositions_RML4")
                    {
                        // This command reads no arguments after its name; input and output paths
                        // are fixed in the code.
                        string rmlFile = "D:\\TalsaVel\\Clients\\Client1\\Implementation\\Client1_PositionRML\\OutputFile_20130503.xml";
                        string csvFile = "D:\\TalsaVel\\Clients\\Client1\\Implementation\\Client1_PositionCSV\\OutputFile_20130503.csv";
                        // The output name is derived by replacing "File" with "FileHoldings", so a
                        // path ending in OutputFile_x.csv becomes OutputFileHoldings_x.csv.
                        Program.rh4.RML4toCSVHoldings(rmlFile, csvFile.Replace("File", "FileHoldings"));
                    }
                    else if (args[0] == "ComparePositions_RML3")
                    {
                        // Also takes only the command name; the two RML files, the diff file and
                        // the exceptions file are fixed paths.
                        string prodRml = "D:\\TalsaVel\\Clients\\AG\\RSTranslator2.0\\20130325\\Client10.20130325_old_translator.positions.rml";
                        string uatRml = "D:\\TalsaVel\\Clients\\AG\\RSTranslator2.0\\20130325\\Client10.20130325_newTranslator.positions.rml";
                        string diffFile = "D:\\TalsaVel\\Clients\\AG\\RSTranslator2.0\\20130325\\Client10.20130325.diff.csv";
                        string exceptionsFile = "D:\\TalsaVel\\Clients\\AG\\RSTranslator2.0\\20130325\\Client10.20130325.exceptions.csv";
                        // Steps run in order: print both node counts, write a CSV next to each RML
                        // file (".rml" replaced by ".csv"), then run the two comparison methods.
                        Program.compareNodeCounts(prodRml, uatRml);
                        Program.rh3.transformRMLtoCSVinput(prodRml, prodRml.Replace(".rml", ".csv"));
                        Program.rh3.transformRMLtoCSVinput(uatRml, uatRml.Replace(".rml", ".csv"));
                        // The first comparison also writes an exceptions file; the second is given
                        // the same diff file path.
                        Program.rh3.compareRMLPositions(prodRml, uatRml, diffFile, exceptionsFile);
                        Program.rh3.compareRMLPositionsTake1(prodRml, uatRml, diffFile);
                    }
                    else if (args[0] != "WritePositions_RML4")
                    {
                        Program.ERROR_CODE = -1;
                        throw new Exception(string.Concat("\nRSRmlUtility: Unknown Command: ", args[0], "\n", usage));
                    }
                    else
                    {
                        // Converts a fixed CSV file into an RML4 file at a fixed path; no
                        // arguments beyond the command are read.
                        string csvFile = "D:\\TalsaVel\\Clients\\Ixbevel\\RML4\\IxbevelPhase1.csv";
                        string rmlFile = "D:\\TalsaVel\\Clients\\Ixbevel\\RML4\\IxbevelPhase4.rml";
                        Program.rh4.CSVtoRML4(csvFile, rmlFile);
                    }
                }
                else if (args.Length != 0)
                {
                    Console.Write(usage);
                    return Program.ERROR_CODE;
                }
                else
                {
                    // An empty argument list is an error: the exception carries the usage text to
                    // the handler below, which prints it and returns -1.
                    Program.ERROR_CODE = -1;
                    throw new Exception(string.Concat("RSRmlUtility: Invalid number of arguments\n", usage));
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                // Every exception that reaches this handler makes Run return -1 (a refused
                // licence gets the same from Main).
                Program.ERROR_CODE = -1;
                return Program.ERROR_CODE;
            }
            // Normal exit: 0 if every step finished, or -1 when an inner handler in the modify or
            // combine branches caught and printed an error.
            return Program.ERROR_CODE;
        }
    }
}
