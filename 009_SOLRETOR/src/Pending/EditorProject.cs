// Placeholders for [editor-project] (see Pending.cs): the project window's docks, the new-project
// dialog, the progressive loader's dialogs and the test-mode list.
using System.Collections.Generic;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Business.LoadSave;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;
using SOLRETOR.Presentation.SynoLin.Forms;
using SOLRETOR.Presentation.SynoLin.Pending;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>Placeholder for PositionTypesDockContent.cs (out of the build).</summary>
    public class PositionTypesDockContent : PendingDockContent
    {
        public PositionTypesDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager) { }
        public DataGridView PositionTypeDataGrid { get; } = new DataGridView();
        public void BindPositionTypes() { }
        public void UpdatePositionTypesListItem(WorkingPositionsRow positionListItem) { }
        public bool CanCopyMappingRule() { return false; }
        public void CopyMappingRule() { }
        public void ExportMappingRule() { }
        public void ImportMappingRule() { }
        public bool CanPasteMappingRule() { return false; }
        public void PasteMappingRule() { }
    }

    /// <summary>Placeholder for SourceFieldsDockContent.cs (out of the build).</summary>
    internal class SourceFieldsDockContent : PendingDockContent
    {
        public SourceFieldsDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager) { }
        public void RecalculateInputDataColumnsUsageCount() { }
        public void ReloadInputColumns(ConnectionParams connectionParams) { }
        public void BindSourceColumnsList() { }
    }

    /// <summary>Placeholder for CalculatedFieldsDockContent.cs (out of the build).</summary>
    public class CalculatedFieldsDockContent : PendingDockContent
    {
        public CalculatedFieldsDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager) { }
        public void BindCalculatedFields() { }
        public void UpdateMapping() { }
    }

    /// <summary>Placeholder for SourceDataSchemeDockContent.cs (out of the build).</summary>
    public class SourceDataSchemeDockContent : PendingDockContent
    {
        public SourceDataSchemeDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager) { }
        public void BindSourceDataSchemaAsync(string info) { }
    }

    /// <summary>Placeholder for the mapping-tree dock (only the ZalveRix copy exists, out of the build).</summary>
    public class MappingTreeItemsDockContent : PendingDockContent
    {
        public MappingTreeItemsDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager) { }
        public TreeView MappingTreeView { get; } = new TreeView();
        public void BindMappingTree(bool needExpandTree, bool selectTopItem = false) { }
        public void BindName(WorkingPositionsRow activePositionRow) { }
        public void UpdateTreeNodeForMappingItem(MappingTreeItemsRow mappingItem) { }
        public void SelectTreeNodeByMappingItemRecursive(MappingTreeItemsRow mappingItem, TreeNode parentNode) { }
        public void CleanupMappingForTreeItem() { }
        public void ActivateMappingTreeItem(bool isActive) { }
        public void UpdateMapping() { }
    }
}

namespace SOLRETOR.Presentation.SynoLin.Forms.FloatingDockContents
{
    /// <summary>Placeholder for CustomBucketsDockContent.cs (out of the build).</summary>
    public class CustomBucketsDockContent : PendingDockContent
    {
        public CustomBucketsDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager) { }
        public TreeView CustomBucketsTreeView { get; } = new TreeView();
        public void BindCustomBucketsTree(bool needExpandTree) { }
        public void UpdateMapping() { }
    }
}

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>Placeholder for the missing CreateNewConfigurationDialog.</summary>
    public class CreateNewConfigurationDialog : PendingDialog
    {
        public CreateNewConfigurationDialog(FeatureValidator featureValidator) { }
        public string ReferencePath { get; set; }
        public Dictionary<LayerType, CreateNewConfigurationData> ConfigurationParameters { get; } = new Dictionary<LayerType, CreateNewConfigurationData>();
        public string PathToCSVFile { get; }
    }
}

namespace SOLRETOR.Presentation.SynoLin.Forms
{
    /// <summary>Placeholder for the missing TestModeForm.</summary>
    public class TestModeForm : PendingDialog
    {
        public TestModeForm(List<string> lines) { }
    }
}

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>Placeholder for ProgressiveLoaderUIHelper.cs (out of the build with the loader's dialogs).</summary>
    public class ProgressiveLoaderUIHelper
    {
        public ProgressiveLoaderUIHelper(ProgressiveLoaderLoadingFailedEventArgs eventArgs) { }
        public void HandleFail() { }
    }
}
