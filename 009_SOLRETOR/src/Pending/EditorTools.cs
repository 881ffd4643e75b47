// Placeholders for [editor-tools] (see Pending.cs): the filter docks, the look-up dock, the
// mapping-rule copy/paste helper and the tree-editing, post-process, import and compare dialogs.
using System.Collections.Generic;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;
using SOLRETOR.Presentation.SynoLin.Helpers.CopyPasteHelpers;
using SOLRETOR.Presentation.SynoLin.Forms;
using SOLRETOR.Presentation.SynoLin.Pending;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>Placeholder for FilterDockContent.cs (out of the build), the base of both filter docks.</summary>
    abstract class FilterDockContent : PendingDockContent
    {
        public TreeView FilterExpressionsTreeView { get; } = new TreeView();
        public DataGridView FilterCriteriaDataGrid { get; } = new DataGridView();
        public bool ControlIsFilterExpressionBelongToUs(FilterExpressionsRow expression) { return false; }
        public int? GetSelectedFilterExpressionID() { return null; }
        public void BindFilterExpressions(bool restoreSelectedNode = false) { }
        public void OnFilterExpressionChanged(FilterExpressionsRow expression) { }
        public void BindFiteringList() { }
        public void UpdateFilteringListItem(FilterExpressionItemsRow filteringItem) { }
        public void SelectFilterExpressionItem(FilterExpressionsRow filterExpressionsRow, FilterExpressionItemsRow filterExpressionItemsRow) { }
        public void SelectFilterExpression(FilterExpressionsRow filterExpressionsRow) { }
    }

    /// <summary>Placeholder for the missing PositionFilterDockContent.</summary>
    class PositionFilterDockContent : FilterDockContent
    {
        public PositionFilterDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager) { }
    }

    /// <summary>Placeholder for the missing GlobalFilterDockContent.</summary>
    class GlobalFilterDockContent : FilterDockContent
    {
        public GlobalFilterDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager) { }
    }

    /// <summary>Placeholder for the missing LookUpDockContent.</summary>
    public class LookUpDockContent : PendingDockContent
    {
        public LookUpDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager) { }
        public void BindLookUpRules() { }
        public void SelectLookUpRule(LookUpRulesRow lookUpRule) { }
        public void UpdateMapping() { }
    }
}

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>Placeholder for the missing CopyPasteMappingRuleHelper.</summary>
    public static class CopyPasteMappingRuleHelper
    {
        public static void CleanupMappingRule() { }
        public static bool CanCopyMappingRule(StateLayer layer) { return false; }
        public static void CopyMappingRule(StateLayer layer, int positionID) { }
        public static void ExportMappingRule(StateLayer layer, int positionID, string path) { }
        public static List<ColumnTypeDiscrepancyItem> ImportMappingRule(StateLayer layer, string path) { return new List<ColumnTypeDiscrepancyItem>(); }
        public static bool CanPasteMappingRule(StateLayer layer) { return false; }
        public static Response PasteMappingRule(StateLayer layer) { return new Response(false, "Pasting a mapping rule is not in this build yet."); }
    }
}

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>Placeholder for the missing ColumnTypeDiscrepanciesDialog.</summary>
    public class ColumnTypeDiscrepanciesDialog : PendingDialog
    {
        public ColumnTypeDiscrepanciesDialog(List<ColumnTypeDiscrepancyItem> discrepancies) { }
    }

    /// <summary>Placeholder for the missing CompareForm.</summary>
    public class CompareForm : PendingDialog
    {
        public CompareForm(SynoLinMDIChildForm childForm, int firstPositionID, int secondPositionID) { }
    }

    /// <summary>Placeholder for the missing ReduceIfEmptyPostProcessRuleDialog.</summary>
    public class ReduceIfEmptyPostProcessRuleDialog : PendingDialog
    {
        public ReduceIfEmptyPostProcessRuleDialog(StateLayer layer, ReduceIfEmptyPostProcessRule postProcessRule, string xsltPath) { }
        public ReduceIfEmptyPostProcessRule PostProcessRule { get; }
    }

    /// <summary>Placeholder for SelectExpressionPostProcessDialog.cs (out of the build: its base SelectFilterTypeDialog is missing).</summary>
    public class SelectExpressionPostProcessDialog : PendingDialog
    {
        public SelectExpressionPostProcessDialog(RSTranslatorLayerManager layerManager, ExpressionPostProcessRule postProcessRule, string xsltPath, int? columnID) { }
        public ExpressionPostProcessRule GetPostProcessRule() { return null; }
    }

    /// <summary>Placeholder for the missing SelectSwitchableMappingTreeItemDialog.</summary>
    public class SelectSwitchableMappingTreeItemDialog : PendingDialog
    {
        public SelectSwitchableMappingTreeItemDialog(StateLayer layer, MappingTreeItemsRow mappingItem) { }
        public PositionDataTreeItemMappingType TreeItemMappingType { get; }
        public int? TreeItemMappingSourceColumnID { get; }
        public int? TreeItemMappingCalculatedFieldID { get; }
        public int? TreeItemMappingLookUpRuleID { get; }
        public string TreeItemMappingValue { get; }
        public bool IsElementActivated { get; }
    }

    /// <summary>Placeholder for the missing AskAboutDeleteMappingForMultipleItemsDialog.</summary>
    public class AskAboutDeleteMappingForMultipleItemsDialog : PendingDialog
    {
        public string AskAboutDeleteMappingForMultipleItemsDialogResult { get; }
    }
}
