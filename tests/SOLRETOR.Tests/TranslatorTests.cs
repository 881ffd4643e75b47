/*
 * Tests that run RSTranslator end to end. Each test builds securities and holdings rules through
 * the mapping model and writes map.xml. It then calls the translator's EntryPoint.Run inside a new
 * application domain, with the translator's configuration file and the mapping folder as the
 * current directory, and finally reads positions.xml, the side CSV files and the collected console
 * output. TranslatorDomain carries the call across the domain boundary and brings back only the
 * exit code and the output text. Translate restores the current directory and unloads the domain
 * even when the run throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using SOLRETOR.Business;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// Runs RSTranslator's work after the licence check (EntryPoint.Run) in an application domain of
    /// its own, as its process would: with RSTranslator.exe.config as the configuration and fresh
    /// static state. The console output is collected.
    /// </summary>
    public sealed class TranslatorDomain : MarshalByRefObject
    {
        /// <summary>
        /// Set inside the translator's domain after the run. The test reads it through the proxy.
        /// </summary>
        public string Output { get; private set; }

        /// <summary>
        /// Console is redirected only within this domain, because static state belongs to each
        /// application domain. The test domain's console output is left as it was.
        /// </summary>
        public int Run(string[] arguments)
        {
            var output = new StringWriter();
            Console.SetOut(output);
            int exitCode = RSTranslator.EntryPoint.Run(arguments);
            Output = output.ToString();
            return exitCode;
        }
    }

    /// <summary>
    /// Mappings made through 002 as the editor makes them, over the holdings and securities CSV files
    /// of Data/, on the RML4 schemas of Data/Translator (holding groups, priced security names, a
    /// currency filled by a look-up of Data/Translator/currencies.csv).
    /// </summary>
    public class TranslatorTests : IDisposable
    {
        private static readonly string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        private readonly BusinessMapping mapping;
        private string output;

        public TranslatorTests()
        {
            // Runs BusinessMapping's static initialisation now, before SchemasFolder is swapped,
            // so that it does not happen during the constructor below while the swapped folder is
            // in place.
            RuntimeHelpers.RunClassConstructor(typeof(BusinessMapping).TypeHandle);
            string schemas = RSTranslatorConfiguration.Instance.SchemasFolder;
            // The mapping is built on the schemas of Data/Translator. The finally block restores
            // the previous folder even if construction throws, so other tests keep their schemas.
            RSTranslatorConfiguration.Instance.SchemasFolder = Path.Combine(BaseDirectory, "Data", "Translator");
            try
            {
                mapping = new BusinessMapping();
            }
            finally
            {
                RSTranslatorConfiguration.Instance.SchemasFolder = schemas;
            }
            // The look-up rule reads currencies.csv from the mapping folder, so the file is copied
            // there.
            File.Copy(Path.Combine(BaseDirectory, "Data", "Translator", "currencies.csv"), Path.Combine(mapping.Folder, "currencies.csv"));
        }

        public void Dispose()
        {
            mapping.Dispose();
        }

        /// <summary>
        /// Securities: "USD" (Currency 'USD', its currency looked up) and "Acme" (SecurityName 'Acme Corp');
        /// holdings: "Equities" (AssetType 'EQ', an empty quantity reduced) and "Bonds" ('BD'), which a
        /// separated position type writes to a CSV file of its own instead.
        /// </summary>
        private void GenerateMap(bool postProcessing = false, string equities = "'EQ'", string bonds = "'BD'", bool separatedBonds = false)
        {
            // Position type 101 is used for both securities rules. In the USD rule, each
            // "item=column" pair maps the tree item to the source column named after '='.
            var securities = mapping.LayerManager.GetStateLayerByType(LayerType.Securities);
            AddRule(securities, 101, "USD", "Currency", "'USD'", "securityName=SecurityName", "pricedSecurityName=Security", "price=Price");
            // The look-up adds a CurrencyName column. It matches each row's Currency against the
            // look-up file's Code column and takes the Name column. The currency tree item is then
            // mapped to this rule by the rule's ID.
            securities.AddLookUpRule(new LookUpRule { ColumnNameToAdd = "CurrencyName", DataSourceBindingColumnName = "Currency", LookUpKey = "Code", LookUpValue = "Name", LookUpSource = Path.Combine(mapping.Folder, "currencies.csv"), SourceType = "CSV" });
            securities.UpdateTreeItemMapping(mapping.TreeItem(securities, "currency"), PositionDataTreeItemMappingType.LookUpRule, null, null, securities.GetLookUpRuleRows().Single().ID, null, false);
            AddRule(securities, 101, "Acme", "SecurityName", "'Acme Corp'", "securityName=SecurityName", "pricedSecurityName=Security");

            var holdings = mapping.Holdings;
            AddRule(holdings, 1, "Equities", "AssetType", equities, "holdingGroupName=Portfolio", "positionName=SecurityName", "positionId=Security", "pricedSecurityName=Security", "quantity=Quantity");
            var quantity = mapping.TreeItem(holdings, "quantity");
            // The condition passed to the reduce rule is the XSLT path of the quantity node
            // itself.
            holdings.UpdatePostProcessRuleForMappingRow(quantity, new ReduceIfEmptyPostProcessRule(string.Empty, holdings.GetXSLTPathToMappingTreeItemRow(holdings.ActivePositionID, quantity), string.Empty), false);
            // Bonds use position type 3 when they are to be separated and type 2 otherwise, and
            // they map Quantity to faceValue instead of quantity.
            AddRule(holdings, separatedBonds ? 3 : 2, "Bonds", "AssetType", bonds, "holdingGroupName=Portfolio", "positionName=SecurityName", "positionId=Security", "pricedSecurityName=Security", "faceValue=Quantity");

            // The flag is set just before generation, so the map.xml being written carries the
            // chosen post-processing setting.
            mapping.State.PostProcessingEnabled = postProcessing;
            Assert.True(mapping.State.GenerateMappingFile(mapping.LayerManager, Path.Combine(mapping.Folder, "map.xml"), Path.Combine(mapping.Folder, "report.txt"), MappingGeneratorType.RSTranslator));
        }

        private void AddRule(StateLayer layer, int positionTypeID, string name, string filterColumn, string filterValue, params string[] itemColumns)
        {
            layer.AddPosition(PostionTypeProxy.Instance.GetPostionTypeByID(positionTypeID), name, true, ProcessingType.Reporting, 0);
            // Single requires the new position to come with exactly one filter expression, which
            // receives the one "==" item.
            var expression = layer.GetFilterExpressionsForActivePosition().Single();
            layer.AddFilterExpressionItem(mapping.Column(layer, filterColumn), PositionDataFilterMappingType.InputColumn, "==", filterValue, false, expression.ID, false);
            foreach (string[] itemColumn in itemColumns.Select(pair => pair.Split('=')))
            {
                layer.MapSourceColumnToTreeItem(mapping.Column(layer, itemColumn[1]), mapping.TreeItem(layer, itemColumn[0]).ID, PositionDataTreeItemMappingType.InputDatasetColumn);
            }
        }

        /// <summary>
        /// The command line the editor's translator window builds: a source type and connection string
        /// per layer, RML4, then the map and the three output files (here bare names in the run's folder).
        /// </summary>
        private string[] CommandLine(params string[] more)
        {
            // Indices 4 and 5 are "-outputfiletype" and "rml4". DefaultFormatIsRml3 removes
            // exactly those two to fall back on the default format.
            return new[] { "-holdingssourcetype", "csv", "-securitiessourcetype", "csv", "-outputfiletype", "rml4",
                "-holdingsconnectionstring", Path.Combine(mapping.Folder, "holdings.csv"), "-securitiesconnectionstring", Path.Combine(mapping.Folder, "securities.csv"),
                "map.xml", "positions.xml", "unprocessed.csv", "overlapped.csv", "-locationfortempfiles", mapping.Folder }.Concat(more).ToArray();
        }

        /// <summary>
        /// Runs the translator in the mapping's folder and returns its exit code.
        /// </summary>
        private int Translate(params string[] arguments)
        {
            // The new domain loads assemblies from the test's base folder and reads
            // RSTranslator.exe.config as its configuration file.
            var setup = new AppDomainSetup { ApplicationBase = BaseDirectory, ConfigurationFile = Path.Combine(BaseDirectory, "RSTranslator.exe.config") };
            AppDomain domain = AppDomain.CreateDomain("RSTranslator", null, setup);
            string currentDirectory = Environment.CurrentDirectory;
            // The current directory belongs to the whole process. It is set so that the bare
            // output names resolve in the mapping folder, and the finally block restores it.
            Environment.CurrentDirectory = mapping.Folder;
            try
            {
                // Returns a proxy to a TranslatorDomain created in the other domain, so Run
                // executes there.
                var translator = (TranslatorDomain)domain.CreateInstanceAndUnwrap(typeof(TranslatorDomain).Assembly.FullName, typeof(TranslatorDomain).FullName);
                int exitCode = translator.Run(arguments);
                output = translator.Output;
                return exitCode;
            }
            finally
            {
                Environment.CurrentDirectory = currentDirectory;
                AppDomain.Unload(domain);
            }
        }

        private string Result(string fileName)
        {
            return File.ReadAllText(Path.Combine(mapping.Folder, fileName));
        }

        private XmlDocument Positions()
        {
            var document = new XmlDocument();
            document.Load(Path.Combine(mapping.Folder, "positions.xml"));
            return document;
        }

        private static string[] Texts(XmlDocument document, string xpath)
        {
            // InnerText of every node the XPath selects, in document order.
            return document.SelectNodes(xpath).Cast<XmlNode>().Select(node => node.InnerText).ToArray();
        }

        [Fact]
        public void HelpPrintsTheUsage()
        {
            // Printing the usage ends with exit code 1.
            Assert.Equal(1, Translate("-h"));
            Assert.Contains("There are two different approaches to use the RSTranslator", output);
            Assert.Contains("-holdingsconnectionstring holdings_connection_string", output);
        }

        [Fact]
        public void TranslatesHoldingsAndSecuritiesIntoRml4()
        {
            GenerateMap();

            Assert.Equal(0, Translate(CommandLine()));

            var positions = Positions();
            Assert.Equal("positionInformation", positions.DocumentElement.Name);
            // S1 matches both securities rules, under USD and under Acme, so it is written twice.
            // The EUR row S2 matches neither rule and goes to unprocessed_securities.csv.
            Assert.Equal(new[] { "S1", "S3", "S1" }, Texts(positions, "/positionInformation/securityList/security/pricedSecurityName"));
            Assert.Equal(new[] { "P1", "P2", "P1" }, Texts(positions, "/positionInformation/holdingGroupList/holdingGroup/holdingGroupName"));
            Assert.Equal(new[] { "Acme Corp", "Acme Corp", "Gamma Inc", "Beta Bond" }, Texts(positions, "//holdingGroup/holdingList/holding/positionName"));
            // Without post-processing, Gamma Inc keeps an empty quantity. Beta Bond maps
            // faceValue, so it adds nothing to this list.
            Assert.Equal(new[] { "100", "50", "" }, Texts(positions, "//holding/quantity"));

            // The side files' names are the given unprocessed and overlapped names with a
            // _securities suffix. The overlapped file lists S1 once for each rule that matched it,
            // with that rule's name and the row number 0.
            Assert.Equal(new[] { "Security,SecurityName,Price,Currency", "\"S2\",\"Beta Bond\",\"99.1\",\"EUR\"" }, Result("unprocessed_securities.csv").Trim().Split('\n'));
            Assert.Equal(new[] { "RSTranslator_Processing_Rule_Name,RSTranslator_Processing_Row_Number,Security,SecurityName,Price,Currency",
                "\"USD\",0,S1,Acme Corp,10.5,USD", "\"Acme\",0,S1,Acme Corp,10.5,USD" }, Result("overlapped_securities.csv").Trim().Split('\n'));
            Assert.Contains("Process completed successfully.", output);
        }

        [Fact]
        public void DefaultFormatIsRml3()
        {
            GenerateMap();

            // Leaves out "-outputfiletype rml4", so the translator uses RML3 and writes positions
            // nodes that hold security and holdingGroup elements.
            Assert.Equal(0, Translate(CommandLine().Where((argument, index) => index != 4 && index != 5).ToArray()));

            Assert.Contains("using default RML3 one", output);
            var positions = Positions();
            Assert.Equal(2, positions.SelectNodes("/positionInformation/positions").Count);
            Assert.Equal(new[] { "Acme Corp", "Gamma Inc", "Acme Corp" }, Texts(positions, "/positionInformation/positions/security/securityName"));
            Assert.Equal(4, positions.SelectNodes("/positionInformation/positions/holdingGroup").Count);
        }

        [Fact]
        public void ConstrainedHoldingsDropHoldingsWhosePricedSecurityWasNotWritten()
        {
            GenerateMap();

            Assert.Equal(0, Translate(CommandLine("constrainholdings")));

            Assert.Contains("Constrained Holdings Mode: ENABLED", output);
            // S2 was not written as a security, so the Beta Bond holding that prices on S2 is
            // dropped, which leaves S1, S1 and S3.
            Assert.Equal(new[] { "S1", "S1", "S3" }, Texts(Positions(), "//holding/pricedSecurityName"));
        }

        [Fact]
        public void FieldsLevelLogShowsEachQuery()
        {
            GenerateMap();

            Assert.Equal(0, Translate(CommandLine("enablefieldslevellog")));

            Assert.Contains("Fields-level logging: ENABLED", output);
            Assert.Contains("Filter String: ((Currency = 'USD'))", output);
            Assert.Contains("Field String: (SecurityName) AS ", output);
            // Splitting on the marker gives one more piece than it has occurrences, so four
            // occurrences mean one log block for each of the four rules.
            Assert.Equal(4, output.Split(new[] { "Fields level log - BEGIN" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void PostProcessRulesAndLookUpsApply()
        {
            GenerateMap(postProcessing: true);

            Assert.Equal(0, Translate(CommandLine()));

            var positions = Positions();
            // With post-processing, Gamma Inc's empty quantity element is removed. The currency is
            // filled with the Name looked up for USD.
            Assert.Equal(new[] { "100", "50" }, Texts(positions, "//holding/quantity"));
            Assert.Equal(0, positions.SelectNodes("//holding[positionName='Gamma Inc']/quantity").Count);
            Assert.Equal(new[] { "US Dollar", "US Dollar" }, Texts(positions, "//security/currency"));
        }

        [Fact]
        public void SeparatedPositionTypeIsWrittenBesideTheMap()
        {
            GenerateMap(separatedBonds: true);

            Assert.Equal(0, Translate(CommandLine()));

            Assert.Equal(new[] { "Acme Corp", "Acme Corp", "Gamma Inc" }, Texts(Positions(), "//holding/positionName"));
            // The separated bond row keeps all the source columns, followed by the row number and
            // the mapped holdingGroupName. Beta Bond then no longer appears in positions.xml.
            Assert.Equal(new[] { "Portfolio,Security,SecurityName,Quantity,AssetType,Price,RSTranslator_Processing_Row_Number,holdingGroupName", "P1,S2,Beta Bond,200,BD,99.1,1,P1" },
                Result("separatedBond_Holdings.csv").Trim().Split('\n'));
        }

        [Fact]
        public void HoldingsFilterMatchingNothingStopsBeforeTheMerge()
        {
            GenerateMap(equities: "'FX'", bonds: "'FX'");

            // Both holdings filters ask for 'FX', which no row has. The run exits with 3 and
            // writes no positions.xml.
            Assert.Equal(3, Translate(CommandLine()));

            Assert.Contains("Processing Holdings done, 0 row(s) processed", output);
            Assert.False(File.Exists(Path.Combine(mapping.Folder, "positions.xml")));
        }

        [Fact]
        public void AnUnprocessedRecordsFileThatCannotBeWrittenFailsTheRun()
        {
            GenerateMap();
            // A folder with the unprocessed file's name means the file cannot be created. The run
            // exits with 2 before positions.xml is written.
            Directory.CreateDirectory(Path.Combine(mapping.Folder, "unprocessed_securities.csv"));

            Assert.Equal(2, Translate(CommandLine()));

            Assert.False(File.Exists(Path.Combine(mapping.Folder, "positions.xml")));
        }

        [Theory]
        [InlineData(1, "Both \"-holdingsconnectionstring\" and \"-securitiesconnectionstring\" parameters must be defined", "-holdingssourcetype", "csv", "-securitiessourcetype", "csv", "-holdingsconnectionstring", "holdings.csv", "map.xml")]
        [InlineData(1, "Both \"-connectionstring\" and either", "-connectionstring", "a.csv", "-holdingsconnectionstring", "h.csv", "-securitiesconnectionstring", "s.csv", "map.xml")]
        [InlineData(1, "Securities Source type value is missing.", "-holdingssourcetype", "csv", "-securitiessourcetype")]
        [InlineData(1, "Unknown switch found: -holdingstype", "-holdingstype", "csv")]
        [InlineData(2, "Both \"-holdingssourcetype\" and \"-securitiessourcetype \" parameters must be defined", "-holdingssourcetype", "csv", "-connectionstring", "a.csv", "map.xml")]
        public void SeparateLayerSwitchesAreCheckedTogether(int exitCode, string message, params string[] arguments)
        {
            // Each case gives the exit code and part of the message that a wrong mix of per-layer
            // and single-source switches produces. Four cases exit with 1, and a per-layer source
            // type given with a single connection string exits with 2.
            Assert.Equal(exitCode, Translate(arguments));
            Assert.Contains(message, output);
        }

        [Fact]
        public void ReportBatchIsLaunchedAfterTheMerge()
        {
            GenerateMap();
            // ReportBatch.exe is reached three folders up from the base folder. The run's
            // arguments are then read from ReportBatch.args.txt in the mapping folder, which is
            // the run's current directory.
            string reportBatch = Path.Combine(BaseDirectory, "..", "..", "..", "bin", "ReportBatch.exe");

            Assert.Equal(0, Translate(CommandLine("-datevalue", "20260105", "-batchfilepath", reportBatch, "-cibFolderLocation", "/cib", "-userName", "tester",
                "-userPassword", "secret", "-desirableEnvironment", "UAT", "-locationForOutputFiles", "/out", "-batchNameValue", "Daily", "-rmlType", "RML4", "-launchMode", "CIB")));

            // The password is masked as **** in the logged command line, while the launched
            // program receives the real value.
            Assert.Contains("CIB Launcher Command Line: \"/cib\" UAT \"Daily\" 20260105 \"tester\" \"****\" \"/out\" \"positions.xml\" RML4 CIB", output);
            Assert.Equal(new[] { "/cib", "UAT", "Daily", "20260105", "tester", "secret", "/out", "positions.xml", "RML4", "CIB" },
                File.ReadAllLines(Path.Combine(mapping.Folder, "ReportBatch.args.txt")));
        }

        [Fact]
        public void ReportBatchArgumentsAreValidatedBeforeTheLaunch()
        {
            GenerateMap();

            // No user name is given, so validation of the batch parameters fails with exit code 1.
            // positions.xml is already written by then, and the batch is never launched, which
            // leaves no args file.
            Assert.Equal(1, Translate(CommandLine("-datevalue", "20260105", "-batchfilepath", "ReportBatch.exe", "-userpassword", "secret", "-launchmode", "WS")));

            Assert.Contains("Report Batch Parameters validation : Error: parameter -username (User Name) is missed", output);
            Assert.True(File.Exists(Path.Combine(mapping.Folder, "positions.xml")));
            Assert.False(File.Exists(Path.Combine(mapping.Folder, "ReportBatch.args.txt")));
        }
    }
}
