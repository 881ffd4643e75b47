// Placeholders for [editor-tools] (see Pending.cs): the filter docks, the look-up dock and the
// mapping-rule copy/paste helper.
using System.Windows.Forms;
using SOLRETOR.Business;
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
    }
}
