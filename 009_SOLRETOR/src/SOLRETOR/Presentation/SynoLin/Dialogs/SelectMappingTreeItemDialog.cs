/*
 * Edits how one mapping tree item gets its value: from a source column, a calculated field, a
 * lookup rule, a constant, an expression, or nothing. A constructor copies the current mapping
 * into the selected* fields and binds the combos through FillColumnValues, which disables the
 * calculated-field and lookup options when they have no rows or their feature is not allowed. The
 * Load handler then checks the matching radio and restores the stored value into its control.
 * Entering a combo or text box checks its radio, and choosing Expression widens the form to show a
 * searchable source-field grid whose double-click inserts field names. OK copies the chosen method
 * and its single ID or value into the public properties, and the dialog closes only if validation
 * passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using SOLRETOR.Data.Enums;
using SOLRETOR.Business;
using SOLRETOR.Presentation.SynoLin.Helpers;
using SOLRETOR.FeatureManager;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    public partial class SelectMappingTreeItemDialog : Form
    {
        /// <summary>
        /// Result properties, written only by okButton_Click; callers read them after the dialog
        /// returns OK.
        /// </summary>
        public PositionDataTreeItemMappingType TreeItemMappingType { get; private set; }

        /// <summary>
        /// Non-null only when TreeItemMappingType is InputDatasetColumn, because
        /// GetSelectedSourceColumnID returns null for any other method; the calculated-field and
        /// lookup-rule IDs follow the same rule for their own types.
        /// </summary>
        public int? TreeItemMappingSourceColumnID { get; private set; }

        /// <summary>
        /// Holds the constant or expression text, and String.Empty for every other method.
        /// </summary>
        public string TreeItemMappingValue { get; private set; }

        public int? TreeItemMappingCalculatedFieldID { get; private set; }

        public int? TreeItemMappingLookUpRuleID { get; private set; }

        /// <summary>
        /// NORMALWIDTH hides the source-field grid; EXPANDWIDTH leaves room for it beside the
        /// method group.
        /// </summary>
        private const int NORMALWIDTH = 343;
        private const int EXPANDWIDTH = 706;
       
        /// <summary>
        /// The incoming mapping, captured by a constructor and applied in the Load handler; these
        /// fields are not updated as the user changes controls.
        /// </summary>
        private string selectedTreeItemValue;
        private int? selectedInputDatasetColumnID;
        private int? selectedCalculatedFieldID;
        private int? selectedLookUpRuleID;
        private PositionDataTreeItemMappingType selectedTreeItemMappingType;
        /// <summary>
        /// Matches of the last search and the current position in them. A null list means the next
        /// continue press starts a new search.
        /// </summary>
        private List<InputDatasetColumnsRow> searchColumnsList;
        private int searchListIndex;

        /// <summary>
        /// Feature checks read by FillColumnValues, which dereferences both, so a constructor must
        /// set them before calling it.
        /// </summary>
        private Response lookUpAllowedResponse;
        private Response calculatedFieldsAllowedResponse;

        private StateLayer stateLayer;       

        protected TextBox textExpression;

        protected RadioButton sourceTreeMappingItemEmptyField;
        protected TextBox emptyTextBox;
        protected GroupBox groupBox1;
        protected RadioButton sourceTreeMappingItemConstant;
        protected RadioButton calculatedFieldsRBtn;
        protected RadioButton treeMappingItemSourceColumnData;

        protected RadioButton sourceTreeMappingItemExpression;

        private ComboBox comboLookUpRule;
        protected RadioButton lookUpRulesRBtn;

        private ToolTip toolTipXSLTPath = new ToolTip();
        /// <summary>
        /// Binds nothing and leaves stateLayer null; FillColumnValues is not called.
        /// </summary>
        public SelectMappingTreeItemDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the dialog for an existing tree row. It shows the row's path, copies its mapping,
        /// and binds the lists. The separated-position lock is applied last so it overrides the
        /// mapping type read from the row.
        /// </summary>
        public SelectMappingTreeItemDialog(StateLayer stateLayer, MappingTreeItemsRow selectedRow)
        {
            InitializeComponent();

            this.stateLayer = stateLayer;

            var itemTotalXSLTPath = stateLayer.GetXSLTPathToMappingTreeItemRow(stateLayer.GetActivePositionID(), selectedRow);
            txtXSLTPath.Text = itemTotalXSLTPath;
            // The path is shown for reference only and can't be edited here.
            txtXSLTPath.ReadOnly = true;
            // Set up the Tool Tip.
            toolTipXSLTPath.AutoPopDelay = 5000;
            toolTipXSLTPath.InitialDelay = 100;
            toolTipXSLTPath.ReshowDelay = 500;
            toolTipXSLTPath.ShowAlways = true;

            // Pairs each path segment with its index; the index sets the segment's indent in the
            // tooltip below.
            var seperatedPaths = itemTotalXSLTPath.Split('/').Select((value, i) => new { i, value });
            // For a path a/b/c the title is "Edit Field Map - .../c". A path with no slash has one
            // segment and shows the whole text.
            Text = $"Edit Field Map - {((seperatedPaths.Count() == 1) ? seperatedPaths.Last().value : $".../{seperatedPaths.Last().value}")}";
            // Each segment gets as many leading spaces as its index, so a/b/c becomes three
            // tooltip lines: a, then b with one space, then c with two spaces.
            var helpMsg = 
                seperatedPaths.Select(o => new { o, newPath = new string(' ', o.i) + o.value })
                   .Select(c => c.newPath);
            string toolTipText = String.Join(Environment.NewLine, helpMsg.ToArray());
            toolTipXSLTPath.SetToolTip(this.txtXSLTPath, toolTipText);



            calculatedFieldsAllowedResponse = stateLayer.FeatureValidator.IsFeatureAvailable(FeatureType.CalculatedFields);
            lookUpAllowedResponse = stateLayer.FeatureValidator.IsFeatureAvailable(FeatureType.LookUpFields);

            selectedTreeItemValue = selectedRow.IsTreeItemValueNull() ? null : selectedRow.TreeItemValue;
            selectedInputDatasetColumnID = selectedRow.IsInputDatasetColumnIDNull() ? (int?)null : selectedRow.InputDatasetColumnID;
            selectedTreeItemMappingType = (PositionDataTreeItemMappingType)selectedRow.TreeItemMappingType;
            

            // A unary or restricted row that is not mapped yet and has no value opens with Empty
            // selected instead of its stored type.
            if (selectedRow.IsUnary || selectedRow.IsRestricted)
            {
                if (this.stateLayer.IsItemMapped(selectedRow) == false)
                {
                    if (selectedRow.IsTreeItemValueNull() || String.IsNullOrEmpty(selectedRow.TreeItemValue))
                    {
                        this.selectedTreeItemMappingType = PositionDataTreeItemMappingType.Empty;
                    }
                }
            }
            selectedCalculatedFieldID = selectedRow.IsCalculatedFieldIDNull() ? (int?)null : selectedRow.CalculatedFieldID;
            selectedLookUpRuleID = selectedRow.IsLookUpRuleIDNull() ? (int?)null : selectedRow.LookUpRuleID;
            // Binding runs before ProcessSeparatedPositionType, so the Enabled flags
            // FillColumnValues sets can't undo that method's disabling.
            FillColumnValues();
            comboTreeMappingItemSource.Text = "";
            ProcessSeparatedPositionType(selectedRow);
        }

        /// <summary>
        /// Opens the dialog from loose values instead of a row. The path box, tooltip and title are
        /// not set, and neither the unary/restricted rule nor the separated-position lock is
        /// applied.
        /// </summary>
        public SelectMappingTreeItemDialog(StateLayer stateLayer, string treeItemValue, int? inputDatasetColumnID, int? calculatedFieldID, int? lookUpRuleID, PositionDataTreeItemMappingType treeItemMappingType)
        {
            InitializeComponent();
            this.stateLayer = stateLayer;
            this.selectedTreeItemValue = treeItemValue;
            this.selectedInputDatasetColumnID = inputDatasetColumnID;
            this.selectedCalculatedFieldID = calculatedFieldID;
            this.selectedLookUpRuleID = lookUpRuleID;
            this.selectedTreeItemMappingType = treeItemMappingType;
            calculatedFieldsAllowedResponse = stateLayer.FeatureValidator.IsFeatureAvailable(FeatureType.CalculatedFields);
            lookUpAllowedResponse = stateLayer.FeatureValidator.IsFeatureAvailable(FeatureType.LookUpFields);

            FillColumnValues();
            comboTreeMappingItemSource.Text = "";
        }

        /// <summary>
        /// Only the Expression radio calls this with true. Every other CheckedChanged handler
        /// shrinks the form and hides the grid.
        /// </summary>
        protected void ChangeDialogSize(bool isExpanded)
        {
            if (isExpanded)
            {
                Width = EXPANDWIDTH;
                sourceFieldNameGroupBox.Show();
            }
            else
            {
                Width = NORMALWIDTH;
                sourceFieldNameGroupBox.Hide();
            }
        }

        /// <summary>
        /// Binds the source-column, calculated-field and lookup-rule combos to their binding
        /// sources and fills the source-field grid. The calculated-field and lookup options are
        /// enabled only when each has at least one row and its feature is allowed.
        /// </summary>
        private void FillColumnValues()
        {
            var columns = stateLayer.GetInputDatasetColumns();

            sourceColumnsBindingSource.DataSource = columns;

            comboTreeMappingItemSource.DataSource = sourceColumnsBindingSource;
            comboTreeMappingItemSource.DisplayMember = "ColumnName";
            comboTreeMappingItemSource.ValueMember = "ID";

            SourceFieldsGridHelper.FillSourceFieldsGrid(sourceFieldsDataGrid, stateLayer, true);

            var calculatedFieldsData = stateLayer.GetCalculatedFields();
            calculatedFieldsBindSource.DataSource = calculatedFieldsData;

            comboCalcExpressions.DataSource = calculatedFieldsBindSource;
            comboCalcExpressions.DisplayMember = "ColumnName";
            comboCalcExpressions.ValueMember = "ID";

            // Example: with three calculated fields but IsAllowed false this is false, so the
            // radio and combo are disabled and Constant is checked as a fallback. The Load handler
            // may later check a different, still enabled radio.
            var isCalculatedFieldsAvailable = calculatedFieldsData.Count > 0 && calculatedFieldsAllowedResponse.IsAllowed;
            comboCalcExpressions.Enabled = isCalculatedFieldsAvailable;
            calculatedFieldsRBtn.Enabled = isCalculatedFieldsAvailable;

            if (isCalculatedFieldsAvailable == false)
            {
                calculatedFieldsRBtn.Checked = false;
                sourceTreeMappingItemConstant.Checked = true;
                textConstant.Select();
            }

            var lookUpRuleRows = stateLayer.GetLookUpRuleRows();
            lookUpRulesBindSource.DataSource = lookUpRuleRows;

            comboLookUpRule.DataSource = lookUpRulesBindSource;
            comboLookUpRule.DisplayMember = "ColumnNameToAdd";
            comboLookUpRule.ValueMember = "ID";

            // Same rule for lookup rules. When both checks fail, Constant is set and focused by
            // each block in turn.
            var isLookUpRulesAvailable = lookUpRuleRows.Count > 0 && lookUpAllowedResponse.IsAllowed;
            comboLookUpRule.Enabled = isLookUpRulesAvailable;
            lookUpRulesRBtn.Enabled = isLookUpRulesAvailable;

            if (isLookUpRulesAvailable == false)
            {
                lookUpRulesRBtn.Checked = false;
                sourceTreeMappingItemConstant.Checked = true;
                textConstant.Select();
            }
        }

        /// <summary>
        /// CalculatedField and LookUpRule are checked only if their radio is still enabled. When disabled,
        /// the Constant fallback set by FillColumnValues stays in effect.
        /// </summary>
        protected virtual void SetSelectedFilterType(PositionDataTreeItemMappingType filterMappingType)
        {
            switch (filterMappingType)
            {
                case PositionDataTreeItemMappingType.InputDatasetColumn:
                    treeMappingItemSourceColumnData.Checked = true;
                    comboTreeMappingItemSource.Select();
                    break;
                case PositionDataTreeItemMappingType.CalculatedField:
                    if(calculatedFieldsRBtn.Enabled)
                    {
                        calculatedFieldsRBtn.Checked = true;
                        comboCalcExpressions.Select();
                        break;
                    }
                    break;
                case PositionDataTreeItemMappingType.LookUpRule:
                    if (lookUpRulesRBtn.Enabled)
                    {
                        lookUpRulesRBtn.Checked = true;
                        comboLookUpRule.Select();
                        break;
                    }
                    break;
                case PositionDataTreeItemMappingType.Expression:
                    sourceTreeMappingItemExpression.Checked = true;
                    textExpression.Select();
                    break;
                case PositionDataTreeItemMappingType.Empty:
                    sourceTreeMappingItemEmptyField.Checked = true;
                    emptyTextBox.Select();
                    break;
                case PositionDataTreeItemMappingType.Constant:
                    sourceTreeMappingItemConstant.Checked = true;
                    textConstant.Select();
                    break;
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and InputDatasetColumn is the result when no other radio is
        /// checked, including when none is checked at all.
        /// </summary>
        protected virtual PositionDataTreeItemMappingType GetSelectedTreeItemType()
        {
            if (sourceTreeMappingItemConstant.Checked)
            {
                return PositionDataTreeItemMappingType.Constant;
            }

            if (calculatedFieldsRBtn.Checked)
            {
                return PositionDataTreeItemMappingType.CalculatedField;
            }

            if (lookUpRulesRBtn.Checked)
            {
                return PositionDataTreeItemMappingType.LookUpRule;
            }

            if (sourceTreeMappingItemExpression.Checked)
            {
                return PositionDataTreeItemMappingType.Expression;
            }

            if (sourceTreeMappingItemEmptyField.Checked)
            {
                return PositionDataTreeItemMappingType.Empty;
            }

            return PositionDataTreeItemMappingType.InputDatasetColumn;
        }

        /// <summary>
        /// Unboxing to int? gives null when the combo has no selected value; the two getters below
        /// behave the same way.
        /// </summary>
        private int? GetSelectedSourceColumnID()
        {
            if (GetSelectedTreeItemType() != PositionDataTreeItemMappingType.InputDatasetColumn)
            {
                return null;
            }

            return (int?)comboTreeMappingItemSource.SelectedValue;
        }

        private int? GetSelectedCalculatedFieldID()
        {
            if (GetSelectedTreeItemType() != PositionDataTreeItemMappingType.CalculatedField)
            {
                return null;
            }

            return (int?)comboCalcExpressions.SelectedValue;
        }

        private int? GetSelectedLookUpRuleID()
        {
            if (GetSelectedTreeItemType() != PositionDataTreeItemMappingType.LookUpRule)
            {
                return null;
            }

            return (int?)comboLookUpRule.SelectedValue;
        }

        /// <summary>
        /// For Constant or Expression with empty text this shows a warning and returns
        /// String.Empty, which CheckResultValidation rejects, so the dialog stays open. Text made
        /// only of spaces is not treated as empty.
        /// </summary>
        private string GetSelectedTreeItemValue()
        {
            switch (GetSelectedTreeItemType())
            {
                case PositionDataTreeItemMappingType.Constant:
                    if (textConstant.Text == String.Empty)
                    {
                        MessageBox.Show("The constant field can't be empty", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        return textConstant.Text;
                    }
                    break;

                case PositionDataTreeItemMappingType.Expression:
                    if (textExpression.Text == String.Empty)
                    {
                        MessageBox.Show("The expression field can't be empty", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        return textExpression.Text;
                    }
                    break;

                case PositionDataTreeItemMappingType.Empty:
                    return String.Empty;

                default:
                    return String.Empty;
            }

            return String.Empty;
        }

        /// <summary>
        /// Restores the captured value into the control for the given method. Null or empty stored
        /// text becomes String.Empty. A null ID leaves its combo as bound, and an enum value with
        /// no case throws.
        /// </summary>
        private void SetSelectedTreeItemValue(PositionDataTreeItemMappingType mappingType)
        {
            string value = String.IsNullOrEmpty(selectedTreeItemValue) ? String.Empty : this.selectedTreeItemValue;

            switch (mappingType)
            {
                case PositionDataTreeItemMappingType.InputDatasetColumn:
                    if (selectedInputDatasetColumnID == null)
                    {
                        break;
                    }

                    // The cast runs only after the null check, so an InputDatasetColumn row without a
                    // column ID keeps the combo unselected.
                    comboTreeMappingItemSource.SelectedValue = (int)selectedInputDatasetColumnID;
                    break;

                case PositionDataTreeItemMappingType.Constant:
                    textConstant.Text = value;
                    break;

                case PositionDataTreeItemMappingType.Expression:
                    textExpression.Text = value;
                    break;

                case PositionDataTreeItemMappingType.CalculatedField:

                    if (selectedCalculatedFieldID == null)
                    {
                        break;
                    }

                    comboCalcExpressions.SelectedValue = (int)selectedCalculatedFieldID;
                    comboCalcExpressions.Update();

                    break;

                case PositionDataTreeItemMappingType.LookUpRule:

                    if (selectedLookUpRuleID == null)
                    {
                        break;
                    }

                    comboLookUpRule.SelectedValue = (int)selectedLookUpRuleID;
                    comboLookUpRule.Update();
                   
                    break;

                case PositionDataTreeItemMappingType.Empty:
                    break;

                default:
                    throw new Exception("Unknown Selected Tree Item Type!");
            }
        }

        /// <summary>
        /// All five properties are written before validation, so after a rejected OK they hold the
        /// attempted values while the dialog stays open for correction.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            TreeItemMappingType = GetSelectedTreeItemType();
            TreeItemMappingSourceColumnID = GetSelectedSourceColumnID();
            TreeItemMappingCalculatedFieldID = GetSelectedCalculatedFieldID();
            TreeItemMappingLookUpRuleID = GetSelectedLookUpRuleID();
            TreeItemMappingValue = GetSelectedTreeItemValue();

            if (CheckResultValidation())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Runs after the constructor, so both steps see the enabled state set by FillColumnValues
        /// and ProcessSeparatedPositionType. The radio is checked first so its CheckedChanged
        /// sizing and focus happen before the value is filled in.
        /// </summary>
        private void SelectMappingTreeItemDialog_Load(object sender, EventArgs e)
        {
            this.SetSelectedFilterType(this.selectedTreeItemMappingType);
            this.SetSelectedTreeItemValue(this.selectedTreeItemMappingType);
        }

        /// <summary>
        /// Focus handlers like this one check the radio of the control being entered, so the chosen
        /// method follows whatever control the user edits.
        /// </summary>
        private void constant_Enter(object sender, EventArgs e)
        {
            sourceTreeMappingItemConstant.Checked = true;
        }

        private void sourceTreeMappingItemExpression_Enter(object sender, EventArgs e)
        {
            sourceTreeMappingItemExpression.Checked = true;
        }

        private void treeMappingItemSourceColumnData_Enter(object sender, EventArgs e)
        {
            if (treeMappingItemSourceColumnData.Checked)
            {
                treeMappingItemSourceColumnData.Select();
            }
        }

        private void constant_CheckedChanged(object sender, EventArgs e)
        {
            if (sourceTreeMappingItemConstant.Checked)
            {
                textConstant.Select();
                ChangeDialogSize(false);
            }
        }

        private void sourceTreeMappingItemExpression_CheckedChanged(object sender, EventArgs e)
        {
            if (sourceTreeMappingItemExpression.Checked)
            {
                textExpression.Select();
                ChangeDialogSize(true);
            }
        }

        private void treeMappingItemSourceColumnData_CheckedChanged(object sender, EventArgs e)
        {
            if (treeMappingItemSourceColumnData.Checked)
            {
                ChangeDialogSize(false);
            }
        }

        private void comboTreeMappingItemSource_Enter(object sender, EventArgs e)
        {
            treeMappingItemSourceColumnData.Checked = true;
        }

        private void textConstant_Enter(object sender, EventArgs e)
        {
            sourceTreeMappingItemConstant.Checked = true;
        }

        private void textExpression_Enter(object sender, EventArgs e)
        {
            sourceTreeMappingItemExpression.Checked = true;
        }

        /// <summary>
        /// Rejects only an empty value for Constant or Expression; GetSelectedTreeItemValue has
        /// already shown the warning. Every other method passes.
        /// </summary>
        private bool CheckResultValidation()
        {
            if (TreeItemMappingValue == String.Empty)
            {
                if (TreeItemMappingType == PositionDataTreeItemMappingType.Constant
                   || TreeItemMappingType == PositionDataTreeItemMappingType.Expression)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Double-clicking a field name sets the combo text for InputDatasetColumn and inserts the name
        /// into the text box for Constant or Expression. Other methods ignore it.
        /// </summary>
        private void sourceFieldsDataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Double-clicks on the header row report RowIndex -1 and are ignored.
            if (e.RowIndex < 0)
            {
                return;
            }

            var fieldName = sourceFieldsDataGrid.Rows[e.RowIndex].Cells[this.SourceFieldNameColumn.Index].Value.ToString();

            switch (GetSelectedTreeItemType())
            {
                case PositionDataTreeItemMappingType.InputDatasetColumn:
                    comboTreeMappingItemSource.Text = fieldName;
                    break;

                case PositionDataTreeItemMappingType.Constant:
                    SourceFieldsGridHelper.InsertSourceFieldNameIntoTextBox(fieldName, textConstant);
                    break;

                case PositionDataTreeItemMappingType.Expression:
                    SourceFieldsGridHelper.InsertSourceFieldNameIntoTextBox(fieldName, textExpression);
                    break;
            }
        }

        private void sourceTreeMappingItemEmptyField_CheckedChanged(object sender, EventArgs e)
        {
            ChangeDialogSize(false);
        }

        /// <summary>
        /// Header painting is delegated to the helper, which receives the indices of the TC and FC
        /// columns.
        /// </summary>
        private void sourceFieldsDataGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            SourceFieldsGridHelper.PaintSourceFieldsGridHeader(e, TreeCountColumn.Index, FilterCountColumn.Index);
        }

        /// <summary>
        /// Editing the search text drops the old matches, so the next continue press searches
        /// afresh.
        /// </summary>
        private void searchControl_SearchTextChanged(object sender, EventArgs e)
        {
            ResetSearch();
        }

        private void searchControl_SearchContinuePressed(object sender, EventArgs e)
        {
            SearchForColumnNameContinue();
        }


        /// <summary>
        /// Starts from a cleared selection and index 0, then selects the first match. The next
        /// continue press moves to index 1.
        /// </summary>
        private void SearchForColumnName(string textToSearch)
        {
            ResetSearch();

            if (String.IsNullOrEmpty(textToSearch))
            {
                return;
            }

            searchColumnsList = this.stateLayer.SearchForSubstringInColumnName(textToSearch);

            if (searchColumnsList == null || searchColumnsList.Count == 0)
            {
                return;
            }

            SourceFieldsGridHelper.SelectColumnNameInGrid(sourceFieldsDataGrid, searchColumnsList.First());
        }

        private void SearchForColumnNameContinue()
        {
            // With no stored matches, a continue press acts as a fresh search on the current text.
            if (searchColumnsList == null || searchColumnsList.Count == 0)
            {
                SearchForColumnName(searchControl.SearchText);
                return;
            }

            // Cycles through the matches: with 3 matches the index goes 1, then 2, then wraps to
            // 0.
            searchListIndex++;

            if (searchListIndex >= searchColumnsList.Count())
            {
                searchListIndex = 0;
            }

            SourceFieldsGridHelper.SelectColumnNameInGrid(sourceFieldsDataGrid, searchColumnsList[searchListIndex]);
        }

        /// <summary>
        /// Also clears the grid selection, so a search that finds nothing leaves no row
        /// highlighted.
        /// </summary>
        private void ResetSearch()
        {
            searchColumnsList = null;
            searchListIndex = 0;
            sourceFieldsDataGrid.ClearSelection();
        }

        /// <summary>
        /// While the search box has focus, pressing Enter does not trigger OK; the Leave handler
        /// restores okButton as the accept button.
        /// </summary>
        private void searchControl_Enter(object sender, EventArgs e)
        {
            AcceptButton = null;
        }

        private void searchControl_Leave(object sender, EventArgs e)
        {
            AcceptButton = okButton;
        }

        /// <summary>
        /// Focus reselects this radio only when it is already checked; entering
        /// comboCalcExpressions is what checks it.
        /// </summary>
        private void calculatedFieldsRBtn_Enter(object sender, EventArgs e)
        {
            if (calculatedFieldsRBtn.Checked)
            {
                calculatedFieldsRBtn.Select();
            }
        }

        private void calculatedFieldsRBtn_CheckedChanged(object sender, EventArgs e)
        {
            if (calculatedFieldsRBtn.Checked)
            {
                ChangeDialogSize(false);
            }
        }

        private void comboCalcExpressions_Enter(object sender, EventArgs e)
        {
            calculatedFieldsRBtn.Checked = true;
        }

        private void lookUpRulesRBtn_Enter(object sender, EventArgs e)
        {
            if (lookUpRulesRBtn.Checked)
            {
                lookUpRulesRBtn.Select();
            }
        }

        /// <summary>
        /// Lookup rules, like calculated fields, never need the grid, so checking this radio
        /// shrinks the form.
        /// </summary>
        private void lookUpRulesRBtn_CheckedChanged(object sender, EventArgs e)
        {
            if (lookUpRulesRBtn.Checked)
            {
                ChangeDialogSize(false);
            }
        }

        private void comboLookUpRule_Enter(object sender, EventArgs e)
        {
            lookUpRulesRBtn.Checked = true;
        }

        /// <summary>
        /// When the active position's type is separated, the dialog is locked to Constant. Every
        /// other method is unchecked and disabled. The Constant radio stays checked but disabled so
        /// it can't be left, and only its text box stays editable.
        /// </summary>
        private void ProcessSeparatedPositionType(MappingTreeItemsRow selectedRow)
        {
            var activePosition = stateLayer.GetPositionByID(stateLayer.GetActivePositionID());
            var type = PostionTypeProxy.Instance.GetPostionTypeByID(activePosition.TypeID);

            if (!stateLayer.RMLSchemaData.RMLSchemaConfiguration.IsPositionSeparated(type))
            {
                return;
            }

            treeMappingItemSourceColumnData.Checked = false;
            treeMappingItemSourceColumnData.Enabled = false;
            comboTreeMappingItemSource.Enabled = false;

            calculatedFieldsRBtn.Checked = false;
            calculatedFieldsRBtn.Enabled = false;
            comboCalcExpressions.Enabled = false;

            lookUpRulesRBtn.Checked = false;
            lookUpRulesRBtn.Enabled = false;
            comboLookUpRule.Enabled = false;

            // Checking Constant here fires constant_CheckedChanged, which focuses textConstant and
            // shrinks the form.
            sourceTreeMappingItemConstant.Checked = true;
            sourceTreeMappingItemConstant.Enabled = false;
            textConstant.Enabled = true;
            // Overrides the type read from the row, so the Load handler checks Constant and
            // restores the stored text into textConstant.
            this.selectedTreeItemMappingType = PositionDataTreeItemMappingType.Constant;

            sourceTreeMappingItemExpression.Checked = false;
            sourceTreeMappingItemExpression.Enabled = false;
            textExpression.Enabled = false;

            sourceTreeMappingItemEmptyField.Checked = false;
            sourceTreeMappingItemEmptyField.Enabled = false;
            emptyTextBox.Enabled = false;

        }
    }
}
