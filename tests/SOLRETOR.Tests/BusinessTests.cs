/*
 * Tests of the mapping model behind the editor. Each test starts from a fresh BusinessMapping,
 * changes it through the Holdings and Securities state layers, and checks the result: tree item
 * mappings, filter expressions, undo and redo, validation issues, the generated mapping file, the
 * queries the translator builds from that file, and the rows a source preview keeps. Several tests
 * save a project and open it through a new RSTranslatorController and layer manager, so the check
 * runs on a state that shares nothing with the one that saved it. FailedLoadingSteps records which
 * progressive loader steps fail while such a project loads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using SOLRETOR.Business;
using SOLRETOR.Business.EnvironmentSettings;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.LoadSave;
using SOLRETOR.Business.Query;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using Xunit;

namespace SOLRETOR.Tests
{
    public class BusinessTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the test class for every test, so each test gets its own
        /// mapping and its own folder, and Dispose releases them when the test ends.
        /// </summary>
        private readonly BusinessMapping mapping = new BusinessMapping();

        public void Dispose()
        {
            mapping.Dispose();
        }

        [Fact]
        public void NewMappingReadsEachLayersColumnsAndSchema()
        {
            // Assert.Equal on arrays compares element by element, so the column order read from
            // the input dataset is part of the check, not just the set of names.
            Assert.Equal(new[] { "Portfolio", "Security", "SecurityName", "Quantity", "AssetType", "Price" },
                mapping.Holdings.GetInputDatasetColumns().Select(column => column.ColumnName).ToArray());
            Assert.Equal(new[] { "Security", "SecurityName", "Price", "Currency" },
                mapping.LayerManager.GetStateLayerByType(LayerType.Securities).GetInputDatasetColumns().Select(column => column.ColumnName).ToArray());
            Assert.NotNull(mapping.Holdings.RMLSchemaData.PositionsTree.GetPositionsListByPositionName("bond"));
            // The display name comes from the RML schema configuration, keyed by the position type
            // with ID 2.
            Assert.Equal("Bond", mapping.Holdings.GetRMLSchemaConfiguration().GetPositionDisplayName(PostionTypeProxy.Instance.GetPostionTypeByID(2)));
        }

        [Fact]
        public void MappingRuleMapsColumnConstantAndCalculatedField()
        {
            mapping.AddEquityRule();
            mapping.MapQuantityToCalculatedField();

            // The assertions below show what the helper calls set up: positionName reads the
            // SecurityName column, positionId holds the constant "EQ-1", and quantity is mapped to
            // something.
            var positionName = mapping.TreeItem(mapping.Holdings, "positionName");
            Assert.Equal((int)PositionDataTreeItemMappingType.InputDatasetColumn, positionName.TreeItemMappingType);
            Assert.Equal(mapping.Column(mapping.Holdings, "SecurityName"), positionName.InputDatasetColumnID);
            Assert.Equal("EQ-1", mapping.TreeItem(mapping.Holdings, "positionId").TreeItemValue);
            Assert.True(mapping.Holdings.IsMappingTreeItemMapped(mapping.TreeItem(mapping.Holdings, "quantity")));
            // The XSLT path follows the nesting of the schema's elements down to the tree item,
            // with the element names joined by '/'.
            Assert.Equal("holdingList/holding/positionName", mapping.Holdings.GetXSLTPathToMappingTreeItemRow(mapping.Holdings.ActivePositionID, positionName));
        }

        [Fact]
        public void FilterExpressionHoldsItsItem()
        {
            mapping.AddEquityRule();
            var item = mapping.AddEquityFilter();
            // Adds a second expression to the active position, joined with OR, so the position
            // ends up with two expressions in the count below.
            mapping.Holdings.AddFilterExpression("Bonds too", "OR", null, false, true, false);

            Assert.Equal("'EQ'", item.FilterValue);
            Assert.Equal("==", item.FilterOperation);
            // The item belongs to an expression whose own RuleName is "Default Rule", which is a
            // different value from the position's description, "Equities".
            Assert.Equal("Default Rule", item.FilterExpressionsRow.RuleName);
            Assert.Equal(2, mapping.Holdings.GetFilterExpressionsForActivePosition().Count);
        }

        [Fact]
        public void UndoAndRedoTheLastChange()
        {
            mapping.AddEquityRule();
            mapping.MapQuantityToCalculatedField();
            Assert.True(mapping.Controller.IsUndoAvailable());

            mapping.State.Undo(mapping.LayerManager);
            Assert.False(mapping.Holdings.IsMappingTreeItemMapped(mapping.TreeItem(mapping.Holdings, "quantity")));
            Assert.True(mapping.Controller.IsRedoAvailable());

            mapping.State.Redo(mapping.LayerManager);
            Assert.True(mapping.Holdings.IsMappingTreeItemMapped(mapping.TreeItem(mapping.Holdings, "quantity")));

            // One Remove of a rule with its filter expression is one undo step.
            int rule = mapping.Holdings.ActivePositionID;
            mapping.AddEquityFilter();
            mapping.Holdings.DeletePosition(rule);
            mapping.State.Undo(mapping.LayerManager);
            // A single undo brings back the position together with its expression and that
            // expression's single item, so the delete was recorded as one step.
            Assert.Equal("Equities", mapping.Holdings.GetPositions().Single().Description);
            Assert.Single(mapping.Holdings.GetFilterItemsByExpressionID(mapping.Holdings.GetFilterExpressions(rule).Single().ID));

            mapping.State.Redo(mapping.LayerManager);
            Assert.Empty(mapping.Holdings.GetPositions());
            Assert.Empty(mapping.Holdings.GetFilterExpressions(rule));

            // A new change after an undo leaves nothing to redo, so it cannot be overwritten.
            mapping.State.Undo(mapping.LayerManager);
            mapping.Holdings.AddCalculatedField("Half", "[Quantity] / 2");
            Assert.False(mapping.Controller.IsRedoAvailable());
        }

        [Fact]
        public void SavedProjectLoadsBackAndAMissingSourceFailsItsStep()
        {
            mapping.AddEquityRule();
            mapping.SetOutputPaths();
            string project = Path.Combine(mapping.Folder, "project.solretor4");
            // SaveMappingAs reports success as a bool and does not throw, so the test asserts on
            // the return value.
            Assert.True(mapping.State.SaveMappingAs(project, mapping.LayerManager));

            // A new controller and layer manager load the project into state that shares nothing
            // with the mapping that saved it.
            var controller = new RSTranslatorController();
            var layerManager = controller.InitializeLayerManager();
            Assert.True(controller.ControllerState.LoadMapping(project, layerManager));
            var holdings = layerManager.GetStateLayerByType(LayerType.Holdings);
            Assert.Equal("Equities", holdings.GetPositions().Single().Description);
            Assert.Equal("EQ-1", holdings.GetMappingTreeItemsForAllPositions().Single(item => item.TreeItemName == "positionId").TreeItemValue);

            File.Delete(Path.Combine(mapping.Folder, "securities.csv"));
            // Assert.Single returns the only element and fails if there is any other, so this also
            // proves that a missing securities source fails the CopyEnvironmentSettings step and
            // no other step.
            Assert.Equal(ProgressiveLoaderStepType.CopyEnvironmentSettings, Assert.Single(FailedLoadingSteps(project)));
        }

        [Fact]
        public void APostProcessConditionBesideItsNodeKeepsItsPathOverTwoLoads()
        {
            mapping.AddEquityRule();
            mapping.SetOutputPaths();
            // The condition is given as a bare sibling name, "positionName". After loading,
            // ConditionNode holds the full path beside the quantity node.
            mapping.Holdings.UpdatePostProcessRuleForMappingRow(mapping.TreeItem(mapping.Holdings, "quantity"),
                new ReduceIfEmptyPostProcessRule("holdingList/holding/quantity", "positionName", "0"), false);
            string project = Path.Combine(mapping.Folder, "project.solretor4");
            Assert.True(mapping.State.SaveMappingAs(project, mapping.LayerManager));

            // Two rounds of load and save check that the full path is written back as it was read,
            // and does not grow on each save.
            for (int load = 0; load < 2; load++)
            {
                var controller = new RSTranslatorController();
                var layerManager = controller.InitializeLayerManager();
                Assert.True(controller.ControllerState.LoadMapping(project, layerManager));
                var rule = layerManager.GetStateLayerByType(LayerType.Holdings).GetAllPostProcessRuleRows().Single();
                Assert.Equal("holdingList/holding/positionName", rule.ConditionNode);
                Assert.True(controller.ControllerState.SaveMappingAs(project, layerManager));
            }
        }

        [Fact]
        public void FreeTierRefusesToLoadAProjectWithCalculatedFields()
        {
            mapping.AddEquityRule();
            mapping.MapQuantityToCalculatedField();
            mapping.SetOutputPaths();
            string project = Path.Combine(mapping.Folder, "project.solretor4");
            Assert.True(mapping.State.SaveMappingAs(project, mapping.LayerManager));

            // The calculated field is the only difference from the previous project, and it makes
            // CheckLicenseFeatures the one failed step.
            Assert.Equal(ProgressiveLoaderStepType.CheckLicenseFeatures, Assert.Single(FailedLoadingSteps(project)));
        }

        /// <summary>
        /// The handler is attached before LoadMapping runs, so every failure the loader raises
        /// during the load is collected in the order it is raised. The load itself must return
        /// false.
        /// </summary>
        private static List<ProgressiveLoaderStepType> FailedLoadingSteps(string project)
        {
            var failed = new List<ProgressiveLoaderStepType>();
            var controller = new RSTranslatorController();
            var layerManager = controller.InitializeLayerManager();
            controller.ControllerState.ProgressiveLoader.OnLoadingFailed += args => failed.Add(args.LoaderStep.GetProgressiveLoaderStepType());
            Assert.False(controller.ControllerState.LoadMapping(project, layerManager));
            return failed;
        }

        [Fact]
        public void ValidationReportsAnUnmappedObligatoryItem()
        {
            // Only positionName is mapped, so validation must flag the obligatory positionId as an
            // Error and must not report positionName.
            mapping.Holdings.AddPosition(PostionTypeProxy.Instance.GetPostionTypeByID(1), "Equities", true, ProcessingType.Reporting, 0);
            mapping.Holdings.MapSourceColumnToTreeItem(mapping.Column(mapping.Holdings, "SecurityName"), mapping.TreeItem(mapping.Holdings, "positionName").ID, PositionDataTreeItemMappingType.InputDatasetColumn);

            mapping.State.ValidateMapping(mapping.LayerManager, LayerType.Holdings);

            var issues = mapping.Controller.GetMappingValidationResult().IssuesList;
            Assert.Contains(issues, issue => issue.IssueType == MappingValidationIssueType.Error && issue.PathToIssueItem == "holdingList/holding/positionId");
            Assert.DoesNotContain(issues, issue => issue.PathToIssueItem == "holdingList/holding/positionName");
        }

        [Fact]
        public void GeneratedMappingFileGivesTheTranslatorItsQueries()
        {
            mapping.AddEquityRule();
            mapping.AddEquityFilter();
            string output = Path.Combine(mapping.Folder, "map.xml");

            // The report path is passed together with the map path. The generator type selects the
            // RSTranslator format, whose root element is RMSourceMapping.
            Assert.True(mapping.State.GenerateMappingFile(mapping.LayerManager, output, Path.Combine(mapping.Folder, "report.txt"), MappingGeneratorType.RSTranslator));

            var document = new XmlDocument();
            document.Load(output);
            Assert.Equal("RMSourceMapping", document.DocumentElement.Name);
            Assert.NotNull(document.SelectSingleNode("//fieldMapList/holdingList/holding/positionName"));

            // The builder reads the mapping file back and builds one query per rule for the
            // holdings CSV. With a single rule, queryDict holds exactly one entry.
            QueryData queries = new LayerQueryBuilder().Configure(LayerType.Holdings, output, Path.Combine(mapping.Folder, "holdings.csv"),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RSTranslator.exe"), new DummyLogBuilder());
            QueryInfo query = queries.queryDict.Values.Single();
            Assert.Equal("Equities", query.RuleName);
            // The rule's filter on AssetType becomes the query's filter expression. The column
            // mapping for SecurityName and the constant "EQ-1" both appear in its field list.
            Assert.Contains("AssetType", query.FilterExpression.ToString());
            Assert.Contains("SecurityName", query.FieldList.ToString());
            Assert.Contains("EQ-1", query.FieldList.ToString());
        }

        [Fact]
        public void MappingFileIsWrittenForARuleWithoutDescriptionAndACommentWithHyphens()
        {
            // The rule gets a null description, and generation must still succeed.
            mapping.Holdings.AddPosition(PostionTypeProxy.Instance.GetPostionTypeByID(1), null, true, ProcessingType.Reporting, 0);
            mapping.Holdings.MapSourceColumnToTreeItem(mapping.Column(mapping.Holdings, "SecurityName"), mapping.TreeItem(mapping.Holdings, "positionName").ID, PositionDataTreeItemMappingType.InputDatasetColumn);
            mapping.State.UserCommentForMapFile = "draft -- check-";
            string output = Path.Combine(mapping.Folder, "map.xml");

            Assert.True(mapping.State.GenerateMappingFile(mapping.LayerManager, output, Path.Combine(mapping.Folder, "report.txt"), MappingGeneratorType.RSTranslator));
            // XML does not allow "--" inside a comment, or a comment that ends in "-". The
            // expected text therefore has the double hyphen split by a space and a space before
            // the closing marker.
            Assert.Contains("<!--Comments: draft - - check- -->", File.ReadAllText(output));
        }

        [Fact]
        public void InputDataSavedToAStreamLoadsBackWithItsRowsAndColumnTypes()
        {
            var storage = new RSTranslatorInputDataStorage();
            // Fills the storage from positions.csv, read as CSV, using the holdings layer
            // configuration.
            new InputDataStorageFillingHelper().LoadDataFromInputSource(new ConnectionParams(Path.Combine(mapping.Folder, "positions.csv"), DBConnectionType.CSV),
                string.Empty, 50, storage, mapping.Holdings.LayerConfiguration);
            var stream = new MemoryStream();
            storage.SaveToStream(stream);
            // MemoryStream is left at its end after writing, so it has to be rewound before
            // LoadFromStream can read what was saved.
            stream.Position = 0;

            var loaded = new RSTranslatorInputDataStorage();
            loaded.LoadFromStream(stream);

            // The Amount column keeps its double type through the save and load, and the Name
            // values match those of the original storage.
            Assert.Equal(typeof(double), loaded.GetColumnNamesWithTypes().Single(column => column.Key == "Amount").Value);
            Assert.Equal(storage.GetColumnValues("Name", 10), loaded.GetColumnValues("Name", 10));
        }

        [Fact]
        public void AGlobalCustomBucketWhoseKeyHasAnApostropheIsAddedBesideTheRulesOwnBucket()
        {
            mapping.AddEquityRule();
            // Constant mappings give the rule its own custom dimension and bucket. The global
            // bucket added next carries an apostrophe in its second argument, and that text must
            // reach the generated file unchanged.
            mapping.Holdings.UpdateTreeItemMapping(mapping.TreeItem(mapping.Holdings, "customDimensionName"), PositionDataTreeItemMappingType.Constant, null, null, null, "Desk", false);
            mapping.Holdings.UpdateTreeItemMapping(mapping.TreeItem(mapping.Holdings, "customBucketValue"), PositionDataTreeItemMappingType.Constant, null, null, null, "Rates", false);
            mapping.Holdings.AddNewGlobalCustomBucket("Owner", "O'Brien", "Team");
            string output = Path.Combine(mapping.Folder, "map.xml");

            Assert.True(mapping.State.GenerateMappingFile(mapping.LayerManager, output, Path.Combine(mapping.Folder, "report.txt"), MappingGeneratorType.RSTranslator));
            Assert.Contains("O'Brien", File.ReadAllText(output));
        }

        [Fact]
        public void SynchronizationAddsItemsTheSchemaGained()
        {
            mapping.AddEquityRule();
            var quantity = mapping.TreeItem(mapping.Holdings, "quantity");
            // Removes the quantity item from the rule's tree, so the schema now has an element the
            // mapping lacks.
            mapping.Holdings.DeleteMappingTreeItem(quantity.ID, false, false);

            mapping.State.DoSynchronization(false, mapping.LayerManager);

            // Single means exactly one entry in the change list has changes, and the quantity path
            // appears among its added items.
            var changes = mapping.State.Synchronizer.GetChangedItemsAsList().Single().Value;
            Assert.Contains(changes.AddedItemsList, path => path.EndsWith("holdingList/holding/quantity"));
            // Synchronization also puts the item back into the mapping tree, not only into the
            // change report.
            Assert.NotNull(mapping.TreeItem(mapping.Holdings, "quantity"));
        }

        [Fact]
        public void EnvironmentSettingsAreSavedAndReadBack()
        {
            string project = Path.Combine(mapping.Folder, "project.solretor4");
            mapping.SetOutputPaths();
            Assert.True(mapping.State.SaveMappingAs(project, mapping.LayerManager));

            // EnvironmentManager reads the environment settings straight from the saved project
            // file, without a controller.
            var manager = new EnvironmentManager();
            manager.LoadFromProjectFile(project);
            // The securities connection string points at securities.csv in the mapping folder, and
            // the report path ends in report.docx, as SetOutputPaths left them before the save.
            Assert.Equal(Path.Combine(mapping.Folder, "securities.csv"), manager.GetLayerSpecificSettings(LayerType.Securities).ConnectionString);
            Assert.EndsWith("report.docx", manager.GetCommonSettings().ReportFilePath);
        }

        [Fact]
        public void SourcePreviewKeepsOnlyRowsThePositionFilterAccepts()
        {
            mapping.AddEquityRule();
            mapping.AddEquityFilter();
            // The mapping is generated into a string here, and Configure receives that string
            // where the earlier test passed the path of a written file.
            string mappingInfo = mapping.State.GenerateMappingInfoToString(mapping.LayerManager, MappingGeneratorType.RSTranslator);
            QueryData queries = new LayerQueryBuilder().Configure(LayerType.Holdings, mappingInfo, mapping.Holdings.LayerConfiguration.ConnectionString,
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RSTranslator.exe"), new DummyLogBuilder());

            string error = null;
            using (var provider = new SourceDataProvider(mapping.Holdings, true))
            {
                // The preview reads the holdings CSV through the rule's filter expression and
                // returns only the SecurityName column. On success the error text is set to an
                // empty string.
                DataTable table = provider.GetSourceTable(new ConnectionParams(mapping.Holdings.GetPathToDataSource(), DBConnectionType.CSV),
                    queries.queryDict.Values.Single().FilterExpression.ToString(), new List<string> { "SecurityName" }, 100, ref error);
                Assert.Equal(string.Empty, error);
                // Only rows that pass the AssetType filter remain, in file order: two rows of Acme
                // Corp and one of Gamma Inc.
                Assert.Equal(new[] { "Acme Corp", "Acme Corp", "Gamma Inc" }, table.AsEnumerable().Select(row => row.Field<string>("SecurityName")).ToArray());
            }
        }
    }
}
