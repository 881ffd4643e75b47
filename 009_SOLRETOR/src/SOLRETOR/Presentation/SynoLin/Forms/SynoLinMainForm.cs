/*
 * The main MDI window of the mapping editor. It creates, opens, saves and closes mapping projects,
 * each in its own SynoLinMDIChildForm backed by an RSTranslatorController, and sends menu and
 * toolbar commands to the active child through the GetActiveMDIForm, GetActiveMDIFormController
 * and GetActiveMDIFormControllerState chain, each of which returns null when no project child is
 * active. Loading runs LoadFromFile, then ControllerState.LoadMapping, then
 * CreateAndShowRSRMapperMDIChildForm, which subscribes this form to the state's undo/redo and
 * project-state events; those events and MdiChildActivate then decide which items are enabled. The
 * form keeps one validation results window (ResultForm) and one generator window (generatorForm),
 * and rebuilds the recent-projects menu from RSTranslatorConfiguration after each successful load
 * or Save As. Generating the map file needs a saved project, because missing output paths are
 * built from the project file's path.
 */
using SOLRETOR.Business;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Business.EnvironmentSettings;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Presentation.SynoLin.Dialogs;
using SOLRETOR.Presentation.SynoLin.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BeldeVo;
using RSTranslator.Dialogs;
using SOLRETOR.Common.Helpers;

namespace SOLRETOR.Presentation.SynoLin.Forms
{
    /// <summary>
    /// Rule set translator mapper main form.
    /// </summary>
    public partial class SynoLinMainForm : Form
    {
        /// <summary>
        /// The single modeless validation results window, or null when none is open.
        /// resultForm_FormClosed sets it back to null, and OnFocusChanged closes it whenever child
        /// activation changes, so it always belongs to the child that was active when it opened.
        /// </summary>
        public ValidationResultsForm ResultForm
        {
            get; private set;
        }

        /// <summary>
        /// MainForm_Load resets this to false. GenerateMappingFile shows its success message box
        /// only while it is false.
        /// </summary>
        public bool IsCalledFromOutside
        {
            get; set;
        }

        /// <summary>
        /// Maps each Documentation menu caption to a path relative to the application base
        /// directory. InitHelpMenu adds an entry only when that file exists there, so a missing
        /// file simply leaves its caption out of the menu.
        /// </summary>
        private Dictionary<string, string> documentationItems = new Dictionary<string, string>()
        {
            { "RS Map Editor - Expression Cheat Sheet", "Documentation\\RSTranslator-Expressions-CheatSheet.pdf"},
            { "RS Translator - Command Line Usage", "Documentation\\RSTranslator-CommandLine.pdf"},
            { "RS Utility - CSV and Excel Commands", "Documentation\\EldaNix.exe-PreProcessingCommands.pdf"},
            { "RS Utility - RML Result and Report Commands", "Documentation\\EldaNix.exe-PostProcessingCommands.pdf"},
            { "RS Log Utility - RM Log Processing", "Documentation\\RSLogUtility.exe-PositionLogsPostProcess.pdf"},
            { "RS RML Utility - RML3 and RML4 Post Processing", "Documentation\\RSRmlUtility.exe-RMLPostProcess.pdf"},
            { "RS Text Utility - CSV Text Utilities", "Documentation\\RSTextUtility.exe-TextFileProcessingCommands.pdf"},
            { "RS Web Connect - RM Web Services Commands", "Documentation\\IxlaBex.exe-RMWebServicesCommands.pdf"},
            { "RS FTP Connect - FTP Utilities", "Documentation\\SOLRETORFtpConnect.exe-FTPCommands.pdf"}
        };


        /// <summary>
        /// Has the same caption-to-relative-path shape as documentationItems and fills the Release
        /// Notes submenu under the same existence check.
        /// </summary>
        private Dictionary<string, string> releaseNotesItems = new Dictionary<string, string>()
        {
            { "Version 2.9", "Release Notes\\TalsaVel Translator Release Notes Version 2.9.pdf"},
            { "Version 2.7.2", "Release Notes\\TalsaVel Translator Release Notes Version 2.7.2.pdf"},
            { "Version 2.7.1", "Release Notes\\TalsaVel Translator Release Notes Version 2.7.1.pdf"},
            { "Version 2.7", "Release Notes\\TalsaVel Translator Release Notes Version 2.7.pdf"},
            { "Version 2.6", "Release Notes\\TalsaVel Translator Release Notes Version 2.6.pdf"},
            { "Version 2.5.1", "Release Notes\\TalsaVel Translator Release Notes Version 2.5.1.pdf"},
            { "Version 2.5", "Release Notes\\TalsaVel Translator Release Notes Version 2.5.pdf"},
            { "Version 2.4", "Release Notes\\TalsaVel Translator Release Notes Version 2.4.pdf"},
            { "Version 2.2", "Release Notes\\TalsaVel Translator Release Notes Version 2.2.pdf"}
        };

        /// <summary>
        /// OnProjectStateChanged uses this as the child title when the project name is null.
        /// </summary>
        private const string CLEANPROJECTNAME = "";
        /// <summary>
        /// OnProjectStateChanged appends this to the child title when the project has unsaved
        /// changes. For example, "Alpha" becomes "Alpha*".
        /// </summary>
        private const string DIRTYPROJECTNAME = "*";
        /// <summary>
        /// SynoLinMainForm_DragDrop accepts a dropped file only when its extension equals this
        /// value exactly.
        /// </summary>
        private const string PROJECTFILE_EXTENSION = ".solretor4";

        /// <summary>
        /// The single generator window. It stays null until ShowRSTranslatorGenerator creates it,
        /// and a FormClosed handler sets it back to null so the next request builds a new one.
        /// </summary>
        private RSRGeneratorMainForm generatorForm = null;

        /// <summary>
        /// Only the first element is used, as a project path that MainForm_Load opens.
        /// </summary>
        private string[] commandLineArguments;

        /// <summary>
        /// OnProjectStateChanged sets this to true while it rewrites the child title, so
        /// OnRSMapperProjectNameChanged ignores the TextChanged event that the rewrite raises.
        /// </summary>
        private bool blockProjectNameChangedNotification;

        public SynoLinMainForm(string[]args)
        {
            // Must run first, because the menu setup calls below fill designer-created items such
            // as recentFilesToolStripMenuItem and the Help submenus.
            InitializeComponent();

            // The arguments are only stored here. The project opens later in MainForm_Load, once
            // the form is loading and can act as an MDI parent.
            this.commandLineArguments = args;

            // Initialize the recent used projects menu.
            InitRecentProjectMenuItem();

            // Initialize menu help references items
            InitHelpReferencesMenuItems();

            // Writes the configuration once at startup, before any project is opened.
            RSTranslatorConfiguration.Instance.SaveConfigurations();
        }

        /// <summary>
        /// With no child open yet, the two update calls disable every undo, redo and Edit item, so
        /// all of them start off disabled.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            this.UpdateUndoRedoAvailable();
            this.UpdateCopyPasteExportMenuItemsEnabled();
            this.IsCalledFromOutside = false;

            // Only the first argument is treated as a project file, and any others are ignored. If
            // the load fails, LoadFromFile returns false and startup continues with no project.
            if (this.commandLineArguments.Count() > 0)
            {
                LoadFromFile(this.commandLineArguments[0]);
            }
        }

        /// <summary>
        /// Actions to perform on closing
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Saves the configuration, including the recent-projects list, before base.OnClosing
            // raises the Closing event. The save therefore happens even if a Closing handler later
            // cancels the close.
            RSTranslatorConfiguration.Instance.SaveConfigurations();
            base.OnClosing(e);
        }
        #region Menu and toolbar events handlers

        /// <summary>
        /// Opens the license activation window modally and returns when it closes.
        /// </summary>
        private void DisplayLicenseForm()
        {
            // Display License activation form
            LicenseActivationForm licenseActivationForm = new LicenseActivationForm();
            licenseActivationForm.ShowDialog();
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateNewProject();
        }

        private void openProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenProject();
        }

        private void saveProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveProject();
        }

        private void saveProjectAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveProjectAs();
        }

        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PerformUndo();
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PerformRedo();
        }

        private void viewResultsForCurrentPositionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ViewResultsForCurrentPosition();
        }

        /// <summary>
        /// Passes the paths already configured for the active project. Empty ones are replaced with
        /// project-based defaults inside AskMappingFileNameAndGenerateMappingFile, and the last
        /// argument asks for a success message. The menu item is enabled only while a project child
        /// is active, so the controller is present here.
        /// </summary>
        private void generateTranslatorFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CommonEnvironmentSettings configuration = GetActiveMDIFormController().ControllerState.CommonStateConfiguration;
            AskMappingFileNameAndGenerateMappingFile(configuration.IntermediateFilePath, configuration.ReportFilePath, GetActiveMDIForm().Controller, true);
        }

        #endregion

        /// <summary>
        /// The three Window menu handlers arrange the open project children with the built-in MDI
        /// layouts.
        /// </summary>
        private void cascadeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.Cascade);
        }

        private void tileHolisontalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.TileHorizontal);
        }

        private void tileVerticalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.LayoutMdi(MdiLayout.TileVertical);
        }

        /// <summary>
        /// Closing the active child raises its FormClosed event. OnRSMapperMDIChildFormClosed then
        /// unsubscribes the state events and, for the last child, disables the project items.
        /// </summary>
        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ActiveMdiChild != null)
            {
                ActiveMdiChild.Close();
            }
        }


        /// <summary>
        /// Opens a new results window whenever isCalledFromMenuSrtip has a value, or when
        /// isCalledFromToolbar is true and no window is open. Every other call closes the existing
        /// window. The toolbar handler passes (null, true), which makes it a toggle: the first
        /// click opens the window, and the second click closes it, after which
        /// resultForm_FormClosed sets ResultForm back to null.
        /// </summary>
        public void ShowValidationResult(bool? isCalledFromMenuSrtip, bool isCalledFromToolbar)
        {
            SynoLinMDIChildForm activeForm = GetActiveMDIForm();

            // The two tests on isCalledFromMenuSrtip together amount to "has a value". Only a null
            // value falls through to the toolbar test.
            if (((isCalledFromMenuSrtip == true) || (isCalledFromMenuSrtip == false)) || ((isCalledFromToolbar == true)
                &&(ResultForm == null)))
            {
                ResultForm = new ValidationResultsForm(GetActiveMDIFormController().GetMappingValidationResult().IssuesList, activeForm, false);
                ResultForm.FormClosed += resultForm_FormClosed;
                ResultForm.Show(this);
                ActivationButtonStripItems(true);
            }
            else
            {
                ResultForm.Close();
                ActivationButtonStripItems(false);
            }
        }

        public void ActivationButtonStripItems(bool isChecked)
        {
        }

        /// <summary>
        /// Validates the active project's mapping, then calls the overload, which validates the
        /// same form again before reporting. It passes needMessageBox true and does not request the
        /// translator window. With no active project it does nothing.
        /// </summary>
        protected void ValidateMapping()
        {
            RSTranslatorController controller = GetActiveMDIFormController();
            if (controller == null)
                return;

            controller.ControllerState.ValidateMapping(GetActiveMDIForm().LayerManager);

            ValidateMapping(controller, GetActiveMDIForm(), true, false, false);
        }

      
        /// <summary>
        /// Hands the active controller, the active child and this main form to
        /// RSTranslatorProcessHelper, which performs the run.
        /// </summary>
        protected void ProcessStart()
        {
            RSTranslatorProcessHelper processHelper = new RSTranslatorProcessHelper(GetActiveMDIFormController(), GetActiveMDIForm(), this);
            processHelper.Start();
        }

       
        /// <summary>
        /// Picks a preview helper from the connection type of the active layer's input source. The
        /// helper receives the layer's connection string together with the project's reference path
        /// from the controller state.
        /// </summary>
        protected void InputDataView()
        {
            Business.StateLayers.StateLayer layer = GetActiveMDIForm().LayerManager.ActiveLayer;
            Data.Enums.DBConnectionType connectionType = ConnectionParams.GetConnectionType(layer.LayerConfiguration.InputSourceDataType);
            string referencePath = GetActiveMDIFormController().ControllerState.GetReferencePath();
            PreviewDataHelpersFactory.GetHelperByDBConnectionType(connectionType).Preview(layer.LayerConfiguration.ConnectionString, referencePath);
        }

        /// <summary>
        /// The feature validator is built under the hourglass cursor before the dialog opens. If
        /// the dialog is cancelled, nothing is created.
        /// </summary>
        protected void CreateNewProject()
        {
            FeatureManager.FeatureValidator featureValidator = null;
            using (new HourGlassHelper())
            {
                featureValidator = new FeatureManager.FeatureValidator(FeatureManager.FeatureSet.RML4);
            }
            
            CreateNewConfigurationDialog dialog = new CreateNewConfigurationDialog(featureValidator);
            dialog.ReferencePath = string.Empty;
            dialog.ShowDialog();
            if (dialog.DialogResult != DialogResult.OK)
                return;

            using (new HourGlassHelper())
            {
                // Each project gets its own controller and layer manager. The new mapping is built
                // from the dialog's parameters before the child form exists.
                RSTranslatorController controller = new RSTranslatorController();
                var layerManager = controller.InitializeLayerManager();
                layerManager.CreateNewMapping( dialog.ConfigurationParameters);

                // The child is shown before the notifications below, because showing it subscribes
                // this form to OnProjectStateChanged. NotifyProjectStateChanged can then set the
                // title and enable the menu items.
                SynoLinMDIChildForm mdiForm = CreateAndShowRSRMapperMDIChildForm(controller, layerManager);
                string newConfigPath = dialog.PathToCSVFile;

                // Initialize new project
                mdiForm.Initialize(RSTranslatorConfiguration.Instance[layerManager.ActiveLayerType].DefaultProjectName);

                controller.ControllerState.NotifyNewMappingCreated();
                controller.ControllerState.NotifyProjectStateChanged();
            }

            // Runs after the hourglass scope so the undo and redo items reflect the fresh
            // project's history.
            UpdateUndoRedoAvailable();
        }

       
        /// <summary>
        /// Cancelling the file dialog leaves the current state untouched.
        /// </summary>
        protected void OpenProject()
        {
            DialogResult res = this.loadProjectDialog.ShowDialog();
            if (res != DialogResult.OK)
                return;

            using (new HourGlassHelper())
            {
                LoadFromFile(this.loadProjectDialog.FileName);
            }
        }

       
        /// <summary>
        /// Returns true only when the file loads and is accepted. Any failure returns false before
        /// the path is added to the recent list, which recentFilesToolStripMenuItem_Click relies on
        /// to offer removal.
        /// </summary>
        private bool LoadFromFile(string filename)
        {
            RSTranslatorController controller = new RSTranslatorController();
            var layerManager = controller.InitializeLayerManager();
            // Subscribes before LoadMapping, so a loading failure reported during the load reaches
            // ConsistencyValidator_OnValidationFailed and its UI helper.
            controller.ControllerState.ProgressiveLoader.OnLoadingFailed += new Business.LoadSave.ProgressiveLoaderEvents.LoadingFailed(this.ConsistencyValidator_OnValidationFailed);

            bool successfullyLoaded = false;
            try
            {
                using (new HourGlassHelper())
                {
                    successfullyLoaded = controller.ControllerState.LoadMapping(filename, layerManager);
                }
            }
            catch (Exception ex)
            {
                // An exception from loading is shown with its full text, and no child form is
                // created.
                ShowErrorDialog dlg = new ShowErrorDialog("Error", "An unrecoverable error occured while opening Project Mapping file", ex.ToString());
                dlg.ShowDialog();

                return false;
            }

            // A false result without an exception returns silently. Any message about it comes
            // from the loading-failed handler.
            if (!successfullyLoaded)
            {
                return false;
            }

            // Handle situation when project name is not equal to file name (possibly, because of master project file waws used).
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
            if (fileNameWithoutExtension != controller.ControllerState.ProjectName)
            {
                // The new name is the base name of filename, e.g. C:\Maps\Alpha.solretor4 gives Alpha.
                controller.ControllerState.ProjectName = Path.GetFileNameWithoutExtension(filename);
            }

            // The child is created and activated before the outdated check. Both
            // IsConfigurationOutdated and ProposeSynchronization read the layer manager through
            // GetActiveMDIForm, which returns the new child only once it is shown.
            SynoLinMDIChildForm mdiForm = CreateAndShowRSRMapperMDIChildForm(controller, layerManager);
            if (GetActiveMDIForm().LayerManager.IsConfigurationOutdated())
            {
                // If the user declines or the synchronization is not completed, the load reports
                // failure. When the user declines, ProposeSynchronization has already closed the
                // child.
                if (!ProposeSynchronization(controller.ControllerState))
                    return false;
            }

            // Refreshes the child's mapping view after any synchronization, then raises the
            // project-state notification to update the title and menus.
            mdiForm.UpdateMapping();

            controller.ControllerState.NotifyProjectStateChanged();

            UpdateUndoRedoAvailable();
            SetProjectRelatedMenuItemsState(controller);
            // The path is recorded only after a successful load, and the menu is rebuilt so the
            // new entry appears.
            RSTranslatorConfiguration.Instance.AddToRecentUsedProject(filename);
            InitRecentProjectMenuItem();

            // Resets the cursor explicitly, because the loading-failed handler turns the hourglass
            // back on after its dialog.
            HourGlassHelper.SetDefaultCursor();
            return true;
        }

        /// <summary>
        /// Performs saving of the project mapping file, if it already has a file name;
        /// otherwise asks for one.
        /// </summary>
        /// <returns>Success flag - true if success, otherwise - false.</returns>

        public bool SaveProject()
        {
            // Returns false with no active project. An unnamed project goes through SaveProjectAs;
            // a named one is saved in place. The result is the save's success flag.
            RSTranslatorController controller = GetActiveMDIFormController();
            if (controller == null)
                return false;

            if (controller.ControllerState.MappingFileName == null)
                return SaveProjectAs();

            using (new HourGlassHelper())
            {
                // The dock layout is stored in the state before saving, so it is written together
                // with the mapping.
                controller.ControllerState.LayoutConfiguration = this.GetActiveMDIForm() != null ? this.GetActiveMDIForm().SaveDockLayoutIntoString() : null;
                return controller.ControllerState.SaveMapping(GetActiveMDIForm().LayerManager);
            }
        }

        protected bool SaveProjectAs()
        {
            // Returns false with no active project, when the user cancels the dialog, or when
            // saving throws.
            RSTranslatorController controller = GetActiveMDIFormController();
            if (controller == null)
                return false;
            controller.ControllerState.LayoutConfiguration = this.GetActiveMDIForm() != null ? this.GetActiveMDIForm().SaveDockLayoutIntoString() : null;

            // Characters not allowed in file names are removed from the suggested name. For
            // example, the project name "A/B:C" splits into "A", "B" and "C", which join to "ABC".
            char[] BadChars = { '\\', '/', ':', '*', '?', '\"', '<', '>', '|' };
            string[] arr = GetActiveMDIForm().LayerManager.ActiveLayer.ControllerState.ProjectName.Split(BadChars);
            saveProjectDialog.FileName = String.Join("", arr);

            // The dialog's starting folder comes from the project's controller state.
            InitialDirectoryHelper.ApplyInitialDirectoryFromControllerState(this.saveProjectDialog, controller.ControllerState);

            if (this.saveProjectDialog.ShowDialog() != DialogResult.OK)
                return false;

            try
            {
                using (new HourGlassHelper())
                {
                    // The chosen path enters the recent list, and the menu is rebuilt, before
                    // SaveMappingAs runs. This happens whatever the save then returns.
                    RSTranslatorConfiguration.Instance.AddToRecentUsedProject(this.saveProjectDialog.FileName);
                    InitRecentProjectMenuItem();
                    return controller.ControllerState.SaveMappingAs(this.saveProjectDialog.FileName, GetActiveMDIForm().LayerManager);
                }
            }
            catch (Exception ex)
            {
                // Any exception from saving is shown with its full text, and the method reports
                // failure.
                ShowErrorDialog errorDlg = new ShowErrorDialog("Saving Error", "An error occured during project saving", ex.ToString());
                errorDlg.ShowDialog();
                return false;
            }
        }

       
        /// <summary>
        /// Shows the current name in a dialog and applies the new one through SetProjectName only
        /// when the user confirms.
        /// </summary>
        protected void RenameProject()
        {
            RSTranslatorController controller = GetActiveMDIFormController();
            if (controller == null)
                return;

            ChangeProjectNameDialog dlg = new ChangeProjectNameDialog(controller.ControllerState.ProjectName);
            if (dlg.ShowDialog() != DialogResult.OK)
                return;

            controller.ControllerState.SetProjectName(dlg.NewProjectName);
        }

        /// <summary>
        /// Undo and redo act on the active project's history through its layer manager. The enabled
        /// state of their items is refreshed afterwards by OnUndoRedoAvailabilityChanged.
        /// </summary>
        protected void PerformUndo()
        {
            RSTranslatorController controller = GetActiveMDIFormController();
            if (controller == null)
                return;

            controller.ControllerState.Undo(GetActiveMDIForm().LayerManager);
        }

        protected void PerformRedo()
        {
            RSTranslatorController controller = GetActiveMDIFormController();
            if (controller == null)
                return;

            controller.ControllerState.Redo(GetActiveMDIForm().LayerManager);
        }

        /// <summary>
        /// Returns silently when there is no active layer, the layer has no positions, or the
        /// active position ID matches none of them.
        /// </summary>
        protected void ViewResultsForCurrentPosition()
        {
            Business.StateLayers.StateLayer layer = GetActiveMDIForm().LayerManager.ActiveLayer;
            if (layer == null || layer.GetPositions().Count() == 0)
                return;

            RSTranslatorControllerStateDO.WorkingPositionsRow position = layer.GetPositionByID(layer.ActivePositionID);
            if (position == null)
                return;

            // The XML covers the whole mapping of the layer manager for the RSTranslator generator
            // type. Only the dialog title names the active position, by its description and
            // position type.
            var mappingInfoAsXML = GetActiveMDIFormControllerState().GenerateMappingInfoToString(GetActiveMDIForm().LayerManager, Data.Enums.MappingGeneratorType.RSTranslator);
            ViewResultXMLDialog dlg = new ViewResultXMLDialog(mappingInfoAsXML);
            dlg.Text = string.Format("Xml sample for posotion {0} ({1})", position.Description, PostionTypeProxy.Instance.GetPostionTypeByID(position.TypeID)).ToString();
            dlg.ShowDialog();
        }

        /// <summary>
        /// Returns false with no active project or when the dialog is not confirmed. A project with
        /// zero working positions counts as synchronized and returns true without showing the
        /// dialog. needCancel is passed to SynchronizationForm; ProposeSynchronization passes
        /// false, and the menu passes true.
        /// </summary>
        public bool SynchronizeProject(bool needCancel)
        {
            RSTranslatorController controller = GetActiveMDIFormController();
            if (controller == null)
                return false;

            if (controller.ControllerState.StateDO.WorkingPositions.Count() == 0)
            {
                // No positions to synchronize.
                return true;
            }

            SynchronizationForm synchronizationForm = new SynchronizationForm(controller, needCancel, this);
            if (synchronizationForm.ShowDialog() == DialogResult.OK)
            {
                // After a confirmed synchronization the mapping tree is told to rebuild.
                controller.ControllerState.NotifyMappingTreeChanged(true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Requires a saved project. If no intermediate file is configured, or the configured one
        /// does not exist, the export dialog asks for paths and generates the file itself.
        /// Otherwise the configured paths are used directly. Either way, the generator window opens
        /// only after a successful generation.
        /// </summary>
        public void GenerateMappingFile()
        {
            RSTranslatorController controller = GetActiveMDIFormController();
            if (controller == null)
                return;

            try
            {
                if (!CheckProjectSaved())
                {
                    return;
                }

                string directoryForTranslatorFile = Path.GetDirectoryName(controller.ControllerState.MappingFileName);
                bool needMessageBox = !this.IsCalledFromOutside;
                CommonEnvironmentSettings configuration = controller.ControllerState.CommonStateConfiguration;
                if (String.IsNullOrEmpty(controller.ControllerState.MappingFileName))
                    return;

                // True means the dialog branch already generated the file, so the direct
                // generation below is skipped. If the dialog is cancelled or fails, the method
                // ends there.
                bool override_path = false;
                if (String.IsNullOrEmpty(configuration.IntermediateFilePath) || !File.Exists(configuration.IntermediateFilePath))
                {
                    override_path = AskMappingFileNameAndGenerateMappingFile(GetIntermediateFilePath(), GetReportFilePath(), controller, needMessageBox);

                    if (!override_path)
                    {
                        return;
                    }
                }

                // Fills an empty results path from the project file's name before the generator
                // window opens.
                SetResultsFilePath();

                bool generated = true;
                if (!override_path)
                {
                    generated = GetActiveMDIFormControllerState().GenerateMappingFile(GetActiveMDIForm().LayerManager, configuration.IntermediateFilePath, configuration.ReportFilePath, Data.Enums.MappingGeneratorType.RSTranslator);
                    if (!generated)
                    {
                        ShowErrorDialog errorDlg = new ShowErrorDialog("Mapping file generation Error", string.Format("An error occured during generation of {0} and {1}.", configuration.IntermediateFilePath, configuration.ReportFilePath), string.Empty);
                        errorDlg.ShowDialog();
                    }
                }

                // generated stays true on the dialog branch, which already succeeded.
                if (generated)
                {
                    this.ShowRSTranslatorGenerator();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above ends in this dialog. The generator window is
                // not shown.
                ShowErrorDialog errorDlg = new ShowErrorDialog("Exporting Error", "An error occured during exporting Translator File", ex.ToString());
                errorDlg.ShowDialog();
            }
        }

        /// <summary>
        /// Returns true only when the project is saved, the user confirms the dialog, and
        /// generation succeeds. Empty paths get project-based defaults: with the project file
        /// C:\Maps\Alpha.solretor4, the export becomes C:\Maps\Alpha.xml and the report
        /// C:\Maps\Alpha.docx.
        /// </summary>
        private bool AskMappingFileNameAndGenerateMappingFile(string exportFilePath, string reportFilePath, RSTranslatorController controller, bool needMessageBox)
        {
            if (!CheckProjectSaved())
            {
                return false;
            }

            if (String.IsNullOrEmpty(exportFilePath))
                exportFilePath = GetIntermediateFilePath();

            if (String.IsNullOrEmpty(reportFilePath))
                reportFilePath = GetReportFilePath();

            // Tells the dialog whether the active layer's feature validator allows the real
            // mapping generator.
            FeatureManager.Response generationResponse = GetActiveMDIForm().LayerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(FeatureManager.FeatureType.Real_Mapping_Generator, null);
            
            ExportOutputFileDialog exportOutputFileDlg = new ExportOutputFileDialog(exportFilePath, controller.ControllerState.MappingFileName, reportFilePath, generationResponse.IsAllowed);

            if (exportOutputFileDlg.ShowDialog() == DialogResult.OK)
            {
                if (!GetActiveMDIFormControllerState().GenerateMappingFile(GetActiveMDIForm().LayerManager, exportOutputFileDlg.ExportFileName, exportOutputFileDlg.ReportFileName, Data.Enums.MappingGeneratorType.RSTranslator))
                {
                    ShowErrorDialog errorDlg = new ShowErrorDialog("Mapping file generation Error", string.Format("An error occured during generation of {0} and {1}.", exportOutputFileDlg.ExportFileName, exportOutputFileDlg.ReportFileName), string.Empty);
                    errorDlg.ShowDialog();
                    return false;
                }
                // The success message is shown only when needMessageBox is true. A generation
                // failure has already shown its error dialog and returned false.
                if (needMessageBox == true)
                    MessageBox.Show(string.Format("Translator File is successfully exported to {0}", exportOutputFileDlg.ExportFileName), "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The menu items and the toolbar buttons both follow the state's CanUndo and CanRedo. With
        /// no active project, all four are disabled.
        /// </summary>
        protected void UpdateUndoRedoAvailable()
        {
            RSTranslatorController controller = GetActiveMDIFormController();
            if (controller != null)
            {
                undoToolStripMenuItem.Enabled = (controller.ControllerState.UndoRedoManager.CanUndo());
                redoToolStripMenuItem.Enabled = (controller.ControllerState.UndoRedoManager.CanRedo());
                undoStripButton.Enabled = (controller.ControllerState.UndoRedoManager.CanUndo());
                redoStripButton.Enabled = (controller.ControllerState.UndoRedoManager.CanRedo());
            }
            else
            {
                undoToolStripMenuItem.Enabled = false;
                redoToolStripMenuItem.Enabled = false;
                undoStripButton.Enabled = false;
                redoStripButton.Enabled = false;
            }
        }

        /// <summary>
        /// The "as" cast returns null both when no child is active and when the active child is
        /// some other form type. The getters below pass that null along, so callers test them
        /// before use.
        /// </summary>
        public SynoLinMDIChildForm GetActiveMDIForm()
        {
            return ActiveMdiChild as SynoLinMDIChildForm;
        }

        private RSTranslatorController GetActiveMDIFormController()
        {
            SynoLinMDIChildForm form = GetActiveMDIForm();
            if (form == null)
                return null;

            return form.Controller;
        }

        private RSTranslatorControllerState GetActiveMDIFormControllerState()
        {
            RSTranslatorController controller = GetActiveMDIFormController();
            if (controller == null)
                return null;

            return controller.ControllerState;
        }

        private CommonEnvironmentSettings GetActiveMDIFormControllerConfiguration()
        {
            RSTranslatorControllerState state = GetActiveMDIFormControllerState();
            if (state == null)
                return null;

            return state.CommonStateConfiguration;
        }

       
        /// <summary>
        /// Raised by the controller state of any child this form subscribed to. It re-reads
        /// availability from whichever child is active now.
        /// </summary>
        private void OnUndoRedoAvailabilityChanged()
        {
            UpdateUndoRedoAvailable();
        }

       
        /// <summary>
        /// A non-null controller means a project is open. Every project command item and button is
        /// set to that flag. The Synchronize item is changed only for an open project, where it
        /// needs at least one working position; a null controller leaves it as it was.
        /// </summary>
        private void SetProjectRelatedMenuItemsState(RSTranslatorController controller)
        {
            bool projectOpen = false;
            if (controller != null)
            {
                projectOpen = true;
            }

            this.updateProjectVersionToolStripMenuItem.Enabled = projectOpen;
            this.solretorProjectVersionsLogToolStripMenuItem.Enabled = projectOpen;

            this.saveProjectToolStripMenuItem.Enabled = projectOpen;
            this.saveProjectAsToolStripMenuItem.Enabled = projectOpen;
            this.closeToolStripMenuItem.Enabled = projectOpen;
            this.generateTranslatorFileToolStripMenuItem.Enabled = projectOpen;
            this.launchGeneratorToolStripMenuItem.Enabled = projectOpen;
            this.validateMappingToolStripMenuItem.Enabled = projectOpen;
            processToolStripMenuItem.Enabled = projectOpen;
            this.previewInputDataToolStripMenuItem.Enabled = projectOpen;
            this.changeToolStripMenuItem.Enabled = projectOpen;
            this.saveProjectStripButton.Enabled = projectOpen;
            this.processStripButton.Enabled = projectOpen;
            this.previewStripButton.Enabled = projectOpen;
            this.validateStripButton.Enabled = projectOpen;

            this.recalculateCountsToolStripMenuItem.Enabled = projectOpen;
            this.refreshDataSourceToolStripMenuItem.Enabled = projectOpen;


            if (controller != null)
            {
                this.synchronizeToolStripMenuItem.Enabled = (controller.ControllerState.StateDO.WorkingPositions.Count > 0);
            }

            // Runs last so the Edit items also reflect whether a child is active.
            UpdateCopyPasteExportMenuItemsEnabled();
        }

        /// <summary>
        /// Handler of State.OnProjectStateChanged event.
        /// Performs UI updating from state when project state changes.
        /// </summary>
        /// <param name="eventArgs">ProjectStateChanged event arguments.</param>
        private void OnProjectStateChanged(ProjectStateChangedEventArgs eventArgs)
        {
            // Builds the child title from the event's project name. When saving is available and a
            // version exists, the version is added, and a trailing marker shows unsaved changes.
            // For example, "Alpha" with last version 3 and pending changes becomes "Alpha (Ver.:
            // 3)*".
            blockProjectNameChangedNotification = true;
            string projectName = eventArgs.ProjectName;

            if (eventArgs.IsSaveAvailable)
            {
                ProjectVersionDescriptor lastProjVersion = this.GetActiveMDIFormControllerState().GetLastProjectVersion();
                if (lastProjVersion != null)
                {
                    projectName += string.Format(" (Ver.: {0})", lastProjVersion.Version);
                }
            }
            
            if (eventArgs.IsProjectChanged)
            {
                ActiveMdiChild.Text = projectName + DIRTYPROJECTNAME;
            }
            else
            {
                ActiveMdiChild.Text = projectName ?? CLEANPROJECTNAME;
            }
            
            blockProjectNameChangedNotification = false;
            // Synchronize is enabled when the event reports at least one position type.
            this.synchronizeToolStripMenuItem.Enabled = eventArgs.PositionTypeNumber > 0;

            // Two flags drive the rest. IsSaveAvailable controls versioning, Save, map file
            // generation, translation and validation in the menus. IsSaveAsAvailable controls Save
            // As, the Run menu item and all four toolbar buttons, including the Save button.
            this.updateProjectVersionToolStripMenuItem.Enabled = eventArgs.IsSaveAvailable;
            this.solretorProjectVersionsLogToolStripMenuItem.Enabled = eventArgs.IsSaveAvailable;
            this.saveProjectToolStripMenuItem.Enabled = eventArgs.IsSaveAvailable;
            this.saveProjectAsToolStripMenuItem.Enabled = eventArgs.IsSaveAsAvailable;
            this.generateTranslatorFileToolStripMenuItem.Enabled = eventArgs.IsSaveAvailable;
            this.launchGeneratorToolStripMenuItem.Enabled = eventArgs.IsSaveAvailable;
            this.validateMappingToolStripMenuItem.Enabled = eventArgs.IsSaveAvailable;
            this.processToolStripMenuItem.Enabled = eventArgs.IsSaveAsAvailable;
            this.saveProjectStripButton.Enabled = eventArgs.IsSaveAsAvailable;
            this.processStripButton.Enabled = eventArgs.IsSaveAsAvailable;
            this.previewStripButton.Enabled = eventArgs.IsSaveAsAvailable;
            this.validateStripButton.Enabled = eventArgs.IsSaveAsAvailable;
           

            UpdateCopyPasteExportMenuItemsEnabled();
        }

        /// <summary>
        /// Lists every outdated layer with its old and new configuration version, then asks the
        /// user to confirm. For example, one line reads "LayerName(old version - 3, new one - 4)".
        /// OK runs the synchronization without a cancel option and returns its result. Cancel
        /// closes the child and returns false.
        /// </summary>
        private bool ProposeSynchronization(RSTranslatorControllerState state)
        {
            string warningText = "Configuration for next layer(s) is outdated:" + Environment.NewLine;
            foreach (Business.StateLayers.StateLayer layer in GetActiveMDIForm().LayerManager)
            {
                if (layer.IsConfigurationOutdated())
                {
                    int oldProjConfigVersion = state.GetProjectConfigurationVersionByType(layer.LayerType);
                    int newProjConfigVersion = layer.GetCurrentConfigurationVersion();
                    string layerName = layer.GetLayerDisplayName();
                    string message = string.Format("{0}(old version - {1}, new one - {2}){3}", layerName, oldProjConfigVersion, newProjConfigVersion, Environment.NewLine);
                    warningText += message;
                }
            }

            warningText += "You need to update your project according to the new Configuration to continue.";

            if (MessageBox.Show(warningText, "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                return SynchronizeProject(false);
            }

            // Close the form, because outdated configuration is not acceptable.
            GetActiveMDIForm().Close();

            return false;
        }

        private SynoLinMDIChildForm CreateAndShowRSRMapperMDIChildForm(RSTranslatorController controller, RSTranslatorLayerManager layerManager)
        {
            // Each child gets its own controller and layer manager. The handlers attached here are
            // removed again in OnRSMapperMDIChildFormClosed, except TextChanged and the
            // MdiChildActivate subscription.
            SynoLinMDIChildForm mdiForm = new SynoLinMDIChildForm(controller, this, layerManager);
            mdiForm.TextChanged += new EventHandler(this.OnRSMapperProjectNameChanged);
            mdiForm.FormClosed += new FormClosedEventHandler(this.OnRSMapperMDIChildFormClosed);
            // This subscribes the main form's own MdiChildActivate event, so each call adds one
            // more OnFocusChanged subscription.
            MdiChildActivate += new EventHandler(this.OnFocusChanged);
            controller.ControllerState.OnUndoRedoAvailabilityChanged += new RSTranslatorControllerStateEvents.UndoRedoAvailabilityChangedHandler(this.OnUndoRedoAvailabilityChanged);
            controller.ControllerState.OnProjectStateChanged += new RSTranslatorControllerStateEvents.ProjectStateChangedHandler(this.OnProjectStateChanged);

            // MdiParent must be set before Show so the child opens inside this window. Showing it
            // makes it the active child, so GetActiveMDIForm returns it to the caller immediately
            // afterwards.
            mdiForm.MdiParent = this;
            mdiForm.Show();
            return mdiForm;
        }

        /// <summary>
        /// A results window belongs to the project it validated, so it is closed whenever another
        /// child becomes active.
        /// </summary>
        private void OnFocusChanged(Object sender, EventArgs e)
        {
            if (ResultForm != null)
            {
                ResultForm.Close();
            }
        }
        

        private void OnRSMapperProjectNameChanged(object sender, EventArgs e)
        {
            // Title changes made by OnProjectStateChanged are ignored through the flag. Only other
            // title changes rerun the activation steps.
            if (this.blockProjectNameChangedNotification)
                return;

            // Child activation is raised again (Mono's ActivateMdiChild(null) throws) and the sender
            // activated, so the activation handlers run again after a title change. OnFocusChanged
            // then closes the results window and MainForm_MdiChildActivate refreshes the menu state.
            OnMdiChildActivate(EventArgs.Empty);
            ActivateMdiChild(sender as Form);
        }

        private void OnRSMapperMDIChildFormClosed(object sender, FormClosedEventArgs e)
        {
            // Ignores senders that are not project children or have no controller.
            SynoLinMDIChildForm form = sender as SynoLinMDIChildForm;
            if (form == null || form.Controller == null)
                return;

            RSTranslatorController controller = form.Controller;
            controller.ControllerState.OnUndoRedoAvailabilityChanged -= new RSTranslatorControllerStateEvents.UndoRedoAvailabilityChangedHandler(this.OnUndoRedoAvailabilityChanged);
            controller.ControllerState.OnProjectStateChanged -= new RSTranslatorControllerStateEvents.ProjectStateChangedHandler(this.OnProjectStateChanged);
            CopyPasteMappingRuleHelper.CleanupMappingRule();
            form.FormClosed -= new FormClosedEventHandler(this.OnRSMapperMDIChildFormClosed);

            synchronizeToolStripMenuItem.Enabled = false;
            // Mono raises no MdiChildActivate when the last child closes, so the project items are
            // switched off here, as that event does when no child is left.
            if (this.MdiChildren.All(child => child == form))
                this.SetProjectRelatedMenuItemsState(null);
        }

        /// <summary>
        /// Handler of ResultForm Closed event.
        /// Performs de-subscribe from Closed event and cleanup ResultForm property.
        /// </summary>
        private void resultForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Unsubscribes and clears the reference so the next validation creates a fresh window
            // instead of reusing a closed one.
            ResultForm.FormClosed -= resultForm_FormClosed;
            ResultForm = null;
        }

        #region Recent used Projects menu

        /// <summary>
        /// Initializes the recent used projects menu.
        /// </summary>
        private void InitRecentProjectMenuItem()
        {
            // Old click handlers are removed before Clear, so discarded items keep no link to this
            // form. Every item here was created by this method, so each cast succeeds.
            foreach (var subMenu in this.recentFilesToolStripMenuItem.DropDownItems)
            {
                (subMenu as ToolStripMenuItem).Click -= new EventHandler(recentFilesToolStripMenuItem_Click);
            }
            this.recentFilesToolStripMenuItem.DropDownItems.Clear();
            // One item per recent path, with the full path as its text, which
            // recentFilesToolStripMenuItem_Click then loads. The submenu is disabled when the list
            // is empty.
            foreach (string projectName in RSTranslatorConfiguration.Instance.RecentUsedProjects)
            {
                ToolStripMenuItem subMenu = new ToolStripMenuItem(projectName);
                this.recentFilesToolStripMenuItem.DropDownItems.Add(subMenu);
                subMenu.Click += new EventHandler(recentFilesToolStripMenuItem_Click);
            }

            this.recentFilesToolStripMenuItem.Enabled = (this.recentFilesToolStripMenuItem.DropDownItems.Count > 0);
        }
        #endregion

        /// <summary>
        /// Documentation and release notes come from the fixed tables above. Internet references
        /// come from application settings and pass the same filter in InitHelpMenu.
        /// </summary>
        private void InitHelpReferencesMenuItems()
        {
            InitHelpMenu(this.documentationToolStripMenuItem, this.documentationItems);
            InitHelpMenu(this.releaseNotesToolStripMenuItem, this.releaseNotesItems);
            InitHelpMenu(this.internetReferencesToolStripMenuItem, SOLRETOR.Presentation.SynoLin.Properties.Settings.Default.InternetReferences);
        }

        private void InitHelpMenu(ToolStripMenuItem rootItem, Dictionary<string, string> items)
        {
            // Initialize help items and attach them to click event.
            foreach (KeyValuePair<string, string> item in items)
            {
                // An entry appears when its value is an existing file relative to the base
                // directory, or an absolute http or https address. The raw value goes into Tag for
                // the click handler.
                if (File.Exists(GetFullPathToHelpItem(item.Value)) || IsValidURI(item.Value))
                {
                    // Create submenu item.
                    ToolStripMenuItem subMenuItem = new ToolStripMenuItem();
                    subMenuItem.Text = item.Key;
                    subMenuItem.Tag = item.Value;
                    subMenuItem.Click += this.newChild_Click;

                    // Add the submenu to Help menu.
                    rootItem.DropDownItems.Add(subMenuItem);
                }
            }

            // A submenu with no qualifying entries is disabled instead of left empty.
            if (rootItem.DropDownItems.Count == 0)
            {
                rootItem.Enabled = false;
            }
        }


        /// <summary>
        /// Opens the help item, when it is clicked in the menu.
        /// </summary>
        /// <param name="sender">Object caller of the method.</param>
        /// <param name="e">Event data provided by the event caller.</param>
        private void newChild_Click(object sender, EventArgs e)
        {
            // A value that exists as a local file is opened by its full path. Any other value is
            // passed to Process.Start unchanged, which is how web addresses open.
            ToolStripMenuItem clickedItem = (ToolStripMenuItem)sender;
            Process.Start(File.Exists(GetFullPathToHelpItem(clickedItem.Tag as string)) ? GetFullPathToHelpItem(clickedItem.Tag as string) : clickedItem.Tag as string);
        }


        private bool IsValidURI(string adress)
        {
            Uri uriResult;
            // Only absolute addresses with the http or https scheme pass. A relative path such as
            // "Documentation\\x.pdf", or an ftp address, fails.
            bool result = Uri.TryCreate(adress, UriKind.Absolute, out uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
            return result;
        }

        /// <summary>
        /// Gets the full path to the help item.
        /// </summary>
        /// <returns>Full path to the help item</returns>
        /// <param name="fileName">The file name.</param>
        public string GetFullPathToHelpItem(string fileName)
        {
            // Resolves the name against the application base directory. Path.Combine returns an
            // absolute fileName unchanged.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        /// <summary>
        /// Loads selected project from recent used list.
        /// </summary>
        /// <param name="sender">Object caller of the method.</param>
        /// <param name="e">Event data provided by the event caller.</param>
        private void recentFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The item's text is the full project path. If loading fails, the user may remove the
            // entry, after which the menu is rebuilt without it.
            ToolStripItem clickedItem = sender as ToolStripItem;
            using (new HourGlassHelper())
            {
                if (!LoadFromFile(clickedItem.Text))
                {
                    if (MessageBox.Show(string.Format("The file '{0}' cannot be opened. Do you want to remove the reference to it from the Recent list?", clickedItem.Text), "Loading message", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        RSTranslatorConfiguration.Instance.RemoveFromRecentUsedProjects(clickedItem.Text);
                        this.InitRecentProjectMenuItem();
                    }
                }
            }
        }
        #region Progressive loading handler

        private void ConsistencyValidator_OnValidationFailed(Business.LoadSave.ProgressiveLoaderLoadingFailedEventArgs eventArgs)
        {
            // Called during LoadMapping. The helper shows the failure, and the hourglass cursor is
            // then restored because loading continues.
            ProgressiveLoaderUIHelper helper = new ProgressiveLoaderUIHelper(eventArgs);
            helper.HandleFail();
            HourGlassHelper.SetHourGlassCursor();
        }
        #endregion
        private void MainForm_MdiChildActivate(object sender, EventArgs e)
        {
            // Refreshes the project items for the newly active child, or disables them when none
            // is active.
            RSTranslatorController controller = GetActiveMDIFormController();
            this.SetProjectRelatedMenuItemsState(controller);

            // On activation of a project child, all four undo and redo items are disabled until
            // the state next reports a change in availability.
            if (controller != null)
            {
                undoToolStripMenuItem.Enabled = false;
                redoToolStripMenuItem.Enabled = false;
                undoStripButton.Enabled = false;
                redoStripButton.Enabled = false;
            }
        }

        private void launchGeneratorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Stops unless the project has a file name, either already or after the user agrees to
            // save.
            if (!CheckProjectSaved())
            {
                return;
            }

            if (String.IsNullOrEmpty(GetActiveMDIFormController().ControllerState.MappingFileName))
            {
                ProcessStart();
            }
            else if (String.IsNullOrEmpty(GetActiveMDIFormControllerConfiguration().IntermediateFilePath))
            {
                GenerateMappingFile();
            }

            // The generator window is then shown or refreshed for the active project.
            this.ShowRSTranslatorGenerator();
        }

        /// <summary>
        /// Keeps a single generator window. The first call creates it and clears the field when it
        /// closes. Later calls restore it and bring it to the front, then rebind it to the
        /// currently active project, unless a translation is running, in which case the user is
        /// asked to wait and the window is left bound as before.
        /// </summary>
        private void ShowRSTranslatorGenerator()
        {
            RSTranslatorController controller = GetActiveMDIFormController();
            RSTranslatorLayerManager layerManager = GetActiveMDIForm().LayerManager;

            if (this.generatorForm == null)
            {
                this.generatorForm = new RSRGeneratorMainForm(controller, layerManager);
                this.generatorForm.FormClosed += (o, i) =>
                {
                    this.generatorForm = null;
                };
                this.generatorForm.Show();
            }
            else
            {
                this.generatorForm.WindowState = FormWindowState.Normal;
                this.generatorForm.Show();
                this.generatorForm.BringToFront();
                if (this.generatorForm.IsTranslating)
                {
                    MessageBox.Show("The translation is in progress. Please wait.");
                    return;
                }
                this.generatorForm.Init(controller, layerManager);
            }
        }

        private void processToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ProcessStart();
        }

        /// <summary>
        /// Validates the active form's mapping and updates its validation status display. The
        /// outcome then depends on the open results window and the issue count.
        /// </summary>
        public void ValidateMapping(RSTranslatorController controller, SynoLinMDIChildForm activeForm,  bool needMessageBox, bool needToShowTranslatorWindow, bool showWarnings = false)
        {
            if (activeForm != null)
            {
                activeForm.Controller.ControllerState.ValidateMapping(activeForm.LayerManager);
                activeForm.UpdateValidationStatus(controller.GetMappingValidationResult());
            }

            // An open results window is closed when no issues remain, and the flow continues to
            // the no-issue handling. If issues remain, its grid is refilled and the method ends.
            if (ResultForm != null)
            {
                if (controller.GetMappingValidationResult().IssuesList.Count == 0)
                {
                    ResultForm.Close();
                }
                else
                {
                    ResultForm.FillGrid();
                    ResultForm.Refresh();
                    return;
                }
            }

            // With no issues, either the map file is generated (which may open the translator
            // window) or an OK message is shown.
            if (controller.GetMappingValidationResult().IssuesList.Count == 0)
            {
                if (needToShowTranslatorWindow)
                {
                    GenerateMappingFile();
                }
                else
                {
                    MessageBox.Show("Validation OK - no issues found.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                // With issues, a new results window opens. The warnings flag and the
                // translator-window request are passed to it.
                ResultForm = new ValidationResultsForm(controller.GetMappingValidationResult().IssuesList, activeForm, needToShowTranslatorWindow);
                ResultForm.WarningsEnabled = showWarnings;
                ResultForm.FormClosed += resultForm_FormClosed;
                ResultForm.Show(this);
            }
        }

        private bool ValidationFromOutside(RSTranslatorController controller, SynoLinMDIChildForm activeForm)
        {
            return true;
        }

        /// <summary>
        /// Returns true when the user asks to open the results window. Errors bring an error prompt
        /// with both counts, for example "Validation failed - 2 error(s), 1 warning(s) found.".
        /// Warnings alone bring a warning prompt. With no errors and no warnings, a success message
        /// is shown and false is returned.
        /// </summary>
        private bool ValidationFromInside(RSTranslatorController controller, SynoLinMDIChildForm activeForm)
        {
            if (controller.GetMappingValidationResult().ErrorsCount == 0 && controller.GetMappingValidationResult().WarningsCount == 0)
            {
                MessageBox.Show("Validation is OK - no issues found.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            bool needToShowResultForm = false;
            if (controller.GetMappingValidationResult().ErrorsCount > 0)
            {
                DialogResult result = MessageBox.Show(string.Format("Validation failed - {0} error(s), {1} warning(s) found.\nDo you want to open the Validation Results window?", controller.GetMappingValidationResult().ErrorsCount, controller.GetMappingValidationResult().WarningsCount), "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                if (result == DialogResult.Yes)
                {
                    needToShowResultForm = true;
                }
            }
            else
            {
                if (controller.GetMappingValidationResult().WarningsCount > 0)
                {
                    DialogResult result = MessageBox.Show(string.Format("Validation is OK, however {0} warning(s) found.\nDo you want to open the Validation Results window?", controller.GetMappingValidationResult().WarningsCount), "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result == DialogResult.Yes)
                    {
                        needToShowResultForm = true;
                    }
                }
            }
            return needToShowResultForm;
        }

        /// <summary>
        /// Checks if the project was saved.
        /// </summary>
        protected bool CheckProjectSaved()
        {
            // Returns false with no active project and true when the project already has a file
            // name. Otherwise the user is asked to save: No returns false, and Yes returns the
            // result of SaveProject, which goes through the Save As dialog here and so is false if
            // that dialog is cancelled.
            RSTranslatorController controller = GetActiveMDIFormController();
            if (controller == null)
            {
                return false;
            }

            if (!String.IsNullOrEmpty(controller.ControllerState.MappingFileName))
            {
                return true;
            }

            return ((MessageBox.Show("You need to save your project before the next operation. Do you want to continue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) && (SaveProject()));
        }

        private void newProjectStripButton1_Click(object sender, EventArgs e)
        {
            CreateNewProject();
        }

        private void openProjectStripButton_Click(object sender, EventArgs e)
        {
            OpenProject();
        }

        private void saveProjectStripButton_Click(object sender, EventArgs e)
        {
            SaveProject();
        }

        private void undoStripButton1_Click(object sender, EventArgs e)
        {
            PerformUndo();
        }

        private void redoStripButton_Click(object sender, EventArgs e)
        {
            PerformRedo();
        }

        private void previewStripButton4_Click(object sender, EventArgs e)
        {
            InputDataView();
        }

        private void processStripButton3_Click(object sender, EventArgs e)
        {
            ProcessStart();
        }

        private void validateStripButton1_Click(object sender, EventArgs e)
        {
            ValidateMapping();
        }

        /// <summary>
        /// Passes no menu flag and the toolbar flag, so ShowValidationResult toggles the results
        /// window.
        /// </summary>
        private void showValidationResultStripButton_Click(object sender, EventArgs e)
        {
            ShowValidationResult(null, true);
        }

        /// <summary>
        /// The menu synchronization offers a cancel option.
        /// </summary>
        private void synchronizeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SynchronizeProject(true);
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string footprint = string.Format("{0}.{1}.{2} (build {3})", assembly.GetName().Version.Major, assembly.GetName().Version.Minor, assembly.GetName().Version.Build, assembly.GetName().Version.Revision);

            FeatureManager.FeatureValidator featureValidator = null;
            using (new HourGlassHelper())
            {
                // The feature validator is passed to the About dialog, and building it runs under
                // the hourglass.
                featureValidator = new FeatureManager.FeatureValidator(FeatureManager.FeatureSet.RML4);
            }

            HelpAboutDialog dlg = new HelpAboutDialog(footprint, featureValidator);
            dlg.ShowDialog();
        }

        private void licenseActivationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DisplayLicenseForm();
        }

        private void changeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var layer = GetActiveMDIForm().LayerManager.ActiveLayer;
            // Pre-fills the dialog with the active layer's current connection and the project's
            // reference path. On OK, the child reloads its input columns from the new connection
            // parameters.
            ChangeDataSourceDialog dialog = new ChangeDataSourceDialog(new ConnectionParams(layer.LayerConfiguration.ConnectionString, ConnectionParams.GetConnectionType(layer.LayerConfiguration.InputSourceDataType)), layer.ControllerState.GetReferencePath(), GetActiveMDIForm().LayerManager.ActiveLayer.FeatureValidator, true);
            if (dialog.ShowDialog() == DialogResult.OK)
                GetActiveMDIForm().ReloadInputColumns(dialog.ConnectionParams);
        }

        private void validateMappingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ValidateMapping();
        }

        private void previewInputDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InputDataView();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ShowOptionsForm();
        }

        private void SynoLinMainForm_Shown(object sender, EventArgs e)
        {
            // Loads this configuration once the main window is first shown.
            CIBConfigurationHelper.LoadConfiguration();
        }

        /// <summary>
        /// With an active project, the form receives its post-processing flag, the active layer's
        /// feature validator, and the alphabetical display names of the positions in the Holdings
        /// and Securities layers. Without one, it gets a new RML4 feature validator and empty
        /// position lists. OK saves and applies the options.
        /// </summary>
        private void ShowOptionsForm()
        {
            var state = GetActiveMDIFormControllerState();
            bool activeProject = state != null;

            bool postProcessingEnabled = false;
            List<string> resultPositions = new List<string>();
            List<string> reportPositions = new List<string>();
            FeatureManager.FeatureValidator featureValidator = null;

            if (activeProject)
            {
                postProcessingEnabled = state.PostProcessingEnabled;
                featureValidator = this.GetActiveMDIForm().LayerManager.ActiveLayer.FeatureValidator;
                resultPositions = this.GetActiveMDIForm().LayerManager.GetStateLayerByType(Data.Enums.LayerType.Holdings).RMLSchemaData.RMLSchemaConfiguration.GetAvailablePositionsAlphabetically().Select(o => o.DisplayedPositionName).ToList();
                reportPositions = this.GetActiveMDIForm().LayerManager.GetStateLayerByType(Data.Enums.LayerType.Securities).RMLSchemaData.RMLSchemaConfiguration.GetAvailablePositionsAlphabetically().Select(o => o.DisplayedPositionName).ToList();
            }
            else
            {
                using (new HourGlassHelper())
                {
                    featureValidator = new FeatureManager.FeatureValidator(FeatureManager.FeatureSet.RML4);
                }
            }

            OptionsForm optionsForm = new OptionsForm(activeProject, postProcessingEnabled, featureValidator, resultPositions, reportPositions);

            if (optionsForm.ShowDialog() == DialogResult.OK)
            {
                this.SaveAndRefreshOptions(optionsForm.PostProcessingEnabled);
            }
        }

        private void SaveAndRefreshOptions(bool enablePostProcessing)
        {
            // The restart notice appears before anything is saved, and the configuration is saved
            // even when no project is open.
            MessageBox.Show("You have to restart the application to take new Map Editor options into account.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            using (new HourGlassHelper())
            {
                RSTranslatorConfiguration.Instance.SaveConfigurations();
                RSTranslatorControllerState state = GetActiveMDIFormControllerState();
                if (state == null)
                {
                    return;
                }

                if (state.PostProcessingEnabled != enablePostProcessing)
                {
                    // We need to remember state before changing post-processing flag, because currently mapping tree
                    // depends of it.
                    state.RememberCurrentUndoRedoState(this.GetActiveMDIForm().LayerManager.ActiveLayer);
                    state.PostProcessingEnabled = enablePostProcessing;
                }
            }
        }

        /// <summary>
        /// Only file drops are accepted, and they are shown with the copy cursor.
        /// </summary>
        private void SynoLinMainForm_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        private void SynoLinMainForm_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // Only the first dropped file is considered.
                Array a = (Array)e.Data.GetData(DataFormats.FileDrop);
                string filePath = a.GetValue(0).ToString();

                // String comparison is ordinal and case-sensitive, so "Alpha.SOLRETOR4" is ignored. Any
                // failure during the drop is swallowed without a message.
                if (Path.GetExtension(filePath) != PROJECTFILE_EXTENSION)
                    return;

                if (a != null)
                {
                    LoadFromFile(filePath);
                }
            }
            catch (Exception)
            {
                // Just eat it.
            }
        }
        #region Files care

        protected string GetIntermediateFilePath()
        {
            // Defaults to the project name with the "xml" extension beside the project file. The
            // report path below uses "docx" in the same way.
            return GetOrCreateFilePath(GetActiveMDIFormControllerConfiguration().IntermediateFilePath, "xml");
        }

        protected string GetReportFilePath()
        {
            return GetOrCreateFilePath(GetActiveMDIFormControllerConfiguration().ReportFilePath, "docx");
        }

        /// <summary>
        /// Sets the results path only when it is empty, using the "rml" extension. For example,
        /// C:\Maps\Alpha.solretor4 gives C:\Maps\Alpha.rml. A path that is already set is kept.
        /// </summary>
        protected void SetResultsFilePath()
        {
            CommonEnvironmentSettings configuration = GetActiveMDIFormControllerConfiguration();
            string resultFilePath = GetOrCreateFilePath(configuration.ResultsFilePath, "rml");
            if (String.IsNullOrEmpty(configuration.ResultsFilePath))
                configuration.ResultsFilePath = GetOrCreateFilePath(configuration.ResultsFilePath, "rml");
        }

        /// <summary>
        /// Returns baseFilePath unchanged when it is non-empty. Otherwise it builds the name from
        /// the project file: MappingFileName C:\Maps\Alpha.solretor4 with "xml" gives C:\Maps\Alpha.xml.
        /// This requires a saved project, because MappingFileName must be set.
        /// </summary>
        protected string GetOrCreateFilePath(string baseFilePath, string extension)
        {
            if (!String.IsNullOrEmpty(baseFilePath))
                return baseFilePath;

            var mappingFilePath = GetActiveMDIFormControllerState().MappingFileName;
            var directoryPath = Path.GetDirectoryName(mappingFilePath);

            return string.Format("{0}\\{1}.{2}", directoryPath, Path.GetFileNameWithoutExtension(mappingFilePath), extension);
        }

        #endregion

        #region MenuStrip Edit events

        private void editToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // Refreshes the Edit items just before the menu opens, so they reflect the current
            // selection in the active child.
            UpdateCopyPasteExportMenuItemsEnabled();
        }

        private void copyMappingRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var form = GetActiveMDIForm();
            if (form != null)
            {
                form.CopyMappingRule();
                // Refreshed after copying so Paste becomes available at once.
                this.UpdateCopyPasteExportMenuItemsEnabled();
            }
        }

        private void pasteMappingRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var form = GetActiveMDIForm();
            // The paste condition is checked again at click time, because the enabled state is
            // refreshed only at certain moments.
            if (form != null && this.CanPasteMappingRule())
            {
                form.PasteMappingRule();
            }
        }

        private bool CanCopyMappingRule()
        {
            var form = GetActiveMDIForm();
            return form != null && form.CanCopyMappingRule();
        }

        private bool CanPasteMappingRule()
        {
            var form = GetActiveMDIForm();
            return form != null && form.CanPasteMappingRule();
        }

        private void UpdateCopyPasteExportMenuItemsEnabled()
        {
            // Fill with Defaults and Export follow the same condition as Copy. Import needs only
            // an active project child.
            this.copyMappingRuleToolStripMenuItem.Enabled = this.CanCopyMappingRule();
            this.fillMappingRuleByDefaultsToolStripMenuItem.Enabled = this.CanCopyMappingRule();
            this.pasteMappingRuleToolStripMenuItem.Enabled = this.CanPasteMappingRule();
            this.exportMappingRuleToolStripMenuItem.Enabled = this.CanCopyMappingRule();
            this.importMappingRuleToolStripMenuItem.Enabled = this.GetActiveMDIForm() != null;
        }

        /// <summary>
        /// Refreshes active data source (re-reads occurences count in each column used in translation).
        /// </summary>

        private void recalculateCountsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Asks the active child to recount how often each column is used. It does nothing when
            // no child is active.
            SynoLinMDIChildForm form = GetActiveMDIForm();
            if (form != null)
            {
                form.RecalculateColumnsUsageCount();
            }
        }

        private void refreshDataSourceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reloads the active child's input columns from its current connection.
            SynoLinMDIChildForm form = GetActiveMDIForm();
            if (form != null)
            {
                form.ReloadInputColumns();
            }
        }

        /// <summary>
        /// Imports rule from external rule file.
        /// </summary>

        private void importMappingRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The active child performs the import.
            SynoLinMDIChildForm form = GetActiveMDIForm();
            if (form != null)
            {
                form.ImportMappingRule();
            }
        }

        /// <summary>
        /// Exports selected rule to disk.
        /// </summary>

        private void exportMappingRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Export runs only when a rule could be copied, which is the same test that enables
            // the menu item.
            if (this.CanCopyMappingRule())
            {
                GetActiveMDIForm().ExportMappingRule();
            }
        }

        #endregion

        private void updateProjectVersionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog is owned by this window. On OK, a new version is recorded for the active
            // layer with the entered description and the user name from the configuration.
            UpdateProjVersionDialog dialog = new UpdateProjVersionDialog(this.GetActiveMDIFormControllerState());
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                this.GetActiveMDIFormControllerState().UpdateProjectVersion(
                    GetActiveMDIForm().LayerManager.ActiveLayer, dialog.Description, RSTranslatorConfiguration.Instance.UserName);
            }
        }

        private void solreTorProjectVersionsLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the active project's version log in a modal window.
            ProjVersionsLogForm form = new ProjVersionsLogForm(this.GetActiveMDIFormControllerState().GetProjectVersionsLog());
            form.ShowDialog();
        }

        /// <summary>
        /// Fills selected mapping rule by default values.
        /// </summary>

        private void fillMappingRuleByDefaultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The active child fills its active position with default values.
            SynoLinMDIChildForm form = GetActiveMDIForm();
            if (form != null)
            {
                form.FillActivePositionWithDefaults();
            }
        }
    }
}
