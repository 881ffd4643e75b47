/*
 * Turns tabular source data into per-layer output files and merges them into one result file. The
 * command line is parsed first into the static fields below, and shared or paired connection
 * strings and source types are resolved for the Securities and Holdings layers. Each layer then
 * runs in turn, Securities first: it reads the map file, runs one filtered query per model type,
 * writes a temporary layer file and records which source row ids each query produced. For
 * Securities, that record drives the unprocessed and overlapped files. Once both layers succeed,
 * the two temporary files are merged into the result file and a report batch may be launched.
 * Failures become return codes, and the per-run temp folder is removed at the end.
 */
using RSTranslator.src.Output.LayersConnector;
using RSTranslator.src.Output.LayersConnector.Concretes.RegistrationRules;
using RSTranslator.src.Utils;

namespace RSTranslator
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Configuration;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;
    using SOLRETOR.Business;
    using SOLRETOR.Business.Helpers;
    using SOLRETOR.Business.Query;
    using SOLRETOR.Common.DataReader;
    using SOLRETOR.Data;
    using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;
    using Output;
    using RSTranslator.Utils;

    /// <summary>
    /// Everything here is static, so the parsed arguments, temp folder names and row-tracking
    /// containers are process-wide and hold for a single run; Run expects ProcessConfig and
    /// InitializeUniqueTempFolders to have filled them before any layer is processed.
    /// </summary>
    class EntryPoint
    {
        /// <summary>
        /// Switch names are compared with the argument after one leading '-' is removed and the
        /// rest is lowercased, so these constants must stay lowercase to ever match.
        /// </summary>
        static string ARGNAME_SOURCETYPE               = "sourcetype";
        static string ARGNAME_HOLDINGSSOURCETYPE       = "holdingssourcetype";
        static string ARGNAME_SECURITIESSOURCETYPE     = "securitiessourcetype";
        static string ARGNAME_CONNECTIONSTRING         = "connectionstring";
        static string ARGNAME_HOLDINGSCONNECTIONSTRING = "holdingsconnectionstring";
        static string ARGNAME_SECURITIESCONNECTIONSTRING = "securitiesconnectionstring";
        static string ARGNAME_OUTPUTFORMATFILETYPE     = "outputfiletype";
        static string ARGNAME_WAITGORUSERINPUT         = "waitforuserinput";
        static string ARGNAME_BATCHFILEPATH            = "batchfilepath";
        static string ARGNAME_CIBFOLDERLOCATION        = "cibfolderlocation";
        static string ARGNAME_USERNAME                 = "username";
        static string ARGNAME_USERPASSWORD             = "userpassword";
        static string ARGNAME_DESIRABLEENVIRONMENT     = "desirableenvironment";
        static string ARGNAME_LOCATIONFOROUTPUTFILES   = "locationforoutputfiles";
        static string ARGNAME_LOCATIONFORTEMPFILES     = "locationfortempfiles";
        static string ARGNAME_BATCHNAMEVALUE           = "batchnamevalue";
        static string ARGNAME_DATEVALUE                = "datevalue";
        static string ARGNAME_CONSTRAINHOLDINGS        = "constrainholdings";
        static string ARGNAME_RML_TYPE                 = "rmltype";
        static string ARGNAME_LAUNCH_MODE              = "launchmode";

        /// <summary>
        /// Unlike the switches above, this name and ARGNAME_CONSTRAINHOLDINGS are matched as plain
        /// words among the unnamed arguments, with no leading '-'.
        /// </summary>
        static string ARGNAME_ENABLEFIELDSLEVELLOG     = "enablefieldslevellog";

        /// <summary>
        /// Holds switch values keyed by the ARGNAME_ constants; resolution later adds holdings and
        /// securities entries copied from the shared ones.
        /// </summary>
        static Dictionary<string, string> _appNamedArgs = new Dictionary<string, string>();
        /// <summary>
        /// Positional arguments in command-line order; positions 0 to 3 override the four file
        /// names below, and the list is also searched for the flag words.
        /// </summary>
        static List<string> _appUnnamedArgs = new List<string>();

        static bool _waitForUserInput = false;
        static bool _constrainHoldings = false;

        /// <summary>
        /// These defaults are plain static fields, and ProcessConfig overwrites them from the
        /// positional arguments.
        /// </summary>
        static string ARGVALUE_CONFIGFILENAME = "Source2RM3Map.xml";
        static string ARGVALUE_RESULTFILENAME = "positions.xml";
        static string ARGVALUE_MISSINGRECONRDSFILENAME = "unprocessed.csv";
        static string ARGVALUE_OVERLAPPEDRECORDSFILENAME = "overlapped.csv";
        static string ARGVALUE_DEFAULTOUTPUTFORMAT = "rml3";

        /// <summary>
        /// Filled by FillSupportedOutputFileTypesList; keyed by lowercase format name plus layer,
        /// because one format name can map to a different generator for each layer.
        /// </summary>
        static Dictionary<KeyValuePair<string, LayerType>, GeneratorOutputFormatType> supportedOutputFormats;

        private static ILogBuilder logBuilder = new RSTranslator.Utils.ConsoleLogBuilder();

        /// <summary>
        /// Row ids produced by each model-type query of the current layer, with a hit counter and
        /// the rule names that claimed them; it is replaced at the start of each layer and read by
        /// the unprocessed and overlapped writers.
        /// </summary>
        private static RowDescriptorContainer processedRecordsContainer;
        private static RowDescriptorContainer duplicateRecordsRows;

        public static bool EnablePostProcess { get; set; }
        public static bool EnableFieldsLevelLog { get; set; }

        /// <summary>
        /// Returns false only for the no-argument and lone help-switch cases, which make Run print
        /// usage; every other bad input throws ConfigurationException, except the source-type
        /// checks, which throw InvalidDataException.
        /// </summary>
        private static bool ProcessConfig(string[] args)
        {
            if (args.Length < 1)
            {
                logBuilder.WriteLine(LogCategory.Error, @"Incorrect number of parameters.");
                return false;
            }

            // A lone help switch yields false, so Run prints usage; a single argument that is not
            // a help switch goes on to parsing.
            if (args.Length == 1 && HelpRequired(args[0]))
            {
                return false;
            }

            int argCnt = 0;

            // The wait switch is recognised only as the very first argument; anywhere else it
            // reaches the unknown-switch exception at the end of the loop.
            if (args[argCnt][0] == '-' && (args[argCnt].Substring(1).ToLower().CompareTo(ARGNAME_WAITGORUSERINPUT) == 0))
            {
                _waitForUserInput = true;
                argCnt++;
            }

            for (; argCnt < args.Length; argCnt++)
            {
                string arg = args[argCnt];

                // An empty argument is rejected here, before arg[0] is read below.
                if (string.IsNullOrEmpty(arg))
                {
                    throw new ConfigurationException("argument can't be null or empty");
                }

                if (arg[0] != '-')
                {
                    _appUnnamedArgs.Add(arg);
                    continue;
                }

                // Lowercasing makes switches case-insensitive, e.g. "-ConnectionString" matches
                // ARGNAME_CONNECTIONSTRING.
                arg = arg.Substring(1).ToLower();

                if (arg.CompareTo(ARGNAME_SOURCETYPE) == 0)
                {
                    if (args.Length == argCnt + 1)
                    {
                        throw new ConfigurationException("Source type value is missing.");
                    }

                    // The pre-increment consumes the value so the loop skips it; a repeated switch
                    // overwrites the earlier value, so the last occurrence wins.
                    _appNamedArgs[ARGNAME_SOURCETYPE] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_HOLDINGSSOURCETYPE) == 0)
                {
                    if (args.Length == argCnt + 1)
                    {
                        throw new ConfigurationException("Holdings Source type value is missing.");
                    }

                    _appNamedArgs[ARGNAME_HOLDINGSSOURCETYPE] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_SECURITIESSOURCETYPE) == 0)
                {
                    if (args.Length == argCnt + 1)
                    {
                        throw new ConfigurationException("Securities Source type value is missing.");
                    }

                    _appNamedArgs[ARGNAME_SECURITIESSOURCETYPE] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_CONNECTIONSTRING) == 0)
                {
                    if (args.Length == argCnt + 1)
                    {
                        throw new ConfigurationException("Connection string is missing.");
                    }

                    _appNamedArgs[ARGNAME_CONNECTIONSTRING] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_HOLDINGSCONNECTIONSTRING) == 0)
                {
                    if (args.Length == argCnt + 1)
                    {
                        throw new ConfigurationException("Connection string for Holdings data is missing.");
                    }

                    _appNamedArgs[ARGNAME_HOLDINGSCONNECTIONSTRING] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_SECURITIESCONNECTIONSTRING) == 0)
                {
                    if (args.Length == argCnt + 1)
                    {
                        throw new ConfigurationException("Connection string for Securities data is missing.");
                    }

                    _appNamedArgs[ARGNAME_SECURITIESCONNECTIONSTRING] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_OUTPUTFORMATFILETYPE) == 0)
                {
                    if (args.Length == argCnt + 1)
                    {
                        throw new ConfigurationException("Output File Format value is missing.");
                    }

                    _appNamedArgs[ARGNAME_OUTPUTFORMATFILETYPE] = args[++argCnt];

                    continue;
                }
                // The switches from here on take the following argument as their value without the
                // missing-value check used by the switches above.
                if (arg.CompareTo(ARGNAME_BATCHFILEPATH) == 0)
                {     
                    _appNamedArgs[ARGNAME_BATCHFILEPATH] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_CIBFOLDERLOCATION) == 0)
                {
                    _appNamedArgs[ARGNAME_CIBFOLDERLOCATION] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_USERNAME) == 0)
                {
                    _appNamedArgs[ARGNAME_USERNAME] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_USERPASSWORD) == 0)
                {
                    _appNamedArgs[ARGNAME_USERPASSWORD] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_DESIRABLEENVIRONMENT) == 0)
                {
                    _appNamedArgs[ARGNAME_DESIRABLEENVIRONMENT] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_LOCATIONFOROUTPUTFILES) == 0)
                {
                    _appNamedArgs[ARGNAME_LOCATIONFOROUTPUTFILES] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_LOCATIONFORTEMPFILES) == 0)
                {
                    _appNamedArgs[ARGNAME_LOCATIONFORTEMPFILES] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_BATCHNAMEVALUE) == 0)
                {
                    _appNamedArgs[ARGNAME_BATCHNAMEVALUE] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_DATEVALUE) == 0)
                {
                    _appNamedArgs[ARGNAME_DATEVALUE] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_RML_TYPE) == 0)
                {
                    _appNamedArgs[ARGNAME_RML_TYPE] = args[++argCnt];
                    continue;
                }

                if (arg.CompareTo(ARGNAME_LAUNCH_MODE) == 0)
                {
                    _appNamedArgs[ARGNAME_LAUNCH_MODE] = args[++argCnt];
                    continue;
                }

                // Any dash-prefixed word not handled above ends parsing, including
                // "-constrainholdings", which is only recognised without a dash.
                throw new ConfigurationException("Unknown switch found: " + args[argCnt]);
            }

            // Both resolvers need the complete set of switches, so they run after the loop;
            // ResolveConnectionStrings also guarantees that both layer-specific connection keys
            // exist for Run.
            ResolveConnectionStrings();
            ResolveSourceTypes();

            if (_appUnnamedArgs.Count == 0)
            {
                throw new ConfigurationException("Missing arguments.");
            }

            // Count is at least one here after the check above. Empty strings at a position keep
            // the default name for that slot.
            if (_appUnnamedArgs.Count > 0 && !string.IsNullOrEmpty(_appUnnamedArgs[0]))
            {
                ARGVALUE_CONFIGFILENAME = _appUnnamedArgs[0];
            }
            if (_appUnnamedArgs.Count > 1 && !string.IsNullOrEmpty(_appUnnamedArgs[1]))
            {
                ARGVALUE_RESULTFILENAME = _appUnnamedArgs[1];
            }
            if (_appUnnamedArgs.Count > 2 && !string.IsNullOrEmpty(_appUnnamedArgs[2]))
            {
                ARGVALUE_MISSINGRECONRDSFILENAME = _appUnnamedArgs[2];
            }
            if (_appUnnamedArgs.Count > 3 && !string.IsNullOrEmpty(_appUnnamedArgs[3]))
            {
                ARGVALUE_OVERLAPPEDRECORDSFILENAME = _appUnnamedArgs[3];
            }
            // The flag words are searched in the same list, so one placed among the first four
            // positions is also taken as that file name; e.g. "map.xml out.xml constrainholdings"
            // sets the flag and also makes "constrainholdings" the unprocessed records file.
            if (_appUnnamedArgs.Contains(ARGNAME_CONSTRAINHOLDINGS))
            {
                _constrainHoldings = true;
            }

            if (_appUnnamedArgs.Contains(ARGNAME_ENABLEFIELDSLEVELLOG))
            {
                EnableFieldsLevelLog = true;
            }

            return true;
        }

        /// <summary>
        /// Accepted shapes are either one shared connection string or both layer-specific ones.
        /// Shared only: it is copied to both layer keys. Both specific: they are kept. Shared plus
        /// any specific: throws. Exactly one specific: throws. None: the final check throws.
        /// </summary>
        private static void ResolveConnectionStrings()
        {
            bool hasMainCS = _appNamedArgs.ContainsKey(ARGNAME_CONNECTIONSTRING);
            bool hasHoldingsCS = _appNamedArgs.ContainsKey(ARGNAME_HOLDINGSCONNECTIONSTRING);
            bool hasSecuritiesCS = _appNamedArgs.ContainsKey(ARGNAME_SECURITIESCONNECTIONSTRING);

            if (hasMainCS && (hasHoldingsCS || hasSecuritiesCS))
            {
                throw new ConfigurationException(
                    "Both \"-connectionstring\" and either \"-holdingsconnectionstring\" or \"-securitiesconnectionstring\" parameters defined, please specify only one of them"
                    );
            }

            // XOR is true when exactly one of the two layer-specific strings was given.
            if (hasHoldingsCS ^ hasSecuritiesCS)
            {
                throw new ConfigurationException("Both \"-holdingsconnectionstring\" and \"-securitiesconnectionstring\" parameters must be defined");
            }

            // Copying the shared value into both layer keys lets Run read each layer's connection
            // string without knowing which form was used.
            if (hasMainCS)
            {
                _appNamedArgs[ARGNAME_HOLDINGSCONNECTIONSTRING] = _appNamedArgs[ARGNAME_CONNECTIONSTRING];
                _appNamedArgs[ARGNAME_SECURITIESCONNECTIONSTRING] = _appNamedArgs[ARGNAME_CONNECTIONSTRING];
            }

            // Reached with neither form supplied, since the other invalid shapes already threw
            // above.
            if (!_appNamedArgs.ContainsKey(ARGNAME_HOLDINGSCONNECTIONSTRING)
                || !_appNamedArgs.ContainsKey(ARGNAME_SECURITIESCONNECTIONSTRING))
            {
                throw new ConfigurationException("Both \"-holdingsconnectionstring\" and \"-securitiesconnectionstring\" parameters must be defined");
            }
        }

        /// <summary>
        /// Same pairing rules as the connection strings, except that supplying no source type at
        /// all passes here. These exceptions are InvalidDataException, so Run reports them through
        /// its general catch with PROCESSINGERROR rather than ARGUMENTSERROR.
        /// </summary>
        private static void ResolveSourceTypes()
        {
            bool hasMainSt = _appNamedArgs.ContainsKey(ARGNAME_SOURCETYPE);
            bool hasHoldingsSt = _appNamedArgs.ContainsKey(ARGNAME_HOLDINGSSOURCETYPE);
            bool hasSecuritiesSt = _appNamedArgs.ContainsKey(ARGNAME_SECURITIESSOURCETYPE);

            if (hasMainSt && (hasHoldingsSt || hasSecuritiesSt))
            {
                throw new System.IO.InvalidDataException(
                    "Both \"-sourcetype \" and either \"-holdingssourcetype \" or \"-securitiessourcetype \" parameters defined, please specify only one of them"
                    );
            }

            if (hasHoldingsSt ^ hasSecuritiesSt)
            {
                throw new System.IO.InvalidDataException("Both \"-holdingssourcetype\" and \"-securitiessourcetype \" parameters must be defined");
            }

            if (hasMainSt)
            {
                _appNamedArgs[ARGNAME_HOLDINGSSOURCETYPE] = _appNamedArgs[ARGNAME_SOURCETYPE];
                _appNamedArgs[ARGNAME_SECURITIESSOURCETYPE] = _appNamedArgs[ARGNAME_SOURCETYPE];
            }
        }

        /// <summary>
        /// Matches exact strings only, so "-H" or "--help" are not treated as help requests.
        /// </summary>
        private static bool HelpRequired(string param)
        {
            return param == @"-h" || param == @"-help" || param == @"/?";
        }

        /// <summary>
        /// Prints the two accepted command-line shapes: one shared connection string and source
        /// type, or a pair for Holdings and a pair for Securities.
        /// </summary>
        private static void PrintUsage()
        {
            logBuilder.WriteLine(LogCategory.Output, @"There are two different approaches to use the RSTranslator:");
            logBuilder.WriteLine(LogCategory.Output, @"   In case Holdings and Securities connection strings and source types are identical, use the following command line:");
            logBuilder.WriteLine(LogCategory.Output, Assembly.GetExecutingAssembly().GetName().Name + " -" + ARGNAME_SOURCETYPE + " (oledb | csv) [-" + ARGNAME_OUTPUTFORMATFILETYPE + " (rml4) ] -" + ARGNAME_CONNECTIONSTRING + " connection_string config_file_name result_file_name missing_records_file overlapped_records_file [-" + ARGNAME_LOCATIONFORTEMPFILES + " path_to_temp_files_folder][" + ARGNAME_CONSTRAINHOLDINGS + "] [" + ARGNAME_ENABLEFIELDSLEVELLOG + "]");
            logBuilder.WriteLine(LogCategory.Output, string.Empty);
            logBuilder.WriteLine(LogCategory.Output, @"   In case Holdings and Securities connection strings and/or source types are different, use the following command line:");
            logBuilder.WriteLine(LogCategory.Output, Assembly.GetExecutingAssembly().GetName().Name + " -" + ARGNAME_HOLDINGSSOURCETYPE + " (oledb | csv) -" + ARGNAME_SECURITIESSOURCETYPE + " (oledb | csv) [-" + ARGNAME_OUTPUTFORMATFILETYPE + " (rml4) ] -" + ARGNAME_HOLDINGSCONNECTIONSTRING + " holdings_connection_string -" + ARGNAME_SECURITIESCONNECTIONSTRING + " securities_connection_string [-" + ARGNAME_LOCATIONFORTEMPFILES + " path_to_temp_files_folder]config_file_name result_file_name missing_records_file overlapped_records_file [" + ARGNAME_CONSTRAINHOLDINGS + "] [" + ARGNAME_ENABLEFIELDSLEVELLOG + "]");
        }

        /// <summary>
        /// Rebuilt on every call, which happens once per layer, so each call starts from a fresh
        /// dictionary. "rml3" maps both layers to the same generator, while "rml4" has one
        /// generator for each layer.
        /// </summary>
        private static void FillSupportedOutputFileTypesList()
        {
            supportedOutputFormats = new Dictionary<KeyValuePair<string, LayerType>, GeneratorOutputFormatType>();

            supportedOutputFormats.Add(new KeyValuePair<string, LayerType>("rml4", LayerType.Holdings), GeneratorOutputFormatType.Rml4Holdings);
            supportedOutputFormats.Add(new KeyValuePair<string, LayerType>("rml4", LayerType.Securities), GeneratorOutputFormatType.Rml4Securities);
            supportedOutputFormats.Add(new KeyValuePair<string, LayerType>("rml3", LayerType.Holdings), GeneratorOutputFormatType.Rml3);
            supportedOutputFormats.Add(new KeyValuePair<string, LayerType>("rml3", LayerType.Securities), GeneratorOutputFormatType.Rml3);
        }

        private static int Main(string[] arguments)
        {
            // The feature check is skipped when a debugger is attached; a failed check ends the
            // process with PROCESSINGERROR before any argument is read.
            if (!Debugger.IsAttached && !CheckTalsaVelLicense())
            {
                return ReturnValues.PROCESSINGERROR;
            }

            return Run(arguments);
        }

        /// <summary>
        /// The work Main does once the licence check has passed.
        /// </summary>
        internal static int Run(string[] arguments)
        {
            // Stays OK unless a layer, the merge or a caught exception changes it; it becomes the
            // process exit code.
            int errorCode = ReturnValues.OK;

            // A clone of the current culture with '.' as the decimal separator is installed on
            // this thread, so numbers formatted or parsed here use '.' whatever the machine
            // locale.
            var culture = (CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ".";
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;

            try
            {
                // This return leaves Run straight from the try block, so the wait-for-key prompt,
                // error flush and temp folder cleanup after the catch blocks do not run on this
                // path.
                if (!ProcessConfig(arguments))
                {
                    PrintUsage();
                    return ReturnValues.ARGUMENTSERROR;
                }

                logBuilder.WriteLine(LogCategory.Output, @"Configuring...");

                // Defaulting here means later code can read the output format key without checking
                // that it exists.
                if (!_appNamedArgs.ContainsKey(ARGNAME_OUTPUTFORMATFILETYPE))
                {
                    logBuilder.WriteLine(LogCategory.Output, @"Output file format is not specified, using default RML3 one");
                    _appNamedArgs[ARGNAME_OUTPUTFORMATFILETYPE] = ARGVALUE_DEFAULTOUTPUTFORMAT;
                }

                // Must come before LoadCommonData and layer processing, because every temp path is
                // built from the base path and GUID suffix set here.
                InitializeUniqueTempFolders();
                // Sets EnablePostProcess from the map file before PrintOutConfiguration reports
                // it.
                LoadCommonData();
                PrintOutConfiguration();

                DecoratorFactoryInitializer.InitializeFactory();

                // Process Holdings and Securities data
                logBuilder.WriteLine(LogCategory.Output, @"Processing Map file...");

                // These keys are read by indexer. Connection strings are always present after
                // ResolveConnectionStrings, but source types exist only if given on the command
                // line.
                var holdingsCS = _appNamedArgs[ARGNAME_HOLDINGSCONNECTIONSTRING];
                var holdingsST = _appNamedArgs[ARGNAME_HOLDINGSSOURCETYPE];

                var securitiesCS = _appNamedArgs[ARGNAME_SECURITIESCONNECTIONSTRING];
                var securitiesST = _appNamedArgs[ARGNAME_SECURITIESSOURCETYPE];

                // The same connector instance is passed to both layers.
                var connector = ConfigureLayersConnector();
                long curTicks = DateTime.Now.Ticks;
                // Securities runs first, and Holdings runs only if Securities returned OK, so a
                // Securities failure leaves no holdings file to merge.
                errorCode = ProcessLayerDataParallel(LayerType.Securities, securitiesCS, securitiesST, connector);
                if (errorCode == ReturnValues.OK)
                {
                    errorCode = ProcessLayerDataParallel(LayerType.Holdings, holdingsCS, holdingsST, connector);
                }
                long elapsedTime = DateTime.Now.Ticks - curTicks;
                // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds; e.g.
                // 25,000,000 ticks prints 2500 msec.
                logBuilder.WriteLine(LogCategory.Output, string.Format("Kernel processing took {0} msec", elapsedTime / 10000L));
                // End of processing Holdings and Securities data

                if (errorCode == ReturnValues.OK)
                {
                    // Runs only when both layers succeeded, since it reads both per-layer temp
                    // files.
                    MergeOutputFiles();

                    // The date switch alone decides whether the report batch step runs. Its
                    // remaining arguments are checked by CIBLauncher.ValidateArguments, and a
                    // failure there surfaces as ARGUMENTSERROR through the ValidationException
                    // catch.
                    if (_appNamedArgs.ContainsKey(ARGNAME_DATEVALUE))
                    {
                        logBuilder.WriteLine(LogCategory.Output, @"Report Batch: validating parameters...");

                        string errorMsg = "";
                        if (!CIBLauncher.ValidateArguments(_appNamedArgs, ref errorMsg))
                        {
                            throw new ValidationException(errorMsg, null);
                        }

                        string launchMode = CIBLauncher.GetLaunchModeName(_appNamedArgs[EntryPoint.ARGNAME_LAUNCH_MODE]);
                        logBuilder.WriteLine(LogCategory.Output, string.Format(@"Report Batch: launching {0}...", launchMode));

                        CIBLauncher.Launch(_appNamedArgs, EntryPoint.ARGVALUE_RESULTFILENAME);
                    }
                }
            }
            catch (ConfigurationException ex)
            {
                // The catch blocks map failure kinds to exit codes: argument and configuration
                // problems give ARGUMENTSERROR, post-process rule failures rethrown by a layer
                // give EXECUTIONERROR, and anything else gives PROCESSINGERROR.
                errorCode = ReturnValues.ARGUMENTSERROR;
                logBuilder.WriteLine(LogCategory.Error, BuildErrorMsg(ex));
            }
            catch (System.Configuration.ConfigurationErrorsException cex)
            {
                errorCode = ReturnValues.ARGUMENTSERROR;
                logBuilder.WriteLine(LogCategory.Error, BuildErrorMsg(cex));
            }
            catch (ValidationException vex)
            {
                errorCode = ReturnValues.ARGUMENTSERROR;
                logBuilder.WriteLine(LogCategory.Error, vex.Message);
            }
            catch (PostProcessRuleProcessingException pex)
            {
                errorCode = ReturnValues.EXECUTIONERROR;
                logBuilder.WriteLine(LogCategory.Error, pex.Message);
            }
            catch (Exception ex)
            {
                errorCode = ReturnValues.PROCESSINGERROR;
                logBuilder.WriteLine(LogCategory.Error, BuildErrorMsg(ex));
            }

            if (_waitForUserInput)
            {
                Console.WriteLine("Press any key to continue...");
                Console.ReadKey();
            }

            // Collected errors are written out once here, after the optional pause.
            logBuilder.WriteAllCollectedErrors(true);

            // Runs on every path except the early usage return, including after caught exceptions.
            CleanupUniqueTempFolders();

            return errorCode;
        }

        /// <summary>
        /// A single registration rule is added, built with the name "pricedSecurityName"; both
        /// layers then use this connector.
        /// </summary>
        private static LayersConnector ConfigureLayersConnector()
        {
            LayersConnector connector = new LayersConnector();
            connector.AddRegistrationRule(new AllowByNameRegistrationRule("pricedSecurityName"));
            return connector;
        }

        /// <summary>
        /// Processes one layer: builds the query plan, writes the layer output file and records
        /// which source rows each query produced. Only Securities, or Holdings with exactly one
        /// Immediate query, go on to the two record-file tasks; any other Holdings run returns
        /// after logging its totals.
        /// </summary>
        private static int ProcessLayerDataParallel(LayerType layerType, string connectionString, string sourceDataType, LayersConnector layersConnector)
        {
            var layerParams = CreateProcessLayerDataParams(layerType, connectionString, sourceDataType, layersConnector);

            // Only a fully built parameter object has errorCode set to OK, so a layer whose map
            // configuration came back null stops here.
            if (layerParams.errorCode != ReturnValues.OK)
            {
                return layerParams.errorCode;
            }

            var queryData = layerParams.queryData;

            var reader = new DataReader();
            var errorCode = ReturnValues.OK;
            BaseOutputDataFormatter outputFormatter = null;
            string filterString = string.Empty;
            string fieldString = string.Empty;

            try
            {
                // For CSV sources innerConnectionToDB is the temporary copy that carries the extra
                // row-id column, not the user's original file.
                reader.Init(new ConnectionParams(layerParams.innerConnectionToDB, layerParams.connectionType));
                if (!string.IsNullOrEmpty(queryData.sourceTable))
                {
                    reader.TableName = queryData.sourceTable;
                }

                logBuilder.WriteLine(LogCategory.Output, " > Data Reader Version Info: " + reader.GetVersionInfo());
                logBuilder.WriteLine(LogCategory.Output, string.Format("Source map columns count: {0}", queryData.sourceColumnTypes.Keys.Count));

                logBuilder.Write(LogCategory.Output, @"Retrieving row count ...");
                int totalSourceRowsCount = reader.GetRowCount();
                logBuilder.WriteLine(LogCategory.Output, " " + totalSourceRowsCount.ToString() + " row(s).");

                int totalProcessedRowsCount = 0;
                // An unknown format name throws InvalidDataException from the call below; it
                // leaves this method through the finally block and Run reports it as
                // PROCESSINGERROR.
                FillSupportedOutputFileTypesList();

                GeneratorOutputFormatType formatTypeEnum =
                    ConvertOutputFileFormatNameToType(_appNamedArgs[ARGNAME_OUTPUTFORMATFILETYPE], layerType);

                // Layer output goes to the unique temp folder, e.g.
                // "<temp>/positions_holdings.xml", and MergeOutputFiles later combines the two
                // files into the final result.
                string outFileName =
                    GetLayerSpecificFileNameInTempFolder(layerType, ARGVALUE_RESULTFILENAME);

                outputFormatter = OutputDataFormattersFactory.GetInstance().GetOutputDataFormatter(formatTypeEnum, outFileName, layerParams.exePath);

                outputFormatter.Open(layerType);
                outputFormatter.GenerateHeader();

                var queryDictionary = queryData.queryDict;
                // Both containers are recreated per layer, so row tracking from Securities does
                // not carry into Holdings.
                processedRecordsContainer = new RowDescriptorContainer();
                duplicateRecordsRows = new RowDescriptorContainer();

                // Adding each query's field count gives each query a distinct alias; e.g. field
                // lists of 5 and 3 give suffixes 5 and 8.
                int additionalColumnNameCounter = 0;
                var hasGlobalFilter = queryData.globalFilterExpression != null 
                            && !string.IsNullOrEmpty(queryData.globalFilterExpression.ToString());

                if (hasGlobalFilter)
                {
                    logBuilder.WriteLine(LogCategory.Output, "* Global Filter - " + queryData.globalFilterExpression.ToString());
                }

                foreach (KeyValuePair<string, QueryInfo> modelTypePair in queryDictionary)
                {
                    try
                    {
                        // With a global filter the two expressions are joined; e.g. global "A=1"
                        // and model filter "B=2" give "(A=1) AND (B=2)".
                        filterString = hasGlobalFilter
                                           ? "(" + queryData.globalFilterExpression + ") AND (" +
                                             modelTypePair.Value.FilterExpression + ")"
                                           : modelTypePair.Value.FilterExpression.ToString();
                        fieldString = modelTypePair.Value.FieldList.ToString();

                        // Double quotes in filters become single quotes, e.g. B="x" becomes B='x'.
                        filterString = filterString.Replace("\"", "'");

                        additionalColumnNameCounter += modelTypePair.Value.FieldList.Count;

                        string additionalColumnName = "field_RSTRANSLATOR_ADDITIONAL_SERVICE_COLUMN_" +
                                                      additionalColumnNameCounter.ToString();

                        // The row-id column is selected under the alias, so each output row can be
                        // traced to its source row.
                        fieldString = fieldString + ",(" + ServiceColumnsHelper.Instance.RowIDColumnName + ") AS " + additionalColumnName;

                        string currentSourceTable = reader.TableName;
                        if (modelTypePair.Value.TableName != null && modelTypePair.Value.TableName != string.Empty)
                        {
                            currentSourceTable = modelTypePair.Value.TableName;
                        }

                        logBuilder.WriteLine(LogCategory.Output, @"Preparing post process rules...");

                        // Called before this query's reader is opened below, using the same table,
                        // field list and alias.
                        modelTypePair.Value.InitPostProcessingDataCache(reader, currentSourceTable, fieldString,
                                                                        additionalColumnName, modelTypePair.Value);

                        string ruleName = "";
                        if (!string.IsNullOrEmpty(modelTypePair.Value.RuleName))
                        {
                            ruleName = @" and Rule Name """ + modelTypePair.Value.RuleName + @"""";
                        }

                        logBuilder.WriteLine(LogCategory.Output, @"Execute query for Model Type """ + modelTypePair.Value.Name + @"""" + ruleName + @":");
                        logBuilder.WriteLine(LogCategory.Output, @"* Filter - " + filterString);
                        var queryResult = reader.ExecuteReader(currentSourceTable, filterString, fieldString);
                        logBuilder.WriteLine(LogCategory.Output, "done");

                        logBuilder.WriteLine(LogCategory.Output, @"Write output data ... ");

                        // The alias column is excluded from the written output; it only carries
                        // the row id used for tracking.
                        outputFormatter.ColumnsToSkip = new List<string> { additionalColumnName };
                        outputFormatter.UseConstrainedHoldings = _constrainHoldings;

                        if (EnableFieldsLevelLog)
                        {
                            var fieldsLevelMessage = BuildFieldsLevelErrorMessage(reader, filterString, fieldString);
                            logBuilder.WriteLine(LogCategory.Output, fieldsLevelMessage);
                        }

                        // Returns the ids of rows written for this model type. Each id's counter
                        // is incremented and the rule name recorded, so a row claimed by two
                        // queries ends with a counter of 2 and two rule names.
                        var proceesedRowsIds = outputFormatter.WriteQueryResult(layerType, modelTypePair.Value, queryResult, additionalColumnName, layersConnector);

                        int processedRecordsCount = proceesedRowsIds.Count;

                        foreach (var id in proceesedRowsIds)
                        {
                            var rd = processedRecordsContainer[id];
                            rd.Counter += 1;

                            processedRecordsContainer[id].RuleNames.Add(modelTypePair.Value.RuleName);
                        }

                        queryResult.Close();

                        var sourceTableData = layerType.ToString();
                        logBuilder.WriteLine(LogCategory.Output,
                                             string.Format(@"Processing {0} done, {1} row(s) processed", sourceTableData,
                                                           processedRecordsCount));
                        logBuilder.WriteLine(LogCategory.Output, string.Empty);

                        totalProcessedRowsCount += processedRecordsCount;
                    }
                    catch (OleDbException oleDbEx)
                    {
                        errorCode = ReturnValues.EXECUTIONERROR;
                        logBuilder.WriteLine(LogCategory.Error,
                                             @"OLEDB Error Code: " + oleDbEx.ErrorCode.ToString("X") +
                                             @" Error:" + oleDbEx.Message);
                        break;
                    }
                    catch (PostProcessRuleProcessingException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        errorCode = ReturnValues.EXECUTIONERROR;
                        var fieldsLevelerrorMessage = BuildFieldsLevelErrorMessage(reader, filterString, fieldString) + "\n";
                        logBuilder.WriteLine(LogCategory.Error, BuildErrorMsg(ex, fieldsLevelerrorMessage));
                        break;
                    }
                }

                // A Holdings layer that produced no rows at all is a failure, while an empty
                // Securities layer is not.
                if (errorCode == ReturnValues.OK && totalProcessedRowsCount == 0 && layerType == LayerType.Holdings)
                {
                    errorCode = ReturnValues.NOENOUGHDATAERROR;
                }

                if (errorCode != ReturnValues.OK)
                {
                    return errorCode;
                }

                // For Holdings with a single Immediate query, all matching rows are grouped by
                // holding value. When a value occurs on several rows, the first row id gets
                // counter 1 and the rest get -1; e.g. a value seen on rows 4, 9 and 12 marks 4 as
                // 1 and 9 and 12 as -1.
                if ((layerType == LayerType.Holdings) && (queryDictionary.Count == 1) &&
                    (queryDictionary.ElementAt(0).Value.ProcessingType == ProcessingType.Immediate))
                {
                    var queryResult = reader.ExecuteReader(queryData.holdingOnlyFilterExpression.ToString(), queryData.holdingColumnName.ToString() + ", " + ServiceColumnsHelper.Instance.RowIDColumnName);
                    // RuleNames is reused here to store the row ids in read order, keyed by
                    // holding value.
                    var helpContainer = new RowDescriptorContainer();

                    while (queryResult.Read())
                    {
                        string processedHolding = queryResult.GetValue(0).ToString();
                        string originalHoldingId = queryResult.GetValue(1).ToString();

                        helpContainer[processedHolding].Counter++;
                        helpContainer[processedHolding].RuleNames.Add(originalHoldingId);
                    }

                    queryResult.Close();

                    foreach (var record in helpContainer)
                    {
                        if (record.Value.RuleNames.Count > 1)
                        {
                            string originalRecord = record.Value.RuleNames[0];
                            processedRecordsContainer[originalRecord].Counter = 1;

                            for (int i = 1; i < record.Value.RuleNames.Count; i++)
                            {
                                string duplicatedOriginalRecord = record.Value.RuleNames[i];
                                processedRecordsContainer[duplicatedOriginalRecord].Counter = -1;
                            }
                        }
                    }
                }
                else
                {
                    // Any other Holdings case ends here, skipping the record-file tasks.
                    if (layerType == LayerType.Holdings)
                    {
                        logBuilder.WriteLine(LogCategory.Output, @"Total rows processed: " + totalProcessedRowsCount.ToString() + @" of " + totalSourceRowsCount.ToString());
                        logBuilder.WriteLine(LogCategory.Output, string.Empty);
                        return errorCode;
                    }

                }

                logBuilder.WriteLine(LogCategory.Output, @"Total rows processed: " + totalProcessedRowsCount.ToString() + @" of " + totalSourceRowsCount.ToString());
                logBuilder.WriteLine(LogCategory.Output, string.Empty);

                // The two writers run concurrently and share this reader and the static
                // processedRecordsContainer.
                var missingRecordsTask = Task<int>.Factory.StartNew(() =>
                    ProcessMissingRecords(layerType, reader, queryData, errorCode, layerParams.connectionType)
                    );

                var overlappedRecordsTask = Task<int>.Factory.StartNew(() =>
                    ProcessOverlappedRecords(layerType, reader, queryData, errorCode, layerParams.connectionType)
                    );

                // Waiting before returning keeps the finally block from closing the reader and
                // deleting temp files while either task still uses them.
                Task.WaitAll(missingRecordsTask, overlappedRecordsTask);
                // Returns the missing-records result if it failed, otherwise the
                // overlapped-records result.
                return missingRecordsTask.Result != ReturnValues.OK ? missingRecordsTask.Result : overlappedRecordsTask.Result;
            }
            finally
            {
                // Null when an exception occurred before the formatter was created.
                if (outputFormatter != null)
                {
                    outputFormatter.Close();
                }
                reader.Dispose();
                // For CSV sources this removes the temporary copy and the schema file beside it;
                // for other sources it is given the connection string itself.
                CleanupTemporaryFiles(layerParams.innerConnectionToDB);
            }
        }

        /// <summary>
        /// Builds a multi-line block with the reader's connection string, table name and the filter
        /// and field strings of the current query, framed by BEGIN and END lines.
        /// </summary>
        private static string BuildFieldsLevelErrorMessage(DataReader reader, string filterString, string fieldString)
        {
            string errorMessage = "Fields level log - BEGIN\n";
            errorMessage += "Reader Connection String: " + reader.ConnectionString + "\n";
            errorMessage += "Reader Table Name: " + reader.TableName + "\n";
            errorMessage += "Filter String: " + filterString + "\n" +
                                "Field String: " + fieldString + "\n";

            errorMessage += "Fields level log - END";

            return errorMessage;
        }

        /// <summary>
        /// Reads the map file's query plan for one layer. For CSV sources it also creates a schema
        /// file and a temporary copy of the data that includes a numbered row-id column, and points
        /// innerConnectionToDB at that copy.
        /// </summary>
        private static ProcessLayerDataParams CreateProcessLayerDataParams(LayerType layerType, string connectionString, string sourceDataType, LayersConnector layersConnector)
        {
            var retVal = new ProcessLayerDataParams();
            var builder = new LayerQueryBuilder();

            string exePath = Assembly.GetExecutingAssembly().Location;
            DBConnectionType connectionType = ConnectionParams.GetConnectionType(sourceDataType);
            var connectionParams = new ConnectionParams(connectionString, connectionType);
            // A null result returns the object as constructed, without the OK error code set
            // below, which the caller treats as failure.
            QueryData queryData = builder.Configure(layerType, ARGVALUE_CONFIGFILENAME, connectionString, exePath, logBuilder);

            if (queryData == null)
            {
                return retVal;
            }

            string sourceTableData = layerType.ToString();

            logBuilder.WriteLine(LogCategory.Output, @"Processing complete, additional parameters read:");
            logBuilder.WriteLine(LogCategory.Output, string.Format(@" > Source data type for {0}: {1} ", sourceTableData, sourceDataType));
            logBuilder.WriteLine(LogCategory.Output, string.Format(@" > Connection string for {0}: {1}", sourceTableData, connectionString));
            logBuilder.WriteLine(LogCategory.Output, @"Initializing data reader...");

            retVal.exePath = exePath;
            retVal.queryData = queryData;
            retVal.innerConnectionToDB = connectionString;
            retVal.connectionType = connectionType;
            retVal.errorCode = ReturnValues.OK;

            // Must run before the CSV copy below, which appends the row-id column name supplied by
            // this helper.
            ServiceColumnsHelper.Instance.Init(connectionString, connectionType);

            if (connectionType == DBConnectionType.CSV)
            {
                // The schema is built from the original CSV via connectionParams, in the unique
                // temp folder that the copy is also written to.
                string schemaFolder = PrepareCSVSchemaFile(connectionParams, queryData);
                string newDBfile = CreateTemporaryDBFile(connectionString, schemaFolder, connectionType);
                retVal.innerConnectionToDB = newDBfile;
            }

            return retVal;
        }

        private static void CleanupTemporaryFiles(string connectionToInnerDB)
        {
            // DeleteFileWithRetries returns without deleting when the path is not an existing
            // file.
            DeleteFileWithRetries(connectionToInnerDB);
            SchemaIniFileHelper.RemoveSchemaIniFile(Path.GetDirectoryName(connectionToInnerDB));
        }

        /// <summary>
        /// Keeps the file's own directory and inserts the layer suffix; e.g. "out/unprocessed.csv"
        /// for Securities gives "out/unprocessed_securities.csv", and a bare name stays relative.
        /// </summary>
        private static string GetLayerSpecificFileNameInFileFolder(LayerType layerType, string fileName)
        {
            string fileDir = Path.GetDirectoryName(fileName);
            return Path.Combine(fileDir, GetLayerSpecificFileName(string.Empty, layerType, fileName));
        }

        private static string GetLayerSpecificFileNameInTempFolder(LayerType layerType, string fileName)
        {
            return GetLayerSpecificFileName(GetUniqueTempFilePath(), layerType, fileName);
        }

        /// <summary>
        /// rootPath is concatenated directly, so it must be empty or end with a separator; e.g.
        /// "&lt;temp&gt;/" with Holdings and "positions.xml" gives
        /// "&lt;temp&gt;/positions_holdings.xml".
        /// </summary>
        private static string GetLayerSpecificFileName(String rootPath, LayerType layerType, String fileName)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(fileName);
            return rootPath + name + "_" + layerType.ToString().ToLower() + extension;
        }

        /// <summary>
        /// This attribute lets the catch below receive an AccessViolationException raised by the
        /// validator; in that case the check counts as passed and the run continues.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private static bool CheckTalsaVelLicense()
        {
            try
            {
                var validator = new FeatureValidator(FeatureSet.Utilities);
                var isAvailable = validator.IsFeatureAvailable(UtilityType.RSTranslator, null);

                if (!isAvailable)
                {
                    Console.WriteLine("The current license key does not support RSTranslator. Please contact TalsaVel.");
                    return false;
                }
            }
            catch (AccessViolationException ex)
            {
                Console.WriteLine(@"Exception while checking license, continuing execution... " + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Must run after LoadCommonData and InitializeUniqueTempFolders, because it prints the
        /// post-processing flag and temp folder values those calls set.
        /// </summary>
        private static void PrintOutConfiguration()
        {
            logBuilder.WriteLine(LogCategory.Output, @"Configuration complete, parameters read:");
            logBuilder.WriteLine(LogCategory.Output, @" > Map file: " + ARGVALUE_CONFIGFILENAME);
            logBuilder.WriteLine(LogCategory.Output, @" > Result file: " + ARGVALUE_RESULTFILENAME);
            logBuilder.WriteLine(LogCategory.Output, @" > Unprocessed records file: " + ARGVALUE_MISSINGRECONRDSFILENAME);
            logBuilder.WriteLine(LogCategory.Output, @" > Overlapped records file: " + ARGVALUE_OVERLAPPEDRECORDSFILENAME);

            if (_appNamedArgs.ContainsKey(ARGNAME_SOURCETYPE))
            {
                logBuilder.WriteLine(LogCategory.Output, @" > Source data type: " + _appNamedArgs[ARGNAME_SOURCETYPE]);
            }

            if (_appNamedArgs.ContainsKey(ARGNAME_OUTPUTFORMATFILETYPE))
            {
                logBuilder.WriteLine(LogCategory.Output, @" > Output file format: " + _appNamedArgs[ARGNAME_OUTPUTFORMATFILETYPE]);
            }

            if (_appNamedArgs.ContainsKey(ARGNAME_HOLDINGSCONNECTIONSTRING))
            {
                logBuilder.WriteLine(LogCategory.Output, @" > Connection string for Holdings: " + _appNamedArgs[ARGNAME_HOLDINGSCONNECTIONSTRING]);
            }

            if (_appNamedArgs.ContainsKey(ARGNAME_SECURITIESCONNECTIONSTRING))
            {
                logBuilder.WriteLine(LogCategory.Output, @" > Connection string for Securities: " + _appNamedArgs[ARGNAME_SECURITIESCONNECTIONSTRING]);
            }

            logBuilder.WriteLine(LogCategory.Output, @" > Constrained Holdings Mode: "  + (_constrainHoldings ? "ENABLED" : "DISABLED"));

            logBuilder.WriteLine(LogCategory.Output, @" > Postprocessing: " + (EnablePostProcess ? "ENABLED" : "DISABLED"));

            logBuilder.WriteLine(LogCategory.Output, @" > Fields-level logging: " + (EnableFieldsLevelLog ? "ENABLED" : "DISABLED"));

            logBuilder.WriteLine(LogCategory.Output, @" > Temp Folder Path: " + TempFolderBasePath);

            logBuilder.WriteLine(LogCategory.Output, @" > Temp Folder Instance-Specific Suffix: " + TempFolderSuffix);
            logBuilder.WriteLine(LogCategory.Output, @"System-level parameters:");
            logBuilder.WriteLine(LogCategory.Output, @" > Framework Description :" + RuntimeInformation.FrameworkDescription);
            logBuilder.WriteLine(LogCategory.Output, string.Empty);
        }

        /// <summary>
        /// Delay unit in milliseconds for the deletion retries; attempt i waits FILE_DELETION_DELAY
        /// * i after failing.
        /// </summary>
        const int FILE_DELETION_DELAY = 1000;
        const int FILE_DELETION_ATTEMPS_COUNT = 3;
        /// <summary>
        /// Both are set by InitializeUniqueTempFolders; GetUniqueTempFilePath combines them into
        /// this run's temp folder.
        /// </summary>
        static string TempFolderBasePath;
        static string TempFolderSuffix;

        /// <summary>
        /// Copies the CSV to a randomly named .tmp file in the run's temp folder, adding a quoted
        /// row-id column to the header and a zero-based counter to each row. E.g. header a,b with
        /// rows 1,2 and 3,4 becomes a,b,"&lt;id&gt;", then 1,2,0 and 3,4,1. The schema file is
        /// retargeted to the copy. The loop stops at the first empty line, so rows after a blank
        /// line are not copied.
        /// </summary>
        public static string CreateTemporaryDBFile(string originalFile, string shemaFolder, DBConnectionType connectionType)
        {
            string newFolderName = GetUniqueTempFileName();
            // The schema file in shemaFolder must name the new file, since the reader will open
            // the copy instead of the original.
            SchemaIniFileHelper.ChangeTargeFiletInSchemaIniFile(shemaFolder, Path.GetFileName(newFolderName));

            using (StreamReader reader = File.OpenText(originalFile))
            {
                string firstLine = reader.ReadLine();

                using (StreamWriter sw = File.AppendText(newFolderName))
                {
                    string additionalFieldDefinition = @",""" + ServiceColumnsHelper.Instance.RowIDColumnName + @"""";
                    // The copy's folder is the same unique temp folder the schema was written to,
                    // so this updates the same schema file.
                    SchemaIniFileHelper.AddAdditionalFieldTypeIntoSchemaIniFile(Path.GetDirectoryName(newFolderName));

                    sw.WriteLine(firstLine + additionalFieldDefinition);
                    int counter = 0;
                    string line = reader.ReadLine();

                    while (!string.IsNullOrEmpty(line))
                    {
                        string additionalFieldValue = counter.ToString();

                        sw.WriteLine(line + @"," + additionalFieldValue);
                        counter++;

                        line = reader.ReadLine();
                    }
                }
            }

            return newFolderName;
        }

        /// <summary>
        /// Writes a schema file describing the original CSV's columns and types into the unique
        /// temp folder and returns that folder. Only CSV connections are accepted.
        /// </summary>
        public static string PrepareCSVSchemaFile(ConnectionParams connParams, QueryData queryData)
        {
            string schemaIniFolder = "";
            if (connParams.ConnectionType != DBConnectionType.CSV)
            {
                throw new System.IO.InvalidDataException("Given sourceType not found");
            }

            using (var reader = new DataReader())
            {
                reader.Init(connParams);
                if (!string.IsNullOrEmpty(queryData.sourceTable))
                {
                    reader.TableName = queryData.sourceTable;
                }
                schemaIniFolder = GetUniqueTempFilePath();
                SchemaIniFileHelper.CreateSchemaIniFile(schemaIniFolder, Path.GetFileName(connParams.ConnectionString),
                                                        reader, reader.TableName, queryData.sourceColumnTypes);
            }

            return schemaIniFolder;
        }

        private static int ProcessRecordsToCSVFile(DataReader reader, QueryData queryData, int currentErrorCode, string outPutFile)
        {
            try
            {
                var queryResult = reader.ExecuteReader(string.Empty, GetFieldsStringFromColumnTypes(queryData.sourceColumnTypes));
                var outputWriter = new TransferDataFormatter(outPutFile);
                outputWriter.WriteQueryResult(queryResult, queryResult.FieldCount, null, true);
                queryResult.Close();
                outputWriter.Close();
            }
            catch (Exception ex)
            {
                currentErrorCode = ReturnValues.PROCESSINGERROR;
                logBuilder.WriteLine(LogCategory.Error, BuildErrorMsg(ex));
            }

            return currentErrorCode;
        }

        private static string GetFieldsStringFromColumnTypes(Dictionary<string, string> sourceColumnTypes)
        {
            String retString = string.Empty;
            if (sourceColumnTypes == null || sourceColumnTypes.Count == 0)
            {
                return retString;
            }
            sourceColumnTypes.Keys.ToList().ForEach(k => { retString += String.Format("[{0}] ,", k); });
            retString = retString.Remove(retString.Length - 1);

            return retString;
        }

        /// <summary>
        /// Holdings never writes this file. For Securities, every source row is read and passed
        /// with processedRecordsContainer to the writer, which writes the layer-suffixed
        /// unprocessed file next to the configured path.
        /// </summary>
        private static int ProcessMissingRecords(LayerType layerType, DataReader reader, QueryData queryData, int currentErrorCode, DBConnectionType connectionType)
        {
            if (layerType == LayerType.Holdings)
            {
                logBuilder.WriteLine(LogCategory.Output, "Skipping unprocessed records file writing for Holdings");
                return ReturnValues.OK;
            }

            logBuilder.WriteLine(LogCategory.Output, @"Writing unprocessed records file...");
            try
            {
                var queryResult = reader.ExecuteReader(string.Empty, string.Empty);
                var outputWriter = new MissingDataFormatter(GetLayerSpecificFileNameInFileFolder(layerType, ARGVALUE_MISSINGRECONRDSFILENAME));
                // Only CSV sources received the appended row-id column, so only then is the reader
                // told the rows carry one.
                bool hasRowID = (connectionType == DBConnectionType.CSV);
                var rowsCount = outputWriter.WriteQueryResult(queryResult, queryResult.FieldCount, processedRecordsContainer, hasRowID);
                logBuilder.WriteLine(LogCategory.Output, @"done, " + rowsCount.ToString() + @" row(s) processed.");
                queryResult.Close();
                outputWriter.Close();
            }
            catch (Exception ex)
            {
                // An error here is logged and returned as PROCESSINGERROR; otherwise the incoming
                // code is passed through unchanged.
                currentErrorCode = ReturnValues.PROCESSINGERROR;
                logBuilder.WriteLine(LogCategory.Error, BuildErrorMsg(ex));
            }

            return currentErrorCode;
        }

        private static int ProcessOverlappedRecords(LayerType layerType, DataReader reader, QueryData queryData, int currentErrorCode, DBConnectionType connectionType)
        {
            // Same shape as ProcessMissingRecords, but the file is only written when the layer has
            // more than one model-type query; with a single query no file is written and the
            // incoming code is returned.
            if (layerType == LayerType.Holdings)
            {
                logBuilder.WriteLine(LogCategory.Output, "Skipping overlapped records file writing for Holdings");
                return ReturnValues.OK;
            }

            try
            {
                if (queryData.queryDict.Keys.Count > 1)
                {
                    logBuilder.WriteLine(LogCategory.Output, @"Writting overlapped recods file...");
                    var queryResult = reader.ExecuteReader(string.Empty, string.Empty);

                    bool hasRowID = (connectionType == DBConnectionType.CSV);
                    var outputWriter = new OverlappedDataFormatter(GetLayerSpecificFileNameInFileFolder(layerType, ARGVALUE_OVERLAPPEDRECORDSFILENAME));
                    var rowsCount = outputWriter.WriteQueryResult(queryResult, queryResult.FieldCount, processedRecordsContainer, hasRowID);
                    logBuilder.WriteLine(LogCategory.Output, @"done, " + rowsCount.ToString() + @" row(s) processed.");
                    queryResult.Close();
                    outputWriter.Close();
                }
            }
            catch (Exception ex)
            {
                currentErrorCode = ReturnValues.PROCESSINGERROR;
                logBuilder.WriteLine(LogCategory.Error, BuildErrorMsg(ex));
            }

            return currentErrorCode;
        }

        /// <summary>
        /// Lookup is case-insensitive on the name; e.g. "RML4" with Securities gives
        /// Rml4Securities, and a name not in the table throws InvalidDataException.
        /// </summary>
        private static GeneratorOutputFormatType ConvertOutputFileFormatNameToType(string outputFileFormatStr, LayerType layerType)
        {
            KeyValuePair<string, LayerType> searchKey = new KeyValuePair<string, LayerType>(outputFileFormatStr.ToLower(), layerType);

            if (supportedOutputFormats.ContainsKey(searchKey))
            {
                return supportedOutputFormats[searchKey];
            }

            throw new InvalidDataException(string.Format("Unknown Output File Format Type {0}!", outputFileFormatStr));
        }

        /// <summary>
        /// Combines the Securities and then the Holdings temp result files into the final result
        /// file, then deletes both temp files. A deletion that fails after its retries is not
        /// reported as an error.
        /// </summary>
        private static void MergeOutputFiles()
        {
            logBuilder.WriteLine(LogCategory.Output, @"Merging Results file...");

            string holdingsResultFileName = GetLayerSpecificFileNameInTempFolder(LayerType.Holdings, ARGVALUE_RESULTFILENAME);
            string securitiesResultFileName = GetLayerSpecificFileNameInTempFolder(LayerType.Securities, ARGVALUE_RESULTFILENAME);

            var mergeDataSource = new MergeDataSource();
            mergeDataSource.AddXmlFilePathForLayerType(LayerType.Securities, securitiesResultFileName);
            mergeDataSource.AddXmlFilePathForLayerType(LayerType.Holdings, holdingsResultFileName);

            OutputFileMerger.Merge(mergeDataSource, new HeaderDecorator(), ARGVALUE_RESULTFILENAME);
            logBuilder.WriteLine(LogCategory.Output, @"Deleting the temporary files...");

            DeleteFileWithRetries(holdingsResultFileName);
            DeleteFileWithRetries(securitiesResultFileName);

            logBuilder.WriteLine(LogCategory.Output, @"done!");
        }

        /// <summary>
        /// A map file that cannot be loaded ends the run with ARGUMENTSERROR via
        /// ConfigurationErrorsException. A missing common-data node, a missing flag or an
        /// unparsable flag value all leave post-processing disabled; e.g. "True" enables it, while
        /// "yes" disables it.
        /// </summary>
        private static void LoadCommonData()
        {
            XmlDocument mapFileData = new XmlDocument();
            try
            {
                mapFileData.Load(ARGVALUE_CONFIGFILENAME);
            }
            catch (Exception ex)
            {
                logBuilder.WriteLine(LogCategory.Error, BuildErrorMsg(ex, "Can't load common data from map file."));
                throw new ConfigurationErrorsException("Configuration is not valid");
            }

            // The XPath expressions come from the application's appSettings, not from the map
            // file.
            XmlNode commonDataNode = mapFileData.SelectSingleNode(ConfigurationManager.AppSettings["CommonData_XPath"]);
            if (commonDataNode == null)
            {
                logBuilder.WriteLine(LogCategory.Warning, "No common data found in the map file, using default values.");

                LoadDefaultCommonData();
                return;
            }

            XmlNode enablePostProcessingNode = commonDataNode.SelectSingleNode(ConfigurationManager.AppSettings["EnablePostProcessingFlag_XPath"]);
            bool enablePostProcessingFlag = false;
            if (enablePostProcessingNode == null || !bool.TryParse(enablePostProcessingNode.InnerText, out enablePostProcessingFlag))
            {
                logBuilder.WriteLine(LogCategory.Warning, "No \"Enable Post-Processing\" flag found in the map file, disabling postprocessing.");
                LoadDefaultPostProcessingFlag();
                return;
            }

            EnablePostProcess = enablePostProcessingFlag;
        }

        private static void LoadDefaultCommonData()
        {
            LoadDefaultPostProcessingFlag();
        }

        private static void LoadDefaultPostProcessingFlag()
        {
            EnablePostProcess = false;
        }

        /// <summary>
        /// Produces "Error: &lt;errorMsg&gt; &lt;message&gt; ", then a line break, "Details:
        /// &lt;stack trace&gt;" and a final line break; a null exception gives an empty string.
        /// </summary>
        private static string BuildErrorMsg(Exception exeption, string errorMsg = "")
        {
            if (exeption == null)
            {
                return string.Empty;
            }

            return string.Format(@"Error: {4} {0} {1}Details: {2}{3}",
                         exeption.Message, Environment.NewLine, exeption.StackTrace, Environment.NewLine, errorMsg);
        }

        /// <summary>
        /// Returns true once the file is deleted, and false when it does not exist or all three
        /// attempts failed. Only IOException is retried, with waits of 1000 ms after the first
        /// failure and 2000 ms after the second; other exceptions propagate to the caller.
        /// </summary>
        private static bool DeleteFileWithRetries(string filePath)
        {
            for (int i = 1; i <= FILE_DELETION_ATTEMPS_COUNT; i++)
            {
                try
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                        return true;
                    }

                    return false;
                }
                catch (IOException)
                {
                    logBuilder.WriteLine(LogCategory.Warning, "File " + filePath + " deletion attempt " + string.Format("{0}/{1} failed, retrying...", i, FILE_DELETION_ATTEMPS_COUNT));
                    if (i < FILE_DELETION_ATTEMPS_COUNT)
                    {
                        System.Threading.Thread.Sleep(FILE_DELETION_DELAY * i);
                    }
                }
            }
            return false;
        }

        private static void InitializeUniqueTempFolders()
        {
            if (_appNamedArgs.ContainsKey(ARGNAME_LOCATIONFORTEMPFILES))
            {
                TempFolderBasePath = _appNamedArgs[ARGNAME_LOCATIONFORTEMPFILES];
            }
            else
            {
                TempFolderBasePath = Path.GetTempPath();
            }

            // A new GUID suffix gives each run its own folder under the base path, so runs sharing
            // a base path do not collide.
            TempFolderSuffix = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Directory.Delete without recursion removes only an empty folder. Any exception is
        /// swallowed, including the one raised when ProcessConfig failed before the temp fields
        /// were set.
        /// </summary>
        private static void CleanupUniqueTempFolders()
        {
            try
            {
                Directory.Delete(GetUniqueTempFilePath());
            }
            catch
            {
                // suppress temp folder cleanup - is not critical in post conversion stage
            }
        }

        /// <summary>
        /// Creates the folder on every call (a no-op when it exists) and returns it with a trailing
        /// separator, which GetLayerSpecificFileName relies on when concatenating.
        /// </summary>
        private static string GetUniqueTempFilePath()
        {
            string path = Path.Combine(TempFolderBasePath, TempFolderSuffix);
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                path = path + Path.DirectorySeparatorChar;
            }

            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Returns a random file name with a .tmp extension inside the run's temp folder; the
        /// folder is created by the path call.
        /// </summary>
        private static string GetUniqueTempFileName()
        {
            string fileName = Path.GetRandomFileName();

            return Path.ChangeExtension(Path.Combine(GetUniqueTempFilePath(), fileName), "tmp");
        }
    }
}
