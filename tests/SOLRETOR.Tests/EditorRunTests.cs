/*
 * Drives the mapping editor's run actions without a window, using a BusinessMapping fixture. Each
 * test builds one or more mapping rules on the fixture's state layers. It then validates them,
 * generates the map file, runs the translator on that map, or loads source previews, and asserts
 * on what comes back. xUnit creates a new instance per test, so every test gets a fresh
 * BusinessMapping, which Dispose releases afterwards. AddRule is the shared way rules are built,
 * while Translate and RecordFile serve the dock test: Translate runs the translator in the
 * mapping's folder and RecordFile reads back the CSV files that run leaves there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using SOLRETOR.Business.Query;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Presentation.SynoLin.Helpers.PreviewDataHelpers;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// The editor's Run jobs (009 RSRMapper.exe) where their logic runs without a screen: validation,
    /// map generation in the Free tier, the files the output docks read after a translation, and the
    /// source-data preview. The windows themselves are tried under Xvfb.
    /// </summary>
    public class EditorRunTests : IDisposable
    {
        /// <summary>
        /// Per-test fixture; its Folder holds every file these tests write or read (map.xml,
        /// holdings.csv, securities.csv and the translator's outputs), and its Holdings and
        /// LayerManager give the layers rules are added to.
        /// </summary>
        private readonly BusinessMapping mapping = new BusinessMapping();

        /// <summary>
        /// Called by xUnit after each test, releasing the fixture built for that test instance.
        /// </summary>
        public void Dispose()
        {
            mapping.Dispose();
        }

        [Fact]
        public void AnUnmappedObligatoryItemIsAnErrorThatNamesItsTreeItem()
        {
            // After only this rule, holdingGroupName is expected to remain unmapped, and that is
            // the issue the validation below must report.
            mapping.AddEquityRule();

            // The result is not returned here but read back from the controller, so this call has
            // to come before GetMappingValidationResult.
            mapping.State.ValidateMapping(mapping.LayerManager);

            // Single fails the test if there is no issue for that path, or more than one; issues
            // for other paths may still be listed.
            var issue = mapping.Controller.GetMappingValidationResult().IssuesList.Single(item => item.PathToIssueItem == "holdingGroupName");
            Assert.Equal(MappingValidationIssueType.Error, issue.IssueType);
            Assert.Equal(MappingValidationIssueSource.TreeItem, issue.IssueSource);
            // Go to selects this row's node in the mapping tree.
            Assert.Same(mapping.TreeItem(mapping.Holdings, "holdingGroupName"), issue.MappingTreeItem);
        }

        [Fact]
        public void TheFreeTierGeneratesTheMapFileAndLeavesTheReportOut()
        {
            mapping.AddEquityRule();
            // Both paths are handed to the generator; only the map is expected to appear.
            string map = Path.Combine(mapping.Folder, "map.xml"), report = Path.Combine(mapping.Folder, "report.docx");

            // The bool result makes a generation failure fail here rather than as a missing file
            // below.
            Assert.True(mapping.State.GenerateMappingFile(mapping.LayerManager, map, report, MappingGeneratorType.RSTranslator));

            // The map's content is checked only by its root element.
            Assert.Contains("<RMSourceMapping>", File.ReadAllText(map));
            // The generator still returned true above, so the report's absence is the Free tier's
            // behaviour, not a failed run.
            Assert.False(File.Exists(report));
        }

        [Fact]
        public void TheDocksReadTheResultsAndTheRecordFilesATranslationWrote()
        {
            // A Holdings rule of position type 1 keeping rows whose AssetType equals the quoted
            // constant 'EQ'; each name=column pair maps a tree item to a source column, e.g.
            // holdingGroupName to Portfolio.
            AddRule(mapping.Holdings, 1, "AssetType", "'EQ'", "holdingGroupName=Portfolio", "positionName=SecurityName", "positionId=Security", "pricedSecurityName=Security");
            // The securities rules go on a separate layer; this same layer object is later passed
            // to RecordFile to read its record files.
            var securities = mapping.LayerManager.GetStateLayerByType(LayerType.Securities);
            AddRule(securities, 101, "Currency", "'USD'", "securityName=SecurityName", "securityId=Security", "pricedSecurityName=Security");
            // Same position type and item mappings as the Currency rule, differing only in its
            // filter, so one security can match both rules and is expected in the overlapped file
            // under each rule name.
            AddRule(securities, 101, "SecurityName", "'Acme Corp'", "securityName=SecurityName", "securityId=Security", "pricedSecurityName=Security");
            // map.xml must sit in the fixture folder, because the translator below names it
            // relatively and runs with that folder as its current directory.
            Assert.True(mapping.State.GenerateMappingFile(mapping.LayerManager, Path.Combine(mapping.Folder, "map.xml"), Path.Combine(mapping.Folder, "map.docx"), MappingGeneratorType.RSTranslator));

            // 0 means the run succeeded; map.xml, results.rml, unprocessed.csv and overlapped.csv
            // are relative names, resolved against mapping.Folder because Translate switches the
            // current directory there.
            Assert.Equal(0, Translate("-holdingssourcetype", "csv", "-securitiessourcetype", "csv", "-outputfiletype", "rml4",
                "-holdingsconnectionstring", Path.Combine(mapping.Folder, "holdings.csv"), "-securitiesconnectionstring", Path.Combine(mapping.Folder, "securities.csv"),
                "map.xml", "results.rml", "unprocessed.csv", "overlapped.csv", "-locationfortempfiles", mapping.Folder));

            // Results: the first lines of the results file.
            Assert.StartsWith("<?xml", mapping.Controller.LoadTextFromFile(Path.Combine(mapping.Folder, "results.rml"), 3));
            // Overlapped and Unprocessed Data: the layer's record files, every column.
            var overlapped = RecordFile(securities, "overlapped_" + securities.LayerType.ToString().ToLower() + ".csv");
            // Each overlapped row carries the rule that claimed it in
            // RSTranslator_Processing_Rule_Name; AddRule named each rule after its filter column,
            // hence Currency then SecurityName.
            Assert.Equal(new[] { "Currency", "SecurityName" }, overlapped.AsEnumerable().Select(row => row["RSTranslator_Processing_Rule_Name"].ToString()));
            // The layer type is lowercased into the name, e.g. LayerType.Securities gives
            // unprocessed_securities.csv.
            var unprocessed = RecordFile(securities, "unprocessed_" + securities.LayerType.ToString().ToLower() + ".csv");
            // Single fails unless exactly one securities row matched neither rule.
            Assert.Equal("Beta Bond", unprocessed.Rows.Cast<DataRow>().Single()["SecurityName"]);
        }

        [Fact]
        public void ViewSourceDataPreviewsACsvFileOfTheProjectAndAnOleDbTable()
        {
            // The database file lives in the fixture folder, so it is cleaned up with the fixture.
            string database = Path.Combine(mapping.Folder, "source.db");
            // The connection is disposed of before the preview helper opens the same file by its
            // path.
            using (var connection = new SqliteConnection("Data Source=" + database))
            {
                connection.Open();
                // Two rows, so the preview must return exactly Alpha and Beta, in insertion order.
                using (var command = new SqliteCommand("CREATE TABLE positions (Id INT, Name TEXT); INSERT INTO positions VALUES (1, 'Alpha'), (2, 'Beta');", connection))
                    command.ExecuteNonQuery();
            }

            // The CSV helper takes a file name that is resolved against the folder passed second.
            var csv = new CSVPreviewDataHelper().LoadPreviewData("holdings.csv", mapping.Folder);
            // The table to preview is named inside the connection string as Source Table, here the
            // positions table just created.
            var oleDb = new OLEDBPreviewDataHelper().LoadPreviewData("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + database + ";Source Table=positions", mapping.Folder);

            // Four data rows are expected from holdings.csv, with Portfolio as the header of the
            // first column.
            Assert.Equal(4, csv.Rows.Count);
            Assert.Equal("Portfolio", csv.Columns[0].ColumnName);
            Assert.Equal(new[] { "Alpha", "Beta" }, oleDb.AsEnumerable().Select(row => row["Name"].ToString()));
        }

        /// <summary>
        /// A mapping rule named for its filter column, keeping the rows where that column equals the value.
        /// </summary>
        private void AddRule(StateLayer layer, int positionTypeID, string filterColumn, string filterValue, params string[] itemColumns)
        {
            // The filter column doubles as the rule's name, which is what the overlapped-file
            // assertion later reads back.
            layer.AddPosition(PostionTypeProxy.Instance.GetPostionTypeByID(positionTypeID), filterColumn, true, ProcessingType.Reporting, 0);
            // The new rule is the last in GetPositions; it has to be made active because the
            // filter expression is fetched for the active position.
            layer.SetActivePositionID(layer.GetPositions().Last().ID, true);
            // A newly added rule is expected to come with exactly one filter expression; Single
            // fails the test otherwise.
            var expression = layer.GetFilterExpressionsForActivePosition().Single();
            // The criterion compares the filter column with == against filterValue, which keeps
            // the quotes the caller wrote, e.g. 'EQ'.
            layer.AddFilterExpressionItem(mapping.Column(layer, filterColumn), PositionDataFilterMappingType.InputColumn, "==", filterValue, false, expression.ID, false);
            // Each pair is split at '=' into tree item and source column, e.g.
            // "positionId=Security" gives [positionId, Security]; a pair without '=' fails at
            // index 1.
            foreach (string[] itemColumn in itemColumns.Select(pair => pair.Split('=')))
            {
                layer.MapSourceColumnToTreeItem(mapping.Column(layer, itemColumn[1]), mapping.TreeItem(layer, itemColumn[0]).ID, PositionDataTreeItemMappingType.InputDatasetColumn);
            }
        }

        /// <summary>
        /// What the Overlapped and Unprocessed Data docks load: the whole file, as many rows as the limit.
        /// </summary>
        private DataTable RecordFile(StateLayer layer, string fileName)
        {
            // Filled in by GetSourceTable when it fails, and used as the assertion message.
            string error = null;
            using (var dataProvider = new SourceDataProvider(layer, false))
            {
                // Read from the fixture folder, where Translate ran, so the record files have to
                // exist before this is called; the filter and column list are empty and 100 is the
                // row limit.
                var table = dataProvider.GetSourceTable(new ConnectionParams(Path.Combine(mapping.Folder, fileName), DBConnectionType.CSV), string.Empty, new List<string>(), 100, ref error);
                // A null table fails the test with the provider's error text.
                Assert.True(table != null, error);
                return table;
            }
        }

        /// <summary>
        /// Runs the translator behind its licence check in the mapping's folder, as TranslatorTests does.
        /// </summary>
        private int Translate(params string[] arguments)
        {
            // The translator's domain shares the test binaries as its base and reads
            // RSTranslator.exe.config as its configuration file.
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var setup = new AppDomainSetup { ApplicationBase = baseDirectory, ConfigurationFile = Path.Combine(baseDirectory, "RSTranslator.exe.config") };
            AppDomain domain = AppDomain.CreateDomain("RSTranslator", null, setup);
            // The current directory is process-wide, so it is saved here and restored in finally;
            // the translator resolves its relative file names against it.
            string currentDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = mapping.Folder;
            try
            {
                // CreateInstanceAndUnwrap builds TranslatorDomain inside the new domain, so Run
                // executes there through the returned handle.
                var translator = (TranslatorDomain)domain.CreateInstanceAndUnwrap(typeof(TranslatorDomain).Assembly.FullName, typeof(TranslatorDomain).FullName);
                return translator.Run(arguments);
            }
            finally
            {
                // Restored before unloading, so later tests resolve paths as before even if Run
                // throws.
                Environment.CurrentDirectory = currentDirectory;
                // Unloading discards the domain and whatever state the translator kept in it, so
                // each call starts fresh.
                AppDomain.Unload(domain);
            }
        }
    }
}
