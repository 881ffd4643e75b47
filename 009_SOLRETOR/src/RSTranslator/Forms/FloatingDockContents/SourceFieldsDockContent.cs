/*
 * Shows the active state layer's input dataset columns in a grid, inside a dockable panel, with
 * each column's ID, name, an editable type combo and usage counts. The constructor subscribes to
 * layer changes. After that, BindSourceColumnsList rebuilds the rows and
 * RecalculateInputDataColumnsUsageCount fills the TC/FC cells and row colours from usage sets
 * computed by helpers. ReloadInputColumns validates a new connection and reads a sample into fresh
 * storage. It then compares column names, asks for confirmation when they differ, and reloads the
 * layer's columns. Type edits flow from EditingControlShowing, which stores the column ID in the
 * cell's Tag, to the selection handler, which records an undo state and updates the layer.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using SOLRETOR.Business;
using SOLRETOR.Data;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Presentation.SynoLin.Forms;
using SOLRETOR.Presentation.SynoLin.Helpers;
using SOLRETOR.Presentation.SynoLin.Controls.SearchControl;
using SOLRETOR.Presentation.SynoLin.Dialogs;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

using System.Drawing;
#endregion

namespace RSTranslator.Forms.FloatingDockContents
{
    internal partial class SourceFieldsDockContent : DataGridDockContentBase
    {
        #region Private constants

        /// <summary>
        /// Keys into the small dictionary kept in the type combo cell's Tag.
        /// AvailableFieldsDataGrid_EditingControlShowing writes it and
        /// ComboBox_SelectedIndexChanged reads it back. Key 0 holds the input column ID and key 1
        /// the item index selected when editing began.
        /// </summary>
        private static int COLUMN_ID_KEY = 0;
        private static int CURRENT_INDEX_KEY = 1;

        #endregion Private constants

        #region Public memvars

        /// <summary>
        /// Exposes the grid created in InitializeComponent. The setter is private, so outside code
        /// can read and use the grid but not replace it.
        /// </summary>
        public SOLRETORCustomDataGridView AvailableFieldsDataGrid
        {
            get { return availableFieldsDataGrid; }
            private set { availableFieldsDataGrid = value; }
        }

        #endregion Public memvars

        #region Ctors and Dtors

        /// <summary>
        /// Connects the panel to a child form and a layer manager. The manager must already have an
        /// active layer, because that layer's feature validator is queried during construction.
        /// </summary>
        public SourceFieldsDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager)
        {
            InitializeComponent();

            this.childForm = childForm;
            this.layerManager = layerManager;

            // Every layer switch goes through OnLayerChanged. It rebuilds the rows, asks the child
            // form to recount usage and refreshes the search.
            layerManager.LayerChangedEvent += new EventHandler<LayerChangedEventArgs>(OnLayerChanged);

            // The grid as a whole is made editable, and the lines below then lock every column.
            // InitializeFieldTypeColumn runs last and reopens the type column, so after
            // construction only the type combo can be edited.
            FieldTypeColumn.ReadOnly = false;
            AvailableFieldsDataGrid.ReadOnly = false;

            // Both count columns are shown only when the filter criteria feature is allowed for
            // the active layer.
            Response response = layerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(FeatureType.EnableFilterCriteria);
            AvailableFieldsFieldTreeCount.Visible = response.IsAllowed;
            AvailableFieldsFilterCount.Visible = response.IsAllowed;

            AvailableFieldsIDColumn.ReadOnly = true;
            AvailableFieldsVisibleIDColumn.ReadOnly = true;
            AvailableFieldsFieldNameColumn.ReadOnly = true;
            FieldTypeColumn.ReadOnly = true;
            AvailableFieldsFieldTreeCount.ReadOnly = true;
            AvailableFieldsFilterCount.ReadOnly = true;

            // This hook lets a type picked in the combo be pushed to the state layer through
            // ComboBox_SelectedIndexChanged.
            AvailableFieldsDataGrid.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(AvailableFieldsDataGrid_EditingControlShowing);

            InitializeFieldTypeColumn();
        }

        #endregion Ctors and Dtors

        #region Public methods

        /// <summary>
        /// Adds each selected grid row as an input-column item of the filter expression currently
        /// selected in the child form. Passing true targets the global filter and false the filter
        /// of the active position.
        /// </summary>
        public void AddSelectedSourceFieldsToFilter(bool forGlobalFilter)
        {
            var response = layerManager.ActiveLayer.FeatureValidator.IsFeatureAvailable(FeatureType.FilterModes);

            // A global filter is used only when filter modes are allowed; otherwise the items go to
            // the position filter even for the global menu item.
            forGlobalFilter = forGlobalFilter && response.IsAllowed;
            // When no expression is selected in the child form, nothing is added.
            var selectedFilterExpressionId = childForm.GetSelectedFilterExpressionID(forGlobalFilter);

            if(!selectedFilterExpressionId.HasValue)
            {
                return;
            }


            // The selected expression cannot take new items if it is already a group parent,
            // meaning some item has a non-null GroupParentID equal to the selected ID. In that
            // case the user is warned and the method stops before adding anything.
            if (
                (forGlobalFilter ?
                    GetActiveStateLayer().GetGlobalFilterExpressions() :
                    GetActiveStateLayer().GetFilterExpressionsForActivePosition()).Where(item => item.IsGroupParentIDNull() == false && item.GroupParentID == selectedFilterExpressionId).Count() > 0
                )
            {
                MessageBox.Show("You cannt add expression item, because this expression has children", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            int selectedRowsCount = AvailableFieldsDataGrid.SelectedRows.Count;

            for (int i = 0; i < selectedRowsCount; i++)
            {
                // The hidden ID column holds the input column ID. Its value is parsed from text,
                // so that cell must hold a number.
                int selectedSourceColumnId = int.Parse(AvailableFieldsDataGrid.SelectedRows[i].Cells[AvailableFieldsIDColumn.Index].Value.ToString());
                InputDatasetColumnsRow selectedInputDatasetColumn = GetActiveStateLayer().GetInputDatasetColumn(selectedSourceColumnId);
                int expressionId = selectedFilterExpressionId.Value;
                // Only the last selected row is added with appendToRight set. With three selected
                // rows, rows 0 and 1 pass false and row 2 passes true.
                bool appendToRight = i == selectedRowsCount - 1;

                GetActiveStateLayer().AddFilterExpressionItem(selectedInputDatasetColumn.ID, PositionDataFilterMappingType.InputColumn, String.Empty, String.Empty, appendToRight, expressionId, forGlobalFilter);
            }
        }

        /// <summary>
        /// Refreshes the TC and FC cells and the row colours from the active layer's current usage.
        /// Drawing and column autosizing are suspended for the loop and restored afterwards.
        /// </summary>
        public void RecalculateInputDataColumnsUsageCount()
        {
            StateLayer activeStateLayer = GetActiveStateLayer();

            SuspendResumeDrawingHelper.SuspendDrawing(AvailableFieldsDataGrid);
            AvailableFieldsDataGrid.DisableAutosizeColumns();

            List<InputDatasetColumnsRow> inputColumns = activeStateLayer.GetInputDatasetColumns();

            // Each helper returns the set of input columns used by the given items. The per-column
            // counters (TreeCounter, FilterCounter, CustomBucketsCounter) are then read from the
            // returned rows below.
            HashSet<InputDatasetColumnsRow> treeCountColumns = UsedItemsCounterHelper.RecalculateInputDataSetColumnUsageForMappingTreeItems(inputColumns,
                activeStateLayer.GetMappingTreeItemsForAllPositions(),
                activeStateLayer.GetCalculatedFields(),
                activeStateLayer.GetLookUpRuleRows(), null);

            HashSet<InputDatasetColumnsRow> filterCountColumns = UsedItemsCounterHelper.RecalculateInputDataSetColumnUsageToFilterItems(inputColumns, activeStateLayer.GetFilterExpressionItems(), null);

            HashSet<InputDatasetColumnsRow> customBucketCountColumns = UsedItemsCounterHelper.RecalculateInputDataSetColumnUsageToCustomBucketsItems(inputColumns,
                activeStateLayer.GetCustomBuckets(),
                activeStateLayer.GetCalculatedFields(),
                activeStateLayer.GetLookUpRuleRows(), null);

            // Dictionaries keyed by column ID turn each row's lookup into a hash lookup.
            // FillColumnsDictionary uses Add, so a set holding two rows with the same ID would
            // throw.
            var dictTreeCount = new Dictionary<int, InputDatasetColumnsRow>();
            var dictFilterCount = new Dictionary<int, InputDatasetColumnsRow>();
            var dictCustomBucketsCount = new Dictionary<int, InputDatasetColumnsRow>();

            FillColumnsDictionary(treeCountColumns, dictTreeCount);
            FillColumnsDictionary(filterCountColumns, dictFilterCount);
            FillColumnsDictionary(customBucketCountColumns, dictCustomBucketsCount);

            for (int i = 0; i < AvailableFieldsDataGrid.RowCount; i++)
            {
                int rowColumnTreeCount = 0;
                int rowColumnFilterCount = 0;

                InputDatasetColumnsRow currentRow = null;

                int rowColumnID = (int)AvailableFieldsDataGrid.Rows[i].Cells[AvailableFieldsIDColumn.Index].Value;

                // The TC cell sums mapping tree uses and custom bucket uses. A column used twice
                // in the tree and once in a bucket shows 3.
                if (dictTreeCount.TryGetValue(rowColumnID, out currentRow))
                {
                    rowColumnTreeCount += currentRow.TreeCounter;
                }

                if (dictCustomBucketsCount.TryGetValue(rowColumnID, out currentRow))
                {
                    rowColumnTreeCount += currentRow.CustomBucketsCounter;
                }

                if (dictFilterCount.TryGetValue(rowColumnID, out currentRow))
                {
                    rowColumnFilterCount += currentRow.FilterCounter;
                }

                if (currentRow != null)
                {
                    this.AvailableFieldsDataGrid.Rows[i].Cells[this.AvailableFieldsFieldTreeCount.Index].Value = rowColumnTreeCount;
                    this.AvailableFieldsDataGrid.Rows[i].Cells[this.AvailableFieldsFilterCount.Index].Value = rowColumnFilterCount;
                    CheckIfSourceFieldUsed(currentRow, i);
                }
            }

            AvailableFieldsDataGrid.EnableAutosizeColumns();
            SuspendResumeDrawingHelper.ResumeDrawing(AvailableFieldsDataGrid);
        }

        /// <summary>
        /// Replaces the active layer's input source with the one described by connectionParams. The
        /// connection string is validated first, then up to 50 rows are read into a fresh storage
        /// so its column names can be compared with the current ones. The layer is reloaded only
        /// after the user answers Yes to a difference dialog, or directly when no names differ.
        /// </summary>
        public void ReloadInputColumns(ConnectionParams connectionParams)
        {
            StateLayer stateLayer = layerManager.ActiveLayer;

            ConnectionStringValidationResult connectionStringValidationResult =
                ConnectionStringValidatorsFactory.GetValidatorByDBConnectionType(connectionParams.ConnectionType).Validate(connectionParams.ConnectionString, stateLayer.ControllerState.GetReferencePath());

            // An invalid connection string ends the method with the validator's message, before
            // anything in the layer has changed.
            if(!connectionStringValidationResult.Succeeded)
            {
                MessageBox.Show(connectionStringValidationResult.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return;
            }

            RSTranslatorInputDataStorage newStorage = new RSTranslatorInputDataStorage();

            List<string> columns = null;
            List<string> newColumns = null;

            // HourGlassHelper is disposed when the using block ends, including on the early return
            // from the catch.
            using (new HourGlassHelper())
            {
                columns = stateLayer.InputDataStorage.GetColumnNames();
                try
                {
                    // Any exception while loading is reported as an unreadable source and ends the
                    // method. The current storage and layer are left as they were.
                    new InputDataStorageFillingHelper().LoadDataFromInputSource(connectionParams, String.Empty, 50, newStorage, stateLayer.LayerConfiguration);
                }
                catch (Exception)
                {
                    MessageBox.Show("DataReader is not able to open the data source " + connectionParams.ConnectionString +
                                    ".\nIt is logically incorrect (i.e. contains duplicated columns) or broken).", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }

                newColumns = newStorage.GetColumnNames();
            }

            List<string> deletedColumns = new List<string>();
            List<string> newlyAddedColumns = new List<string>();

            foreach (string columnName in newColumns)
            {
                if (!columns.Contains(columnName))
                {
                    deletedColumns.Add(columnName);
                }
            }

            foreach (string columnName in columns)
            {
                if (!newColumns.Contains(columnName))
                {
                    newlyAddedColumns.Add(columnName);
                }
            }

            // Mappings referring to the listed columns are collected before the dialog, so the
            // dialog can show them and the reload can receive them.
            List<UpdateMappingDescriptor> fieldTreeAndFiltersMapping = stateLayer.GetAllMappingReferredToColumn(newlyAddedColumns);

            bool result = false;
            if (deletedColumns.Any() || newlyAddedColumns.Any())
            {
                ShowDataSourceDifferenceDialog showDataSourceDifferenceDialog = new ShowDataSourceDifferenceDialog(deletedColumns, newlyAddedColumns,
                    fieldTreeAndFiltersMapping, stateLayer.ControllerState, this.layerManager);

                // Only a Yes answer lets the reload go ahead; any other result leaves the layer
                // unchanged.
                result = showDataSourceDifferenceDialog.ShowDialog() == DialogResult.Yes;
            }
            else
            {
                result = true;
            }

            if (result)
            {
                Dictionary<string, string> dictCustomBucketsReplacements = new Dictionary<string, string>();

                using (new HourGlassHelper())
                {
                    // The storage loaded above is handed to the layer together with the collected
                    // mappings. The replacements dictionary is passed in empty.
                    stateLayer.ReloadInputDataSetColumns(fieldTreeAndFiltersMapping, connectionParams, newStorage, dictCustomBucketsReplacements);
                }
            }
        }

        #endregion Public methods

        #region Protected methods overrides

        /// <summary>
        /// The base class reads row IDs from this index, which is the hidden ID column.
        /// </summary>
        protected override int GetIDColumnIndex()
        {
            return AvailableFieldsIDColumn.Index;
        }

        /// <summary>
        /// Returns false for the type column, so mouse presses there are not processed as drags;
        /// every other column can start one.
        /// </summary>
        protected override bool AllowDragProcessing(int rowIndex, int columnIndex)
        {
            return columnIndex != FieldTypeColumn.Index;
        }

        #endregion Protected methods overrides

        #region Private methods

        /// <summary>
        /// Copies each member of the set into the dictionary, keyed by its ID.
        /// </summary>
        private void FillColumnsDictionary(HashSet<InputDatasetColumnsRow> hashSet, Dictionary<int, InputDatasetColumnsRow> dictionary)
        {
            foreach (InputDatasetColumnsRow column in hashSet)
            {
                dictionary.Add(column.ID, column);
            }
        }

        /// <summary>
        /// Rebuilds all rows from the active layer's input columns and shows the connection string
        /// in the path box. Rows are cleared first, so with no input columns or no grid columns the
        /// grid stays empty while the path box already shows the new string.
        /// </summary>
        public void BindSourceColumnsList()
        {
            string connectionString = GetActiveStateLayer().LayerConfiguration.ConnectionString;

            this.txtSourcePath.Text = connectionString;
            this.AvailableFieldsDataGrid.Rows.Clear();
            List<InputDatasetColumnsRow> inputDataSetColumns = GetActiveStateLayer().GetInputDatasetColumns();

            int numberOfInputColumn = inputDataSetColumns.Count();

            if (numberOfInputColumn == 0)
            {
                return;
            }

            if (AvailableFieldsDataGrid.ColumnCount == 0)
            {
                return;
            }

            SuspendResumeDrawingHelper.SuspendDrawing(AvailableFieldsDataGrid);
            AvailableFieldsDataGrid.DisableAutosizeColumns();

            // All rows are added in one call and then filled by index, in the order the layer
            // returns the columns.
            AvailableFieldsDataGrid.Rows.Add(numberOfInputColumn);

            // Fill the grid fields
            int counter = 0;

            foreach (InputDatasetColumnsRow row in inputDataSetColumns)
            {
                AvailableFieldsDataGrid.Rows[counter].Cells[this.AvailableFieldsIDColumn.Index].Value = row.ID;
                AvailableFieldsDataGrid.Rows[counter].Cells[this.AvailableFieldsFieldNameColumn.Index].Value = row.ColumnName;
                // The visible ID is the row's 1-based position in the list, not the stored ID: the
                // third column shows 3 whatever its ID is.
                AvailableFieldsDataGrid.Rows[counter].Cells[this.AvailableFieldsVisibleIDColumn.Index].Value = counter + 1;

                DataGridViewComboBoxCell comboboxCell = (DataGridViewComboBoxCell)AvailableFieldsDataGrid.Rows[counter].Cells[this.FieldTypeColumn.Index];
                // A combo cell whose value is not among its items raises a DataGridView data
                // error. The type name stored here is therefore expected to be one of the names
                // added in InitializeFieldTypeColumn.
                comboboxCell.Value = OleDBTypeConversionHelper.GetSupportedTypeName(row.ColumnType);
                comboboxCell.Style.ForeColor = Color.Black;

                counter++;
            }

            toolTipForSourceField.SetToolTip(this.label1, connectionString);
            toolTipForSourceField.SetToolTip(this.txtSourcePath, connectionString);
            // Hands the current layer to the grid, replacing the null set by the designer code.
            this.AvailableFieldsDataGrid.ActiveStateLayer = GetActiveStateLayer();

            AvailableFieldsDataGrid.EnableAutosizeColumns();
            SuspendResumeDrawingHelper.ResumeDrawing(AvailableFieldsDataGrid);
        }
        
        /// <summary>
        /// Loads every supported type name into the combo and makes the column editable. The
        /// constructor calls this last so that it overrides the read-only flag set just before.
        /// </summary>
        private void InitializeFieldTypeColumn()
        {
            this.FieldTypeColumn.ReadOnly = false;
            this.FieldTypeColumn.Items.AddRange(OleDBTypeConversionHelper.GetAllSupportedSystemTypeNames().ToArray());
        }

        #region Grid dates related stuff

        /// <summary>
        /// Runs when a cell's editing control appears. It saves the row's column ID and the combo's
        /// current item index in the type cell's Tag, then attaches the selection handler.
        /// </summary>
        private void AvailableFieldsDataGrid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            DataGridViewComboBoxEditingControl dropDownList = e.Control as DataGridViewComboBoxEditingControl;
            DataGridView dataGrid = sender as DataGridView;

            int senderRowIndex = dropDownList.EditingControlRowIndex;
            DataGridViewCell rowDict = dataGrid.Rows[senderRowIndex].Cells[AvailableFieldsIDColumn.Index];
            DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)dataGrid.Rows[senderRowIndex].Cells[FieldTypeColumn.Index];


            
            Dictionary<int, int> equalityDict = new Dictionary<int, int>
            {
                {COLUMN_ID_KEY, (int)rowDict.Value },
                {CURRENT_INDEX_KEY, comboCell.Items.IndexOf(comboCell.Value) },
            };

            if (comboCell != null && dropDownList != null)
            {
                comboCell.Tag = equalityDict;
                // Removing the handler before adding it keeps a single subscription. The grid
                // reuses its editing control across edits, so without the removal each later edit
                // would add one more call per change.
                dropDownList.SelectedIndexChanged -= new EventHandler(ComboBox_SelectedIndexChanged);
                dropDownList.SelectedIndexChanged += new EventHandler(ComboBox_SelectedIndexChanged);
            }
        }

        /// <summary>
        /// Sends the newly picked type name to the layer, using the column ID saved in the cell's
        /// Tag. If that Tag was never set, the change is ignored.
        /// </summary>
        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataGridViewComboBoxEditingControl dropDownList = sender as DataGridViewComboBoxEditingControl;

            String newsSelectedValue = dropDownList.Text;
            Dictionary<int, int> oldValueDict = (Dictionary<int, int>)((DataGridViewComboBoxCell)this.availableFieldsDataGrid.Rows[dropDownList.EditingControlRowIndex].Cells[FieldTypeColumn.Index]).Tag;

            if (oldValueDict == null)
            {
                return;
            }

            int columnId = oldValueDict[COLUMN_ID_KEY];
            int currentIndex = oldValueDict[CURRENT_INDEX_KEY];

            String columnName = GetActiveStateLayer().GetInputDatasetColumn(columnId).ColumnName;

            UpdateTypeInputColumns(columnId, newsSelectedValue);
        }

        /// <summary>
        /// The undo/redo snapshot is taken before the update, so an undo returns the column to the
        /// type it had before this change.
        /// </summary>
        private void UpdateTypeInputColumns(int columnID, string newValue)
        {
            GetActiveStateLayer().ControllerState.RememberCurrentUndoRedoState(layerManager.ActiveLayer);
            GetActiveStateLayer().UpdateTypeInInputColumns(columnID, newValue);
        }

        #endregion Grid dates related stuff

        #endregion Private methods
    }
}
