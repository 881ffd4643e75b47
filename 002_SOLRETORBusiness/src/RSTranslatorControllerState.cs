namespace SOLRETOR.Business
{
    using SOLRETOR.Business.EnvironmentSettings;
    using SOLRETOR.Business.OutputFileGeneration;
    using SOLRETOR.Business.Reporting;
    using SOLRETOR.Common.Helpers;
    using SOLRETOR.Data;
    using SOLRETOR.Data.Enums;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using SOLRETOR.FeatureManager;

    /// <summary>
    ///     Manage states of main form
    /// </summary>
    public class RSTranslatorControllerState
    {
        /// <summary>
        ///     Version of the mapping file layout - RML 3.x.
        /// </summary>
        public const MappingFileFormatVersionID RML3_MAPPING_VERSION_ID = MappingFileFormatVersionID.Default;

        /// <summary>
        ///     Version of the mapping file layout - RML 4.x.
        /// </summary>
        public const MappingFileFormatVersionID RML4_MAPPING_VERSION_ID = MappingFileFormatVersionID.Version_1;

        /// <summary>
        ///     Name of root xml element for SOLRETOR project.
        /// </summary>
        public const string XML_ROOT_ELEMENT_NAME = "RSTranslatorProject";

        /// <summary>
        ///     Name of root xml element for SOLRETOR header.
        /// </summary>
        public const string XML_HEADER_ELEMENT_NAME = "Header";

        /// <summary>
        ///     Name of root xml element for SOLRETOR body.
        /// </summary>
        public const string XML_BODY_ELEMENT_NAME = "Body";

        /// <summary>
        ///     Name of root xml element for SOLRETOR layout.
        /// </summary>
        public const string XML_LAYOUT_ELEMENT_NAME = "Layout";

        #region Constants

        /// <summary>
        ///     Default Filter Operation value
        /// </summary>
        private const string DEFAULT_FILTER_OPERATION = "==";

        /// <summary>
        ///     Constant Mapping type
        /// </summary>
        private const string CONSTANT = "constant";

        /// <summary>
        ///     Expression Mapping type
        /// </summary>
        private const string EXPRESSION = "expression";

        /// <summary>
        ///     Default Rule Name of Not Existing Filter Expression.
        /// </summary>
        private const string FILTER_EXPRESSION_DEFAULT_RULE_NAME = "Default Rule";

        /// <summary>
        ///     Default Rule Type of Not Existing Filter Expression.
        /// </summary>
        private const string FILTER_EXPRESSION_DEFAULT_RULE_TYPE = "AND";

        /// <summary>
        ///     customBucketValue
        /// </summary>
        private const string CUSTOM_BUCKET_VALUE = "customBucketValue";

        /// <summary>
        ///     customDimensionName
        /// </summary>
        private const string CUSTOM_DIMENSION_NAME = "customDimensionName";

        #endregion

        /// <summary>
        ///     Gets or sets project name.
        /// </summary>
        public string ProjectName
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets mapping file name.
        /// </summary>
        public string MappingFileName
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets header of loaded mapping file
        /// </summary>
        public RSTranslatorMappingFileHeader FileHeader
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets state controller.
        /// </summary>
        public RSTranslatorControllerStateDO StateDO
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets state common configuration data.
        /// </summary>
        public CommonEnvironmentSettings CommonStateConfiguration
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets state controller undo/redo manager.
        /// </summary>
        public RSTranslatorUndoRedoManager UndoRedoManager
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets progressive loader.
        /// </summary>
        public SOLRETOR.Business.LoadSave.RSTranslatorProgressiveLoader ProgressiveLoader
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets or sets the value indicating if the Project has Unsaved changes.
        /// </summary>
        public bool IsDirty
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets mapping validator.
        /// </summary>
        public SOLRETOR.Business.MappingValidation.MappingValidator MappingValidator
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets or sets synchronizer.
        /// </summary>
        public SOLRETOR.Business.Synchronization.RSTranslatorSynchronizer Synchronizer
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets or sets the layout Xml found in the .rml file
        /// </summary>
        public string LayoutConfiguration { get; set; }

        /// <summary>
        ///     Gets or sets user defined comments for Mapping File
        /// </summary>
        public string UserCommentForMapFile { get; set; }

        /// <summary>
        ///     Gets Global Custom Buckets Controller
        /// </summary>
        public SOLRETOR.Business.GlobalCustomBuckets.GlobalCustomBucketsController CustomBucketsController { get; private set; }

        public ReportingProxy ReportingProxy { get; private set; }

        /// <summary>
        ///     Gets EnvironmentManager.
        /// </summary>
        public EnvironmentManager EnvironmentManager
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether post processing rules enabled
        /// </summary>
        public bool PostProcessingEnabled
        {
            get
            {
                return this.FileHeader.EnablePostProcessingRules;
            }

            set
            {
                // Only a real change marks the project dirty and notifies views.
                if (this.FileHeader.EnablePostProcessingRules != value)
                {
                    this.FileHeader.EnablePostProcessingRules = value;
                    this.IsDirty = true;
                    this.NotifyProjectStateChanged();
                }
            }
        }

        /// <summary>
        ///     Columns List Update Event
        /// </summary>
        public event RSTranslatorControllerStateEvents.SourceColumnsListChangedHanlder OnColumnsListChanged;

        /// <summary>
        ///     Positions List Update Event
        /// </summary>
        public event RSTranslatorControllerStateEvents.PositionsListChangedHanlder OnPositionsListChanged;

        /// <summary>
        ///     Event about list item changed.
        /// </summary>
        public event RSTranslatorControllerStateEvents.PositionsListItemChangedHanlder OnPositionsListItemChanged;

        /// <summary>
        ///     Event about FTFilters record changing
        /// </summary>
        public event RSTranslatorControllerStateEvents.FilteringListItemChangedHandler OnFilteringListItemChanged;

        /// <summary>
        ///     Event about new FTFilters record
        /// </summary>
        public event RSTranslatorControllerStateEvents.FilteringListChangedHandler OnFilteringListChanged;

        /// <summary>
        ///     Event about Mapping Tree changed.
        /// </summary>
        public event RSTranslatorControllerStateEvents.MappingTreeChangedHandler OnMappingTreeChanged;

        /// <summary>
        ///     Event about Mapping Item changed.
        /// </summary>
        public event RSTranslatorControllerStateEvents.MappingTreeItemMappingChangedHandler OnMappingTreeItemMappingChanged;

        /// <summary>
        ///     Event about active Tree Item changed.
        /// </summary>
        public event RSTranslatorControllerStateEvents.ActiveMappingTreeItemChangedHandler OnActiveMappingTreeItemChanged;

        /// <summary>
        ///     Event about Undo/Redo availability
        /// </summary>
        public event RSTranslatorControllerStateEvents.UndoRedoAvailabilityChangedHandler OnUndoRedoAvailabilityChanged;

        /// <summary>
        ///     Event about Mapping options changed.
        /// </summary>
        public event RSTranslatorControllerStateEvents.ProjectStateChangedHandler OnProjectStateChanged;

        /// <summary>
        ///     Event about Output File parameters changed.
        /// </summary>
        public event EventHandler OnOutputFileConditionsChanged;

        /// <summary>
        ///     Event about filter expression changed.
        /// </summary>
        public event RSTranslatorControllerStateEvents.FilterExpressionChangedHandler OnFilterExpressionChanged;

        /// <summary>
        ///     Event about filter expression list changed.
        /// </summary>
        public event RSTranslatorControllerStateEvents.FilterExpressionListChangedHandler OnFilterExpressionListChanged;

        /// <summary>
        ///     Event about custom buckets tree items mapping changed.
        /// </summary>
        public event RSTranslatorControllerStateEvents.CustomBucketsItemTreeMappingChangedHandler OnCustomBucketsTreeItemMappingChanged;

        /// <summary>
        ///     Event about GlobalFilters tree items mapping changed.
        /// </summary>
        public event RSTranslatorControllerStateEvents.GlobalFiltersMappingChangedHandler OnGlobalFiltersMappingChanged;

        /// <summary>
        ///     Event about calculated fields changed.
        /// </summary>
        public event RSTranslatorControllerStateEvents.CalculatedFieldsChangedHandler OnCalculatedFieldsChanged;

        /// <summary>
        ///     Event about lookup rules changed.
        /// </summary>
        public event RSTranslatorControllerStateEvents.CalculatedFieldsChangedHandler OnLookUpRulesChanged;

        /// <summary>
        ///     Event about post process rules changed.
        /// </summary>
        public event EventHandler OnPostProcessRulesChanged;

        /// <summary>
        ///     Event about Input Data Source changed.
        /// </summary>
        public event EventHandler OnOutputFilesChanged;

        /// <summary>
        ///     Event that new Translation process was started.
        /// </summary>
        public event EventHandler OnTranslationProcessStarted;

        /// <summary>
        ///     Event that new message receiced from tranlation thread.
        /// </summary>
        public event RSTranslatorControllerStateEvents.TranslationProcessHandler OnTranslationProcessMessageReceived;

        /// <summary>
        ///     Initializes a new instance of the RSTranslatorControllerState class.
        ///     MUST BE CREATED IN MAIN THREAD.
        /// </summary>
        public RSTranslatorControllerState()
        {
            // FileHeader is created first, because PostProcessingEnabled reads it and would fail
            // without it.
            this.FileHeader = new RSTranslatorMappingFileHeader();
            this.StateDO = new RSTranslatorControllerStateDO();
            this.UndoRedoManager = new RSTranslatorUndoRedoManager();
            this.ProgressiveLoader = new SOLRETOR.Business.LoadSave.RSTranslatorProgressiveLoader();
            this.MappingValidator = new SOLRETOR.Business.MappingValidation.MappingValidator();
            this.Synchronizer = new SOLRETOR.Business.Synchronization.RSTranslatorSynchronizer();
            this.CustomBucketsController = new SOLRETOR.Business.GlobalCustomBuckets.GlobalCustomBucketsController();
            this.ReportingProxy = new ReportingProxy();
            this.EnvironmentManager = new EnvironmentManager();
            // The common settings take the same environment manager created on the line above.
            this.CommonStateConfiguration = new CommonEnvironmentSettings(this.EnvironmentManager);
            // The default comment comes from the Holdings layer's configuration.
            this.UserCommentForMapFile = SOLRETOR.Business.Configuration.RSTranslatorConfiguration.Instance[LayerType.Holdings].UserCommentForMapFile;
        }

        /// <summary>
        ///     Notify all views that load is processed.
        ///     Should be called after progressive load only.
        /// </summary>
        public void MarkAsDirtyAndNotifyInputColumnsChanged()
        {
            this.IsDirty = true;
            this.NotifyMappingTreeChanged(true);
            this.NotifyOutputFileDataChanged();
            this.NotifyFilteringListChanged();
            this.NotifySourceColumnsListChanged();
            this.NotifyProjectStateChanged();
        }

        /// <summary>
        ///     Notifies all views that output file data has changed.
        /// </summary>
        public void RefreshOutputFile()
        {
            this.NotifyOutputFileDataChanged();
        }

        /// <summary>
        ///     Loads mapping file.
        /// </summary>
        /// <param name="mappingFileName">File name of mapping.</param>
        /// <param name="layerManager">Manager of all layers</param>
        /// <returns>Returns true if load has been successfully. Otherwise returns false.</returns>
        /// <exception cref="ExceedingAllowableParamException">Thrown when allowable length of source name is exceede.</exception>
        public bool LoadMapping(string mappingFileName, RSTranslatorLayerManager layerManager)
        {
            // Both state and layers are cleared before loading, so a failed load leaves an empty
            // project rather than a partly loaded one.
            this.CleanupCurrentState();
            layerManager.CleanupCurrentState();

            this.MappingFileName = mappingFileName;

            if (!this.ProgressiveLoader.Load(this, layerManager))
            {
                return false;
            }

            foreach (SOLRETOR.Business.StateLayers.StateLayer stateLayer in layerManager)
            {
                // Default custom buckets are added after the load, so every layer has them even if
                // the file did not.
                this.CustomBucketsController.AddDefaultCustomBuckets(stateLayer);
            }

            this.NotifyNewMappingCreated();
            this.NotifyProjectStateChanged();
            return true;
        }

        /// <summary>
        ///     Saves current project to the existing file.
        /// </summary>
        /// <param name="layerManager">Manager of all layers</param>
        /// <returns>Returns true if save is successfull, otherwise - false.</returns>
        public bool SaveMapping(RSTranslatorLayerManager layerManager)
        {
            return this.SaveMappingAs(this.MappingFileName, layerManager);
        }

        /// <summary>
        ///     Saves current project to the file.
        /// </summary>
        /// <param name="newMappingFileName">File name which will be used to save current mapping project.</param>
        /// <param name="isSavedFromProject">True if saved as project, false if saved for external (Report or Export) purposes</param>
        /// <param name="layerManager">Manager of all layers</param>
        /// <returns>Returns true if save is successfull, otherwise - false.</returns>
        public bool SaveMappingAs(string newMappingFileName, bool isSavedFromProject, RSTranslatorLayerManager layerManager)
        {
            // A fresh header is built for every save. Its version is always RML4, and its project
            // name always comes from the target file name, whatever the loaded header held.
            var mappingFileHeader = new RSTranslatorMappingFileHeader();
            mappingFileHeader.FileVersionID = RML4_MAPPING_VERSION_ID;
            mappingFileHeader.ProjectName = System.IO.Path.GetFileNameWithoutExtension(newMappingFileName);
            // Reading PostProcessingEnabled goes through FileHeader, so the flag is copied only
            // when a loaded header exists.
            if (this.FileHeader != null)
            {
                mappingFileHeader.EnablePostProcessingRules = this.PostProcessingEnabled;
            }

            foreach (SOLRETOR.Business.StateLayers.StateLayer stateLayer in layerManager)
            {
                mappingFileHeader.SetConfigurationVersionByLayerType(stateLayer.LayerType, stateLayer.GetCurrentConfigurationVersion());
                // This runs before anything is written, because the relative-path conversion
                // changes each layer's connection string and the saved environment has to carry
                // the converted value.
                this.ConvertConnectionStringToRelativeForm(stateLayer, newMappingFileName);
            }

            // Project versions are copied last, after the per-layer configuration versions, so the
            // saved header keeps the version history of the loaded project.
            mappingFileHeader.ImportProjectVersions(this.FileHeader);

            var loadSaveController = SOLRETOR.Business.LoadSave.LoadSaveMappingControllerFactory.Instance.CreateLoadSaveController(mappingFileHeader.FileVersionID);
            using (var xmlStorage = new XmlHelper.StorageController(newMappingFileName, XML_ROOT_ELEMENT_NAME))
            {
                var memoryStream = new System.IO.MemoryStream();

                mappingFileHeader.SaveToStream(memoryStream);
                // GetBuffer returns the whole internal array, which is usually longer than the
                // data written, so only the first Length bytes are decoded; decoding the full
                // buffer would append trailing zero bytes to the header section.
                xmlStorage.SetSectionValue("/" + XML_ROOT_ELEMENT_NAME + "/" + XML_HEADER_ELEMENT_NAME, Encoding.UTF8.GetString(memoryStream.GetBuffer(), 0, (int)memoryStream.Length));
                // Truncating the stream here lets the same buffer be reused for the body. Without
                // it, the body text would follow the header bytes and both would end up in the
                // body section.
                memoryStream.SetLength(0);

                // The environment is written before the mapping body, and both go through the
                // controller chosen by the RML4 version ID set above, not by the version the
                // project was loaded with.
                loadSaveController.SaveEnvironment(newMappingFileName, this);
                loadSaveController.SaveMapping(memoryStream, this);

                // Same rule as the header: only the first Length bytes of the reused buffer hold
                // the body, so the decode stops there.
                xmlStorage.SetSectionValue("/" + XML_ROOT_ELEMENT_NAME + "/" + XML_BODY_ELEMENT_NAME, Encoding.UTF8.GetString(memoryStream.GetBuffer(), 0, (int)memoryStream.Length));

                // A null layout leaves the Layout section unwritten, so projects with no layout
                // still save without one.
                if (this.LayoutConfiguration != null)
                {
                    xmlStorage.SetSectionValue("/" + XML_ROOT_ELEMENT_NAME + "/" + XML_LAYOUT_ELEMENT_NAME, this.LayoutConfiguration);
                }

                // Only a real project save clears the dirty flag and renames the project. Report
                // or export saves write the same file layout but leave the current file name,
                // project name and unsaved state alone.
                if (isSavedFromProject)
                {
                    this.IsDirty = false;
                    this.MappingFileName = newMappingFileName;
                    this.ProjectName = System.IO.Path.GetFileNameWithoutExtension(newMappingFileName);
                    this.NotifyProjectStateChanged();
                }
            }

            return true;
        }

        /// <summary>
        ///     Saves current project to the new file.
        /// </summary>
        /// <param name="mappingFileName">File name which will be used to save current mapping project.</param>
        /// <param name="layerManager">Manager of all layers</param>
        /// <returns>Returns true if save is successfull, otherwise - false.</returns>
        public bool SaveMappingAs(string mappingFileName, RSTranslatorLayerManager layerManager)
        {
            return this.SaveMappingAs(mappingFileName, true, layerManager);
        }

        /// <summary>
        ///     Gets configuration version of the project for the given layer type.
        /// </summary>
        /// <returns>Returns configuration version stored in the project header.</returns>
        /// <param name="layerType">File type.</param>
        public int GetProjectConfigurationVersionByType(LayerType layerType)
        {
            return this.FileHeader.GetConfigurationVersionByLayerType(layerType);
        }

        /// <summary>
        ///     Sets configuration version of the project for the given layer type.
        /// </summary>
        /// <param name="layerType">File type.</param>
        /// <param name="newVersion"> newest version, set to project</param>
        public void UpdateProjectConfigurationVersionToCurrentByType(LayerType layerType, int newVersion)
        {
            this.FileHeader.SetConfigurationVersionByLayerType(layerType, newVersion);
        }

        /// <summary>
        ///     Updates header of the loaded output format mapping file by adding new project version.
        /// </summary>
        /// <param name="layer"> current layer</param>
        /// <param name="description">descriprion of the version</param>
        /// <param name="userName">user name</param>
        public void UpdateProjectVersion(SOLRETOR.Business.StateLayers.StateLayer layer, string description, string userName)
        {
            this.RememberCurrentUndoRedoState(layer);
            this.FileHeader.AddNewProjectVersion(description, userName);
            this.NotifyProjectStateChanged();
        }

        /// <summary>
        ///     Gets List of Project Versions
        /// </summary>
        /// <returns>List of Project Versions, ordered by Version ID</returns>
        public List<ProjectVersionDescriptor> GetProjectVersionsLog()
        {
            return this.FileHeader.GetListOfProjectVersions();
        }

        /// <summary>
        ///    Gets Last Project Version.
        /// </summary>
        /// <returns>Last Project Version, or Null.</returns>
        public ProjectVersionDescriptor GetLastProjectVersion()
        {
            return this.FileHeader.GetLastProjectVersion();
        }

        /// <summary>
        ///     Validates current mapping output and input.
        /// </summary>
        /// <param name="layerManager">Project's layer manager</param>
        public void ValidateMapping(RSTranslatorLayerManager layerManager)
        {
            this.MappingValidator.Validate(this, layerManager);
        }

        public void ValidateMapping(RSTranslatorLayerManager layerManager, LayerType layer, int workingPositionID)
        {
            this.MappingValidator.Validate(this, layerManager, layer, workingPositionID);
        }

        public void ValidateMapping(RSTranslatorLayerManager layerManager, LayerType layer)
        {
            this.MappingValidator.Validate(this, layerManager, layer, null);
        }

        /// <summary>
        ///     Adds new position to the state.
        /// </summary>
        /// <param name="stateLayer">State layer.</param>
        /// <param name="positionType">Type of the position</param>
        /// <param name="description">Description of new position.</param>
        /// <param name="isChecked">Indicates IsChecked flag for new position.</param>
        /// <param name="processingType">Type of the position</param>
        /// <param name="positionInDataGrid">Position in data grid</param>
        public void AddPosition(
                                SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                PositionType positionType,
                                string description,
                                bool isChecked,
                                ProcessingType processingType,
                                int positionInDataGrid)
        {
            // The undo state is saved before anything is added, so one undo removes the whole
            // position together with its tree and default filter.
            this.RememberCurrentUndoRedoState(stateLayer);

            int stateLayerType = (int)stateLayer.LayerType;

            // Add new Position
            RSTranslatorControllerStateDO.WorkingPositionsRow newWorkingPosition =
                this.StateDO.WorkingPositions.AddWorkingPositionsRow(stateLayerType, positionType.TypeID, description, isChecked, (int)processingType, positionInDataGrid);
            // The position row is committed first, so that it has its ID before tree items refer
            // to it.
            this.StateDO.WorkingPositions.AcceptChanges();
            var rmlSchemaData = stateLayer.RMLSchemaData;

            // Create Position's Tree Structure
            foreach (SOLRETOR.Data.RMLPositionTreeNode row in this.GetRMLTreeNodesByPositionType(rmlSchemaData, positionType))
            {
                var newTreeItem = this.StateDO.MappingTreeItems.NewMappingTreeItemsRow();
                newTreeItem.LayerType = stateLayerType;
                // Every node starts as Constant. CopyAdditionalTreeItemParameters may switch it to
                // Expression from the schema type.
                newTreeItem.TreeItemMappingType = (int)PositionDataTreeItemMappingType.Constant;
                newTreeItem.WorkingPositionID = newWorkingPosition.ID;
                newTreeItem.ID = row.ID;
                newTreeItem.RMLSchemaItemID = row.ID;
                newTreeItem.RelativePositionInTree = row.RelativePositionForThisLevel;

                newTreeItem.IsVisible = row.IsVisible;
                newTreeItem.HasDependencyRule = row.HasDependencyRule;
                newTreeItem.ValidationLevel = (int)row.ValidationLevel;
                newTreeItem.TreeItemName = row.NodeType;
                newTreeItem.TreeItemDisplayName = row.GetDisplayNameForMappingTree();

                if (row.ParentID.HasValue)
                {
                    newTreeItem.ParentID = row.ParentID.Value;
                    newTreeItem.RMLSchemaParentID = row.ParentID.Value;
                }
                else
                {
                    newTreeItem.SetParentIDNull();
                    newTreeItem.SetRMLSchemaParentIDNull();
                }

                // The schema parameters are copied before the value check below. They also copy
                // TreeItemValue, so an empty schema value is then reset to null.
                this.CopyAdditionalTreeItemParameters(row, newTreeItem);

                if (string.IsNullOrEmpty(row.TreeItemValue))
                {
                    newTreeItem.SetTreeItemValueNull();
                }

                newTreeItem.SetInputDatasetColumnIDNull();
                newTreeItem.TalsaVelRecommended = row.TalsaVelRecommended;
                newTreeItem.TestModeConstant = row.TestModeConstant;

                this.StateDO.MappingTreeItems.AddMappingTreeItemsRow(newTreeItem);
            }

            // Unary group membership depends on XSLT paths, so it is worked out only after the
            // whole tree exists.
            this.RecalculateUnaryGroups(stateLayer, newWorkingPosition.ID);

            // The new position must be active before the default filter is added, because
            // AddFilterExpression attaches it to the active position.
            stateLayer.SetActivePositionID(newWorkingPosition.ID, false);

            // Add new default Filter Expression
            this.AddFilterExpression(stateLayer, FILTER_EXPRESSION_DEFAULT_RULE_NAME, FILTER_EXPRESSION_DEFAULT_RULE_TYPE, null, false, false, false);
            this.NotifyProjectStateChanged();
            this.NotifyPositionsListChanged();
            this.NotifyFilterExpressionListChanged();
        }

        /// <summary>
        ///     Updates position in state.
        /// </summary>
        /// <param name="stateLayer">State layer.</param>
        /// <param name="positionID">Id of the position.</param>
        /// <param name="description">Description to be set.</param>
        /// <param name="isChecked">Indicates IsChecked flag to be set.</param>
        /// <param name="processingType">Type of the position</param>
        public void UpdatePosition(
                                    SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                    int positionID,
                                    string description,
                                    bool isChecked,
                                    ProcessingType processingType)
        {
            this.RememberCurrentUndoRedoState(stateLayer);
            var posRow = stateLayer.GetPositionByID(positionID);

            posRow.Description = description;
            posRow.IsChecked = isChecked;
            posRow.ProcessingType = (int)processingType;
            this.StateDO.WorkingPositions.AcceptChanges();
            this.OnPositionsListItemChanged(posRow);
        }

        /// <summary>
        ///     Deletes position from the state.
        /// </summary>
        /// <param name="stateLayer">Layer where position will be delete.</param>
        /// <param name="positionID">Id of the position to be deleted.</param>
        public void DeletePosition(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int positionID)
        {
            var position = stateLayer.GetPositionByID(positionID);

            // Only rows that belong to the table are removed, so a second delete of the same
            // position is ignored and adds no undo step.
            if (this.StateDO.WorkingPositions.Contains(position))
            {
                this.RememberCurrentUndoRedoState(stateLayer);

                this.StateDO.WorkingPositions.RemoveWorkingPositionsRow(position);

                // Delete also deleted item's Filter Expressions.
                foreach (
                        var filterExpression in
                            this.StateDO.FilterExpressions.Where(o => !o.IsWorkingPositionIDNull() && o.WorkingPositionID == positionID).ToList())
                {
                    // If this expression isn't deleted, then delete it.
                    if (filterExpression.RowState != System.Data.DataRowState.Detached &&
                        filterExpression.RowState != System.Data.DataRowState.Deleted)
                    {
                        // Removed without an undo step of its own, so the position delete stays one
                        // step; IDs are resolved through the active position.
                        this.DeleteFilterExpressionRecursive(stateLayer, filterExpression.ID, false);
                    }
                }

                this.NotifyProjectStateChanged();
                this.NotifyPositionsListChanged();
            }
        }

        /// <summary>
        ///     Updates IsChecked field for all positions in state.
        /// </summary>
        /// <param name="stateLayer">State layer where positions should be updated.</param>
        /// <param name="checkedState">Everything is checked?</param>
        public void UpdateAllPositionsChecked(SOLRETOR.Business.StateLayers.StateLayer stateLayer, bool checkedState)
        {
            this.RememberCurrentUndoRedoState(stateLayer);

            foreach (RSTranslatorControllerStateDO.WorkingPositionsRow posRow in stateLayer.GetPositions())
            {
                posRow.IsChecked = checkedState;
            }

            this.StateDO.WorkingPositions.AcceptChanges();
            this.OnPositionsListChanged();
        }

        /// <summary>
        ///     Notifies all views that paste operation is done.
        /// </summary>
        public void NotifyPositionPasted()
        {
            this.NotifyProjectStateChanged();
            this.NotifyPositionsListChanged();
            this.NotifyFilteringListChanged();
            this.NotifyFilterExpressionListChanged();
            this.NotifyActivePositionUpdated(true);
            this.NotifyCalculatedFieldsChanged();
            this.NotifyLookUpRulesChanged();
        }

        /// <summary>
        ///     Adds filter expression row.
        /// </summary>
        /// <param name="stateLayer">Layer where filter expression will be added.</param>
        /// <param name="ruleName">Rule Name value.</param>
        /// <param name="ruleType">Rule Type value.</param>
        /// <param name="parentItemID">Parent item ID.</param>
        /// <param name="needNotify">Indicates if notification to UI is needed.</param>
        /// <param name="needRememberUndoState">Indicates if state should be remembered for Undo/Redo.</param>
        /// <param name="forGlobalFilter"> Global Filter or Position</param>
        public void AddFilterExpression(
                                        SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                        string ruleName,
                                        string ruleType,
                                        int? parentItemID,
                                        bool needNotify,
                                        bool needRememberUndoState,
                                        bool forGlobalFilter)
        {
            RSTranslatorControllerStateDO.WorkingPositionsRow workingPosition = null;
            // Position filters need an active position; without one the call does nothing.
            if (forGlobalFilter == false)
            {
                workingPosition = stateLayer.GetPositionByID(stateLayer.ActivePositionID);
                if (workingPosition == null)
                {
                    return;
                }
            }

            // Creating a position passes false here, because AddPosition has already saved the
            // undo state.
            if (needRememberUndoState)
            {
                this.RememberCurrentUndoRedoState(stateLayer);
            }

            var newFilterExpressionRow = this.StateDO.FilterExpressions.NewFilterExpressionsRow();

            if (parentItemID.HasValue)
            {
                newFilterExpressionRow.GroupParentID = parentItemID.Value;
            }
            else
            {
                newFilterExpressionRow.SetGroupParentIDNull();
            }

            newFilterExpressionRow.LayerType = (int)stateLayer.LayerType;
            newFilterExpressionRow.RuleName = ruleName;
            newFilterExpressionRow.RuleType = ruleType;

            if (forGlobalFilter)
            {
                newFilterExpressionRow.SetWorkingPositionIDNull();
            }
            else
            {
                newFilterExpressionRow.WorkingPositionID = workingPosition.ID;
            }

            this.StateDO.FilterExpressions.AddFilterExpressionsRow(newFilterExpressionRow);

            // With notification on, the new rule's siblings switch to its rule type and each
            // changed rule is repainted, followed by the parent group.
            if (needNotify)
            {
                // Update Rule Type for all siblings
                List<RSTranslatorControllerStateDO.FilterExpressionsRow> notificationList = new List<RSTranslatorControllerStateDO.FilterExpressionsRow>();
                notificationList.Add(newFilterExpressionRow);
                this.NotifyFilterExpressionChanged(newFilterExpressionRow);
                this.UpdateRuleTypeForSiblings(stateLayer, newFilterExpressionRow, ruleType, notificationList, forGlobalFilter);
                this.NotifyFilterExpressionListChanged(notificationList);
                if (parentItemID.HasValue)
                {
                    RSTranslatorControllerStateDO.FilterExpressionsRow parentFilter = forGlobalFilter ?
                        stateLayer.GetGlobalFilterExpressionFromActiveWorkingPosition(parentItemID.Value) :
                        stateLayer.GetFilterExpressionFromActiveWorkingPosition(parentItemID.Value);
                    this.NotifyFilterExpressionChanged(parentFilter);
                }

                this.NotifyOutputFileDataChanged();
            }
        }

        /// <summary>
        ///     Updates existing filter expression.
        /// </summary>
        /// <param name="stateLayer">Layer where updating will be happen.</param>
        /// <param name="expression">Expression row.</param>
        /// <param name="ruleName">RuleName value.</param>
        /// <param name="ruleType">RuleType value.</param>
        /// <param name="forGlobalFilter"> Global Filter or Position</param>
        public void UpdateFilterExpression(
                                            SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                            RSTranslatorControllerStateDO.FilterExpressionsRow expression,
                                            string ruleName,
                                            string ruleType,
                                            bool forGlobalFilter)
        {
            this.RememberCurrentUndoRedoState(stateLayer);

            expression.RuleName = ruleName;
            expression.RuleType = ruleType;

            // Update Rule Type for all siblings
            List<RSTranslatorControllerStateDO.FilterExpressionsRow> notificationList = new List<RSTranslatorControllerStateDO.FilterExpressionsRow>();
            notificationList.Add(expression);
            this.UpdateRuleTypeForSiblings(stateLayer, expression, ruleType, notificationList, forGlobalFilter);
            this.NotifyFilterExpressionListChanged(notificationList);

            this.NotifyOutputFileDataChanged();
        }

        /// <summary>
        ///     Deletes filter expression.
        /// </summary>
        /// <param name="stateLayer">Layer where deleting will be happen.</param>
        /// <param name="filterExpressionID">ID of the filter expression to be deleted.</param>
        /// <param name="forGlobalFilter"> Global Filter or Position</param>
        public void DeleteFilterExpression(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int filterExpressionID, bool forGlobalFilter)
        {
            this.RememberCurrentUndoRedoState(stateLayer);
            this.DeleteFilterExpressionRecursive(stateLayer, filterExpressionID, forGlobalFilter);
            this.NotifyFilterExpressionListChanged();
        }

        /// <summary>
        ///     Creates default filter expression item.
        /// </summary>
        /// <param name="stateLayer">Layer where creating will be happen.</param>
        /// <param name="inputDataSetColumnID">ID of the input data set column.</param>
        /// <param name="inputDataSetColumnGroupID">Filter Expression ID</param>
        /// <param name="forGlobalFilter">Flag - should it be created for global filter.</param>
        public void CreateDefaultFilterExpressionItem(
                                                        SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                                        int inputDataSetColumnID,
                                                        int inputDataSetColumnGroupID,
                                                        bool forGlobalFilter)
        {
            this.AddFilterExpressionItem(
                                        stateLayer,
                                        inputDataSetColumnID,
                                        PositionDataFilterMappingType.InputColumn,
                                        string.Empty,
                                        string.Empty,
                                        true,
                                        inputDataSetColumnGroupID,
                                        forGlobalFilter);
        }

        /// <summary>
        /// Removes a constraint from the table's internal list.
        /// </summary>
        /// <param name="table">DataTable to remove the constraint.</param>
        /// <param name="name">Name of the constraint to remove.</param>
        /// <returns>Removed constraint or null if there's no constraint with the specified name.</returns>
        public System.Data.Constraint ExcludeConsraintFromTable(System.Data.DataTable table, string name)
        {
            // The indexer returns null for an unknown name, which this passes through unchanged.
            var foundConstraint = table.Constraints[name];
            if (foundConstraint != null)
            {
                table.Constraints.Remove(foundConstraint);
            }

            return foundConstraint;
        }

        /// <summary>
        ///     Adds new filter item to the current filter expression.
        /// </summary>
        /// <param name="stateLayer">Layer where adding will be happen.</param>
        /// <param name="inputDataSetColumnID">ID of the input data set column.</param>
        /// <param name="filterType">Filter type (Category/Value)</param>
        /// <param name="filterOperation">Comparision operator.</param>
        /// <param name="filterValue">Filter value.</param>
        /// <param name="needNotify">Indicates if notification should be sent.</param>
        /// <param name="filterExpressionID">Filter Expression ID</param>
        /// <param name="forGlobalFilter">Flag - should it be added to global filter.</param>
        public void AddFilterExpressionItem(
                                            SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                            int inputDataSetColumnID,
                                            PositionDataFilterMappingType filterType,
                                            string filterOperation,
                                            string filterValue,
                                            bool needNotify,
                                            int filterExpressionID,
                                            bool forGlobalFilter)
        {
            this.RememberCurrentUndoRedoState(stateLayer);

            // Items whose expression ID or type is null are excluded, so the type read below is
            // never null.
            var filterExpressions =
                (forGlobalFilter ? stateLayer.GetGlobalFilterExpressionItems() : stateLayer.GetFilterExpressionItems()).
                    Where(expressionItem => expressionItem.FilterExpressionID == filterExpressionID &&
                                            !expressionItem.IsFilterExpressionIDNull() && !expressionItem.IsFilterExpressionTypeNull());

            // Get Filter Expression Type - get it from the last added row in this expression.
            string filterExpressionType = filterExpressions != null && filterExpressions.Count() > 0 ?
                filterExpressions.Last().FilterExpressionType :
                FILTER_EXPRESSION_DEFAULT_RULE_TYPE;

            var newFilterExpression = this.StateDO.FilterExpressionItems.NewFilterExpressionItemsRow();
            newFilterExpression.InputDatasetColumnID = inputDataSetColumnID;
            newFilterExpression.LayerType = (int)stateLayer.LayerType;
            newFilterExpression.FilterTypeID = (long)filterType;
            newFilterExpression.FilterValue = filterValue;
            newFilterExpression.FilterExpressionID = filterExpressionID;
            newFilterExpression.FilterExpressionType = filterExpressionType;

            // When no operation is given, "==" is used.
            if (string.IsNullOrEmpty(filterOperation))
            {
                newFilterExpression.FilterOperation = DEFAULT_FILTER_OPERATION;
            }
            else
            {
                newFilterExpression.FilterOperation = filterOperation;
            }

            this.StateDO.FilterExpressionItems.AddFilterExpressionItemsRow(newFilterExpression);
            // Accepting changes right away turns the new row into Unchanged, so undo relies on
            // snapshots rather than on DataRow versions.
            this.StateDO.FilterExpressionItems.AcceptChanges();

            if (needNotify)
            {
                this.NotifyFilteringListChanged();
                this.NotifyOutputFileDataChanged();
            }
        }

        /// <summary>
        ///     Updates existing filter expression item.
        /// </summary>
        /// <param name="stateLayer">Layer where udating will be happen.</param>
        /// <param name="filterExpressionItemID">Filter expression item ID value.</param>
        /// <param name="filterExpressionSourceColumnID">Filter expression input data column ID value.</param>
        /// <param name="filterExpressionType">Filter expression type - AND/OR</param>
        /// <param name="newType">New filter expression type.</param>
        /// <param name="newFilterOperation">New filter operation.</param>
        /// <param name="newFilterValue">New filter value.</param>
        /// <param name="addQuotes">Should there be quoted tags</param>
        public void UpdateFilterExpressionItem(
                                                SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                                int filterExpressionItemID,
                                                int filterExpressionSourceColumnID,
                                                string filterExpressionType,
                                                PositionDataFilterMappingType newType,
                                                string newFilterOperation,
                                                string newFilterValue,
                                                bool addQuotes)
        {
            this.RememberCurrentUndoRedoState(stateLayer);

            var filterRow = stateLayer.GetFilterExpressionItem(filterExpressionItemID);

            // The lookup returns null for unknown IDs. That is turned into an ArgumentException
            // before any field is written.
            if (filterRow == null)
            {
                throw new System.ArgumentException(string.Format("No Filter Row with ID {0} exists!", filterExpressionItemID));
            }

            filterRow.InputDatasetColumnID = filterExpressionSourceColumnID;
            filterRow.FilterExpressionType = filterExpressionType;
            filterRow.FilterTypeID = (int)newType;
            filterRow.FilterOperation = newFilterOperation;
            filterRow.FilterValue = newFilterValue;
            filterRow.IsAddQuotes = addQuotes;
            filterRow.AcceptChanges();

            // After a change of AND/OR, every item in the same expression is updated to the new
            // type.
            this.UpdateFilterExpressionTypeForAllItems(filterRow);
            this.NotifyFilteringListItemChanged(filterRow);
            this.NotifyOutputFileDataChanged();
        }

        /// <summary>
        ///     Deletes existing filter expression item.
        /// </summary>
        /// <param name="stateLayer">Layer where deleting will be happen.</param>
        /// <param name="filterExpressionItemID">ID of the filter to be deleted.</param>
        /// <param name="needNotify">Indicates if notification should be sent.</param>
        public void DeleteFilterExpressionItem(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int filterExpressionItemID, bool needNotify)
        {
            var filterRow = stateLayer.GetFilterExpressionItem(filterExpressionItemID);

            if (filterRow == null)
            {
                throw new System.ArgumentException(string.Format("No Filter Row with ID {0} exists!", filterExpressionItemID));
            }

            // Remember state
            this.RememberCurrentUndoRedoState(stateLayer);
            this.StateDO.FilterExpressionItems.RemoveFilterExpressionItemsRow(filterRow);
            // This commits the whole DataSet, not just the item table, so any pending changes
            // elsewhere are accepted too.
            this.StateDO.AcceptChanges();

            if (needNotify)
            {
                this.NotifyFilteringListChanged();
                this.NotifyOutputFileDataChanged();
            }
        }

        /// <summary>
        /// Deletes an expression after deleting its children, depth-first, so no child is left with
        /// a GroupParentID pointing at a removed row.
        /// </summary>
        private void DeleteFilterExpressionRecursive(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int currentPosition, bool forGlobalFilter)
        {
            RSTranslatorControllerStateDO.FilterExpressionsRow parent = forGlobalFilter ?
                stateLayer.GetGlobalFilterExpressionFromActiveWorkingPosition(currentPosition) :
                stateLayer.GetFilterExpressionFromActiveWorkingPosition(currentPosition);

            // IDs not found in the active position or the global set are ignored.
            if (parent == null)
            {
                return;
            }

            // The children are copied into an array before recursing, because the recursion
            // removes rows from the table being queried.
            var children = (forGlobalFilter ? stateLayer.GetGlobalFilterExpressions() : stateLayer.GetFilterExpressionsForActivePosition()).Where(
                                                                                                                                                childExpression =>
                                                                                                                                                !childExpression.IsGroupParentIDNull() &&
                                                                                                                                                childExpression.GroupParentID == currentPosition).ToArray();

            if (children.Count() == 0)
            {
                this.StateDO.FilterExpressions.RemoveFilterExpressionsRow(parent);
                this.StateDO.FilterExpressions.AcceptChanges();
            }
            else
            {
                // For Each RULE
                for (int i = 0; i < children.Count(); i++)
                {
                    this.DeleteFilterExpressionRecursive(stateLayer, children[i].ID, forGlobalFilter);
                }

                // Delete it self
                this.StateDO.FilterExpressions.RemoveFilterExpressionsRow(parent);
                this.StateDO.FilterExpressions.AcceptChanges();
            }
        }

        /// <summary>
        ///     Updates mapping tree item.
        /// </summary>
        /// <param name="stateLayer">Layer where tree exists.</param>
        /// <param name="selectedRow">Selected in UI tree item.</param>
        /// <param name="treeItemMappingType">Tree item mapping type.</param>
        /// <param name="treeItemSourceColumnID">Source column ID value.</param>
        /// <param name="treeItemCalculatedFieldID">Calculated field ID value.</param>
        /// <param name="lookUpRuleID">LookUpRule Id</param>
        /// <param name="treeItemValue">Tree item value.</param>
        /// <param name="shouldBeActivated">True for Activating Tree Item. For Unary node status will be changed for all siblings.</param>
        public void UpdateTreeItemMapping(
                                            SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                            RSTranslatorControllerStateDO.MappingTreeItemsRow selectedRow,
                                            PositionDataTreeItemMappingType treeItemMappingType,
                                            int? treeItemSourceColumnID,
                                            int? treeItemCalculatedFieldID,
                                            int? lookUpRuleID,
                                            string treeItemValue,
                                            bool shouldBeActivated)
        {
            // The null check comes before the undo state is saved, so a bad call leaves the undo
            // stack untouched.
            if (selectedRow == null)
            {
                throw new System.ArgumentNullException("Selected Tree Item row is NULL!");
            }

            this.RememberCurrentUndoRedoState(stateLayer);

            // All references are cleared first, so the row only ever carries the one reference
            // that matches its new mapping type.
            selectedRow.SetInputDatasetColumnIDNull();
            selectedRow.SetTreeItemValueNull();
            selectedRow.SetCalculatedFieldIDNull();
            selectedRow.SetLookUpRuleIDNull();
            selectedRow.TreeItemMappingType = (int)treeItemMappingType;

            switch (treeItemMappingType)
            {
                case PositionDataTreeItemMappingType.InputDatasetColumn:
                    {
                        // A null ID leaves the row of this type with no reference.
                        if (treeItemSourceColumnID != null)
                        {
                            selectedRow.InputDatasetColumnID = treeItemSourceColumnID.Value;
                        }

                        break;
                    }

                case PositionDataTreeItemMappingType.CalculatedField:
                    {
                        if (treeItemCalculatedFieldID != null)
                        {
                            selectedRow.CalculatedFieldID = treeItemCalculatedFieldID.Value;
                        }

                        break;
                    }

                case PositionDataTreeItemMappingType.LookUpRule:
                    {
                        if (lookUpRuleID != null)
                        {
                            selectedRow.LookUpRuleID = lookUpRuleID.Value;
                        }

                        break;
                    }

                case PositionDataTreeItemMappingType.Constant:
                case PositionDataTreeItemMappingType.Expression:
                    {
                        selectedRow.TreeItemValue = treeItemValue;
                        break;
                    }

                case PositionDataTreeItemMappingType.Empty:
                    {
                        // Unary nodes keep a null value when unmapped; other nodes get an empty
                        // string.
                        if (!selectedRow.IsUnary)
                        {
                            selectedRow.TreeItemValue = string.Empty;
                        }

                        break;
                    }

                // Mapping types not listed here throw, and by then the undo state and the cleared
                // fields are already in place.
                default:
                    throw new System.Exception("Unknown Tree Item Mapping Type!");
            }

            // Change the status if need
            this.UpdateTreeItemActivationStatus(stateLayer, selectedRow, shouldBeActivated);

            this.NotifyMappingTreeItemMappingChanged(selectedRow);
            this.NotifyOutputFileDataChanged();
        }

        /// <summary>
        ///     Checks that at least one Working Position is already added.
        /// </summary>
        /// <returns>True, if Working Position is exists. False otherwise.</returns>
        public bool ArePositionItemsPresent()
        {
            return this.StateDO.WorkingPositions.Count() > 0;
        }

        /// <summary>
        ///     Maps Dock Column items to Tree Item.
        /// </summary>
        /// <param name="stateLayer">Layer where mapping will be done.</param>
        /// <param name="sourceID">ID of the mapping item to be mapped tree item to.</param>
        /// <param name="mappingTreeItemRowID">ID of the tree item.</param>
        /// <param name="treeItemMappingType">Tree Item mapping type</param>
        public void MapDockColumnToTreeItem(
                                                SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                                int sourceID,
                                                int mappingTreeItemRowID,
                                                PositionDataTreeItemMappingType treeItemMappingType)
        {
            this.RememberCurrentUndoRedoState(stateLayer);

            RSTranslatorControllerStateDO.MappingTreeItemsRow treeItem =
                stateLayer.GetMappingTreeItem(mappingTreeItemRowID);

            treeItem.TreeItemMappingType = (int)treeItemMappingType;

            // Only the three dock mapping types are handled; any other type throws after the undo
            // state is saved.
            if (treeItemMappingType == PositionDataTreeItemMappingType.InputDatasetColumn)
            {
                // The other reference fields are not cleared here, so any earlier reference of
                // another type stays on the row.
                treeItem.InputDatasetColumnID = sourceID;
            }
            else if (treeItemMappingType == PositionDataTreeItemMappingType.CalculatedField)
            {
                treeItem.CalculatedFieldID = sourceID;
            }
            else if (treeItemMappingType == PositionDataTreeItemMappingType.LookUpRule)
            {
                treeItem.LookUpRuleID = sourceID;
            }
            else
            {
                throw new NotImplementedException();
            }

            this.UpdateTreeItemActivationStatus(stateLayer, treeItem, true);
            this.NotifyMappingTreeItemMappingChanged(treeItem);
            this.NotifyOutputFileDataChanged();
        }

        /// <summary>
        ///     Creates copy of selected output format node with all subnodes.
        /// </summary>
        /// <param name="stateLayer">Layer where duplication will be happen.</param>
        /// <param name="mappingTreeItemRowID">ID of the node to duplicate in tree.</param>
        /// <param name="duplicateMapping">Indicates if also mapping should be duplicated.</param>
        /// <param name="needNotification">Show if notification should be sent</param>
        public void DuplicateTreeNode(
                                            SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                            int mappingTreeItemRowID,
                                            bool duplicateMapping,
                                            bool needNotification)
        {
            RSTranslatorControllerStateDO.MappingTreeItemsRow selectedTreeItem =
                stateLayer.GetMappingTreeItemByPositionIDAndItemID(stateLayer.ActivePositionID, mappingTreeItemRowID);

            // The root node has no parent to hang a copy under, so it is never duplicated.
            if (selectedTreeItem.IsParentIDNull())
            {
                return;
            }

            RSTranslatorControllerStateDO.MappingTreeItemsRow parentSelectedTreeItem =
                stateLayer.GetMappingTreeItemByPositionIDAndItemID(stateLayer.ActivePositionID, selectedTreeItem.ParentID);

            // The undo state is saved only after the root check, so an ignored duplicate leaves no
            // empty undo step.
            this.RememberCurrentUndoRedoState(stateLayer);

            RSTranslatorControllerStateDO.MappingTreeItemsRow firstLevelOfDuplicatedNode = null;

            this.DuplicateTreeNode(stateLayer, stateLayer.ActivePositionID, parentSelectedTreeItem, selectedTreeItem, duplicateMapping, needNotification, out firstLevelOfDuplicatedNode);

            this.NotifyActiveMappingTreeItemChanged(firstLevelOfDuplicatedNode);
        }

        /// <summary>
        ///     Creates copy of selected output format node with all subnodes.
        /// </summary>
        /// <param name="stateLayer">Layer where duplication will be happen.</param>
        /// <param name="workingPositionID">Active Position ID.</param>
        /// <param name="mappingTreeItemRowID">ID of the node to duplicate in tree.</param>
        /// <param name="duplicateMapping">Indicates if also mapping should be duplicated.</param>
        /// <param name="needNotification">Show if notification should be sent</param>
        public RSTranslatorControllerStateDO.MappingTreeItemsRow DuplicateTreeNode(
                                            SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                            int workingPositionID,
                                            int mappingTreeItemRowID,
                                            bool duplicateMapping,
                                            bool needNotification)
        {
            RSTranslatorControllerStateDO.MappingTreeItemsRow selectedTreeItem =
                stateLayer.GetMappingTreeItemByPositionIDAndItemID(workingPositionID, mappingTreeItemRowID);

            // Same root rule as the UI overload: returns null and records no undo state. Callers
            // decide whether to push undo.
            if (selectedTreeItem.IsParentIDNull())
            {
                return null;
            }

            RSTranslatorControllerStateDO.MappingTreeItemsRow parentSelectedTreeItem =
                stateLayer.GetMappingTreeItemByPositionIDAndItemID(workingPositionID, selectedTreeItem.ParentID);

            return this.DuplicateTreeNode(stateLayer, workingPositionID, parentSelectedTreeItem, selectedTreeItem, duplicateMapping, needNotification);
        }

        /// <summary>
        ///     Creates copy of selected output format node with all subnodes.
        /// </summary>
        /// <param name="stateLayer">Layer where duplication will be happen.</param>
        /// <param name="targetWorkingPositionID">Active Position ID.</param>
        /// <param name="parentRow">Parent of duplicated mapping TreeItem item</param>
        /// <param name="mappingTreeItem">ID of the node to duplicate in tree.</param>
        /// <param name="duplicateMapping">Indicates if also mapping should be duplicated.</param>
        /// <param name="needNotification">Show if notification should be sent</param>
        public RSTranslatorControllerStateDO.MappingTreeItemsRow DuplicateTreeNode(
                                                                                    SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                                                                    int targetWorkingPositionID,
                                                                                    RSTranslatorControllerStateDO.MappingTreeItemsRow parentRow,
                                                                                    RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem,
                                                                                    bool duplicateMapping,
                                                                                    bool needNotification)
        {
            RSTranslatorControllerStateDO.MappingTreeItemsRow firstLevelOfDuplicatedNode = null;

            return this.DuplicateTreeNode(stateLayer, targetWorkingPositionID, parentRow, mappingTreeItem, duplicateMapping, needNotification, out firstLevelOfDuplicatedNode);
        }

        /// <summary>
        ///     Creates copy of selected output format node with all subnodes.
        /// </summary>
        /// <param name="stateLayer">Layer where duplication will be happen.</param>
        /// <param name="targetWorkingPositionID">Active Position ID.</param>
        /// <param name="parentRow">Parent of duplicated mapping TreeItem item</param>
        /// <param name="mappingTreeItem">ID of the node to duplicate in tree.</param>
        /// <param name="duplicateMapping">Indicates if also mapping should be duplicated.</param>
        /// <param name="needNotification">Show if notification should be sent</param>
        /// <param name="firstLevelDuplicatedNode">The row that is the first-level node that was duplicated</param>
        public RSTranslatorControllerStateDO.MappingTreeItemsRow DuplicateTreeNode(
                                                                                    SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                                                                    int targetWorkingPositionID,
                                                                                    RSTranslatorControllerStateDO.MappingTreeItemsRow parentRow,
                                                                                    RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem,
                                                                                    bool duplicateMapping,
                                                                                    bool needNotification,
                                                                                    out RSTranslatorControllerStateDO.MappingTreeItemsRow firstLevelDuplicatedNode)
        {
            // The out parameter is assigned first, so callers get null if the list below turns out
            // to contain no first row.
            firstLevelDuplicatedNode = null;

            int newRowRelativePosition = mappingTreeItem.RelativePositionInTree;

            // The copy is placed right after the original among its siblings. Example: duplicating
            // the node at position 3 puts the copy at 4.
            newRowRelativePosition++;

            // build the list of nodes
            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> nodeListToDuplicate = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();
            // The list is built parent-first (the node itself, then each child subtree
            // depth-first). The loop below relies on that order, because every child looks up its
            // parent's new ID in the dictionary, and the parent must already have been added.
            this.BuildTreeNodesListRecursive(stateLayer, mappingTreeItem.WorkingPositionID, mappingTreeItem.ID, nodeListToDuplicate);
            // First() throws if the node is not found for its own working position, so the source
            // node must exist under mappingTreeItem.WorkingPositionID.
            RSTranslatorControllerStateDO.MappingTreeItemsRow firstRow = nodeListToDuplicate.First();

            // new list for duplicated nodes
            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> duplicatedItemsList = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();

            // New IDs are taken from the target position, which may differ from the source
            // position, so the copies never collide with IDs already in the target tree. The IDs
            // are consecutive, starting at the current maximum plus one.
            var nextAvailableItemId = this.GetNextAvailableIDForMappingTree(stateLayer, targetWorkingPositionID);

            Dictionary<int, int> oldIdNewIdDictionary = new Dictionary<int, int>();

            foreach (RSTranslatorControllerStateDO.MappingTreeItemsRow nodeToDuplicate in nodeListToDuplicate)
            {
                var newRow = this.StateDO.MappingTreeItems.NewMappingTreeItemsRow();
                newRow.WorkingPositionID = targetWorkingPositionID;
                newRow.LayerType = (int)stateLayer.LayerType;
                newRow.ID = nextAvailableItemId;
                newRow.RMLSchemaItemID = nodeToDuplicate.RMLSchemaItemID;
                newRow.TreeItemName = nodeToDuplicate.TreeItemName;
                newRow.TreeItemDisplayName = nodeToDuplicate.TreeItemDisplayName;
                newRow.IsVisible = nodeToDuplicate.IsVisible;
                newRow.ValidationLevel = nodeToDuplicate.ValidationLevel;
                newRow.TalsaVelRecommended = nodeToDuplicate.TalsaVelRecommended;
                newRow.TestModeConstant = nodeToDuplicate.TestModeConstant;

                // Maps old IDs to new ones so that copied children can be reattached to the copied
                // parents rather than to the originals.
                oldIdNewIdDictionary.Add(nodeToDuplicate.ID, newRow.ID);

                if (nodeToDuplicate.IsIsBelongToParentNull())
                {
                    newRow.IsBelongToParent = false;
                }
                else
                {
                    newRow.IsBelongToParent = nodeToDuplicate.IsBelongToParent;
                }

                if (nodeToDuplicate.IsRMLSchemaParentIDNull())
                {
                    newRow.SetRMLSchemaParentIDNull();
                }
                else
                {
                    newRow.RMLSchemaParentID = nodeToDuplicate.RMLSchemaParentID;
                }
                
                // Only the top copied node hangs under the given parent and takes the shifted
                // position. Deeper nodes keep their relative positions inside their own copied
                // parent.
                if (nodeToDuplicate == firstRow)
                {
                    newRow.ParentID = parentRow.ID;
                    newRow.RelativePositionInTree = newRowRelativePosition;
                    firstLevelDuplicatedNode = newRow;
                }
                else
                {
                    newRow.ParentID = oldIdNewIdDictionary[nodeToDuplicate.ParentID];
                    newRow.RelativePositionInTree = nodeToDuplicate.RelativePositionInTree;
                }

                this.CopyAdditionalTreeItemParameters(nodeToDuplicate, newRow);

                // Without mapping duplication the copy comes back as an empty Constant node, with
                // every source reference and its post-process rule cleared.
                if (duplicateMapping)
                {
                    this.DuplicateTreeItemMapping(stateLayer, nodeToDuplicate, newRow);
                }
                else
                {
                    newRow.SetInputDatasetColumnIDNull();
                    newRow.SetTreeItemValueNull();
                    newRow.TreeItemMappingType = (int)PositionDataTreeItemMappingType.Constant;
                    newRow.SetCalculatedFieldIDNull();
                    newRow.SetLookUpRuleIDNull();
                    newRow.SetPostProcessRuleIDNull();
                }

                // Rows are added one at a time inside the loop. Together with
                // nextAvailableItemId++, this keeps each new ID unique within the target position.
                this.StateDO.MappingTreeItems.AddMappingTreeItemsRow(newRow);

                duplicatedItemsList.Add(newRow);

                nextAvailableItemId++;
            }

            // The layer caches are cleared before sibling positions are recalculated, so that the
            // sibling lookup sees the newly added rows.
            stateLayer.CleanupCaches();

            // adjust the relative positions of deeper nodes that were duplicated as well
            this.RecalculateRelativePositionsForDuplicatedNode(stateLayer, duplicatedItemsList.First());

            if (needNotification)
            {
                this.NotifyMappingTreeChanged(true);
                if (duplicateMapping)
                {
                    this.NotifyOutputFileDataChanged();
                }
            }

            // This returns the source's first row, not the new copy. Callers that need the copy
            // read the out parameter instead.
            return firstRow;
        }

        /// <summary>
        ///     Gets mapping tree root item.
        /// </summary>
        /// <param name="stateLayer">Layer.</param>
        /// <param name="workingPositionID">ID of the working position.</param>
        /// <returns>Returns root item of mapping tree.</returns>
        public RSTranslatorControllerStateDO.MappingTreeItemsRow GetMappingTreeRootItem(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int workingPositionID)
        {
            return stateLayer.GetMappingTreeItemsByPositionID(workingPositionID).Where(item => item.IsParentIDNull()).FirstOrDefault();
        }

        public void DeleteMappingTreeItem(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int mappingTreeItemRowID, bool needNotifyAboutRepaintingTreeItem, bool notifyAboutDataChanged)
        {
            this.RememberCurrentUndoRedoState(stateLayer);
            this.DeleteTreeNodeRecursive(stateLayer, stateLayer.ActivePositionID, mappingTreeItemRowID, needNotifyAboutRepaintingTreeItem, notifyAboutDataChanged);
        }

        /// <summary>
        ///     Deletes mapping tree node with all children.
        /// </summary>
        /// <param name="stateLayer">Layer where deletion will be happen.</param>
        /// <param name="activePositionID">Id of active Position</param>
        /// <param name="mappingTreeItemRowID">Id of the row to be deleted.</param>
        /// <param name="needNotifyAboutRepaintingTreeItem">Flag if need to refresh the whole mapping tree</param>
        /// <param name="notifyAboutDataChanged">Flag if need to Notify About Data Changed</param>
        public void DeleteTreeNodeRecursive(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int activePositionID, int mappingTreeItemRowID, bool needNotifyAboutRepaintingTreeItem, bool notifyAboutDataChanged)
        {
            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> nodeListToDelete = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();
            this.BuildTreeNodesListRecursive(stateLayer, activePositionID, mappingTreeItemRowID, nodeListToDelete);

            var deletedNode = stateLayer.GetMappingTreeItemByPositionIDAndItemID(activePositionID, mappingTreeItemRowID);

            // Sibling positions are closed up before the rows are deleted, because the lookup
            // needs the first node (the subtree root) still present.
            this.RecalculateRelativePositionsForNodeToBeDeleted(stateLayer, nodeListToDelete.First());

            // The post-process rules are detached from every node before any row is deleted, so
            // no rule stays pointing at a removed tree item and the tree that listeners rebuild on
            // each rule change still holds the whole subtree.
            foreach (RSTranslatorControllerStateDO.MappingTreeItemsRow node in nodeListToDelete)
            {
                stateLayer.DeletePostProcessRuleFromMappingTreeItem(node, false);
            }

            // Delete the rows
            foreach (RSTranslatorControllerStateDO.MappingTreeItemsRow node in nodeListToDelete)
            {
                node.Delete();
            }

            this.StateDO.MappingTreeItems.AcceptChanges();

            // The cache reset uses the layer's active position, not the activePositionID argument.
            // Callers deleting in another position rely on that reset happening all the same.
            stateLayer.RemovePositionAndCleanupCache(stateLayer.ActivePositionID);

            if (needNotifyAboutRepaintingTreeItem)
            {
                this.NotifyMappingTreeChanged(true);
            }

            if (notifyAboutDataChanged)
            {
                this.NotifyOutputFileDataChanged();
            }
        }

        /// <summary>
        ///     Deletes mapping tree node only (if you want to delete whole three - use <see cref="DeleteTreeNodeRecursive"/>).
        /// </summary>
        /// <param name="stateLayer">Layer where deletion will be happen.</param>
        /// <param name="workingPositionID">Page ID value.</param>
        /// <param name="mappingTreeItemRowID">Id of the row to be deleted.</param>
        public void DeleteTreeNode(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int workingPositionID, int mappingTreeItemRowID)
        {
            var deletedNode = stateLayer.GetMappingTreeItemByPositionIDAndItemID(workingPositionID, mappingTreeItemRowID);
            // Only this node is removed. Its children are left in the table with a ParentID that
            // no longer exists, so callers must handle or move them.
            this.RecalculateRelativePositionsForNodeToBeDeleted(stateLayer, deletedNode);
            stateLayer.RemovePositionAndCleanupCache(workingPositionID);
            deletedNode.Delete();
            this.StateDO.MappingTreeItems.AcceptChanges();
        }

        /// <summary>
        ///     Removes mapping only from selected output format node.
        /// </summary>
        /// <param name="stateLayer">Layer where cleanup will be happen.</param>
        /// <param name="workingPositionID">ID of the working position.</param>
        /// <param name="mappingTreeItemRowID">ID of the tree item to remove mapping from.</param>
        public void CleanupMappingForTreeItem(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int workingPositionID, int mappingTreeItemRowID)
        {
            this.RememberCurrentUndoRedoState(stateLayer);

            RSTranslatorControllerStateDO.MappingTreeItemsRow parentSelectedTreeItem = stateLayer.GetMappingTreeItemByPositionIDAndItemID(workingPositionID, mappingTreeItemRowID);

            // run a recursive method that takes the list of all nodes that should get their mapping cleared
            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> nodeListToClear = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();
            this.BuildTreeNodesListRecursive(stateLayer, workingPositionID, parentSelectedTreeItem.ID, nodeListToClear);

            foreach (var node in nodeListToClear)
            {
                // clear the mapping
                node.SetInputDatasetColumnIDNull();
                node.SetTreeItemValueNull();
                node.SetCalculatedFieldIDNull();
                node.SetLookUpRuleIDNull();
                // Mapping types that need a reference fall back to Constant once the reference is
                // cleared. Expression and Constant rows keep their type.
                if (node.TreeItemMappingType == (int)PositionDataTreeItemMappingType.Empty ||
                    node.TreeItemMappingType == (int)PositionDataTreeItemMappingType.CalculatedField ||
                    node.TreeItemMappingType == (int)PositionDataTreeItemMappingType.LookUpRule)
                {
                    node.TreeItemMappingType = (int)PositionDataTreeItemMappingType.Constant;
                }

                // Update Activation status
                this.UpdateTreeItemActivationStatus(stateLayer, node, false);

                // notify the UI
                this.NotifyMappingTreeItemMappingChanged(node);
                // This is raised once per cleared node, not once for the whole subtree.
                this.NotifyOutputFileDataChanged();
            }
        }

        /// <summary>
        ///     Change the isActive flag for unary or restricted nodes group.
        /// </summary>
        /// <param name="stateLayer">Layer.</param>
        /// <param name="activePositionID">Active page ID.</param>
        /// <param name="mappingTreeItemRowID">ID of the row.</param>
        /// <param name="isActive">Activation status.</param>
        /// <exception cref="System.Exception">
        /// Fires  when the node is both unary and restricted or 
        /// when item's parent doesn't contain any restricted child.
        /// </exception>
        public void ActivateTreeNode(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int activePositionID, int mappingTreeItemRowID, bool isActive)
        {
            this.RememberCurrentUndoRedoState(stateLayer);

            RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem = stateLayer.GetMappingTreeItemByPositionIDAndItemID(activePositionID, mappingTreeItemRowID);

            // A node can belong to a unary group or a restricted group but not both, because each
            // path below resolves activation differently.
            if (mappingTreeItem.IsUnary && mappingTreeItem.IsRestricted)
            {
                throw new System.Exception("Node can't be unary and restricted.");
            }

            // Group processing runs only when the flag actually changes. The dependency rule
            // below, however, is applied even when the flag is unchanged.
            if (mappingTreeItem.IsActive != isActive)
            {
                mappingTreeItem.IsActive = isActive;
                if (mappingTreeItem.IsUnary)
                {
                    this.ProcessUnaryGroup(stateLayer, mappingTreeItem, activePositionID, isActive);
                }
                else if (mappingTreeItem.IsRestricted)
                {
                    this.ProcessRestrictedGroup(stateLayer, mappingTreeItem, activePositionID, isActive);
                }
            }

            // HasDependencyRule is nullable in the row, so the null check must come before the
            // value is read.
            if (!mappingTreeItem.IsHasDependencyRuleNull() && mappingTreeItem.HasDependencyRule)
            {
                this.ApplyDependencyRule(stateLayer, mappingTreeItem, isActive, activePositionID);
            }
        }

        /// <summary>
        /// Modify activity status for restricted nodes.
        /// </summary>
        /// <param name="stateLayer">Layer.</param>
        /// <param name="mappingTreeItem">Node to modify.</param>
        /// <param name="activePositionID">Active page ID.</param>
        /// <param name="isActive">Activation status.</param>
        /// <exception cref="System.Exception">Fires when no child node of the parent is restricted.</exception>
        private void ProcessRestrictedGroup(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem, int activePositionID, bool isActive)
        {
            // if the node is a root - no change needed
            if (mappingTreeItem.IsParentIDNull())
            {
                return;
            }

            var parentRow = stateLayer.GetMappingTreeItem(mappingTreeItem.ParentID);
            // The parent must have at least one restricted child. Otherwise activation has no
            // group to resolve within, and this throws.
            if (!stateLayer.GetChildrenOfMappigTreeItemRow(parentRow).Any(o => o.IsRestricted))
            {
                throw new System.Exception("All children of restricted parent must have isRestricted = true.");
            }

            SetActiveTagToMappingTreeItems(stateLayer, mappingTreeItem, activePositionID, isActive, null);
        }

        /// <summary>
        /// Activates one node and deactivates its active siblings. A null positionGroup means every
        /// sibling is affected (the restricted case); otherwise only siblings matching the group's
        /// XSLT paths are affected.
        /// </summary>
        private void SetActiveTagToMappingTreeItems(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem, int activePositionID, bool isActive, RMLSchemaUnaryPositionGroup positionGroup)
        {
            // Create the list of rows to update
            var rowsToUpdate = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();
            rowsToUpdate.Add(mappingTreeItem);

            // Get list of children to check for activity flags
            var childrenOfParent = stateLayer.GetTreeItemsOnTheSameLevel(mappingTreeItem);

            // Each sibling's own path is tested against the group's path list.
            foreach (var siblingRow in childrenOfParent)
            {
                if (siblingRow != mappingTreeItem)
                {
                    // activating a node deactivates the other active nodes of its group
                    if (isActive && siblingRow.IsActive)
                    {
                        if (positionGroup == null || positionGroup.XSLTPathsToUnaryItems.Contains(stateLayer.GetXSLTPathToMappingTreeItemRow(activePositionID, siblingRow)))
                        {
                            siblingRow.IsActive = false;
                            // A sibling switched off here also has its own dependency rule
                            // applied, so the targets of that rule follow its new inactive state.
                            if (!siblingRow.IsHasDependencyRuleNull() && siblingRow.HasDependencyRule)
                            {
                                this.ApplyDependencyRule(stateLayer, siblingRow, false, activePositionID);
                            }

                            rowsToUpdate.Add(siblingRow);
                        }
                    }
                }
            }

            // notify of list of UI changes
            foreach (var row in rowsToUpdate)
            {
                this.NotifyMappingTreeItemMappingChanged(row);
                this.NotifyOutputFileDataChanged();
            }
        }

        /// <summary>
        /// Modify activity status for unary nodes.
        /// </summary>
        /// <param name="stateLayer">Layer.</param>
        /// <param name="mappingTreeItem">Node to modify.</param>
        /// <param name="activePositionID">Active page ID.</param>
        /// <param name="isActive">Activation status.</param>
        private void ProcessUnaryGroup(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem, int activePositionID, bool isActive)
        {
            // A null group means the unary node belongs to no redefined unary group, so siblings
            // are left untouched.
            var positionGroup = this.GetUnaryPositionGroup(stateLayer, mappingTreeItem);

            // non Unary
            if (positionGroup == null)
            {
                // An unmapped unary node outside any group has its references cleared and is
                // marked Empty, so it is not written out as an empty constant.
                if (mappingTreeItem.IsUnary && 
                    !stateLayer.IsMappingTreeItemMapped(mappingTreeItem))
                {
                    mappingTreeItem.SetInputDatasetColumnIDNull();
                    mappingTreeItem.SetTreeItemValueNull();
                    mappingTreeItem.SetCalculatedFieldIDNull();
                    mappingTreeItem.SetLookUpRuleIDNull();
                    mappingTreeItem.TreeItemMappingType = (int)PositionDataTreeItemMappingType.Empty;
                }

                this.NotifyMappingTreeItemMappingChanged(mappingTreeItem);
                this.NotifyOutputFileDataChanged();
                return;
            }

            SetActiveTagToMappingTreeItems(stateLayer, mappingTreeItem, activePositionID, isActive, positionGroup);
        }

        /// <summary>
        /// Apply dependency rule after activation / deactivation of the node.
        /// </summary>
        /// <param name="stateLayer">Layer.</param>
        /// <param name="mappingTreeItem">Node to get status from.</param>
        /// <param name="isActive">Activation status.</param>
        /// <param name="activePositionID">Active page ID.</param>
        private void ApplyDependencyRule(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem, bool isActive, int activePositionID)
        {
            var rootRow = this.GetMappingTreeRootItem(stateLayer, activePositionID);
            // Dependency rules are keyed by the root node's name for the position. The indexer
            // expects an entry for that root.
            var rmlDependencyGroup = stateLayer.RMLSchemaData.DependencyRules[rootRow.TreeItemName];
            // Rules are matched by the XSLT source path of the changed node, and the first match
            // is used.
            var dependencyRule = rmlDependencyGroup.Rules
                .Where(rules => rules.SourcePath == stateLayer.GetXSLTPathToMappingTreeItemRow(activePositionID, mappingTreeItem))
                .FirstOrDefault();
            if (dependencyRule.State == Data.Enums.DependencyState.Enabled)
            {
                foreach (var dependency in dependencyRule.DependencyItems)
                {
                    // Rows already marked Deleted are skipped, so a target deleted earlier in this
                    // edit is not changed.
                    var rowToChange = this.GetMappingTreeItemsByXSLTPath(stateLayer, activePositionID, dependency.TargetXSLTPath)
                        .Where(row => row.RowState != System.Data.DataRowState.Deleted && row.WorkingPositionID == activePositionID)
                        .FirstOrDefault();

                    if (dependency.Type == DependencyItemType.Obligatory)
                    {
                        // The target becomes obligatory when the node's activation equals the rule
                        // value. Example: rule value false with the node deactivated gives true.
                        rowToChange.IsObligatory = isActive == dependency.Value;
                    }

                    if (dependency.Type == DependencyItemType.Visible)
                    {
                        // Same comparison for visibility. Hiding a target also clears its mapping
                        // and its subtree, so hidden nodes carry no mapping into the output.
                        rowToChange.IsVisible = isActive == dependency.Value;
                        if (!rowToChange.IsVisible)
                        {
                            // clear the mapping
                            this.CleanupMappingForTreeItem(stateLayer, activePositionID, rowToChange.ID);
                        }
                    }
                }
                this.NotifyMappingTreeChanged(true);
            }
        }

        /// <summary>
        ///  Applies mapping of the current item to the other Positions.
        /// </summary>
        /// <param name="stateLayer">Layer.</param>
        /// <param name="rowToTakeMappingFrom">Row where we want to take the mapping from.</param>
        public void ApplyMappingToAllPositionTypes(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow rowToTakeMappingFrom)
        {
            // get the XSLT path to the node we want to copy the mapping from
            var xsltPathForCurrentRow = stateLayer.GetXSLTPathToMappingTreeItemRow(stateLayer.ActivePositionID, rowToTakeMappingFrom);
            var currentRootNode = this.GetMappingTreeRootItem(stateLayer, stateLayer.ActivePositionID);
            // With no apply-to-all rule for this node's path, nothing changes and no undo state is
            // recorded.
            var ruleForCurrentTreeItem = stateLayer.RMLSchemaData.GetApplyToAllMappingRulesForMappingTreeItem(currentRootNode.TreeItemName, xsltPathForCurrentRow);

            if (ruleForCurrentTreeItem == null)
            {
                return;
            }

            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> allItemsForChangeList = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();

            // The undo state is saved after the rule lookup, so a rule that resolves to nothing
            // does not add an empty undo step.
            this.RememberCurrentUndoRedoState(stateLayer);

            switch (ruleForCurrentTreeItem.RuleType)
            {
                case ApplyMappingToAllType.MappingByCompleteXSLTPath:
                    {
                        allItemsForChangeList = this.GetItemsWithSameXSLTPath(stateLayer, rowToTakeMappingFrom, ruleForCurrentTreeItem, xsltPathForCurrentRow, currentRootNode);
                        this.ApplyByPathMappingToAllRule(stateLayer, rowToTakeMappingFrom, allItemsForChangeList);
                        break;
                    }

                case ApplyMappingToAllType.MappingByTreeMappingValue:
                    {
                        allItemsForChangeList = this.GetItemsWithSameXSLTPath(stateLayer, rowToTakeMappingFrom, ruleForCurrentTreeItem, xsltPathForCurrentRow, currentRootNode);
                        this.ApplyByTreeMappingValueMappingToAllRule(stateLayer, rowToTakeMappingFrom, xsltPathForCurrentRow, currentRootNode, allItemsForChangeList);
                        break;
                    }

                case ApplyMappingToAllType.MappingByReplacingWholeTree:
                    {
                        allItemsForChangeList = this.ApplyMappingRuleByReplaceWholeTree(stateLayer, rowToTakeMappingFrom, xsltPathForCurrentRow, currentRootNode, ruleForCurrentTreeItem, allItemsForChangeList);
                        break;
                    }

                default:
                    {
                        return;
                    }
            }
        }

        private List<RSTranslatorControllerStateDO.MappingTreeItemsRow> ApplyMappingRuleByReplaceWholeTree(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow rowToTakeMappingFrom, string xsltPathForCurrentRow, RSTranslatorControllerStateDO.MappingTreeItemsRow currentRootNode, RMLSchemaApplyToAllMappingRule ruleForCurrentTreeItem, List<RSTranslatorControllerStateDO.MappingTreeItemsRow> allItemsForChangeList)
        {
            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> childrenItemListToCopy = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();

            childrenItemListToCopy = this.GetChildrenItemsList(stateLayer, rowToTakeMappingFrom)
                                                           .OrderBy(item => item.RelativePositionInTree)
                                                           .ToList();

            allItemsForChangeList = this.GetItemsWithSameXSLTPath(stateLayer, rowToTakeMappingFrom, ruleForCurrentTreeItem, xsltPathForCurrentRow, currentRootNode);
            // The source row itself is removed from the targets, so its own subtree is never
            // deleted and re-copied.
            allItemsForChangeList.Remove(rowToTakeMappingFrom);

            // All old children of every target are deleted first, before any copying, so that
            // copies made for one target are never deleted while processing another target.
            foreach (var groupedWorkingPositonIDsItemsForChange in allItemsForChangeList.GroupBy(itemForChange => itemForChange.WorkingPositionID).Select(g => new { g.Key, Items = g }))
            {
                foreach (var itemFromDifferentPosition in groupedWorkingPositonIDsItemsForChange.Items)
                {
                    var childrenItems = this.GetChildrenItemsList(stateLayer, itemFromDifferentPosition);

                    foreach (var childItem in childrenItems)
                    {
                        // Deletion is silent here (no repaint, no data notification); the caller
                        // is expected to repaint afterwards.
                        this.DeleteTreeNodeRecursive(stateLayer, groupedWorkingPositonIDsItemsForChange.Key, childItem.ID, false, false);
                    }
                }
            }

            foreach (var itemToAddChildren in allItemsForChangeList)
            {
                var itemWithDifferentName = allItemsForChangeList.Where(items => items.WorkingPositionID == itemToAddChildren.WorkingPositionID).FirstOrDefault();

                foreach (var childItemFromCommonList in childrenItemListToCopy)
                {
                    // Children whose name matches the target's own name are not copied under it,
                    // which keeps a node from being nested inside itself.
                    if (itemToAddChildren.TreeItemName == childItemFromCommonList.TreeItemName)
                    {
                        continue;
                    }

                    // Each source child is duplicated with its mapping into the target's position,
                    // with notification turned off.
                    this.DuplicateTreeNode(stateLayer, itemToAddChildren.WorkingPositionID, itemToAddChildren, childItemFromCommonList, true, false);
                }
            }

            return allItemsForChangeList;
        }

        private void ApplyByTreeMappingValueMappingToAllRule(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow rowToTakeMappingFrom, string xsltPathForCurrentRow, RSTranslatorControllerStateDO.MappingTreeItemsRow currentRootNode, List<RSTranslatorControllerStateDO.MappingTreeItemsRow> allItemsForChangeList)
        {
            RSTranslatorControllerStateDO.MappingTreeItemsRow parentRowWithXSLTPath = null;
            var childrenItemListToCopy = this.GetChildrenItemsList(stateLayer, rowToTakeMappingFrom);
            var hasTreeMappignToAllCollision = false;
            // The rule's XSLTPathToValue names the child whose value identifies an instance.
            // Without a matching child under the source there is nothing to compare, so nothing is
            // applied.
            var xsltPathFromRules = stateLayer.RMLSchemaData.GetApplyToAllMappingRulesForMappingTreeItem(currentRootNode.TreeItemName, xsltPathForCurrentRow).XSLTPathToValue;

            foreach (var childItem in childrenItemListToCopy)
            {
                if (stateLayer.GetXSLTPathToMappingTreeItemRow(stateLayer.ActivePositionID, childItem) == xsltPathFromRules)
                {
                    hasTreeMappignToAllCollision = true;
                    parentRowWithXSLTPath = childItem;
                    break;
                }
            }

            if (!hasTreeMappignToAllCollision)
            {
                return;
            }

            var groupedWorkingPositonIDsItemsForChange = allItemsForChangeList.GroupBy(itemForChange => itemForChange.WorkingPositionID).Select(g => new { g.Key, Items = g });

            var treeMappingValuesRepated = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();

            // Within each position, the targets whose subtree already holds the same key value are
            // overwritten. A position with no such target gets a fresh copy of its first target,
            // and that copy is overwritten instead.
            foreach (var groupedItemForChange in groupedWorkingPositonIDsItemsForChange)
            {
                var isAssignXSLTPathCollisionExist = false;

                foreach (var differentChildrenWithSameName in groupedItemForChange.Items)
                {
                    if (this.CheckTreeMappingValueForMappingToAllExists(stateLayer, differentChildrenWithSameName, xsltPathFromRules, parentRowWithXSLTPath))
                    {
                        treeMappingValuesRepated.Add(differentChildrenWithSameName);
                        isAssignXSLTPathCollisionExist = true;
                    }
                }

                if (!isAssignXSLTPathCollisionExist && groupedItemForChange.Items.Count() > 0)
                {
                    RSTranslatorControllerStateDO.MappingTreeItemsRow randomItem = groupedItemForChange.Items.First();
                    // This duplicate call records no undo state of its own, because the
                    // surrounding apply-to-all already did.
                    RSTranslatorControllerStateDO.MappingTreeItemsRow newAddedItem;
                    this.DuplicateTreeNode(stateLayer, randomItem.WorkingPositionID, stateLayer.GetMappingTreeItemByPositionIDAndItemID(randomItem.WorkingPositionID, randomItem.ParentID), randomItem, true, false, out newAddedItem);
                    treeMappingValuesRepated.Add(newAddedItem);
                }
            }

            foreach (var item in treeMappingValuesRepated)
            {
                // The overwrite copies the source mapping into every matched or newly created
                // target, including children that are matched by name.
                this.OverwriteTreeItemRecursive(stateLayer, rowToTakeMappingFrom, item);
            }

            this.NotifyMappingTreeChanged(true);
        }

        /// <summary>
        /// Check if tree mapping value for mapping to all rule is correct and exists in node parent child subtree.
        /// </summary>
        /// <param name="stateLayer">Layer.</param>
        /// <param name="parentItem">Parent tree item (or some child node from a possible subtree)</param>
        /// <param name="xsltPathForItemToCompareWith">Assign XSLT path to compare a subtree node with.</param>
        /// <param name="itemToCompareWith">a node to make a comparison with.</param>
        /// <returns>True if a matching node was found in the subtree, otherwise false.</returns>
        private bool CheckTreeMappingValueForMappingToAllExists(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow parentItem, string xsltPathForItemToCompareWith, RSTranslatorControllerStateDO.MappingTreeItemsRow itemToCompareWith)
        {
            // A match needs both the same XSLT path and an equal mapping. The search goes
            // depth-first through the subtree and stops at the first hit.
            if (stateLayer.GetXSLTPathToMappingTreeItemRow(parentItem.WorkingPositionID, parentItem) == xsltPathForItemToCompareWith && CheckRowMappingEqual(parentItem, itemToCompareWith))
            {
                return true;
            }

            foreach (var child in this.GetChildrenItemsList(stateLayer, parentItem))
            {
                if (CheckTreeMappingValueForMappingToAllExists(stateLayer, child, xsltPathForItemToCompareWith, itemToCompareWith))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Two rows count as equal when their mapping types match and their references of that type
        /// are equal. Rows with no column and no value on either side also count as equal.
        /// </summary>
        private bool CheckRowMappingEqual(RSTranslatorControllerStateDO.MappingTreeItemsRow leftRow, RSTranslatorControllerStateDO.MappingTreeItemsRow rightRow)
        {
            if (leftRow.TreeItemMappingType != rightRow.TreeItemMappingType)
            {
                return false;
            }

            if (leftRow.TreeItemMappingType == (int)PositionDataTreeItemMappingType.InputDatasetColumn && !leftRow.IsInputDatasetColumnIDNull() && !rightRow.IsInputDatasetColumnIDNull() && leftRow.InputDatasetColumnID == rightRow.InputDatasetColumnID)
            {
                return true;
            }

            if (leftRow.TreeItemMappingType == (int)PositionDataTreeItemMappingType.CalculatedField && !leftRow.IsCalculatedFieldIDNull() && !rightRow.IsCalculatedFieldIDNull() && leftRow.CalculatedFieldID == rightRow.CalculatedFieldID)
            {
                return true;
            }

            if (leftRow.TreeItemMappingType == (int)PositionDataTreeItemMappingType.LookUpRule && !leftRow.IsLookUpRuleIDNull() && !rightRow.IsLookUpRuleIDNull() && leftRow.LookUpRuleID == rightRow.LookUpRuleID)
            {
                return true;
            }

            if (leftRow.IsInputDatasetColumnIDNull() && rightRow.IsInputDatasetColumnIDNull() && leftRow.IsTreeItemValueNull() && rightRow.IsTreeItemValueNull())
            {
                return true;
            }

            if (leftRow.TreeItemMappingType != (int)PositionDataTreeItemMappingType.InputDatasetColumn || leftRow.TreeItemMappingType != (int)PositionDataTreeItemMappingType.CalculatedField || leftRow.TreeItemMappingType != (int)PositionDataTreeItemMappingType.LookUpRule)
            {
                if (!leftRow.IsTreeItemValueNull() && !rightRow.IsTreeItemValueNull() && leftRow.TreeItemValue == rightRow.TreeItemValue)
                {
                    return true;
                }
            }

            return false;
        }

        private List<RSTranslatorControllerStateDO.MappingTreeItemsRow> GetChildrenItemsList(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow parentItem)
        {
            // Children are limited to the parent's own working position, because tree item IDs
            // repeat across positions.
            return stateLayer.GetMappingTreeItemsForAllPositions().Where(item => !item.IsParentIDNull() && item.ParentID == parentItem.ID && item.WorkingPositionID == parentItem.WorkingPositionID).ToList();
        }

        private void OverwriteTreeItemRecursive(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow sourceParentTreeItem, RSTranslatorControllerStateDO.MappingTreeItemsRow targetParentTreeItem)
        {
            this.DuplicateTreeItemMapping(stateLayer, sourceParentTreeItem, targetParentTreeItem);

            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> sourceParentTreeItemChildren = this.GetChildrenItemsList(stateLayer, sourceParentTreeItem);
            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> targetParentTreeItemChildren = this.GetChildrenItemsList(stateLayer, targetParentTreeItem);

            foreach (var sourceChildItem in sourceParentTreeItemChildren)
            {
                // Children are paired by element name, and the first target with that name is
                // used. Source children with no counterpart in the target are skipped.
                var foundTargetItem = targetParentTreeItemChildren.Where(targetItem => targetItem.TreeItemName == sourceChildItem.TreeItemName);

                if (foundTargetItem.Count() == 0)
                {
                    continue;
                }

                this.OverwriteTreeItemRecursive(stateLayer, sourceChildItem, foundTargetItem.First());
            }
        }

        private void ApplyByPathMappingToAllRule(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow rowToTakeMappingFrom, List<RSTranslatorControllerStateDO.MappingTreeItemsRow> allItemsForChangeList)
        {
            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> itemWorkingPositionToNotifyUIAbout = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();

            foreach (var mappingTreeRowToChange in allItemsForChangeList)
            {
                // The source row is in the target list and is skipped, so its mapping is not
                // copied onto itself.
                if (mappingTreeRowToChange != rowToTakeMappingFrom)
                {
                    this.CopyMapping(stateLayer, rowToTakeMappingFrom, mappingTreeRowToChange);
                    // Only rows in the same position as the source are shown in the UI. Other
                    // positions repaint when they become active.
                    if (mappingTreeRowToChange.WorkingPositionID == rowToTakeMappingFrom.WorkingPositionID)
                    {
                        itemWorkingPositionToNotifyUIAbout.Add(mappingTreeRowToChange);
                    }
                }
            }

            foreach (var rowToTakeNotifyUIFrom in itemWorkingPositionToNotifyUIAbout)
            {
                this.NotifyMappingTreeItemMappingChanged(rowToTakeNotifyUIFrom);
                this.NotifyOutputFileDataChanged();
            }
        }

        /// <summary>
        /// Get a list of all mapping tree items with the same name
        /// </summary>
        /// <param name="stateLayer">Layer</param>
        /// <param name="rowToTakeMappingFrom">Mapping tree item to take the apply to all rules and mapping from</param>
        /// <param name="ruleForCurrentTreeItem">Apply to all rule for this mapping tree item</param>
        /// <param name="currentRootNode">First-level RML item.</param>
        /// <param name="xsltPathForCurrentRow">XSLT path to rowToTakeMappingFrom item </param>
        /// <returns>A list of filtered items</returns>
        private List<RSTranslatorControllerStateDO.MappingTreeItemsRow> GetItemsWithSameName(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow rowToTakeMappingFrom, RMLSchemaApplyToAllMappingRule ruleForCurrentTreeItem, RSTranslatorControllerStateDO.MappingTreeItemsRow currentRootNode, string xsltPathForCurrentRow)
        {
            // Names are compared without regard to case. Only rows flagged for apply-to-all are
            // included. The rule-type term compares the source's own rule with itself, so it does
            // not narrow the list by row.
            return stateLayer.GetMappingTreeItemsForAllPositions().Where(item => item.TreeItemName.ToLower() == rowToTakeMappingFrom.TreeItemName.ToLower() && !item.IsIsApplyMappingToAllNull() && item.IsApplyMappingToAll && ruleForCurrentTreeItem.RuleType == stateLayer.RMLSchemaData.GetApplyToAllMappingRulesForMappingTreeItem(currentRootNode.TreeItemName, xsltPathForCurrentRow).RuleType).ToList();
        }

        /// <summary>
        /// Get a list of all mapping tree items with the same name and XSLT path
        /// </summary>
        /// <param name="stateLayer">Layer</param>
        /// <param name="rowToTakeMappingFrom">Mapping tree item to take the apply to all rules and mapping from</param>
        /// <param name="ruleForCurrentTreeItem">Apply to all rule for this mapping tree item</param>
        /// <param name="currentRootNode">First-level RML item.</param>
        /// <param name="xsltPathForCurrentRow">XSLT path to rowToTakeMappingFrom item </param>
        /// <returns>A list of filtered items</returns>
        private List<RSTranslatorControllerStateDO.MappingTreeItemsRow> GetItemsWithSameXSLTPath(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow rowToTakeMappingFrom, RMLSchemaApplyToAllMappingRule ruleForCurrentTreeItem, string xsltPathForCurrentRow, RSTranslatorControllerStateDO.MappingTreeItemsRow currentRootNode)
        {
            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> allItemsForChangeList = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();
            foreach (var mappingTreeItem in this.GetItemsWithSameName(stateLayer, rowToTakeMappingFrom, ruleForCurrentTreeItem, currentRootNode, xsltPathForCurrentRow))
            {
                // The path is worked out within each row's own position, so equal paths in
                // different positions match.
                var currentXSLT = stateLayer.GetXSLTPathToMappingTreeItemRow(mappingTreeItem.WorkingPositionID, mappingTreeItem);

                if (xsltPathForCurrentRow == currentXSLT)
                {
                    allItemsForChangeList.Add(mappingTreeItem);
                }
            }
            return allItemsForChangeList;
        }

        /// <summary>
        ///     Creates default custom buckets.
        /// </summary>
        /// <param name="stateLayer">Layer for which custom buckets will be created</param>
        internal void CreateDefaultCustomBuckets(SOLRETOR.Business.StateLayers.StateLayer stateLayer)
        {
            this.CustomBucketsController.AddDefaultCustomBuckets(stateLayer);
        }

        /// <summary>
        ///     Add new Global Custom Bucket item.
        /// </summary>
        /// <param name="stateLayer">InputSource Active Layer</param>
        /// <param name="customBucketName">Name of new Custom Bucket.</param>
        internal void AddCustomBucket(SOLRETOR.Business.StateLayers.StateLayer stateLayer, string customBucketName)
        {
            this.RememberCurrentUndoRedoState(stateLayer);

            stateLayer.AddNewGlobalCustomBucket(customBucketName);

            this.NotifyCustomBucketTreeItemMappingChanged();
        }

        /// <summary>
        ///     Maps Custom Buckets Dock item to custom bucket item.
        /// </summary>
        /// <param name="stateLayer">Layer for which custom bucket will be mapped</param>
        /// <param name="customBucketNodeType">Custom Bucket Attribute/Dimension</param>
        /// <param name="customBucketRow">Custom Bucket row item</param>
        /// <param name="sourceID">ID of the input data set column.</param>
        /// <param name="mappingType">Type of the input column column to be mapped custom bucket to..</param>
        internal void MapCustomBucketToTreeItem(SOLRETOR.Business.StateLayers.StateLayer stateLayer, CustomBucketNodeType customBucketNodeType, RSTranslatorControllerStateDO.GlobalCustomBucketsRow customBucketRow, int sourceID, PositionDataTreeItemMappingType mappingType)
        {
            this.RememberCurrentUndoRedoState(stateLayer);

            // For an input column the column name is passed along with the ID. For other mapping
            // types the name is null.
            string sourceValue = mappingType == PositionDataTreeItemMappingType.InputDatasetColumn ?
                stateLayer.GetInputDatasetColumn(sourceID).ColumnName : null;

            this.CustomBucketsController.MapCustomBucketToItem(customBucketNodeType, customBucketRow, sourceID, sourceValue, mappingType);

            this.NotifyCustomBucketTreeItemMappingChanged();
        }

        /// <summary>
        ///     Updates row contains custom bucket mapping referred other mapping objects
        /// </summary>
        /// <param name="stateLayer">Layer where updating happen</param>
        /// <param name="customBucketNodeType">Custom Bucket Attribute/Dimension</param>
        /// <param name="customBucketRow">Custom Bucket Row</param>
        /// <param name="sourceColumnID">Source Column ID (may be null)</param>
        /// <param name="calculatedFieldID">Calculated Field ID (may be null)</param>
        /// <param name="lookUpRuleID">Look Up Rule ID (may be null)</param>
        /// <param name="mappingType">Mapping Type</param>
        /// <param name="mappingValue">Mapping value</param>
        public void UpdateCustomBucketMapping(
                                                SOLRETOR.Business.StateLayers.StateLayer stateLayer,
                                                CustomBucketNodeType customBucketNodeType,
                                                RSTranslatorControllerStateDO.GlobalCustomBucketsRow customBucketRow,
                                                int? sourceColumnID,
                                                int? calculatedFieldID,
                                                int? lookUpRuleID,
                                                PositionDataTreeItemMappingType mappingType,
                                                string mappingValue)
        {
            this.RememberCurrentUndoRedoState(stateLayer);

            this.CustomBucketsController.UpdateCustomBucketMapping(customBucketNodeType, customBucketRow, sourceColumnID, calculatedFieldID, lookUpRuleID, mappingType, mappingValue);

            this.NotifyCustomBucketTreeItemMappingChanged();
        }

        /// <summary>
        ///     Cleanup Custom Bucket Mapping
        /// </summary>
        /// <param name="stateLayer">Layer where cleanup will happen</param>
        /// <param name="customBucketNodeType">Custom Bucket Attribute/Dimension</param>
        /// <param name="customBucketRow">Custom Bucket Row</param>
        public void CleanupCustomBucketMapping(SOLRETOR.Business.StateLayers.StateLayer stateLayer, CustomBucketNodeType customBucketNodeType, RSTranslatorControllerStateDO.GlobalCustomBucketsRow customBucketRow)
        {
            this.RememberCurrentUndoRedoState(stateLayer);

            this.CustomBucketsController.CleanupCustomBucketMapping(customBucketNodeType, customBucketRow);

            this.NotifyCustomBucketTreeItemMappingChanged();
        }

        /// <summary>
        ///     Check if we can delete this custom bucket
        /// </summary>
        /// <param name="stateLayer">Layer</param>
        /// <param name="customBucketRow">Custom Bucket Row to delete</param>
        /// <returns>True, if we can delete, False otherwise</returns>
        internal bool CanDeleteCustomBucket(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.GlobalCustomBucketsRow customBucketRow)
        {
            return this.CustomBucketsController.CanDeleteCustomBucket(customBucketRow);
        }

        /// <summary>
        ///     Deletes Custom Bucket row.
        /// </summary>
        /// <param name="stateLayer">Layer where deletion will be happen</param>
        /// <param name="customBucketRow">Custom Bucket Row to delete</param>
        public void DeleteCustomBucket(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.GlobalCustomBucketsRow customBucketRow)
        {
            this.RememberCurrentUndoRedoState(stateLayer);

            // The post-process rule is removed before the bucket, so no rule stays pointing at a
            // deleted bucket.
            stateLayer.DeletePostProcessRuleFromCustomBucket(customBucketRow, false);

            this.CustomBucketsController.DeleteCustomBucket(customBucketRow);

            // Committing removes the deleted bucket from the row collection, so later lookups do
            // not see it.
            this.StateDO.GlobalCustomBuckets.AcceptChanges();
            this.NotifyCustomBucketTreeItemMappingChanged();
        }

        /// <summary>
        ///     Updates all rule types in filter expression.
        /// </summary>
        /// <param name="referenceRow">Reference item with updated rule type.</param>
        protected void UpdateFilterExpressionTypeForAllItems(RSTranslatorControllerStateDO.FilterExpressionItemsRow referenceRow)
        {
            // Rows marked Deleted are skipped, because reading fields of a deleted DataRow throws.
            foreach (RSTranslatorControllerStateDO.FilterExpressionItemsRow filterItem in
                    this.StateDO.FilterExpressionItems.Where(
                                                            expressionItem =>
                                                            expressionItem.RowState !=
                                                            System.Data.DataRowState.Deleted && expressionItem.FilterExpressionID ==
                                                            referenceRow.FilterExpressionID))
            {
                // All items of one expression share one AND/OR type, and the item just edited sets
                // it.
                filterItem.FilterExpressionType = referenceRow.FilterExpressionType;
            }
        }

        /// <summary>
        ///     Gets input dataset column by its ID.
        /// </summary>
        /// <param name="columnID">Column ID</param>
        /// <returns>Returns input dataset column by its ID.</returns>
        /// <exception cref="System.Exception">Thrown when no column with such ID exists.</exception>
        public RSTranslatorControllerStateDO.InputDatasetColumnsRow GetInputDatasetColumn(int columnID)
        {
            // Deleted rows are excluded because reading their ID throws.
            var columns = this.StateDO.InputDatasetColumns.Where(inputDatasetColumn =>
                                                                inputDatasetColumn.RowState != System.Data.DataRowState.Deleted &&
                                                                inputDatasetColumn.ID == columnID);
            if (columns.Count() == 0)
            {
                throw new System.Exception(string.Format("No Input Dataset Column found for ID {0}", columnID));
            }

            return columns.First();
        }

        /// <summary>
        ///     Sets the project name and notifies all views about the project state.
        /// </summary>
        /// <param name="projectName">The name of the project.</param>
        public void SetProjectName(string projectName)
        {
            this.ProjectName = projectName;
            this.NotifyProjectStateChanged();
        }

        /// <summary>
        /// Sibling rules under the same group parent share one rule type. Changed siblings are
        /// collected so that each can be repainted.
        /// </summary>
        private void UpdateRuleTypeForSiblings(
            SOLRETOR.Business.StateLayers.StateLayer stateLayer,
            RSTranslatorControllerStateDO.FilterExpressionsRow expression,
            string ruleType,
            List<RSTranslatorControllerStateDO.FilterExpressionsRow> changedRulesList,
            bool forGlobalFilter)
        {
            // Top-level expressions have no siblings to sync.
            if (expression.IsGroupParentIDNull())
            {
                return;
            }

            RSTranslatorControllerStateDO.FilterExpressionsRow parent = forGlobalFilter ?
                stateLayer.GetGlobalFilterExpressionFromActiveWorkingPosition(expression.GroupParentID) :
                stateLayer.GetFilterExpressionFromActiveWorkingPosition(expression.GroupParentID);

            if (parent == null)
            {
                return;
            }

            IEnumerable<RSTranslatorControllerStateDO.FilterExpressionsRow> rules =
                forGlobalFilter ?
                    stateLayer.GetGlobalFilterExpressionChildren(parent) :
                    stateLayer.GetFilterExpressionChildren(parent);

            foreach (RSTranslatorControllerStateDO.FilterExpressionsRow rule in rules)
            {
                if (rule != expression)
                {
                    rule.RuleType = ruleType;
                    changedRulesList.Add(rule);
                }
            }
        }

        private void NotifyFilterExpressionListChanged(List<RSTranslatorControllerStateDO.FilterExpressionsRow> notificationList)
        {
            foreach (var rule in notificationList)
            {
                this.NotifyFilterExpressionChanged(rule);
            }
        }

        #region "Undo / Redo"

        /// <summary>
        ///     Performs undo action.
        /// </summary>
        /// <param name="layerManager">Layer manager.</param>
        public void Undo(RSTranslatorLayerManager layerManager)
        {
            this.UndoCurrentState(layerManager);
            this.NotifyUndoAvailabilityChanged();
        }

        /// <summary>
        ///     Performs redo action.
        /// </summary>
        /// <param name="layerManager">Layer manager.</param>
        public void Redo(RSTranslatorLayerManager layerManager)
        {
            this.RedoCurrentState(layerManager);
            this.NotifyUndoAvailabilityChanged();
        }

        /// <summary>
        ///     Validates the mapping, generates mapping and writes it to the file.
        ///     Generates Validation Report.
        /// </summary>
        /// <param name="layerManager">Layers Manager</param>
        /// <param name="outputFileName">Output file name.</param>
        /// <param name="reportFileName">Output report file name.</param>
        /// <param name="mappingGeneratorType">Mapping Generator Type (IMappingGenerator interface)</param>
        /// <returns>false if result of generation not success (mapping or validation report was not created correctly), otherwise true</returns>
        public bool GenerateMappingFile(RSTranslatorLayerManager layerManager, string outputFileName, string reportFileName, MappingGeneratorType mappingGeneratorType)
        {
            try       
            {                
                // Any exception during generation or reporting is caught and reported as false.
                if (!MappingGeneratorFactory.Instance.CreateMappingGenerator(mappingGeneratorType).GenerateOutputFile(layerManager, this, outputFileName))
                {
                    return false;
                }

                // The report is generated only when the reporting feature is allowed. Without it,
                // a successful mapping alone returns true.
                if (layerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(FeatureType.ReportDocumentation).IsAllowed
                    && !ReportGeneratorFactory.Instance.CreateReportGenerator(reportFileName).GenerateReport(this.ReportingProxy.ReportingModel, reportFileName))
                {
                    return false;
                }

                // The file paths are stored only after both steps succeed.
                this.CommonStateConfiguration.UpdateIntermediateAndReportFilePath(outputFileName, reportFileName, this.GetReferencePath());

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Validates the mapping
        ///     Generates Validation Report.
        /// </summary>
        /// <param name="layerManager">Layers Manager</param>
        /// <param name="mappingGeneratorType">Mapping Generator Type (IMappingGenerator interface)</param>
        /// <returns>string that represents generated output file</returns>
        public string GenerateMappingInfoToString(RSTranslatorLayerManager layerManager, MappingGeneratorType mappingGeneratorType)
        {
            return MappingGeneratorFactory.Instance.CreateMappingGenerator(mappingGeneratorType).GenerateInfo(layerManager, this);
        }

        #endregion

        /// <summary>
        ///     Performs synchronization.
        /// </summary>
        /// <param name="deleteNewProjItems">Should new project items be deleted.</param>
        /// <param name="manager">LayersManager to retrieve schema version from</param>
        public void DoSynchronization(bool deleteNewProjItems, RSTranslatorLayerManager manager)
        {
            this.RememberCurrentUndoRedoState(manager.ActiveLayer);

            this.Synchronizer.Synchronize(this, deleteNewProjItems, manager);
            this.NotifyMappingTreeChanged(true);
        }

        /// <summary>
        /// Check if item or its child obligatory
        /// </summary>
        /// <param name="item"> Mapping item </param>
        /// <param name="mappingItemForPosition"> collectio od mapping items </param>
        /// <returns> true if item or some child of this item obligatory </returns>
        public bool CheckObligatoryWithChildren(RSTranslatorControllerStateDO.MappingTreeItemsRow item, RSTranslatorControllerStateDO.MappingTreeItemsRow[] mappingItemForPosition)
        {
            if (item.IsObligatory == true)
            {
                return true;
            }

            // Depth-first search that stops at the first obligatory node. Children are matched by
            // ParentID within the passed array only.
            foreach (var child in mappingItemForPosition.Where(child => !child.IsParentIDNull() && child.ParentID == item.ID))
            {
                if (this.CheckObligatoryWithChildren(child, mappingItemForPosition))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a list of references.
        /// </summary>
        /// <returns>List of references to referred columns by mapping</returns>
        public List<UpdateMappingDescriptor> GetAllMappingReferredToColumn(Dictionary<StateLayers.StateLayer, IEnumerable<string>> newInProjWithLayer)
        {
            var resultList = new List<UpdateMappingDescriptor>();
            foreach (var layerWithColumns in newInProjWithLayer)
            {
                var layer = layerWithColumns.Key;
                resultList.AddRange(layer.GetAllMappingReferredToColumn(layerWithColumns.Value));
            }

            return resultList;
        }

        /// <summary>
        /// Clear Columns in Input Dataset, used in Sync
        /// </summary>
        /// <param name="columnsNamesWithLayer">Column names to remove</param>
        public void ClearColumnsInInputDataset(Dictionary<StateLayers.StateLayer, IEnumerable<string>> columnsNamesWithLayer)
        {
            foreach (var columnsWithLayerName in columnsNamesWithLayer)
            {
                var layer = columnsWithLayerName.Key;
                foreach (var expressedColumn in columnsWithLayerName.Value)
                {
                    layer.ClearColumnsInInputDatasetReferredToInputColumn(expressedColumn);
                }

                // Any non-empty column list marks the project dirty, even if no column matched.
                if (columnsWithLayerName.Value.Count() > 0)
                {
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Clean blank column references in mapping items.
        /// </summary>
        /// <param name="layerManager">Project's layer manager</param>
        public void CleanBlankColumnRefsInMappingItems(RSTranslatorLayerManager layerManager)
        {
            foreach (var layer in layerManager)
            {
                if (layer.CleanBlankColumnRefsInMappingItems() > 0)
                {
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Add Column into Input Dataset, used in Sync
        /// </summary>
        /// <param name="newColumnsWithLayers">Column names to add</param>
        public void AddColumnsIntoInputDataset(Dictionary<StateLayers.StateLayer, IEnumerable<string>> newColumnsWithLayers)
        {
            foreach (var columnsWithLayerNames in newColumnsWithLayers)
            {
                var layer = columnsWithLayerNames.Key;
                var columnNames = layer.InputDataStorage.GetColumnNames();

                foreach (var columnToAdd in columnsWithLayerNames.Value)
                {
                    // A column is added only if the data storage actually has it. The name
                    // comparison is case-sensitive.
                    foreach (var colname in columnNames)
                    {
                        if (columnToAdd == colname)
                        {
                            this.StateDO.InputDatasetColumns.AddInputDatasetColumnsRow((int)layer.LayerType, colname, 0, 0, 0, typeof(string).ToString());
                            break;
                        }
                    }
                }

                if (columnsWithLayerNames.Value.Count() > 0)
                {
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        ///     Create Input Data Source Columns List
        /// </summary>
        /// <param name="stateLayer">Input source state layer</param>
        /// <param name="storage">Working data storage. It will be used to pull column names within this method</param>
        public void CreateInputDataSourceColumnsList(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorInputDataStorage storage)
        {
            throw new NotImplementedException("RML4 update: deprecated method");
        }

        /// <summary>
        ///     Create Input Data Source Columns List
        /// </summary>
        protected void CreateInputDataSourceColumnsList()
        {
            throw new NotImplementedException("RML4 update");
        }

        /// <summary>
        ///     Gets RMLPositionTreeNode for of output format items for given position type.
        /// </summary>
        /// <param name="positionType">Position Type that defines which output format tree will be returned</param>
        /// <returns>Returns RMLPositionTreeNode of output format items for given position type.</returns>
        private List<SOLRETOR.Data.RMLPositionTreeNode> GetRMLTreeNodesByPositionType(SOLRETOR.Data.RMLSchemaData schemaData, PositionType positionType)
        {
            // Position names are compared without regard to case. No matching tree throws, with a
            // pointer to the configuration.
            var positionName = schemaData.RMLSchemaConfiguration.GetPositionName(positionType);
            var foundTreeItems =
                schemaData.PositionsTree.Positions
                .Where(treeItem => treeItem.Key.PositionName.ToLower() == positionName.ToLower())
                .Select(treeItem => treeItem.Value);

            if (foundTreeItems.Count() == 0)
            {
                throw new System.Exception(
                                            string.Format(
                                                            "No way to found Tree Structure for Position Name {0}, check the configuration file!",
                                                            positionName));
            }

            return foundTreeItems.First();
        }

        /// <summary>
        ///     Copy additional tree item parameters from rml schema configuration to SOLRETOR schema configuration.
        /// </summary>
        /// <param name="rmlSchemaTreeItem">Tree item.</param>
        /// <param name="newTreeItem"> tree item to update </param>
        public void CopyAdditionalTreeItemParameters(SOLRETOR.Data.RMLPositionTreeNode rmlSchemaTreeItem, RSTranslatorControllerStateDO.MappingTreeItemsRow newTreeItem)
        {
            newTreeItem.IsObligatory = rmlSchemaTreeItem.IsObligatory;
            newTreeItem.IsRequireExpansion = rmlSchemaTreeItem.IsRequireExpansion;
            newTreeItem.IsUsedForMapping = rmlSchemaTreeItem.IsUsedForMapping;
            newTreeItem.TalsaVelRecommended = rmlSchemaTreeItem.TalsaVelRecommended;
            newTreeItem.IsMultipleInstances = rmlSchemaTreeItem.IsMultipleInstances;
            newTreeItem.IsApplyMappingToAll = rmlSchemaTreeItem.IsApplyMappingToAll;
            newTreeItem.TestModeConstant = rmlSchemaTreeItem.TestModeConstant;
            newTreeItem.IsUnary = rmlSchemaTreeItem.IsUnary;
            newTreeItem.IsActive = rmlSchemaTreeItem.IsActive;
            // Unary group membership is not copied from the schema; it is worked out after the
            // tree is built.
            newTreeItem.IsInUnaryGroup = false;
            newTreeItem.IsRestricted = rmlSchemaTreeItem.IsRestricted;
            newTreeItem.TreeItemValue = rmlSchemaTreeItem.TreeItemValue;
            newTreeItem.IsBelongToParent = rmlSchemaTreeItem.IsBelongToParent;

            // The schema type may turn the row into Expression or Constant. Any other type keeps
            // the caller's mapping type.
            if (rmlSchemaTreeItem.TreeItemType == EXPRESSION)
            {
                newTreeItem.TreeItemMappingType = (int)PositionDataTreeItemMappingType.Expression;
            }

            if (rmlSchemaTreeItem.TreeItemType == CONSTANT)
            {
                newTreeItem.TreeItemMappingType = (int)PositionDataTreeItemMappingType.Constant;
            }
        }

        /// <summary>
        ///     Copy additional tree item parameters from source row to new row.
        /// </summary>
        /// <param name="originalTreeItem">Tree item that will be source for values.</param>
        /// <param name="newTreeItem">Tree item that will be the destination.</param>
        private void CopyAdditionalTreeItemParameters(RSTranslatorControllerStateDO.MappingTreeItemsRow originalTreeItem, RSTranslatorControllerStateDO.MappingTreeItemsRow newTreeItem)
        {
            newTreeItem.IsObligatory = originalTreeItem.IsObligatory;
            newTreeItem.IsRequireExpansion = originalTreeItem.IsRequireExpansion;
            newTreeItem.TalsaVelRecommended = originalTreeItem.TalsaVelRecommended;
            newTreeItem.IsUsedForMapping = originalTreeItem.IsUsedForMapping;
            newTreeItem.IsMultipleInstances = originalTreeItem.IsMultipleInstances;
            newTreeItem.TestModeConstant = originalTreeItem.TestModeConstant;
            // The nullable flags are read only after a null check. Null becomes false.
            if (originalTreeItem.IsIsApplyMappingToAllNull())
            {
                newTreeItem.IsApplyMappingToAll = false;
            }
            else
            {
                newTreeItem.IsApplyMappingToAll = originalTreeItem.IsApplyMappingToAll;
            }

            newTreeItem.IsRestricted = originalTreeItem.IsRestricted;
            newTreeItem.IsUnary = originalTreeItem.IsUnary;
            newTreeItem.IsActive = originalTreeItem.IsActive;
            newTreeItem.IsInUnaryGroup = originalTreeItem.IsInUnaryGroup;

            if (originalTreeItem.IsIsBelongToParentNull())
            {
                newTreeItem.IsBelongToParent = false;
            }
            else
            {
                newTreeItem.IsBelongToParent = originalTreeItem.IsBelongToParent;
            }
        }

        /// <summary>
        /// Copy mapping from one tree item (rootRow) to another one
        /// </summary>
        /// <param name="stateLayer">Layer</param>
        /// <param name="originalTreeItem"> row to take mapping from</param>
        /// <param name="newTreeItem"> row where we want to copy the mapping to</param>
        private void DuplicateTreeItemMapping(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow originalTreeItem, RSTranslatorControllerStateDO.MappingTreeItemsRow newTreeItem)
        {
            newTreeItem.TreeItemMappingType = originalTreeItem.TreeItemMappingType;

            // Each reference is copied, or set to null when the source has none, so the target
            // mirrors the source exactly.
            if (originalTreeItem.IsInputDatasetColumnIDNull())
            {
                newTreeItem.SetInputDatasetColumnIDNull();
            }
            else
            {
                newTreeItem.InputDatasetColumnID = originalTreeItem.InputDatasetColumnID;
            }

            if (originalTreeItem.IsTreeItemValueNull())
            {
                newTreeItem.SetTreeItemValueNull();
            }
            else
            {
                newTreeItem.TreeItemValue = originalTreeItem.TreeItemValue;
            }

            if (originalTreeItem.IsCalculatedFieldIDNull())
            {
                newTreeItem.SetCalculatedFieldIDNull();
            }
            else
            {
                newTreeItem.CalculatedFieldID = originalTreeItem.CalculatedFieldID;
            }

            if (originalTreeItem.IsLookUpRuleIDNull())
            {
                newTreeItem.SetLookUpRuleIDNull();
            }
            else
            {
                newTreeItem.LookUpRuleID = originalTreeItem.LookUpRuleID;
            }

            if (originalTreeItem.IsPostProcessRuleIDNull())
            {
                originalTreeItem.SetPostProcessRuleIDNull();
            }
            else
            {
                // The post-process rule is duplicated as a new rule for the target, not shared
                // with the source.
                stateLayer.DuplicateTreeItemPostProcessRule(originalTreeItem, newTreeItem, false);
            }
        }

        /// <summary>
        ///     Gets next available ID for mapping tree item.
        /// </summary>
        /// <param name="stateLayer">Layer.</param>
        /// <param name="positionID">ID of the working position.</param>
        /// <returns>Returns next available ID for mapping tree.</returns>
        private int GetNextAvailableIDForMappingTree(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int positionID)
        {
            var result =
                stateLayer.GetMappingTreeItemsByPositionID(positionID).OrderByDescending(
                                                                                 item => item.ID);
            // The next ID is the maximum plus one, or 1 for an empty position. Example: IDs 1, 2
            // and 7 give 8.
            return (result.Count() == 0 ? 0 : result.First().ID) + 1;
        }

        /// <summary>
        ///     Builds list of children nodes for current output format translation (tree node).
        ///     RECURSIVE.
        /// </summary>
        /// <param name="stateLayer">Layer where root nodes will be returned.</param>
        /// <param name="activePositionID">Active Working Position ID</param>
        /// <param name="currentTreeItemID">ID of the node to use a root of the children.</param>
        /// <param name="rowsList">Output list of children nodes.</param>
        private void BuildTreeNodesListRecursive(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int activePositionID, int currentTreeItemID, List<RSTranslatorControllerStateDO.MappingTreeItemsRow> rowsList)
        {
            // A missing root adds nothing to the list, but its children are still collected.
            var nodeToBeDeleted = stateLayer.GetMappingTreeItemsByPositionID(activePositionID).Where(node => node.ID == currentTreeItemID);

            if (nodeToBeDeleted.Count() != 0)
            {
                rowsList.Add(nodeToBeDeleted.First());
            }

            foreach (var childNodeToDuplicate in stateLayer.GetMappingTreeItemsByPositionID(activePositionID).Where(o => !o.IsParentIDNull() && o.ParentID == currentTreeItemID))
            {
                this.BuildTreeNodesListRecursive(stateLayer, activePositionID, childNodeToDuplicate.ID, rowsList);
            }
        }

        /// <summary>
        /// Update the mapping tree's relative positions of the duplicated node and the sibling nodes right after it.
        /// </summary>
        /// <param name="stateLayer">Layer</param>
        /// <param name="duplicatedNodeRow">Row for the duplicated node.</param>
        private void RecalculateRelativePositionsForDuplicatedNode(SOLRETOR.Business.StateLayers.StateLayer stateLayer, SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow duplicatedNodeRow)
        {
            // get the siblings of the nodes (same level within the mapping tree)
            var siblingRows = stateLayer.GetTreeItemsOnTheSameLevel(duplicatedNodeRow);

            // process them
            foreach (var sibling in siblingRows)
            {
                // skip the node that was just duplicated
                if (sibling == duplicatedNodeRow)
                {
                    continue;
                }

                // increment the relative position by 1 of each node after the duplicated row
                if (sibling.RelativePositionInTree >= duplicatedNodeRow.RelativePositionInTree)
                {
                    sibling.RelativePositionInTree++;
                }
            }
        }

        /// <summary>
        /// Update the mapping tree's relative positions of the nodes following the node to be deleted.
        /// </summary>
        /// <param name="stateLayer">Layer</param>
        /// <param name="toBeDeletedNodeRow">Row for the node to be deleted.</param>
        private void RecalculateRelativePositionsForNodeToBeDeleted(SOLRETOR.Business.StateLayers.StateLayer stateLayer, SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow toBeDeletedNodeRow)
        {
            // get the children in the same level of the parent item of the node that's about to be deleted
            var siblingRows = stateLayer.GetTreeItemsOnTheSameLevel(toBeDeletedNodeRow);

            // process them
            foreach (var sibling in siblingRows)
            {
                // skip the node that's about to be deleted
                if (sibling == toBeDeletedNodeRow)
                {
                    continue;
                }

                // for all siblings after the node that's about to be deleted, decrement the relative positions
                if (sibling.RelativePositionInTree > toBeDeletedNodeRow.RelativePositionInTree)
                {
                    sibling.RelativePositionInTree--;
                }
            }
        }

        /// <summary>
        /// Checks that all mapping items belong to custom redefined unary groups.
        /// </summary>
        /// <param name="stateLayer">Layer</param>
        /// <param name="newWorkingPositionID">Working Position ID</param>
        private void RecalculateUnaryGroups(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int newWorkingPositionID)
        {
            foreach (var mappingTreeItem in stateLayer.GetMappingTreeItemsByPositionID(newWorkingPositionID))
            {
                if (mappingTreeItem.IsUnary)
                {
                    // Only unary nodes are marked; all others keep the false set while copying.
                    mappingTreeItem.IsInUnaryGroup = this.GetUnaryPositionGroup(stateLayer, mappingTreeItem) != null;
                }
            }
        }

        /// <summary>
        /// Get a list of mapping tree items for the respected working position
        /// by searching for the path in the XSLT element attribute
        /// </summary>
        /// <param name="stateLayer">Layer</param> 
        /// <param name="workingPositionID">Id of the working position</param>
        /// <param name="xsltPath">XSLT path to search for</param>
        /// <returns>List of filtered mapping tree items</returns>
        public List<RSTranslatorControllerStateDO.MappingTreeItemsRow> GetMappingTreeItemsByXSLTPath(SOLRETOR.Business.StateLayers.StateLayer stateLayer, int workingPositionID, string xsltPath)
        {
            List<RSTranslatorControllerStateDO.MappingTreeItemsRow> mappingTreeItemList = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();
            var listOfMappingTreeItems = stateLayer.GetMappingTreeItemsByPositionID(workingPositionID);

            foreach (RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem in listOfMappingTreeItems)
            {
                if (stateLayer.GetXSLTPathToMappingTreeItemRow(mappingTreeItem.WorkingPositionID, mappingTreeItem) == xsltPath)
                {
                    mappingTreeItemList.Add(mappingTreeItem);
                }
            }

            return mappingTreeItemList;
        }

        /// <summary>
        ///     Check that for requested item belongs to redefined unary groups.
        /// </summary>
        /// <param name="stateLayer">Layer.</param>
        /// <param name="mappingTreeItem">Row of the tree item to check group for.</param>
        /// <returns>Unary position group of the item, or null if it belongs to none.</returns>
        public RMLSchemaUnaryPositionGroup GetUnaryPositionGroup(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow mappingTreeItem)
        {
            int workingPositionID = mappingTreeItem.WorkingPositionID;
            // The group is looked up by position name and XSLT path, so the row's position must
            // exist in this layer.
            PositionType positionType = SOLRETOR.Data.PostionTypeProxy.Instance.GetPostionTypeByID(stateLayer.GetPositionByID(workingPositionID).TypeID);
            string positionName = stateLayer.GetRMLSchemaConfiguration().GetPositionName(positionType);
            string xsltPath = stateLayer.GetXSLTPathToMappingTreeItemRow(workingPositionID, mappingTreeItem);
            return stateLayer.RMLSchemaData.GetUnaryPositionGroupForMappingTreeItem(positionName, xsltPath);
        }

        /// <summary>
        /// Updates status of the node (activity). 
        /// Changed status is being applied to siblings for Unary nodes and to other restricted nodes in group for Restricted nodes.
        /// </summary>
        /// <param name="stateLayer">Layer.</param>
        /// <param name="selectedRow">Operated node.</param>
        /// <param name="newState">Activation status (true = active, false = inactive)</param>
        private void UpdateTreeItemActivationStatus(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow selectedRow, bool newState)
        {
            // Plain nodes have no activation group, so this step is skipped for them.
            if (selectedRow.IsUnary || selectedRow.IsRestricted)
            {
                this.ActivateTreeNode(stateLayer, selectedRow.WorkingPositionID, selectedRow.ID, newState);
            }
        }

        /// <summary>
        ///     Clears state.
        /// </summary>
        public void CleanupCurrentState()
        {
            this.StateDO.Clear();
            this.UndoRedoManager.Clear();
        }

        /// <summary>
        ///     Gets current undo/redo state of the controller state.
        /// </summary>
        /// <param name="stateLayer">Current layer.</param>
        /// <returns>Returns current undo/redo state.</returns>
        private RSTranslatorUndoRedoState GetCurrentUndoRedoState(SOLRETOR.Business.StateLayers.StateLayer stateLayer)
        {
            // Everything undo restores is captured here: the data set, the header, the active
            // layer and position, the dirty flag and the post-processing flag.
            return new RSTranslatorUndoRedoState(this.StateDO, this.FileHeader,  stateLayer.LayerType, stateLayer.ActivePositionID, this.IsDirty, this.PostProcessingEnabled);
        }

        /// <summary>
        ///     Remembers current undo/redo state of the controller state.
        /// </summary>
        /// <param name="stateLayer">Layer.</param>
        public void RememberCurrentUndoRedoState(SOLRETOR.Business.StateLayers.StateLayer stateLayer)
        {
            // Pushing makes the project dirty, because every recorded step is an unsaved change.
            this.UndoRedoManager.PushState(this.GetCurrentUndoRedoState(stateLayer));
            this.NotifyUndoAvailabilityChanged();
            this.IsDirty = true;
            this.NotifyProjectStateChanged();
        }

        /// <summary>
        ///     Restores current state from the specified state.
        /// </summary>
        /// <param name="layerManager">Layer manager.</param>
        /// <param name="newState">New state to be restored new state to be restored.</param>
        private void RestoreCurrentUndoRedoState(RSTranslatorLayerManager layerManager, RSTranslatorUndoRedoState newState)
        {
            // Undo or redo with nothing on the stack returns null and leaves the state unchanged.
            if (newState == null)
            {
                return;
            }

            // StateDO is replaced as a whole, so any row references held by views and by the
            // layers' caches go stale. The caches are dropped, and the notifications below make
            // the views reload.
            this.StateDO = newState.StateDO;
            foreach (SOLRETOR.Business.StateLayers.StateLayer stateLayer in layerManager)
            {
                stateLayer.CleanupCaches();
            }
            this.FileHeader = newState.FileHeader;
            // This goes through the property setter, which compares with the header just restored
            // and may set IsDirty. The line after it then overwrites IsDirty with the stored
            // value.
            this.PostProcessingEnabled = newState.EnablePostProcessing;

            this.IsDirty = newState.IsDirty;
            this.NotifyProjectStateChanged();

            // The layer is switched before the position, because the position ID refers to the
            // restored layer.
            layerManager.ActiveLayerType = newState.LayerType;
            layerManager.ActiveLayer.SetActivePositionID(newState.LayerPositionID, true);

            this.NotifyNewMappingCreated();
            this.NotifyCustomBucketTreeItemMappingChanged();
            this.NotifyGlobalFiltersMappingChanged();
        }

        /// <summary>
        ///     Performs undo action.
        /// </summary>
        /// <param name="layerManager">Layer manager.</param>
        private void UndoCurrentState(RSTranslatorLayerManager layerManager)
        {
            // The current state is passed in so the manager can keep it for redo.
            RSTranslatorUndoRedoState undoneState = this.UndoRedoManager.Undo(this.GetCurrentUndoRedoState(layerManager.ActiveLayer));
            this.RestoreCurrentUndoRedoState(layerManager, undoneState);
            this.NotifyUndoAvailabilityChanged();
        }

        /// <summary>
        ///     Performs redo action.
        /// </summary>
        /// <param name="layerManager">Layer manager.</param>
        private void RedoCurrentState(RSTranslatorLayerManager layerManager)
        {
            RSTranslatorUndoRedoState undoneState = this.UndoRedoManager.Redo(this.GetCurrentUndoRedoState(layerManager.ActiveLayer));
            this.RestoreCurrentUndoRedoState(layerManager, undoneState);
            this.NotifyUndoAvailabilityChanged();
        }

        /// <summary>
        /// The copy mapping.
        /// </summary>
        /// <param name="stateLayer">Layer</param>
        /// <param name="rowFrom">The row from.</param>
        /// <param name="rowTo">The row to.</param>
        private void CopyMapping(SOLRETOR.Business.StateLayers.StateLayer stateLayer, RSTranslatorControllerStateDO.MappingTreeItemsRow rowFrom, RSTranslatorControllerStateDO.MappingTreeItemsRow rowTo)
        {
            // Unmapped sources leave the target untouched. Null fields in the source do not clear
            // the target, so older target references can remain.
            if (!stateLayer.IsMappingTreeItemMapped(rowFrom))
            {
                return;
            }

            rowTo.TreeItemMappingType = rowFrom.TreeItemMappingType;

            if (!rowFrom.IsTreeItemValueNull())
            {
                rowTo.TreeItemValue = rowFrom.TreeItemValue;
            }

            if (!rowFrom.IsInputDatasetColumnIDNull())
            {
                rowTo.InputDatasetColumnID = rowFrom.InputDatasetColumnID;
            }

            if (!rowFrom.IsCalculatedFieldIDNull())
            {
                rowTo.CalculatedFieldID = rowFrom.CalculatedFieldID;
            }

            if (!rowFrom.IsLookUpRuleIDNull())
            {
                rowTo.LookUpRuleID = rowFrom.LookUpRuleID;
            }
        }

        #region "Notification to Update UI"

        /// <summary>
        ///     Notify all views that new mapping is created.
        /// </summary>
        public void NotifyNewMappingCreated()
        {
            this.NotifySourceColumnsListChanged();
            this.NotifyPositionsListChanged();
            this.NotifyMappingTreeChanged(true);
            this.NotifyOutputFileDataChanged();
            this.NotifyFilterExpressionListChanged();
            this.NotifyFilteringListChanged();
            this.NotifyCustomBucketTreeItemMappingChanged();
            this.NotifyGlobalFiltersMappingChanged();
        }

        /// <summary>
        ///     Notify all views active position changs.
        /// </summary>
        /// <param name="needUpdateMappingTree">Determines need to update mapping tree or not.</param>
        public void NotifyActivePositionUpdated(bool needUpdateMappingTree)
        {
            this.NotifySourceColumnsListChanged();
            this.NotifyMappingTreeChanged(needUpdateMappingTree);
            this.NotifyOutputFileDataChanged();
            this.NotifyFilterExpressionListChanged();
            this.NotifyFilteringListChanged();
        }

        /// <summary>
        ///     Notifies all views that filter expression list is changed.
        /// </summary>
        private void NotifyFilterExpressionListChanged()
        {
            if (this.OnFilterExpressionListChanged != null)
            {
                this.OnFilterExpressionListChanged();
            }
        }

        /// <summary>
        ///     Notifies all views that filter expression is changed.
        /// </summary>
        /// <param name="expression">Changed filter expression.</param>
        private void NotifyFilterExpressionChanged(RSTranslatorControllerStateDO.FilterExpressionsRow expression)
        {
            if (this.OnFilterExpressionChanged != null)
            {
                this.OnFilterExpressionChanged(expression);
            }
        }

        /// <summary>
        ///     Notify all views that Column List is updated.
        /// </summary>
        public void NotifySourceColumnsListChanged()
        {
            if (this.OnColumnsListChanged != null)
            {
                this.OnColumnsListChanged();
            }
        }

        /// <summary>
        ///     Notify all views that list of positions is changed.
        /// </summary>
        private void NotifyPositionsListChanged()
        {
            if (this.OnPositionsListChanged != null)
            {
                this.OnPositionsListChanged();
            }
        }

        /// <summary>
        ///     Notify all views that an item of the positions list is changed.
        /// </summary>
        private void NotifyPositionsListItemChanged(RSTranslatorControllerStateDO.WorkingPositionsRow positionListItem)
        {
            if (this.OnPositionsListItemChanged != null)
            {
                this.OnPositionsListItemChanged(positionListItem);
            }
        }

        /// <summary>
        ///     Notify all views that Output File parameters changed.
        /// </summary>
        public void NotifyOutputFileDataChanged()
        {
            if (this.OnOutputFileConditionsChanged != null)
            {
                this.OnOutputFileConditionsChanged(this, new EventArgs());
            }
        }

        /// <summary>
        ///     Notify all views that Filtering list is changed.
        /// </summary>
        public void NotifyFilteringListChanged()
        {
            if (this.OnFilteringListChanged != null)
            {
                this.OnFilteringListChanged();
            }
        }

        /// <summary>
        ///     Notify all views that Filtering list item is changed.
        /// </summary>
        /// <param name="filterItem">Changed item.</param>
        private void NotifyFilteringListItemChanged(SOLRETOR.Data.RSTranslatorControllerStateDO.FilterExpressionItemsRow filterItem)
        {
            if (this.OnFilteringListItemChanged != null)
            {
                this.OnFilteringListItemChanged(filterItem);
            }
        }

        /// <summary>
        ///     Notify all views that Mapping tree has been changed.
        /// </summary>
        /// <param name="needExpandMappingTree">Flag which defines that tree need to be expanded.</param>
        public void NotifyMappingTreeChanged(bool needExpandMappingTree)
        {
            if (this.OnMappingTreeChanged != null)
            {
                this.OnMappingTreeChanged(needExpandMappingTree);
            }
        }

        /// <summary>
        ///     Notify all views that Mapping item has been changed.
        /// </summary>
        /// <param name="mappingItem">Changed mapping item.</param>
        private void NotifyMappingTreeItemMappingChanged(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingItem)
        {
            if (this.OnMappingTreeItemMappingChanged != null)
            {
                this.OnMappingTreeItemMappingChanged(mappingItem);
            }
        }

        /// <summary>
        ///     Notifies all views that active mapping item has been changed.
        /// </summary>
        /// <param name="mappingItem">Changed mapping item.</param>
        private void NotifyActiveMappingTreeItemChanged(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingItem)
        {
            if (this.OnActiveMappingTreeItemChanged != null)
            {
                this.OnActiveMappingTreeItemChanged(mappingItem);
            }
        }

        /// <summary>
        ///     Notify all views about Custom Buckets tree item mapping changed event.
        /// </summary>
        public void NotifyCustomBucketTreeItemMappingChanged()
        {
            if (this.OnCustomBucketsTreeItemMappingChanged != null)
            {
                this.OnCustomBucketsTreeItemMappingChanged();
            }
        }

        /// <summary>
        ///     Notify about Global filters staff has been chenged.
        /// </summary>
        public void NotifyGlobalFiltersMappingChanged()
        {
            if (this.OnGlobalFiltersMappingChanged != null)
            {
                this.OnGlobalFiltersMappingChanged();
            }
        }

        /// <summary>
        ///     Notify all views that Undo/Redo functionality availability has been changed.
        /// </summary>
        private void NotifyUndoAvailabilityChanged()
        {
            if (this.OnUndoRedoAvailabilityChanged != null)
            {
                this.OnUndoRedoAvailabilityChanged();
            }
        }

        /// <summary>
        ///     Notify all views that mapping options has been changed.
        /// </summary>
        public void NotifyProjectStateChanged()
        {
            if (this.OnProjectStateChanged != null)
            {
                // The three constant flags are always sent as true.
                ProjectStateChangedEventArgs args = new ProjectStateChangedEventArgs(
                    this.ProjectName, true, true, true, this.IsDirty, this.ArePositionItemsPresent(), this.StateDO.WorkingPositions.Count);

                this.OnProjectStateChanged(args);
            }
        }

        /// <summary>
        ///     Notify all views that output files have been changed.
        /// </summary>
        public void NotifyOutputFilesChanged()
        {
            if (this.OnOutputFilesChanged != null)
            {
                this.OnOutputFilesChanged(this, new EventArgs());
            }
        }

        /// <summary>
        ///     Notify all views that calculated fields list was changed.
        /// </summary>
        public void NotifyCalculatedFieldsChanged()
        {
            if (this.OnCalculatedFieldsChanged != null)
            {
                this.OnCalculatedFieldsChanged();
            }
        }

        /// <summary>
        /// Notify all views that look up rules list was changed.
        /// </summary>
        public void NotifyLookUpRulesChanged()
        {
            if (this.OnLookUpRulesChanged != null)
            {
                this.OnLookUpRulesChanged();
            }
        }

        /// <summary>
        /// Notify all views that post process rules list was changed.
        /// </summary>
        public void NotifyPostProcessRulesChanged()
        {
            if (this.OnPostProcessRulesChanged != null)
            {
                this.OnPostProcessRulesChanged(this, new EventArgs());
            }
        }

        /// <summary>
        ///     Notify all views that new Transaltion Process was started.
        /// </summary>
        public void NotifyTranslationProcessStarted()
        {
            if (this.OnTranslationProcessStarted != null)
            {
                this.OnTranslationProcessStarted(this, null);
            }
        }

        /// <summary>
        ///     Notify all views that new message received from Translation Process.
        /// </summary>
        public void NotifyTranslationProcessMessageReceived(string message)
        {
            if (this.OnTranslationProcessMessageReceived != null)
            {
                this.OnTranslationProcessMessageReceived(message);
            }
        }

        #endregion

        /// <summary>
        ///     Converts the connection string of the layer to its relative form based on the folder the project is saved to.
        /// </summary>
        /// <param name="stateLayer">StateLayer for which connection StringSource will be converted.</param>
        /// <param name="newMappingFileName">File name the project is saved to.</param>
        private void ConvertConnectionStringToRelativeForm(SOLRETOR.Business.StateLayers.StateLayer stateLayer, string newMappingFileName)
        {
            // editFilePath is the folder of the project as it was before this save.
            // newMappingFileName is where it is going. The data source is treated as relative only
            // when it sits in the old project folder.
            string editFilePath = System.IO.Path.GetDirectoryName(this.MappingFileName);
            // True when the project is being saved back into the same folder. Example: open
            // C:\a\p.rml and save as C:\a\q.rml gives true; save as C:\b\p.rml gives false.
            bool saveFillePath = editFilePath == System.IO.Path.GetDirectoryName(newMappingFileName);

            var layerConfiguration = stateLayer.LayerConfiguration;
            // Database-provider connections are not file paths, so they are never made relative.
            if (ConnectionParams.GetConnectionType(layerConfiguration.InputSourceDataType) == DBConnectionType.OLEDB)
            {
                layerConfiguration.IsPathToInputSourceFileRelative = false;
                return;
            }

            // source file is neither relative nor in the project folder, so keep it as it is
            bool connectionParamsRoot = string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(layerConfiguration.ConnectionString))
                                         || System.IO.Path.GetDirectoryName(layerConfiguration.ConnectionString) == editFilePath;
            if (!connectionParamsRoot)
            {
                layerConfiguration.IsPathToInputSourceFileRelative = false;
                return;
            }

            // saved to a different folder, so convert connString to full form
            if (!saveFillePath && connectionParamsRoot)
            {
                layerConfiguration.ConnectionString = System.IO.Path.Combine(editFilePath, layerConfiguration.ConnectionString);
                layerConfiguration.IsPathToInputSourceFileRelative = false;
                return;
            }

            // save directly to source folder only use file names, dir set to relative
            layerConfiguration.ConnectionString = System.IO.Path.GetFileName(layerConfiguration.ConnectionString);
            layerConfiguration.IsPathToInputSourceFileRelative = true;
        }

        /// <summary>
        /// Gets the reference path.
        /// </summary>
        /// <returns> Reference path </returns>
        public string GetReferencePath()
        {
            return System.IO.Path.GetDirectoryName(this.MappingFileName);
        }

        /// <summary>
        /// Gets the reference path according working dir.
        /// </summary>
        /// <returns>Reference Path</returns>
        public string GetReferencePathAccordingWorkingDir()
        {
            return this.GetReferencePath();
        }

        /// <summary>
        /// Copies the environment settings from loaded project report  to interface if they were not loaded before.
        /// </summary>
        public void CopyEnvironmentSettingsFromStateDO()
        {
            // The settings are copied only once, when the loaded project has them and the
            // environment is still empty. The copy marks the project dirty.
            if (this.StateDO.Configuration.Count() > 0 && !this.EnvironmentManager.EnvironmentSettingsLoaded())
            {
                this.EnvironmentManager.CopyEnvironmentSettingsFromStateDO(this.StateDO.CommonConfiguration, this.StateDO.Configuration);
                this.IsDirty = true;
                this.NotifyProjectStateChanged();
            }
        }

        /// <summary>
        ///     Gets configuration object for layer.
        /// </summary>
        /// <param name="stateLayer">Layer.</param>
        /// <returns>Configuration object.</returns>
        private SOLRETOR.Business.Configuration.RSTranslatorConfigurationSettings GetConfiguration(SOLRETOR.Business.StateLayers.StateLayer stateLayer)
        {
            return SOLRETOR.Business.Configuration.RSTranslatorConfiguration.Instance[stateLayer.LayerType];
        }
    }
}
