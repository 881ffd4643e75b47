/*
 * Hosts one project as an MDI child: a tab per state layer, and one shared set of dock windows
 * that moves to whichever tab is selected. The constructor builds the tabs, subscribes to the
 * controller state's change events and shows the first validation status. The Load handler then
 * creates the dock panel and every dock content, so members that reach a dock work only after
 * Load. Each state event re-binds the affected docks and, where mapping progress can change, the
 * status-strip text. Closing a modified project asks whether to save it and stores the current
 * dock layout in the controller state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using SOLRETOR.Business;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using SOLRETOR.Presentation.SynoLin.Forms.FloatingDockContents;
using SOLRETOR.Presentation.SynoLin.Helpers;
using SOLRETOR.Presentation.SynoLin.Properties;
using RSTranslator.Forms.FloatingDockContents;
using ZalveRix.Forms.FloatingDockContents;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Business.MappingValidation;

namespace SOLRETOR.Presentation.SynoLin.Forms
{
  public partial class SynoLinMDIChildForm : Form
  {
    #region Constants
    private const string MAPPING_REPRESENTATION = "{0}->{1}";

    /// <summary>
    /// Status-strip texts picked by UpdateValidationStatus; {0} and {1} are filled with the error
    /// and warning counts.
    /// </summary>
    private const string VALIDATION_NO_ISSUES_FOUND = "Validation OK - no issues found";
    private const string VALIDATION_ERRORS_ONLY = "Validation - {0} error(s) found";
    private const string VALIDATION_WARNINGS_ONLY = "Validation - {0} warning(s) found";
    private const string VALIDATION_ERRORS_AND_WARNINGS = "Validation - {0} error(s), {1} warning(s) found";

    private const int OUTPUT_FILE_TAB_INDEX = 1;

    #endregion

    #region Fields
    /// <summary>
    /// Created in InitDockPanel and placed in tableLayoutPanelForDocks, which moves between layer
    /// tabs, so this one panel serves every layer.
    /// </summary>
    private DockPanel dockPanel;

    /// <summary>
    /// Each dock content is created once in InitDockPanel and keeps its instance for the form's
    /// lifetime; until Load runs these fields are null.
    /// </summary>
    private PositionTypesDockContent posTypeDockContent;
    private SourceFieldsDockContent sourceFieldsDockContent;
    private PositionFilterDockContent positionFilterDockContent;
    private GlobalFilterDockContent globalFilterDockContent;
    private MappingTreeItemsDockContent mappingTreeItemsDockContent;
    private SourceDataSchemeDockContent sourceDataSchemeDockContent;
    /// <summary>
    /// The overlapped and unprocessed docks are two instances of one class, told apart only by
    /// their Text, and filled from CSV files by BindOutputFilesControls.
    /// </summary>
    private DataTableDockContent overlappedDockContent;
    private DataTableDockContent unprocessedDockContent;
    private OutputFileDockContent outputFileDockContent;
    private ResultsFileDockContent rml3AndRm3dDockContent;
    private CustomBucketsDockContent customBucketsDockContent;
    private CalculatedFieldsDockContent calcFieldsDockContent;
    private LookUpDockContent lookUpDockContent;
    private TranslationReportDockContent translationReportDockContent;

    private Form parent;

    #endregion

    #region Properties

    /// <summary>
    /// Set once in the constructor; its ControllerState is the source of all data and change events
    /// used here.
    /// </summary>
    public RSTranslatorController Controller { get; private set; }

    /// <summary>
    /// Supplies the layers that become tabs and holds the active layer, which tab selection
    /// updates.
    /// </summary>
    public RSTranslatorLayerManager LayerManager { get; private set; }
    #endregion
    /// <summary>
    /// Order matters: InitializeComponent creates the tab control and the dock table, and
    /// Controller and LayerManager must be set before InitTabControl enumerates the layers and
    /// before GetControllerState is called. The docks themselves do not exist yet; the Load handler
    /// creates them.
    /// </summary>
    public SynoLinMDIChildForm(RSTranslatorController controller, Form parent, RSTranslatorLayerManager layerManager)
    {
      this.parent = parent;

      this.InitializeComponent();  //init

      Controller = controller;
      LayerManager = layerManager;

      this.InitTabControl();
      // The form has no window handle yet, so SetActiveLayerInTabControl moves the shared docks
      // and sets the active layer itself instead of relying on the Selected event.
      this.SetActiveLayerInTabControl(layerManager.ActiveLayerType);

      //subscribe to events
      this.GetControllerState().OnColumnsListChanged += new RSTranslatorControllerStateEvents.SourceColumnsListChangedHanlder(this.OnSourceColumnsListChanged);
      // Each handler re-binds or updates the docks that show the changed part of the state; every
      // GetControllerState call reads Controller.ControllerState afresh.
      this.GetControllerState().OnPositionsListChanged += new RSTranslatorControllerStateEvents.PositionsListChangedHanlder(this.OnPositionsListChanged);
      this.GetControllerState().OnPositionsListItemChanged += new RSTranslatorControllerStateEvents.PositionsListItemChangedHanlder(this.OnPositionsListItemChanged);
      this.GetControllerState().OnFilteringListChanged += new RSTranslatorControllerStateEvents.FilteringListChangedHandler(this.OnFilteringListChanged);
      this.GetControllerState().OnFilteringListItemChanged += new RSTranslatorControllerStateEvents.FilteringListItemChangedHandler(this.OnFilteringListItemChanged);
      this.GetControllerState().OnFilterExpressionListChanged += new RSTranslatorControllerStateEvents.FilterExpressionListChangedHandler(this.OnFilterExpressionListChanged);
      this.GetControllerState().OnFilterExpressionChanged += new RSTranslatorControllerStateEvents.FilterExpressionChangedHandler(this.OnFilterExpressionChanged);
      this.GetControllerState().OnMappingTreeChanged += new RSTranslatorControllerStateEvents.MappingTreeChangedHandler(this.OnMappingTreeChanged);
      this.GetControllerState().OnMappingTreeItemMappingChanged += new RSTranslatorControllerStateEvents.MappingTreeItemMappingChangedHandler(this.OnMappingTreeItemMappingChanged);
      this.GetControllerState().OnActiveMappingTreeItemChanged += new RSTranslatorControllerStateEvents.ActiveMappingTreeItemChangedHandler(this.OnActiveMappingTreeItemChanged);
      this.GetControllerState().OnOutputFileConditionsChanged += new EventHandler(this.OnOutputFileConditionChanged);
      this.GetControllerState().OnOutputFilesChanged += new EventHandler(this.OnOutputFilesChanged);
      this.GetControllerState().OnCustomBucketsTreeItemMappingChanged += new RSTranslatorControllerStateEvents.CustomBucketsItemTreeMappingChangedHandler(this.OnCustomBucketsItemTreeMappingChanged);
      this.GetControllerState().OnGlobalFiltersMappingChanged += new RSTranslatorControllerStateEvents.GlobalFiltersMappingChangedHandler(this.OnGlobalFilterMappingChanged);
      this.GetControllerState().OnCalculatedFieldsChanged += new RSTranslatorControllerStateEvents.CalculatedFieldsChangedHandler(this.OnCalculatedFieldsChanged);
      this.GetControllerState().OnLookUpRulesChanged += new RSTranslatorControllerStateEvents.CalculatedFieldsChangedHandler(this.OnLookUpRulesChanged);
      this.GetControllerState().OnPostProcessRulesChanged += SynoLinMDIChildForm_OnPostProcessRulesChanged;

      // Replaces the designer's placeholder "Validation OK" text with the controller's current
      // result before any change event arrives.
      this.UpdateValidationStatus(this.Controller.GetMappingValidationResult());
    }

    public void ActivateTranslationReportDock()
    {
      // The report dock exists only after the Load handler has run, so an earlier call does
      // nothing.
      if (null != this.translationReportDockContent)
        this.translationReportDockContent.Activate();
    }

    /// <summary>
    /// Builds the dock panel while it is hidden, creates every dock content hidden and without a
    /// close button, places them from the saved layout or the default one, and only then adds the
    /// panel to the form and shows it.
    /// </summary>
    private void InitDockPanel()
    {
      this.dockPanel = new DockPanel();
      this.dockPanel.DocumentStyle = DocumentStyle.DockingWindow;

      this.dockPanel.Visible = false;
      this.dockPanel.BorderStyle = BorderStyle.FixedSingle;
      this.dockPanel.BackColor = Color.Transparent;
      this.dockPanel.Dock = DockStyle.Fill;
      // The theme is set before any content is shown on the panel.
      this.dockPanel.Theme = new VS2015LightTheme();

      //init dock contents
      this.posTypeDockContent = new PositionTypesDockContent(this, this.LayerManager) { Visible = false, CloseButtonVisible = false };
      this.sourceFieldsDockContent = new SourceFieldsDockContent(this, this.LayerManager) { Visible = false, CloseButtonVisible = false };
      this.mappingTreeItemsDockContent = new MappingTreeItemsDockContent(this, this.LayerManager) { Visible = false, CloseButtonVisible = false };
      this.positionFilterDockContent = new PositionFilterDockContent(this, this.LayerManager) { Visible = false, CloseButtonVisible = false };
      this.globalFilterDockContent = new GlobalFilterDockContent(this, this.LayerManager) { Visible = false, CloseButtonVisible = false };
      this.outputFileDockContent = new OutputFileDockContent(this) { Visible = false, CloseButtonVisible = false };
      this.sourceDataSchemeDockContent = new SourceDataSchemeDockContent(this, this.LayerManager) { Visible = false, CloseButtonVisible = false };
      // Both DataTable docks share a type, so a type-name persist string could not tell them
      // apart; GetContentFromPersistString names neither, and both are always placed after the
      // layout is loaded.
      this.overlappedDockContent = new DataTableDockContent(this, this.LayerManager) { Visible = false, CloseButtonVisible = false, Text = "Overlapped Data" };
      this.unprocessedDockContent = new DataTableDockContent(this, this.LayerManager) { Visible = false, CloseButtonVisible = false, Text = "Unprocessed Data" };
      this.rml3AndRm3dDockContent = new ResultsFileDockContent(this) { Visible = false, CloseButtonVisible = false };
      this.customBucketsDockContent = new CustomBucketsDockContent(this, this.LayerManager) { Visible = false, CloseButtonVisible = false };
      this.calcFieldsDockContent = new CalculatedFieldsDockContent(this, this.LayerManager) { Visible = false, CloseButtonVisible = false };
      this.lookUpDockContent = new LookUpDockContent(this, this.LayerManager) { Visible = false, CloseButtonVisible = false };
      this.translationReportDockContent = new TranslationReportDockContent(this) { Visible = false, CloseButtonVisible = false };

      // A project saved with its dock layout opens with it; a new one gets the default panes.
      if (string.IsNullOrEmpty(this.GetControllerState().LayoutConfiguration))
        this.SetDefaultValuesForWindowPane();
      else
        this.LoadDockLayoutFromString(this.GetControllerState().LayoutConfiguration);
      // Added with no cell given, so it takes the first free cell, row 0, whose percent row fills
      // the space above the 25-pixel status-strip row.
      tableLayoutPanelForDocks.Controls.Add(this.dockPanel);
      this.dockPanel.Visible = true;
      this.dockPanel.Show();
      // Run again after the panel is shown so the four main docks end up as the visible tabs of
      // their panes.
      ActivateObligatoryDocks();
    }

    /// <summary>
    /// Each Activate brings that dock to the front of its pane; the source fields dock, activated
    /// last, ends up as the panel's active content.
    /// </summary>
    private void ActivateObligatoryDocks()
    {
      this.positionFilterDockContent.Activate();
      this.mappingTreeItemsDockContent.Activate();
      this.sourceDataSchemeDockContent.Activate();
      this.sourceFieldsDockContent.Activate();
    }

    /// <summary>
    /// Default arrangement for a project without a saved layout: position types dock left with
    /// source fields in the lower half, filters sit above the mapping tree, and the result, report,
    /// scheme and data docks share a pane below it. The calculated-fields, look-up and
    /// global-filter docks appear only when the active layer's feature validator allows that
    /// feature.
    /// </summary>
    private void SetDefaultValuesForWindowPane()
    {
      this.posTypeDockContent.Show(this.dockPanel, DockState.DockLeft);
      // Show with an alignment and a proportion splits the given pane, so 0.5 gives source fields
      // the lower half of the position types pane.
      this.sourceFieldsDockContent.Show(this.posTypeDockContent.Pane, DockAlignment.Bottom, 0.5);
      if (LayerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(FeatureManager.FeatureType.CalculatedFields).IsAllowed)
      {
        this.calcFieldsDockContent.Show(this.posTypeDockContent.Pane, DockAlignment.Bottom, 0.5);
        // Moves source fields from the pane it was given above into the calculated-fields pane, so
        // the two become tabs of one lower pane.
        this.sourceFieldsDockContent.Show(this.calcFieldsDockContent.Pane, this.calcFieldsDockContent);
      }
      if (LayerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(FeatureManager.FeatureType.LookUpFields).IsAllowed)
      {
        // Show with a pane and a content adds the dock as a tab of that pane, placed before the
        // named content.
        this.lookUpDockContent.Show(this.sourceFieldsDockContent.Pane, this.sourceFieldsDockContent);
      }
      // Shown without an explicit state, so it takes its default state on the panel; the mapping
      // tree then joins its pane as a tab.
      this.customBucketsDockContent.Show(this.dockPanel);
      this.mappingTreeItemsDockContent.Show(this.customBucketsDockContent.Pane, this.customBucketsDockContent);

      if (LayerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(FeatureManager.FeatureType.GlobalFilter).IsAllowed)
      {
        // The global filter takes the top 35 percent of the mapping tree's pane and the position
        // filter becomes a tab beside it; without the feature the position filter takes that space
        // alone.
        this.globalFilterDockContent.Show(this.mappingTreeItemsDockContent.Pane, DockAlignment.Top, 0.35);
        this.positionFilterDockContent.Show(this.globalFilterDockContent.Pane, this.globalFilterDockContent);
      }
      else
      {
        this.positionFilterDockContent.Show(this.mappingTreeItemsDockContent.Pane, DockAlignment.Top, 0.35);
      }

      // The bottom 35 percent of the mapping tree's pane holds the results dock; output file,
      // report, source scheme and both data docks all join that pane as tabs.
      this.rml3AndRm3dDockContent.Show(this.mappingTreeItemsDockContent.Pane, DockAlignment.Bottom, 0.35);
      this.outputFileDockContent.Show(this.rml3AndRm3dDockContent.Pane, this.rml3AndRm3dDockContent);
      this.translationReportDockContent.Show(this.outputFileDockContent.Pane, this.outputFileDockContent);

      this.sourceDataSchemeDockContent.Show(this.translationReportDockContent.Pane, this.translationReportDockContent);

      this.overlappedDockContent.Show(this.outputFileDockContent.Pane, this.outputFileDockContent);
      this.unprocessedDockContent.Show(this.overlappedDockContent.Pane, this.overlappedDockContent);
      ActivateObligatoryDocks();
    }

    /// <summary>
    /// Callback for DockPanel.LoadFromXml: it is called with each persist string in the saved
    /// layout and returns the existing dock whose full type name matches. A null return means that
    /// saved entry is not restored.
    /// </summary>
    private IDockContent GetContentFromPersistString(string persistString)
    {
      if (persistString == this.posTypeDockContent.GetType().ToString())
        return this.posTypeDockContent;

      if (persistString == this.sourceFieldsDockContent.GetType().ToString())
        return this.sourceFieldsDockContent;

      if (persistString == this.mappingTreeItemsDockContent.GetType().ToString())
        return this.mappingTreeItemsDockContent;

      if (persistString == this.positionFilterDockContent.GetType().ToString())
        return this.positionFilterDockContent;

      // The global filter and custom buckets docks are restored only while the active layer allows
      // their feature; otherwise they get null and stay out of the loaded layout.
      if (persistString == this.globalFilterDockContent.GetType().ToString()
        && LayerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(FeatureManager.FeatureType.GlobalFilter).IsAllowed)
        return this.globalFilterDockContent;

      if (persistString == this.outputFileDockContent.GetType().ToString())
        return this.outputFileDockContent;

      if (persistString == this.rml3AndRm3dDockContent.GetType().ToString())
        return this.rml3AndRm3dDockContent;

      if (persistString == this.sourceDataSchemeDockContent.GetType().ToString())
        return this.sourceDataSchemeDockContent;

      if (persistString == this.customBucketsDockContent.GetType().ToString()
        && LayerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(FeatureManager.FeatureType.GlobalCustomBuckets).IsAllowed)
        return this.customBucketsDockContent;

      return null;
    }

    /// <summary>
    /// Lays the docks out as the project saved them. GetContentFromPersistString does not name the
    /// calculated-fields, look-up, report and both DataTable docks, so these join, as tabs, the
    /// panes the default layout gives them.
    /// </summary>
    private void LoadDockLayoutFromString(string layout)
    {
      // The saved text no longer holds an XML declaration, since SaveDockLayoutIntoString strips
      // it, so re-encoding it as UTF-8 bytes does not conflict with a stated encoding.
      using (MemoryStream layoutStream = new MemoryStream(Encoding.UTF8.GetBytes(layout)))
      {
        this.dockPanel.LoadFromXml(layoutStream, new DeserializeDockContent(this.GetContentFromPersistString));
      }

      // The calculated-fields and look-up docks join the source fields pane as tabs, each only
      // while its feature is allowed.
      if (LayerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(FeatureManager.FeatureType.CalculatedFields).IsAllowed)
      {
        this.calcFieldsDockContent.Show(this.sourceFieldsDockContent.Pane, this.sourceFieldsDockContent);
      }
      if (LayerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(FeatureManager.FeatureType.LookUpFields).IsAllowed)
      {
        this.lookUpDockContent.Show(this.sourceFieldsDockContent.Pane, this.sourceFieldsDockContent);
      }
      this.translationReportDockContent.Show(this.sourceDataSchemeDockContent.Pane, this.sourceDataSchemeDockContent);
      this.overlappedDockContent.Show(this.sourceDataSchemeDockContent.Pane, this.sourceDataSchemeDockContent);
      this.unprocessedDockContent.Show(this.sourceDataSchemeDockContent.Pane, this.sourceDataSchemeDockContent);
      ActivateObligatoryDocks();
    }

    /// <summary>
    /// Serializes the current dock arrangement to text that LoadDockLayoutFromString can read back;
    /// FormClosing stores it in the controller state.
    /// </summary>
    public string SaveDockLayoutIntoString()
    {
      string mappingContent = null;
      using (MemoryStream mappingStream = new MemoryStream())
      {
        this.dockPanel.SaveAsXml(mappingStream, Encoding.Unicode, true);
        // GetBuffer returns the whole internal buffer, which can be longer than the data written,
        // so only Length bytes are decoded.
        mappingContent = Encoding.Unicode.GetString(mappingStream.GetBuffer(), 0, (int)mappingStream.Length);
      }

      // Drops whatever precedes the root element, such as the XML declaration; if "<DockPanel"
      // were absent, IndexOf would return -1 and Remove would throw ArgumentOutOfRangeException.
      mappingContent = mappingContent.Remove(0, mappingContent.IndexOf("<DockPanel"));

      return mappingContent;
    }

    /// <summary>
    /// Sets the window title to the project name and refreshes the usage counts shown in the source
    /// fields dock, so it needs the docks created in Load.
    /// </summary>
    public void Initialize(string projectName)
    {
      this.Text = projectName;
      this.RecalculateColumnsUsageCount();

    }

    public void RecalculateColumnsUsageCount()
    {
      sourceFieldsDockContent.RecalculateInputDataColumnsUsageCount();
    }

    /// <summary>
    /// Re-binds every dock from the controller state by running OnProjectLoaded.
    /// </summary>
    public void UpdateMapping()
    {
      this.OnProjectLoaded();
    }

    /// <summary>
    /// Chooses text and icon from the two counts. For 2 errors and 3 warnings the label reads
    /// "Validation - 2 error(s), 3 warning(s) found" with the error icon; 0 errors and 4 warnings
    /// gives the warning icon; with both counts at zero the OK text and icon are shown.
    /// </summary>
    public void UpdateValidationStatus(MappingValidationResult validationResult)
    {
      System.Drawing.Image image = null;
      String label = null;
      
      if (validationResult.ErrorsCount > 0 && validationResult.WarningsCount > 0)
      {
        label = String.Format(VALIDATION_ERRORS_AND_WARNINGS, validationResult.ErrorsCount, validationResult.WarningsCount);
        image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.validation_error; ;
      }
      else if (validationResult.WarningsCount > 0 && validationResult.ErrorsCount == 0)
      {
        label = String.Format(VALIDATION_WARNINGS_ONLY, validationResult.WarningsCount);
        image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.validation_warning; ;
      }
      else if (validationResult.ErrorsCount > 0 && validationResult.WarningsCount == 0)
      {
        label = String.Format(VALIDATION_ERRORS_ONLY, validationResult.ErrorsCount);
        image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.validation_error; ;
      } 
      else
      {
        label = VALIDATION_NO_ISSUES_FOUND;
        image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.validation_ok;
      }
      this.validationStatusStripLabel.Image = image;
      this.validationStatusStripLabel.Text = label;
    }

    /// <summary>
    /// The MDI parent is cast to the main form; a form that is not an MDI child gets null here.
    /// </summary>
    public SynoLinMainForm GetParentForm()
    {
      return (SynoLinMainForm)this.MdiParent;
    }

    /// <summary>
    /// Brings the mapping tree forward, then either shows the global filter when no position is
    /// given, or selects that position.
    /// </summary>
    public void FocusTreeViewOnSpecyfiedPositionId(int? positionId)
    {
      this.Focus();
      mappingTreeItemsDockContent.Show();
      mappingTreeItemsDockContent.MappingTreeView.Focus();

      // A null position stands for the global filter, so the global filter dock is shown and no
      // position becomes active.
      if (!positionId.HasValue)
      {
        globalFilterDockContent.Show();
        globalFilterDockContent.Focus();
        return;
      }

      //find in positions type grid
      DataGridViewRowCollection posTypeRows = this.posTypeDockContent.PositionTypeDataGrid.Rows;
      for (Int32 i = 0; i < posTypeRows.Count; i++)
      {
        // "as Int32?" yields null for a cell that does not hold an Int32, and null never equals a
        // position that has a value, so such rows are skipped; only the first matching row is
        // selected.
        if (posTypeRows[i].Cells[0].Value as Int32? == positionId)
        {
          posTypeRows[i].Selected = true;
          break;
        }
      }
      
      // The active position is set even when no grid row matched.
      this.LayerManager.ActiveLayer.SetActivePositionID(positionId.Value, true);

    }

    /// <summary>
    /// Setting SelectedTab raises Selected once the form has a handle, and
    /// tabsLayersControl_Selected then moves the docks and switches the active layer; a layer with
    /// no tab changes nothing.
    /// </summary>
    public void SelectLayerTabByLayerType(LayerType layerType)
    {
      this.Focus();
      foreach (TabPage tabPage in this.tabsLayersControl.TabPages)
      {
        if ((LayerType)tabPage.Tag == layerType)
        {
          this.tabsLayersControl.SelectedTab = tabPage;
          break;
        }
      }
    }

    /// <summary>
    /// Shows the custom buckets dock and selects the tree node that holds the given bucket row.
    /// </summary>
    public void FocusOnGlobalCustomBucketsItem(RSTranslatorControllerStateDO.GlobalCustomBucketsRow globalCustomBucketsRow)
    {
      this.Focus();
      this.customBucketsDockContent.Show();
      this.customBucketsDockContent.CustomBucketsTreeView.Focus();

      this.SelectGlobalCustomBucketRowRecursive(this.customBucketsDockContent.CustomBucketsTreeView.Nodes, globalCustomBucketsRow);
    }

    /// <summary>
    /// Depth-first search over the tree: a node matches when its Tag is a CustomBucketTreeNodeItem
    /// whose CustomBucket is the very same row object.
    /// </summary>
    private void SelectGlobalCustomBucketRowRecursive(TreeNodeCollection parentNodes, GlobalCustomBucketsRow row)
    {
      foreach (TreeNode node in parentNodes)
      {
        if (node.Tag != null && node.Tag is CustomBucketTreeNodeItem && (node.Tag as CustomBucketTreeNodeItem).CustomBucket == row)
        {
          this.customBucketsDockContent.CustomBucketsTreeView.SelectedNode = node;
          return;
        }

        this.SelectGlobalCustomBucketRowRecursive(node.Nodes, row);
      }
    }

    /// <summary>
    /// True only when the position type grid has rows and at least one of them is selected.
    /// </summary>
    public bool CheckPositionTypeSelected()
    {
      return posTypeDockContent.PositionTypeDataGrid.Rows.Count > 0 && posTypeDockContent.PositionTypeDataGrid.SelectedRows.Count > 0;
    }

    public void BindSourceDataSchema(String postionTypeXmlPresentation)
    {
      sourceDataSchemeDockContent.BindSourceDataSchemaAsync(postionTypeXmlPresentation);
    }

    /// <summary>
    /// Builds the translator mapping XML from the state for all layers; the source scheme and
    /// output file docks are bound with this text.
    /// </summary>
    public String GetMapFileXmlContent()
    {
      return GetControllerState().GenerateMappingInfoToString(this.LayerManager, MappingGeneratorType.RSTranslator);
    }

    internal void ReloadCustomBuckets()
    {
      this.customBucketsDockContent.BindCustomBucketsTree(true);
    }

    /// <summary>
    /// Picks the global or the position filter dock by the flag and asks it for its selected
    /// expression ID.
    /// </summary>
    public Int32? GetSelectedFilterExpressionID(bool forGlobalFilter)
    {
      return forGlobalFilter ? this.globalFilterDockContent.GetSelectedFilterExpressionID() : this.positionFilterDockContent.GetSelectedFilterExpressionID();
    }

    /// <summary>
    /// The position filter dock is tried first; the global filter dock is asked only when the
    /// position dock does not own the expression.
    /// </summary>
    public void SelectFilterExpressionTreeNode(FilterExpressionsRow filterExpression)
    {
      if (!this.SelectFilterExpression(this.positionFilterDockContent, filterExpression))
      {
        this.SelectFilterExpression(this.globalFilterDockContent, filterExpression);
      }
    }

    /// <summary>
    /// Shows and selects in the dock only when that dock claims the expression, and reports whether
    /// it did, so the caller knows to try the other dock.
    /// </summary>
    private Boolean SelectFilterExpression(FilterDockContent dockContent, FilterExpressionsRow filterExpression)
    {
      if (dockContent.ControlIsFilterExpressionBelongToUs(filterExpression))
      {
        dockContent.Show();
        dockContent.SelectFilterExpression(filterExpression);
        return true;
      }
      return false;
    }

    public void SelectFilterExpressionItem(FilterExpressionsRow filterExpression, FilterExpressionItemsRow filterExpressionItem)
    {
      if (!SelectFilterExpressionItem(this.positionFilterDockContent, filterExpression, filterExpressionItem))
      {
        this.SelectFilterExpressionItem(this.globalFilterDockContent, filterExpression, filterExpressionItem);
      }
    }

    /// <summary>
    /// A null rule is ignored and the look-up dock is not shown.
    /// </summary>
    public void SelectLookUpRule(LookUpRulesRow lookUpRule)
    {
      if (null == lookUpRule)
      {
        return;
      }
      lookUpDockContent.Show();
      lookUpDockContent.SelectLookUpRule(lookUpRule);
    }

    /// <summary>
    /// Same ownership test as SelectFilterExpression, but selects one item inside the expression.
    /// </summary>
    private Boolean SelectFilterExpressionItem(FilterDockContent dockContent, FilterExpressionsRow filterExpression, FilterExpressionItemsRow filterExpressionItem)
    {
      if (dockContent.ControlIsFilterExpressionBelongToUs(filterExpression))
      {
        dockContent.Show();
        dockContent.SelectFilterExpressionItem(filterExpression, filterExpressionItem);
        return true;
      }
      return false;
    }

    /// <summary>
    /// These getters return null until the Load handler has created the docks.
    /// </summary>
    public SourceDataSchemeDockContent GetSourceDataSchemeDockContent()
    {
      return this.sourceDataSchemeDockContent;
    }

    public DataTableDockContent GetOverlappedDataDockContent()
    {
      return this.overlappedDockContent;
    }

    public DataTableDockContent GetUnprocessedDataDockContent()
    {
      return this.unprocessedDockContent;
    }

    public OutputFileDockContent GetOutputFileDockContent()
    {
      return this.outputFileDockContent;
    }

    public ResultsFileDockContent GetRML3AndRM3DOutputDockContent()
    {
      return this.rml3AndRm3dDockContent;
    }

    public ImageList GetIconsList()
    {
      return this.mappingTreeItemIconsList;
    }

    #region Events

    /// <summary>
    /// InitDockPanel runs first because every later step here uses a dock. Disabling the mapping
    /// controls also clears the mapping tree and filter grid, so they stay empty until a position
    /// type is selected.
    /// </summary>
    private void MDIChildForm_Load(object sender, EventArgs e)
    {
      this.InitDockPanel();
      this.EnableMappingControls(false); //do not load any tree till selecing positipon type

      //init tree images selector for mapping tree
      this.mappingTreeItemsDockContent.MappingTreeView.ImageList = this.mappingTreeItemIconsList;
      // Both trees share the mapping item icon list, so any SynoLinConstants.TreeNodeImage index
      // means the same picture in either tree.
      this.mappingTreeItemsDockContent.MappingTreeView.ImageIndex = (Int32)SynoLinConstants.TreeNodeImage.RootImageIndex;
      this.mappingTreeItemsDockContent.MappingTreeView.SelectedImageIndex = (Int32)SynoLinConstants.TreeNodeImage.RootImageIndex;

      this.customBucketsDockContent.CustomBucketsTreeView.ImageList = this.mappingTreeItemIconsList;
      this.customBucketsDockContent.CustomBucketsTreeView.ImageIndex = (Int32)SynoLinConstants.TreeNodeImage.RootImageIndex;
      this.customBucketsDockContent.CustomBucketsTreeView.SelectedImageIndex = (Int32)SynoLinConstants.TreeNodeImage.RootImageIndex;

      // The filter expression nodes show the AND/OR icon of their rule type.
      this.positionFilterDockContent.FilterExpressionsTreeView.ImageList = this.expressionRulesImageList;
      this.globalFilterDockContent.FilterExpressionsTreeView.ImageList = this.expressionRulesImageList;

      //Bind Variables to output File Controls
      this.BindOutputFilesControls();
      // The source data scheme is first bound with the text now in the output file editor; later
      // changes re-bind it with freshly generated mapping XML.
      this.BindSourceDataSchema(outputFileDockContent.XmlEditorText);

    }

    /// <summary>
    /// Replaces the designer's tab with one tab per layer, in LayerManager's enumeration order,
    /// each tagged with its LayerType; other code casts the Tag back to LayerType.
    /// </summary>
    private void InitTabControl()
    {
      this.tabsLayersControl.TabPages.Clear();

      foreach (StateLayer layer in LayerManager)
      {
        TabPage layerTabPage = new TabPage(layer.GetLayerDisplayName());
        layerTabPage.Tag = layer.LayerType;
        this.tabsLayersControl.TabPages.Add(layerTabPage);
      }

      this.tabsLayersControl.SelectedIndex = 0;
      this.tabsLayersControl.SelectedTab.Controls.Add(this.tableLayoutPanelForDocks);
      // Subscribed only after selecting index 0 and placing the docks, so building the tabs does
      // not run the Selected handler.
      this.tabsLayersControl.Selected += this.tabsLayersControl_Selected;
    }

    /// <summary>
    /// Adding the dock table to the newly selected page takes it off the previous page, since a
    /// control has one parent; the layer is then made active and the mapping progress text is
    /// recalculated for it.
    /// </summary>
    void tabsLayersControl_Selected(object sender, TabControlEventArgs e)
    {
      e.TabPage.Controls.Add(this.tableLayoutPanelForDocks);
      this.LayerManager.ActiveLayerType = (LayerType)this.tabsLayersControl.SelectedTab.Tag;

      this.UpdateToolStripStatus();
    }

    /// <summary>
    /// Returns at once when the wanted layer's tab is already selected.
    /// </summary>
    private void SetActiveLayerInTabControl(LayerType layer)
    {
      if (layer == (LayerType)this.tabsLayersControl.SelectedTab.Tag) return;

      foreach (TabPage page in this.tabsLayersControl.TabPages)
      {
        if (layer == (LayerType)page.Tag)
        {
          this.tabsLayersControl.SelectedTab = page;
          // Without a window handle no Selected is raised, so the shared docks are moved here.
          page.Controls.Add(this.tableLayoutPanelForDocks);
          this.LayerManager.ActiveLayerType = layer;
        }
      }
    }

    #region MappingTree Events
    private void deletePopupMenuDuplicate_Click(object sender, EventArgs e)
    {
      mappingTreeItemsDockContent.CleanupMappingForTreeItem();
    }

    private void enableToolStripMenuItem_Click(object sender, EventArgs e)
    {
      mappingTreeItemsDockContent.ActivateMappingTreeItem(true);
    }

    private void disableToolStripMenuItem_Click(object sender, EventArgs e)
    {
      mappingTreeItemsDockContent.ActivateMappingTreeItem(false);
    }

    /// <summary>
    /// Both filter docks receive the change and each handles it for its own view.
    /// </summary>
    private void OnFilterExpressionChanged(FilterExpressionsRow expression)
    {
      positionFilterDockContent.OnFilterExpressionChanged(expression);
      this.globalFilterDockContent.OnFilterExpressionChanged(expression);
    }

    #endregion

    /// <summary>
    /// Disabling also clears the filter grid rows and the mapping tree nodes; enabling does not
    /// re-bind them, so the caller must bind afterwards.
    /// </summary>
    public void EnableMappingControls(bool isEnabled)
    {
      this.positionFilterDockContent.FilterCriteriaDataGrid.Enabled = isEnabled;
      this.mappingTreeItemsDockContent.MappingTreeView.Enabled = isEnabled;
      this.positionFilterDockContent.FilterExpressionsTreeView.Enabled = isEnabled;

      if (!isEnabled)
      {
        this.positionFilterDockContent.FilterCriteriaDataGrid.Rows.Clear();
        this.mappingTreeItemsDockContent.MappingTreeView.Nodes.Clear();
      }
    }

    #region Events
    /// <summary>
    /// Full re-bind after a project is loaded: title, columns, position types, calculated fields,
    /// look-ups, both filter docks, buckets, usage counts, result files and the source scheme, then
    /// the progress text.
    /// </summary>
    private void OnProjectLoaded()
    {
      this.Text = this.GetControllerState().ProjectName;
      sourceFieldsDockContent.BindSourceColumnsList();
      posTypeDockContent.BindPositionTypes();
      calcFieldsDockContent.BindCalculatedFields();
      lookUpDockContent.BindLookUpRules();
      positionFilterDockContent.BindFiteringList();
      globalFilterDockContent.BindFilterExpressions(false);
      globalFilterDockContent.BindFiteringList();
      positionFilterDockContent.BindFilterExpressions(false);
      customBucketsDockContent.BindCustomBucketsTree(true);
      this.RecalculateColumnsUsageCount();
      this.BindOutputFilesControls();
      this.BindSourceDataSchema(outputFileDockContent.XmlEditorText);
      
      this.UpdateToolStripStatus();
    }

    #region SourceColumnsDataSet Events

    /// <summary>
    /// The source scheme is re-bound with newly generated mapping XML, and the buckets tree is
    /// reloaded because its items can use source columns.
    /// </summary>
    void OnSourceColumnsListChanged()
    {
      this.RecalculateColumnsUsageCount();
      this.sourceFieldsDockContent.BindSourceColumnsList();
      this.sourceDataSchemeDockContent.BindSourceDataSchemaAsync(this.GetMapFileXmlContent());
      this.ReloadCustomBuckets();
    }

    #endregion

    #region PositionTypesTable Events

    /// <summary>
    /// The progress text depends on the active position, so it is recalculated whenever positions
    /// change.
    /// </summary>
    void OnPositionsListChanged()
    {
      this.posTypeDockContent.BindPositionTypes();

      this.UpdateToolStripStatus();
    }

    void OnPositionsListItemChanged(WorkingPositionsRow positionListItem)
    {
      this.posTypeDockContent.UpdatePositionTypesListItem(positionListItem);

      this.UpdateToolStripStatus();
    }

    #endregion

    #region FilteringList Events

    /// <summary>
    /// A changed filtering list can change which columns are used, so counts are recalculated
    /// before both filter docks re-bind.
    /// </summary>
    void OnFilteringListChanged()
    {
      this.RecalculateColumnsUsageCount();
      this.positionFilterDockContent.BindFiteringList();
      this.globalFilterDockContent.BindFiteringList();
    }

    /// <summary>
    /// Only the position filter dock updates the single item; the usage counts and the source
    /// scheme are refreshed with regenerated mapping XML.
    /// </summary>
    void OnFilteringListItemChanged(FilterExpressionItemsRow filteringItem)
    {
      this.positionFilterDockContent.UpdateFilteringListItem(filteringItem);
      this.RecalculateColumnsUsageCount();
      this.BindSourceDataSchema(GetMapFileXmlContent());
    }

    #endregion

    #region FilterExpressionList Events

    void OnFilterExpressionListChanged()
    {
      this.positionFilterDockContent.BindFilterExpressions(false);
      this.globalFilterDockContent.BindFilterExpressions(false);
    }

    #endregion

    #region MappingTree Events

    /// <summary>
    /// Event handler for whole tree items list change
    /// </summary>
    /// <param name="needExpandMappingTree"></param>
    void OnMappingTreeChanged(Boolean needExpandMappingTree)
    {
      // The dock is focused and shown before binding so the rebuilt tree is visible; the flag
      // passes on whether the tree should be expanded.
      this.mappingTreeItemsDockContent.Focus();
      this.mappingTreeItemsDockContent.Show();
      this.mappingTreeItemsDockContent.BindMappingTree(needExpandMappingTree, true);

      this.UpdateToolStripStatus();
    }

    /// <summary>
    /// Event handler for tree item mapping change
    /// </summary>
    void OnMappingTreeItemMappingChanged(MappingTreeItemsRow mappingItem)
    {
      // Only the node for the changed item is updated, not the whole tree; usage counts and
      // progress can change with one mapping.
      this.mappingTreeItemsDockContent.UpdateTreeNodeForMappingItem(mappingItem);
      this.RecalculateColumnsUsageCount();

      this.UpdateToolStripStatus();
    }

    void OnCustomBucketsItemTreeMappingChanged()
    {
      this.customBucketsDockContent.UpdateMapping();
      this.RecalculateColumnsUsageCount();
    }

    void OnActiveMappingTreeItemChanged(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingItem)
    {
      // Passing null starts the recursive search at the tree's root nodes.
      this.mappingTreeItemsDockContent.SelectTreeNodeByMappingItemRecursive(mappingItem, null);
    }

    void OnOutputFileConditionChanged(object o, EventArgs e)
    {
      // Regenerates the whole translator mapping XML into the output file editor on each condition
      // change.
      this.outputFileDockContent.XmlEditorText = GetControllerState().GenerateMappingInfoToString(this.LayerManager, MappingGeneratorType.RSTranslator);
    }

    void OnOutputFilesChanged(object o, EventArgs e)
    {
      this.BindOutputFilesControls();
    }
    #endregion

    void OnGlobalFilterMappingChanged()
    {
      globalFilterDockContent.BindFilterExpressions(false);
      globalFilterDockContent.BindFiteringList();
    }

    /// <summary>
    /// Calculated fields can be used in the mapping tree and in custom buckets, so both are
    /// refreshed along with the calculated-fields dock.
    /// </summary>
    void OnCalculatedFieldsChanged()
    {
      this.RecalculateColumnsUsageCount();
      calcFieldsDockContent.UpdateMapping();
      this.mappingTreeItemsDockContent.UpdateMapping();
      this.customBucketsDockContent.UpdateMapping();
    }

    /// <summary>
    /// Same refresh as for calculated fields, since look-up rules can also appear in the mapping
    /// tree and custom buckets.
    /// </summary>
    void OnLookUpRulesChanged()
    {
      this.RecalculateColumnsUsageCount();
      lookUpDockContent.UpdateMapping();
      this.mappingTreeItemsDockContent.UpdateMapping();
      this.customBucketsDockContent.UpdateMapping();
    }

    /// <summary>
    /// Post-process rule changes refresh only the mapping tree and custom buckets docks.
    /// </summary>
    void SynoLinMDIChildForm_OnPostProcessRulesChanged(object sender, EventArgs e)
    {
      this.mappingTreeItemsDockContent.UpdateMapping();
      this.customBucketsDockContent.UpdateMapping();
    }
    #endregion

    /// <summary>
    /// Reloads the results, overlapped and unprocessed docks from files named in the common
    /// configuration, with relative paths resolved against the mapping file's folder.
    /// </summary>
    private void BindOutputFilesControls()
    {
      // Both editor views are emptied first so that nothing from an earlier results file stays
      // visible.
      this.rml3AndRm3dDockContent.XmlEditorText = string.Empty;
      this.rml3AndRm3dDockContent.TextBoxText = string.Empty;

      string path = RelativePathHelper.RelativeToAbsolute(this.Controller.ControllerState.CommonStateConfiguration.ResultsFilePath, Path.GetDirectoryName(this.Controller.ControllerState.MappingFileName));
      this.rml3AndRm3dDockContent.HideTextEditor();
      
      // Uses the larger of the two layers' row limits; for example limits of 1000 for Holdings and
      // 5000 for Securities read at most 5000 rows.
      var layerRowLimit = Math.Max(RSTranslatorConfiguration.Instance[LayerType.Holdings].RowsLimitForOutputFiles,
        RSTranslatorConfiguration.Instance[LayerType.Securities].RowsLimitForOutputFiles);
      
      this.rml3AndRm3dDockContent.XmlEditorText = this.Controller.LoadTextFromFile(path, layerRowLimit);

      //Overlapped data.
      this.GetOverlappedDataDockContent().GridViewVisible = false;
      // The overlapped grid stays hidden unless an overlapped records path is configured.
      if (!string.IsNullOrEmpty(this.Controller.ControllerState.CommonStateConfiguration.OverlappedRecordsFilePath))
      {
        this.GetOverlappedDataDockContent().GridViewVisible = true;

        // A per-layer file is tried first, built from the configured name without folder or
        // extension plus the active layer's type in lower case, as the translator names it.
        // "out/over.txt" on the Holdings layer becomes "over_holdings.csv" in the mapping file's
        // folder. The configured path is used as written only when that file is absent.
        string fileName = RelativePathHelper.RelativeToAbsolute(Path.GetFileNameWithoutExtension(this.Controller.ControllerState.CommonStateConfiguration.OverlappedRecordsFilePath) + "_" + LayerManager.ActiveLayer.LayerType.ToString().ToLower() + ".csv", Path.GetDirectoryName(this.Controller.ControllerState.MappingFileName));
        if (!File.Exists(fileName))
        {
          fileName = RelativePathHelper.RelativeToAbsolute(this.Controller.ControllerState.CommonStateConfiguration.OverlappedRecordsFilePath, Path.GetDirectoryName(this.Controller.ControllerState.MappingFileName));
        }
        this.GetOverlappedDataDockContent().BindSourceDataSchemaAsync(new ConnectionParams(fileName, DBConnectionType.CSV));
      }
      //Unprocessed data.
      this.GetUnprocessedDataDockContent().GridViewVisible = false;
      // The unprocessed grid follows the same rule with the missing records path: "missing.csv" on
      // the Securities layer is looked for first as "missing_securities.csv" in the mapping file's
      // folder, and the configured path is used only when that file is absent.
      if (! String.IsNullOrEmpty(this.Controller.ControllerState.CommonStateConfiguration.MissingRecordsFilePath))
      {
        this.GetUnprocessedDataDockContent().GridViewVisible = true;

        string fileName = RelativePathHelper.RelativeToAbsolute(Path.GetFileNameWithoutExtension(this.Controller.ControllerState.CommonStateConfiguration.MissingRecordsFilePath) + "_" + LayerManager.ActiveLayer.LayerType.ToString().ToLower() + ".csv", Path.GetDirectoryName(this.Controller.ControllerState.MappingFileName));
        if (!File.Exists(fileName))
        {
          fileName = RelativePathHelper.RelativeToAbsolute(this.Controller.ControllerState.CommonStateConfiguration.MissingRecordsFilePath, Path.GetDirectoryName(this.Controller.ControllerState.MappingFileName));
        }
        this.GetUnprocessedDataDockContent().BindSourceDataSchemaAsync(new ConnectionParams(fileName, DBConnectionType.CSV));
      }
      
    }
    #endregion
    #region Controller Wrappers

    /// <summary>
    /// Returns current Controller state.
    /// </summary>
    protected RSTranslatorControllerState GetControllerState()
    {
      return this.Controller.ControllerState;
    }

    /// <summary>
    /// Returns DataObject for Controller state.
    /// </summary>
    private RSTranslatorControllerStateDO GetControllerStateDO()
    {
      return this.Controller.ControllerState.StateDO;
    }

    /// <summary>
    /// A null item is ignored; otherwise the mapping tree selects its node, searching from the
    /// root.
    /// </summary>
    public void SelectTreeNodeByMappingItem(MappingTreeItemsRow mappingItem)
    {
      if (mappingItem == null)
        return;

      mappingTreeItemsDockContent.SelectTreeNodeByMappingItemRecursive(mappingItem, null);
    }


    /// <summary>
    /// Lets the feature validator react to the window closing first. Only for a modified project
    /// does it ask Yes, No or Cancel and store the dock layout in the state, whatever the answer;
    /// Yes saves through the main form, Cancel keeps the window open, and No closes without saving.
    /// </summary>
    private void RSRMapperMDIChildForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      this.LayerManager.ActiveLayer.FeatureValidator.HandleFeatureAction(FeatureManager.FeatureAction.OnMDIWindowClosed, null);

      if (Controller.ControllerState.IsDirty)
      {
        var result = MessageBox.Show(string.Format("You try to close project '{0}' without saving. Do you want to save project?", Controller.ControllerState.ProjectName),
          "Information", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information);
        Controller.ControllerState.LayoutConfiguration = this.SaveDockLayoutIntoString();
        if (result == System.Windows.Forms.DialogResult.Yes)
        {
          this.SaveProject();
          this.Close();
        }

        if (result == System.Windows.Forms.DialogResult.Cancel)
        {
          e.Cancel = true;
        }
      }
    }

    internal void SaveProject()
    {
      this.GetParentForm().SaveProject();
    }

    /// <summary>
    /// Double-clicking the validation label asks the main form to show the validation results.
    /// </summary>
    private void validationStatusStripLabel_DoubleClick(object sender, EventArgs e)
    {
      this.GetParentForm().ShowValidationResult(null, true);
    }

    /// <summary>
    /// RowState is tested before ID, so no field is read from a deleted row, which ADO.NET would
    /// refuse; when no live position has that ID, FirstOrDefault passes null to BindName.
    /// </summary>
    internal void NotifyTreeNameChanged(int positionTypeID)
    {
      var typedTableRows = this.Controller.ControllerState.StateDO.WorkingPositions.Where(item => item.RowState != DataRowState.Deleted && item.ID == positionTypeID);
      this.mappingTreeItemsDockContent.BindName(typedTableRows.FirstOrDefault());
    }

    public void CopyMappingRule()
    {
      this.posTypeDockContent.CopyMappingRule();
    }

    public void PasteMappingRule()
    {
      this.posTypeDockContent.PasteMappingRule();
    }

    /// <summary>
    /// The copy and paste checks report false until the Load handler has created the position types
    /// dock.
    /// </summary>
    public Boolean CanCopyMappingRule()
    {
      if (null == this.posTypeDockContent)
        return false;

      return this.posTypeDockContent.CanCopyMappingRule();
    }

    public Boolean CanPasteMappingRule()
    {
      if (null == this.posTypeDockContent)
        return false;

      return this.posTypeDockContent.CanPasteMappingRule();
    }

    /// <summary>
    /// Export and import do nothing before the position types dock exists.
    /// </summary>
    public void ExportMappingRule()
    {
      if (null == this.posTypeDockContent)
        return;

      this.posTypeDockContent.ExportMappingRule();
    }
    public void ImportMappingRule()
    {
      if (null == this.posTypeDockContent)
        return;

      this.posTypeDockContent.ImportMappingRule();
    }

    /// <summary>
    /// Fills the active position type with default values and shows the returned result in a modal
    /// TestModeForm.
    /// </summary>
    public void FillActivePositionWithDefaults()
    {
      TestModeForm form = new SynoLin.Forms.TestModeForm(this.LayerManager.ActiveLayer.FillActivePositionTypeWithDefaults());
      form.ShowDialog();
    }

    public void ReloadInputColumns()
    {
      // A relative connection string is joined to the state's reference path, so "data\in.csv"
      // under a reference path "proj" becomes "proj\data\in.csv"; an absolute one is used
      // unchanged, and the connection type comes from the layer's input source data type.
      ConnectionParams connParams = new ConnectionParams(
        RelativePathHelper.IsPathRelative(this.LayerManager.ActiveLayer.LayerConfiguration.ConnectionString) ? Path.Combine(this.LayerManager.ActiveLayer.ControllerState.GetReferencePath(), this.LayerManager.ActiveLayer.LayerConfiguration.ConnectionString) : this.LayerManager.ActiveLayer.LayerConfiguration.ConnectionString,
        ConnectionParams.GetConnectionType(this.LayerManager.ActiveLayer.LayerConfiguration.InputSourceDataType));
      this.ReloadInputColumns(connParams);
    }

    public void ReloadInputColumns(ConnectionParams connectionParams)
    {
      // Usage counts are recalculated after the reload because the column list may have changed.
      this.sourceFieldsDockContent.ReloadInputColumns(connectionParams);
      this.RecalculateColumnsUsageCount();
    }

    /// <summary>
    /// Writes mapping progress for the active position: how many obligatory items, counted over the
    /// layer's whole mapping tree, are already mapped for that position. A layer with no mapping
    /// items shows an empty text.
    /// </summary>
    private void UpdateToolStripStatus()
    {
      List<MappingTreeItemsRow> allMappingTreeItems = this.LayerManager.ActiveLayer.GetMappingTreeItems();

      if (allMappingTreeItems.Count == 0)
      {
        toolStripStatusLabel.Text = string.Empty;
        return;
      }


      // Counted items are obligatory, used for mapping, at validation level 1, and neither unary
      // nor restricted.
      IEnumerable<MappingTreeItemsRow> obligatoryMappingTreeItems = allMappingTreeItems.Where(item => item.IsObligatory && !item.IsUnary && !item.IsRestricted && item.IsUsedForMapping && item.ValidationLevel == 1);

      int obligatoryItemsCount = obligatoryMappingTreeItems.Count();

      List<MappingTreeItemsRow> mappedItems = this.LayerManager.ActiveLayer.GetAlreadyMappedItemsByPositionID(this.LayerManager.ActiveLayer.GetActivePositionID());

      int obligatoryItemsMappedCount = 0;
      foreach (MappingTreeItemsRow obligatoryMappingTreeItem in obligatoryMappingTreeItems)
      {
        // Contains checks whether this obligatory item is among the items already mapped for the
        // active position.
        if (mappedItems.Contains(obligatoryMappingTreeItem))
        {
          obligatoryItemsMappedCount++;
        }
      }

      Int32 positionID = this.LayerManager.ActiveLayer.GetActivePositionID();
      WorkingPositionsRow position = this.LayerManager.ActiveLayer.GetPositionByID(positionID);

      SOLRETOR.Data.PositionType positionType = SOLRETOR.Data.PostionTypeProxy.Instance.GetPostionTypeByID(position.TypeID);
      string positionTypeName = this.LayerManager.ActiveLayer.GetRMLSchemaConfiguration().GetPositionName(positionType);

      // With 3 of 4 mapped the text shows 75 %, and 2 of 3 gives 67 %; Math.Round rounds halves to
      // even, so 1 of 8 shows 12 %. With no obligatory items the text shows 100 %, and there is no
      // division by zero.
      int mappedPercent = obligatoryItemsCount == 0 ? 100 : (int)Math.Round(100 * (double)obligatoryItemsMappedCount / (double)obligatoryItemsCount);
      toolStripStatusLabel.Text = string.Format("Mapping rule {0}({1}): obligatory items mapped - {2}/{3} ({4} %)", position.Description, positionTypeName, obligatoryItemsMappedCount, obligatoryItemsCount, mappedPercent);
    }
  }

  #endregion
}
