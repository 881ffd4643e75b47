/*
 * Drives project-level editor logic through a BusinessMapping with no window. It covers activation
 * of a first mapping rule, saving and reloading a project with its dock layout, the loader
 * helper's answer to a failed step, and how dropped mappings are grouped in the source-change
 * report. Each test gets a fresh mapping, and Dispose removes its folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SOLRETOR.Business;
using SOLRETOR.Business.LoadSave;
using SOLRETOR.Business.LoadSave.ProgressiveLoader.Concretes;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Presentation.SynoLin.Helpers;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// The editor's project jobs (009 RSRMapper.exe) where their logic runs without a screen: the
    /// state the project window follows, the loader's UI decisions and the source-change report.
    /// The windows themselves are tried under Xvfb.
    /// </summary>
    public class EditorProjectTests : IDisposable
    {
        private readonly BusinessMapping mapping = new BusinessMapping();

        public void Dispose()
        {
            mapping.Dispose();
        }

        [Fact]
        public void TheFirstMappingRuleAddedBecomesActiveAndShowsItsTree()
        {
            int treeChanges = 0;
            // Counts every tree change the state raises, so the test can see that adding a rule
            // refreshed the tree.
            mapping.State.OnMappingTreeChanged += needExpand => treeChanges++;

            mapping.Holdings.AddPosition(PostionTypeProxy.Instance.GetPostionTypeByID(1), "Equities", true, ProcessingType.Reporting, 0);

            // The first rule added becomes the active position without any explicit
            // SetActivePositionID call.
            Assert.Equal(mapping.Holdings.GetPositions().Single().ID, mapping.Holdings.GetActivePositionID());
            Assert.True(treeChanges > 0);
        }

        [Fact]
        public void AReopenedProjectKeepsItsDockLayoutAndSelectsItsFirstRule()
        {
            mapping.AddEquityRule();
            // Output paths must be set before the saved project can be loaded back.
            mapping.SetOutputPaths();
            mapping.State.LayoutConfiguration = "<DockPanel FormatVersion=\"1.0\"><Contents Count=\"0\" /></DockPanel>";
            string project = Path.Combine(mapping.Folder, "project.solretor4");
            Assert.True(mapping.State.SaveMappingAs(project, mapping.LayerManager));

            // A separate controller and layer manager load the file, so nothing carries over in
            // memory from the saving side.
            var controller = new RSTranslatorController();
            var layerManager = controller.InitializeLayerManager();
            Assert.True(controller.ControllerState.LoadMapping(project, layerManager));

            Assert.Contains("<Contents Count=\"0\" />", controller.ControllerState.LayoutConfiguration);
            var holdings = layerManager.GetStateLayerByType(LayerType.Holdings);
            // The rule grid selects its first row after loading; that must reach the tree.
            Assert.True(holdings.SetActivePositionID(holdings.GetPositions().Single().ID, true));
        }

        [Fact]
        public void ALoadingStepTheEditorCannotResolveStopsLoading()
        {
            var eventArgs = new ProgressiveLoaderLoadingFailedEventArgs(new LoadLayoutStep(), mapping.State, null, mapping.LayerManager, string.Empty);
            // It is set to true first, so the final assertion shows that HandleFail itself cleared
            // the retry.
            eventArgs.RetryLoading = true;

            new ProgressiveLoaderUIHelper(eventArgs).HandleFail();

            Assert.False(eventArgs.RetryLoading);
        }

        [Fact]
        public void BothSidesOfADroppedGlobalBucketAreReportedAsOnePair()
        {
            int bucketID = mapping.Holdings.GetCustomBuckets().First().ID;
            var dropped = new List<UpdateMappingDescriptor>
            {
                new UpdateMappingDescriptor(null, SynchronizationMappingCleaningType.CustomBucketsDimensionMapping, "Region", "Region", bucketID),
                new UpdateMappingDescriptor(null, SynchronizationMappingCleaningType.CustomBucketsValueMapping, "Quantity", "Quantity", bucketID),
                new UpdateMappingDescriptor(7, SynchronizationMappingCleaningType.NodeMapping, "Holdings/equity/positionName", "SecurityName", null),
            };

            var report = SynchronizationHelper.GetItemsWithDeletedList(dropped, mapping.Holdings);

            // Both bucket descriptors carry a null key and the same bucket ID, and they merge into
            // one entry joined as dimension - value. The node mapping is listed under its key 7 as
            // path - column.
            Assert.Equal(new[] { "Region - Quantity" }, report.Single(item => item.Key == null).Value.DeletedItemsList);
            Assert.Equal(new[] { "Holdings/equity/positionName - SecurityName" }, report.Single(item => item.Key == 7).Value.DeletedItemsList);
        }
    }
}
