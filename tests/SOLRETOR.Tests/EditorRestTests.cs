/*
 * Covers editor operations that need no window, each on a fresh BusinessMapping. These are turning
 * post-processing on as one undoable change, numbering and saving project versions, syncing the
 * holdings tree with a changed RML schema, and reloading the holdings source when its columns
 * change. Save tests reload into a separate controller, so only what the project file holds is
 * checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SOLRETOR.Business;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.RMLSchema;
using SOLRETOR.Business.Synchronization;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Presentation.SynoLin.Dialogs;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// The editor's remaining jobs (009 RSRMapper.exe) where their logic runs without a screen:
    /// the options' post-processing flag, project versions, synchronization with a changed schema
    /// and a changed source. The windows themselves are tried under Xvfb.
    /// </summary>
    public class EditorRestTests : IDisposable
    {
        private readonly BusinessMapping mapping = new BusinessMapping();

        public void Dispose()
        {
            mapping.Dispose();
        }

        [Fact]
        public void PostProcessingSwitchedOnInOptionsIsOneUndoStep()
        {
            mapping.AddEquityRule();

            // As Options' OK applies the flag to the open project.
            mapping.State.RememberCurrentUndoRedoState(mapping.LayerManager.ActiveLayer);
            // The snapshot must come before the change. Undo then returns the flag to false and
            // Redo to true, one step each.
            mapping.State.PostProcessingEnabled = true;

            // Setting the flag marks the project as having unsaved changes.
            Assert.True(mapping.State.IsDirty);
            mapping.State.Undo(mapping.LayerManager);
            Assert.False(mapping.State.PostProcessingEnabled);
            mapping.State.Redo(mapping.LayerManager);
            Assert.True(mapping.State.PostProcessingEnabled);
        }

        [Fact]
        public void ProjectVersionsAreNumberedLoggedNewestFirstAndSaved()
        {
            mapping.AddEquityRule();
            mapping.SetOutputPaths();
            // Each call adds a version with a description and user name, and numbering starts at
            // 1.
            mapping.State.UpdateProjectVersion(mapping.Holdings, "first", "ann");
            mapping.State.UpdateProjectVersion(mapping.Holdings, "second", "bob");
            string project = Path.Combine(mapping.Folder, "versions.solretor4");
            Assert.True(mapping.State.SaveMappingAs(project, mapping.LayerManager));

            var controller = new RSTranslatorController();
            Assert.True(controller.ControllerState.LoadMapping(project, controller.InitializeLayerManager()));

            var log = controller.ControllerState.GetProjectVersionsLog();
            // The log lists the later version first: numbers 2 then 1, with the user names in the
            // same order.
            Assert.Equal(new[] { 2, 1 }, log.Select(version => version.Version));
            Assert.Equal(new[] { "bob", "ann" }, log.Select(version => version.UserName));
            Assert.Equal("second", controller.ControllerState.GetLastProjectVersion().Description);
        }

        [Fact]
        public void SynchronizingWithAChangedSchemaAddsUpdatesAndDeletesTreeItemsAndListsThem()
        {
            mapping.AddEquityRule();
            string schemas = RSTranslatorConfiguration.Instance.SchemasFolder;
            // Loads the shipped holdings schema configuration with a schema file from test data
            // and replaces the layer's RML schema, so the mapping no longer matches it.
            mapping.Holdings.RMLSchemaData = RMLSchemeLoaderFactory.Instance.CreateRMLSchemeLoader(RMLSchemaLoaderType.Custom).LoadRMLSchema(
                Path.Combine(schemas, "RML4HoldingsSchemaConfiguration.xml"),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "EditorRest", "RML4HoldingsSchema.xml"));
            Assert.True(mapping.LayerManager.IsConfigurationOutdated());

            string report = SynchronizationForm.Synchronize(mapping.State, mapping.LayerManager, true, new RSTranslatorSynchronizer());

            // After syncing, the active rule's tree has gained marketValue and lost quantity.
            // pricedSecurityName stays but is no longer obligatory, and the layer is current
            // again.
            var items = mapping.Holdings.GetMappingTreeItemsByPositionID(mapping.Holdings.ActivePositionID).Select(item => item.TreeItemName).ToList();
            Assert.Contains("marketValue", items);
            Assert.DoesNotContain("quantity", items);
            Assert.False(mapping.TreeItem(mapping.Holdings, "pricedSecurityName").IsObligatory);
            Assert.False(mapping.LayerManager.IsConfigurationOutdated());
            // The report groups changes under Added, Updated and Deleted headings, each listing an
            // item's path ending in its name.
            Assert.Matches(@"Added Items:\s+\S*/marketValue\s", report);
            Assert.Matches(@"Updated Items:\s+\S*/pricedSecurityName\s", report);
            Assert.Matches(@"Deleted Items:\s+\S*/quantity\s", report);
        }

        [Fact]
        public void ASynchronizationThatChangesNothingSaysSo()
        {
            mapping.AddEquityRule();

            string report = SynchronizationForm.Synchronize(mapping.State, mapping.LayerManager, true, new RSTranslatorSynchronizer());

            // With the shipped schema unchanged, the report holds only the no-change sentence.
            Assert.Equal("No changes in Mapping Tree found.", report.Trim());
        }

        [Fact]
        public void AChangedSourceDropsTheMappingOfItsRemovedColumnAndBringsItsNewOne()
        {
            mapping.AddEquityRule();
            string changed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "EditorRest", "holdings-changed.csv");
            var connectionParams = new ConnectionParams(changed, DBConnectionType.CSV);

            // As the Source Fields dock reloads the columns once the difference dialog says Yes.
            var storage = new RSTranslatorInputDataStorage();
            // The new source's columns are loaded into a separate storage first, so the old and
            // new column lists can be compared before the layer changes.
            new InputDataStorageFillingHelper().LoadDataFromInputSource(connectionParams, string.Empty, 50, storage, mapping.Holdings.LayerConfiguration);
            // These are the old columns absent from the new source: here only SecurityName, which
            // AddEquityRule mapped to positionName.
            var removed = mapping.Holdings.InputDataStorage.GetColumnNames().Except(storage.GetColumnNames()).ToList();
            List<UpdateMappingDescriptor> affected = mapping.Holdings.GetAllMappingReferredToColumn(removed);
            // Reloading clears the affected mappings, brings in the new columns and points the
            // layer's connection string at the new file, as the assertions below check.
            mapping.Holdings.ReloadInputDataSetColumns(affected, connectionParams, storage, new Dictionary<string, string>());

            Assert.Equal(new[] { "SecurityName" }, removed);
            Assert.Equal(SynchronizationMappingCleaningType.NodeMapping, affected.Single().CleaningType);
            var columns = mapping.Holdings.GetInputDatasetColumns().Select(column => column.ColumnName).ToList();
            Assert.Contains("Region", columns);
            Assert.DoesNotContain("SecurityName", columns);
            Assert.True(mapping.TreeItem(mapping.Holdings, "positionName").IsInputDatasetColumnIDNull());
            Assert.Equal(changed, mapping.Holdings.LayerConfiguration.ConnectionString);
        }

        [Fact]
        public void AChangedSourceMarksOnlyTheRemovedColumnInACalculatedField()
        {
            // The second bracketed name contains the first as a substring, so the test can check
            // that only the exact column reference is marked.
            mapping.Holdings.AddCalculatedField("Label", "[SecurityName] + [Old SecurityName]");
            string changed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "EditorRest", "holdings-changed.csv");
            var connectionParams = new ConnectionParams(changed, DBConnectionType.CSV);
            var storage = new RSTranslatorInputDataStorage();
            new InputDataStorageFillingHelper().LoadDataFromInputSource(connectionParams, string.Empty, 50, storage, mapping.Holdings.LayerConfiguration);
            var affected = mapping.Holdings.GetAllMappingReferredToColumn(new List<string> { "SecurityName" });
            mapping.Holdings.ReloadInputDataSetColumns(affected, connectionParams, storage, new Dictionary<string, string>());

            // Only [SecurityName] becomes the deleted marker naming the old column. [Old
            // SecurityName] and the rest of the expression stay as they were.
            Assert.Equal("[!!!DELETED (was 'SecurityName')!!!] + [Old SecurityName]", mapping.Holdings.GetCalculatedFields().Single().Expression);
        }
    }
}
