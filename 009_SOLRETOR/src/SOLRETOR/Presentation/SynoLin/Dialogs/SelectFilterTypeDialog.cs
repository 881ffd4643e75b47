/*
 * Edits one filter criterion of the active layer in a modal form. The public constructor runs the
 * protected one, which builds the controls and fills the join and operation lists. It then stores
 * the row and calls BindData, which fills the source field lists, selects the stored choices, sets
 * FilterType and puts the stored value into the matching control. Radio buttons keep filterType
 * and the enabled controls in step. A constant is either typed text or a list kept in
 * multipleValues, and isConstantTextSetByDialog stops the dialog's own text writes from dropping
 * that list. After OK passes OKButtonProcessing, the caller reads the result properties, which
 * read the controls at that moment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data.Enums;
using SOLRETOR.Presentation.SynoLin.Helpers;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Edit one filter criterion: the source field it tests (groupBox4), the rule that joins it to
    /// the criterion before it (groupBox3), the operation (groupBox2) and what it is compared with
    /// (groupBox1): another source field, a constant or a list of constants, or an expression. The
    /// source fields grid on the right inserts a field into the value. It is also the base of
    /// SelectExpressionPostProcessDialog, which reuses the layout and overrides the virtual members.
    /// </summary>
    public class SelectFilterTypeDialog : Form
    {
        /// <summary>
        /// Order matters: BindData falls back to element 0 ("==") when the row has no operation. IS
        /// NULL and IS NOT NULL are the operations OKButtonProcessing lets through without a
        /// compared field.
        /// </summary>
        private static readonly string[] FILTER_OPERATIONS = { "==", "!=", ">", ">=", "<", "<=", "LIKE", "NOT LIKE", "IN", "NOT IN", "IS NULL", "IS NOT NULL" };
        /// <summary>
        /// Element 0 ("AND") is used both when the row has no join rule and when the stored rule is
        /// not in this list.
        /// </summary>
        private static readonly string[] FILTER_EXPRESSION_TYPES = { "AND", "OR" };

        protected TextBox textExpression;
        protected TextBox textConstant;
        protected CheckBox checkAddQuotes;
        protected GroupBox groupBox1;
        protected GroupBox groupBox2;
        protected GroupBox groupBox3;
        protected GroupBox groupBox4;
        protected RadioButton rbColumnData;
        protected RadioButton rbConstant;
        protected RadioButton rbExpression;
        protected ComboBox comboColumnData;
        protected ComboBox comboFilterSourceColumn;
        protected Button btnMultiple;
        protected Button okButton;
        protected Button cancelButton;
        protected DataGridView sourceFieldsDataGrid;

        private ComboBox comboFilterExpressionType;
        private ComboBox comboFilterOperation;
        private Label sourceFieldsLabel;
        private DataGridViewTextBoxColumn IDColumn;
        private DataGridViewTextBoxColumn VisibleIDColumn;
        private DataGridViewTextBoxColumn SourceFieldNameColumn;
        private DataGridViewTextBoxColumn TreeCountColumn;
        private DataGridViewTextBoxColumn FilterCountColumn;

        /// <summary>
        /// Source of the fields shown in both combos and the grid, always taken from its
        /// ActiveLayer.
        /// </summary>
        private RSTranslatorLayerManager layerManager;
        /// <summary>
        /// Read by BindData only; the dialog never writes back to it, and results go out through
        /// the properties.
        /// </summary>
        private FilterExpressionItemsRow filterItem;
        /// <summary>
        /// Backing field written both by the FilterType setter and by valueType_CheckedChanged.
        /// </summary>
        private PositionDataFilterMappingType filterType;

        /// <summary>
        /// The values of a multiple-value constant (IN, NOT IN), or null while the constant is the
        /// text typed in textConstant.
        /// </summary>
        private List<string> multipleValues;
        /// <summary>
        /// True only while SetConstantText writes textConstant, so textConstant_TextChanged can
        /// tell the dialog's own writes from typing and keep multipleValues.
        /// </summary>
        private bool isConstantTextSetByDialog;

        public SelectFilterTypeDialog(FilterExpressionItemsRow filterItem, RSTranslatorLayerManager layerManager)
            : this(layerManager)
        {
            // Must be set before BindData, which reads every stored choice from it.
            this.filterItem = filterItem;
            BindData();
        }

        /// <summary>
        /// Builds the controls only; the subclass binds its own data.
        /// </summary>
        protected SelectFilterTypeDialog(RSTranslatorLayerManager layerManager)
        {
            // Must run first, because the fields used below stay null until it creates the
            // controls.
            InitializeComponent();
            this.layerManager = layerManager;
            this.comboFilterExpressionType.Items.AddRange(FILTER_EXPRESSION_TYPES);
            this.comboFilterOperation.Items.AddRange(FILTER_OPERATIONS);
        }

        #region Results

        public int FilterSourceColumnID
        {
            // Unboxing a null SelectedValue to int throws, so read this only after OK, which
            // OKButtonProcessing refuses while no field is selected.
            get { return (int)this.comboFilterSourceColumn.SelectedValue; }
        }

        /// <summary>
        /// "AND" or "OR": how the criterion joins the one before it.
        /// </summary>
        public string FilterExpressionType
        {
            // After BindData this is one of FILTER_EXPRESSION_TYPES, since it always selects an
            // index of at least 0.
            get { return (string)this.comboFilterExpressionType.SelectedItem; }
        }

        /// <summary>
        /// What the value is; setting it checks the matching choice in the value group.
        /// </summary>
        public PositionDataFilterMappingType FilterType
        {
            get { return this.filterType; }
            protected set
            {
                // The field is set before the buttons change. A CheckedChanged raised while a
                // button is being unchecked, with none checked yet, then leaves the new value in
                // place.
                this.filterType = value;
                this.rbColumnData.Checked = value == PositionDataFilterMappingType.InputColumn;
                this.rbConstant.Checked = value == PositionDataFilterMappingType.Constant;
                this.rbExpression.Checked = value == PositionDataFilterMappingType.Expression;
            }
        }

        public string FilterOperation
        {
            // The combo is a DropDownList, so Text is the selected item, including an unknown
            // operation that BindData added.
            get { return this.comboFilterOperation.Text; }
        }

        /// <summary>
        /// A source field as its embraced name ([Field Name]), a constant as typed or a list of
        /// constants in the multiple-value form, an expression as typed.
        /// </summary>
        public string FilterValue
        {
            get
            {
                switch (this.FilterType)
                {
                    case PositionDataFilterMappingType.InputColumn:
                        // With no field selected this returns an empty string, which
                        // OKButtonProcessing accepts only with IS NULL or IS NOT NULL.
                        return this.comboColumnData.SelectedItem == null ? string.Empty : StringHelper.EmbraceColumnName((string)this.comboColumnData.SelectedItem);
                    case PositionDataFilterMappingType.Constant:
                        // A list, when present, wins over textConstant, which then holds only the
                        // display text written by SetConstantText.
                        return this.multipleValues != null ? MultipleFilterValuesParser.BuildMultipleValue(this.multipleValues) : this.textConstant.Text;
                    default:
                        // Expression, and any FilterType value outside the three named ones, fall
                        // here.
                        return this.textExpression.Text;
                }
            }
        }

        /// <summary>
        /// Quotes are added to constants only.
        /// </summary>
        public bool AddQuotesWhileExporting
        {
            // A box left checked under another value type is ignored here.
            get { return this.FilterType == PositionDataFilterMappingType.Constant && this.checkAddQuotes.Checked; }
        }

        #endregion

        #region Virtual members

        /// <summary>
        /// Checks the criterion and closes with OK.
        /// </summary>
        protected virtual void OKButtonProcessing()
        {
            // This is the only check made for every value type; constants and expressions may be
            // empty.
            if (this.comboFilterSourceColumn.SelectedValue == null)
            {
                MessageBox.Show("Choose the source field of the filter criterion.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The compared field is required only for a source field value and an operation that
            // compares. For example, "IS NULL" with no field passes.
            if (this.FilterType == PositionDataFilterMappingType.InputColumn && this.comboColumnData.SelectedItem == null
                && this.FilterOperation != "IS NULL" && this.FilterOperation != "IS NOT NULL")
            {
                MessageBox.Show("Choose the source field to compare with.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Shows the criterion being edited.
        /// </summary>
        protected virtual void BindData()
        {
            // Must come first: the selections below need the filled lists.
            FillColumnNames();

            this.comboFilterSourceColumn.SelectedValue = this.filterItem.InputDatasetColumnID;

            // Example: stored "OR" gives index 1. A stored "XOR" gives -1, which Math.Max raises
            // to 0, so "AND" shows.
            string expressionType = this.filterItem.IsFilterExpressionTypeNull() ? FILTER_EXPRESSION_TYPES[0] : this.filterItem.FilterExpressionType;
            this.comboFilterExpressionType.SelectedIndex = Math.Max(0, Array.IndexOf(FILTER_EXPRESSION_TYPES, expressionType));

            // An operation the list does not know is kept as it is.
            string operation = this.filterItem.IsFilterOperationNull() ? FILTER_OPERATIONS[0] : this.filterItem.FilterOperation;
            if (!this.comboFilterOperation.Items.Contains(operation))
            {
                // Adding the unknown item lets the DropDownList select it, so FilterOperation
                // returns the stored text unchanged.
                this.comboFilterOperation.Items.Add(operation);
            }
            this.comboFilterOperation.SelectedItem = operation;

            // A null flag reads as unchecked. The null test comes first because a typed row throws
            // when a null column is read.
            this.checkAddQuotes.Checked = !this.filterItem.IsIsAddQuotesNull() && this.filterItem.IsAddQuotes;
            // Must precede SetSelectedFilterValue, which picks its control by FilterType. A row
            // with no type opens as a source field value.
            this.FilterType = this.filterItem.IsFilterTypeIDNull() ? PositionDataFilterMappingType.InputColumn : (PositionDataFilterMappingType)(int)this.filterItem.FilterTypeID;
            SetSelectedFilterValue(this.filterItem.IsFilterValueNull() ? string.Empty : this.filterItem.FilterValue, true);
        }

        /// <summary>
        /// Puts the stored value into the control of the current filter type.
        /// </summary>
        protected virtual void SetSelectedFilterValue(string filterValue, bool needSelect)
        {
            switch (this.FilterType)
            {
                case PositionDataFilterMappingType.InputColumn:
                    // Strips one pair of brackets: "[Height]" gives "Height", and "Height" stays
                    // as it is. A name not in the list leaves no selection.
                    string columnName = filterValue.StartsWith("[") && filterValue.EndsWith("]") ? filterValue.Substring(1, filterValue.Length - 2) : filterValue;
                    this.comboColumnData.SelectedItem = this.comboColumnData.Items.Contains(columnName) ? columnName : null;
                    if (needSelect)
                        this.comboColumnData.Select();
                    break;
                case PositionDataFilterMappingType.Constant:
                    // The list is kept only for a multiple value; otherwise it is null, so
                    // FilterValue returns the text box.
                    this.multipleValues = MultipleFilterValuesParser.IsMultipleValue(filterValue) ? MultipleFilterValuesParser.ParseMultipleValue(filterValue) : null;
                    // Written through SetConstantText so that TextChanged does not drop the list
                    // set on the line above.
                    SetConstantText(MultipleFilterValuesParser.MultipleValueToString(filterValue));
                    if (needSelect)
                        this.textConstant.Select();
                    break;
                default:
                    this.textExpression.Text = filterValue;
                    if (needSelect)
                        this.textExpression.Select();
                    break;
            }
        }

        /// <summary>
        /// The layer's source fields: the field tested, the field compared with and the grid.
        /// </summary>
        protected virtual void FillColumnNames()
        {
            // The same rows feed both combos, so the tested field and the compared field offer the
            // same fields.
            List<InputDatasetColumnsRow> columns = this.layerManager.ActiveLayer.GetInputDatasetColumns();

            // DisplayMember and ValueMember make the combo show names while SelectedValue yields
            // the ID that BindData selects and FilterSourceColumnID reads.
            this.comboFilterSourceColumn.DisplayMember = "ColumnName";
            this.comboFilterSourceColumn.ValueMember = "ID";
            this.comboFilterSourceColumn.DataSource = columns;

            // Cleared so a repeated call does not duplicate the items. These are plain names,
            // matched as strings by SetSelectedFilterValue and the grid double-click.
            this.comboColumnData.Items.Clear();
            this.comboColumnData.Items.AddRange(columns.Select(column => (object)column.ColumnName).ToArray());

            // Fills the grid whose field name column the double-click handler reads.
            SourceFieldsGridHelper.FillSourceFieldsGrid(this.sourceFieldsDataGrid, this.layerManager.ActiveLayer, false);
        }

        #endregion

        private void SetConstantText(string text)
        {
            this.isConstantTextSetByDialog = true;
            // TextChanged is raised inside this assignment while the flag is still true. An
            // unchanged text raises no event at all.
            this.textConstant.Text = text;
            this.isConstantTextSetByDialog = false;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            OKButtonProcessing();
        }

        /// <summary>
        /// Shared by all three buttons and raised for both the button that turns off and the one
        /// that turns on. While none is checked, filterType keeps its value.
        /// </summary>
        private void valueType_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rbColumnData.Checked)
                this.filterType = PositionDataFilterMappingType.InputColumn;
            else if (this.rbConstant.Checked)
                this.filterType = PositionDataFilterMappingType.Constant;
            else if (this.rbExpression.Checked)
                this.filterType = PositionDataFilterMappingType.Expression;

            // Only the chosen kind's controls are enabled; the list button and the quotes box
            // belong to constants.
            this.comboColumnData.Enabled = this.rbColumnData.Checked;
            this.textConstant.Enabled = this.rbConstant.Checked;
            this.btnMultiple.Enabled = this.rbConstant.Checked;
            this.checkAddQuotes.Enabled = this.rbConstant.Checked;
            this.textExpression.Enabled = this.rbExpression.Checked;
        }

        /// <summary>
        /// Typing a constant replaces a list of values.
        /// </summary>
        private void textConstant_TextChanged(object sender, EventArgs e)
        {
            if (!this.isConstantTextSetByDialog)
            {
                // Once the user types, FilterValue returns the typed text instead of the list.
                this.multipleValues = null;
            }
        }

        /// <summary>
        /// Edits the constant as a list of values, one a line; two or more make a multiple value.
        /// </summary>
        private void btnMultiple_Click(object sender, EventArgs e)
        {
            // The editor starts with the current list, else the typed text as one line, else
            // nothing. For example, text "5" with no list opens with the single line "5".
            List<string> values = this.multipleValues ?? (this.textConstant.Text.Length == 0 ? new List<string>() : new List<string> { this.textConstant.Text });

            using (Form valuesForm = new Form())
            {
                TextBox valuesTextBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true, Location = new Point(12, 30), Size = new Size(260, 180) };
                valuesTextBox.Lines = values.ToArray();
                Label valuesLabel = new Label { Text = "Values (one a line):", Location = new Point(12, 9), Size = new Size(260, 18) };
                Button valuesOkButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(116, 220), Size = new Size(75, 23) };
                Button valuesCancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(197, 220), Size = new Size(75, 23) };
                valuesForm.Text = "Multiple Values";
                valuesForm.ClientSize = new Size(284, 255);
                valuesForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                valuesForm.MaximizeBox = false;
                valuesForm.MinimizeBox = false;
                valuesForm.ShowInTaskbar = false;
                valuesForm.StartPosition = FormStartPosition.CenterParent;
                // Esc closes with Cancel. There is no AcceptButton, so Enter adds a line in the
                // multiline box, and the OK button's DialogResult closes the form.
                valuesForm.CancelButton = valuesCancelButton;
                valuesForm.Controls.AddRange(new Control[] { valuesLabel, valuesTextBox, valuesOkButton, valuesCancelButton });

                // A cancelled edit leaves the constant and the list as they were.
                if (valuesForm.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // Lines are trimmed and blank ones dropped: "  a ", "", "b" gives ["a", "b"].
                List<string> newValues = valuesTextBox.Lines.Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
                string value = MultipleFilterValuesParser.BuildMultipleValue(newValues);
                // The list is kept only if the built value counts as multiple. Otherwise
                // multipleValues is null and FilterValue returns the text written below as a typed
                // constant.
                this.multipleValues = MultipleFilterValuesParser.IsMultipleValue(value) ? newValues : null;
                SetConstantText(MultipleFilterValuesParser.MultipleValueToString(value));
            }
        }

        /// <summary>
        /// Double-clicking a source field puts it into the value of the current filter type.
        /// </summary>
        private void sourceFieldsDataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Row index -1 is the header row.
            if (e.RowIndex < 0)
                return;

            // Reads the cell by the column's own index, so the column order in the grid does not
            // matter.
            string fieldName = this.sourceFieldsDataGrid.Rows[e.RowIndex].Cells[this.SourceFieldNameColumn.Index].Value.ToString();
            switch (this.FilterType)
            {
                case PositionDataFilterMappingType.InputColumn:
                    this.comboColumnData.SelectedItem = fieldName;
                    break;
                case PositionDataFilterMappingType.Constant:
                    // The insert changes the text while the flag is false, so
                    // textConstant_TextChanged drops any list.
                    SourceFieldsGridHelper.InsertSourceFieldNameIntoTextBox(fieldName, this.textConstant);
                    break;
                default:
                    SourceFieldsGridHelper.InsertSourceFieldNameIntoTextBox(fieldName, this.textExpression);
                    break;
            }
        }

        /// <summary>
        /// Builds and places the controls and wires the handlers but fills no lists. The three
        /// radio buttons share groupBox1, so checking one unchecks the others.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox4 = new GroupBox();
            this.comboFilterSourceColumn = new ComboBox();
            this.groupBox3 = new GroupBox();
            this.comboFilterExpressionType = new ComboBox();
            this.groupBox2 = new GroupBox();
            this.comboFilterOperation = new ComboBox();
            this.groupBox1 = new GroupBox();
            this.rbColumnData = new RadioButton();
            this.comboColumnData = new ComboBox();
            this.rbConstant = new RadioButton();
            this.textConstant = new TextBox();
            this.btnMultiple = new Button();
            this.checkAddQuotes = new CheckBox();
            this.rbExpression = new RadioButton();
            this.textExpression = new TextBox();
            this.sourceFieldsLabel = new Label();
            this.sourceFieldsDataGrid = new DataGridView();
            this.IDColumn = new DataGridViewTextBoxColumn();
            this.VisibleIDColumn = new DataGridViewTextBoxColumn();
            this.SourceFieldNameColumn = new DataGridViewTextBoxColumn();
            this.TreeCountColumn = new DataGridViewTextBoxColumn();
            this.FilterCountColumn = new DataGridViewTextBoxColumn();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourceFieldsDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.comboFilterSourceColumn);
            this.groupBox4.Location = new Point(12, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new Size(334, 50);
            this.groupBox4.Text = "Source field";
            // 
            // comboFilterSourceColumn
            // 
            this.comboFilterSourceColumn.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboFilterSourceColumn.Location = new Point(9, 19);
            this.comboFilterSourceColumn.Name = "comboFilterSourceColumn";
            this.comboFilterSourceColumn.Size = new Size(316, 21);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.comboFilterExpressionType);
            this.groupBox3.Location = new Point(12, 68);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(164, 50);
            this.groupBox3.Text = "Joined to the previous by";
            // 
            // comboFilterExpressionType
            // 
            this.comboFilterExpressionType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboFilterExpressionType.Location = new Point(9, 19);
            this.comboFilterExpressionType.Name = "comboFilterExpressionType";
            this.comboFilterExpressionType.Size = new Size(146, 21);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.comboFilterOperation);
            this.groupBox2.Location = new Point(182, 68);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(164, 50);
            this.groupBox2.Text = "Operation";
            // 
            // comboFilterOperation
            // 
            this.comboFilterOperation.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboFilterOperation.Location = new Point(9, 19);
            this.comboFilterOperation.Name = "comboFilterOperation";
            this.comboFilterOperation.Size = new Size(146, 21);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbColumnData);
            this.groupBox1.Controls.Add(this.comboColumnData);
            this.groupBox1.Controls.Add(this.rbConstant);
            this.groupBox1.Controls.Add(this.textConstant);
            this.groupBox1.Controls.Add(this.btnMultiple);
            this.groupBox1.Controls.Add(this.checkAddQuotes);
            this.groupBox1.Controls.Add(this.rbExpression);
            this.groupBox1.Controls.Add(this.textExpression);
            this.groupBox1.Location = new Point(12, 124);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(334, 246);
            this.groupBox1.Text = "Value";
            // 
            // rbColumnData
            // 
            this.rbColumnData.AutoSize = true;
            this.rbColumnData.Location = new Point(9, 19);
            this.rbColumnData.Name = "rbColumnData";
            this.rbColumnData.Size = new Size(84, 17);
            this.rbColumnData.Text = "Source field";
            this.rbColumnData.CheckedChanged += new EventHandler(this.valueType_CheckedChanged);
            // 
            // comboColumnData
            // 
            this.comboColumnData.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboColumnData.Location = new Point(9, 40);
            this.comboColumnData.Name = "comboColumnData";
            this.comboColumnData.Size = new Size(316, 21);
            // 
            // rbConstant
            // 
            this.rbConstant.AutoSize = true;
            this.rbConstant.Location = new Point(9, 70);
            this.rbConstant.Name = "rbConstant";
            this.rbConstant.Size = new Size(67, 17);
            this.rbConstant.Text = "Constant";
            this.rbConstant.CheckedChanged += new EventHandler(this.valueType_CheckedChanged);
            // 
            // textConstant
            // 
            this.textConstant.Location = new Point(9, 92);
            this.textConstant.Name = "textConstant";
            this.textConstant.Size = new Size(240, 20);
            this.textConstant.TextChanged += new EventHandler(this.textConstant_TextChanged);
            // 
            // btnMultiple
            // 
            this.btnMultiple.Location = new Point(255, 90);
            this.btnMultiple.Name = "btnMultiple";
            this.btnMultiple.Size = new Size(70, 23);
            this.btnMultiple.Text = "List...";
            this.btnMultiple.UseVisualStyleBackColor = true;
            this.btnMultiple.Click += new EventHandler(this.btnMultiple_Click);
            // 
            // checkAddQuotes
            // 
            this.checkAddQuotes.AutoSize = true;
            this.checkAddQuotes.Location = new Point(9, 118);
            this.checkAddQuotes.Name = "checkAddQuotes";
            this.checkAddQuotes.Size = new Size(150, 17);
            this.checkAddQuotes.Text = "Add quotes while exporting";
            // 
            // rbExpression
            // 
            this.rbExpression.AutoSize = true;
            this.rbExpression.Location = new Point(9, 144);
            this.rbExpression.Name = "rbExpression";
            this.rbExpression.Size = new Size(76, 17);
            this.rbExpression.Text = "Expression";
            this.rbExpression.CheckedChanged += new EventHandler(this.valueType_CheckedChanged);
            // 
            // textExpression
            // 
            this.textExpression.Location = new Point(9, 165);
            this.textExpression.Multiline = true;
            this.textExpression.Name = "textExpression";
            this.textExpression.ScrollBars = ScrollBars.Vertical;
            this.textExpression.Size = new Size(316, 72);
            // 
            // sourceFieldsLabel
            // 
            this.sourceFieldsLabel.Location = new Point(358, 12);
            this.sourceFieldsLabel.Name = "sourceFieldsLabel";
            this.sourceFieldsLabel.Size = new Size(336, 18);
            this.sourceFieldsLabel.Text = "Source fields (double-click one to put it into the value):";
            // 
            // sourceFieldsDataGrid
            // 
            this.sourceFieldsDataGrid.AllowUserToAddRows = false;
            this.sourceFieldsDataGrid.AllowUserToDeleteRows = false;
            this.sourceFieldsDataGrid.AllowUserToResizeRows = false;
            this.sourceFieldsDataGrid.BackgroundColor = SystemColors.ButtonFace;
            this.sourceFieldsDataGrid.Columns.AddRange(new DataGridViewColumn[] {
            this.IDColumn,
            this.VisibleIDColumn,
            this.SourceFieldNameColumn,
            this.TreeCountColumn,
            this.FilterCountColumn});
            this.sourceFieldsDataGrid.Location = new Point(358, 30);
            this.sourceFieldsDataGrid.MultiSelect = false;
            this.sourceFieldsDataGrid.Name = "sourceFieldsDataGrid";
            this.sourceFieldsDataGrid.ReadOnly = true;
            this.sourceFieldsDataGrid.RowHeadersVisible = false;
            this.sourceFieldsDataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.sourceFieldsDataGrid.Size = new Size(336, 410);
            this.sourceFieldsDataGrid.CellDoubleClick += new DataGridViewCellEventHandler(this.sourceFieldsDataGrid_CellDoubleClick);
            // 
            // IDColumn
            // 
            this.IDColumn.HeaderText = "ID";
            this.IDColumn.Name = "IDColumn";
            this.IDColumn.Visible = false;
            // 
            // VisibleIDColumn
            // 
            this.VisibleIDColumn.HeaderText = "ID";
            this.VisibleIDColumn.Name = "VisibleIDColumn";
            this.VisibleIDColumn.Width = 40;
            // 
            // SourceFieldNameColumn
            // 
            this.SourceFieldNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.SourceFieldNameColumn.HeaderText = "Field Name";
            this.SourceFieldNameColumn.Name = "SourceFieldNameColumn";
            // 
            // TreeCountColumn
            // 
            this.TreeCountColumn.HeaderText = "TC";
            this.TreeCountColumn.Name = "TreeCountColumn";
            this.TreeCountColumn.Visible = false;
            // 
            // FilterCountColumn
            // 
            this.FilterCountColumn.HeaderText = "FC";
            this.FilterCountColumn.Name = "FilterCountColumn";
            this.FilterCountColumn.Visible = false;
            // 
            // okButton
            // 
            this.okButton.Location = new Point(536, 455);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(619, 455);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // SelectFilterTypeDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(706, 488);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.sourceFieldsLabel);
            this.Controls.Add(this.sourceFieldsDataGrid);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectFilterTypeDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Edit Filter Criterion";
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sourceFieldsDataGrid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
